/*
 * Each time it is enabled, the modal moves to x 0 and z 10 at the camera's height and plays the
 * open sound. Closing it turns off TouchCamera on the main camera.
 */
using UnityEngine;
using UnityEngine.UI;

public class Teleport : MonoBehaviour
{
	[SerializeField] private Button closeButton;

	void Awake()
	{
		closeButton.onClick.AddListener(Close);
	}

	void OnEnable()
	{
		transform.position = new Vector3(0f, Camera.main.transform.position.y, 10f);
		GameResources.Instance.PlaySound(GameResources.SoundsType.ModalOpened);
	}

	private void Close()
	{
		GameResources.Instance.PlaySound(GameResources.SoundsType.ModalClosed);
		Camera.main.GetComponent<TouchCamera>().enabled = false;
		Tapitalist.GameLoader.Instance.CloseModal();
	}
}
