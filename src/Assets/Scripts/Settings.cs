/*
 * Runs the settings screen. Awake wires each button and subscribes to the Facebook login event,
 * and LoadPrefs reads sound, notifications and language from PlayerPrefs and applies them. Each
 * click flips one value, saves it and redraws. Turning notifications off and logging out of
 * Facebook only open a confirmation prefab, and DisableNotifications is the public way to set
 * notifications off. UpdateView keeps each button's two child images in step with the flags.
 */
using UnityEngine;
using UnityEngine.UI;
using Tapitalist;

// экран настроек: звук, уведомления, язык, вход в Facebook и выход из него
public class Settings : MonoBehaviour
{
	private const string SOUND_SAVE = "soundSave";
	private const string NOTIFICATIONS_SAVE = "notificSave";	// его читает LocalNotificationsController
	private const string LANGUAGE_SAVE = "languageSave";		// 0 - en, 1 - ru, как в LocalizationController
	private const string DISABLE_NOTIFICATIONS_MODAL = "Modals/DisableNotifications";
	private const string FACEBOOK_LOGOUT_MODAL = "Modals/FacebookLogout";

	private bool _soundOn;
	private bool _notificationsOn;
	private bool _isRussian;

	void Awake()
	{
		transform.Find("BackButton").GetComponent<Button>().onClick.AddListener(BackButtonClicked);
		transform.Find("SoundButton").GetComponent<Button>().onClick.AddListener(SoundButtonClicked);
		transform.Find("NotificationsButton").GetComponent<Button>().onClick.AddListener(NotificationsButtonClicked);
		transform.Find("LanguageButton").GetComponent<Button>().onClick.AddListener(LanguageButtonClicked);
		transform.Find("FacebookButton").GetComponent<Button>().onClick.AddListener(FacebookButtonClicked);
		FacebookConnetion.Instance.loggedIn += FacebookLoggedIn;
	}

	void OnDestroy()
	{
		// Checked because the Facebook object can already be gone when this one is destroyed.
		if (FacebookConnetion.Instance != null)
			FacebookConnetion.Instance.loggedIn -= FacebookLoggedIn;
	}

	public void LoadPrefs()
	{
		// With nothing saved, sound and notifications default to on and language to English. Sound
		// needs exactly 1, while notifications count any nonzero value as on.
		_soundOn = PlayerPrefs.GetInt(SOUND_SAVE, 1) == 1;
		_notificationsOn = PlayerPrefs.GetInt(NOTIFICATIONS_SAVE, 1) != 0;
		_isRussian = PlayerPrefs.GetInt(LANGUAGE_SAVE, 0) == 1;

		GameResources.Instance.SetSoundActive(_soundOn);
		LocalizationController.ManualLanguageSet(_isRussian ? "ru" : "en");
		UpdateView();
	}

	public void DisableNotifications()
	{
		SetNotifications(false);
	}

	private void BackButtonClicked()
	{
		GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
		GameLoader.Instance.PopScreen();
	}

	private void SoundButtonClicked()
	{
		_soundOn = !_soundOn;
		PlayerPrefs.SetInt(SOUND_SAVE, _soundOn ? 1 : 0);
		GameResources.Instance.SetSoundActive(_soundOn);
		GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
		UpdateView();
	}

	private void NotificationsButtonClicked()
	{
		GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
		if (_notificationsOn)
		{
			// выключение подтверждает окно DisableNotifications
			Instantiate(Resources.Load<GameObject>(DISABLE_NOTIFICATIONS_MODAL));
		}
		else
		{
			SetNotifications(true);
		}
	}

	/// <summary>
	/// Only the flag, the saved key and the view change here; no notification is scheduled or
	/// cancelled in this method.
	/// </summary>
	private void SetNotifications(bool isOn)
	{
		_notificationsOn = isOn;
		PlayerPrefs.SetInt(NOTIFICATIONS_SAVE, isOn ? 1 : 0);
		UpdateView();
	}

	private void LanguageButtonClicked()
	{
		GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
		_isRussian = !_isRussian;
		PlayerPrefs.SetInt(LANGUAGE_SAVE, _isRussian ? 1 : 0);
		// Only the two languages are toggled, and the saved 0 or 1 is what LoadPrefs maps back to
		// "ru" or "en" on the next start.
		LocalizationController.ManualLanguageSet(_isRussian ? "ru" : "en");
		UpdateView();
	}

	private void FacebookButtonClicked()
	{
		GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
		if (FacebookConnetion.Instance.isLogged)
		{
			// выход подтверждает окно FacebookLogout
			Instantiate(Resources.Load<GameObject>(FACEBOOK_LOGOUT_MODAL));
		}
		else
		{
			FacebookConnetion.Instance.CallFBLogin();
		}
	}

	/// <summary>
	/// The login result passed in is ignored; UpdateView reads isLogged again.
	/// </summary>
	private void FacebookLoggedIn(bool isLogged)
	{
		UpdateView();
	}

	private void UpdateView()
	{
		SetSwitch("SoundButton/On", "SoundButton/Off", _soundOn);
		SetSwitch("NotificationsButton/On", "NotificationsButton/Off", _notificationsOn);
		SetSwitch("LanguageButton/Ru", "LanguageButton/En", _isRussian);
		SetSwitch("FacebookButton/LogOut", "FacebookButton/LogIn", FacebookConnetion.Instance.isLogged);
	}

	/// <summary>
	/// Exactly one of the two children is active, so for Facebook the LogOut image shows while
	/// logged in.
	/// </summary>
	private void SetSwitch(string onPath, string offPath, bool isOn)
	{
		transform.Find(onPath).gameObject.SetActive(isOn);
		transform.Find(offPath).gameObject.SetActive(!isOn);
	}
}
