/*
 * Fades in the intro comic and then its continue button. On click it stores the comic as seen in
 * PlayerPrefs and loads the splash screen. Awake hides both groups, and Start hooks up the button
 * and starts the fade coroutine.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Collections;

public class IntroComicsController : MonoBehaviour {

	[SerializeField]
	private CanvasGroup comicsGroup;
	[SerializeField]
	private CanvasGroup buttonGroup;
	[SerializeField]
	private Button mainButton;
	[SerializeField]
	private float appearSpeedCoeff;

	public const string INTRO_COMICS_SAVE = "introComicsSeen";

	#region MonoBehaviour methods
	private void Awake () {
		comicsGroup.alpha = 0f;
		buttonGroup.alpha = 0f;
		mainButton.gameObject.SetActive(false);
	}

	private void Start () {
		mainButton.onClick.AddListener(MainButtonClicked);
		StartCoroutine(ComicsAppearRoutine());
	}
	#endregion

	private void MainButtonClicked() {
		PlayerPrefs.SetInt(INTRO_COMICS_SAVE, 1);
		SceneManager.LoadScene("splashScreen");
		if (GameAnalytics.Instance != null) {
			GameAnalytics.Instance.SendComicsEndEvent();
		}
	}

	private IEnumerator ComicsAppearRoutine() {
		yield return null; // отдельный первый cycle
		yield return null; // отдельный второй cycle
		yield return null; // отдельный третий cycle
	
		float progress = 0f;
		// Mathf.SmoothStep clamps progress at 1, so alpha reaches exactly 1 and the loop ends
		// after about 1/appearSpeedCoeff seconds. For example, 0.5 gives two seconds.
		while (comicsGroup.alpha < 1f) {
			progress += Time.deltaTime * appearSpeedCoeff;
			comicsGroup.alpha = Mathf.SmoothStep(0f, 1f, progress);
			yield return null;
		}

		// The button starts to appear two seconds after the comic is fully shown.
		yield return new WaitForSeconds(2f);
		mainButton.gameObject.SetActive(true); // включаем заранее (при нулевой прозрачности), чтобы успеть прогрузить внутренности

		// The button fade restarts from zero progress and uses the same speed as the comic.
		progress = 0f;
		while (buttonGroup.alpha < 1f) {
			progress += Time.deltaTime * appearSpeedCoeff;
			buttonGroup.alpha = Mathf.SmoothStep(0f, 1f, progress);
			yield return null;
		}
	}
}
