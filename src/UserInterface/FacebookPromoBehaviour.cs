/*
 * Shows localized promo text and moves a gold icon onto the word "gold" in it, updating on
 * language changes once subscribed.
 */
using UnityEngine;
using UnityEngine.UI;

public class FacebookPromoBehaviour : MonoBehaviour {

	[SerializeField] private RectTransform goldIcon;
	[SerializeField] private Text promoText;
    [SerializeField] private string dictKey;

    private bool isInitialized;

	[SerializeField] private bool isMainScreen;

	public void Initialize()
	{
        // Repeated calls, including the one from every SetText, subscribe only once.
        if (isInitialized)
            return;
        isInitialized = true;
		LocalizationController.languageChanged += SetText;
    }

	public void SetText()
	{
		Initialize();
		promoText.text = SmartLocalization.LanguageManager.Instance.GetTextValue (this.dictKey);
		goldIcon.position = GetComponent<GetLetterPosition> ().GetPosition (promoText, "gold", 2);
		// On the main screen, with languageSave at its default 1, a fixed position replaces the
		// computed one.
		if (isMainScreen && PlayerPrefs.GetInt ("languageSave", 1) == 1) {
			goldIcon.anchoredPosition = new Vector2 (23.4f, -0.99f);
		}
	}

	void OnDestroy()
	{
		LocalizationController.languageChanged -= SetText;
	}
}
