/*
 * Keeps the Text on the same object set to the localized value of wordKey. It refreshes whenever
 * LocalizationController reports a language change.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizationUtility : MonoBehaviour {
	[SerializeField] private string wordKey;
	
    private void Awake() {
		LocalizationController.languageChanged += UpdateText;
		
		UpdateText();
	}

	private void UpdateText() {
		GetComponent<Text>().text = SmartLocalization.LanguageManager.Instance.GetTextValue(wordKey);
	}
	
	private void OnDestroy()
	{
		LocalizationController.languageChanged -= UpdateText;	
	}		
}
