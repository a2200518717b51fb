/*
 * Collects a one-to-five star rating, reports it to analytics, then opens either a support email
 * or a store page. Each enable resets the star colours and the rated flag. A star click blocks
 * further clicks, fills the stars in a coroutine and then runs Actions, which records the rating
 * in PlayerPrefs and closes the modal.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class RateGameModal : MonoBehaviour
{
	[SerializeField] private Button[] starButtons;
	[SerializeField] private Button closeButton;
	private bool isRated;

	private void Awake()
	{
		for (int i = 0; i < 5; i++)
		{
			// Copying into a local on each pass gives each listener its own rating, 1 for the
			// first button up to 5 for the fifth; starButtons must hold at least five buttons.
			int index = i + 1;
			starButtons[i].onClick.AddListener(() => StarClicked(index));
		}

		closeButton.onClick.AddListener(CloseButtonClicked);
	}

	private void OnEnable()
	{
		isRated = false;
		for (int i = 0; i < starButtons.Length; i++)
		{
			starButtons[i].image.color = Color.white;
		}
	}

	private void CloseButtonClicked()
	{
		GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
		TipsController.Instance.CloseTip();

		Tapitalist.GameLoader.Instance.CloseModal();
	}

	private void StarClicked(int rating)
	{
		if (isRated)
		{
			return;
		}
		isRated = true;
		GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
		GameAnalytics.Instance.SendRatingInfo(Tapitalist.GameLoader.Instance.currentLocationFocus, rating);
		StartCoroutine(PlayStarsAnimation(rating));
	}

	private IEnumerator PlayStarsAnimation(int stars)
	{
		// Colours the first `stars` buttons one by one, 0.05 seconds apart; a rating of 3 fills
		// buttons 0 to 2.
		for (int i = 0; i < stars; i++)
		{
			yield return new WaitForSeconds(0.05f);
			starButtons[i].image.color = new Color32(255, 199, 112, 255);
		}

		yield return new WaitForSeconds(0.2f);
		Actions(stars);
		yield return null;
	}

	private void Actions(int rating)
	{
		// Ratings 1 to 3 open a pre-addressed support email; 4 and 5 open the store page.
		if (rating >= 1 && rating <= 3)
		{
			string toEmail = "support@ralbevel.net";
			string subject = "Errors and problems";
			string body = string.Empty;
			SendMail.SendEmail(toEmail, subject, body);
		}
		else
		{
			Application.OpenURL("market://details?id=" + "ru.torvibex.fingame");
		}
		PlayerPrefs.SetInt("rateApp", 1);
		Tapitalist.GameLoader.Instance.CloseModal();
		TipsController.Instance.CloseTip();
	}
}
