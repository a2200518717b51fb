/*
 * Drives one business on the oil event map: Start looks up its Business record in
 * OilEventController by the serialized name, and Init wires up the world-space graphics and the
 * matching UI under the sibling "LocationUICanvas" object. Each frame it advances timers and
 * progress bars. A tap collects the manager's wallet into oil, gas or gold and starts a new profit
 * cycle once the previous one has finished. ActivateState switches the locked, building and
 * levelled looks and raises refreshBuildingGraphics so listeners can swap the building art.
 * Booster and controller events repaint sprites and income text, and OnDestroy removes the
 * subscriptions made in Start and Init.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Tapitalist;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace OilEvent
{
    /// <summary>
    /// Expects its parent to hold a "LocationUICanvas" child with a "UI" + this object's name
    /// entry, and its own children "Activated", "NotActivated" and "graphics"; Init finds every UI
    /// element by these fixed paths, so renaming any of them breaks initialisation.
    /// </summary>
    public class OilEventBusinessWrapper : MonoBehaviour
    {
        /// <summary>
        /// Key into OilEventController.instance.businessDict and the argument to
        /// GetBusinessResource / ReduceBusinessResource when upgrading with the business resource.
        /// </summary>
        [SerializeField] private Business.Name businessName;
        /// <summary>
        /// Replaced in Start by the controller's record for businessName, so any value assigned in
        /// the inspector is discarded.
        /// </summary>
        [SerializeField] protected Business business;
        /// <summary>
        /// Reassigned from managersDict in Start and OnEnable whenever the business has a manager;
        /// its moneyBox and capacity drive the wallet display and collection.
        /// </summary>
        [SerializeField] protected Manager manager;
        /// <summary>
        /// Besides being played when a manager cycle ends, its main duration and simulation speed
        /// set the shared wallet animation delay in Start.
        /// </summary>
        [SerializeField] private ParticleSystem managerParticles;
        /// <summary>
        /// Played once when the per-instance wallet countdown in UpdateWalletParticlesTime crosses
        /// zero.
        /// </summary>
        [SerializeField] private Animation walletAnimation;
        [SerializeField] private GameObject managerAlert;
        /// <summary>
        /// When false, the timer text is moved to another anchor in Init and the accelerate-profit
        /// gold button is kept hidden wherever it would otherwise be shown.
        /// </summary>
        [SerializeField] private bool isAccelerateProfitAvailable = true;
        /// <summary>
        /// When false, ManagerCategoryStatusChanged always hides managerAlert.
        /// </summary>
        [SerializeField] private bool isManagerAlertAvailable     = true;

        /// <summary>
        /// Root of the graphics shown from Level1 on; also the parent of the upgrade flash
        /// particles created in Init.
        /// </summary>
        protected Transform    activated;
        protected Transform    notActivated;
        protected SpriteRenderer lockButton;
        /// <summary>
        /// Child 1 of the business's UI entry; child 0 of the same entry is the main tap button.
        /// </summary>
        protected Transform       UIPanel;
        protected Button          mainButton;

        /// <summary>
        /// Sibling of UIPanel, visible only while the business is in the Building state.
        /// </summary>
        protected Transform progressBarActivating;
        protected Image progressBarActivatingImage;
        protected Text   progressBarActivatingText;
        protected Button accelerateDevelopmentButton;

        /// <summary>
        /// Full info panel; ShowPanel and CheckBusinessPanel show it and extra alternately, never
        /// both.
        /// </summary>
        protected Transform hide;
        protected Text      timerText;

        /// <summary>
        /// UpdateIncomeText fills exactly one of these two and empties the other, and an empty
        /// TextWithIcon hides its container.
        /// </summary>
        protected TextWithIcon profitText;
        protected TextWithIcon profitTextBig;

        protected Button accelerateProfitGoldButton;
        protected Button upgradeWithDollarsButton;

        protected Button upgradeWithGoldButton;
        protected Text   upgradePriceText;

        protected Image levelProgressBarImage;
        protected Text  levelProgressBarText;

        protected Button   managerButton;
        protected Image    managerButtonProgressImage;
        protected GameObject  managerProgressUsual;
        protected GameObject  managerProgressSpecial;
        /// <summary>
        /// Compact view under the manager button shown when the panel is collapsed; its activeSelf
        /// is what ManagerButtonClicked checks to decide which way to toggle.
        /// </summary>
        protected Transform extra;
        protected Transform  managerWallet;
        protected Button     managerWalletButton;
        protected Text       managerWalletProgressPercents;
        protected Text       managerTimerText;
        /// <summary>
        /// Its height is divided by 1.5 when the panel collapses at the top level and multiplied by
        /// 1.5 when restored; isBackgroundResized keeps the two steps paired so the height does not
        /// shrink twice.
        /// </summary>
        protected RectTransform backroundRect;
        protected bool isBackgroundResized;

        /// <summary>
        /// Raised from UpdateTimer on every frame in which the timer is not positive and the
        /// business is past Building; TimerExpired clears all its subscribers for businesses
        /// without a manager.
        /// </summary>
        public event TickHandler Tick;
        public static event TickHandler businessUpgrade;
        public static event TickHandler businessTapped;

        private GameObject   buildingObject;
        private Animation    thisAnimation;
        private GameObject   currentBuilding;
        private SpriteRenderer[] buildingRendereres;

        /// <summary>
        /// Arguments are the business's gameLevel, number, state cast to int, and the two flags
        /// passed down from ActivateState.
        /// </summary>
        public  delegate void RefreshBuildingGraphics(int locationIndex, int busIndex, int busState, bool immediately, bool unloadPrevious);
        public event RefreshBuildingGraphics refreshBuildingGraphics;

        public delegate void TickHandler(Business bus, EventArgs e);
        
        /// <summary>
        /// Price text colour when the upgrade cannot be afforded.
        /// </summary>
        protected Color upgradeButtonPressedColor = new Color(0.651f, 0.698f, 0.639f);
        /// <summary>
        /// Base anchor for the big profit text; ActivateUIPanel mirrors x by business.number parity
        /// and pushes it OFFSET_BIG_TEX further out, e.g. 31.75 + 6.2 = 37.95, negated to -37.95
        /// for even numbers.
        /// </summary>
        private static readonly Vector2 ANCHORERD_BIG_TEXT_POSITION = new Vector2(31.75f, -19.11f);
        private const float OFFSET_BIG_TEX = 6.2f;
        
        /// <summary>
        /// Timer text anchor used when accelerate-profit is unavailable, since the gold button it
        /// normally sits beside is never shown.
        /// </summary>
        private static readonly Vector2 ANCHORED_TIMER_TEXT_NO_ACCELERATE_PROFIT = new Vector2(13.37f, -24.3f);
        
        protected ParticleSystem cashParticleSystem;
        protected ParticleSystem[] flashParticleSystem;
        protected Animation lockButtonAnimation;
        protected Animation upgradeButtonAnimation;
        protected Animation goldButtonAnimation;
        
        protected Animator managerButtonAnimator;
        private GameObject managerButtonGameobject;
        /// <summary>
        /// Trigger and bool parameter names of the manager button Animator; the bool keeps the size
        /// pulse looping while the wallet is full.
        /// </summary>
        private const string managerButtonAnimator_animTriggerId = "AnimateSize";
        private const string managerButtonAnimator_animLoopBoolId = "LoopAnimateSize";
        
        protected Animation mascotAnimation;

        /// <summary>
        /// Shared by every wrapper; -1 marks it as not yet computed, and the first Start with
        /// positive duration and speed sets it to 80% of the real playback time, e.g. duration 2 s
        /// at speed 1 gives 1.6 s.
        /// </summary>
        private static float TIME_TO_PLAY_WALLET_ANIMATION = -1f;
        /// <summary>
        /// Per-instance countdown copied from the shared delay in TimerExpired; a value of zero or
        /// below means no wallet animation is pending.
        /// </summary>
        private float timeToPlayWalletAnimation;
        
        protected DateTime startTime;
        protected DateTime endTime;
        /// <summary>
        /// Filled in UpdateTimer and read by FixedUpdate to draw the timer texts.
        /// </summary>
        protected TimeSpan timeSpan;

        protected TouchCamera touchCamera;

        /// <summary>
        /// Passed as the EventArgs of Tick; this class never assigns it.
        /// </summary>
        public EventArgs e = null;

        /// <summary>
        /// Income text colour while either percent booster is active.
        /// </summary>
        private static Color32 booster50Color = new Color32(226, 34, 112, 255);
        /// <summary>
        /// Cash particles play from their original local pose for manual taps and from the manager
        /// button's position, converted into this object's space, when a manager's wallet is
        /// collected.
        /// </summary>
        private Vector3 cashParticlesInitialPosition;
        private Vector3 cashParticlesManagerPosition;
        private Quaternion cashParticlesManagerQuaternion;
        private Quaternion cashParticlesInitialRotation;

        /// <summary>
        /// Set at the end of Init so Start does not run Init a second time.
        /// </summary>
        private bool isStartCompleted;

        /// <summary>
        /// Returns "none" when no business is assigned yet.
        /// </summary>
        public string currentBusName
        {
            get
            {
                if (business != null)
                {
                    return business.name.ToString();
                }
                return "none";
            }
        }

        public Business currentBusiness
        {
            get { return business; }
        }

        public float Timer { get { return business.timer; } }

        /// <summary>
        /// Becomes true only at the end of Init; Update, FixedUpdate and OnEnable do nothing before
        /// then.
        /// </summary>
        public bool isEnabled { get; private set; }

        /// <summary>
        /// Falls back to 1 when the business has no process object.
        /// </summary>
        private float incomeCoeff
        {
            get { return (business.businessProcess == null) ? 1f : business.businessProcess.incomeCoeff; }
        }

        /// <summary>
        /// Reward of the current level times the whole part of incomeCoeff, plus half a reward when
        /// the coefficient has any fractional part: reward 100 with coefficient 3 gives 300, with
        /// 2.5 or 2.3 gives 200 + 50 = 250. Returns 0 when the business has no levels. Because the
        /// result is a long, the reward is integral and the half uses integer division, so 101 adds
        /// 50.
        /// </summary>
        private long income
        {
            get
            {
                if (business.levels == null)
                {
                    return 0;
                }

                if ((incomeCoeff % 1f) == 0)
                {
                    return business.levels[business.currentLevel].reward * Mathf.FloorToInt(incomeCoeff);
                }
                return business.levels[business.currentLevel].reward * Mathf.FloorToInt(incomeCoeff) +
                       business.levels[business.currentLevel].reward / 2;
            }
        }


        public const int DEVELOPMENT_ACCELERATION_COST = 30;
        /// <summary>
        /// Wallet fill below this fraction (10%) is shown with two decimals, at or above it as a
        /// whole percent.
        /// </summary>
        public const float PERCENTAGE_AMOUNT_TO_FORMAT = 0.1f;
        public const int MAX_STATE = 4;

        /// <summary>
        /// business must be looked up before Init runs, because Init reads its state, prices and
        /// timers throughout.
        /// </summary>
        protected void Start()
        {
            touchCamera = Camera.main.GetComponent<TouchCamera>();
            business = OilEventController.instance.businessDict[businessName];
            
            // Skips the calculation when the shared value is already set or the particle settings
            // would give a zero or infinite delay.
            if (TIME_TO_PLAY_WALLET_ANIMATION < 0f && managerParticles.main.duration > 0f && managerParticles.main.simulationSpeed > 0f)
            {
                TIME_TO_PLAY_WALLET_ANIMATION =
                    managerParticles.main.duration / managerParticles.main.simulationSpeed * 0.8f;
            }
            
            if(!isStartCompleted)
                Init();

            // Business number 0 shows the "ProgressMax" indicator instead of the normal fill; the
            // path lookup re-resolves both objects if Init did not set them.
            if (business.HasManager)
            {
                manager = OilEventController.instance.managersDict[business.managerName];
                if (business.number == 0)
                {
                    if(managerProgressUsual == null)
                    {
                        managerProgressUsual =    transform.parent.Find("LocationUICanvas")
                            .Find("UI" + transform.name + "/UIPanel/ManagerButton/Progress").gameObject;
                        managerProgressSpecial = transform.parent.Find("LocationUICanvas")
                            .Find("UI" + transform.name + "/UIPanel/ManagerButton/ProgressMax").gameObject;
                    }
                    managerProgressUsual.SetActive(false);
                    managerProgressSpecial.SetActive(true);
                }

                // A wallet that is already full when the scene starts goes straight to the expired
                // look, with its 100% sprite and looping button pulse.
                if (manager.moneyBox == manager.capacity)
                {
                    TimerExpired();
                }
            }


            // Whichever UpdateUpgradeButton overload matches the event's delegate type is
            // subscribed here; every handler added in this block is removed again in OnDestroy.
            OilEventController.instance.ResourcesAmountChanged          += UpdateUpgradeButton;
            OilEventController.instance.booster2X.boosterStatus   += HandleBoosterEvents;
            OilEventController.instance.boosterPercent.boosterStatus   += HandleBoosterEvents;
            OilEventController.instance.booster300Percents.boosterStatus += HandleBoosterEvents;
            ManagerChangeBusiness.repaintBar                            +=                RepaintProgressBar;
            ManagerChangeBusiness.managerWasReassigned                  +=               CheckBusinessPanel;
            ((OilEventBusinessProcess) business.businessProcess).timerFinished             += TimerExpired;
            // Initial refresh of the upgrade price and its affordability colour.
            UpdateUpgradeButton(null, null);
        }

        /// <summary>
        /// Every Find and GetChild below relies on the fixed hierarchy names; a missing object
        /// fails here with a null reference rather than later.
        /// </summary>
        protected void Init()
        {
            notActivated = transform.Find("NotActivated");
            activated = transform.Find("Activated");

            UIPanel = transform.parent.Find("LocationUICanvas").Find("UI" + transform.name).GetChild(1);
            mainButton = transform.parent.
                Find("LocationUICanvas").
                Find("UI" + transform.name).GetChild(0).GetComponent<Button>();
            // Taps on the transparent main button reach Tap through MouseDown, which filters out
            // drags and open modals.
            mainButton.onClick.AddListener(MouseDown);
            hide = UIPanel.Find("Hide");
            
            backroundRect = hide.Find("background").GetComponent<RectTransform>();
            
            timerText = hide.Find("TimerText").GetComponent<Text>();
            timerText.text = string.Empty;
            // Without accelerate-profit the timer text is moved to the alternative anchor.
            if (!isAccelerateProfitAvailable)
            {
                timerText.GetComponent<RectTransform>().anchoredPosition = ANCHORED_TIMER_TEXT_NO_ACCELERATE_PROFIT;
            }
            
            profitText = new TextWithIcon(hide.Find("ProfitText"));
            profitTextBig = new TextWithIcon(hide.Find("ProfitTextBig"));

            // Without a manager the income text is filled later by ActivateState.
            if (business.HasManager)
                UpdateIncomeText(false);

            accelerateProfitGoldButton = hide.Find("GoldButton").GetComponent<Button>();
            // The gold buttons show their fixed prices once here; the prices are not refreshed
            // afterwards.
            accelerateProfitGoldButton.GetComponentInChildren<Text>().text = business.accelerateProfitGold.ToString();
            accelerateProfitGoldButton.onClick.AddListener(AccelerateProfitGoldButtonClicked);

            upgradeWithDollarsButton = hide.Find("UpgradeButton").GetComponent<Button>();
            upgradeWithGoldButton = upgradeWithDollarsButton.transform.Find("UpgradeGoldButton").GetComponent<Button>();
            upgradeWithGoldButton.GetComponentInChildren<Text>().text = business.upgradeGoldPrice.ToString();
            upgradeWithGoldButton.onClick.AddListener(UpgradeWithGoldButtonClicked);
            
            upgradeWithDollarsButton.onClick.AddListener(UpgradeWithDollarsButtonClicked);
            upgradePriceText = upgradeWithDollarsButton.GetComponentInChildren<Text>();
            
            levelProgressBarText = hide.transform.Find("LevelProgressBar").GetComponentInChildren<Text>();
            levelProgressBarImage = hide.transform.Find("LevelProgressBar/Progress").GetComponent<Image>();

            progressBarActivating = UIPanel.parent.Find("ProgressBarActivating");
            progressBarActivatingImage = progressBarActivating.Find("TimerProgressBarBackground/Timer").GetComponent<Image>();
            
            accelerateDevelopmentButton = progressBarActivating.Find("GoldButton").GetComponent<Button>();
            accelerateDevelopmentButton.transform.Find("GoldPrice").GetComponent<Text>().text =
                business.accelerateDevelopmentGold.ToString();
            accelerateDevelopmentButton.onClick.AddListener(AccelerationDevelopButtonClicked);
            progressBarActivatingText = progressBarActivating.Find("TimerProgressBarBackground/Text").GetComponent<Text>();

            managerButton = UIPanel.Find("ManagerButton").GetComponent<Button>();
            managerButton.onClick.AddListener(ManagerButtonClicked);
            managerButtonProgressImage = managerButton.transform.Find("Progress").GetComponent<Image>();
            managerProgressUsual = managerButtonProgressImage.gameObject;
            managerProgressSpecial = managerButton.transform.Find("ProgressMax").gameObject;
            extra = managerButton.transform.Find("Extra");
            managerTimerText = extra.GetComponentInChildren<Text>();
            managerTimerText.text = string.Empty;

            managerWallet = managerButton.transform.Find("ManagerWallet");
            managerWalletProgressPercents = managerWallet.transform.Find("Percents").GetComponent<Text>();
            managerWalletButton = managerButton.transform.Find("ManagerWallet").GetComponent<Button>();
            managerWalletButton.onClick.AddListener(UpgradeWalletButtonClicked);
            managerWallet.gameObject.SetActive(false);

            lockButton = notActivated.transform.Find("Lock").GetComponent<SpriteRenderer>();
            
            // The cash particles are stopped at start so they play only when money is collected.
            if(activated.Find("cashAnimation") != null)
            {
                cashParticleSystem = activated.Find("cashAnimation").GetComponent<ParticleSystem>();
                cashParticleSystem.Stop();
            }
            
            // Original pose saved so Tap can put the particles back after they were moved to the
            // manager button.
            cashParticlesInitialPosition = cashParticleSystem.transform.localPosition;
            cashParticlesInitialRotation = cashParticleSystem.transform.localRotation;

            // The manager button's world position is converted into this object's local space, and
            // z is forced to -50 for the particles' position.
            cashParticlesManagerPosition = transform.InverseTransformPoint(managerButton.transform.position);
            cashParticlesManagerPosition.z = -50f;
            cashParticlesManagerQuaternion = Quaternion.identity;

            // Upgrade flash prefab is instantiated from Resources under Activated at its local
            // origin; all its particle systems are played together in UpgradeActions.
            GameObject particleGameObject = Instantiate(Resources.Load<GameObject>("spite/buildUpgradeParticle"),
                Vector3.zero, Quaternion.identity, activated);
            particleGameObject.transform.localPosition = Vector3.zero;
            flashParticleSystem = particleGameObject.GetComponentsInChildren<ParticleSystem>();

            upgradeButtonAnimation = upgradeWithDollarsButton.GetComponent<Animation>();
            managerButtonAnimator = managerButton.GetComponent<Animator>();
            managerButtonGameobject = managerButton.gameObject;
            goldButtonAnimation = accelerateProfitGoldButton.GetComponent<Animation>();

            
            thisAnimation = transform.Find("graphics").GetComponent<Animation>();
            
            // Builds the starting visuals at once and unloads any previous building art.
            ActivateState(business.state, true, true);
            // The progress bar gets the boosted sprite only when a profit countdown is running
            // while the 2x booster is active.
            if (business.state >= Business.State.Level1)
            {
                if (business.timer > 0)
                {
                    RepaintProgressBar(OilEventController.instance.booster2X.IsActive);
                }
                else
                {
                    RepaintProgressBar(false);
                }

                RepaintText(OilEventController.instance.booster300Percents.IsActive || OilEventController.instance.boosterPercent.IsActive);
            }
            // Restores a panel that was collapsed in a previous session, since hidePanel is stored
            // on the business record.
            if (business.hidePanel == 1)
                ShowPanel(false);
            // A business with no profit wait has no countdown to shorten, so the gold button and
            // timer text are cleared.
            if (business.waitingTimeForProfit == 0)
            {
                accelerateProfitGoldButton.gameObject.SetActive(false);
                timerText.text = string.Empty;
            }
            
            OilEventNotificationController.ManagerCategoryStatusChanged += ManagerCategoryStatusChanged;
            // Set last, so the per-frame methods never see a half-wired wrapper.
            isEnabled = true;
            isStartCompleted = true;
        }

        /// <summary>
        /// Unity calls OnEnable before Start on first activation, when isEnabled is still false, so
        /// this only restores the UI on later re-enables.
        /// </summary>
        private void OnEnable()
        {
            if (isEnabled)
            {
                if (business.HasManager)
                {
                    // The accelerate button returns only while a countdown runs, the option is
                    // enabled, the panel is expanded and the business is not the oil pump.
                    if (0f < business.timer && isAccelerateProfitAvailable && business.hidePanel == 0 && business.name != Business.Name.OilPump)
                    {
                        accelerateProfitGoldButton.gameObject.SetActive(true);
                        timerText.gameObject.SetActive(true);
                    }

                    manager = OilEventController.instance.managersDict[business.managerName];
                    if (business.number == 0)
                    {
                        if(managerProgressUsual == null)
                        {
                            managerProgressUsual =    transform.parent.Find("LocationUICanvas")
                                .Find("UI" + transform.name + "/UIPanel/ManagerButton/Progress").gameObject;
                            managerProgressSpecial = transform.parent.Find("LocationUICanvas")
                                .Find("UI" + transform.name + "/UIPanel/ManagerButton/ProgressMax").gameObject;
                        }
                        managerProgressUsual.SetActive(false);
                        managerProgressSpecial.SetActive(true);
                    }
                }

                // Refreshes the panel layout, manager avatar, texts and upgrade button after being
                // inactive.
                ActivateUIPanel();
            }
        }

        /// <summary>
        /// Order matters only in that UpdateTimer refreshes timeSpan before FixedUpdate draws it.
        /// </summary>
        protected void Update()
        {
            if (!isEnabled) { return;     }

            UpdateTimer();
            UpdateProgressBar();
            UpdateLevelProgressBar();
            UpdateWalletParticlesTime();
        }

        /// <summary>
        /// One second is added before converting, so 4.3 s remaining becomes a 5.3 s span for the
        /// text.
        /// </summary>
        protected void UpdateTimer()
        {
            if (business.timer > 0)
            {
                
                    timeSpan = TimeSpan.FromSeconds(business.timer + 1);
                
                if(business.state == Business.State.Building)
                {
                    if (OilEventController.instance.booster2X.IsActive)
                    {
                        // With the 2x booster the bar measures against half the activation time:
                        // activationTime 60 and timer 15 gives (30 - 15) / 30 = 0.5.
                        progressBarActivatingImage.fillAmount = ((business.activationTime/2) - business.timer)/(business.activationTime/2);
                    }
                    else
                    {
                        progressBarActivatingImage.fillAmount =
                            (business.activationTime - business.timer)/business.activationTime;
                    }
                    progressBarActivatingText.text = MyUtils.GetTimeHMS(timeSpan);
                }
            }
            else
            {
                // When the building countdown reaches zero the state is advanced in place with ++
                // (to Level1) and shown immediately, keeping the previous art loaded.
                if(business.state == Business.State.Building)
                {
                    GameResources.Instance.PlaySound(GameResources.SoundsType.DevelopmentFinished);
                    ActivateState(++business.state, true, false);
                }
                else if(business.state > Business.State.NotActive)
                {
                    if (Tick != null)
                    {
                        Tick(business, e);
                    }
                }
                    
            }
        }

        /// <summary>
        /// Only the text components that are currently active and enabled are updated.
        /// </summary>
        private void FixedUpdate()
        {
            if (!isEnabled)
                return;
            if (business.timer > 0 && business.state >= Business.State.Level1)
            {
                if (managerTimerText.isActiveAndEnabled)
                    managerTimerText.text = MyUtils.GetTimeMSAlternative(timeSpan);
                if (timerText.isActiveAndEnabled)
                    timerText.text = MyUtils.GetTimeMSAlternative(timeSpan);
            }
        }

        /// <summary>
        /// Fills the manager button progress with the elapsed share of the profit wait, e.g. wait
        /// 10 s and timer 4 gives 0.6; the 2x booster halves the wait used in the formula. Skipped
        /// when currentLevel equals upgradingLevelsCount.
        /// </summary>
        protected void UpdateProgressBar()
        {
            if (business.state >= Business.State.Level1)
            {
                if (business.currentLevel != business.upgradingLevelsCount)
                {
                    float currentValue;
                    if (OilEventController.instance.booster2X.IsActive)
                    {
                        currentValue = ((business.waitingTimeForProfit / 2) - business.timer) / (business.waitingTimeForProfit / 2);
                    }
                    else
                    {
                        currentValue = (business.waitingTimeForProfit - business.timer) / business.waitingTimeForProfit;
                    }

                    managerButtonProgressImage.fillAmount = currentValue;
                }
            }
        }

        /// <summary>
        /// Shows the price of the current level and makes the button interactable only when the
        /// business resource covers it and the business is at least Level1; before Level1 the
        /// button and colour are left unchanged.
        /// </summary>
        protected void UpdateUpgradeButton(object sender, Player.StringEventArgs e)
        {
            if (business.currentLevel != business.upgradingLevelsCount)
            {
                upgradePriceText.text = MyUtils.FormatMoney(business.levels[business.currentLevel].price);
                if (OilEventController.instance.GetBusinessResource(businessName) >=
                    business.levels[business.currentLevel].price && business.state >= Business.State.Level1)
                {
                    upgradeWithDollarsButton.interactable = true;
                    upgradePriceText.color = Color.white;
                }
                else if (business.state >= Business.State.Level1)
                {
                    upgradeWithDollarsButton.interactable = false;
                    upgradePriceText.color = upgradeButtonPressedColor;
                }
            }
        }

        /// <summary>
        /// Only resource changes relevant to this business refresh the button: both pumps react to
        /// Oil and the stock exchange reacts to Gas; any other business ignores the event.
        /// </summary>
        private void UpdateUpgradeButton(OilEventController.ResourcesType resourcesType)
        {
            switch (business.name)
            {
                case Business.Name.OilPump:
                case Business.Name.GasPump:
                    if (OilEventController.ResourcesType.Oil == resourcesType) UpdateUpgradeButton(null, null);
                    break;
                case Business.Name.StockExchange:
                    if (OilEventController.ResourcesType.Gas == resourcesType) UpdateUpgradeButton(null, null);
                    break;
            }
        }

        /// <summary>
        /// Fill is the one-based level over the level count, e.g. currentLevel 2 of 5 gives 3 / 5 =
        /// 0.6.
        /// </summary>
        protected void UpdateLevelProgressBar()
        {
            if (business.state >= Business.State.Level1)
            {
                if (business.currentLevel != business.upgradingLevelsCount)
                {
                    float currentValue = (float) (business.currentLevel + 1) / business.upgradingLevelsCount;
                    levelProgressBarImage.fillAmount = currentValue;
                }
            }
        }
        
        /// <summary>
        /// A zero capacity shows "0.00%" to avoid dividing by zero. Otherwise a fill of 0.053 is
        /// shown as "5.30%", and 0.876 as "87%" because larger values are truncated to a whole
        /// percent.
        /// </summary>
        protected void UpdateManagerWallet()
        {
            if (business.HasManager)
            {
                if (manager.capacity == 0)
                {
                    managerWalletProgressPercents.text = "0.00%";
                    return;
                }

                float percent = (float) manager.moneyBox/(float) manager.capacity;
                if (percent < PERCENTAGE_AMOUNT_TO_FORMAT)
                    managerWalletProgressPercents.text = (percent * 100).ToString("N2") + "%";
                else
                    managerWalletProgressPercents.text = ((int)(percent*100)).ToString() + "%";
            }
        }

        /// <summary>
        /// Counts the delay started in TimerExpired down and plays the wallet animation once when
        /// it crosses zero; afterwards the value stays at or below zero, so it does not replay.
        /// </summary>
        protected void UpdateWalletParticlesTime()
        {
            if (!business.HasManager)
                return;
            if (timeToPlayWalletAnimation <= 0f)
            {
                return;
            }

            timeToPlayWalletAnimation -= Time.deltaTime;
            if (timeToPlayWalletAnimation <= 0f)
            {
                walletAnimation.Play();
            }
        }

        /// <summary>
        /// Ignores taps while any modal is queued or while the camera is being dragged.
        /// </summary>
        protected void MouseDown()
        {
            if (GameLoader.Instance.modalsQueue.Count > 0 || touchCamera.dragging) { return; }
            Tap();
        }

        /// <summary>
        /// In a levelled state a tap first empties the manager's wallet into the event resource,
        /// then starts a new profit cycle only if the timer is exactly 0. A NotActive business
        /// opens the purchase modal, and a tap during Building does nothing.
        /// </summary>
        public void Tap()
        {
            if (business.state >= Business.State.Level1)
            {
                if (business.HasManager)
                {
                    switch (business.name)
                    {
                        case Business.Name.OilPump:
                            OilEventController.instance.oilAmount += manager.moneyBox;
                            break;
                        case Business.Name.GasPump:
                            OilEventController.instance.gasAmount += manager.moneyBox;
                            break;
                        case Business.Name.StockExchange:
                            // The stock exchange pays into gold, so its wallet amount is cast to
                            // int.
                            OilEventController.instance.goldAmount += (int)manager.moneyBox;
                            break;
                    }

                    // Animation and particles play from the manager button only when something was
                    // actually collected.
                    if (manager.moneyBox != 0)
                    {                        
                        thisAnimation.Play();
                        cashParticleSystem.transform.localPosition = cashParticlesManagerPosition;
                        cashParticleSystem.transform.localRotation = cashParticlesManagerQuaternion;
                        cashParticleSystem.Play();
                    }
					
					// Wallet sprite index 0 is the one for a non-full wallet; TimerExpired sets
					// index 1 when it is full.
					managerWallet.GetComponent<Image>().sprite = GameResources.Instance.managerWalletSprite[0];
                    manager.moneyBox = 0;
                    UpdateManagerWallet();
                    switch (business.name)
					   {
 						    case Business.Name.OilPump:
							    GameResources.Instance.PlaySound(OilEventController.instance.eventResources.oilSound);
								break;
						    case Business.Name.GasPump:
							    GameResources.Instance.PlaySound(OilEventController.instance.eventResources.petrolSound);
								break;
						    default:
							    GameResources.Instance.PlaySound(GameResources.SoundsType.BucksAdded);
								break;
 					   }
                }

                // Taps during a running countdown only collect the wallet and do not restart or
                // shorten the timer.
                if (business.timer == 0)
                {
                    if (OilEventController.instance.booster2X.IsActive)
                    {
                        // With the 2x booster active the new cycle is half as long, e.g. a 20 s
                        // wait becomes 10 s.
                        business.timer = business.waitingTimeForProfit / 2;
                        if (business.number != 0)
                        {
                            RepaintProgressBar(true);
                        }
                    }
                    else
                    {
                        business.timer = business.waitingTimeForProfit;
                    }

                    // Businesses without a manager report cycles longer than
                    // SellOutController.BUSINESS_LONG_WAIT_SEC to the sell-out controller, when
                    // one exists.
                    if (business.HasManager == false)
                    {
                        if (SellOutController.instance != null && business.timer > SellOutController.BUSINESS_LONG_WAIT_SEC)
                            SellOutController.instance.CheckNoWaitEvent(true);
                    }

                    UpdateIncomeText(false);

                    // Business number 0 without a manager has its timer reset to 0 right away, so
                    // every tap starts a new cycle; it always shows the big income text and never
                    // offers acceleration.
                    if (business.number == 0)
                    {
                        if (!business.HasManager)
                            business.timer = 0;
                        UpdateIncomeText(true);
                        accelerateProfitGoldButton.gameObject.SetActive(false);
                    }

                    switch (business.name)
					{
 						case Business.Name.OilPump:
							GameResources.Instance.PlaySound(OilEventController.instance.eventResources.oilSound);
							break;
						case Business.Name.GasPump:
							GameResources.Instance.PlaySound(OilEventController.instance.eventResources.petrolSound);
							break;
						default:
							GameResources.Instance.PlaySound(GameResources.SoundsType.BucksAdded);
							break;
 					}
                    // tapped = 1 marks a running manual cycle; TimerExpired sets it back to 0 for
                    // businesses without a manager.
                    business.businessProcess.BusinessClicked();
                    business.tapped = 1;
                    thisAnimation.Play();
                    // Manual collections play the cash particles from their original pose over the
                    // building.
                    if (!business.HasManager)
                    {
                        cashParticleSystem.transform.localPosition = cashParticlesInitialPosition;
                        cashParticleSystem.transform.localRotation = cashParticlesInitialRotation;
                        cashParticleSystem.Play();
                    }
                    managerTimerText.gameObject.SetActive(true);
                    managerButtonAnimator.SetBool(managerButtonAnimator_animLoopBoolId, false);

                    if (business.number == 0)
                    {
                        accelerateProfitGoldButton.gameObject.SetActive(false);
                        timerText.text = string.Empty;
                    }
                    else
                    {
                        accelerateProfitGoldButton.gameObject.SetActive(isAccelerateProfitAvailable);
                        timerText.gameObject.SetActive(true);
                    }
                }
            }
            else if (business.state == Business.State.NotActive)
            {
                ShowPurchaseModal();
            }
        }

        /// <summary>
        /// unloadPrevious and immediately are passed on to refreshBuildingGraphics; isEnabling only
        /// suppresses the sell-out check in the Building case.
        /// </summary>
        public void ActivateState(Business.State state, bool immediately, bool unloadPrevious, bool isEnabling = false)
        {
            state = state <= Business.State.LastLevel ? state : Business.State.LastLevel; //Если он не знает состояния - оставь последнее

            switch (state)
            {
                // Shows the locked building with a lock sprite chosen by RepaintLockSprite. The
                // lock animation starts through a coroutine, and coroutines can only start on an
                // object that is active in the hierarchy.
                case Business.State.NotActive:
                    activated.gameObject.SetActive(false);
                    notActivated.gameObject.SetActive(true);
                    UIPanel.gameObject.SetActive(false);
                    progressBarActivating.gameObject.SetActive(false);
                    ActivateStateDecision(immediately, unloadPrevious);

                    RepaintLockSprite(null, null);
                    lockButton.gameObject.SetActive(true);
                    lockButtonAnimation = lockButton.GetComponent<Animation>();
                    lockButtonAnimation.playAutomatically = true;

                    if (gameObject.activeInHierarchy)
                        StartCoroutine(WaitIcon());

                    break;
                case Business.State.Building:
                    // A business with no activation time skips Building and recursively activates
                    // the next state, which increments business.state in place.
                    if (business.activationTime == 0)
                    {
                        ShowPanel(true);
                        ActivateState(++business.state, true, unloadPrevious);
                        break;
                    }

                    ShowPanel(true);
                    if (!business.HasManager)
                    {
                        if (SellOutController.instance != null && !isEnabling)
                            SellOutController.instance.CheckNoWaitEvent(false);
                    }
                    if (OilEventController.instance.booster2X.IsActive)
                    {
                        RepaintBuildingBar(true);
                    }
                    else
                    {
                        RepaintBuildingBar(false);
                    }

                    // The tap target's image is hidden while building.
                    mainButton.GetComponent<Image>().enabled = false;
                    activated.gameObject.SetActive(false);
                    UIPanel.gameObject.SetActive(false);
                    progressBarActivating.gameObject.SetActive(true);
                    lockButton.gameObject.SetActive(false);
                    ActivateStateDecision(immediately, unloadPrevious);
                    if (OilEventController.instance.booster2X.IsActive)
                    {
                        RepaintBuildingBar(true);
                    }

                    break;
                case Business.State.Level1:
                case Business.State.Level2:
                case Business.State.Level3:
                    // Returns without changes if Init has not yet located the children.
                    if (activated == null) { break; }
                    UpdateIncomeText(true);
                    profitTextBig.color = Color.white;

                    ActivateStateDecision(immediately, unloadPrevious);

                    mainButton.GetComponent<Image>().enabled = true;
                    activated.gameObject.SetActive(true);
                    notActivated.gameObject.SetActive(false);
                    UIPanel.gameObject.SetActive(true);
                    progressBarActivating.gameObject.SetActive(false);

                    // A running countdown shows the small income text and the accelerate button; a
                    // finished one shows the big text ready to collect.
                    if (business.timer > 0)
                    {
                        accelerateProfitGoldButton.gameObject.SetActive(isAccelerateProfitAvailable);
                        timerText.gameObject.SetActive(true);
                        UpdateIncomeText(false);
                    }
                    else
                    {
                        accelerateProfitGoldButton.gameObject.SetActive(false);
                        timerText.text = string.Empty;
                        UpdateIncomeText(true);
                    }

                    // At the top level the upgrade button is hidden and the panel shrunk;
                    // ActivateUIPanel, called below, then applies its own size.
                    if (business.currentLevel + 1 == business.upgradingLevelsCount)
                    {
                        upgradeWithDollarsButton.gameObject.SetActive(false);
                        UIPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(100.0f, 33.0f);
                    }

                    progressBarActivating.gameObject.SetActive(false);
                    
                    LoadSkeletonAnimation();
                    ActivateUIPanel();
                    break;
                // Any other state value only refreshes graphics and logs; states beyond LastLevel
                // were already clamped above.
                default:
                    if (business.state > Business.State.LastLevel)
                    {
                        business.state = Business.State.LastLevel;
                    }
                    
                    ActivateStateDecision(immediately, unloadPrevious);
                    Debug.Log("Error! BusinessWrapper: ActivateState() switch statement. State: " + state);
                    break;
            }
        }

        /// <summary>
        /// When the object is inactive a coroutine cannot start, so the graphics event is raised at
        /// once instead; without levels data it is not raised at all.
        /// </summary>
        private void ActivateStateDecision(bool immediately, bool unloadPrevious, bool isEnabling = false)
        {
            if (gameObject.activeInHierarchy)
                StartCoroutine(ActivateStateRoutine(immediately, unloadPrevious, isEnabling));
            else
            {
                if (refreshBuildingGraphics != null)
                {
                    if (business.levels == null)
                    {
                        return;
                    }

                    refreshBuildingGraphics(business.gameLevel, business.number, (int) business.state,
                        immediately, unloadPrevious);
                }
            }
        }

        /// <summary>
        /// A delayed refresh waits two frames per business plus two, e.g. business number 2 waits 6
        /// frames, so businesses of one location refresh on different frames.
        /// </summary>
        IEnumerator ActivateStateRoutine(bool immediately, bool unloadPrevious, bool isEnabling = false)
        {
            if (!immediately)
                {
                    for (int i = 0; i < business.number + 1; i++)
                    {
                        yield return null;
                        yield return null;
                    }
                }

            if (refreshBuildingGraphics != null)
                {
                    if (business.levels == null)
                {
                    yield break;
                }

                refreshBuildingGraphics(business.gameLevel, business.number, (int) business.state,
                    immediately, unloadPrevious);
                }
        }

        /// <summary>
        /// Pays with the event controller's gold, zeroes the building timer and advances the state
        /// directly; when gold is short it opens the bank menu instead.
        /// </summary>
        protected void AccelerationDevelopButtonClicked()
        {
            if (OilEventController.instance.goldAmount >= business.accelerateDevelopmentGold)
            {
                business.timer = 0f;
                OilEventController.instance.goldAmount -= business.accelerateDevelopmentGold;
                ActivateState(++business.state, true, false);
                GameResources.Instance.PlaySound(GameResources.SoundsType.SpendGold);
                GameAnalytics.Instance.SendGoldWasteTargetsInfo(GameAnalytics.GoldWasteTargetType.Development, business.accelerateDevelopmentGold);
                GameAnalytics.Instance.SendBusinessDevelopmentGoldWasteInfo(business.name.ToString(), business.accelerateDevelopmentGold);
            }
            else
            {
                GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
                OilEventMenusController.instance.ShowMenu(OilEventMenusController.MenuTypes.Bank);
            }
        }

        /// <summary>
        /// currentLevel + 1 equals the level count only at the top level; there the button only
        /// re-lays out the panel instead of charging.
        /// </summary>
        public void UpgradeWithDollarsButtonClicked()
        {
            if (business.currentLevel + 1 != business.upgradingLevelsCount)
            {
                // The resource is charged before UpgradeActions, so the price is the one of the
                // level being left.
                if (OilEventController.instance.GetBusinessResource(businessName) -
                    business.levels[business.currentLevel].price >= 0 && business.state >= Business.State.Level1)
                {
                    OilEventController.instance.ReduceBusinessResource(businessName, business.levels[business.currentLevel].price);
                    UpgradeActions();
                    GameResources.Instance.PlaySound(GameResources.SoundsType.SpendBucks);
                }
            }
            else
            {
                ActivateUIPanel();
            }
        }

        /// <summary>
        /// Does not charge anything, so callers pay before or after calling it. The level label is
        /// one-based, and reaching the top level collapses the panel through ActivateUIPanel.
        /// </summary>
        public void UpgradeActions()
        {
            ++business.currentLevel;
            levelProgressBarText.text = (business.currentLevel + 1).ToString();
            if (business.currentLevel + 1 == business.upgradingLevelsCount)
            {
                ActivateUIPanel();
            }
            
            for (int i = 0; i < flashParticleSystem.Length; i++)
                flashParticleSystem[i].Play();

            if (business.timer > 0)
            {
                UpdateIncomeText(false);
            }
            else
            {
                UpdateIncomeText(true);
            }

            // Progress toward the next level starts from zero after every upgrade.
            business.moneyCurrentLevel = 0;
            UpdateUpgradeButton(null, null);
        }

        void CallUpdateEvent()
        {
            if (!business.isCanBeUpgraded) { return; }
            if (businessUpgrade != null) businessUpgrade(business, null);
            GameLoader.Instance.ShowModal(ModalName.UpgradeBusinessModal);
        }

        /// <summary>
        /// Charges the event controller's gold, unlike accelerate-profit, which charges the
        /// player's gold; the gold is deducted after UpgradeActions runs.
        /// </summary>
        protected void UpgradeWithGoldButtonClicked()
        {
            if (business.currentLevel + 1 != business.upgradingLevelsCount)
            {
                if (OilEventController.instance.goldAmount >= business.upgradeGoldPrice)
                {
                    UpgradeActions();
                    OilEventController.instance.goldAmount -= business.upgradeGoldPrice;
                    GameResources.Instance.PlaySound(GameResources.SoundsType.SpendGold);
                    GameAnalytics.Instance.SendGoldWasteTargetsInfo(GameAnalytics.GoldWasteTargetType.UpgradeBusiness, business.upgradeGoldPrice);
                    GameAnalytics.Instance.SendBusinessUpgradeGoldWasteInfo(business.name.ToString(), business.upgradeGoldPrice);
                }
                else
                {
                    GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
                    OilEventMenusController.instance.ShowMenu(OilEventMenusController.MenuTypes.Bank);
                }
            }
            else
            {
                ActivateUIPanel();
            }
        }

        /// <summary>
        /// Opens the wallet purchase modal only when the manager's purchased value is 1 or 2,
        /// passing the manager through OilEventMenusController.managerSignal.
        /// </summary>
        protected void UpgradeWalletButtonClicked()
        {
            if (!business.HasManager) return;

            if (OilEventController.instance.managersDict[business.managerName].purchased >= 1 && OilEventController.instance.managersDict[business.managerName].purchased <= 2)
            {
                OilEventMenusController.instance.managerSignal =
                    OilEventController.instance.managersDict[business.managerName];

                OilEventMenusController.instance.ShowModal(ModalName.ManagerBuyWalletModal_1);
            }
        }

        /// <summary>
        /// At the top level it hides the upgrade button, shrinks the panel and, once, divides the
        /// background height by 1.5 and moves the big text by parity (even numbers to the left, odd
        /// to the right). Leaving the top level undoes exactly one such resize. It also refreshes
        /// the manager avatar, income text, level label, wallet percent and upgrade button.
        /// </summary>
        private void ActivateUIPanel()
        {
            if (business.currentLevel + 1 == business.upgradingLevelsCount)
            {
                upgradeWithDollarsButton.gameObject.SetActive(false);
                UIPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(98.7f, 35.8f);
                if(!isBackgroundResized)
                {
                    backroundRect.sizeDelta = new Vector2(backroundRect.sizeDelta.x, backroundRect.sizeDelta.y / 1.5f);
                    if (business.number % 2 == 0)
                        profitTextBig.containerTransform.anchoredPosition = new Vector2(-ANCHORERD_BIG_TEXT_POSITION.x - OFFSET_BIG_TEX, ANCHORERD_BIG_TEXT_POSITION.y);
                    else
                        profitTextBig.containerTransform.anchoredPosition = new Vector2(ANCHORERD_BIG_TEXT_POSITION.x + OFFSET_BIG_TEX, ANCHORERD_BIG_TEXT_POSITION.y);
                    isBackgroundResized = true;
                }
            }
            else if(isBackgroundResized)
            {
                    upgradeWithDollarsButton.gameObject.SetActive(true);
                    UIPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(89.1f, 53.2f);
                    backroundRect.sizeDelta = new Vector2(backroundRect.sizeDelta.x, backroundRect.sizeDelta.y * 1.5f);
                    if (business.number % 2 == 0)
                        profitTextBig.containerTransform.anchoredPosition = new Vector2(-ANCHORERD_BIG_TEXT_POSITION.x - OFFSET_BIG_TEX, ANCHORERD_BIG_TEXT_POSITION.y);
                    else
                        profitTextBig.containerTransform.anchoredPosition = new Vector2(ANCHORERD_BIG_TEXT_POSITION.x + OFFSET_BIG_TEX, ANCHORERD_BIG_TEXT_POSITION.y);
                isBackgroundResized = false;
            }

            if (business.HasManager)
            {
                Sprite sprite = OilEventController.instance.eventResources.GetManagerSprite(business.managerName);
                
                managerWallet.gameObject.SetActive(true);
                managerButton.transform.Find("ManagerAvatar").GetComponent<Image>().sprite = sprite;
            }
            else
            {
                managerWallet.gameObject.SetActive(false);
            }

            if (business.timer > 0)
            {
                UpdateIncomeText(false);
            }
            else
            {
                UpdateIncomeText(true);
            }

            levelProgressBarText.text = (business.currentLevel + 1).ToString();
            UpdateManagerWallet();
            UpdateUpgradeButton(null, null);
        }

        /// <summary>
        /// Charges the player's gold only while a countdown is still running; otherwise, including
        /// when gold is short, it opens the bank menu.
        /// </summary>
        private void AccelerateProfitGoldButtonClicked()
        {
            if (GameLoader.Instance.player.Gold >= business.accelerateProfitGold && business.timer > 0)
            {
                GameLoader.Instance.player.Gold -= business.accelerateProfitGold;
                GameResources.Instance.PlaySound(GameResources.SoundsType.SpendGold);
                goldButtonAnimation.Play();
                // The timer is left just above zero rather than at zero.
                business.timer = 0.01f;
                GameAnalytics.Instance.SendGoldWasteTargetsInfo(GameAnalytics.GoldWasteTargetType.ExpectationOfProfit, business.accelerateProfitGold);
                GameAnalytics.Instance.SendBusinessExpectationGoldWasteInfo(business.name.ToString(), business.accelerateProfitGold);
            }
            else
            {
                GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
                OilEventMenusController.instance.ShowMenu(OilEventMenusController.MenuTypes.Bank);
            }
        }

        /// <summary>
        /// Besides the click sound and size pulse, nothing else happens until the tutorial has
        /// passed the UpgradePump step. With a manager the click toggles the panel; without one it
        /// opens the manager menu for this business.
        /// </summary>
        private void ManagerButtonClicked()
        {
            // enabled refers to this component, so the click sound is skipped while the wrapper is
            // disabled.
            if (enabled)
            {
                GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
            }
			
			managerButtonAnimator.SetBool(managerButtonAnimator_animLoopBoolId, false);
            managerButtonAnimator.SetTrigger(managerButtonAnimator_animTriggerId);
            
            if (TutorialManager.Instance.Step <= TutorialManager.TutorialStep.UpgradePump) { return; }
            
            if (business.HasManager)
            {
                if (!extra.gameObject.activeSelf)
                {
                    ShowPanel(false);
                }
                else
                {
                    ShowPanel(true);
                }
            }
            else
            {
                OilEventMenusController.instance.managerBusinessIndex = business.number;
                OilEventMenusController.instance.managerBusinessName = business.name;
                OilEventMenusController.instance.ShowMenu(OilEventMenusController.MenuTypes.Manager);
            }
        }

        /// <summary>
        /// Collapsing shows the extra view and hides the full panel, and expanding does the
        /// reverse; hidePanel stores the choice on the business so Init can restore it.
        /// </summary>
        private void ShowPanel(bool show)
        {
            if (!show)
            {
                extra.gameObject.SetActive(true);
                hide.gameObject.SetActive(false);
                if(!business.HasManager)
                    managerWallet.gameObject.SetActive(false);
                managerTimerText.gameObject.SetActive(true);
                business.hidePanel = 1;
            }
            else
            {
                extra.gameObject.SetActive(false);
                hide.gameObject.SetActive(true);
                if(business.HasManager)
                    managerWallet.gameObject.SetActive(true);
                business.hidePanel = 0;
            }
        }

        /// <summary>
        /// Runs after any manager reassignment: a business left without a manager while collapsed
        /// gets its full panel back, because the collapsed view is reachable only through the
        /// manager button.
        /// </summary>
        private void CheckBusinessPanel()
        {
            if (extra == null)
            {
                Debug.Log(business.name);
                Debug.Log("Extra is error");
            }
            if (extra.gameObject.activeSelf && !business.HasManager)
            {
                extra.gameObject.SetActive(false);
                hide.gameObject.SetActive(true);
                if (business.HasManager)
                    managerWallet.gameObject.SetActive(true);
                business.hidePanel = 0;
            }
        }

        /// <summary>
        /// Waits one frame before starting the lock animation at a random point between 0.3 and 4
        /// s, so lock icons of different businesses do not pulse in step.
        /// </summary>
        public IEnumerator WaitIcon()
        {
            yield return null;
            lockButtonAnimation["iconButtonAnimation"].time = Random.Range(0.3f, 4f);
            lockButtonAnimation.Play();
        }

        protected void ShowPurchaseModal()
        {
            // Businesses other than number 0 cannot be bought while the location has no activated
            // business.
            if (business.number != 0 && GameLoader.Instance.gameLevels[business.gameLevel].ActivatedBusinesses == 0)
            {
                return;
            }

            GameLoader.Instance.currentBusinessSignal = business;
            // Result 0 opens BuyBusinessModal1, 1 opens BuyBusinessModal3, and 2 opens
            // BuyBusinessModal2.
            switch (PurchaseCondition())
            {
                case 0:
                    GameLoader.Instance.ShowModal(ModalName.BuyBusinessModal1);
                    break;
                case 1:
                    GameLoader.Instance.ShowModal(ModalName.BuyBusinessModal3);
                    break;
                case 2:
                    GameLoader.Instance.ShowModal(ModalName.BuyBusinessModal2);
                    break;
            }
        }

        /// <summary>
        /// Checks run in order, so an owned stuff category or paid stuff gold (0) wins over paid
        /// bucks (2); when neither applies the result is 1.
        /// </summary>
        public int PurchaseCondition()
        {
            if (GameLoader.Instance.IsStuffCategoryBought(business.stuffCategory) ||
                business.stuffGoldPaid == 1)
            {
                return 0;
            }
            else if (business.backsPaid == 1)
            {
                return 2;
            }

            return 1;
        }

        /// <summary>
        /// Uses location sprite 3 when boosted and 1 otherwise, and applies it only in Level1 to
        /// Level3.
        /// </summary>
        private void RepaintProgressBar(bool boosterIsActive)
        {
            Sprite sprite = null;
            if (boosterIsActive)
            {
                sprite = GameResources.Instance.locationSprite[3];
            }
            else
            {
                sprite = GameResources.Instance.locationSprite[1];
            }

            if (business.state >= Business.State.Building)
            {
                switch (business.state)
                {
                    case Business.State.Level1:
                    case Business.State.Level2:
                    case Business.State.Level3:
                        managerButtonProgressImage.sprite = sprite;
                        break;
                }
            }
        }

        /// <summary>
        /// Handler for ManagerChangeBusiness.repaintBar: only the business with the matching name
        /// is repainted, always with the boosted sprite.
        /// </summary>
        private void RepaintProgressBar(Business.Name busName)
        {
            if (busName == business.name)
            {
                RepaintProgressBar(true);
            }
        }

        /// <summary>
        /// Uses location sprite 2 when boosted and 0 otherwise, and applies it only while the
        /// business is Building.
        /// </summary>
        private void RepaintBuildingBar(bool isActiveBooster)
        {
            Sprite sprite = null;
            if (isActiveBooster)
            {
                sprite = GameResources.Instance.locationSprite[2];
            }
            else
            {
                sprite = GameResources.Instance.locationSprite[0];
            }

            if (business.state >= Business.State.Building)
            {
                if (business.state == Business.State.Building)
                {
                    progressBarActivatingImage.sprite = sprite;
                }
            }
        }

        private void RepaintText(bool isBoosterActive)
        {
            if (isBoosterActive)
            {
                profitText.color = booster50Color;
                profitTextBig.color = booster50Color;
            }
            else
            {
                profitText.color = Color.white;
                profitTextBig.color = Color.white;
            }
        }

        protected void LoadSkeletonAnimation()
        {
        }

        /// <summary>
        /// Handles the end of a profit countdown and also runs from Start when the wallet is
        /// already full. With a manager it shows either the full-wallet state or the updated fill
        /// with particles; without one it resets the tap state and hides the timers.
        /// </summary>
        protected void TimerExpired(Business bus, EventArgs e)
        {
            RepaintProgressBar(false);
            UpdateIncomeText(true);
            managerTimerText.text = string.Empty;
            if (business.HasManager)
            {
                timerText.gameObject.SetActive(true);
                managerTimerText.gameObject.SetActive(true);

                // A full wallet stops further collection visuals: it shows 100%, the full sprite
                // and a looping pulse, the latter only while the button is in an active hierarchy
                // because the Animator needs it.
                if (manager.moneyBox >= manager.capacity)
                {
                    managerWalletProgressPercents.text = "100%";
                    managerWallet.GetComponent<Image>().sprite = GameResources.Instance.managerWalletSprite[1];
                    if(managerButtonGameobject.activeInHierarchy)
                    {
                        managerButtonAnimator.SetBool(managerButtonAnimator_animLoopBoolId, true);
                        managerButtonAnimator.SetTrigger(managerButtonAnimator_animTriggerId);
                    }

                    timerText.gameObject.SetActive(false);
                    managerTimerText.gameObject.SetActive(false);
                    accelerateProfitGoldButton.gameObject.SetActive(false);
                    UpdateIncomeText(true);
                }
                else
                {
                    UpdateManagerWallet();
                    // Particles and the delayed wallet animation start only when the building
                    // animation is not already playing.
                    if (!thisAnimation.isPlaying)
                    {
                        managerParticles.Play();
                        timeToPlayWalletAnimation = TIME_TO_PLAY_WALLET_ANIMATION;
                    }

                    if (OilEventController.instance.booster2X.IsActive)
                    {
                        RepaintProgressBar(true);
                    }

                    thisAnimation.Play();

                    // Business number 0 never shows a timer or the accelerate button.
                    if (business.number == 0)
                    {
                        accelerateProfitGoldButton.gameObject.SetActive(false);
                        UpdateIncomeText(true);
                        timerText.gameObject.SetActive(false);
                        managerTimerText.gameObject.SetActive(false);
                    }
                    else
                    {
                        accelerateProfitGoldButton.gameObject.SetActive(isAccelerateProfitAvailable);
                        UpdateIncomeText(false);
                    }
                }
            }
            else
            {
                business.tapped = 0;
                accelerateProfitGoldButton.gameObject.SetActive(false);
                UpdateIncomeText(true);
                timerText.gameObject.SetActive(false);
                managerTimerText.gameObject.SetActive(false);
                // Clearing Tick removes every subscriber, not only this wrapper's own.
                Tick = null;
            }
        }

        /// <summary>
        /// Argument-free overload called from Start when the wallet is already full.
        /// </summary>
        private void TimerExpired() { TimerExpired(null, null); }

        /// <summary>
        /// Only locked businesses are repainted. An inactive location gets sprite 4. A location
        /// with no activated business gets sprite 6 or 4 for business 0, depending on whether the
        /// balance covers the opening price, and sprite 5 for any other business. Otherwise sprite
        /// 6 is used when the balance covers the opening price, or covers the cheapest item of a
        /// required, unowned and unpaid stuff category; everything else gets sprite 4.
        /// </summary>
        public void RepaintLockSprite(object sender, Player.StringEventArgs e)
        {
            if (business.state != Business.State.NotActive)
                return;
            if (GameLoader.Instance.gameLevels[business.gameLevel].activated == 0)
            {
                lockButton.sprite =
                    GameResources.Instance.locationSprite[4];
            }
            else if (GameLoader.Instance.gameLevels[business.gameLevel].ActivatedBusinesses == 0)
            {
                if (business.number == 0)
                {
                    if (GameLoader.Instance.player.Balance >= business.openingPriceBacks)
                    {
                        lockButton.sprite =
                            GameResources.Instance.locationSprite[6];
                    }
                    else
                    {
                        lockButton.sprite =
                            GameResources.Instance.locationSprite[4];
                    }
                }
                else
                {
                    lockButton.sprite =
                        GameResources.Instance.locationSprite[5];
                }
            }
            else if (GameLoader.Instance.player.Balance >= business.openingPriceBacks ||
                     (business.stuffCategory != Stuff.Category.None &&
                      !GameLoader.Instance.IsStuffCategoryBought(business.stuffCategory) &&
                      business.stuffGoldPaid != 1 &&
                      GameLoader.Instance.player.Balance >= MarketCanvas.GetPriceOfCheapestStuff(business.stuffCategory))
            )
            {
                lockButton.sprite =
                    GameResources.Instance.locationSprite[6];
            }
            else
            {
                lockButton.sprite =
                    GameResources.Instance.locationSprite[4];
            }
        }

        private void GreetingModalCollect()
        {
            if (business.levels == null) { return; }
            if (business.HasManager)
            {
                GameLoader.Instance.managers[business.managerName].moneyBox = 0;
                managerWalletProgressPercents.text = "0.00%";
                managerWallet.GetComponent<Image>().sprite = GameResources.Instance.managerWalletSprite[0];
            }

            if (business.state > Business.State.Building)
            {
                if (OilEventController.instance.booster2X.IsActive)
                {
                    if (business.number != 0)
                    {
                        RepaintProgressBar(true);
                    }
                }

                UpdateIncomeText(false);

                business.tapped = 1;
                thisAnimation.Play();
                cashParticleSystem.Play();
                managerTimerText.gameObject.SetActive(true);
                managerButtonAnimator.SetBool(managerButtonAnimator_animLoopBoolId, false);
                managerButtonAnimator.SetTrigger(managerButtonAnimator_animTriggerId);

                if (business.number == 0)
                {
                    accelerateProfitGoldButton.gameObject.SetActive(false);
                    timerText.text = string.Empty;
                }
                else
                {
                    accelerateProfitGoldButton.gameObject.SetActive(isAccelerateProfitAvailable);
                    timerText.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// The colour chosen here follows the live booster state, so any earlier RepaintText call
        /// is overridden.
        /// </summary>
        private void UpdateIncomeText(bool isBigText)
        {
            if (OilEventController.instance.boosterPercent.IsActive || OilEventController.instance.booster300Percents.IsActive)
            {
                RepaintText(true);
            }
            else
            {
                RepaintText(false);
            }

            // The emptied field hides its container through TextWithIcon, so only one income label
            // is visible.
            if (isBigText)
            {
                profitText.text = string.Empty;
                profitTextBig.text = MyUtils.FormatMoney(income);
            }
            else
            {
                profitTextBig.text = string.Empty;
                profitText.text = MyUtils.FormatMoney(income);
            }
        }

        /// <summary>
        /// For percent boosters, RepaintText(true) is immediately corrected by UpdateIncomeText,
        /// which recolours from the boosters' actual state, so the text also reverts when a booster
        /// ends. The acceleration booster swaps bar sprites only while a countdown runs; on its end
        /// only the building bar is reverted here, and TimerExpired resets the progress bar sprite.
        /// </summary>
        private void HandleBoosterEvents(Booster.BoosterType boosterType, bool isStarted)
        {
            if (boosterType == Booster.BoosterType.Booster100Percents ||
                boosterType == Booster.BoosterType.Booster300Percents)
            {
                RepaintText(true);
                UpdateIncomeText(business.timer <= 0f);
            }

            if (boosterType == Booster.BoosterType.BoosterAcceleration)
            {
                if (isStarted)
                {
                    if (business.timer > 0)
                    {
                        RepaintBuildingBar(true);
                        RepaintProgressBar(true);
                    }
                }
                else if (business.timer > 0)
                {
                    RepaintBuildingBar(false);
                }
            }
        }

        private void ResetBuildingStatus()
        {
            if (business == null || business.levels == null)
            {
                Debug.Log("Business is empty");
                return;
            }

            if (currentBuilding != null)
            {
                Destroy(currentBuilding);
            }

            if (refreshBuildingGraphics != null)
                refreshBuildingGraphics(business.gameLevel, business.number, (int) business.state, true, true);

            if (isBackgroundResized)
            {
                
                upgradeWithDollarsButton.gameObject.SetActive(true);
                UIPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(89.1f, 53.2f);
                backroundRect.sizeDelta = new Vector2(backroundRect.sizeDelta.x, backroundRect.sizeDelta.y * 1.5f);
                if (business.number % 2 == 0)
                    profitTextBig.containerTransform.anchoredPosition = new Vector2(-ANCHORERD_BIG_TEXT_POSITION.x - OFFSET_BIG_TEX, ANCHORERD_BIG_TEXT_POSITION.y);
                else
                    profitTextBig.containerTransform.anchoredPosition = new Vector2(ANCHORERD_BIG_TEXT_POSITION.x + OFFSET_BIG_TEX, ANCHORERD_BIG_TEXT_POSITION.y);
                isBackgroundResized = false;
            }
            progressBarActivatingImage.sprite = GameResources.Instance.locationSprite[0];
            mainButton.GetComponent<Image>().enabled = true;
            extra.gameObject.SetActive(false);
            hide.gameObject.SetActive(true);
            if (!business.HasManager)
                managerWallet.gameObject.SetActive(false);
            
            if (business.gameLevel == 0 && business.name == Business.Name.OilPump)
            {
                buildingRendereres = null;
                ActivateState(++business.state, true, true);
                GameLoader.Instance.gameLevels[0].ActivatedBusinesses = 1;
                return;
            }
        }

        public Vector3 GetUpgradeBtnTextPosition()
        {
            return upgradePriceText.transform.position;
        }

        public Vector3 GetUpgradeBtnPosition()
        {
            return upgradeWithDollarsButton.transform.position;
        }

        public Vector3 GetLockButtonPosition()
        {
            return lockButton.transform.position;
        }

        /// <summary>
        /// True only when the full panel is shown and the whole hierarchy above it is active.
        /// </summary>
        public bool IsPanelActive()
        {
            return hide.gameObject.activeInHierarchy;
        }

        private const string DEFAULT_SORTING_LAYER = "Default";
        private const int DEFAULT_SORTING_ORDER = 0;
        
        private const string TUTORIAL_SORTING_LAYER = "GameplayUI";
        private const int TUTORIAL_SORTING_ORDER = 10;
        
        /// <summary>
        /// Moves every child sprite renderer and the cash particles to the "GameplayUI" layer with
        /// order 10, or sets them all to "Default" with order 0; any earlier per-renderer layer or
        /// order is not kept.
        /// </summary>
        public void ChangeDrawOrder(bool bringOntop)
        {
            SpriteRenderer[] renderers = GetComponentsInChildren<SpriteRenderer>();

            foreach (SpriteRenderer renderer in renderers)
            {
                if (bringOntop)
                {
                    renderer.sortingLayerName = TUTORIAL_SORTING_LAYER;
                    renderer.sortingOrder = TUTORIAL_SORTING_ORDER;
                }
                else
                {
                    renderer.sortingLayerName = DEFAULT_SORTING_LAYER;
                    renderer.sortingOrder = DEFAULT_SORTING_ORDER;
                }
            }
            
            ParticleSystemRenderer particleRenderer = cashParticleSystem.GetComponent<ParticleSystemRenderer>();
            if (bringOntop)
            {
                particleRenderer.sortingLayerName = TUTORIAL_SORTING_LAYER;
                particleRenderer.sortingOrder = TUTORIAL_SORTING_ORDER;
            }
            else
            {
                particleRenderer.sortingLayerName = DEFAULT_SORTING_LAYER;
                particleRenderer.sortingOrder = DEFAULT_SORTING_ORDER;
            }
        }

        private void CheckManager()
        {
            
        }

        /// <summary>
        /// Category numbers are compared with business.number; a business that already has a
        /// manager, or has alerts turned off, always hides the alert.
        /// </summary>
        private void ManagerCategoryStatusChanged(int managerCategory, bool isAvailable)
        {
            if (business.HasManager || !isManagerAlertAvailable)
            {
                managerAlert.SetActive(false);
                return;
            }
            if(business.number != managerCategory)
                return;
            managerAlert.SetActive(isAvailable);
        }

        /// <summary>
        /// Mirrors the subscriptions made in Start and Init.
        /// </summary>
        private void OnDestroy()
        {
            
            OilEventController.instance.ResourcesAmountChanged      -= UpdateUpgradeButton;
            ManagerChangeBusiness.repaintBar                        -= RepaintProgressBar;
            ManagerChangeBusiness.managerWasReassigned              -= CheckBusinessPanel;
            OilEventController.instance.booster2X.boosterStatus   -= HandleBoosterEvents;
            OilEventController.instance.boosterPercent.boosterStatus -= HandleBoosterEvents;
            OilEventController.instance.booster300Percents.boosterStatus -= HandleBoosterEvents;
            ((OilEventBusinessProcess) business.businessProcess).timerFinished -= TimerExpired;
            OilEventNotificationController.ManagerCategoryStatusChanged -= ManagerCategoryStatusChanged;
        }

        /// <summary>
        /// Wraps a label container: GetComponentInChildren also checks the container itself, so the
        /// first Text and Image found there or below become the text and icon.
        /// </summary>
        public class TextWithIcon
        {
            public Text mainText;
            public Image iconRenderer;
            public RectTransform containerTransform;

            public TextWithIcon(Transform container)
            {
                containerTransform = container.GetComponent<RectTransform>();
                mainText = container.GetComponentInChildren<Text>();
                iconRenderer = container.GetComponentInChildren<Image>();
            }

            public string text
            {
                get { return mainText.text; }
                // Setting null or an empty string hides the whole container, icon included; any
                // other text shows it again.
                set
                {
                    mainText.text = value;
                    containerTransform.gameObject.SetActive(!string.IsNullOrEmpty(value));
                }
            }

            public Color color
            {
                get { return mainText.color; }
                set { mainText.color = value; }
            }
        }
    }
}
