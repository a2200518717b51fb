/*
 * Read opens the terms page in the external browser. Agree saves "termShowedStatus" as true
 * through PlayerPrefsSaves and then closes the modal.
 */
using UnityEngine;
using UnityEngine.UI;

public class TermsOfUseModal : MonoBehaviour
{
	[SerializeField] private Button readBtn;
	[SerializeField] private Button agreeBtn;

	private const string TERMS_URL = "http://www.talrinix.com/terms/";
	
	void Awake()
	{
		readBtn.onClick.AddListener(ReadBtnPressed);
		agreeBtn.onClick.AddListener(AgreeBtnPressed);
	}

	private void ReadBtnPressed()
	{
		Application.OpenURL(TERMS_URL);
	}

	private void AgreeBtnPressed()
	{
		PlayerPrefsSaves.SetBool("termShowedStatus", true);
		Tapitalist.GameLoader.Instance.CloseModal();
	}
}
