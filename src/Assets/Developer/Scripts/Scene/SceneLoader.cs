/*
 * Sets up AppsFlyer and localization on Awake, then loads either the main scene or the intro
 * comics asynchronously and yields each frame until loading finishes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.SceneManagement;

//загружает сцены

public class SceneLoader:MonoBehaviour{	

	AsyncOperation async;
	[SerializeField] Text loadingText;
	string scene="Scenes/scene";
	void Awake(){

		InitializeAppsFlyer ();

		LocalizationController.InitLocalization();
	}

	void InitializeAppsFlyer()
	{
		AppsFlyer.setAppsFlyerKey ("YOUR_APPSFLYER_DEV_KEY");
		AppsFlyer.setAppID("YOUR_APPSFLYER_APP_ID");
		AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY", "AppsFlyerTrackerCallbacks");
	}

	IEnumerator Start(){

		// Either nonzero flag skips the intro and loads the main scene.
		if(PlayerPrefs.GetInt("introComicsSeen", 0) != 0 || PlayerPrefs.GetInt("firstAnalyticsSend", 0) != 0)
		{
			async = SceneManager.LoadSceneAsync(scene);
		}else
		{
			async = SceneManager.LoadSceneAsync("introComics");
		}

	

		while (!async.isDone) {
			yield return null;
		}
		}
}
