/*
 * Shows idle hints on the main scene: once the countdown started by a tap or a screen change runs
 * out, a click effect and a finger are placed over the business action this class ranks highest,
 * or a swipe prompt appears when that business is at a later location. Update runs the countdown
 * and starts ClickRoutine. ClickRoutine calls FindCurrentTask once a second, and the Check methods
 * write lastBusiness and clickPosition for ShowClick and the finger. Taps, location or tutorial
 * changes and greeting collection restart the countdown and clear the hints. A separate timer
 * shows a booster advice panel and hides it after two taps.
 */
using System;
using System.Collections;
using Tapitalist;
using UnityEngine;
using UnitySceneManager = UnityEngine.SceneManagement.SceneManager;
using Scene = UnityEngine.SceneManagement.Scene;
using LoadSceneMode = UnityEngine.SceneManagement.LoadSceneMode;

public class AdviceController : MonoBehaviour {
    private Transform clickTransform;
    private GameObject clickObject;
    private GameObject fingerObject;
    private IEnumerator fingerRoutine;
    private Transform fingerTransform;
    private ParticleSystem[] clickParticles;
    private Vector3 clickPosition;
    /// <summary>
    /// A value of -1 means the countdown is stopped, because Update only decrements positive
    /// values; StartCountingTime arms it with TIME_BEFORE_ADVICE.
    /// </summary>
    private float currentTimeBeforeAdvice = -1f;
    private IEnumerator clickRoutine;
    private GameObject swipeAnimation;
    private IEnumerator swipeRoutine;
    private Business lastBusiness;
	private bool isBoosterAdviceShowed = false;
    /// <summary>
    /// Counts down every frame in BoosterAdviceUpdate. It starts at 20 s, becomes 30 s after the
    /// panel is shown, 10 s when conditions fail and 5 s on later returns to the main location.
    /// </summary>
    private float timeBeforeBoosterAdvice = BOOSTER_FIRST_TIME;
    private bool isFirstTime = true;
    private const float BOOSTER_FIRST_TIME = 20f;
    private const float BOOSTER_CHECK_TIME = 10f;
    private const float BOOSTER_SHORT_CHECK_TIME = 5f;
    private const float BOOSTER_RECHECK_TIME = 30f;
    /// <summary>
    /// Taps counted since the booster timer last fired; reaching TAPS_COUNT_TO_CLOSE hides a shown
    /// booster panel.
    /// </summary>
    private int tapsCount = 0;
    private const int TAPS_COUNT_TO_CLOSE = 2;
    /// <summary>
    /// A manager's money box must hold at least 1% of its capacity to be suggested, e.g. 50/4000 =
    /// 0.0125 qualifies and 30/4000 = 0.0075 is skipped.
    /// </summary>
    private const float MANAGER_MIN_PERCENTS = 0.01f;
    private const float TIME_BEFORE_ADVICE = 3f;
    private const int LOCATIONS_COUNT = 4;
    private const float TIME_BEFORE_TOUCH = 1f;
    /// <summary>
    /// Compared with a squared 2D distance, so the finger is snapped only when it is more than
    /// about 10.95 units from clickPosition.
    /// </summary>
    private const float FINGER_TOUCH_DUMP = 120f;
    /// <summary>
    /// Only ever set to true here, by the location and tutorial handlers; until then
    /// StartCountingTime does nothing and no hint can appear.
    /// </summary>
    private bool isAdvicesAvailable = false;
	/// <summary>
	/// True while the hint targets a manager's money box; Update then ignores taps so
	/// ManagerBusinessWasTapped can check whether the suggested business was hit.
	/// </summary>
	private bool isManagerTap = false;
    private Business managerBusiness;
	private bool isOnMainScene = true;
    /// <summary>
    /// Set by CheckForSwiping; while true, the click effect and finger are not moved or shown.
    /// </summary>
    private bool isSwiping = false;

    private void Start() {
        // The first scene was already loaded before the subscription below, so the flag is set
        // once by hand.
        OnSceneLoaded();
        UnitySceneManager.sceneLoaded += OnSceneLoaded;
        GameLoader.mainLocationShowed += LocationShowHandler;
        TutorialManager.tutorialActivated += TutorialShowHandler;
        BusinessWrapper.businessTapped += ManagerBusinessWasTapped;
        GameLoader.Instance.greetingModalCollect += ResetAdvice;
        TouchCamera.swipingToNextLocation += ResetAdvice;
    }

    /// <summary>
    /// Acts only when the tapped business is the one CheckForManagers suggested; it then drops the
    /// manager target and restarts the countdown like an ordinary tap.
    /// </summary>
    private void ManagerBusinessWasTapped(Business business, EventArgs e) {
        if(TutorialManager.Instance != null && TutorialManager.Instance.Step > TutorialManager.TutorialStep.SecondLocation_RebuyGame && !TutorialManager.Instance.IsPlayingTutorialStep && isManagerTap && managerBusiness == business) {
            isManagerTap = false;
            managerBusiness = null;
            StartCountingTime();
			StopClicking();
			StopSwiping();
        }
    }
    
    /// <summary>
    /// Performs the same reset as a tap, but only past the SecondLocation_RebuyGame step, with the
    /// main location shown and no tutorial step playing.
    /// </summary>
    private void ResetAdvice() {
        if (TutorialManager.Instance != null && TutorialManager.Instance.Step > TutorialManager.TutorialStep.SecondLocation_RebuyGame && GameLoader.Instance.IsMainLocationShowed() && !TutorialManager.Instance.IsPlayingTutorialStep) {
            isManagerTap = false;
            managerBusiness = null;
            StartCountingTime();
			StopClicking();
			StopSwiping();
        }
    }

    private void CreateClick() {
        clickObject = Instantiate(Resources.Load<GameObject>("Modals/tutorClick"), transform);
        clickTransform = clickObject.transform;
        // Only particle systems on the root object are collected, not on its children.
        clickParticles = clickTransform.GetComponents<ParticleSystem>();
    }

    /// <summary>
    /// The first showing since start or resume waits 20 s for booster advice and later showings
    /// wait 5 s; hiding the location clears every hint and hides the booster panel without
    /// animation.
    /// </summary>
    private void LocationShowHandler(bool isActive) {
        if (isActive && (TutorialManager.Instance != null && TutorialManager.Instance.Step > TutorialManager.TutorialStep.SecondLocation_RebuyGame) && !TutorialManager.Instance.IsPlayingTutorialStep) {
            isAdvicesAvailable = true;
            StartCountingTime();
            if (isFirstTime) {
                UpdateBoosterTime(BOOSTER_FIRST_TIME);
                isFirstTime = false;
            } else {
                UpdateBoosterTime(BOOSTER_SHORT_CHECK_TIME);
            }
        } else {
            StopCountingTime();
            StopClicking();
            StopSwiping();
            HideBoosters(true);
        }
    }

    /// <summary>
    /// Mirrors LocationShowHandler, but fires when a tutorial deactivates while the main location
    /// is shown.
    /// </summary>
    private void TutorialShowHandler(bool isActive) {
        if (!isActive && (TutorialManager.Instance != null && TutorialManager.Instance.Step > TutorialManager.TutorialStep.SecondLocation_RebuyGame) && GameLoader.Instance.IsMainLocationShowed()) {
            isAdvicesAvailable = true;
            StartCountingTime();
            if (isFirstTime) {
                UpdateBoosterTime(BOOSTER_FIRST_TIME);
                isFirstTime = false;
            } else {
                UpdateBoosterTime(BOOSTER_SHORT_CHECK_TIME);
            }
        } else {
            StopCountingTime();
            StopClicking();
            StopSwiping();
            HideBoosters(true);
        }
    }

    private void StartCountingTime() {
        if (isAdvicesAvailable && GameLoader.Instance.IsMainLocationShowed()) {
            currentTimeBeforeAdvice = TIME_BEFORE_ADVICE;
        }
    }

    private void StopCountingTime() {
        currentTimeBeforeAdvice = -1f;
    }

    /// <summary>
    /// Both the object and the coroutine are created lazily, and the null check keeps a second
    /// ClickRoutine from starting.
    /// </summary>
    private void StartClicking() {
        if (clickObject == null) {
            CreateClick();
        }
        clickObject.SetActive(true);
        if (clickRoutine == null) {
            clickRoutine = ClickRoutine();
            StartCoroutine(clickRoutine);
        }
    }

    /// <summary>
    /// The finger stays hidden here; FingerTouchRoutine reveals it one second later.
    /// </summary>
    private void ShowFinger() {
        if (fingerObject == null) {
            fingerObject = Instantiate(Resources.Load<GameObject>("Modals/touchFinger"), transform);
            fingerTransform = fingerObject.transform;
            fingerObject.SetActive(false);
        }

        if(((Vector2)(fingerTransform.position - clickPosition)).sqrMagnitude > FINGER_TOUCH_DUMP) {
            fingerTransform.position = clickPosition;
        }

        if (fingerRoutine == null) {
            fingerRoutine = FingerTouchRoutine();
            StartCoroutine(fingerRoutine);
        }
    }

    /// <summary>
    /// After one second the finger appears on the target, then every half second it is snapped
    /// again if ClickRoutine moved clickPosition beyond the threshold.
    /// </summary>
    IEnumerator FingerTouchRoutine() {
        yield return new WaitForSeconds(TIME_BEFORE_TOUCH);
        fingerTransform.position = clickPosition;
        fingerObject.SetActive(true);
        while(true) {
            yield return new WaitForSeconds(TIME_BEFORE_TOUCH * 0.5f);
            if(((Vector2)(fingerTransform.position - clickPosition)).sqrMagnitude > FINGER_TOUCH_DUMP) {
                fingerTransform.position = clickPosition;
            }
        }
    }

    /// <summary>
    /// Clearing isManagerTap makes the next tap reset hints normally, and nulling the routine
    /// fields lets StartClicking and ShowFinger start fresh coroutines.
    /// </summary>
    private void StopClicking() {
        isManagerTap = false;
        if (clickRoutine != null) {
            StopCoroutine(clickRoutine);
            clickRoutine = null;
        }
        if (clickObject != null) {
            clickObject.SetActive(false);
        }
        if (fingerObject != null) {
            fingerObject.SetActive(false);
        }
        if(fingerRoutine != null) {
            StopCoroutine(fingerRoutine);
            fingerRoutine = null;
        }
    }

    /// <summary>
    /// Re-evaluates the target once a second so the hint follows balance and state changes.
    /// </summary>
    private IEnumerator ClickRoutine() {
        while (true) {
            FindCurrentTask();
            yield return new WaitForSeconds(TIME_BEFORE_TOUCH);
        }
    }

    /// <summary>
    /// Example: a tap sets the countdown to 3 s. About three seconds of frames later it crosses
    /// zero once and starts the hints. After that it stays at or below zero, so this block does not
    /// run again until the next reset.
    /// </summary>
    private void Update() {
        if(!isOnMainScene) {
            return;
        }
        // The booster timer runs every frame on the main scene, independently of the tap handling
        // below.
        BoosterAdviceUpdate();
        if (Input.GetMouseButtonDown(0) && !isManagerTap) {
            StartCountingTime();
            StopClicking();
            StopSwiping();
        }
        if (currentTimeBeforeAdvice > 0) {
            currentTimeBeforeAdvice -= Time.deltaTime;
            if(currentTimeBeforeAdvice <= 0) {
                StartClicking();
                if (!isSwiping) {
                    ShowFinger();
                }
            }
        }
    }

    /// <summary>
    /// On resume the booster wait restarts at 20 s, and the next location showing is also treated
    /// as the first.
    /// </summary>
    private void OnApplicationPause(bool pause) {
        if (!pause) {
            isFirstTime = true;
            UpdateBoosterTime(BOOSTER_FIRST_TIME);
        }
    }

    private void FindCurrentTask() {
        // The short-circuit order sets the priority: manager money boxes, then unlocks, upgrades
        // and finally ready businesses. Only the first successful check writes clickPosition. If
        // none succeeds, StopSwiping clears lastBusiness and the swipe prompt.
        if(CheckForManagers() || CheckUnlockBusiness() || CheckUpgradeBusiness() || CheckClickableBusiness()) {
            if (!isSwiping) {
                ShowClick();
            }
        } else {
            StopSwiping();
        }
    }

    /// <summary>
    /// Replays every particle system on each call, so the effect pulses once per ClickRoutine
    /// cycle.
    /// </summary>
    private void ShowClick() {
        clickTransform.position = clickPosition;
        foreach(ParticleSystem p in clickParticles) {
            p.Play();
        }
    }

    /// <summary>
    /// Picks the most expensive affordable unlock at the current or a later location whose level
    /// has activated at least once. The candidate is either a business opened with
    /// openingPriceBacks or a stuff category priced by its cheapest item. Ties keep the first
    /// found, e.g. affordable prices 100, 500 and 500 select the first 500.
    /// </summary>
    private bool CheckUnlockBusiness() {
        Business lastBusiness = null;
        int currentLocation = GameLoader.Instance.currentLocationFocus;
        long lastPrice = 0;
        foreach (Business business in GameLoader.Instance.businesses.Values) {
            if (business.openingPriceBacks <= GameLoader.Instance.player.Balance && business.state == Business.State.NotActive && business.gameLevel >= currentLocation && business.backsPaid <= 0 && GameLoader.Instance.gameLevels[business.gameLevel].activated >= 1) {
                // In a location with no activated businesses, only business number 0 is suggested.
                if(business.number != 0 && GameLoader.Instance.gameLevels[business.gameLevel].ActivatedBusinesses == 0) {
                    continue;
                }
                if (lastBusiness == null) {
                    lastBusiness = business;
                    lastPrice = lastBusiness.openingPriceBacks;
                } else if(lastPrice < business.openingPriceBacks) {
                    lastBusiness = business;
                    lastPrice = lastBusiness.openingPriceBacks;
                }
            }
            // A stuff purchase is suggested only once its location has an activated business and
            // the category is not yet bought.
            if (business.stuffGoldPaid == 0 && business.stuffCategory != Stuff.Category.None && business.gameLevel >= currentLocation && GameLoader.Instance.gameLevels[business.gameLevel].activated >= 1 && GameLoader.Instance.gameLevels[business.gameLevel].ActivatedBusinesses >= 1 && business.state == Business.State.NotActive && !GameLoader.Instance.IsStuffCategoryBought(business.stuffCategory)) {
                long price = MarketCanvas.GetPriceOfCheapestStuff(business.stuffCategory);
                if (price > GameLoader.Instance.player.Balance) {
                    continue;
                }
                if (lastBusiness == null) {
                    lastBusiness = business;
                    lastPrice = price;
                } else if (lastPrice < price) {
                    lastBusiness = business;
                    lastPrice = price;
                }
            }
        }

        if (lastBusiness != null) {
            // The local variable shadows the field, so it is copied here for CheckForSwiping to
            // read.
            this.lastBusiness = lastBusiness;
            // For a business at a later location the swipe prompt is shown instead and
            // clickPosition is left unchanged. The method still returns true, so lower-priority
            // checks are skipped.
            if (!CheckForSwiping()) {
                clickPosition = GameLoader.Instance.busRetrieverScript.GetBusinessWrapperByName(lastBusiness.name).GetLockButtonPosition();
            }
            return true;
        }
        
        return false;
    }

    /// <summary>
    /// Picks the most expensive affordable upgrade at the current location only, among active
    /// businesses with an active panel that are not at their last level, e.g. with 5 levels,
    /// currentLevel 4 is excluded.
    /// </summary>
    private bool CheckUpgradeBusiness() {
        Business lastBusiness = null;
        int currentLocation = GameLoader.Instance.currentLocationFocus;
        foreach (Business business in GameLoader.Instance.businesses.Values) {
            if (business.levels[business.currentLevel].price <= GameLoader.Instance.player.Balance && business.state >= Business.State.Level1 && business.gameLevel == currentLocation && business.currentLevel < business.levels.Length - 1 && GameLoader.Instance.busRetrieverScript.GetBusinessWrapperByName(business.name).IsPanelActive()) {
                if (lastBusiness == null) {
                    lastBusiness = business;
                }else if(lastBusiness.levels[lastBusiness.currentLevel].price < business.levels[business.currentLevel].price){
                    lastBusiness = business;
                }
            }
        }

        if (lastBusiness != null) {
            this.lastBusiness = lastBusiness;
            clickPosition = GameLoader.Instance.busRetrieverScript.GetBusinessWrapperByName(lastBusiness.name).GetUpgradeBtnTextPosition();
            return true;
        }
        
        return false;
    }

    /// <summary>
    /// Picks a business to tap at the current location. A business without a manager whose timer
    /// has run out scores its level reward. A business with a manager scores its manager's money
    /// box, with no state or timer check. Because the first test is reward &lt;= 0, a candidate
    /// scoring zero is replaced by the next one whatever its score.
    /// </summary>
    private bool CheckClickableBusiness() {
        Business lastBusiness = null;
        long reward = -1;
        int currentLocation = GameLoader.Instance.currentLocationFocus;
        foreach (Business business in GameLoader.Instance.businesses.Values) {
            if (business.state >= Business.State.Level1 && business.timer <= 0 && !business.HasManager && business.gameLevel == currentLocation) {
                if(reward <= 0) {
                    lastBusiness = business;
                    reward = lastBusiness.levels[business.currentLevel].reward;
                }else if(reward < business.levels[business.currentLevel].reward) {
                    lastBusiness = business;
                    reward = lastBusiness.levels[business.currentLevel].reward;
                }
            } else if (business.HasManager && business.gameLevel == currentLocation) {
                if (reward <= 0) {
                    lastBusiness = business;
                    reward = GameLoader.Instance.managers[business.managerName].moneyBox;
                } else if (reward < GameLoader.Instance.managers[business.managerName].moneyBox) {
                    lastBusiness = business;
                    reward = GameLoader.Instance.managers[business.managerName].moneyBox;
                }
            }
        }
        
        if (lastBusiness != null) {
            this.lastBusiness = lastBusiness;
            clickPosition = GameLoader.Instance.busRetrieverScript.GetBusinessWrapperByName(lastBusiness.name).transform.position;
            return true;
        }
        
        return false;
    }

    /// <summary>
    /// Picks the active business at the current location whose manager holds the largest money box
    /// at or above 1% of capacity. It sets isManagerTap and managerBusiness so Update and
    /// ManagerBusinessWasTapped treat the next tap specially, and clears both when none qualifies.
    /// </summary>
    private bool CheckForManagers() {
        Business lastBusiness = null;
        long reward = -1;
        Manager lastManager = null;
        int currentLocation = GameLoader.Instance.currentLocationFocus;
        foreach (Business business in GameLoader.Instance.businesses.Values) {
            if (business.HasManager && business.state >= Business.State.Level1 && business.gameLevel == currentLocation) {
                lastManager = GameLoader.Instance.managers[business.managerName];
                if((float)lastManager.moneyBox / (float)lastManager.capacity < MANAGER_MIN_PERCENTS) {
                    continue;
                }
                if (reward <= 0) {
                    lastBusiness = business;
                    reward = lastManager.moneyBox;
                } else if (reward < lastManager.moneyBox) {
                    lastBusiness = business;
                    reward = lastManager.moneyBox;
                }
            }
        }

        if (lastBusiness != null) {
            this.lastBusiness = lastBusiness;
            managerBusiness = lastBusiness;
            clickPosition = GameLoader.Instance.busRetrieverScript.GetBusinessWrapperByName(lastBusiness.name).transform.position;
            isManagerTap = true;
            return true;
        }
        isManagerTap = false;
        managerBusiness = null;
        return false;
    }

    /// <summary>
    /// Creates the swipe zone under the UI canvas when lastBusiness is at a later location and
    /// removes it otherwise. Only CheckUnlockBusiness admits later locations, so only unlock
    /// targets can set isSwiping.
    /// </summary>
    private bool CheckForSwiping() {
        if(lastBusiness == null) {
            if(swipeRoutine != null) {
                StopCoroutine(swipeRoutine);
                Destroy(swipeAnimation);
                swipeRoutine = null;
            }
            isSwiping = false;
            return false;
        }
        if (lastBusiness.gameLevel > GameLoader.Instance.currentLocationFocus) {
            if (swipeRoutine == null) {
                if (swipeAnimation == null) {
                    swipeAnimation = Instantiate(Resources.Load<GameObject>("Modals/swipeZone"), UICanvas.Instance.transform);
                }
                swipeRoutine = WaitForSwipeRoutine();
                StartCoroutine(swipeRoutine);
            }
            isSwiping = true;
            return true;
        } else if (swipeRoutine != null) {
            StopCoroutine(swipeRoutine);
            Destroy(swipeAnimation);
            swipeRoutine = null;
        }
        isSwiping = false;
        return false;
    }

    /// <summary>
    /// Polls every frame until the player focuses the target's location, then destroys the prompt
    /// and clears the routine so a new one can start. isSwiping keeps its value until the next
    /// CheckForSwiping.
    /// </summary>
    private IEnumerator WaitForSwipeRoutine() {
        while(GameLoader.Instance.currentLocationFocus != lastBusiness.gameLevel) {
            yield return null;
        }
        Destroy(swipeAnimation);
        swipeRoutine = null;
    }

    
    private void StopSwiping() {
        // Clearing lastBusiness first sends CheckForSwiping down its removal branch.
        lastBusiness = null;
        CheckForSwiping();
    }

    /// <summary>
    /// Requires all three boosters inactive, the main location shown, no tutorial step playing and
    /// the tutorial past Booster2X.
    /// </summary>
    private bool CheckBoosterAdviceConditions() {
        bool areBoostersNotActivated = !GameLoader.Instance.booster2X.IsActive && !GameLoader.Instance.booster300Percents.IsActive && !GameLoader.Instance.boosterPercent.IsActive;
        bool canBoostersShow = GameLoader.Instance.IsMainLocationShowed() && !TutorialManager.Instance.IsPlayingTutorialStep;
        bool tutorialCondition = TutorialManager.Instance.Step > TutorialManager.TutorialStep.Booster2X;
        return areBoostersNotActivated && canBoostersShow && tutorialCondition;
    }

	/// <summary>
	/// When the timer runs out, tapsCount is reset before ShowBoosters rearms the timer to 30 or 10
	/// s. Taps from that frame on are counted, so two taps after the panel appears hide it with
	/// animation.
	/// </summary>
	private void BoosterAdviceUpdate()
    {
        timeBeforeBoosterAdvice -= Time.deltaTime;
        if (timeBeforeBoosterAdvice <= 0)
        {
            tapsCount = 0;
            ShowBoosters();
        }
        if(Input.GetMouseButtonDown(0)) {
            tapsCount++;
        }
        if(tapsCount >= TAPS_COUNT_TO_CLOSE && isBoosterAdviceShowed) {
            HideBoosters(false);
        }
    }

    private void ShowBoosters() {
        if(UICanvas.Instance == null) {
            return;
        }
        if (CheckBoosterAdviceConditions()) {
            UICanvas.Instance.GetBoosterAdviceScript().Show();
            timeBeforeBoosterAdvice = BOOSTER_RECHECK_TIME;
            isBoosterAdviceShowed = true;
        } else {
            timeBeforeBoosterAdvice = BOOSTER_CHECK_TIME;
        }
    }

    /// <summary>
    /// InstaHide is used when leaving the location or during tutorials; the animated Hide is used
    /// after taps.
    /// </summary>
    private void HideBoosters(bool isInstaHide) {
        if (UICanvas.Instance == null)
        {
            return;
        }
        if(isInstaHide) {
            UICanvas.Instance.GetBoosterAdviceScript().InstaHide();
        } else {
            UICanvas.Instance.GetBoosterAdviceScript().Hide();
        }
        isBoosterAdviceShowed = false;
    }

    private void OnSceneLoaded(Scene thisScene, LoadSceneMode thisMode) {
        OnSceneLoaded();
    }

    private void OnSceneLoaded() {
        // Only the active scene named "scene" counts as the main scene.
        isOnMainScene = UnitySceneManager.GetActiveScene().name == "scene";
    }

    private void UpdateBoosterTime(float newTime) {
        timeBeforeBoosterAdvice = newTime;
    }
}
