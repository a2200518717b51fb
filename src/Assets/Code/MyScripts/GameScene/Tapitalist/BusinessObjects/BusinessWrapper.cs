/*
 * Drives one business building on a location screen. It binds a Business record from
 * GameLoader.Instance.businessesList and finds its UI by child name under the sibling
 * LocationUICanvas. Each frame it keeps the timers, progress bars, income text, upgrade button and
 * manager wallet in step with that record. Start runs Init once and subscribes to global game
 * events, and UpdateBusData(location, index) rebinds and repaints. Update raises Tick when a
 * profit timer reaches zero, which runs TimerExpired, while taps either collect manager money and
 * restart the cycle or open a purchase modal. State changes go through ActivateState, which asks
 * refreshBuildingGraphics listeners to swap the building art.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Tapitalist
{
	public class BusinessWrapper : MonoBehaviour
	{
		#region delegates

		/// <summary>
		/// Raised by ActivateStateDecision, ActivateStateRoutine and ResetBuildingStatus with the
		/// business's gameLevel, its number, its state cast to int and the two flags passed
		/// through.
		/// </summary>
		public delegate void RefreshBuildingGraphics(int locationIndex, int busIndex, int busState, bool immediately, bool unloadPrevious);

		/// <summary>
		/// Shared signature for the instance Tick event and the static upgrade and tap events;
		/// callers here pass the bound business and either the public field e or null.
		/// </summary>
		public delegate void TickHandler(Business bus, System.EventArgs e);

		#endregion

		#region PUBLIC FIELDS

		/// <summary>
		/// Set true only by the public UpdateBusData; until then Update and FixedUpdate return at
		/// once and OnEnable does no refresh.
		/// </summary>
		public bool isEnabled
		{
			get;
			private set;
		}

		/// <summary>
		/// Returns "none" when no business is bound, so callers can read it before binding.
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
			get
			{
				return business; 
			}
		}

		/// <summary>
		/// Remaining seconds of the current build or profit cycle, read straight from the business
		/// record.
		/// </summary>
		public float Timer
		{
			get { return business.timer; }
		}

		#endregion

		#region EVENTS

		/// <summary>
		/// Raised by UpdateTimer on every frame where a Level1+ business has timer 0 and the event
		/// has a subscriber. TimerExpired is added in Start and re-added on each tap, and
		/// TimerExpired clears the event for businesses without a manager, so for them it fires
		/// once per cycle.
		/// </summary>
		public event TickHandler Tick;

		/// <summary>
		/// Raised by CallUpdateEvent when an upgrade moves the business to its next visual state.
		/// </summary>
		public static event TickHandler businessUpgrade;

		/// <summary>
		/// Raised by Tap for every tap on a business at Level1 or above, before any tutorial early
		/// return.
		/// </summary>
		public static event TickHandler businessTapped;

		/// <summary>
		/// Lets an outside listener load the building graphics that match the current state.
		/// </summary>
		public event RefreshBuildingGraphics refreshBuildingGraphics;

		#endregion

		#region SERIALIZED FIELDS

		/// <summary>
		/// Data record of the bound business; UpdateBusData replaces it, and most methods
		/// dereference it without checks, so it must be set before Start or before any UI refresh.
		/// </summary>
		[SerializeField]
		protected Business business = null;

		/// <summary>
		/// Looked up by business.managerName in UpdateBusData; Tap and TimerExpired read and reset
		/// its moneyBox against its capacity.
		/// </summary>
		[SerializeField]
		protected Manager manager = null;

		/// <summary>
		/// Its duration and speed set the shared wallet delay in Start; TimerExpired plays it when
		/// money goes into the wallet.
		/// </summary>
		[SerializeField]
		private ParticleSystem managerParticles = null;

		/// <summary>
		/// Played by UpdateWalletParticlesTime once the per-instance wallet delay has counted down.
		/// </summary>
		[SerializeField]
		private Animation walletAnimation = null;

		#endregion

		#region PROTECTED FIELDS

		/// <summary>
		/// UI references resolved by child name in Init. "hide" holds the full panel with timer,
		/// profit and upgrade buttons, while "extra" is the compact manager timer view that
		/// ShowPanel swaps in.
		/// </summary>
		protected Transform activated;
		protected Transform notActivated;
		protected SpriteRenderer lockButton;
		protected Transform UIPanel;
		protected Button mainButton;
		protected Transform progressBarActivating;
		protected Image progressBarActivatingImage;
		protected Text progressBarActivatingText;
		protected Button accelerateDevelopmentButton;
		protected Transform hide;
		protected Text timerText;
		protected Text profitText;
		protected Text profitTextBig;
		protected Button accelerateProfitGoldButton;
		protected Button upgradeWithDollarsButton;
		protected Button upgradeWithGoldButton;
		protected Text upgradePriceText;
		protected Image levelProgressBarImage;
		protected Text levelProgressBarText;
		protected Button managerButton;
		protected Image managerButtonProgressImage;
		protected GameObject managerProgressUsual;
		protected GameObject managerProgressSpecial;
		protected Transform extra;
		protected Transform managerWallet;
		protected Button managerWalletButton;
		protected Text managerWalletProgressPercents;
		protected Text managerTimerText;
		protected RectTransform backroundRect;

		/// <summary>
		/// True while the panel uses the max-level layout; the flag makes sure the background
		/// height is divided by 1.5 once and multiplied back once.
		/// </summary>
		protected bool isBackgroundResized;
		private GameObject buildingObject;
		private Animation thisAnimation;


		private GameObject currentBuilding;
		private SpriteRenderer[] buildingRendereres;
		/// <summary>
		/// Optional "cashAnimation" child; stays null when that child is absent, and each use here
		/// checks for null first.
		/// </summary>
		protected ParticleSystem cashParticleSystem;
		/// <summary>
		/// All particle systems of the upgrade flash prefab spawned under "Activated" in Init;
		/// every one is played on each upgrade.
		/// </summary>
		protected ParticleSystem[] flashParticleSystem;


		// Animation
		protected Animation lockButtonAnimation;
		protected Animation upgradeButtonAnimation;
		protected Animation goldButtonAnimation;
		protected UnityEngine.Animator managerButtonAnimator;
		/// <summary>
		/// Price text colour used when the player cannot afford the next dollar upgrade.
		/// </summary>
		protected Color upgradeButtonPressedColor = new Color(0.651f, 0.698f, 0.639f);

		private GameObject managerButtonGameobject;
		/// <summary>
		/// Animator parameter names: the trigger plays the size pulse once, and the bool keeps it
		/// looping while the manager wallet is full.
		/// </summary>
		private const string managerButtonAnimator_animTriggerId = "AnimateSize";
		private const string managerButtonAnimator_animLoopBoolId = "LoopAnimateSize";


		protected Animation mascotAnimation;

		#endregion

		#region PRIVATE FIELDS

		/// <summary>
		/// Profit text colour while either percentage booster is active.
		/// </summary>
		private static Color32 booster50Color = new Color32(226, 34, 112, 255);

		#endregion

		#region PROTECTED FIELDS

		protected DateTime startTime;
		protected DateTime endTime;
		protected TimeSpan timeSpan;
		/// <summary>
		/// Passed as the EventArgs of Tick; it stays null unless set from outside.
		/// </summary>
		public EventArgs e = null;
		#endregion

		#region PRIVATE FIELDS

		/// <summary>
		/// Created at the end of Init and disposed in OnDestroy; it tracks whether an alert should
		/// show on the manager button.
		/// </summary>
		private BusinessUIManagerAlert managerAlertScript;
		/// <summary>
		/// Per-instance countdown to the wallet animation, reloaded from the shared value each time
		/// manager particles start.
		/// </summary>
		private float timeToPlayWalletAnimation;
		/// <summary>
		/// Shared by all instances and computed once by the first Start, as 80% of the particle run
		/// time: duration 2 at speed 0.5 gives 2 / 0.5 * 0.8 = 3.2 s. It stays -1 if duration or
		/// speed is not positive, and then the countdown never starts.
		/// </summary>
		private static float TIME_TO_PLAY_WALLET_ANIMATION = -1f;

		/// <summary>
		/// The cash burst plays from its own spot for a plain tap and from the manager button's
		/// position when a manager wallet is collected.
		/// </summary>
		private Vector3 cashParticlesInitialPosition;
		private Vector3 cashParticlesManagerPosition;
		private Quaternion cashParticlesInitialRotation;

		/// <summary>
		/// Guards Init so it runs once, whether UpdateBusData or Start reaches it first.
		/// </summary>
		private bool isStartCompleted;

		protected TouchCamera touchCamera;

		#endregion

		#region PROPERTIES

		/// <summary>
		/// Income multiplier from the boosters: 5.5 with both percentage boosters, 4 with the 300%
		/// one alone, 1.5 with the percent one alone, otherwise 1.
		/// </summary>
		private float incomeCoeff 
		{
			get 
			{
				if (GameLoader.Instance.booster300Percents.IsActive && GameLoader.Instance.boosterPercent.IsActive) return 5.5f;
				if (GameLoader.Instance.booster300Percents.IsActive) return 4f;
				if (GameLoader.Instance.boosterPercent.IsActive) return 1.5f;
				return 1f;
			}
		}

		/// <summary>
		/// Reward of the current level scaled by incomeCoeff using only long arithmetic. A whole
		/// coefficient multiplies directly; a fractional one (1.5 or 5.5) becomes the floor times
		/// reward plus half the reward by integer division. For reward 101 and 1.5 that is 101 + 50
		/// = 151, and for 5.5 it is 505 + 50 = 555. It returns 0 when levels is null.
		/// </summary>
		private long income 
		{
			get
			{
				if (business.levels == null) return 0;
				if (incomeCoeff % 1 == 0) return business.levels[business.currentLevel].reward * Mathf.FloorToInt(incomeCoeff);
				else return business.levels[business.currentLevel].reward * Mathf.FloorToInt(incomeCoeff) + business.levels[business.currentLevel].reward/ 2;
			}
		}
		#endregion


		/// <summary>
		/// Init must run before the subscriptions so that handlers fired later find their cached UI
		/// references. The final UpdateUpgradeButton call paints the price once without waiting for
		/// a balance change.
		/// </summary>
		protected void Start()
		{
			touchCamera = Camera.main.GetComponent<TouchCamera>();
			// Only the first instance to start, with a positive duration and speed, sets the
			// shared delay.
			if (TIME_TO_PLAY_WALLET_ANIMATION < 0) {
				if (managerParticles.main.duration > 0) {
					if (managerParticles.main.simulationSpeed > 0) {
						TIME_TO_PLAY_WALLET_ANIMATION = managerParticles.main.duration / managerParticles.main.simulationSpeed * 0.8f;
					}
				}
			}
			if (!isStartCompleted) {
				Init();
			}
			BusinessUnlocked.businessUnlocked += UnlockBusiness;

			Tick += (TimerExpired);
			Player.BalanceChanged += (UpdateUpgradeButton);
			Player.BalanceChanged += (RepaintLockSprite);
			GameLoader.Instance.levelUnlocked += RepaintLockSprite;
			GameLoader.Instance.greetingModalCollect += GreetingModalCollect;
			GameLoader.Instance.booster2X.boosterStatus += HandleBoosterEvents;
			GameLoader.Instance.boosterPercent.boosterStatus += HandleBoosterEvents;
			GameLoader.Instance.booster300Percents.boosterStatus += HandleBoosterEvents;
			Zero.Instance.resetBuildings += ResetBuildingStatus;
			ManagerChangeBusiness.repaintBar += RepaintProgressBar;
			ManagerChangeBusiness.managerWasReassigned += CheckBusinessPanel;
			UpdateUpgradeButton(null, null);
		}

		/// <summary>
		/// Repaints after the object is re-enabled, but only once a business with levels has been
		/// bound through UpdateBusData.
		/// </summary>
		private void OnEnable()
		{
			if (business != null && business.levels != null && isEnabled == true)
			{
				UpdateBusData();
			}
		}

		/// <summary>
		/// Selects the record at location * BUSINESS_COUNT + busIndex, so with BUSINESS_COUNT of N,
		/// location 1 and index 2 give N + 2. Init must run before the private refresh because that
		/// refresh uses the cached UI references, and the object only counts as enabled after both
		/// have run.
		/// </summary>
		public void UpdateBusData(LocationsController.Locations locationIndex, int busIndex, bool immediately = false)
		{
			business = GameLoader.Instance.businessesList[((int)locationIndex * LocationsDataController.BUSINESS_COUNT) + busIndex];
			if(!isStartCompleted)
				Init();
			UpdateBusData(immediately);
			managerAlertScript.UpdateState(business);
			isEnabled = true;
		}

		/// <summary>
		/// Rebuilds all visible UI from the current record: manager button visuals, state objects,
		/// bar sprites, panel mode and the three gold prices.
		/// </summary>
		private void UpdateBusData(bool immediately = false)
		{
			if(business.HasManager)
			{
				manager = GameLoader.Instance.managers[business.managerName];
				// Business number 0 swaps to the ProgressMax image while it has a manager; the two
				// objects are found again by path if they have not been cached yet.
				if(business.number == 0)
				{
					if (managerProgressUsual == null) {
						managerProgressUsual = transform.parent.Find("LocationUICanvas").Find ("UI" + transform.name + "/UIPanel/ManagerButton/Progress").gameObject;
						managerProgressSpecial = transform.parent.Find("LocationUICanvas").Find ("UI" + transform.name + "/UIPanel/ManagerButton/ProgressMax").gameObject;
					}
					managerProgressUsual.SetActive(false);
					managerProgressSpecial.SetActive(true);
				}
					// A full wallet loops the pulse animation and uses wallet sprite 1; otherwise
					// sprite 0 is used and the loop stops.
					if(manager.moneyBox >= manager.capacity)
				{
						managerButtonAnimator.SetBool (managerButtonAnimator_animLoopBoolId, true);
						managerButtonAnimator.SetTrigger (managerButtonAnimator_animTriggerId);

						managerWallet.GetComponent<Image>().sprite = GameResources.Instance.managerWalletSprite[1];
				}
				else
				{
					managerWallet.GetComponent<Image>().sprite = GameResources.Instance.managerWalletSprite[0];

						managerButtonAnimator.SetBool (managerButtonAnimator_animLoopBoolId, false);
				}
					}
			else
			{
				if (business.number == 0) {
					if (managerProgressUsual == null) {
						managerProgressUsual = transform.parent.Find("LocationUICanvas").Find ("UI" + transform.name + "/UIPanel/ManagerButton/Progress").gameObject;
						managerProgressSpecial = transform.parent.Find("LocationUICanvas").Find ("UI" + transform.name + "/UIPanel/ManagerButton/ProgressMax").gameObject;
					}
					managerProgressUsual.SetActive (true);
					managerProgressSpecial.SetActive (false);
				}
						managerButtonAnimator.SetBool (managerButtonAnimator_animLoopBoolId, false);
				
			}
			// A null "Activated" means Init found no such child, so the state and panel refresh is
			// skipped.
			if(activated != null)
			{
				ActivateState(business.state, immediately, true);
				UpdateUpgradeButton(null, null);
				ActivateUIPanel();
			}

			// While building, the activation bar sprite follows the 2x booster. At Level1 and
			// above, the booster sprite is used only while a profit timer is running.
			if(business.state == Business.State.Building)
			{
				RepaintBuildingBar(GameLoader.Instance.booster2X.IsActive);
			}
			else if(business.state >= Business.State.Level1)
			{
				if (business.timer > 0) RepaintProgressBar(GameLoader.Instance.booster2X.IsActive);
				else RepaintProgressBar(false);
				RepaintText (GameLoader.Instance.booster300Percents.IsActive || GameLoader.Instance.boosterPercent.IsActive);
				// hidePanel 1 means the compact view; ShowPanel is called only when the panel on
				// screen disagrees with the saved flag.
				if(business.hidePanel == 1 && hide.gameObject.activeSelf)
					ShowPanel(false);
				else if(business.hidePanel == 0 && !hide.gameObject.activeSelf)
					ShowPanel(true);
			}

			// The main tap image is hidden during construction so the building area does not look
			// tappable.
			if (business.state == Business.State.Building) {
				mainButton.GetComponent<Image>().enabled = false;
			}
			else
			{
				mainButton.GetComponent<Image>().enabled = true;
			}
            
			accelerateDevelopmentButton.transform.Find("GoldPrice").GetComponent<Text>().text = business.accelerateDevelopmentGold.ToString();
			upgradeWithGoldButton.GetComponentInChildren<Text>().text = business.upgradeGoldPrice.ToString();
			accelerateProfitGoldButton.GetComponentInChildren<Text>().text = business.accelerateProfitGold.ToString();
		}

		/// <summary>
		/// Resolves every UI reference by hierarchy path and registers the button listeners, which
		/// is why it runs only once. It expects a sibling LocationUICanvas with a child named "UI"
		/// plus this object's name, holding the main button at child 0 and the panel at child 1. It
		/// ends by applying the current state immediately, creating the alert helper, restoring the
		/// saved panel mode and hiding the gold button for businesses with no waiting time.
		/// </summary>
		protected void Init()
		{
			notActivated = this.transform.Find("NotActivated");
			activated = this.transform.Find("Activated");
			UIPanel = this.transform.parent.Find("LocationUICanvas").Find("UI" + transform.name).GetChild(1);
			mainButton = this.transform.parent.Find("LocationUICanvas").Find("UI"+transform.name).GetChild(0).GetComponent<Button>();
			mainButton.onClick.AddListener(MouseDown);
			hide = UIPanel.Find("Hide");
			backroundRect = hide.Find("background").GetComponent<RectTransform>();
			timerText = hide.Find("TimerText").GetComponent<Text>();
			timerText.text = string.Empty;
			profitText = hide.Find("ProfitText").GetComponent<Text>();
			profitTextBig = hide.Find("ProfitText_BIG").GetComponent<Text>();
			if(business.HasManager) UpdateIncomeText(false);
			accelerateProfitGoldButton = hide.Find("GoldButton").GetComponent<Button>();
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
			accelerateDevelopmentButton.transform.Find("GoldPrice").GetComponent<Text>().text = business.accelerateDevelopmentGold.ToString();
			accelerateDevelopmentButton.onClick.AddListener(AccelerationDevelopButtonClicked);
			progressBarActivatingText = progressBarActivating.Find("TimerProgressBarBackground/Text").GetComponent<Text>();
			managerButton = UIPanel.Find("ManagerButton").GetComponent<Button>();
			managerButton.onClick.AddListener(ManagerButtonClicked);
            // managerProgressUsual is the same object as this progress image, so toggling one
            // toggles the other.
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
			if(activated.Find("cashAnimation") != null) 
			{
				cashParticleSystem = activated.Find ("cashAnimation").GetComponent<ParticleSystem>();
				cashParticleSystem.Stop();
				cashParticlesInitialPosition = cashParticleSystem.transform.localPosition;
				cashParticlesInitialRotation = cashParticleSystem.transform.localRotation;
			}
			// The manager button's world position is converted into this building's local space,
			// with z fixed at -50, so the cash burst can be moved there on collection.
			cashParticlesManagerPosition = transform.InverseTransformPoint(managerButton.transform.position);
			cashParticlesManagerPosition.z = -50;

			// The flash prefab is parented under "Activated", so it is hidden together with the
			// activated graphics.
			GameObject particles = Instantiate <GameObject> (Resources.Load<GameObject>("spite/buildUpgradeParticle"), Vector3.zero, Quaternion.identity, activated);
			particles.transform.localPosition = Vector3.zero;
		    flashParticleSystem = particles.GetComponentsInChildren<ParticleSystem>();

			upgradeButtonAnimation = upgradeWithDollarsButton.GetComponent<Animation>();
            managerButtonAnimator = managerButton.GetComponent<UnityEngine.Animator>();
            managerButtonGameobject = managerButton.gameObject;
			goldButtonAnimation = accelerateProfitGoldButton.GetComponent<Animation>();
			thisAnimation = transform.Find("graphics").GetComponent<Animation>();
			ActivateState(business.state, true, true);
        
			managerAlertScript = new BusinessUIManagerAlert(business, managerButton.transform, transform);

			if(business.hidePanel == 1)
			{ 
				extra.gameObject.SetActive(false);
				ShowPanel (false); 
			}
			// With no waiting time there is no countdown, so the gold speed-up button and timer
			// text are hidden.
			if (business.waitingTimeForProfit == 0)
			{
				accelerateProfitGoldButton.gameObject.SetActive(false);
				timerText.text = string.Empty;
			}
			isStartCompleted = true;
		}

		/// <summary>
		/// Timer handling runs before the bars, so the bars use this frame's state, which
		/// UpdateTimer may just have advanced.
		/// </summary>
		protected void Update()
		{
			if (!isEnabled)
				return;
			UpdateTimer();
			UpdateProgressBar();
			UpdateLevelProgressBar();
			UpdateWalletParticlesTime ();
		}

		/// <summary>
		/// Caches timeSpan (timer plus one second) for both the activation text and FixedUpdate's
		/// timer texts. The activation fill uses half the activation time under the 2x booster:
		/// activationTime 60 and timer 10 give (30 - 10) / 30 ≈ 0.67. When the timer reaches 0
		/// during construction, the state moves up once and the next frame takes the Level1 branch.
		/// </summary>
		protected void UpdateTimer()
		{
			if(business.timer > 0f)
			{
                timeSpan = TimeSpan.FromSeconds(business.timer + 1);
				if(business.state == Business.State.Building)
				{
					if(GameLoader.Instance.booster2X.IsActive)
					{
						progressBarActivatingImage.fillAmount = ((business.activationTime / 2 - business.timer) / (business.activationTime / 2));
					}
					else
					{
						progressBarActivatingImage.fillAmount = ((business.activationTime - business.timer) / (business.activationTime));
					}
                    
				    progressBarActivatingText.text = MyUtils.GetTimeHMS(timeSpan);
				}
				
			}
			else
			{
				if(business.state == Business.State.Building)
				{
					GameResources.Instance.PlaySound(GameResources.SoundsType.DevelopmentFinished);
					business.state++;
					ActivateState(business.state, true, false);
				}
				else if(business.state >= Business.State.Level1)
				{
					// If no handler is attached but a manager exists, TimerExpired is re-added, so
					// the following frame raises it.
					if(Tick != null) Tick(business, e);
					else if(business.HasManager) Tick += (TimerExpired);
				}
			}
		}

		/// <summary>
		/// Writes the timer texts from the timeSpan that UpdateTimer computed, and only while a
		/// Level1+ profit cycle is running; inactive texts are skipped.
		/// </summary>
		void FixedUpdate()
		{
			if (!isEnabled)
				return;
			if (business.timer > 0f && business.state >= Business.State.Level1)
			{
				if (managerTimerText.isActiveAndEnabled)
				{
					managerTimerText.text = MyUtils.GetTimeMSAlternative(timeSpan);
				}

				if (timerText.isActiveAndEnabled)
				{
					timerText.text = MyUtils.GetTimeMSAlternative(timeSpan);
				}    
			}
		}

		/// <summary>
		/// Fills the manager button bar with the elapsed share of the cycle, halved under the 2x
		/// booster: wait 10 and timer 4 give 0.6, or (5 - 4) / 5 = 0.2 with the booster. It is
		/// skipped when currentLevel equals upgradingLevelsCount.
		/// </summary>
		protected void UpdateProgressBar()
		{
			if (business.state >= Business.State.Level1 && business.currentLevel != business.upgradingLevelsCount)
			{
				float progress;
				if (GameLoader.Instance.booster2X.IsActive)
				{
					progress = ((business.waitingTimeForProfit / 2 - business.timer) / (business.waitingTimeForProfit / 2));
				}
				else
				{
					progress = ((business.waitingTimeForProfit - business.timer) / (business.waitingTimeForProfit));
				}
				managerButtonProgressImage.fillAmount = progress;
			}
		}

		/// <summary>
		/// Matches the Player.BalanceChanged handler signature; both arguments are ignored. Below
		/// Level1 only the price text is set, and the button's interactable state is left as it is.
		/// </summary>
		protected void UpdateUpgradeButton(object sender, Player.StringEventArgs e)
		{
			if(business.currentLevel != business.upgradingLevelsCount)
			{
				upgradePriceText.text = "$" + MyUtils.FormatMoney(business.levels[business.currentLevel].price);
				if(GameLoader.Instance.player.Balance >= business.levels[business.currentLevel].price && business.state >= Business.State.Level1)
				{
					upgradeWithDollarsButton.interactable = true;
					upgradePriceText.color = Color.white;
				}
				else if(business.state >= Business.State.Level1)
				{
					upgradeWithDollarsButton.interactable = false;
					upgradePriceText.color = upgradeButtonPressedColor;
				}
			}
		}

		/// <summary>
		/// Fill is (currentLevel + 1) / upgradingLevelsCount, so level 4 of 10 shows 0.5.
		/// </summary>
		protected void UpdateLevelProgressBar()
		{
			if (business.state >= Business.State.Level1 && business.currentLevel != business.upgradingLevelsCount)
			{
				float value = (float)(business.currentLevel + 1) / (float)business.upgradingLevelsCount;
				levelProgressBarImage.fillAmount = value;
			}
		}

		/// <summary>
		/// Shows how full the wallet is. Below 10% it shows two decimals (50 of 1000 gives
		/// "5.00%"); from 10% up the value is truncated (250 of 1000 gives "25%").
		/// </summary>
		protected void UpdateManagerWallet()
		{
			if(business.HasManager)
			{
				float amount = (float)manager.moneyBox / (float)manager.capacity;
				if(amount < PERCENTAGE_AMOUNT_TO_FORMAT) managerWalletProgressPercents.text = (amount * 100f).ToString("N2") + "%";
				else managerWalletProgressPercents.text = ((int)(amount * 100f)) + "%";
			}
		}
			
		public const int DEVELOPMENT_ACCELERATION_COST = 30;
		/// <summary>
		/// Wallet fill fraction below which UpdateManagerWallet shows two decimal places.
		/// </summary>
		public const float PERCENTAGE_AMOUNT_TO_FORMAT = 0.1f; 
		public const int MAX_STATE = 4;

		/// <summary>
		/// Counts down by frame time and plays the wallet animation on the frame the value crosses
		/// zero; a value at or below zero leaves it idle.
		/// </summary>
		protected void UpdateWalletParticlesTime() {
			if (!business.HasManager || timeToPlayWalletAnimation <= 0) {	
				return;
			}
			timeToPlayWalletAnimation -= Time.deltaTime;
			if (timeToPlayWalletAnimation <= 0) {
				walletAnimation.Play();
			}
		}

		#region MONEY RELATED fun

		/// <summary>
		/// Ignores the click while any modal is queued or the camera is being dragged, so panning
		/// the map does not count as a tap.
		/// </summary>
		protected void MouseDown()
		{
			if(GameLoader.Instance.modalsQueue.Count > 0 || touchCamera.dragging)
				return;
				Tap ();
		}

		/// <summary>
		/// At Level1 and above, a tap collects the manager wallet, if any, and starts a new profit
		/// cycle when the timer is 0. On a NotActive business it opens the purchase flow; during
		/// construction it does nothing.
		/// </summary>
		protected void Tap()
		{
			if(business.state >= Business.State.Level1)
			{
				if(businessTapped != null)
					businessTapped (business, null);
				// During the booster tutorial step, tapping Burgers plays that tutorial and
				// returns before any money is collected.
				if (business.name == Business.Name.Burgers && TutorialManager.Instance.Step == TutorialManager.TutorialStep.TeachToBuyBooster50Percents) {
					TutorialManager.Instance.PlayBoosterPercenets50Tutorial ();
					return;
				}
				if (business.name == Business.Name.Donuts && TutorialManager.Instance.Step == TutorialManager.TutorialStep.TeachToAccelerateBusinessTimer) {
					TutorialManager.Instance.Step++;
				}
				// The wallet is added to the balance even when empty; the building animation and
				// cash burst from the manager button play only for a non-zero amount.
				if(business.HasManager)
				{
					GameLoader.Instance.player.Balance += manager.moneyBox;
					GameResources.Instance.PlaySound(GameResources.SoundsType.BucksAdded);
					if (manager.moneyBox != 0) {
						thisAnimation.Play ();
						if (cashParticleSystem != null) {
							cashParticleSystem.transform.localPosition = cashParticlesManagerPosition;
							cashParticleSystem.transform.localRotation = Quaternion.identity;
							cashParticleSystem.Play();
						}
					}
					managerWallet.GetComponent<Image>().sprite = GameResources.Instance.managerWalletSprite[0];
					manager.moneyBox = 0;
					UpdateManagerWallet();
				}
				// A new cycle starts at waitingTimeForProfit, or half of it under the 2x booster.
				// Business number 0 without a manager has its timer put back to 0 at once, so it
				// shows big income text and no countdown.
				if(business.timer == 0)
				{
					if(GameLoader.Instance.booster2X.IsActive)
					{
						business.timer = business.waitingTimeForProfit/2;
						if(business.number != 0)
						{
							RepaintProgressBar(true);
						}
					}
					else
					{
						business.timer = business.waitingTimeForProfit;
					}
					// A business without a manager whose cycle exceeds the long-wait threshold is
					// reported to the sell-out controller.
					if (!business.HasManager && SellOutController.instance != null)
					{
						if (business.timer > SellOutController.BUSINESS_LONG_WAIT_SEC)
							SellOutController.instance.CheckNoWaitEvent(true);
					}
					UpdateIncomeText(false);
					if (business.number == 0)
					{
						if (!business.HasManager){
							business.timer = 0;
						}
						UpdateIncomeText(true);
					
						accelerateProfitGoldButton.gameObject.SetActive(false); 
					}
					// Removing before adding leaves exactly one TimerExpired subscription, however
					// many taps occur.
					Tick -= (TimerExpired);
					Tick += (TimerExpired);
					GameResources.Instance.PlaySound(GameResources.SoundsType.BucksAdded);
					business.businessProcess.BusinessClicked();
					business.tapped = 1;
					thisAnimation.Play();

					if (!business.HasManager && cashParticleSystem != null) {
						cashParticleSystem.transform.localPosition = cashParticlesInitialPosition;
						cashParticleSystem.transform.localRotation = cashParticlesInitialRotation;
						cashParticleSystem.Play ();
					}
					managerTimerText.gameObject.SetActive(true);

						managerButtonAnimator.SetBool (managerButtonAnimator_animLoopBoolId, false);
					
					if (business.number == 0)
					{
						accelerateProfitGoldButton.gameObject.SetActive(false);
						timerText.text = string.Empty;
					}
					else
					{
						accelerateProfitGoldButton.gameObject.SetActive(true);
						timerText.gameObject.SetActive(true);
					}

				}
			}

			else if(business.state == Business.State.NotActive)
            {
                ShowPurchaseModal();
            }
		}



		#endregion

		#region ACTIVATE INSTALLED STATE
		/// <summary>
		/// Clamps states above LastLevel, then shows only the objects for the state. NotActive
		/// shows the lock with a randomly offset animation. Building with zero activation time
		/// skips straight to the next state through a recursive call. Level1 to Level3 show the
		/// activated graphics and panel, using big income text when idle, and the final
		/// ActivateUIPanel applies the layout for the current level. Any other value logs and still
		/// refreshes graphics.
		/// </summary>
		public void ActivateState(Business.State state, bool immediately, bool unloadPrevious, bool isEnabling = false)
		{
			state = (state > Business.State.LastLevel) ? Business.State.LastLevel : state;
			switch(state)
			{
				case Business.State.NotActive:
					activated.gameObject.SetActive(false);
					notActivated.gameObject.SetActive(true);
					UIPanel.gameObject.SetActive(false);
					progressBarActivating.gameObject.SetActive(false);
					ActivateStateDecision(immediately,unloadPrevious);
					RepaintLockSprite(null, null);
					lockButton.gameObject.SetActive(true);
					lockButtonAnimation = lockButton.GetComponent<Animation>();
					lockButtonAnimation.playAutomatically = true;
					// StartCoroutine can only run on an active GameObject, so the random lock
					// offset is skipped for inactive objects.
					if (gameObject.activeInHierarchy) StartCoroutine (WaitIcon());
					break;
				case Business.State.Building:
					if(business.activationTime == 0) //for stuff
					{
						ShowPanel(true);
						business.state++;
						ActivateState(business.state, true, unloadPrevious);
						return;
					}
				    ShowPanel(true);
					if (!business.HasManager && SellOutController.instance != null && !isEnabling)
					{ 
					  SellOutController.instance.CheckNoWaitEvent (false);
					}
					RepaintBuildingBar(GameLoader.Instance.booster2X.IsActive);

				    mainButton.GetComponent<Image>().enabled = false;
					activated.gameObject.SetActive(false);
					UIPanel.gameObject.SetActive(false);
					progressBarActivating.gameObject.SetActive(true);
					lockButton.gameObject.SetActive(false);
					ActivateStateDecision(immediately, unloadPrevious);
					if(GameLoader.Instance.booster2X.IsActive)
					{
						RepaintBuildingBar(true);
					}
				    break;
				case Business.State.Level1:
				case Business.State.Level2:
				case Business.State.Level3:
					if(activated == null)
						return;
					UpdateIncomeText(true);
					profitTextBig.color = Color.white;
					ActivateStateDecision(immediately, unloadPrevious);
				    mainButton.GetComponent<Image>().enabled = true;
					activated.gameObject.SetActive(true);
					notActivated.gameObject.SetActive(false);
					UIPanel.gameObject.SetActive(true);
					progressBarActivating.gameObject.SetActive(false);
				    if (business.timer > 0)
				    {
				        accelerateProfitGoldButton.gameObject.SetActive(true);
				        timerText.gameObject.SetActive(true);
				        UpdateIncomeText(false);
				    }
				    else
				    {
				        accelerateProfitGoldButton.gameObject.SetActive(false);
				        timerText.text = string.Empty;
				        UpdateIncomeText(true);
				    }
					if (business.currentLevel + 1 == business.upgradingLevelsCount)
					{
						upgradeWithDollarsButton.gameObject.SetActive(false);
						UIPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 33);
					}
					progressBarActivating.gameObject.SetActive(false);
					LoadSkeletonAnimation();
					ActivateUIPanel();
					break;
				default:
					if(business.state > Business.State.LastLevel)
						business.state = Business.State.LastLevel;
					ActivateStateDecision(immediately, unloadPrevious);
					Debug.Log("Error! BusinessWrapper: ActivateState() switch statement. State: " + state);
					break;
			}
		}


		/// <summary>
		/// Coroutines need an active object, so an inactive one raises the graphics event at once.
		/// Either path is skipped when the business has no levels.
		/// </summary>
		void ActivateStateDecision(bool immediately, bool unloadPrevious, bool isEnabling = false)
		{
			if (gameObject.activeInHierarchy)
				StartCoroutine (ActivateStateRoutine (immediately, unloadPrevious, isEnabling));
			else if (refreshBuildingGraphics != null) {
				if (business.levels == null)
					return;
				refreshBuildingGraphics (business.gameLevel, business.number, (int)business.state, immediately, unloadPrevious);
			}

		}

	    /// <summary>
	    /// When not immediate, waits two frames per business number plus one (number 2 waits 6
	    /// frames), which staggers the graphics loads of the businesses on a location.
	    /// </summary>
	    IEnumerator ActivateStateRoutine(bool immediately, bool unloadPrevious, bool isEnabling = false)
	    {
            if (!immediately)
            {
                for (int i = 0; i < business.number+1; i++)
                {
                    yield return null;
			        yield return null;
                }
            }
	        if (refreshBuildingGraphics != null) {
				if(business.levels == null)
					yield break;
				refreshBuildingGraphics(business.gameLevel, business.number, (int)business.state, immediately, unloadPrevious);
			}

	    }
		#endregion

		#region BUY ROUTINE
		/// <summary>
		/// Paying gold ends construction at once by clearing the timer and advancing the state; not
		/// enough gold opens the bank screen instead.
		/// </summary>
		protected void AccelerationDevelopButtonClicked()
		{
			if(GameLoader.Instance.player.Gold >= business.accelerateDevelopmentGold)
			{
				business.timer = 0;
				GameLoader.Instance.player.Gold -= business.accelerateDevelopmentGold;
				business.state++;
				ActivateState(business.state, true, false);
				GameResources.Instance.PlaySound(GameResources.SoundsType.SpendGold);
				GameAnalytics.Instance.SendGoldWasteTargetsInfo(GameAnalytics.GoldWasteTargetType.Development, business.accelerateDevelopmentGold);
				GameAnalytics.Instance.SendBusinessDevelopmentGoldWasteInfo(business.name.ToString(), business.accelerateDevelopmentGold);
			}
			else
			{
				GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
				GameLoader.Instance.PushScreen((int)ScreenName.Bank);
			}
		}
		#endregion

		#region UPGRADE ROUTINE

		/// <summary>
		/// The price is read from previousLevel because UpgradeActions has already incremented
		/// currentLevel. At the last upgrade it only refreshes the panel layout.
		/// </summary>
		public void UpgradeWithDollarsButtonClicked()
		{
			
			if(business.currentLevel + 1 != business.upgradingLevelsCount)
			{
				if(GameLoader.Instance.player.Balance - business.levels[business.currentLevel].price >= 0 && business.state >= Business.State.Level1)
				{
					int previousLevel = business.currentLevel;
					UpgradeActions();
					GameLoader.Instance.player.Balance -= business.levels[previousLevel].price;
					GameLoader.Instance.gameLevels[business.gameLevel].Expenditure += business.levels[previousLevel].price;
					GameLoader.Instance.player.Expenditure += business.levels[previousLevel].price;
					GameResources.Instance.PlaySound(GameResources.SoundsType.SpendBucks);
				}
			}
			else
			{
				ActivateUIPanel();
			}
		}

		/// <summary>
		/// Advances one level, flashes the particles and may advance the visual state. Level1 goes
		/// to Level2 at level index 2, or at index 1 while the tutorial step value is 7 or less.
		/// Otherwise the state advances at upgradingLevelsCount * 2 / 3 with integer division (30
		/// gives 20, 10 gives 6) while below Level3. The income text, the progress within the level
		/// and the upgrade button are then reset for the new level.
		/// </summary>
		protected void UpgradeActions()
		{
	
			business.currentLevel++;
			levelProgressBarText.text = (business.currentLevel+1).ToString();

			if(business.currentLevel + 1 == business.upgradingLevelsCount)
			{
				ActivateUIPanel();
			}

		    for (int i = 0; i < flashParticleSystem.Length; i++)
		    {
				flashParticleSystem[i].Play();
		    }

			if(business.state == Business.State.Level1 && (business.currentLevel == 2 || (business.currentLevel == 1 && ((int)TutorialManager.Instance.Step <= 7))))
			{
				business.state++;
				ActivateState(business.state, true, false);
				CallUpdateEvent();
			}
			else if(business.currentLevel == business.upgradingLevelsCount * 2/3 && business.state < Business.State.Level3)
			{
                
				business.state++;
				ActivateState(business.state, true, false);
				CallUpdateEvent();
			}

			if(business.timer > 0)
				UpdateIncomeText(false);
			else UpdateIncomeText(true);

			business.moneyCurrentLevel = 0;

			UpdateUpgradeButton(null, null);
		}

	    /// <summary>
	    /// Does nothing for businesses that cannot be upgraded; otherwise it raises businessUpgrade
	    /// before showing the upgrade modal.
	    /// </summary>
	    void CallUpdateEvent()
	    {
	        if (!business.isCanBeUpgraded)
	            return;
            if(businessUpgrade != null)
				businessUpgrade(business, null);
		    GameLoader.Instance.ShowModal(ModalName.UpgradeBusinessModal);
	    }

		/// <summary>
		/// Charges the fixed gold price instead of the level's dollar price, but still adds the
		/// dollar price of the level that was left to the location's expenditure; not enough gold
		/// opens the bank.
		/// </summary>
		protected void UpgradeWithGoldButtonClicked()
		{
			if(business.currentLevel + 1 != business.upgradingLevelsCount)
			{
				if(GameLoader.Instance.player.Gold >= business.upgradeGoldPrice)
				{
					int previousLevel = business.currentLevel; 
					UpgradeActions();
					GameLoader.Instance.player.Gold -= business.upgradeGoldPrice;
					GameLoader.Instance.gameLevels[business.gameLevel].Expenditure += business.levels[previousLevel].price;
					GameResources.Instance.PlaySound(GameResources.SoundsType.SpendGold);
					GameAnalytics.Instance.SendGoldWasteTargetsInfo(GameAnalytics.GoldWasteTargetType.UpgradeBusiness, business.upgradeGoldPrice);
					GameAnalytics.Instance.SendBusinessUpgradeGoldWasteInfo(business.name.ToString(), business.upgradeGoldPrice);

				}
				else
				{
					GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
					GameLoader.Instance.PushScreen((int)ScreenName.Bank);
				}
			}
			else
			{
				ActivateUIPanel();
			}
		}

		/// <summary>
		/// Opens the wallet upgrade modal only when the manager's purchased count is 1 or 2,
		/// marking that manager as the current modal target.
		/// </summary>
		protected void UpgradeWalletButtonClicked()
		{
			if(!business.HasManager)
				return;
			if(GameLoader.Instance.managers[business.managerName].purchased >= 1 && GameLoader.Instance.managers[business.managerName].purchased <= 2)
			{
				GameLoader.Instance.currentManagerSignal = GameLoader.Instance.managers[business.managerName];
				GameLoader.Instance.ShowModal(ModalName.ManagerBuyWalletModal_1);
			}
		}
		#endregion

		#region UI ACTIVATE PANEL

		/// <summary>
		/// At the last level it hides the upgrade button, shrinks the panel and divides the
		/// background height by 1.5 once; below it the change is reversed only if it was applied.
		/// The big profit text is mirrored by business number parity: odd numbers get x = -30.82 -
		/// 6.34 = -37.16 and even numbers +37.16, both at y = -19. The avatar shows the manager's
		/// sprite, or the dollar sprite with the wallet hidden.
		/// </summary>
		private void ActivateUIPanel()
		{
			if(business.currentLevel + 1 == business.upgradingLevelsCount)
			{
				upgradeWithDollarsButton.gameObject.SetActive(false);
				UIPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(98.7f, 35.8f);
				if(!isBackgroundResized)
				{
					backroundRect.sizeDelta = new Vector2(backroundRect.sizeDelta.x, backroundRect.sizeDelta.y/1.5f);
					if(business.number % 2 == 1)
					{
						profitTextBig.GetComponent<RectTransform>().anchoredPosition = new Vector2(-ANCHORERD_BIG_TEXT_POSITION.x - OFFSET_BIG_TEX, ANCHORERD_BIG_TEXT_POSITION.y);
					}
					else
					{
						profitTextBig.GetComponent<RectTransform>().anchoredPosition = new Vector2(ANCHORERD_BIG_TEXT_POSITION.x + OFFSET_BIG_TEX, ANCHORERD_BIG_TEXT_POSITION.y);
					}
					isBackgroundResized = true;
				}
			}
			else
			{
				if(isBackgroundResized)
				{
					upgradeWithDollarsButton.gameObject.SetActive(true);
					UIPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(89.1f, 53.2f);
					backroundRect.sizeDelta = new Vector2(backroundRect.sizeDelta.x, backroundRect.sizeDelta.y*1.5f);
					if(business.number % 2 == 1)
					{
						profitTextBig.GetComponent<RectTransform>().anchoredPosition = new Vector2(-ANCHORERD_BIG_TEXT_POSITION.x - OFFSET_BIG_TEX, ANCHORERD_BIG_TEXT_POSITION.y);
					}
					else
					{
						profitTextBig.GetComponent<RectTransform>().anchoredPosition = new Vector2(ANCHORERD_BIG_TEXT_POSITION.x + OFFSET_BIG_TEX, ANCHORERD_BIG_TEXT_POSITION.y);
					}
					isBackgroundResized = false;
				}
			}
			Sprite sprite;
			if(business.HasManager)
			{
				sprite = GameResources.Instance.managersSprite[GameLoader.Instance.managers[business.managerName].number];
				managerWallet.gameObject.SetActive(true);
			}
			else
			{
				sprite = GameResources.Instance.dollarSprite;
				managerWallet.gameObject.SetActive(false);
			}
			managerButton.transform.Find("ManagerAvatar").GetComponent<Image>().sprite = sprite;

			if(business.timer > 0)
				UpdateIncomeText(false);
			else UpdateIncomeText(true);
			
			levelProgressBarText.text = (business.currentLevel+1).ToString();
			UpdateManagerWallet();
			UpdateUpgradeButton(null, null);
		}

		/// <summary>
		/// Needs enough gold and a running timer. Clearing the timer lets the next UpdateTimer
		/// raise Tick; failure opens the bank even when the only reason is an idle timer.
		/// </summary>
		void AccelerateProfitGoldButtonClicked()
		{
			if(GameLoader.Instance.player.Gold >= business.accelerateProfitGold && business.timer > 0)
			{
				GameLoader.Instance.player.Gold -= business.accelerateProfitGold;
				GameResources.Instance.PlaySound(GameResources.SoundsType.SpendGold);
				goldButtonAnimation.Play();
				business.timer = 0;
				GameAnalytics.Instance.SendGoldWasteTargetsInfo(GameAnalytics.GoldWasteTargetType.ExpectationOfProfit, business.accelerateProfitGold);
				GameAnalytics.Instance.SendBusinessExpectationGoldWasteInfo(business.name.ToString(), business.accelerateProfitGold);
			}
			else
			{
				GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
				GameLoader.Instance.PushScreen((int)ScreenName.Bank);
			}
		}

		/// <summary>
		/// The click sound plays only while this component is enabled, and the pulse always plays
		/// once. Up to the ManagerPressed tutorial step nothing else happens. With a manager, the
		/// button toggles between the compact and full panel; without one, it opens the managers
		/// screen filtered to this business.
		/// </summary>
		void ManagerButtonClicked()
		{
			if(enabled)
				GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
			managerButtonAnimator.SetBool (managerButtonAnimator_animLoopBoolId, false);
			managerButtonAnimator.SetTrigger(managerButtonAnimator_animTriggerId);
			if (TutorialManager.Instance.Step <= TutorialManager.TutorialStep.ManagerPressed) {
				return;
			}
			if(business.HasManager)
			{
				if(!extra.gameObject.activeSelf)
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
			    managerAlertScript.HideIfNoAffordableManagers();
				ManagersCanvas.SetManagerFilter(business.number, business.name);
				GameLoader.Instance.PushScreen((int)ScreenName.Managers);
			}
		}

		/// <summary>
		/// false shows the compact "extra" view and true shows the full "hide" panel. The choice is
		/// saved in business.hidePanel (1 compact, 0 full) so Init and UpdateBusData can restore
		/// it.
		/// </summary>
		private void ShowPanel(bool show)
		{
			if(!show)
			{
				extra.gameObject.SetActive(true);
				hide.gameObject.SetActive(false);
				if(!business.HasManager)
				{
					managerWallet.gameObject.SetActive(false);
				}
				managerTimerText.gameObject.SetActive(true);
				business.hidePanel = 1;
			}
			else
			{
				extra.gameObject.SetActive(false);
				hide.gameObject.SetActive(true);
				if(business.HasManager)
				{
					managerWallet.gameObject.SetActive(true);
				}
				business.hidePanel = 0;
			}
		}

		/// <summary>
		/// After a manager reassignment, a business left in compact view without a manager goes
		/// back to the full panel, and a business with a manager has its alert hidden.
		/// </summary>
		private void CheckBusinessPanel()
		{
			if (extra == null) {
				Debug.Log (business.name);
				Debug.Log ("Extra is error");
			}
			if(extra.gameObject.activeSelf && !business.HasManager)
			{
				extra.gameObject.SetActive(false);
				hide.gameObject.SetActive(true);
				if(business.HasManager)
				{
					managerWallet.gameObject.SetActive(true);
				}
				business.hidePanel = 0;
			}
			if (business.HasManager)
			{
			  managerAlertScript.Show(false);
			}
		}

		/// <summary>
		/// Waits one frame, then starts the lock icon animation at a random point between 0.3 and 4
		/// seconds so the icons of different businesses do not pulse in step.
		/// </summary>
		public IEnumerator WaitIcon()
		{
			yield return null;
			lockButtonAnimation["iconButtonAnimation"].time = UnityEngine.Random.Range(0.3f, 4f);
			lockButtonAnimation.Play();
		}

		/// <summary>
		/// Any business but number 0 cannot be bought until its location has an activated business.
		/// The record is stored as the current modal target, and the modal follows
		/// PurchaseCondition.
		/// </summary>
		protected void ShowPurchaseModal()
		{
			if(business.number != 0 && GameLoader.Instance.gameLevels[business.gameLevel].ActivatedBusinesses == 0)
				return;
			GameLoader.Instance.currentBusinessSignal = business;
		    switch (PurchaseCondition())
		    {
				case 0://buyed
					GameLoader.Instance.ShowModal(ModalName.BuyBusinessModal1);
		            break;
				case 1://gold
					GameLoader.Instance.ShowModal(ModalName.BuyBusinessModal3);
		            break;
				case 2://dollar
					GameLoader.Instance.ShowModal(ModalName.BuyBusinessModal2);
		            break;
		    }
		}

	    /// <summary>
	    /// The checks run in order: a bought stuff category or paid stuff gold gives 0, a paid
	    /// dollar price gives 2, anything else gives 1.
	    /// </summary>
	    public int PurchaseCondition()
	    {
	        if (GameLoader.Instance.IsStuffCategoryBought(business.stuffCategory) || business.stuffGoldPaid == 1)
	        {
	            return 0;
	        }
	        if (business.backsPaid == 1)
	        {
	            return 2;
	        }
	        return 1;
	    }

        # endregion

        #region REPAINT BAR
        /// <summary>
        /// Uses location sprite 3 with the booster and 1 without, applied only at Level1 to Level3.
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
        /// Handler for ManagerChangeBusiness.repaintBar; only the business with the matching name
        /// switches to the booster sprite.
        /// </summary>
        private void RepaintProgressBar(Business.Name busName)
	    {
	        if (busName == business.name)
	            RepaintProgressBar(true);
	    }

		/// <summary>
		/// Uses location sprite 2 with the booster and 0 without, applied only during Building.
		/// </summary>
		private void RepaintBuildingBar(bool isActiveBooster)
		{
			Sprite sprite = null;
			if(isActiveBooster)
			{
				sprite = GameResources.Instance.locationSprite[2];
			}
			else
			{
				sprite = GameResources.Instance.locationSprite[0];
			}
			if(business.state >= Business.State.Building)
			{
				if(business.state == Business.State.Building)
				{
					progressBarActivatingImage.sprite = sprite;
				}
			}
		}
        #endregion

        // BOOSTER RELATED PART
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

		#region Animation on business
		protected void LoadSkeletonAnimation()
		{
		}

		#endregion

		#region OTHER

		#region Timer Expired

		/// <summary>
		/// Ignores its arguments and acts on the bound business. With a manager, it checks whether
		/// adding income would overflow capacity: capacity 1000, moneyBox 900 and income 151 give
		/// 1051 &gt; 1000, which shows the wallet as full, starts the looping pulse and hides
		/// timers and the gold button. Otherwise it updates the percentage and starts the particles
		/// and wallet delay unless the building animation is already playing. Without a manager it
		/// clears tapped and Tick, so nothing fires again until the next tap.
		/// </summary>
		protected void TimerExpired(Business bus, EventArgs e)
		{
			RepaintProgressBar(false);
			UpdateIncomeText(true);
			managerTimerText.text = string.Empty;
			if(business.HasManager)
			{
				timerText.gameObject.SetActive(true);
				managerTimerText.gameObject.SetActive(true);
				if(manager.moneyBox + income > manager.capacity)
				{
					managerWalletProgressPercents.text = "100%";
					managerWallet.GetComponent<Image>().sprite = GameResources.Instance.managerWalletSprite[1];
					// The Animator is driven only while the button is active in the hierarchy.
					if (managerButtonGameobject.activeInHierarchy) {
	
							managerButtonAnimator.SetBool (managerButtonAnimator_animLoopBoolId, true);
							managerButtonAnimator.SetTrigger (managerButtonAnimator_animTriggerId);
						
						
					}
					timerText.gameObject.SetActive(false);
					managerTimerText.gameObject.SetActive(false);
					accelerateProfitGoldButton.gameObject.SetActive(false);
					UpdateIncomeText(true);
				}
				else
				{
					UpdateManagerWallet();
					if (!thisAnimation.isPlaying) {
						managerParticles.Play();
						timeToPlayWalletAnimation = TIME_TO_PLAY_WALLET_ANIMATION;
					}

						if (GameLoader.Instance.booster2X.IsActive)
						{
							RepaintProgressBar(true);
						}
					thisAnimation.Play();
					if (business.number == 0)
					{
						accelerateProfitGoldButton.gameObject.SetActive(false);
						UpdateIncomeText(true);
						timerText.gameObject.SetActive(false);
						managerTimerText.gameObject.SetActive(false);
					}
					else
					{
						accelerateProfitGoldButton.gameObject.SetActive(true);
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
				Tick = null;
			}
		}
		#endregion

        #endregion

        #region PUBLIC METHODS

        #endregion //PUBLIC_METHODS

        #region PRIVATE METHODS

		/// <summary>
		/// Reapplies the current state with staggered graphics, refreshes the panel and forces the
		/// full panel back if the compact view was saved. It returns early when no business with
		/// levels is bound.
		/// </summary>
		public void ZeroReset()
		{
			if(business == null || business.levels == null)
				return;
			ActivateState(business.state, false, true);
			ActivateUIPanel();
			if(business.hidePanel == 1)
			{
				extra.gameObject.SetActive(false);
				ShowPanel (true);
			}
			if (business.waitingTimeForProfit == 0)
			{
				accelerateProfitGoldButton.gameObject.SetActive(false);
				timerText.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Only NotActive businesses are repainted. If the location is not activated, sprite 4 is
		/// used. If the location has no active business yet, business 0 shows 6 when affordable and
		/// 4 otherwise, and other businesses show 5. In other cases sprite 6 appears when the
		/// opening price is affordable, or when an unpaid stuff category's cheapest item is;
		/// otherwise 4.
		/// </summary>
		public void RepaintLockSprite(object sender = null, Player.StringEventArgs e = null)
		{
			if(business.state != Business.State.NotActive)
				return;
			if(GameLoader.Instance.gameLevels[business.gameLevel].activated == 0)
			{
				lockButton.sprite = GameResources.Instance.locationSprite[4];
				return;
			}
			if(GameLoader.Instance.gameLevels[business.gameLevel].ActivatedBusinesses == 0)
			{
				if(business.number == 0)
				{
					if(GameLoader.Instance.player.Balance >= business.openingPriceBacks) lockButton.sprite = GameResources.Instance.locationSprite[6];
					else lockButton.sprite = GameResources.Instance.locationSprite[4];
				}
				else lockButton.sprite = GameResources.Instance.locationSprite[5];
			}
			else
			{
				if(GameLoader.Instance.player.Balance >= business.openingPriceBacks || 
				   (business.stuffCategory != Stuff.Category.None
				    && GameLoader.Instance.IsStuffCategoryBought(business.stuffCategory) == false
				    && business.stuffGoldPaid != 1
				    && GameLoader.Instance.player.Balance >= MarketCanvas.GetPriceOfCheapestStuff(business.stuffCategory) ))
				{
					lockButton.sprite = GameResources.Instance.locationSprite[6];
				}
				else lockButton.sprite = GameResources.Instance.locationSprite[4];
			}
		}

		/// <summary>
		/// Empties the manager wallet when the greeting modal is collected. Above Building it
		/// repeats the tap visuals and sets tapped without restarting the timer, and a business
		/// without a manager gets exactly one TimerExpired subscription again.
		/// </summary>
		private void GreetingModalCollect()
		{
			if (business.levels == null)
				return;
			if (business.HasManager)
			{
				GameLoader.Instance.managers[business.managerName].moneyBox = 0;
				managerWalletProgressPercents.text = "0.00%";
				managerWallet.GetComponent<Image>().sprite = GameResources.Instance.managerWalletSprite[0];
			}
			if(business.state > Business.State.Building)
			{
				if (GameLoader.Instance.booster2X.IsActive)
				{
					if (business.number != 0)
					{
						RepaintProgressBar(true);
					}
				}
			    UpdateIncomeText(false);
				if (!business.HasManager)
				{
					Tick -= (TimerExpired);
					Tick += (TimerExpired);
				}
				business.tapped = 1;
				thisAnimation.Play();
				if (cashParticleSystem != null) cashParticleSystem.Play();
				managerTimerText.gameObject.SetActive(true);

					managerButtonAnimator.SetBool (managerButtonAnimator_animLoopBoolId, false);
				managerButtonAnimator.SetTrigger(managerButtonAnimator_animTriggerId);

				
				if (business.number == 0)
				{
					accelerateProfitGoldButton.gameObject.SetActive(false);
					timerText.text = string.Empty;
				}
				else
				{
					accelerateProfitGoldButton.gameObject.SetActive(true);
					timerText.gameObject.SetActive(true);
				}
			}
		}

        /// <summary>
        /// Colours the text for the active boosters, then writes the income to the big label when
        /// idle or the small label while a cycle runs, clearing the other one.
        /// </summary>
        private void UpdateIncomeText(bool isBigText)
        {
            if (GameLoader.Instance.boosterPercent.IsActive || GameLoader.Instance.booster300Percents.IsActive)
            {
                RepaintText(true);
            }
            else
            {
                RepaintText(false);
            }
            if (isBigText)
            {
                profitText.text = string.Empty;
                profitTextBig.text = "$" + MyUtils.FormatMoney(income);
            }
            else
            {
                profitTextBig.text = string.Empty;
                profitText.text = "$" + MyUtils.FormatMoney(income);
            }
        }

		/// <summary>
		/// A percentage booster change recomputes the income text, and UpdateIncomeText resets the
		/// colour to match the boosters actually active. A 2x booster start with a running timer
		/// repaints both bars, each of which checks the state itself; its end only repaints the
		/// building bar.
		/// </summary>
		private void HandleBoosterEvents(Booster.BoosterType boosterType, bool isStarted)
		{
			if(boosterType == Booster.BoosterType.Booster100Percents || boosterType == Booster.BoosterType.Booster300Percents)
			{
                RepaintText(true);
                UpdateIncomeText((business.timer > 0) ? false : true);
			}
			if(boosterType == Booster.BoosterType.BoosterAcceleration)
			{
				if(isStarted)
				{
					if(business.timer > 0)
					{
						RepaintBuildingBar(true);
						RepaintProgressBar(true);
					}
				}
				else
				{
					if(business.timer > 0)
					{
						RepaintBuildingBar(false);
					}
				}
			}
		}

		/// <summary>
		/// Handler for the Zero reset. It reloads graphics immediately with unloading, undoes the
		/// max-level layout, resets the activation sprite and shows the full panel. On location 0
		/// the Hotdog business is advanced one state and counted as that location's one activated
		/// business.
		/// </summary>
		private void ResetBuildingStatus()
		{
			if(business == null || business.levels == null)
			{
				Debug.Log("Business is empty");
				return;
			}
			if(currentBuilding != null)
				Destroy(currentBuilding);
			if (refreshBuildingGraphics != null) {
				refreshBuildingGraphics (business.gameLevel, business.number, (int)business.state, true, true);
			}
			managerAlertScript.Show(false);
			if(isBackgroundResized)
			{
				upgradeWithDollarsButton.gameObject.SetActive(true);
				UIPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(89.1f, 53.2f);
				backroundRect.sizeDelta = new Vector2(backroundRect.sizeDelta.x, backroundRect.sizeDelta.y*1.5f);
				if(business.number % 2 == 1)
				{
					profitTextBig.GetComponent<RectTransform>().anchoredPosition = new Vector2(-ANCHORERD_BIG_TEXT_POSITION.x - OFFSET_BIG_TEX, ANCHORERD_BIG_TEXT_POSITION.y);
				}
				else
				{
					profitTextBig.GetComponent<RectTransform>().anchoredPosition = new Vector2(ANCHORERD_BIG_TEXT_POSITION.x + OFFSET_BIG_TEX, ANCHORERD_BIG_TEXT_POSITION.y);
				}
				isBackgroundResized = false;
			}
			progressBarActivatingImage.sprite = GameResources.Instance.locationSprite[0];
			mainButton.GetComponent<Image>().enabled = true;
            
			extra.gameObject.SetActive(false);
			hide.gameObject.SetActive(true);
			if(!business.HasManager)
			{
				managerWallet.gameObject.SetActive(false);
			}
			if(business.gameLevel == 0 && business.name == Business.Name.Hotdog)
			{
				buildingRendereres = null;
				business.state++;
				ActivateState(business.state, true, true);
				GameLoader.Instance.gameLevels[0].ActivatedBusinesses = 1;
				return;
			}
		}

		/// <summary>
		/// Base anchor and horizontal offset for the big profit text, mirrored by business number
		/// parity.
		/// </summary>
		const float OFFSET_BIG_TEX = 6.34f;
		static readonly Vector2 ANCHORERD_BIG_TEXT_POSITION = new Vector2 (30.82f, -19);

		#endregion

		#region Getting Positions

		public Vector3 GetUpgradeBtnTextPosition()
		{
		    return upgradePriceText.transform.position;
		}

		public Vector3 GetLockButtonPosition()
		{
		    return lockButton.transform.position;
		}

		#endregion

		/// <summary>
		/// Uses activeInHierarchy, so it is also false when a parent of the panel is inactive.
		/// </summary>
		public bool IsPanelActive()
		{
			return hide.gameObject.activeInHierarchy;
		}

		/// <summary>
		/// Matches by business name and advances exactly one state, reapplied immediately without
		/// unloading.
		/// </summary>
		private void UnlockBusiness(Business businessToUnlock)
		{
			if (business.name == businessToUnlock.name)
			{
				business.state++;
				ActivateState(business.state, true, false);
			}
		}

		/// <summary>
		/// Removes the handlers added in Start. The alert helper is null if Init never ran, hence
		/// the check.
		/// </summary>
		void OnDestroy()
		{
			BusinessUnlocked.businessUnlocked -= UnlockBusiness;
			Player.BalanceChanged -= UpdateUpgradeButton;
			Player.BalanceChanged -= RepaintLockSprite;

			GameLoader.Instance.levelUnlocked -= RepaintLockSprite;
			GameLoader.Instance.booster2X.boosterStatus -= HandleBoosterEvents;
			GameLoader.Instance.boosterPercent.boosterStatus -= HandleBoosterEvents;
			GameLoader.Instance.booster300Percents.boosterStatus -= HandleBoosterEvents;
			Zero.Instance.resetBuildings -= ResetBuildingStatus;
			ManagerChangeBusiness.repaintBar -= RepaintProgressBar;
			GameLoader.Instance.greetingModalCollect -= GreetingModalCollect;
			ManagerChangeBusiness.managerWasReassigned -= CheckBusinessPanel;
			
			if(managerAlertScript != null)
			    managerAlertScript.Dispose();
		}

	}

}
