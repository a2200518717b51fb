/*
 * Handles Facebook login through a single instance that persists across scenes, plus a one-time
 * login gift and friend invites. Awake keeps the first instance and initializes the SDK when
 * needed. After that init, and after every successful login or logout, loggedIn reports the state.
 * The first successful login grants gold once, a grant recorded in PlayerPrefs, and each login or
 * logout sends an analytics event.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using Tapitalist;

// вход через Facebook, подарок за первый вход, приглашение друзей
public class FacebookConnetion : MonoBehaviour
{
	public delegate void SimpleAction();

	static FacebookConnetion _instance;
	public static FacebookConnetion Instance
	{
		get { return _instance; }
	}

	public event Action<bool> loggedIn;

	const string GIFT_RECIEVED_SAVE = "facebookGiftRecieved";
	const int LOGIN_GIFT = 10;

	public bool isLogged
	{
		get { return FB.IsLoggedIn; }
	}

	void Awake()
	{
		if (_instance != null && _instance != this)
		{
			Destroy(gameObject);
			return;
		}
		_instance = this;
		DontDestroyOnLoad(gameObject);

		// When the SDK is already initialized, InitCallback is not run from here, so loggedIn is
		// not raised.
		if (!FB.IsInitialized)
		{
			FB.Init(InitCallback);
		}
	}

	void InitCallback()
	{
		if (loggedIn != null)
			loggedIn(isLogged);
	}

	public void CallFBLogin()
	{
		FB.LogInWithReadPermissions(new List<string>() { "public_profile", "user_friends" }, AuthCallback);
	}

	void AuthCallback(ILoginResult result)
	{
		// A cancelled or failed login leaves gold and the gift flag untouched and raises no event.
		if (!FB.IsLoggedIn)
		{
			Debug.Log("Facebook login cancelled: " + result.Error);
			return;
		}

		if (!IsGiftRecieved())
		{
			GameLoader.Instance.player.Gold += LOGIN_GIFT;
			// The gift flag lives in PlayerPrefs, apart from the game's own save.
			PlayerPrefs.SetInt(GIFT_RECIEVED_SAVE, 1);
			GameResources.Instance.PlaySound(GameResources.SoundsType.GoldAdded);
		}
		GameAnalytics.Instance.SendFacebookEvent(true);
		if (loggedIn != null)
			loggedIn(true);
	}

	public void LogOut()
	{
		FB.LogOut();
		GameAnalytics.Instance.SendFacebookEvent(false);
		if (loggedIn != null)
			loggedIn(false);
	}

	public bool IsGiftRecieved()
	{
		return PlayerPrefs.GetInt(GIFT_RECIEVED_SAVE, 0) == 1;
	}

	public void AppInvite()
	{
		FB.AppRequest("Build your business empire with me in Tapitalist!", "Tapitalist", AppRequestCallback);
	}

	void AppRequestCallback(IAppRequestResult result)
	{
		if (result.Cancelled || !String.IsNullOrEmpty(result.Error))
			Debug.Log("Facebook invite error: " + result.Error);
		else
			Debug.Log("Facebook invite sent: " + result.RequestID);
	}
}
