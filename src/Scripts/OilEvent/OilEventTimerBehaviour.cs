/*
 * Shows the time left in the oil event as a countdown that restarts whenever the object is
 * enabled, reading OilEventController.instance.secondsTillEndLeft once a second; its button pushes
 * GameLoader screen 9.
 */
using System.Collections;
using Tapitalist;
using UnityEngine;
using UnityEngine.UI;

namespace OilEvent
{
	public class OilEventTimerBehaviour : MonoBehaviour
	{
		[SerializeField]
		private Text counterText;

		[SerializeField]
		private Button mainButton;

		private long timeCountdown = 10L;

		private IEnumerator countdownRoutine;

		private void Start()
		{
			if (mainButton != null)
			{
				mainButton.onClick.AddListener(MainButtonPressed);
			}
		}

		private void OnEnable()
		{
			StartCountdown();
		}

		private void StartCountdown()
		{
			// Stops a previous run so that re-enabling does not leave two loops updating the text.
			if (countdownRoutine != null)
			{
				StopCoroutine(countdownRoutine);
				countdownRoutine = null;
			}
			countdownRoutine = CountdownRoutine();
			StartCoroutine(countdownRoutine);
		}

		private IEnumerator CountdownRoutine()
		{
			timeCountdown = OilEventController.instance.secondsTillEndLeft;
			while (timeCountdown > 0)
			{
				timeCountdown = OilEventController.instance.secondsTillEndLeft;
				SetText();
				yield return new WaitForSeconds(1f);
			}
		}

		private void SetText()
		{
			// Hours are not wrapped: 3725 seconds shows 01:02:05, and 90000 shows 25:00:00.
			counterText.text = string.Format("{0:00}:{1:00}:{2:00}", timeCountdown / 3600, timeCountdown / 60 % 60, timeCountdown % 60);
		}

		private void MainButtonPressed()
		{
			GameLoader.Instance.PushScreen(9);
		}
	}
}
