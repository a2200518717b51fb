/*
 * Runs the main screen's heads-up canvas as a single instance reached through Instance, wiring
 * header and footer buttons to screen pushes, booster activation and modals. Awake registers the
 * instance and the oil event handlers. Start then initializes child notifications, adds button
 * listeners and event subscriptions, and calls each update handler once so balance, gold and level
 * texts are filled before any event arrives. Update counts down the location banner opened by
 * ShowStars and recomputes the booster time span. UpdatePlayerLevel also performs level-ups,
 * changing the player's expenditure, balance and level. OnDestroy removes every static and booster
 * event subscription added in Awake, Start and SubscribeToBoosters.
 */
using Tapitalist;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using System.Collections;
using OilEvent;

public class UICanvas : MonoBehaviour, IUITargetPosition
{
    /// <summary>
    /// Assigned in each Awake, so the most recently awoken canvas is the one returned.
    /// </summary>
    private static UICanvas _instance;

    [SerializeField]
    private Button playerAvatarButton;
    [SerializeField]
    private Button bankButton;
    [SerializeField]
    private Button playerGoldButton;
    [SerializeField]
    private Button menuButton;
    [SerializeField]
    private Button homeLocationButton;
    [SerializeField]
    private Button upButton;
    [SerializeField]
    private Button downButton;
    [SerializeField]
    private Button booster2XButton;
    [SerializeField]
    private Button boosterRewardButton;
    [SerializeField]
    public Button booster300Percents;

    public GameObject locationAndStars;
    public Sprite starFull;
    public Sprite starEmpty;
    public GameObject star1Object;
    public GameObject star2Object;
    public GameObject star3Object;
    public Text locationName;

    /// <summary>
    /// Seconds left on the location name and stars banner; ShowStars resets it to _duration, which
    /// stays 2 because it is not serialized.
    /// </summary>
    private float _timer;
    private float _duration = 2.0f;

    /// <summary>
    /// Booster slots 0, 1 and 2; null until ShowBooster or InitializeBoosters fills them, and
    /// UpdateBoosterButton skips a null slot.
    /// </summary>
    private Booster _booster2X;
    private Booster _percents50;
    private Booster _percents300;

    /// <summary>
    /// Remaining time of the last active booster checked in Update plus one second; if several are
    /// active, the 300 booster wins because it is checked last.
    /// </summary>
    private TimeSpan _timeSpan;

    [SerializeField]
    private Button freeGoldButton;

    [SerializeField] List<UICanvasNotificBehaviour> notifScripts;

    private GameObject discountObject;

    /// <summary>
    /// Once set, later sell-out activations skip creating the panel again.
    /// </summary>
    private bool isDiscountActivated;

    private PlayerAvatarBehaviour playerImageScript;

    public Text balanceText;
    public Text goldText;
    public Text playerLevelText;
    [SerializeField] private Text playerBalanceAnimatableText;
    [SerializeField] private CanvasGroupBehaviour boosterAdviceScript;
    [SerializeField] private BoosterTimerBehaviour[] boosterTimerBehaviour;
    [SerializeField] private List<Transform> particlesTargetTransforms;
    [SerializeField] private Button tipBtn;
    [SerializeField] private Button facebookBtn;
    [SerializeField] private RectTransform offerPanelTransform;
    [SerializeField] private LocationLoadingNotification loadingLocationNotif;

    public Transform levelProgressBar;
    private Image levelProgressBarImage;
    /// <summary>
    /// Kept so a new gain restarts the hide delay instead of running two hide routines.
    /// </summary>
    private Coroutine disableBalanceTextRoutine;

    /// <summary>
    /// The spawned oil event button, or null while none is shown.
    /// </summary>
    private GameObject eventTag;

    public static UICanvas Instance
    {
        get
        {
            return _instance;
        }
    }

    private void Awake()
    {
        _instance = this;

        // Renders and raycasts the canvas against the main camera.
        GetComponent<Canvas>().worldCamera = Camera.main;

        // Subscribed here rather than in Start, so an event raised between Awake and Start is
        // still handled.
        OilEventController.eventActivated += StartUpEvent;
        OilEventController.eventFinished += FinishEvent;
    }

    void Start()
    {
        loadingLocationNotif.Initialize();
        SubscribeToBoosters();

        for (int i = 0; i < notifScripts.Count; i++)
        {
            notifScripts[i].Initialize();
        }

        // Found by hierarchy path; renaming any of these children makes Find return null and Start
        // throw here.
        playerImageScript = transform.Find("PlayerInfo/Player/PlayerAvatar").GetComponent<PlayerAvatarBehaviour>();
        playerImageScript.Initialize();
        playerAvatarButton.onClick.AddListener( () =>
        {
            GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
            GameLoader.Instance.PushScreen((int)ScreenName.HomeLocation);
        } );
        bankButton.onClick.AddListener( () =>
        {
            GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
            GameLoader.Instance.PushScreen((int)ScreenName.Bank);
        });
        playerGoldButton.onClick.AddListener( () =>
        {
            GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
            GameLoader.Instance.PushScreen((int)ScreenName.Bank);
        });
        menuButton.onClick.AddListener( () =>
        {
            GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
            GameLoader.Instance.PushScreen((int)ScreenName.Menu);
        } );
        homeLocationButton.onClick.AddListener(() =>
        {
            GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
            GameLoader.Instance.PushScreen((int)ScreenName.HomeLocation);
        });
        SpawnHomeLocationBtnArrow();
        // Indices 0, 1 and 2 must match the slots used by ShowBooster, TryActivateBooster and
        // boosterTimerBehaviour.
        booster2XButton.onClick.AddListener(() => { TryActivateBooster(0); });
        boosterRewardButton.onClick.AddListener(() => { TryActivateBooster(1); });
        booster300Percents.onClick.AddListener(() => { TryActivateBooster(2); });

        levelProgressBarImage = levelProgressBar.GetComponent<Image>();

        // Two handlers on one event: the first shows the animated gain, the second rewrites the
        // total.
        Player.BalanceChanged += BalanceChanged;
        Player.BalanceChanged += UpdateBalance;
        Player.ExpenditureChanged += UpdatePlayerLevel;
        LocalizationController.languageChanged += UpdateLevelProgressBar;
        Player.GoldChanged += UpdatePlayerGold;
        GameLevel.StarsUpdated += UpdateZeroNotification;

        // These handlers ignore their arguments, so null is passed to fill the texts once at
        // startup.
        UpdateBalance(null, null);
        UpdatePlayerGold(null, null);
        UpdatePlayerLevel(null, null);


        // The FreeGold listener is added only here or in DeactivateFirstSellOut, which clears
        // listeners before adding its own.
        if (GameLoader.Instance.player.freeGold.Enabled())
        {
            EnableFreeGoldButton(true);
            freeGoldButton.onClick.AddListener(() =>
            {
                GameLoader.Instance.ShowModal(ModalName.FreeGold);
            });
        }
        else
        {
            EnableFreeGoldButton(false);
        }

        // The location scroll arrows are kept only on the Windows player and editor; other
        // platforms hide them.
        if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
        {
            upButton.onClick.AddListener(UpButtonClicked);
            downButton.onClick.AddListener(DownButtonClicked);
        }
        else
        {
            upButton.gameObject.SetActive(false);
            downButton.gameObject.SetActive(false);
        }
        // A booster that still has time left is shown now, since otherwise ShowBooster is reached
        // only through boosterActivated.
        if (GameLoader.Instance.booster2X.Timer > 0)
        {
            ShowBooster(GameLoader.Instance.booster2X, 0);
        }
        if (GameLoader.Instance.boosterPercent.Timer > 0)
        {
            ShowBooster(GameLoader.Instance.boosterPercent, 1);
        }
        if (GameLoader.Instance.booster300Percents.Timer > 0)
        {
            ShowBooster(GameLoader.Instance.booster300Percents, 2);
        }
        // Counts come straight from GameLoader because the booster fields may still be null here.
        UpdateBoosterButton(booster2XButton, GameLoader.Instance.booster2X);
        UpdateBoosterButton(boosterRewardButton, GameLoader.Instance.boosterPercent);
        UpdateBoosterButton(booster300Percents, GameLoader.Instance.booster300Percents);

        // Both branches subscribe; the active case first builds the sell-out panel.
        if (DiscountController.instance.discountDict[Discount.DiscountType.startSellOut].isActive)
        {
            DeactivateFirstSellOut(Discount.DiscountType.startSellOut, true);
            Discount.discountEvent += DeactivateFirstSellOut;
        }
        else
        {
            Discount.discountEvent += DeactivateFirstSellOut;
        }

        // The canvas is hidden unless Locations is on top of the screen stack, but Start still
        // runs the lines below.
        if (GameLoader.Instance.scenesStack.Peek() != (int)ScreenName.Locations)
        {
            gameObject.SetActive(false);
        }
        // While a modal is showing, clicks on this canvas are ignored.
        EnableGraphicRaycaster(!GameLoader.Instance.ModalIsShowing);

        StartUpEvent();
    }

    private void SubscribeToBoosters()
    {
        GameLoader.Instance.booster2X.boosterActivated += ShowBooster;
        GameLoader.Instance.boosterPercent.boosterActivated += ShowBooster;
        GameLoader.Instance.booster300Percents.boosterActivated += ShowBooster;
    }





    private void Update()
    {
        // While the banner timer runs, the name is refreshed every frame so focus changes show up;
        // once it expires the banner is hidden.
        if (_timer > 0)
        {
            _timer -= Time.deltaTime;
            UpdateLocationName();
        }
        else
        {
            _timer = 0f;
            locationAndStars.SetActive(false);
        }

        if (_booster2X != null && _booster2X.IsActive)
        {
            _timeSpan = TimeSpan.FromSeconds(_booster2X.Timer + 1);
        }
        if (_percents50 != null && _percents50.IsActive)
        {
            _timeSpan = TimeSpan.FromSeconds(_percents50.Timer + 1);
        }
        if (_percents300 != null && _percents300.IsActive)
        {
            _timeSpan = TimeSpan.FromSeconds(_percents300.Timer + 1);
        }
    }

    private void UpButtonClicked()
    {
        // Focus stays within 0 to gameLevels.Count - 1.
        if (GameLoader.Instance.currentLocationFocus >= GameLoader.Instance.gameLevels.Count - 1) return;

        GameLoader.Instance.currentLocationFocus++;
        // Locations are 480 units apart vertically, for example focus 2 puts the camera at y 960;
        // z -10 keeps it in front.
        Camera.main.transform.position = new Vector3(0, GameLoader.Instance.currentLocationFocus * 480, -10);
    }
    private void DownButtonClicked()
    {
        if (GameLoader.Instance.currentLocationFocus < 1) return;

        GameLoader.Instance.currentLocationFocus--;
        Camera.main.transform.position = new Vector3(0, GameLoader.Instance.currentLocationFocus * 480, -10);
    }
    private void UpdateLocationName()
    {
        int i = GameLoader.Instance.currentLocationFocus;
        // The localization key is "city" followed by the level's name.
        locationName.text = SmartLocalization.LanguageManager.Instance.GetTextValue("city" + GameLoader.Instance.gameLevels[i].name);
        // Locations 3 and 4 use the smaller font size.
        if (i == 3 || i == 4)
        {
            locationName.fontSize = 50;
        }
        else
        {
            locationName.fontSize = 60;
        }
    }
    /// <summary>
    /// A Stars value of 1 to 3 fills that many stars; any other value shows all three empty. The
    /// banner then stays up for _duration seconds.
    /// </summary>
    public void ShowStars(int gameLevel)
    {
        switch (GameLoader.Instance.gameLevels[gameLevel].Stars)
        {
            case 1:
                star1Object.GetComponent<Image>().sprite = starFull;
                star2Object.GetComponent<Image>().sprite = starEmpty;
                star3Object.GetComponent<Image>().sprite = starEmpty;
                break;
            case 2:
                star1Object.GetComponent<Image>().sprite = starFull;
                star2Object.GetComponent<Image>().sprite = starFull;
                star3Object.GetComponent<Image>().sprite = starEmpty;
                break;
            case 3:
                star1Object.GetComponent<Image>().sprite = starFull;
                star2Object.GetComponent<Image>().sprite = starFull;
                star3Object.GetComponent<Image>().sprite = starFull;
                break;
            default:
                star1Object.GetComponent<Image>().sprite = starEmpty;
                star2Object.GetComponent<Image>().sprite = starEmpty;
                star3Object.GetComponent<Image>().sprite = starEmpty;
                break;
        }
        locationAndStars.SetActive(true);
        _timer = _duration;
    }
    /// <summary>
    /// Stores the booster in its slot, refreshes its count and shows its timer; a boosterType
    /// outside 0 to 2 is ignored.
    /// </summary>
    public void ShowBooster(Booster booster, int boosterType)
    {
        switch (boosterType)
        {
            case 0:
                _booster2X = booster;
                UpdateBoosterButton(booster2XButton, _booster2X);
                boosterTimerBehaviour[0].Show();
                break;
            case 1:
                _percents50 = booster;
                UpdateBoosterButton(boosterRewardButton, _percents50);
                boosterTimerBehaviour[1].Show();
                break;
            case 2:
                _percents300 = booster;
                UpdateBoosterButton(booster300Percents, _percents300);
                boosterTimerBehaviour[2].Show();
                break;
        }
    }

    /// <summary>
    /// A positive Count is shown as the number, zero or less as "+". The label is taken from the
    /// descendants of the button's first child.
    /// </summary>
    private void UpdateBoosterButton(Button button, Booster booster)
    {
        if (booster == null)
            return;
        if (booster.Count > 0)
        {
            button.transform.GetChild(0).GetComponentInChildren<Text>().text = booster.Count.ToString();
        }
        else
        {
            button.transform.GetChild(0).GetComponentInChildren<Text>().text = "+";
        }
    }

    /// <summary>
    /// Uses the stored slots, so boosters never shown are skipped unless InitializeBoosters ran
    /// first.
    /// </summary>
    public void UpdateBoostersButtons()
    {
        UpdateBoosterButton(booster2XButton, _booster2X);
        UpdateBoosterButton(boosterRewardButton, _percents50);
        UpdateBoosterButton(booster300Percents, _percents300);
    }

    /// <summary>
    /// Fills only empty slots, keeping any booster already set by ShowBooster.
    /// </summary>
    public void InitializeBoosters()
    {
        if (_booster2X == null)
            _booster2X = GameLoader.Instance.booster2X;
        if (_percents50 == null)
            _percents50 = GameLoader.Instance.boosterPercent;
        if (_percents300 == null)
            _percents300 = GameLoader.Instance.booster300Percents;
    }

    /// <summary>
    /// If Activate(false) returns false, the modal for that booster opens instead.
    /// </summary>
    private void TryActivateBooster(int boosterType)
    {
        switch (boosterType)
        {
            case 0:
                if (!GameLoader.Instance.booster2X.Activate(false)) { GameLoader.Instance.ShowModal(ModalName.Booster2XFaster); }
                break;
            case 1:
                if (!GameLoader.Instance.boosterPercent.Activate(false)) { GameLoader.Instance.ShowModal(ModalName.Booster100Percents); }
                break;
            case 2:
                if (!GameLoader.Instance.booster300Percents.Activate(false)) { GameLoader.Instance.ShowModal(ModalName.Booster300Percents); }
                break;
        }
    }

    /// <summary>
    /// Enabling is refused while the start sell-out discount is active; disabling always applies. A
    /// missing button is skipped.
    /// </summary>
    public void EnableFreeGoldButton(bool isEnabled)
    {
        if (isEnabled)
        {
            if (DiscountController.instance.discountDict.ContainsKey(Discount.DiscountType.startSellOut)
                && DiscountController.instance.discountDict[Discount.DiscountType.startSellOut].isActive) return;
        }
        if (freeGoldButton != null)
        {
            freeGoldButton.gameObject.SetActive(isEnabled);
        }
    }

    /// <summary>
    /// Handles both directions. True builds the sell-out panel once and hides free gold. False
    /// destroys the panel and restores free gold if it is enabled. discountType is not read, so
    /// every discountEvent drives this panel.
    /// </summary>
    public void DeactivateFirstSellOut(Discount.DiscountType discountType, bool isActive)
    {
        if(isActive)
        {
            if (isDiscountActivated)
                return;
            isDiscountActivated = true;
            discountObject = Instantiate(Resources.Load<GameObject>("Discounts/firstSellOutUI"), offerPanelTransform);
            discountObject.GetComponentInChildren<Button>().onClick.AddListener(() =>
            {
                GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
                GameLoader.Instance.PushScreen((int)ScreenName.Bank);
            });
            EnableFreeGoldButton(false);
        }
        else
        {
            Destroy(discountObject);
            if (GameLoader.Instance.player.freeGold.Enabled())
            {
                EnableFreeGoldButton(true);
                // Listeners are cleared first so repeated calls do not stack duplicate FreeGold
                // listeners.
                freeGoldButton.onClick.RemoveAllListeners();
                freeGoldButton.onClick.AddListener(() =>
                {
                    GameLoader.Instance.ShowModal(ModalName.FreeGold);
                });
            }
            else
            {
                EnableFreeGoldButton(false);
            }
        }   
    }

    private void BalanceChanged(System.Object sender, Player.StringEventArgs e)
    {  
        // A gain whose text is exactly "0" shows nothing.
        if (e.Value != "0") {
            playerBalanceAnimatableText.text = "+ " + e.Value;
            playerBalanceAnimatableText.gameObject.SetActive(true);
            Animator animationController = playerBalanceAnimatableText.GetComponent<Animator>();
            // Coroutines cannot start on an inactive canvas, so in that case the label stays
            // visible until a later gain on an active canvas hides it.
            if (gameObject.activeSelf) {
                if (disableBalanceTextRoutine != null) {
                    StopCoroutine(disableBalanceTextRoutine);
                }
                disableBalanceTextRoutine = StartCoroutine(DisableBalanceTextAnimation());
            }
        }
    }

    IEnumerator DisableBalanceTextAnimation() {
        // Hides the gain label 0.58 seconds after the latest gain.
        yield return new WaitForSeconds(0.58f);
        playerBalanceAnimatableText.gameObject.SetActive(false);
    }

    private void UpdateBalance(System.Object sender, Player.StringEventArgs e)
    {
        balanceText.text = "$ " + MyUtils.FormatMoney(GameLoader.Instance.player.Balance);
    }

    private void UpdatePlayerGold(System.Object sender, EventArgs e)
    {
        goldText.text = MyUtils.FormatGoldReserve(GameLoader.Instance.player.Gold);
    }

    private void UpdatePlayerLevel(System.Object sender, EventArgs e)
    {
        bool playerUpgrade = false;

        // At the last level nothing is checked. Otherwise levels[i].price is the cost of leaving
        // level i, and the scan runs from the second-to-last level down to the current one; the
        // first price met wins. Example: 5 levels, current 1, expenditure 300, prices 100, 200,
        // 400, 800: i=3 and i=2 fail, i=1 passes, so the player reaches level 2 and gets
        // levels[1].reward.
        if (GameLoader.Instance.player.CurrentPlayerLevel + 1 != GameLoader.Instance.player.levels.Count)
        {
            for (int i = GameLoader.Instance.player.levels.Count - 2; i >= 0 && i >= GameLoader.Instance.player.CurrentPlayerLevel && !playerUpgrade; i--)
            {
                if (GameLoader.Instance.player.Expenditure >= GameLoader.Instance.player.levels[i].price)
                {
                    // Expenditure restarts at zero after a level-up, and at most one level is
                    // gained per call.
                    GameLoader.Instance.player.Expenditure = 0;
                    GameLoader.Instance.player.Balance += GameLoader.Instance.player.levels[i].reward;
                    GameLoader.Instance.player.CurrentPlayerLevel = i + 1;
                    // The level-up modal opens only when Locations is the top screen.
                    if (GameLoader.Instance.scenesStack.Peek() == (int)ScreenName.Locations)
                    {
                        GameLoader.Instance.ShowModal(ModalName.NewPlayerLevel);
                    }
                    playerUpgrade = true;
                }
            }
        }

        // Shown one-based: internal level 0 displays as level 1.
        playerLevelText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("level") + " " + (GameLoader.Instance.player.CurrentPlayerLevel + 1).ToString();
        UpdatePlayerLevelProgressBar();
    }

    /// <summary>
    /// A language change reruns the whole level update so the localized "level" label is rebuilt.
    /// </summary>
    private void UpdateLevelProgressBar(){
        UpdatePlayerLevel (null, null);
    }
    private void UpdatePlayerLevelProgressBar()
    {
        // At the last level the bar is left as it is. Otherwise fill is expenditure over the
        // current level's price, for example 150 / 200 = 0.75.
        if (GameLoader.Instance.player.CurrentPlayerLevel + 1 != GameLoader.Instance.player.levels.Count)
        {
            levelProgressBarImage.fillAmount = (float)GameLoader.Instance.player.Expenditure / (float)GameLoader.Instance.player.levels[GameLoader.Instance.player.CurrentPlayerLevel].price;
        }
    }

    private void UpdateZeroNotification(System.Object sender, EventArgs e)
    {
    }

    public CanvasGroupBehaviour GetBoosterAdviceScript()
    {
        return boosterAdviceScript;
    }

    /// <summary>
    /// Indexes the list by the enum value, so the inspector order must match the enum.
    /// </summary>
    public Transform GetTargetPosition(ModalParticlesData.ParticlesTargertTransform targetTransform)
    {
        return particlesTargetTransforms[(int)targetTransform];
    }

    public void EnableGraphicRaycaster(bool isEnabling)
    {
        GetComponent<GraphicRaycaster>().enabled = isEnabling;
    }

    public Button GetTipButton()
    {
        return tipBtn;
    }

    public Button GetFacebookButton()
    {
        return facebookBtn;
    }

    private void SpawnHomeLocationBtnArrow(){
        // The arrow appears only after the tutorial passes TeachToBuyStuff and before the home
        // location tutorial is done. It is parented to the button without keeping its world
        // position.
        if (TutorialManager.Instance.Step > TutorialManager.TutorialStep.TeachToBuyStuff) {
            if (!TutorialManager.Instance.IsHomeLocationTutorialCompleted ()) {
                Instantiate (Resources.Load<GameObject> ("Modals/homeLocationBtnArrow"), this.homeLocationButton.transform, false);
            }
        }
    }

    private void StartUpEvent()
    {
        // Without a controller there is no event to show.
        if (OilEventController.instance == null)
            return;
        // The null check stops a second button when both Start and eventActivated call this.
        if (OilEventController.instance.isActive && eventTag == null)
        {
            eventTag = Instantiate(Resources.Load<GameObject>("Event/OilEventButton"), transform.Find("Footer"));
        }
    }
    private void FinishEvent()
    {
        if (eventTag != null)
        {
            Destroy(eventTag);
            // Cleared so a later event can spawn a fresh button.
            eventTag = null;
        }
    }

    private void OnDestroy()
    {
        Player.BalanceChanged -= BalanceChanged;
        Player.BalanceChanged -= UpdateBalance;
        Player.ExpenditureChanged -= UpdatePlayerLevel;
        Player.GoldChanged -= UpdatePlayerGold;
        LocalizationController.languageChanged -= UpdateLevelProgressBar;
        GameLevel.StarsUpdated -= UpdateZeroNotification;
        Discount.discountEvent -= DeactivateFirstSellOut;
        GameLoader.Instance.booster2X.boosterActivated -= ShowBooster;
        GameLoader.Instance.boosterPercent.boosterActivated -= ShowBooster;
        GameLoader.Instance.booster300Percents.boosterActivated -= ShowBooster;
        OilEventController.eventActivated -= StartUpEvent;
        OilEventController.eventFinished -= FinishEvent;
    }
}
