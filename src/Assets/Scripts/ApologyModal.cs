/*
 * Builds an apology popup from the mainBody prefab each time the component is enabled and fills
 * its texts from localization. It also marks the popup as shown in PlayerPrefs. The proceed button
 * opens the bank screen and then closes the popup; the close button only closes it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ApologyModal : MonoBehaviour {
	RectTransform mainBody;
	Text bubbleText;
	Text mainBtnText;
	Button mainBtn;
	Button closeBtn;

	public const string APOLOGY_SAVE_NAME = "apologiesSaveName";

	void OnEnable() {
		mainBody = Instantiate (Resources.Load<GameObject>("Modals/Apology/mainBody"), transform).GetComponent<RectTransform>();
		bubbleText = mainBody.Find ("Text").GetComponent<Text> ();
		mainBtn = mainBody.Find ("bankBtn").GetComponent<Button> ();
		mainBtnText = mainBtn.transform.Find ("Text").GetComponent<Text> ();
		closeBtn = mainBody.Find ("CloseButton").GetComponent<Button>();

		bubbleText.text = SmartLocalization.LanguageManager.Instance.GetTextValue ("apologyMainText");
		mainBtnText.text = SmartLocalization.LanguageManager.Instance.GetTextValue ("apologyProceedToBank");

		mainBtn.onClick.AddListener (() => GoToBank ());
		closeBtn.onClick.AddListener (() => Close ());

		// The shown flag is written as soon as the popup opens, before the player presses either
		// button.
		PlayerPrefs.SetInt(APOLOGY_SAVE_NAME, 1);
	}

	void GoToBank() {
		Tapitalist.GameLoader.Instance.PushScreen ((int)Tapitalist.ScreenName.Bank);
		GameResources.Instance.PlaySound (GameResources.SoundsType.Click);

		Close ();

		UICanvas.Instance.gameObject.SetActive (false);
	}

	void Close() {
		// Close destroys the instantiated body, so the next OnEnable builds a fresh one.
		Destroy (mainBody.gameObject);
		Tapitalist.GameLoader.Instance.CloseModal ();
	}
}
