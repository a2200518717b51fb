/*
 * Shows a booster's remaining time as HH:MM:SS text and a progress bar. Start picks one of the
 * loader's three boosters from the serialized boosterType and calls Show, which records the
 * current timer as the full length. Update refreshes the display once per second and hides the
 * panel and particles when the booster is over.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BoosterTimerBehaviour : MonoBehaviour
{
    [SerializeField]
    Text timerText;
    [SerializeField]
    Image progressBar;
    [SerializeField]
    GameObject timePanelObject;
    [SerializeField]
    protected GameAnalytics.RewardedVideoType boosterType;
    [SerializeField]
    GameObject particlesObject;

    protected Booster thisBooster;

    float timeToUpdate = 0;

    float maxTime = 0;
    const float TIME_BETWEEN_UPDATES = 1;

    const string TIME_STRING = "{0:00}:{1:00}:{2:00}";

    // Use this for initialization
    protected virtual void Start () {
        switch (this.boosterType) {
            case GameAnalytics.RewardedVideoType.Booster300Percents:
                this.thisBooster = Tapitalist.GameLoader.Instance.booster300Percents;
                break;
            case GameAnalytics.RewardedVideoType.Booster100Percents:
                this.thisBooster = Tapitalist.GameLoader.Instance.boosterPercent;
                break;
            case GameAnalytics.RewardedVideoType.BoosterAcceleration:
                this.thisBooster = Tapitalist.GameLoader.Instance.booster2X;
                break;
        }
        Show();
	}

    void Update()
    {
        this.timeToUpdate -= Time.deltaTime;
        if (this.timeToUpdate <= 0)
        {
            UpdateTimer();
            this.timeToUpdate = TIME_BETWEEN_UPDATES;
        }
    }

    /// <summary>
    /// Before Start has chosen a booster, thisBooster is null, so the refresh is skipped on the
    /// first enable.
    /// </summary>
    void OnEnable()
    {
        if (this.thisBooster != null)
        {
            UpdateTimer();
        }
    }

    public virtual void Show()
    {
        timePanelObject.SetActive(true);
        particlesObject.SetActive(true);
        
        // The timer at this moment becomes the full bar, so the fill starts at 0 and reaches 1 as
        // the timer runs out.
        maxTime = thisBooster.Timer;
        timeToUpdate = TIME_BETWEEN_UPDATES;
        UpdateTimer();
    }
	
	/// <summary>
	/// A timer of 3725 shows as 01:02:05. Hide only deactivates the panel and particles, so Update
	/// keeps calling this.
	/// </summary>
	void UpdateTimer()
    {
        timerText.text = String.Format(TIME_STRING, 
            Mathf.FloorToInt(thisBooster.Timer / (60 * 60)),
            Mathf.FloorToInt(thisBooster.Timer / 60) % 60,
            Mathf.FloorToInt(thisBooster.Timer) % 60);
        progressBar.fillAmount = 1 - thisBooster.Timer / maxTime;
        if (thisBooster.Timer <= 0 || thisBooster.IsActive == false) {
            Hide();
        }
    }

    void Hide()
    {
        timePanelObject.SetActive(false);
        particlesObject.SetActive(false);
    }
}
