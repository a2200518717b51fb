/*
 * Shows a saved update message in the current language and opens the app's store page when the
 * update button is pressed.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpdateGameModal : MonoBehaviour {

    [SerializeField]
    Text updateText;
    [SerializeField]
    Button updateBtn;

    // Use this for initialization
    void Start () {
        // Only the "en" and "ru" codes read a saved text; any other code leaves updateText
        // unchanged, and the button listener is added in every case.
        switch (LocalizationController.GetCurrentLanguageCode())
        {
            case "en":
                updateText.text = PlayerPrefsSaves.GetString("updateGameTextEn", string.Empty);
                break;
            case "ru":
                updateText.text = PlayerPrefsSaves.GetString("updateGameTextRu", string.Empty);
                break;
        }
            updateBtn.onClick.AddListener(UpdateBtnPressed);
	}
	
	void UpdateBtnPressed()
    {
        Application.OpenURL("market://details?id=ru.torvibex.fingame");
    }
}
