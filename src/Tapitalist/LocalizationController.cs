using UnityEngine;
using SmartLocalization;

public static class LocalizationController {
	public static bool isInitialized = false;
	 
	public static event FacebookConnetion.SimpleAction languageChanged;
	
	
	/// <summary>
	/// Метод инициализации классового конструктора и языковых установок
	/// </summary>
	public static void InitLocalization()
	{
		if(isInitialized)
		{
			return;
		}
		isInitialized = true;
		AutomaticLanguageSet();
		LanguageManager.SetDontDestroyOnLoad();
	}
	
	/// <summary>
	/// Метод устанавливает предпочтительный язык игрока, основываясь на первых запусках.
	/// </summary>
	public static void AutomaticLanguageSet()
	{
		if(PlayerPrefs.GetInt("languageSave", -1) != -1)
			return;
		
		switch (Application.systemLanguage) {
		case SystemLanguage.Belarusian:
		case SystemLanguage.Russian:
		case SystemLanguage.Ukrainian:
		case SystemLanguage.Latvian:
		case SystemLanguage.Lithuanian:
		case SystemLanguage.Estonian:
			LanguageManager.Instance.ChangeLanguage("ru");
			PlayerPrefs.SetInt("languageSave", 1);
			break;
		default:
			LanguageManager.Instance.ChangeLanguage("en");
			PlayerPrefs.SetInt("languageSave", 0);
			break;
		}

		if(languageChanged != null){
			languageChanged();
		}
		
		
	}
	
	/// <summary>
	/// Метод для ручного изменения языка
	/// </summary>
	/// <param name="languageISOCode">Language I, SO code.</param>
	public static void ManualLanguageSet(string languageISOCode)
	{
		LanguageManager.Instance.ChangeLanguage(languageISOCode);	
		if(languageChanged != null){
			languageChanged();
		}
	}
	public static string GetCurrentLanguageCode()
	{
		return LanguageManager.Instance.CurrentlyLoadedCulture.languageCode;
	}
}
