/*
 * Keeps one tip button and one Facebook button on the canvas, both hidden on Awake. ShowTip stores
 * which tip the button opens and shows it, and a click opens the matching modal through
 * GameLoader. The last instance to wake is kept in a static field, so the static
 * FacebookJoinModalPressed can hide the button.
 */
using UnityEngine;
using UnityEngine.UI;
using Tapitalist;

// Подсказки на UICanvas (компонент на его объекте): кнопка подсказки держит одну подсказку,
// нажатие открывает её окно; кнопка Facebook зовёт в группу, пока игрок не вступил
public class TipsController : MonoBehaviour
{
	public enum Tip
	{
		RateOurGame,
		ResetGameProgress
	}

	private const string FACEBOOK_JOINED_SAVE = "facebookJoinPressed";

	private static TipsController _instance;
	public static TipsController Instance
	{
		get { return _instance; }
	}

	private Button tipButton;
	private Button facebookButton;
	private Tip currentTip;

	void Awake()
	{
		_instance = this;

		UICanvas canvas = GetComponent<UICanvas>();
		tipButton = canvas.GetTipButton();
		facebookButton = canvas.GetFacebookButton();

		tipButton.onClick.AddListener(TipButtonClicked);
		facebookButton.onClick.AddListener(FacebookButtonClicked);

		tipButton.gameObject.SetActive(false);
		facebookButton.gameObject.SetActive(false);
	}

	public void ShowTip(Tip tip)
	{
		// RateGameModal ставит rateApp, когда игрок оценил игру
		if (tip == Tip.RateOurGame && PlayerPrefs.GetInt("rateApp", 0) == 1)
		{
			// Once the game is rated, the button keeps whatever tip and visibility it had before.
			return;
		}
		currentTip = tip;
		tipButton.gameObject.SetActive(true);
	}

	public void CloseTip()
	{
		tipButton.gameObject.SetActive(false);
	}

	public void ShowFacebookButton()
	{
		// Shown only while the join flag is unset, so it stays hidden after joining, across
		// restarts too.
		facebookButton.gameObject.SetActive(!PlayerPrefsSaves.GetBool(FACEBOOK_JOINED_SAVE));
	}

	public static void FacebookJoinModalPressed()
	{
		// The flag is saved even when there is no instance, so the button stays hidden the next
		// time ShowFacebookButton runs.
		PlayerPrefsSaves.SetBool(FACEBOOK_JOINED_SAVE, true);
		if (_instance != null)
		{
			_instance.facebookButton.gameObject.SetActive(false);
		}
	}

	private void TipButtonClicked()
	{
		GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
		switch (currentTip)
		{
			case Tip.RateOurGame:
				GameLoader.Instance.ShowModal(ModalName.RateGameModal);
				break;
			case Tip.ResetGameProgress:
				GameLoader.Instance.ShowModal(ModalName.ResetGameModal);
				break;
		}
	}

	private void FacebookButtonClicked()
	{
		GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
		GameLoader.Instance.ShowModal(ModalName.FacebookJoinModal);
	}
}
