/*
 * Loads, runs and saves one game session from a single persistent component. On enable it reads
 * paired JSON configs into dictionaries and lists: static definitions plus saved progress for the
 * player, game levels with their businesses, stuff, managers and treasures. It then builds the
 * location view, works out the offline reward and queues start-up modals. The same JSON trees are
 * changed in place and written back on a ten-second timer, on focus loss and on quit. Navigation
 * runs through scenesStack, whose top screen decides whether location input, the camera and pause
 * handling are active, while modalsQueue shows only its first modal at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using SimpleJSON;
using UnityEngine.UI;

namespace Tapitalist
{
	public class GameLoader : MonoBehaviour
	{
		/// <summary>
		/// Singleton backing field, set by the first instance to reach Awake and read through
		/// Instance.
		/// </summary>
		static private GameLoader _instance;
		static public GameLoader Instance
		{
			get { return _instance; }
		}

		static public readonly string gamelevelsConfigfilename = "gameLevels";
		static private readonly string managersConfigFilename = "managersList";
		public const string stuffConfigFilename = "stuffConfig";
		public const string playerConfigFilename = "playerConfig";
		static private readonly string treasuresConfigfilename = "treasures";

		/// <summary>
		/// Index into gameLevels that LevelUnlocked checks before it activates the start sell-out
		/// discount.
		/// </summary>
		public const int DISCOUNT_START_LOCATION_INDEX = 3;

		/// <summary>
		/// Screen roots indexed by ScreenName values; scenesStack stores these same indexes, so the
		/// array order has to follow the enum order.
		/// </summary>
		public UnityEngine.GameObject[] scenesArray;
		/// <summary>
		/// Location the camera is over. The camera's y is this value times 480, and the value is
		/// also the key into gameLevels and locationUICanvases. The star check and the saved focus
		/// both skip the value 4.
		/// </summary>
		public int currentLocationFocus = 0;
		public RestoreModal restoreModal;

		public Player player;
		/// <summary>
		/// Hand-off slot read by the modal that opens next; the managerWalletFull handler in Awake
		/// stores the business here before it queues FullWallet.
		/// </summary>
		public Business currentBusinessSignal = null;
		public Manager currentManagerSignal = null;
		public bool isMovedFromBusiness = false;
		public Stuff currentStuffSignal = null;
		/// <summary>
		/// Offline income worked out at start-up and on refocus; a value above zero queues
		/// GreetingModal.
		/// </summary>
		public long reward = 0;
		/// <summary>
		/// Unix time in seconds of the last pause or focus loss, first loaded from the saved game
		/// levels; OnPause and the offline reward measure elapsed time from it.
		/// </summary>
		public long lastSeen = 0;
		/// <summary>
		/// True while the first entry of modalsQueue is on screen; ShowModal only displays a new
		/// modal when this is false, otherwise the modal waits in the queue.
		/// </summary>
		private bool _modalIsShowing = false;
		/// <summary>
		/// Set at the end of start-up loading so that OnPause ignores resume calls that come before
		/// the boosters and businesses exist.
		/// </summary>
		private bool _inGame = false;
		/// <summary>
		/// While true, regaining focus neither recomputes the offline reward nor queues
		/// GreetingModal.
		/// </summary>
		public bool WatchAd = false;
		public Booster booster2X;
		public Booster boosterPercent;
		public Booster booster300Percents;
		public int zeroStep = 0;
		/// <summary>
		/// Date of the previous save, used for the daily prize streak and the daily ads counter; it
		/// keeps the DateTime default when the saved tutorial step is 0.
		/// </summary>
		private DateTime _lastDateTime;
		/// <summary>
		/// Count of consecutive days with a visit, raised or reset by CheckGoldReward and saved
		/// with the game levels.
		/// </summary>
		public int daysInSequence;
		private SplashScreenBehaviour splashScreen;
		[SerializeField]
		private Zero zeroScript;
		[SerializeField]
		private DiscountController discountScript;
		[SerializeField]
		public BusinessRetriever busRetrieverScript;
		[SerializeField]
		private LocationsController locationsController;
		[SerializeField]
		private BusinessController businessController;
		[SerializeField]
		private TouchCamera touchCamera;

		[SerializeField]
		private Dictionary<int, GameObject> locationUICanvases { get { return LocationsController.uiObjectsDict; } }

		public DateTime lastDateTime
		{
			get { return _lastDateTime; }
		}

		[SerializeField]
		public List<Business> businessesList = new List<Business>();
		[SerializeField]
		private List<GameLevel> gameLevelsList = new List<GameLevel>();
		[SerializeField]
		private List<Manager> managersList = new List<Manager>();
		[SerializeField]
		private List<Stuff> stuffList = new List<Stuff>();
		[SerializeField]
		private List<Treasure> treasuresList = new List<Treasure>();

		/// <summary>
		/// Keyed by each level's number from the static config, while SaveGameLevels and
		/// GameLevelBusinessActivated index it by array position, so the numbers are expected to
		/// run 0, 1, 2 in file order.
		/// </summary>
		public Dictionary<int, GameLevel> gameLevels = new Dictionary<int, GameLevel>();
		/// <summary>
		/// One entry per business name; SaveGameLevels and ManagersLoad find businesses here by
		/// name.
		/// </summary>
		public Dictionary<Business.Name, Business> businesses = new Dictionary<Business.Name, Business>();
		public Dictionary<Manager.Name, Manager> managers = new Dictionary<Manager.Name, Manager>();
        public Dictionary<int, Stuff> stuff = new Dictionary<int, Stuff>();	// stuffId, Stuff
        public Dictionary<int, Treasure> stuffTreasures = new Dictionary<int, Treasure>();	// stuffId, Treasure
        public Dictionary<string, Friend> friends = new Dictionary<string, Friend>(); // friendId, Friend
        /// <summary>
        /// Navigation history as ScreenName indexes. OnEnable pushes the Locations entry as the
        /// base and the clear methods restore it; Peek is called without an empty check, so that
        /// base entry must stay.
        /// </summary>
        public Stack<int> scenesStack = new Stack<int>();
		/// <summary>
		/// Pending modals in display order: only First is visible, and CloseModal removes it before
		/// showing the next one.
		/// </summary>
		public LinkedListWithEvents<ModalName> modalsQueue = new LinkedListWithEvents<ModalName>(); // индекс очереди совпадает с индексом в Enum === GameLoader.ModalName

		public delegate void LevelUnlockedHandler(object sender, Player.StringEventArgs e);
		/// <summary>
		/// Raised by LevelUnlocked with null arguments; Awake subscribes SetUpEvent, so every
		/// unlock checks the oil event again.
		/// </summary>
		public event LevelUnlockedHandler levelUnlocked;

		public delegate void SimpleAction();
		/// <summary>
		/// Raised by EmptyManagersWallets for listeners that act when the greeting reward is
		/// collected.
		/// </summary>
		public event SimpleAction greetingModalCollect;

		public bool ModalIsShowing
		{
			get { return _modalIsShowing; }
		}

		/// <summary>
		/// True as soon as one treasure is in the ReadyToSearch state; false for an empty list.
		/// </summary>
		public bool TreasureReadyToSearch
		{
			get
			{
				foreach (Treasure t in treasuresList)
				{
					if (t.State == Treasure.TreasureState.ReadyToSearch)
					{
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// True if any loaded manager reports IsAttachedToBizz; false when no managers are loaded.
		/// </summary>
		public bool IsActiveManager
		{
			get
			{
				foreach (Manager m in managers.Values)
				{
					if (m.IsAttachedToBizz)
						return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Makes the first instance the singleton, runs the setup that must come before any config
		/// is loaded, and hooks the global events this class reacts to.
		/// </summary>
		void Awake()
		{
			// A second copy destroys its own GameObject; Destroy is deferred, so that copy still
			// gets OnEnable, which is why OnEnable checks the instance again.
			if (_instance != null && _instance != this)
			{
				Destroy(gameObject);
			}
			else
			{
				_instance = this;

				transform.Find("GameResources").GetComponent<GameResources>().Initialize();
				LocalizationController.InitLocalization();

				splashScreen = transform.Find("SplashScreen").GetComponent<SplashScreenBehaviour>();
				transform.Find("Screens/SettingsCanvas").GetComponent<Settings>().LoadPrefs();

				GetComponent<TreasureNotifications>().Initialize();

				// OnSceneLoaded follows the switches to the home and event scenes that PushScreen
				// starts and the switch back that PopScreen starts.
				SceneManager.sceneLoaded += OnSceneLoaded;

				// Static GameLevel events drive star awards and location unlocks for every level
				// from this one handler pair.
				GameLevel.ExpenditureChanged += GameLevelExpenditureChanged;
				GameLevel.BusinessActivated += GameLevelBusinessActivated;
				levelUnlocked += SetUpEvent;
				// A full manager wallet records its business and asks for FullWallet; ShowModal
				// drops that request while GreetingModal is queued.
				BusinessProcess.managerWalletFull += b => { currentBusinessSignal = b; ShowModal(ModalName.FullWallet); };

				// The object lives across SceneManager.LoadScene calls, so the loaded state,
				// screen stack and modal queue survive the switches to the home and event scenes.
				DontDestroyOnLoad(gameObject);

				restoreModal = new RestoreModal();
			}
		}

		/// <summary>
		/// Receives true only when Locations is the top screen and no modal is queued; it is fired
		/// after every navigation and modal change.
		/// </summary>
		public static event SimpleBool mainLocationShowed;
		public delegate void SimpleBool(bool isShowed);

		/// <summary>
		/// Runs the start-up sequence only on the singleton: it loads all configs, builds the
		/// locations, applies offline time, queues start-up modals and starts the timers.
		/// </summary>
		void OnEnable()
		{
			if (_instance != this)
				return;

			// Base entry of the screen stack; PushScreen, PopScreen and the modal logic all Peek
			// at it.
			scenesStack.Push((int)ScreenName.Locations);

			if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
			{
				Application.targetFrameRate = 60;
			}

			// The order matters. GameLevelsLoad reads player.freeGold, so the player comes first.
			// ManagersLoad writes into businesses that GameLevelsLoad creates. CreateUncleFriend
			// reads stuffList by index, so StuffFullLoad must run before it.
			LoadPlayerConfig(playerConfigFilename);
			GameLevelsLoad(gamelevelsConfigfilename);
            StuffFullLoad(stuffConfigFilename);
			ManagersLoad(managersConfigFilename);
			TreasuresLoad(treasuresConfigfilename);

            // A nonzero step restored from the save needs its derived values recalculated before
            // the locations are built.
            if (zeroScript.step != 0)
			{
				zeroScript.Recalculate();
			}
			CreateUncleFriend();

			// Location pools are built around the saved focus; thin screens also get an extra
			// wide-screen piece placed for the same location.
			locationsController.Initialize();
			locationsController.SetCenterLocationPool((LocationsController.Locations)currentLocationFocus);
			if (WideUIResizer.isThinScreen)
			{
				GameObject wideScrAdd = GameObject.Instantiate<GameObject>(Resources.Load<GameObject>("LocationLoader/WideScreenAdder"), this.transform);
				wideScrAdd.GetComponent<WideScreenAdderBehaviour>().SetUp((LocationsController.Locations)currentLocationFocus);
			}

			GameAnalytics.Instance.SendPlayerLevelData(player.CurrentPlayerLevel);

			// lastSeen comes from the saved game levels, so this reward covers the time since the
			// last save or pause.
			reward = businessController.GetRewardForPassedTime(lastSeen);

			_inGame = true;
			// _inGame has to be true first, or OnPause returns at once. This call advances
			// boosters and businesses by the elapsed time once the tutorial is past its Zero step,
			// and it refreshes the treasure timers.
			OnPause(false, true);
			InitializeScreens();

			touchCamera.Initialize();

			if (MyUtils.GameNeedUpdate())
				ShowModal(ModalName.UpdateGameModal);

			if (MyUtils.TermsNeedAcceptance())
				ShowModal(ModalName.TermsOfUseModal);

			// Each location is 480 units tall: a focus of 2 puts the camera at y 960, with z fixed
			// at -10.
			Camera.main.transform.position = new Vector3(0, currentLocationFocus * 480, -10);

			// Start-up modals queue in call order: update, terms, greeting, then the daily prize.
			// Each waits until the one before it is closed.
			if (reward > 0)
			{
				ShowModal(ModalName.GreetingModal);
			}

			if (CheckGoldReward(_lastDateTime))
			{
				ShowEveryDayPrizeModal();
			}

			// Autosave runs first after 5 seconds and then every 10 seconds; treasure timers tick
			// once per second starting at once.
			InvokeRepeating("Save", 5, 10);
			InvokeRepeating("UpdateTreasuresTimer", 0.0f, 1);
			GameResources.Instance.PlayMusic(GameResources.SoundsType.mainTheme);

			discountScript.ActivateDiscount(Discount.DiscountType.startSellOut);

			isEnabled = true;

			StartCoroutine(LoadAdditionalLocations());
		}

		/// <summary>
		/// Checks the oil event once more after every OnEnable has finished, when gameLevels and
		/// the tutorial step are loaded.
		/// </summary>
		private void Start()
		{
			SetUpEvent();
		}

		private IEnumerator LoadAdditionalLocations()
		{
			yield return null;
			yield return null;
			yield return null;
		}

		private void InitializeScreens()
		{
			 transform.Find("Screens/MarketCanvas").GetComponent<MarketCanvas>().Initialize();
		}

		/// <summary>
		/// Reads the saved copy under persistentDataPath when it exists and otherwise falls back to
		/// the bundled Config resource of the same name.
		/// </summary>
		private string GetXmlText(string filename)
		{
			string fPath = Application.persistentDataPath + "/" + filename + ".xml";

			if (!File.Exists(fPath))
			{
				return Resources.Load<TextAsset>("Config/" + filename).text;
			}
			return File.ReadAllText(fPath);
		}

		/// <summary>
		/// Same fallback as GetXmlText, using the Temp suffix for both the saved file and the
		/// bundled default.
		/// </summary>
		private string GetTempXmlText(string filename)
		{
			string fPath = Application.persistentDataPath + "/" + filename + "Temp.xml";

			if (!File.Exists(fPath))
			{
				return Resources.Load<TextAsset>("Config/" + filename + "Temp").text;
			}
			return File.ReadAllText(fPath);
		}

		private string GetPermXmlText(string filename)
		{
			return Resources.Load<TextAsset>("Config/" + filename + "Perm").text;
		}

		/// <summary>
		/// Builds game levels, their businesses, the three boosters and the start sell-out
		/// discount. It pairs static definitions with saved progress by array position, then
		/// restores session values such as the tutorial step, lastSeen, focus and the ads counter.
		/// </summary>
		private void GameLevelsLoad(string filename)
		{
			// Perm content holds the static definitions and temp content holds saved progress;
			// both are read through MyUtils, which picks the source.
			string gameLevelContentPerm = MyUtils.GetPermFileContent(filename);
			string gameLevelContentTemp = MyUtils.GetTempFileContent(filename);

			// The temp tree is kept in gameLevelTempConf, so SaveGameLevels writes into the same
			// nodes and any keys it does not touch keep their loaded values.
			JSONArray permConfigGamelevels = JSON.Parse(gameLevelContentPerm)["gameLevels"].AsArray;
            gameLevelTempConf = JSON.Parse(gameLevelContentTemp);
            
            // Brings the saved tree into the template's layout before any field is read from it.
            JsonSchemasMismatchResolver resolver = new JsonSchemasMismatchResolver();
            resolver.SynchronizeNodeWithTemplate(gameLevelTempConf, JSON.Parse(MyUtils.GetTempFileTemplate(filename)));

            JSONArray configGamelevels = gameLevelTempConf["gameLevels"].AsArray;
			// Levels are paired by position, so differing counts stop the load right here, with
			// only an error logged and no boosters, levels or businesses created.
			if (permConfigGamelevels.Count != configGamelevels.Count)
			{
				Debug.LogError("Error in gamelevels config");
				return;
			}

			int tutorialStep = gameLevelTempConf["tutorialStep"].AsInt;
			// Step 0 marks a fresh game: lastDateTime and daysInSequence keep their defaults and
			// the stored date string is not parsed.
			if (tutorialStep != 0)
			{
				_lastDateTime = DateTime.Parse(gameLevelTempConf["lastDateTime"].Value);
				daysInSequence = gameLevelTempConf["daysInSequence"].AsInt;
			}
			TutorialManager.Instance.Step = (TutorialManager.TutorialStep)tutorialStep;
			lastSeen = gameLevelTempConf["lastSeen"].AsLong;
			currentLocationFocus = gameLevelTempConf["currentLocationFocus"].AsInt;
			zeroStep = gameLevelTempConf["zeroStep"].AsInt;

			int booster2XCount = gameLevelTempConf["booster2XCount"].AsInt;
			float booster2XTimer = gameLevelTempConf["booster2XTimer"].AsFloat;

			float boosterRewardTimer = gameLevelTempConf["boosterRewardTimer"].AsFloat;
			int boosterRewardCount = gameLevelTempConf["boosterRewardCount"].AsInt;

			float boosterPurseTimer = gameLevelTempConf["boosterPurseTimer"].AsFloat;
			int boosterPurseCount = gameLevelTempConf["boosterPurseCount"].AsInt;

            // Each booster is rebuilt from its saved count and remaining timer; the other
            // arguments are fixed per booster type.
            booster2X = new Booster2X(booster2XCount, booster2XTimer, 10, 240.0f, Booster.BoosterType.BoosterAcceleration);
			boosterPercent = new BoosterPercents(boosterRewardCount, boosterRewardTimer, 10, 240.0f, Booster.BoosterType.Booster100Percents);
			booster300Percents = new Booster300Percents(boosterPurseCount, boosterPurseTimer, 30, 1200.0f, Booster.BoosterType.Booster300Percents);

            DateTime dt;
            // The first sell-out length in seconds comes from the static config. Flag 0 means it
            // has not started: it starts now, and its end time is written into the save tree at
            // once.
            long sellOutTime = JSON.Parse(gameLevelContentPerm)["firstSellOutTime"].AsLong;
            if (gameLevelTempConf["firstSellOutActivated"].AsInt == 0)
            {
                dt = DateTime.Now.AddSeconds(sellOutTime);
                gameLevelTempConf["firstSellOutEndTime"] = dt.ToString();
                discountScript.AddDiscount(Discount.DiscountType.startSellOut, false, dt, sellOutTime);
            }
            else if (gameLevelTempConf["firstSellOutActivated"].AsInt == 1)
            {
                dt = DateTime.Parse(gameLevelTempConf["firstSellOutEndTime"].Value);
                // Flag 1 restores the saved end time and clamps it. An end more than one day ahead
                // is cut to now plus one day, and an end more than four days in the past also
                // restarts at now plus one day. For example, an end five days ago becomes
                // tomorrow, while one two days ago stays as it is.
                if (dt > DateTime.Now && (dt - DateTime.Now).TotalDays > 1)
                {
                    dt = DateTime.Now.AddDays(1);   
                }
                else if ((DateTime.Now - dt).TotalDays > 4)
                {
                    dt = DateTime.Now.AddDays(1);
                }
                discountScript.AddDiscount(Discount.DiscountType.startSellOut, true, dt, sellOutTime);
            }

            for (int gl = 0; gl < configGamelevels.Count; gl++)
			{
				// Three star thresholds per level, each pairing the expenditure it needs (waste)
				// with its reward; GameLevelExpenditureChanged compares Expenditure against these
				// prices.
				Level[] starLevels = new Level[3];
				starLevels[0] = new Level(permConfigGamelevels[gl]["star1_waste"].AsLong, permConfigGamelevels[gl]["star1_reward"].AsLong);
				starLevels[1] = new Level(permConfigGamelevels[gl]["star2_waste"].AsLong, permConfigGamelevels[gl]["star2_reward"].AsLong);
				starLevels[2] = new Level(permConfigGamelevels[gl]["star3_waste"].AsLong, permConfigGamelevels[gl]["star3_reward"].AsLong);

				GameLevel tempGameLevel = new GameLevel(
																			permConfigGamelevels[gl]["number"].AsInt,
																			permConfigGamelevels[gl]["name"].Value,
																			configGamelevels[gl]["activated"].AsInt,
																			configGamelevels[gl]["goldPaid"].AsInt,
																			configGamelevels[gl]["expenditure"].AsLong,
																			configGamelevels[gl]["stars"].AsInt,
																			starLevels,
																			configGamelevels[gl]["activatedBusinesses"].AsInt
																			);
				// Stored under its number, while gameLevelsList keeps file order.
				gameLevels[tempGameLevel.number] = tempGameLevel;
				gameLevelsList.Add(tempGameLevel);

				JSONNode configBusinesses = configGamelevels[gl]["businesses"].AsArray;
				JSONNode permConfigBusinesses = permConfigGamelevels[gl]["businesses"].AsArray;

				// Businesses within a level are paired by position as well; a count mismatch ends
				// the whole load at this level, leaving later levels and the ads counter unset.
				if (configBusinesses.Count != permConfigBusinesses.Count)
				{
					Debug.LogError("Mismatch in amount of business");
					return;
				}

				for (int bz = 0; bz < permConfigBusinesses.Count; bz++)
				{

					Business tempBusiness = new Business(tempGameLevel.number,
																						MyUtils.StrToEnum<Business.Name>(permConfigBusinesses[bz]["name"].Value),
																						permConfigBusinesses[bz]["number"].AsInt,
																						(Business.State)configBusinesses[bz]["state"].AsInt,
																						permConfigBusinesses[bz]["upgradingLevelsCount"].AsInt,
																						permConfigBusinesses[bz]["openingPriceBacks"].AsLong, 10,
																						configBusinesses[bz]["backsPaid"].AsInt,
																						configBusinesses[bz]["goldPaid"].AsInt,
																						permConfigBusinesses[bz]["firstProfit"].AsLong,
																						permConfigBusinesses[bz]["deltaProfitPercents"].AsInt,
																						permConfigBusinesses[bz]["firstUpgradePrice"].AsLong,
																						permConfigBusinesses[bz]["deltaUpgradePercents"].AsInt,
																						permConfigBusinesses[bz]["upgradeGoldPrice"].AsInt,
																						permConfigBusinesses[bz]["accProfitGold"].AsInt, 30,
																						permConfigBusinesses[bz]["activationTime"].AsInt,
																						permConfigBusinesses[bz]["waitingTimeForProfit"].AsFloat,
																						configBusinesses[bz]["currentLevel"].AsInt,
																						configBusinesses[bz]["moneyCurrentLevel"].AsLong,
																						configBusinesses[bz]["timer"].AsFloat,
																						configBusinesses[bz]["hide"].AsInt,
																						configBusinesses[bz]["tapped"].AsInt,
																						configBusinesses[bz]["stuffGoldPaid"].AsInt
																						,(Stuff.Category)permConfigBusinesses[bz]["stuffCategory"].AsInt
																						);
					// Only OilTruck takes its per-level price and reward from a static levels
					// array, overwriting the values its constructor derived.
					if (tempBusiness.name == Business.Name.OilTruck)
					{
						JSONNode permBusinessLevels = permConfigBusinesses[bz]["levels"].AsArray;
						for (int lv = 0; lv < permBusinessLevels.Count; lv++)
						{
							tempBusiness.levels[lv].price = permBusinessLevels[lv]["price"].AsLong;
							tempBusiness.levels[lv].reward = permBusinessLevels[lv]["reward"].AsLong;
						}
					}

					// Businesses are keyed by name across all levels; a repeated name overwrites
					// the dictionary entry, while businessesList keeps both.
					businesses[tempBusiness.name] = tempBusiness;
					businessesList.Add(tempBusiness);
				}
			}

			// The free gold ads counter resets on a new calendar day and otherwise keeps its saved
			// value; a default lastDateTime always counts as a new day.
			if (_lastDateTime.Date != DateTime.Now.Date)
			{
				player.freeGold.adsWatchedCount = 0;
			}
			else
			{
				player.freeGold.adsWatchedCount = gameLevelTempConf["amountOfAdsWatched"].AsInt;
			}

			businessController.Initalize(businessesList, _lastDateTime);
		}

        /// <summary>
        /// Writes session values, boosters, the sell-out state and every level's and business's
        /// progress into gameLevelTempConf, then writes the whole tree to the Temp file.
        /// </summary>
        private void SaveGameLevels(string filename)
		{
			gameLevelTempConf["tutorialStep"].AsInt = (int)TutorialManager.Instance.Step;
			gameLevelTempConf["lastDateTime"].Value = DateTime.Now.ToString();
			gameLevelTempConf["daysInSequence"].AsInt = daysInSequence;
			gameLevelTempConf["lastSeen"].AsLong = MyUtils.ToUnixTime(DateTime.Now);
			gameLevelTempConf["amountOfAdsWatched"].AsInt = player.freeGold.adsWatchedCount;

			// An unactivated focused location is saved as the one before it, so the next start
			// opens an unlocked location. For example, focus 3 with level 3 not activated saves 2,
			// while focus 4 is saved as it is.
			if (currentLocationFocus != 4 && gameLevels[currentLocationFocus].activated == 0)
			{
				gameLevelTempConf["currentLocationFocus"].AsInt = currentLocationFocus - 1;
			}
			else
			{
				gameLevelTempConf["currentLocationFocus"].AsInt = currentLocationFocus;
			}

			gameLevelTempConf["zeroStep"].AsInt = Zero.Instance.step;

			gameLevelTempConf["booster2XCount"].AsInt = booster2X.Count;
			gameLevelTempConf["booster2XTimer"].AsFloat = booster2X.Timer;
			gameLevelTempConf["boosterRewardCount"].AsInt = boosterPercent.Count;
			gameLevelTempConf["boosterRewardTimer"].AsFloat = boosterPercent.Timer;
			gameLevelTempConf["boosterPurseCount"].AsInt = booster300Percents.Count;
			gameLevelTempConf["boosterPurseTimer"].AsFloat = booster300Percents.Timer;

            // Once the start sell-out is running or its end time has passed, the flag becomes 1
            // and the end time is stored, so the next load takes the restore-and-clamp branch.
            if (discountScript.discountDict[Discount.DiscountType.startSellOut].isActive
                || DiscountController.instance.discountDict[Discount.DiscountType.startSellOut].GetEndTime() < DateTime.Now)
            {
                gameLevelTempConf["firstSellOutActivated"].AsInt = 1;
                gameLevelTempConf["firstSellOutEndTime"] = DiscountController.instance.discountDict[Discount.DiscountType.startSellOut].GetEndTime().ToString();
            }

            JSONArray configGamelevels = gameLevelTempConf["gameLevels"].AsArray;

			// Levels are indexed by position into gameLevels, which relies on level numbers
			// matching positions.
			for (int gl = 0; gl < configGamelevels.Count; gl++)
			{
				configGamelevels[gl]["activated"].AsInt = gameLevels[gl].activated;
				configGamelevels[gl]["goldPaid"].AsInt = gameLevels[gl].goldPaid;
				configGamelevels[gl]["expenditure"].AsLong = gameLevels[gl].Expenditure;
				configGamelevels[gl]["stars"].AsInt = gameLevels[gl].Stars;
				configGamelevels[gl]["activatedBusinesses"].AsInt = gameLevels[gl].ActivatedBusinesses;

				JSONArray tempBusinesses = configGamelevels[gl]["businesses"].AsArray;
				for (int bz = 0; bz < tempBusinesses.Count; bz++)
				{
					// Each saved business entry finds its live Business by the name stored in the
					// save, not by position; an unknown name throws KeyNotFoundException.
					Business.Name bzName = MyUtils.StrToEnum<Business.Name>(tempBusinesses[bz]["name"].Value);
					Business tempBiz = businesses[bzName];

					tempBusinesses[bz]["state"].AsInt = (int)tempBiz.state;
					tempBusinesses[bz]["currentLevel"].AsInt = tempBiz.currentLevel;
					tempBusinesses[bz]["backsPaid"].AsInt = tempBiz.backsPaid;
					tempBusinesses[bz]["goldPaid"].AsInt = tempBiz.goldPaid;
					tempBusinesses[bz]["moneyCurrentLevel"].AsLong = tempBiz.moneyCurrentLevel;
					tempBusinesses[bz]["timer"].AsFloat = tempBiz.timer;
					// Writes "none" when no manager is attached, the same marker ManagersLoad
					// treats as no link.
					tempBusinesses[bz]["manager"].Value = tempBiz.HasManager ? tempBiz.managerName.ToString() : "none";
					tempBusinesses[bz]["hide"].AsInt = tempBiz.hidePanel;
					tempBusinesses[bz]["tapped"].AsInt = tempBiz.tapped;
					tempBusinesses[bz]["stuffGoldPaid"].AsInt = tempBiz.stuffGoldPaid;					
				}
                configGamelevels[gl]["businesses"] = tempBusinesses;

            }
            gameLevelTempConf["gameLevels"] = configGamelevels;
            File.WriteAllText(Application.persistentDataPath + "/" + filename + "Temp", gameLevelTempConf.ToString());
        }

		/// <summary>
		/// Builds managers from the static list paired by position with saved money, purchase count
		/// and business link, and writes each attached manager's name back into its business.
		/// </summary>
		private void ManagersLoad(string filename)
		{
			string resourceFileContent = MyUtils.GetPermFileContent(filename);
			string tempFileContent = MyUtils.GetTempFileContent(filename);

			JSONArray managersFromResource = JSON.Parse(resourceFileContent)["managers"].AsArray;
            managerTempConf = JSON.Parse(tempFileContent);

            JsonSchemasMismatchResolver resolver = new JsonSchemasMismatchResolver();
            resolver.SynchronizeNodeWithTemplate(managerTempConf, JSON.Parse(MyUtils.GetTempFileTemplate(filename)));

            JSONArray tempManagers = managerTempConf["managers"].AsArray;

			// A count mismatch stops loading with no managers created, since the pairing is
			// positional.
			if (managersFromResource.Count != tempManagers.Count)
			{
				Debug.LogError("Error in managers config");
				return;
			}

			for (int m = 0; m < managersFromResource.Count; m++)
			{
				// capacity, price and money use long.Parse, which throws FormatException on a
				// non-numeric string, while the other fields use SimpleJSON's lenient conversions.
				Manager tempManager = new Manager(MyUtils.StrToEnum<Manager.Name>(
																						managersFromResource[m]["name"].Value),
																						managersFromResource[m]["number"].AsInt,
																						managersFromResource[m]["category"].AsInt,
																						long.Parse(managersFromResource[m]["capacity"].Value),
																						long.Parse(managersFromResource[m]["price"].Value),
																						managersFromResource[m]["priceGold"].AsInt,
																						long.Parse(tempManagers[m]["money"].Value),
																						tempManagers[m]["purchased"].AsInt
																						);
				string link = tempManagers[m]["business"].Value;
				if (link != "none")
				{
					tempManager.businessName = MyUtils.StrToEnum<Business.Name>(link);
				}

				// Capacity scales with the purchase count: a base of 1000 bought 3 times becomes
				// 3000, while counts of 0 or 1 keep the base.
				if (tempManager.purchased > 1)
				{
					tempManager.capacity = tempManager.capacity * tempManager.purchased;
				}

				// managersList keeps load order, which ManagersSave relies on to write back into
				// the same positions of the saved array.
				managers[tempManager.name] = tempManager;
				managersList.Add(tempManager);

				if (tempManager.IsAttachedToBizz) // заполнение менеджера в бизнесе
				{
					// The business must already exist from GameLevelsLoad; a name with no match
					// throws KeyNotFoundException.
					businesses[tempManager.businessName].managerName = tempManager.name;
				}
			}
		}

		/// <summary>
		/// Writes each manager's wallet, purchase count and business link into managerTempConf by
		/// position, then writes the tree to the Temp file.
		/// </summary>
		private void ManagersSave(string filename)
		{
			JSONArray tempManagers = managerTempConf["managers"].AsArray;

			for (int m = 0; m < managersList.Count; m++)
			{
				Manager tempManager = managersList[m];
				tempManagers[m]["money"].Value = tempManager.moneyBox.ToString();
				tempManagers[m]["purchased"].AsInt = tempManager.purchased;
				tempManagers[m]["business"].Value = tempManager.IsAttachedToBizz ? tempManager.businessName.ToString() : "none";
			}
			managerTempConf["managers"] = tempManagers;

			File.WriteAllText(Application.persistentDataPath + "/" + filename + "Temp", managerTempConf.ToString());
		}

		/// <summary>
		/// Pausing stores the current time in lastSeen. Resuming measures the seconds since then
		/// and hands them to boosters and businesses when the resume comes from the application and
		/// the tutorial has passed Zero; treasure timers are refreshed on every resume.
		/// </summary>
		public void OnPause(bool isPaused, bool fromApplicationPause)
		{
			if (isPaused) // if was paused
			{
				lastSeen = MyUtils.ToUnixTime(DateTime.Now);
			}
			else
			{
				// Ignored until start-up loading finishes, since the boosters do not exist before
				// then.
				if (!_inGame)
					return;

				// Seconds since the last pause: lastSeen 1000 and now 1600 gives 600 seconds to
				// apply.
				long passedTime = MyUtils.ToUnixTime(DateTime.Now) - lastSeen;
                dateTimeBeforeHome = DateTime.Now;
                // Screen switches call this with fromApplicationPause false, so time spent on
                // other screens updates lastSeen but does not advance boosters or businesses.
                if (passedTime > 0 && TutorialManager.Instance.Step != TutorialManager.TutorialStep.Zero && fromApplicationPause)
				{
					booster2X.AfterPeriod(passedTime);
					boosterPercent.AfterPeriod(passedTime);
					booster300Percents.AfterPeriod(passedTime);
					foreach (Business b in businesses.Values)
					{
						b.AfterPeriod(passedTime);
					}
				}
				foreach (Treasure treas in stuffTreasures.Values)
				{
					treas.UpdateTimer();
				}
			}
		}

		/// <summary>
		/// Writes every saved config in turn, plus the oil event data when its controller exists;
		/// it is called on a timer, on focus loss and on quit.
		/// </summary>
		private void Save()
		{
			SaveGameLevels(gamelevelsConfigfilename);
			ManagersSave(managersConfigFilename);
			StuffFullSave();
			SavePlayerConfig(playerConfigFilename);
			TreasuresSave(treasuresConfigfilename);

			if (OilEvent.OilEventController.instance != null)
			{
				OilEvent.OilEventController.instance.SaveData();
			}
		}

		/// <summary>
		/// Adds up offline income per business over the time segments from
		/// CalculatePassedTimeCoeff. Managed businesses earn full cycles in each segment, capped by
		/// their manager's capacity. Unmanaged businesses earn at most one cycle, using the first
		/// segment's multipliers.
		/// </summary>
		private long GetRewardForPassedTime(double lastSeen)
		{
			long reward = 0;
			List<TimePassedCoeff> coeffList = CalculatePassedTimeCoeff(lastSeen);
			if (coeffList.Count == 0)
				return 0;

			int count = 0;
			long calculatedReward = 0;
			double timePassed = MyUtils.ToUnixTime(DateTime.Now) - lastSeen;
			foreach (Business b in businesses.Values)
			{
				if (b.state < Business.State.Level1)
					continue;
				if (b.HasManager)
				{
					calculatedReward = 0;
					for (int i = 0; i < coeffList.Count; i++)
					{
						// Cycles in a segment are its duration divided by the cycle time at that
						// speed: 100 seconds, a 10-second cycle and speed 2 give 100 / 5 = 20
						// cycles.
						count = (int)Mathf.Abs(coeffList[i].time / (b.waitingTimeForProfit / coeffList[i].speedCoeff));
						// A fractional income multiplier adds half the reward per cycle, and the
						// whole part adds full rewards. With 20 cycles, a reward of 50 and a
						// multiplier of 1.5, that is 20*25 + 20*50 = 1500.
						if (coeffList[i].incomeCoeff % 1 != 0) calculatedReward += count * b.levels[b.currentLevel].reward / 2;
						calculatedReward += count * b.levels[b.currentLevel].reward * Mathf.FloorToInt(coeffList[i].incomeCoeff);
						// The running total is clamped to the manager's capacity after each
						// segment, so the sum over all segments never exceeds it.
						calculatedReward = (long)GetMinDouble(calculatedReward, managers[b.managerName].capacity);
					}
					reward += calculatedReward;
				}
				else
				{
					// Unmanaged businesses with number 0 earn nothing offline.
					if (b.number == 0) continue;
					// One cycle is paid if the elapsed time covers a cycle at the first segment's
					// speed, or if the business timer is 0.
					if ((timePassed - (b.waitingTimeForProfit / coeffList[0].speedCoeff)) > 0 || b.timer == 0)
					{
						if (coeffList[0].incomeCoeff % 1 != 0) reward += b.levels[b.currentLevel].reward / 2;
						reward += b.levels[b.currentLevel].reward * Mathf.FloorToInt(coeffList[0].incomeCoeff);
					}
				}
			}

			return reward;
		}

		/// <summary>
		/// Splits the offline time into segments that each carry an income multiplier, a speed
		/// multiplier and a duration, without changing the boosters' own timers. For example, take
		/// 1000 seconds with 300 left on the 100% booster, 100 on the 300% booster and 200 on the
		/// 2X booster. The segments are 5.5 at speed 2 for 100 s, 1.5 at speed 2 for 100 s, 1.5 at
		/// speed 1 for 100 s, and 1 at speed 1 for the remaining 700 s.
		/// </summary>
		private List<TimePassedCoeff> CalculatePassedTimeCoeff(double lastSeen)
		{
			double totalTime = MyUtils.ToUnixTime(DateTime.Now) - lastSeen;

			// Преобразования для получения эффективных времён.
			// Состояния таймеров НЕ меняем!
			double boosterTimer = GetMinDouble(boosterPercent.Timer, totalTime);
			double booster300Timer = GetMinDouble(booster300Percents.Timer, totalTime);
			double boosterDoubleTimer = GetMinDouble(booster2X.Timer, totalTime);

			List<TimePassedCoeff> coeffList = new List<TimePassedCoeff>();

			// Time during which both income boosters run together; it is only used when both
			// timers are above zero.
			double generalEffective = GetMinDouble(boosterTimer, booster300Timer);

			#region booster 300% and booster 100%
			// The overlap earns the combined 5.5 multiplier and is taken off the total and off
			// both income timers, so the single-booster branches below only see the time left
			// over.
			if (boosterTimer > 0 && booster300Timer > 0)
			{
				totalTime -= generalEffective;   // шаг 0
				// Since the overlap is the smaller timer, these differences never go below 0 here,
				// and the greater-than-zero checks below skip any timer that is used up.
				boosterTimer = GetMaxDouble(-1, boosterTimer - generalEffective); // шаг 1
				booster300Timer = GetMaxDouble(-1, booster300Timer - generalEffective);
				CalculateBoosterCoeffs(5.5f, ref coeffList, ref generalEffective, ref boosterDoubleTimer); // вычисляем boosterDoub и добавляем в лист коэффициентов
			}
			#endregion
			#region booster 100%
			// Time left only on the 100% booster earns 1.5, and any part of it still covered by
			// the 2X booster runs at double speed.
			if (boosterTimer > 0)
			{
				totalTime -= boosterTimer;
				CalculateBoosterCoeffs(1.5f, ref coeffList, ref boosterTimer, ref boosterDoubleTimer);
			}
			#endregion
			#region booster 300%
			if (booster300Timer > 0)
			{
				totalTime -= booster300Timer;
				CalculateBoosterCoeffs(4f, ref coeffList, ref booster300Timer, ref boosterDoubleTimer);
			}
			#endregion
			#region реальное время
			// 2X time not used up by an income booster earns the normal multiplier of 1 at double
			// speed.
			if (boosterDoubleTimer > 0)
			{
				totalTime -= boosterDoubleTimer;
				coeffList.Add(new TimePassedCoeff());
				coeffList[coeffList.Count - 1].Initialize(1, 2, (float)boosterDoubleTimer);
			}
			#endregion
			#region оставшееся время без бустера
			// Whatever is left after all boosters earns multiplier 1 at normal speed.
			if (totalTime > 0)
			{
				coeffList.Add(new TimePassedCoeff());
				coeffList[coeffList.Count - 1].Initialize(1, 1, (float)(totalTime));
			}
			#endregion

			return coeffList;
		}

		/// <summary>
		/// Splits one income booster's time into a part shared with the 2X booster (speed 2) and a
		/// part without it (speed 1). Both timers are passed by reference, so the shared time is
		/// used up for the later callers too.
		/// </summary>
		private void CalculateBoosterCoeffs(float incomeCoeff, ref List<TimePassedCoeff> coeffList, ref double boosterTimer, ref double doubleTimer)
		{
			if (doubleTimer > 0)
			{
				// For example, 200 seconds of booster against 100 seconds of 2X gives a 100-second
				// segment at speed 2, leaves 100 seconds of booster and uses up the 2X timer.
				double boosterEffective = GetMinDouble(boosterTimer, doubleTimer);
				boosterTimer = GetMaxDouble(-1, boosterTimer - boosterEffective);
				doubleTimer = GetMaxDouble(-1, doubleTimer - boosterEffective);
				coeffList.Add(new TimePassedCoeff());
				coeffList[coeffList.Count - 1].Initialize(incomeCoeff, 2, (float)boosterEffective);
			}
			if (boosterTimer > 0)
			{
				coeffList.Add(new TimePassedCoeff());
				coeffList[coeffList.Count - 1].Initialize(incomeCoeff, 1, (float)boosterTimer);
			}
		}

		public static double GetMinDouble(double value1, double value2)
		{
			return value1 <= value2 ? value1 : value2;
		}

		public static double GetMaxDouble(double value1, double value2)
		{
			return value1 >= value2 ? value1 : value2;

		}


		/// <summary>
		/// Builds the Player from the saved temp config, with XP levels taken from the static
		/// config in file order. The saved tree is kept in playerTempConf for SavePlayerConfig.
		/// </summary>
		private void LoadPlayerConfig(string filename)
		{
			string resourceFileContent = MyUtils.GetPermFileContent(filename);
			string tempFileContent = MyUtils.GetTempFileContent(filename);

			JSONArray playerFromResources = JSON.Parse(resourceFileContent)["levels"].AsArray;
			playerTempConf = JSON.Parse(tempFileContent);
			List<Level> xpLevels = new List<Level>();
			for (int p = 0; p < playerFromResources.Count; p++)
			{
				xpLevels.Add(new Level(playerFromResources[p]["waste"].AsLong, playerFromResources[p]["profit"].AsLong));
			}

			player = new Player((string)playerTempConf["name"],
													(string)playerTempConf["deviceToken"],
													(string)playerTempConf["userIdFirebase"],
													playerTempConf["gold"].AsInt,
													playerTempConf["balance"].AsLong,
													playerTempConf["expenditure"].AsLong,
													playerTempConf["currentPlayerLevel"].AsInt,
													MyUtils.ToUnixTime(DateTime.Now),
													xpLevels);

			player.freeGold.reward = playerTempConf["freeGoldReward"].AsInt;
			player.treasureFound = playerTempConf["treasureFound"].AsInt;

			// viewingTime is parsed from the save only past level 0; a new player starts with the
			// current time.
			if (player.CurrentPlayerLevel != 0)
			{
				player.freeGold.viewingTime = DateTime.Parse(playerTempConf["viewingTime"]);
			}
			else
			{
				player.freeGold.viewingTime = DateTime.Now;
			}

		}

		/// <summary>
		/// Writes the player fields into the same tree it was loaded from, so keys not set here
		/// keep their loaded values, then writes it to the Temp file.
		/// </summary>
		private void SavePlayerConfig(string filename)
		{
			JSONNode tempPlayer = playerTempConf;

			tempPlayer["name"] = player.name;
			tempPlayer["deviceToken"] = player.deviceToken;
			tempPlayer["userIdFirebase"] = player.userIdFirebase;
			tempPlayer["gold"].AsInt = player.Gold;
			tempPlayer["balance"].AsLong = player.Balance;
			tempPlayer["currentPlayerLevel"].AsInt = player.CurrentPlayerLevel;
			tempPlayer["expenditure"].AsLong = player.Expenditure;

			tempPlayer["viewingTime"] = player.freeGold.viewingTime.ToString();
			tempPlayer["treasureFound"].AsInt = player.treasureFound;

			playerTempConf = tempPlayer;

			File.WriteAllText(Application.persistentDataPath + "/" + filename + "Temp", playerTempConf.ToString());
		}

        /// <summary>
        /// Hides the current top screen and pushes a new one. Home and event screens load their own
        /// Unity scene behind the splash screen; other screens are shown in place with the camera
        /// moved onto them.
        /// </summary>
        public void PushScreen(int index)
		{
			// Leaving the location view counts as a pause, so lastSeen is stamped here.
			if (scenesStack.Peek() == (int)ScreenName.Locations)
			{ OnPause(true, false); }
			scenesArray[scenesStack.Peek()].SetActive(false);

			scenesStack.Push(index);

			if (index == (int)ScreenName.HomeLocation)
			{
				splashScreen.SetActiveness(true);
				// Remembers the focus so that OnSceneLoaded can return to this location when the
				// main scene is loaded again.
				fromHomeLocationIndex = currentLocationFocus;
				touchCamera.EraseRoutine();
				touchCamera.enabled = false;
				Camera.main.GetComponent<HomeCameraBehaviour>().enabled = true;

				SceneManager.LoadScene("Scenes/homeLocation");
			}
			else if (index == (int)ScreenName.EventLocation)
			{
				splashScreen.SetActiveness(true);
				fromHomeLocationIndex = currentLocationFocus;
				touchCamera.EraseRoutine();
				touchCamera.enabled = false;

				SceneManager.LoadScene("Scenes/event_1");
			}
			else
			{
				// Ordinary screens are children of this persistent object: the location UI is
				// hidden and the camera is centered on the screen's root.
				if (UICanvas.Instance != null)
					UICanvas.Instance.gameObject.SetActive(false);
				scenesArray[index].SetActive(true);

				touchCamera.enabled = false;
				Camera.main.transform.position = new Vector3(scenesArray[index].transform.position.x,
																						 scenesArray[index].transform.position.y,
																						 -10);
			}

			MainLocationShowed();
		}


		/// <summary>
		/// Pops the top screen and shows the one beneath it. Leaving a home or event screen reloads
		/// the main scene; returning to the locations from an in-scene screen resumes time and
		/// shows any queued or saved modal again.
		/// </summary>
		public void PopScreen()
		{
			ScreenName thisScreen = (ScreenName)scenesStack.Pop();
			_modalIsShowing = false;

			// The main scene reload restores the locations, so the Locations root is kept hidden
			// here until the scene is loaded, and the home camera behaviour is switched off.
			if (thisScreen == ScreenName.HomeLocation || thisScreen == ScreenName.EventLocation)
			{
				splashScreen.SetActiveness(true);
				SceneManager.LoadScene("Scenes/scene");
				scenesArray[(int)ScreenName.Locations].SetActive(false);
				touchCamera.enabled = true;
				Camera.main.GetComponent<WideCameraResizer>().Resize();
				Camera.main.GetComponent<HomeCameraBehaviour>().enabled = false;
			}
			else
			{
				scenesArray[(int)thisScreen].SetActive(false);
			}

			// The stack must still hold the Locations base after the pop, or Peek throws.
			ScreenName peekScreen = (ScreenName)scenesStack.Peek();
			if (peekScreen == ScreenName.Locations)
			{
				if(touchCamera!= null)
				touchCamera.enabled = true;
			}
			else if(touchCamera!= null)
			{ touchCamera.enabled = false; }

			scenesArray[(int)peekScreen].SetActive(true);
			SwitchBackgroundGriphicRaycaster(true);
			Camera.main.transform.position = new Vector3(scenesArray[(int)peekScreen].transform.position.x,
																		 scenesArray[(int)peekScreen].transform.position.y,
																		 -10);
			// The resume with fromApplicationPause false only stamps time and refreshes treasure
			// timers; the camera returns to the focused location's row.
			if (peekScreen == ScreenName.Locations && thisScreen != ScreenName.HomeLocation && thisScreen != ScreenName.EventLocation)
			{
				OnPause(false, false);
				touchCamera.enabled = true;
				touchCamera.dragging = false;
				UICanvas.Instance.gameObject.SetActive(true);
				Camera.main.transform.position = new Vector3(0, currentLocationFocus * 480, -10);
				// A modal that was queued while another screen was open is shown now, and the
				// location canvas is hidden except for the screens listed.
				if (modalsQueue.Count > 0)
				{
					// если есть задачи очереди
					_modalIsShowing = true;
					ModalManager.Instance.Show(modalsQueue.First.Value, true);
					if (peekScreen == ScreenName.Settings || peekScreen == ScreenName.EventLocation)
					{
						ManagersCanvas.Instance.GetComponent<GraphicRaycaster>().enabled = false;
					}
					else if(peekScreen != ScreenName.GetMoney
                        && peekScreen != ScreenName.Friends
                        && peekScreen != ScreenName.Market
                        && peekScreen != ScreenName.TreasureGetModal
                        )
					{
						locationUICanvases[currentLocationFocus].SetActive(false);
					}
				}

				// Only these saved modals are shown again; restoreModal.value is set by
				// GameLevelBusinessActivated when a level is completed away from the locations.
				if (restoreModal.exists)
				{
					switch (restoreModal.value)
					{
						case ModalName.Booster2XFaster:
						case ModalName.FullLevel:
						case ModalName.NewPlayerLevel:
						case ModalName.SellOutModal:
							ShowModal(restoreModal.value);
							break;
					}
				}
			}

			MainLocationShowed();
		}

		/// <summary>
		/// Queues a modal and shows it at once only if nothing else is showing: it blocks
		/// background input, turns off camera dragging and hides the canvas that fits the modal
		/// type. Otherwise it waits for CloseModal.
		/// </summary>
		public void ShowModal(ModalName index)
		{
			// Enum values up to 2 are the booster modals; SetUpBoosterModal loads the matching
			// booster into the shared booster modal and the queued entry becomes Booster2XFaster.
			if (SetUpBoosterModal(index))
			{
				index = ModalName.Booster2XFaster;
			}
			else if (index == ModalName.FullWallet && modalsQueue.Contains(ModalName.GreetingModal))
			{ return; }

			modalsQueue.AddLast(index);

            // Level modals are still queued while another screen is on top, but stay hidden until
            // PopScreen returns to the locations.
            if ((index == ModalName.NewPlayerLevel || index == ModalName.FullLevel) && scenesStack.Peek() != (int)ScreenName.Locations)
            {
                return;
            }

            if (!_modalIsShowing)
			{
				SwitchBackgroundGriphicRaycaster(false);
				_modalIsShowing = true;
				if(touchCamera != null)
				touchCamera.enabled = false;
				ModalManager.Instance.Show(modalsQueue.First.Value, true);

				// Manager modals block the managers canvas instead of the location canvas, except
				// for the wallet modal opened straight from the locations.
				if (index == ModalName.ManagerSetBusiness || index == ModalName.ManagerBuyWalletModal_1)
				{
					if (index == ModalName.ManagerBuyWalletModal_1 && scenesStack.Peek() == (int)ScreenName.Locations)
					{
						locationUICanvases[currentLocationFocus].SetActive(false);
                        UICanvas.Instance.gameObject.SetActive(false);
                    }
					else
					{
						ManagersCanvas.Instance.GetComponent<GraphicRaycaster>().enabled = false;

					}
				}
				else
                    if (index != ModalName.ZeroConfirm
                        && index != ModalName.InfoZero
                        && index != ModalName.OilEventFinalModal
                        && index != ModalName.RunEventTutorial
                        && index != ModalName.ShopModal
                        && index != ModalName.BuyingProsseccModal

                    )
				{
					locationUICanvases[currentLocationFocus].SetActive(false);
				}

				// Showing one of these modals clears the saved modal, so PopScreen will not show
				// it a second time.
				if (index == ModalName.FullLevel || index == ModalName.NewPlayerLevel || index == ModalName.OverfullWallet)
				{ restoreModal.exists = false; }
			}

			MainLocationShowed();
		}


		/// <summary>
		/// Closes the front modal, puts back the input and canvases it had hidden, then shows the
		/// next queued modal with the same hiding rules. It must only be called while a modal is
		/// queued.
		/// </summary>
		public void CloseModal()
		{
			ModalName modalRemoved = modalsQueue.First.Value;
			ModalManager.Instance.Show(modalRemoved, false);
			modalsQueue.RemoveFirst();

			SwitchBackgroundGriphicRaycaster(true);

			// Closing the event tutorial moves the focus to location 3 before the canvas of that
			// location is turned back on.
			if (modalRemoved == ModalName.RunEventTutorial)
			{
				currentLocationFocus = 3;
			}

			if (modalRemoved == ModalName.ManagerSetBusiness || modalRemoved == ModalName.ManagerBuyWalletModal_1)
			{
				if (modalRemoved == ModalName.ManagerBuyWalletModal_1)
				{
					if (scenesStack.Peek() == (int)ScreenName.Managers || scenesStack.Peek() == (int)ScreenName.Bosting)
					{ UICanvas.Instance.gameObject.SetActive(false); }
					else
					{
                        UICanvas.Instance.gameObject.SetActive(true);
                        UICanvas.Instance.EnableGraphicRaycaster(true);						
                    }

                    locationUICanvases[currentLocationFocus].SetActive(true);
					if (ManagersCanvas.Instance != null)
						ManagersCanvas.Instance.GetComponent<GraphicRaycaster>().enabled = true;
				}
				else
				{
					ManagersCanvas.Instance.GetComponent<GraphicRaycaster>().enabled = true;
				}
			}
			else if (modalRemoved != ModalName.ZeroConfirm 
                && modalRemoved != ModalName.InfoZero
                && modalRemoved != ModalName.RunEventTutorial
            )
			{
                // The focus can point at a location with no registered canvas; that case only logs
                // a warning.
                if (locationUICanvases.ContainsKey(currentLocationFocus))
                {
                    locationUICanvases[currentLocationFocus].SetActive(true);
                }
                else
                {
                    Debug.LogWarning("No such location!");
                }
			}

			if (touchCamera != null && scenesStack.Peek() == (int)ScreenName.Locations)
			{ touchCamera.enabled = true; }

			_modalIsShowing = false;

			// The next queued modal takes over at once, so the flag and background input go back
			// to the modal state.
			if (modalsQueue.Count > 0)
			{
				_modalIsShowing = true;
				SwitchBackgroundGriphicRaycaster(false);
				if (touchCamera != null)
				{ touchCamera.enabled = false; } 

				ModalManager.Instance.Show(modalsQueue.First.Value, true);
				if (modalsQueue.First.Value == ModalName.NewLevelStar)
				{
					locationUICanvases[currentLocationFocus].SetActive(false);
				}
				if (modalRemoved == ModalName.ManagerSetBusiness
					|| modalRemoved == ModalName.ManagerBuyWalletModal_1)
				{
					ManagersCanvas.Instance.GetComponent<GraphicRaycaster>().enabled = false;
				}
				else
				{ try
                        {
                            locationUICanvases[currentLocationFocus].SetActive(false);
                        }catch
                        {
                            Debug.Log(currentLocationFocus);
                        } }
			}
			else
			{
				// With the queue empty, every location canvas is shown, not just the focused one.
				foreach (GameObject go in locationUICanvases.Values)
				{ go.SetActive(true); }
			}

			MainLocationShowed();
		}
		


		/// <summary>
		/// Returns false for enum values above 2. For the three booster modals it loads the
		/// matching booster into the shared modal base and returns true.
		/// </summary>
		private bool SetUpBoosterModal(ModalName index)
		{
			if ((int)index > 2)
			{
				return false;
			}
			switch (index)
			{
				case ModalName.Booster2XFaster:
					BoosterModalBase.SetBooster(booster2X, true);
					break;
				case ModalName.Booster300Percents:
					BoosterModalBase.SetBooster(booster300Percents, true);
					break;
				case ModalName.Booster100Percents:
					BoosterModalBase.SetBooster(boosterPercent, true);
					break;
			}
			return true;
		}

		/// <summary>
		/// Notifies listeners with the same test IsMainLocationShowed uses.
		/// </summary>
		private void MainLocationShowed()
		{
			if (mainLocationShowed != null)
				mainLocationShowed(scenesStack.Peek() == (int)ScreenName.Locations && modalsQueue.Count == 0);
		}

		public bool IsMainLocationShowed()
		{
			return (scenesStack.Peek() == (int)ScreenName.Locations && modalsQueue.Count == 0);
		}

		/// <summary>
		/// Jumps the camera to a location's row, refreshes the location pool around it and gives
		/// input back to the background.
		/// </summary>
		public void LoadLocation(int index)
		{
			currentLocationFocus = index;
			Camera.main.transform.position = new Vector3(0, currentLocationFocus * 480, -10);
            LocationsController.instance.UpdateLocationPool((LocationsController.Locations)index);
			SwitchBackgroundGriphicRaycaster(true);
		}

		/// <summary>
		/// Losing focus saves and stamps the pause time. Regaining it recomputes the offline
		/// reward, but only on the locations screen with no greeting queued and no ad running, and
		/// always resumes time.
		/// </summary>
		void OnApplicationFocus(bool focus)
		{
			if (!focus)
			{
				Save();
                dateTimeBeforeHome = DateTime.Now;
				lastSeen = MyUtils.ToUnixTime(DateTime.Now);
			}
			else
			{
				if (_inGame && scenesStack.Peek() == (int)ScreenName.Locations)
				{
					if (!modalsQueue.Contains(ModalName.GreetingModal))
					{
						if (!WatchAd)
						{
							reward = businessController.GetRewardForPassedTime(lastSeen);
							if (reward > 0)
							{
								ShowModal(ModalName.GreetingModal);
							}
						}
					}
				}
				// Runs on every regain, so boosters and businesses advance even when the greeting
				// branch was skipped.
				OnPause(false, true);
			}
		}

		private void OnApplicationQuit()
		{
			Save();
		}

		/// <summary>
		/// Boosters tick every frame, so they need GameLevelsLoad to have created them.
		/// </summary>
		void Update()
		{
			#region booster states check
			booster2X.Update();
			boosterPercent.Update();
			booster300Percents.Update();
			#endregion
		}

		/// <summary>
		/// Called once per second by InvokeRepeating; only treasures whose stuff is placed count
		/// down, by one each call.
		/// </summary>
		void UpdateTreasuresTimer()
		{
			foreach (Treasure treasure in stuffTreasures.Values)
			{
                if (stuff[treasure.StuffStructureId].purchased == Structures.PurchseStatus.placed)
                {
                    treasure.DecreaseTime(1);
                }
			}
		}

		IEnumerator ShowGreetingModal()
		{
			yield return new WaitForSeconds(1.0f);
			ShowModal(ModalName.GreetingModal);
		}

		private void ShowEveryDayPrizeModal()
		{
			ShowModal(ModalName.PrizeEveryday);
		}

		private IEnumerator Show(string sceneName)
		{
			// Start to load the Scene
			AsyncOperation async = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);

			while (!async.isDone)
			{
				yield return null;
			}
		}

		private IEnumerator Close(string sceneName)
		{
			AsyncOperation async = SceneManager.UnloadSceneAsync(sceneName);

			while (!async.isDone)
			{
				yield return null;
			}
		}

		/// <summary>
		/// Any value other than 0, 1 or 2 buys nothing.
		/// </summary>
		public void BuyBooster(int boosterType, bool isIapPurchase)
		{
			// 0 - booster 2x faster
			// 1 - booster 100 percents
			// 2 - booster 300 percents
			switch (boosterType)
			{
				case 0:
					booster2X.Buy(isIapPurchase);
					break;
				case 1:
					boosterPercent.Buy(isIapPurchase);
					break;
				case 2:
					booster300Percents.Buy(isIapPurchase);
					break;
			}
		}

		/// <summary>
		/// Resets navigation to the location view: all screen roots are hidden, the stack holds
		/// only Locations and the modal flag is cleared. The queue itself is left as it is.
		/// </summary>
		public void ClearScreenStack()
		{
			ScreenName cameFrom = (ScreenName)scenesStack.Peek();
			scenesStack.Clear();
			foreach (GameObject go in scenesArray)
			{
				go.gameObject.SetActive(false);
			}
			scenesArray[(int)ScreenName.Locations].SetActive(true);
			scenesStack.Push((int)ScreenName.Locations);

			// Leaving the Zero screen also resets every business wrapper in the scene.
			if (cameFrom == ScreenName.Zero)
			{
				BusinessWrapper[] bw = FindObjectsOfType<BusinessWrapper>();
				foreach (BusinessWrapper b in bw)
				{ b.ZeroReset(); }
			}
			_modalIsShowing = false;

			if (UICanvas.Instance != null)
				UICanvas.Instance.gameObject.SetActive(true);

			touchCamera.enabled = true;
			MainLocationShowed();
		}

		/// <summary>
		/// Same reset as ClearScreenStack without the Zero reset and without notifying listeners;
		/// it assumes UICanvas exists.
		/// </summary>
		public void ClearBeforePause()
		{
			ScreenName cameFrom = (ScreenName)scenesStack.Peek();
			scenesStack.Clear();
			foreach (GameObject go in scenesArray)
			{
				go.gameObject.SetActive(false);
			}
			scenesArray[(int)ScreenName.Locations].SetActive(true);
			scenesStack.Push((int)ScreenName.Locations);

			_modalIsShowing = false;
			UICanvas.Instance.gameObject.SetActive(true);

			touchCamera.enabled = true;
		}

		/// <summary>
		/// Counts the daily visit streak and says whether the daily prize is due. A last visit
		/// yesterday adds 1 to daysInSequence; an older one resets it to 1; a visit earlier today
		/// gives false. The tutorial's Zero step never gets the prize.
		/// </summary>
		private bool CheckGoldReward(DateTime dateTime)
		{
			if (TutorialManager.Instance.Step == TutorialManager.TutorialStep.Zero)
			{ return false; }

			if (DateTime.Now.AddDays(-1).Date == dateTime.Date)
			{
				daysInSequence += 1;
				return true;
			}
			else if (DateTime.Now.Date != dateTime.Date)
			{
				daysInSequence = 1;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Turns input on or off for everything behind the modals: the location canvases and the
		/// main UI canvas when it exists.
		/// </summary>
		private void SwitchBackgroundGriphicRaycaster(bool show)
		{
			locationsController.EnableLocationsGraphicsRaycasters(show);
			if (UICanvas.Instance != null)
				UICanvas.Instance.GetComponent<GraphicRaycaster>().enabled = show;
			
		}

		/// <summary>
		/// Awards at most one star per expenditure change on the focused level. For example, with 0
		/// stars and an expenditure already past both the first and second prices, it gives star 1
		/// now and star 2 on the next change. Location 4 has no stars.
		/// </summary>
		private void GameLevelExpenditureChanged(object sender, System.EventArgs e)
		{
			if (currentLocationFocus == 4)
			{ return; }

			if (gameLevels[currentLocationFocus].Expenditure >= gameLevels[currentLocationFocus].starLevels[0].price && gameLevels[currentLocationFocus].Stars == 0)
			{
				gameLevels[currentLocationFocus].Stars = 1;
				ShowModal(ModalName.NewLevelStar);
			}
			else if (gameLevels[currentLocationFocus].Expenditure >= gameLevels[currentLocationFocus].starLevels[1].price && gameLevels[currentLocationFocus].Stars == 1)
			{
				gameLevels[currentLocationFocus].Stars = 2;
				ShowModal(ModalName.NewLevelStar);
			}
			else if (gameLevels[currentLocationFocus].Expenditure >= gameLevels[currentLocationFocus].starLevels[2].price && gameLevels[currentLocationFocus].Stars == 2)
			{
				gameLevels[currentLocationFocus].Stars = 3;
				ShowModal(ModalName.NewLevelStar);
			}
		}

		private void GameLevelBusinessActivated(object sender, GameLevel.BusinessActivatedEventArgs e)
		{
			int index = e.Value;

			// The second activated business shows the extra button once the tutorial is past that
			// story step.
			if (TutorialManager.Instance.Step > TutorialManager.TutorialStep.StoryFacebook
				&& gameLevels[index].ActivatedBusinesses == 2)
			{
				if (TipsController.Instance != null)
				{ TipsController.Instance.ShowFacebookButton(); }
			}

			// Six activated businesses complete a level: the next level, by index, is unlocked,
			// analytics are sent and FullLevel is shown, or saved for later when another screen is
			// on top.
			if (gameLevels[index].ActivatedBusinesses == 6
				&& gameLevels[index].ActivatedBusinesses == 6)
			{
				if (index < gameLevels.Count - 1) // если есть еще локации после этой
				{
					// Unlocks by index + 1, which relies on level numbers matching their
					// positions.
					gameLevels[index + 1].activated = 1;
					LevelUnlocked();
				}
				GameAnalytics.Instance.SendLocationsOpened();

				if (scenesStack.Peek() != (int)ScreenName.Locations)
				{
					// PopScreen reads this saved value when returning to the locations and shows
					// FullLevel then.
					restoreModal.value = ModalName.FullLevel;
				}
				else
				{
					ShowModal(ModalName.FullLevel);
					if (TutorialManager.Instance.Step <= TutorialManager.TutorialStep.Booster2X)
						TutorialManager.Instance.PlayLevel0IsDoneTutorial();
					if (TutorialManager.Instance.Step >= TutorialManager.TutorialStep.GiftFromFriends_1)
						TipsController.Instance.ShowTip(TipsController.Tip.RateOurGame);
				}
			}
		}


        /// <summary>
        /// Builds the stuff list from static definitions paired by position with saved purchase
        /// state, quantity and grid positions. A count mismatch switches to RecreateStuffList
        /// instead.
        /// </summary>
        public void StuffFullLoad(string filename)
        {
            string resourceFileContent = MyUtils.GetPermFileContent(filename);
            string tempFileContent = MyUtils.GetTempFileContent(filename);

            JSONArray stuffFromResource = JSON.Parse(resourceFileContent)["stuffList"].AsArray;
            stuffTempConf = JSON.Parse(tempFileContent);

            JSONArray stuffTemp = stuffTempConf["stuffList"].AsArray;
            // Differing counts cannot be paired by position, so the list is rebuilt by structureId
            // instead.
            if (stuffFromResource.Count != stuffTemp.Count)
            {
                Debug.LogError("Mismatch in stuffConfig, trying to recreate temp file");
                RecreateStuffList(stuffFromResource, stuffTemp);
                return;
            }

            List<string> coordsI;
            List<string> coordsJ;

            int coordI = 0;
            int coordJ = 0;
            for (int st = 0; st < stuffFromResource.Count; st++)
            {
                // Positions are stored as two pipe-joined columns: coordI "3|5" with coordJ "7|2"
                // gives positions (3,7) and (5,2).
                coordsI = stuffTemp[st]["coordI"].Value.Split('|').ToList();
                coordsJ = stuffTemp[st]["coordJ"].Value.Split('|').ToList();
                List<Structures.Position> pos = new List<Structures.Position>();
                
                for (int i = 0; i < coordsI.Count; i++)
                {
                    // An empty coordI still splits into one empty element, so this break leaves
                    // the stuff with no positions.
                    if (string.IsNullOrEmpty(stuffTemp[st]["coordI"].Value))
                    {
                        break;
                    }
                    if (int.TryParse(coordsI[i], out coordI))
                    {
                        int.TryParse(coordsJ[i], out coordJ);
                    }
                    else
                    {
                        Debug.LogError("Check stuffLoading");
                    }
                    pos.Add(new Structures.Position(coordI, coordJ));
                }

                Stuff tempStuff = new Stuff(stuffFromResource[st]["structureId"].AsInt,
                                    stuffFromResource[st]["price"].AsLong,
                                    stuffFromResource[st]["goldPrice"].AsInt,
                                    (Structures.PurchseStatus)stuffTemp[st]["purchased"].AsInt,
                                    pos,
                                    stuffTemp[st]["quantity"].AsInt,
                                    (Stuff.Category)stuffFromResource[st]["category"].AsInt);
                                    
                // Keyed by structureId, while stuffList keeps file order for StuffFullSave and
                // UncleStuffLoad.
                stuff[stuffFromResource[st]["structureId"].AsInt] = tempStuff;
                stuffList.Add(tempStuff);
            }
        }

        /// <summary>
        /// Writes purchase state, quantity and positions back by position into stuffTempConf,
        /// joining coordinates into the same pipe format the loader splits, then writes the Temp
        /// file.
        /// </summary>
        public void StuffFullSave()
        {
            string filename = stuffConfigFilename;
            JSONArray tempStuff = stuffTempConf["stuffList"].AsArray;

            for (int st = 0; st < stuffList.Count; st++)
            {
                tempStuff[st]["structureId"].AsInt = stuffList[st].structureId;
                tempStuff[st]["purchased"].AsInt = (int)stuffList[st].purchased;
                tempStuff[st]["quantity"].AsInt = stuffList[st].quantity;

                StringBuilder coordIbuilder = new StringBuilder();
                StringBuilder coordJbuilder = new StringBuilder();
                // The separator goes only between items: positions (3,7) and (5,2) give "3|5" and
                // "7|2", and no positions gives two empty strings.
                for (int i = 0; i < stuffList[st].position.Count; i++)
                {
                    coordIbuilder.Append(stuffList[st].position[i].I);
                    coordJbuilder.Append(stuffList[st].position[i].J);
                    if (i != stuffList[st].position.Count - 1)
                    {
                        coordIbuilder.Append('|');
                        coordJbuilder.Append('|');
                    }
                }

                tempStuff[st]["coordI"] = coordIbuilder.ToString();
                tempStuff[st]["coordJ"] = coordJbuilder.ToString();
            }

            stuffTempConf["stuffList"] = tempStuff;

            File.WriteAllText(Application.persistentDataPath + "/" + filename + "Temp", stuffTempConf.ToString());
        }


        /// <summary>
        /// Rebuilds stuff by structureId. Every static definition starts unbought with no
        /// positions, then takes its purchase state, positions and quantity from a saved entry with
        /// the same id. Saved entries whose id has no definition are dropped.
        /// </summary>
        private void RecreateStuffList(JSONArray stuffPerm, JSONArray stuffTemp)
        {
            List<Stuff> tempList = new List<Stuff>();
            Dictionary<int, Stuff> prmStuff = new Dictionary<int, Stuff>();
            foreach (JSONNode st in stuffPerm)
            {
                Stuff tmp = new Stuff(st["structureId"].AsInt,
                        st["price"].AsLong,
                        st["goldPrice"].AsInt,
                        Structures.PurchseStatus.selling,
                        new List<Structures.Position>(),
                        0,
                        (Stuff.Category)st["category"].AsInt);
                // tempList and prmStuff hold the same Stuff objects, so the updates below show up
                // in both.
                tempList.Add(tmp);
                prmStuff[tmp.structureId] = tmp;
            }

            Dictionary<int, Stuff> tmpStuff = new Dictionary<int, Stuff>();
            List<string> coordsI;
            List<string> coordsJ;

            int coordI = 0;
            int coordJ = 0;

            // Saved entries are parsed only to be merged by id; their price, gold price and
            // category arguments are placeholders that never reach the result.
            for (int st = 0; st < stuffTemp.Count; st++)
            {
                coordsI = stuffTemp[st]["coordI"].Value.Split('|').ToList();
                coordsJ = stuffTemp[st]["coordJ"].Value.Split('|').ToList();
                List<Structures.Position> pos = new List<Structures.Position>();

                for (int i = 0; i < coordsI.Count; i++)
                {
                    if (string.IsNullOrEmpty(stuffTemp[st]["coordI"].Value))
                    {
                        break;
                    }
                    if (int.TryParse(coordsI[i], out coordI))
                    {
                        int.TryParse(coordsJ[i], out coordJ);
                    }
                    else
                    {
                        Debug.LogError("Check stuffLoading");
                    }
                    pos.Add(new Structures.Position(coordI, coordJ));
                }

                Stuff tempStuff = new Stuff(stuffTemp[st]["structureId"].AsInt,
                                    0,
                                    0,
                                    (Structures.PurchseStatus)stuffTemp[st]["purchased"].AsInt,
                                    pos,
                                    stuffTemp[st]["quantity"].AsInt,
                                    Stuff.Category.Trailer);
                tmpStuff[tempStuff.structureId] = tempStuff;
            }

            foreach (Stuff st in prmStuff.Values)
            {
                if (tmpStuff.ContainsKey(st.structureId))
                {
                    prmStuff[st.structureId].purchased = tmpStuff[st.structureId].purchased;
                    prmStuff[st.structureId].position = tmpStuff[st.structureId].position;
                    prmStuff[st.structureId].quantity = tmpStuff[st.structureId].quantity;
                }
            }
            // Replaces both collections; stuffTempConf still holds the old saved array, so
            // StuffFullSave writes by position into it.
            stuff = prmStuff;
            stuffList = tempList;
        }


        /// <summary>
        /// Builds treasures from static definitions and saved count, timer, state and date, paired
        /// by position, and also loads the probability table from the static file.
        /// </summary>
        private void TreasuresLoad(string filename)
		{
			string resourceFileContent = MyUtils.GetPermFileContent(filename);
			string tempFileContent = MyUtils.GetTempFileContent(filename);

			JSONArray treasuresFromPerem = JSON.Parse(resourceFileContent)["treasures"].AsArray;
			treasureTempConf = JSON.Parse(tempFileContent);
			JSONArray treasures = treasureTempConf["treasures"].AsArray;
			// A mismatch only logs an error; the loop still walks the static count and reads the
			// saved array at the same positions.
			if (treasuresFromPerem.Count != treasures.Count)
			{
				Debug.LogError("Mismatch in treasure file");
			}

			ListOfProbabilities.ParseData(JSON.Parse(resourceFileContent)["Probabilities"]);

			for (int tr = 0; tr < treasuresFromPerem.Count; tr++)
			{
				DateTime date = DateTime.Now;
				// An empty saved date falls back to now.
				if (treasures[tr]["lastDateTime"].Value.Length != 0)
				{
					date = DateTime.Parse(treasures[tr]["lastDateTime"].Value);
				}

				Treasure tempTreasure = new Treasure(treasuresFromPerem[tr]["stuffStructureId"].AsInt,
																						 treasures[tr]["count"].AsInt,
																						 treasuresFromPerem[tr]["accelerationGoldPrice"],
																						 treasuresFromPerem[tr]["goldReward"].AsInt,
																						 treasuresFromPerem[tr]["bucksReward"].AsLong,
																						 treasuresFromPerem[tr]["booster2XFasterRewardCount"].AsInt,
																						 treasuresFromPerem[tr]["booster50PercentsRewardCount"].AsInt,
																						 treasuresFromPerem[tr]["booster300PercentsRewardCount"].AsInt,
																						 treasures[tr]["timer"].AsDouble,
																						 (Treasure.TreasureState)treasures[tr]["state"].AsInt,
																						 date, 0, 0, 0, 0, 0);
				// Keyed by the stuff item the treasure belongs to; UpdateTreasuresTimer looks that
				// item up in stuff.
				stuffTreasures[treasuresFromPerem[tr]["stuffStructureId"].AsInt] = tempTreasure;
				treasuresList.Add(tempTreasure);
			}
		}

		private void TreasuresSave(string filename)
		{
			JSONArray tempTreasures = treasureTempConf["treasures"].AsArray;

			for (int tr = 0; tr < treasuresList.Count; tr++)
			{
				// The treasure brings its own state up to date first, so the count, timer and
				// state written next are current; every entry gets the save time as its date.
				treasuresList[tr].SaveState();
				tempTreasures[tr]["stuffStructureId"].AsInt = treasuresList[tr].StuffStructureId;
				tempTreasures[tr]["count"].AsInt = treasuresList[tr].Count;
				tempTreasures[tr]["timer"].AsDouble = treasuresList[tr].Timer;
				tempTreasures[tr]["state"].AsInt = (int)treasuresList[tr].State;
				tempTreasures[tr]["lastDateTime"] = DateTime.Now.ToString();
			}
			treasureTempConf["treasures"] = tempTreasures;

			File.WriteAllText(Application.persistentDataPath + "/" + filename + "Temp", treasureTempConf.ToString());
		}


		/// <summary>
		/// Returns stuff whose structureId lies outside the decor range [StartDecor, EndDecor);
		/// GetGrassStuffList returns the items inside it, so together the two cover the whole list.
		/// </summary>
		public List<Stuff> GetStuffList()
		{
			List<Stuff> tempStuffList = new List<Stuff>();
			for (int i = 0; i < stuffList.Count; i++)
			{
				if ((stuffList[i].structureId < (int)Stuff.StuffID.StartDecor) || (stuffList[i].structureId >= (int)Stuff.StuffID.EndDecor))
				{
					tempStuffList.Add(stuffList[i]);
				}
			}
			return tempStuffList;
		}

		public List<Stuff> GetGrassStuffList()
		{
			List<Stuff> tempStuffList = new List<Stuff>();
			for (int i = 0; i < stuffList.Count; i++)
			{
				if ((stuffList[i].structureId >= (int)Stuff.StuffID.StartDecor) && (stuffList[i].structureId < (int)Stuff.StuffID.EndDecor))
				{
					tempStuffList.Add(stuffList[i]);
				}
			}
			return tempStuffList;
		}

        /// <summary>
        /// Location focus recorded when the home or event scene is entered, restored once the main
        /// scene is loaded again.
        /// </summary>
        int fromHomeLocationIndex = 0;
        /// <summary>
        /// Set when the home or event scene is loaded, so the next main scene load restores the
        /// location; it is cleared after that one restore.
        /// </summary>
        bool isFromeHomeLocation = false;
		/// <summary>
		/// Runs after every scene load. Returning to the main scene from home or event restores the
		/// saved location and frees unused assets; entering home or event stamps the time and marks
		/// the return. Both hide the splash screen and record the scene type.
		/// </summary>
		public void OnSceneLoaded(Scene thisScene, LoadSceneMode thisMode)
		{
			if (thisScene.name == "scene")
			{
				if (isFromeHomeLocation)
				{
                    TreasureNotifications.instance.RaiseNotification(false);
                    Resources.UnloadUnusedAssets();
                    LoadLocation(fromHomeLocationIndex);
					isFromeHomeLocation = false;                    
                }
                splashScreen.SetActiveness(false);
			}
			else if (thisScene.name == "homeLocation" || thisScene.name == "event_1")
			{
                dateTimeBeforeHome = DateTime.Now;
                isFromeHomeLocation = true;
				splashScreen.SetActiveness(false);
			}

            if (thisScene.name == "scene")
            { CurrentScene.sceneType = SceneType.Main; }
            else if (thisScene.name == "homeLocation")
            { CurrentScene.sceneType = SceneType.HomeLocation; }
            else if (thisScene.name == "event_1")
            { CurrentScene.sceneType = SceneType.Event_1; }
        }

        public void ShowSplashscreen(bool show)
        {
            splashScreen.SetActiveness(show);
        }

		/// <summary>
		/// to activate and register Discount
		/// </summary>
		public void LevelUnlocked()
		{
			// Activates the start sell-out only when the level at DISCOUNT_START_LOCATION_INDEX
			// has this activated value, then raises levelUnlocked, which runs SetUpEvent.
			if (gameLevels[DISCOUNT_START_LOCATION_INDEX].activated == 5)
			{
				DiscountController.instance.ActivateDiscount(Discount.DiscountType.startSellOut);
			}

			if(levelUnlocked != null)
				levelUnlocked(null, null);
		}

		/// <summary>
		/// Only forwards to greetingModalCollect subscribers; nothing happens when there are none.
		/// </summary>
		public void EmptyManagersWallets()
		{
			if (greetingModalCollect != null)
				greetingModalCollect();
		}

		/// <summary>
		/// None always counts as bought. Otherwise the answer is true when any item of the category
		/// other than the Trailer is purchased or placed.
		/// </summary>
		public bool IsStuffCategoryBought(Stuff.Category category)
		{
			if (category == Stuff.Category.None)
				return true;

			foreach (Stuff s in stuff.Values)
			{
				if (s.structureId == (int)Stuff.StuffID.Trailer)
					continue;
				if (s.category == category)
					if (s.purchased == Structures.PurchseStatus.purchased || s.purchased == Structures.PurchseStatus.placed)
						return true;
			}
			return false;
		}

		/// <summary>
		/// Adds a fixed friend entry whose stuff comes from UncleStuffLoad; it needs stuffList to
		/// be loaded already.
		/// </summary>
		private void CreateUncleFriend()
		{
			friends["uncle"] = new Friend("uncle", "uncle", 25, UncleStuffLoad("uncleStuff"),0,0);
		}


        /// <summary>
        /// Builds a friend's stuff from a saved layout, taking purchase state, quantity and
        /// positions from the file and the id, prices and category from stuffList at the same
        /// index. The file may not list more items than stuffList holds.
        /// </summary>
        public List<Stuff> UncleStuffLoad(string filename)
        {
            List<Stuff> listUnclesStuff = new List<Stuff>();
            string tempFileContent = MyUtils.GetTempFileContent(filename);

            JSONNode uncleStuffConf = JSON.Parse(tempFileContent);

            JSONArray stuffTemp = uncleStuffConf["stuffList"].AsArray;

            List<string> coordsI;
            List<string> coordsJ;

            int coordI = 0;
            int coordJ = 0;
            for (int st = 0; st < stuffTemp.Count; st++)
            {
                // Same pipe-separated coordinate format as StuffFullLoad, with the same
                // empty-string break.
                coordsI = stuffTemp[st]["coordI"].Value.Split('|').ToList();
                coordsJ = stuffTemp[st]["coordJ"].Value.Split('|').ToList();
                List<Structures.Position> pos = new List<Structures.Position>();

                for (int i = 0; i < coordsI.Count; i++)
                {
                    if (string.IsNullOrEmpty(stuffTemp[st]["coordI"].Value))
                    {
                        break;
                    }
                    if (int.TryParse(coordsI[i], out coordI))
                    {
                        int.TryParse(coordsJ[i], out coordJ);
                    }
                    else
                    {
                        Debug.LogError("Check stuffLoading");
                    }
                    pos.Add(new Structures.Position(coordI, coordJ));
                }

                Stuff tempStuff = new Stuff(stuffList[st].structureId,
                                    stuffList[st].price,
                                    stuffList[st].goldPrice,
                                    (Structures.PurchseStatus)stuffTemp[st]["purchased"].AsInt,
                                    pos,
                                    stuffTemp[st]["quantity"].AsInt,
                                    stuffList[st].category);
              
                listUnclesStuff.Add(tempStuff);
            }

            return listUnclesStuff;
        }

        /// <summary>
        /// Adapter so SetUpEvent can subscribe to levelUnlocked; the event arguments are ignored.
        /// </summary>
        private void SetUpEvent(object sender, Player.StringEventArgs e)
		{
			SetUpEvent();
		}

		/// <summary>
		/// Decides the oil event state from the end time saved in PlayerPrefs. It does nothing
		/// while an event is running, resumes an event that has not ended, restarts one a week
		/// after the last end, and otherwise shows the final modal once.
		/// </summary>
		private void SetUpEvent()
		{
            if (OilEvent.OilEventController.instance != null && OilEvent.OilEventController.instance.isActive)
            {
                return;
            }

			// A future end time means an event is still running, so its controller is created
			// without resetting the saved data.
			DateTime eventEndTime = PlayerPrefsSaves.GetDateTime("oilEventEndTime");
			if (eventEndTime > DateTime.Now)
			{
				ActivateEvent(false);
			}
			else if ((DateTime.Now - eventEndTime).TotalDays >= 7)
			{
				// The event restarts once seven days have passed since the end, but only after
				// level 2 is unlocked or the zero step has started.
				if (gameLevels[2].activated == 1 || Zero.Instance.step>0)
				{
					ActivateEvent(true);
				}
			}
			else
			{
				// Between the end and the seven-day mark, the final modal is shown once; the flag
				// is cleared again when the event restarts or is extended.
				if (!PlayerPrefsSaves.GetBool("oilEventFinalModalShowed"))
				{
					ShowModal(ModalName.OilEventFinalModal);
				}
			}
		}

		/// <summary>
		/// A restart clears the final-modal flag, sets an end time 24 hours ahead and removes the
		/// saved event level before creating the controller; a resume only creates the controller.
		/// </summary>
		private void ActivateEvent(bool isRestart)
		{
			if (isRestart)
			{
				PlayerPrefsSaves.SetBool("oilEventFinalModalShowed", false);
				PlayerPrefsSaves.SetDateTime("oilEventEndTime", DateTime.Now.AddHours(24));
				MyUtils.RemoveTempFile("EventLevel");
			}
			GameObject.Instantiate<GameObject>(Resources.Load<GameObject>("Event/EventController"));
		}

		/// <summary>
		/// Adds 24 hours to a running event's end time, or starts a new 24-hour window if it has
		/// ended, then creates or restarts the event controller.
		/// </summary>
		public void ExtendEvent()
		{
			DateTime eventEndTime = PlayerPrefsSaves.GetDateTime("oilEventEndTime");
			if (eventEndTime > DateTime.Now)
			{
				PlayerPrefsSaves.SetDateTime("oilEventEndTime", eventEndTime.AddHours(24));
				PlayerPrefsSaves.SetBool("oilEventFinalModalShowed", false);
			}
			else
			{
				PlayerPrefsSaves.SetDateTime("oilEventEndTime", DateTime.Now.AddHours(24));
				PlayerPrefsSaves.SetBool("oilEventFinalModalShowed", false);
			}

			if (OilEvent.OilEventController.instance == null)
				GameObject.Instantiate<GameObject>(Resources.Load<GameObject>("Event/EventController"));
			else
				OilEvent.OilEventController.instance.RestartEvent();
		}

		#region Gameplay JSON nodes

		/// <summary>
		/// Parsed temp trees kept from load to save, so each save changes the same nodes it read
		/// and keeps keys the code does not handle.
		/// </summary>
		private JSONNode gameLevelTempConf;
		private JSONNode managerTempConf;
		private JSONNode treasureTempConf;
		private JSONNode playerTempConf;
        private JSONNode stuffTempConf;

		#endregion

		/// <summary>
		/// Set at the end of OnEnable once start-up loading is done.
		/// </summary>
		public bool isEnabled = false;

        /// <summary>
        /// Time stamped on focus loss, on resume and on entering the home or event scene.
        /// </summary>
        public DateTime dateTimeBeforeHome;

        public bool CouldShowFullWalletModal;
    }
}
