/*
 * Shows the remaining event time and a filling progress bar on a button that opens the event
 * location screen. The bar's full span is the remaining time captured at Awake and again on every
 * eventActivated. While the button is enabled, a coroutine refreshes the text and fill once per
 * second. An arrow hint stays visible until the stored visited flag is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Tapitalist;

namespace OilEvent
{
    public class OilEventLocationBtnBehaviour : MonoBehaviour
    {
        [SerializeField] private Text timerText;
        [SerializeField] private Image progressBar;
        [SerializeField] private GameObject arrow;

        private Button mainBtn;
        private float timeToUpdate;
        private const float TIME_BETWEEN_UPDATES = 1f;
        private const string TIME_STRING = "{0:00}:{1:00}:{2:00}";

        private long maxTime;
        private IEnumerator countdownRoutine;

        /// <summary>
        /// Reads OilEventController.instance, so the controller must already exist when this runs.
        /// </summary>
        void Awake()
        {
            UpdateMaxTime();
            mainBtn = GetComponent<Button>();
            mainBtn.onClick.AddListener(MainButtonPressed);
            OilEventController.eventActivated += UpdateMaxTime;
        }

        void UpdateMaxTime()
        {
            maxTime = OilEventController.instance.secondsTillEndLeft;
        }

        void OnEnable()
        {
            arrow.SetActive(!PlayerPrefsSaves.GetBool("oilEventFirstVisit"));
            UpdateTimer();
        }

        /// <summary>
        /// Stops any earlier loop first so that re-enabling never runs two loops at once.
        /// </summary>
        void UpdateTimer()
        {
            if (countdownRoutine != null)
            {
                StopCoroutine(countdownRoutine);
                countdownRoutine = null;
            }

            countdownRoutine = UpdateTimerRoutine();
            StartCoroutine(countdownRoutine);
        }

        IEnumerator UpdateTimerRoutine()
        {
            while (true)
            {
                long secondsLeft = OilEventController.instance.secondsTillEndLeft;

                // For example, 3725 s formats as 01:02:05.
                timerText.text = string.Format(TIME_STRING,
                    Mathf.FloorToInt(secondsLeft / 3600),
                    Mathf.FloorToInt(secondsLeft / 60f % 60f),
                    Mathf.FloorToInt(secondsLeft) % 60);

                // The fill rises from 0 toward 1 as time runs out: with maxTime 86400 and 21600
                // left, it is 0.75.
                progressBar.fillAmount = 1 - (float)secondsLeft / (float)maxTime;

                yield return new WaitForSeconds(TIME_BETWEEN_UPDATES);
            }
        }

        void MainButtonPressed()
        {
            GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
            GameLoader.Instance.PushScreen((int)ScreenName.EventLocation);
        }

        /// <summary>
        /// Unsubscribes from the static event, which would otherwise keep calling this destroyed
        /// object.
        /// </summary>
        void OnDestroy()
        {
            OilEventController.eventActivated -= UpdateMaxTime; 
        }
    }
}
