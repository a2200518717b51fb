/*
 * Runs one persistent controller for a timed oil event. On Awake it loads static data and saved
 * progress from JSON, builds the businesses, managers and boosters, and credits income for the
 * time the player was away. After that it advances business timers and boosters every frame. Oil
 * and gas balances live here, while gold is delegated to the player; every balance change is
 * announced through ResourcesAmountChanged. A check that runs once per second raises the closing
 * alert and, when endTime passes, finishes the event. SaveData writes progress back into the
 * parsed temp JSON, so it depends on Awake having parsed it.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using Tapitalist;
using UnityEngine.SceneManagement;

namespace OilEvent
{
    public class OilEventController : MonoBehaviour
    {
        #region Constants
        public const int DAYS_BEFORE_EVENT = 7;
        public const int DURATUION_OF_EVENT_HOURS = 24;
        /// <summary>
        /// 30 * 60 = 1800 seconds; once secondsTillEndLeft drops to or below this, CheckEventTime
        /// raises the alert, and RestartEvent clears it only while more time than this remains.
        /// </summary>
        public const int ALERT_START_TIME_SECONDS = 30 * 60;
        /// <summary>
        /// The same name is passed to both the permanent and the temporary file readers in
        /// ParseData.
        /// </summary>
        public const string EVENT_FILE_NAME = "EventLevel";
        #endregion

        #region Variables
        /// <summary>
        /// ParseData replaces this list. Its order must match the JSON "Business" arrays, because
        /// SaveData writes back by index.
        /// </summary>
        [SerializeField] private List<OilEventBusiness> businessList;
        /// <summary>
        /// ParseManagers appends to this list without clearing it. SaveManagers writes back by
        /// position, so entry i must correspond to the i-th element of the temp "Managers" array.
        /// </summary>
        [SerializeField] private List<Manager> managersList;
        [SerializeField] private OilEventResources _eventResources;

        /// <summary>
        /// Set by the first instance to reach Awake; any later instance destroys itself.
        /// </summary>
        public static OilEventController instance { get; private set; }

        public Dictionary<Business.Name, OilEventBusiness> businessDict { get; private set; }
        public Dictionary<Manager.Name, Manager> managersDict { get; private set; }
        /// <summary>
        /// Holds one process per entry of businessList, in the same order. Duplicate instances
        /// leave it null.
        /// </summary>
        private List<OilEventBusinessProcess> businessProcess;

        private long _oilAmount;
        private long _gasAmount;
        /// <summary>
        /// Moment the player was last seen. It is loaded from the temp JSON, restamped when the app
        /// pauses, and used as the start of the offline-income span.
        /// </summary>
        private System.DateTime _lastDateTime;
        /// <summary>
        /// Loaded from PlayerPrefs in Awake and in RestartEvent. ChangeEndTime can override it in
        /// memory.
        /// </summary>
        private System.DateTime endTime;
        private bool _notFirstVisit;

        /// <summary>
        /// Keeps the alert from firing more than once per RestartEvent.
        /// </summary>
        private bool isAlertRaised;

        /// <summary>
        /// permNode holds read-only data. tempNode holds progress and is edited in place by
        /// SaveData before being written out.
        /// </summary>
        private SimpleJSON.JSONNode permNode;
        private SimpleJSON.JSONNode tempNode;

        public OilEventResources eventResources
        {
            get
            {
                return _eventResources;
            }
        }

        /// <summary>
        /// Carries which resource changed; gold changes arrive through the Player.GoldChanged
        /// handler.
        /// </summary>
        public event System.Action<ResourcesType> ResourcesAmountChanged;

        public static event System.Action eventActivated;
        public static event System.Action eventFinished;

        /// <summary>
        /// Receives true when the final stretch starts and false when a restart leaves more than
        /// ALERT_START_TIME_SECONDS.
        /// </summary>
        public static event System.Action<bool> oilEventAlertRaised;
        #endregion

        #region Properties
        /// <summary>
        /// Keeps no local copy and reads and writes the player's gold directly, so gold
        /// notifications come from Player.GoldChanged rather than from this setter.
        /// </summary>
        public int goldAmount
        {
            get
            {
                return GameLoader.Instance.player.Gold;
            }
            set
            {
                GameLoader.Instance.player.Gold = value;
            }
        }

        public long oilAmount
        {
            get
            {
                return _oilAmount;
            }
            set
            {
                _oilAmount = value;

                if(ResourcesAmountChanged != null)
                {
                    ResourcesAmountChanged(ResourcesType.Oil);
                }
            }
        }

        public long gasAmount
        {
            get
            {
                return _gasAmount;
            }
            set
            {
                _gasAmount = value;

                if (ResourcesAmountChanged != null)
                {
                    ResourcesAmountChanged(ResourcesType.Gas);
                }
            }
        }

        /// <summary>
        /// Goes negative after the end. The cast truncates toward zero, so with 0.9 s left the
        /// value is already 0 and isActive reports false.
        /// </summary>
        public long secondsTillEndLeft
        {
            get
            {
                return (long)(endTime - System.DateTime.Now).TotalSeconds;
            }
        }

        /// <summary>
        /// Every assignment is also persisted under "oilEventFirstVisit". A stored true means the
        /// event scene has been visited; the location button reads the same key to hide its arrow.
        /// </summary>
        private bool notFirstVisit
        {
            get
            {
                return _notFirstVisit;
            }
            set
            {
                _notFirstVisit = value;
                PlayerPrefsSaves.SetBool("oilEventFirstVisit", _notFirstVisit);
            }
        }

        public bool isActive
        {
            get
            {
                return secondsTillEndLeft > 0;
            }
        }
        #endregion

        #region Boosters vars
        public Booster booster2X { get; private set; }
        public Booster boosterPercent { get; private set; }
        public Booster booster300Percents { get; private set; }
        #endregion

        #region MonoMethods
        /// <summary>
        /// The first instance becomes the singleton, survives scene loads and subscribes to gold
        /// and scene events. A duplicate is destroyed and returns before loading anything.
        /// </summary>
        void Awake()
        {
            if(instance == null)
            {
                instance = this;
                DontDestroyOnLoad(gameObject);
                SubscribeToEvents();
                SceneManager.sceneLoaded += OnSceneLoaded;
            }
            else if(instance != null && instance != this)
            {
                Destroy(this.gameObject);
                return;
            }

            endTime = PlayerPrefsSaves.GetDateTime("oilEventEndTime");
            _notFirstVisit = PlayerPrefsSaves.GetBool("oilEventFirstVisit");
            // The order matters. ParseData fills businessList, businessDict, the boosters and
            // _lastDateTime; SetBusinessProcess needs the list and that time; the stock exchange
            // pass needs the dictionary; and the offline calculation needs both the processes and
            // the booster timers.
            ParseData();
            SetBusinessProcess();
            CreateStockExchangeLevels();
            CalculateGatheredResources();
        }

        void Start()
        {
            RestartEvent();
        }

        /// <summary>
        /// Re-reads the end time and resets the alert state, then notifies eventActivated listeners
        /// (the location button refreshes its bar span from this). The IsInvoking guard means
        /// repeated calls never schedule the once-per-second check twice.
        /// </summary>
        public void RestartEvent()
        {
            endTime = PlayerPrefsSaves.GetDateTime("oilEventEndTime");
            isAlertRaised = false;

            if (oilEventAlertRaised != null && secondsTillEndLeft > ALERT_START_TIME_SECONDS)
            {
                oilEventAlertRaised(false);
            }

            if (eventActivated != null)
            {
                eventActivated();
            }

            if (!IsInvoking("CheckEventTime"))
            {
                // A zero delay makes the first check run right away, so an event that has already
                // expired finishes on the first tick.
                InvokeRepeating("CheckEventTime", 0, 1);
            }
        }

        /// <summary>
        /// The alert fires once when the event is within ALERT_START_TIME_SECONDS of its end. After
        /// expiry the check raises eventFinished, shows the final modal and cancels itself; only
        /// RestartEvent schedules it again.
        /// </summary>
        private void CheckEventTime()
        {
            if(!isAlertRaised && secondsTillEndLeft <= ALERT_START_TIME_SECONDS)
            {
                isAlertRaised = true;

                if(oilEventAlertRaised != null)
                {
                    oilEventAlertRaised(true);
                }
            }
            if (!isActive)
            {
                if (eventFinished != null)
                {
                    eventFinished();
                }
                CallFinalMenu();
                CancelInvoke("CheckEventTime");
            }
        }

        /// <summary>
        /// Inside the Event_1 scene the modal goes through the event's own menu controller;
        /// anywhere else it goes through GameLoader.
        /// </summary>
        private void CallFinalMenu()
        {
            if (CurrentScene.sceneType == SceneType.Event_1)
            {
                OilEventMenusController.instance.ShowModal(ModalName.OilEventFinalModal);
            }
            else
            {
                GameLoader.Instance.ShowModal(ModalName.OilEventFinalModal);
            }
        }

        private void SubscribeToEvents()
        {
            Player.GoldChanged += GoldChanged;
        }

        /// <summary>
        /// Forwards player gold changes to ResourcesAmountChanged as ResourcesType.Gold.
        /// </summary>
        private void GoldChanged(object sender, System.EventArgs e)
        {
            if(ResourcesAmountChanged != null)
            {
                ResourcesAmountChanged(ResourcesType.Gold);
            }
        }

        /// <summary>
        /// Credits offline income by splitting the time since _lastDateTime into booster-weighted
        /// segments, letting each business process reward itself for that span, and then running
        /// the boosters down by the same span.
        /// </summary>
        private void CalculateGatheredResources()
        {
            double lastSeenSeconds = MyUtils.ToUnixTime(_lastDateTime);

            List<TimePassedCoeff> timeCoeffList = CalculatePassedTimeCoeff(lastSeenSeconds);
            double secondsPassed = MyUtils.ToUnixTime(System.DateTime.Now) - lastSeenSeconds;

            foreach (OilEventBusinessProcess busProcess in businessProcess)
            {
                busProcess.GetRewardForPassedTime(timeCoeffList, secondsPassed);
            }

            // The boosters are advanced only after CalculatePassedTimeCoeff has read their
            // remaining timers. Reversing the order would build the segments from timers that had
            // already been reduced.
            booster2X.AfterPeriod((long)(System.DateTime.Now - _lastDateTime).TotalSeconds);
            boosterPercent.AfterPeriod((long)(System.DateTime.Now - _lastDateTime).TotalSeconds);
            booster300Percents.AfterPeriod((long)(System.DateTime.Now - _lastDateTime).TotalSeconds);
        }
        #endregion

        #region ParseBusinesses
        /// <summary>
        /// Reads the permanent data and the saved progress, then builds businesses, managers and
        /// boosters from them.
        /// </summary>
        private void ParseData()
        {
            businessList = new List<OilEventBusiness>();

            string permContent = MyUtils.GetPermFileContent(EVENT_FILE_NAME);
            string tempContent = MyUtils.GetTempFileContent(EVENT_FILE_NAME);

            permNode = JSON.Parse(permContent);
            tempNode = JSON.Parse(tempContent);

            // When LastDateTime is missing or unparseable, the current time is used, so no offline
            // time gets credited.
            if(!System.DateTime.TryParse(tempNode["LastDateTime"][0].Value, out _lastDateTime))
            {
                _lastDateTime = System.DateTime.Now;
            }

            SimpleJSON.JSONNode oilAndGasRes = tempNode["Resources"];
            _oilAmount = oilAndGasRes["oil"].AsLong;
            _gasAmount = oilAndGasRes["gas"].AsLong;

            SimpleJSON.JSONNode busPermNode = permNode["Business"];
            SimpleJSON.JSONNode busTempNode = tempNode["Business"];

            // Permanent and temp business entries are paired by index, so both arrays must list
            // businesses in the same order.
            for (int i = 0; i < busPermNode.Count; i++)
            {
                OilEventBusiness tempBusiness = new OilEventBusiness(
                    -1,
                    MyUtils.StrToEnum<Business.Name>(busPermNode[i]["name"].Value),
                    busPermNode[i]["number"].AsInt,

                    (Business.State)busTempNode[i]["state"].AsInt,

                    busPermNode[i]["upgradingLevelsCount"].AsInt,
                    busPermNode[i]["openingPriceBacks"].AsLong,
                    10,
                    busTempNode[i]["backsPaid"].AsInt,
                    busTempNode[i]["goldPaid"].AsInt,

                    busPermNode[i]["firstProfit"].AsLong,
                    busPermNode[i]["deltaProfitPercents"].AsInt,

                    busPermNode[i]["firstUpgradePrice"].AsLong,
                    busPermNode[i]["deltaUpgradePercents"].AsInt,
                    busPermNode[i]["upgradeGoldPrice"].AsInt,
                    busPermNode[i]["accProfitGold"].AsInt,
                    30,
                    busPermNode[i]["activationTime"].AsInt,
                    busPermNode[i]["waitingTimeForProfit"].AsFloat,

                    busTempNode[i]["currentLevel"].AsInt,
                    busTempNode[i]["moneyCurrentLevel"].AsLong,
                    busTempNode[i]["timer"].AsFloat,
                    busTempNode[i]["hide"].AsInt,
                    busTempNode[i]["tapped"].AsInt,
                    busTempNode[i]["stuffGoldPaid"].AsInt,
                    (Stuff.Category)busPermNode[i]["stuffCategory"].AsInt);

                businessList.Add(tempBusiness);
            }

            // The dictionary has to exist before ParseManagers, which writes manager names into
            // it.
            CreateBusinessDictionary();

            ParseManagers(permNode, tempNode);
            ParseBoosters(tempNode);
        }

        /// <summary>
        /// Builds each manager from paired permanent and temp entries. It then records the
        /// attachment both on the manager and on the business it runs.
        /// </summary>
        private void ParseManagers(JSONNode permNode, JSONNode tempNode)
        {
            JSONNode managersPermNode = permNode["Managers"];
            JSONNode managersTempNode = tempNode["Managers"];

            managersDict = new Dictionary<Manager.Name, Manager>();
            for (int i = 0; i < managersPermNode.Count; i++)
            {
                Manager manager = new Manager(
                    MyUtils.StrToEnum<Manager.Name>(managersPermNode[i]["name"].Value),
                    managersPermNode[i]["number"].AsInt,
                    managersPermNode[i]["category"].AsInt,
                    long.Parse(managersPermNode[i]["capacity"].Value),
                    long.Parse(managersPermNode[i]["price"].Value),
                    managersPermNode[i]["priceGold"].AsInt,
                    long.Parse(managersTempNode[i]["money"].Value),
                    managersTempNode[i]["purchased"].AsInt);

                // "none" marks an unattached manager; SaveManagers writes the same sentinel.
                string attachedBizName = managersTempNode[i]["business"].Value;
                if (attachedBizName != "none")
                {
                    manager.businessName = MyUtils.StrToEnum<Business.Name>(attachedBizName);
                }

                // The base capacity is scaled by the purchase count. For example, capacity 500
                // with purchased 3 becomes 1500, while a count of 0 or 1 keeps 500.
                if (manager.purchased > 1)
                {
                    manager.capacity *= manager.purchased;
                }

                // Dictionary.Add throws on a duplicate manager name.
                managersDict.Add(manager.name, manager);
                managersList.Add(manager);

                if (manager.IsAttachedToBizz)
                {
                    Debug.Log(manager.businessName);
                    // The indexer throws KeyNotFoundException if the attached business was not
                    // parsed.
                    businessDict[manager.businessName].managerName = manager.name;
                }
            }
        }

        /// <summary>
        /// Counts and timers come from the temp JSON. The "Reward" keys feed boosterPercent and the
        /// "Purse" keys feed booster300Percents, a mapping that SaveBoosters mirrors.
        /// </summary>
        private void ParseBoosters(JSONNode tempNode)
        {
            JSONNode boosterData = tempNode["Boosters"];
            int booster2XCount = boosterData["booster2XCount"].AsInt;
            float booster2XTimer = boosterData["booster2XTimer"].AsFloat;
            float boosterRewardTimer = boosterData["boosterRewardTimer"].AsFloat;
            int boosterRewardCount = boosterData["boosterRewardCount"].AsInt;
            float boosterPurseTimer = boosterData["boosterPurseTimer"].AsFloat;
            int boosterPurseCount = boosterData["boosterPurseCount"].AsInt;

            this.booster2X = new Booster2X(booster2XCount, booster2XTimer, 
                10, 240f, Booster.BoosterType.BoosterAcceleration);
            this.boosterPercent = new BoosterPercents(boosterRewardCount, boosterRewardTimer, 
                10, 240f, Booster.BoosterType.Booster100Percents);
            this.booster300Percents = new Booster300Percents(boosterPurseCount, boosterPurseTimer, 
                30, 1200f, Booster.BoosterType.Booster300Percents);
        }

        /// <summary>
        /// Rewrites every stock exchange level as a multiple of the level-0 reward: a base of 50
        /// gives 50, 100, 150 and so on. It runs on freshly parsed data, so the multiples do not
        /// compound. It throws if the business is missing or has no levels.
        /// </summary>
        private void CreateStockExchangeLevels()
        {
            OilEventBusiness stockExchange = businessDict[Business.Name.StockExchange];
            long income = stockExchange.levels[0].reward;

            for (int i = 0; i < stockExchange.levels.Length; i++)
            {
                stockExchange.levels[i].reward = (i + 1) * income;
            }
        }

        private void CreateBusinessDictionary()
        {
            // Add throws if two businesses share a name.
            businessDict = new Dictionary<Business.Name, OilEventBusiness>();
            foreach(OilEventBusiness bus in businessList)
            {
                businessDict.Add(bus.name, bus);
            }
        }

        private void SetBusinessProcess()
        {
            businessProcess = new List<OilEventBusinessProcess>();
            for (int i = 0; i < businessList.Count; i++)
            {
                // Each process receives the last-seen time when it is constructed.
                businessProcess.Add(new OilEventBusinessProcess(businessList[i], _lastDateTime));
            }
        }
        #endregion

        /// <summary>
        /// Edits tempNode in place and then writes the whole tree. LastDateTime is stored as
        /// DateTime.ToString text, which ParseData reads back with TryParse.
        /// </summary>
        public void SaveData()
        {
            tempNode["LastDateTime"][0] = System.DateTime.Now.ToString();
            tempNode["Resources"]["oil"] = _oilAmount;
            tempNode["Resources"]["gas"] = _gasAmount;

            for (int i = 0; i < businessList.Count; i++)
            {
                tempNode["Business"][i]["state"] = (int)businessList[i].state;
                tempNode["Business"][i]["currentLevel"] = businessList[i].currentLevel;
                tempNode["Business"][i]["backsPaid"] = businessList[i].backsPaid;
                tempNode["Business"][i]["goldPaid"] = businessList[i].goldPaid;
                tempNode["Business"][i]["moneyCurrentLevel"] = businessList[i].moneyCurrentLevel;
                tempNode["Business"][i]["timer"] = businessList[i].timer;
                tempNode["Business"][i]["manager"] = businessList[i].HasManager ? businessList[i].managerName.ToString() : "none";
                tempNode["Business"][i]["hide"] = businessList[i].hidePanel;
                tempNode["Business"][i]["tapped"] = businessList[i].tapped;
                tempNode["Business"][i]["stuffGoldPaid"] = businessList[i].stuffGoldPaid;
            }

            SaveManagers();
            SaveBoosters();

            // Overwrites any existing file at this path.
            System.IO.File.WriteAllText(Application.persistentDataPath + "/EventLevelTemp", tempNode.ToString());
        }

        private void SaveManagers()
        {
            for (int i = 0; i < managersList.Count; i++)
            {
                Manager manager = managersList[i];
                // Money is saved as a string to match the long.Parse used when loading.
                tempNode["Managers"][i]["money"].Value = manager.moneyBox.ToString();
                tempNode["Managers"][i]["purchased"].AsInt = manager.purchased;
                tempNode["Managers"][i]["business"].Value = manager.IsAttachedToBizz ? manager.businessName.ToString() : "none";
            }
        }

        /// <summary>
        /// Writes each booster's count and remaining timer under the same keys ParseBoosters reads.
        /// </summary>
        private void SaveBoosters()
        {
            tempNode["Boosters"]["booster2XCount"].AsInt = booster2X.Count;
            tempNode["Boosters"]["booster2XTimer"].AsFloat = booster2X.Timer;

            tempNode["Boosters"]["boosterRewardCount"].AsInt = boosterPercent.Count;
            tempNode["Boosters"]["boosterRewardTimer"].AsFloat = boosterPercent.Timer;

            tempNode["Boosters"]["boosterPurseCount"].AsInt = booster300Percents.Count;
            tempNode["Boosters"]["boosterPurseTimer"].AsFloat = booster300Percents.Timer;
        }

        #region UpdateBusinessesTimers
        void Update()
        {
            BusinesessUpdate();
            BoosterUpdate();
        }

        /// <summary>
        /// Pausing records the time. Resuming credits income for the gap through the same path used
        /// at startup.
        /// </summary>
        void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                _lastDateTime = System.DateTime.Now;
            }
            else
            {
                CalculateGatheredResources();
            }
        }

        void BoosterUpdate()
        {
            booster2X.Update();
            boosterPercent.Update();
            booster300Percents.Update();
        }

        /// <summary>
        /// 0 selects booster2X, 1 selects boosterPercent and 2 selects booster300Percents; any
        /// other value does nothing.
        /// </summary>
        public void BuyBooster(int boosterType, bool isIapPurchase)
        {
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
        /// Advances each business process by the frame's delta time.
        /// </summary>
        void BusinesessUpdate()
        {
            for (int i = 0; i < businessProcess.Count; i++)
            {
                businessProcess[i].UpdateTimer(Time.deltaTime);
            }
        }

        private void CheckBusinesses()
        {
            for (int i = 0; i < businessProcess.Count; i++)
            {
                businessProcess[i].CheckTimer();
            }
        }

        /// <summary>
        /// OilPump and GasPump both draw on oil, while StockExchange draws on gas. Any other
        /// business logs an error and returns 0.
        /// </summary>
        public long GetBusinessResource(Business.Name busName)
        {
            if (busName == Business.Name.OilPump
                || busName == Business.Name.GasPump)
            {
                return oilAmount;
            }
            else if (busName == Business.Name.StockExchange)
            {
                return gasAmount;
            }
            else
            {
                Debug.LogError("No such event business");
                return 0;
            }
        }

        /// <summary>
        /// Uses the same business-to-resource mapping as GetBusinessResource.
        /// </summary>
        public void ReduceBusinessResource(Business.Name busName, long reduceAmount)
        {
            if (busName == Business.Name.OilPump
                || busName == Business.Name.GasPump)
            {
                oilAmount -= reduceAmount;
            }
            else if (busName == Business.Name.StockExchange)
            {
                gasAmount -= reduceAmount;
            }
            else
            {
                Debug.LogError("No such event business");
            }
        }

        /// <summary>
        /// OilyGuy maps to oil, Stonefeller to gas and MrMocker to the player's gold; any other
        /// manager logs an error and returns 0.
        /// </summary>
        public long GetManagerResource(Manager.Name managerName)
        {
            if (managerName == Manager.Name.OilyGuy)
            {
                return oilAmount;
            }
            else if (managerName == Manager.Name.Stonefeller)
            {
                return gasAmount;
            }
            else if (managerName == Manager.Name.MrMocker)
            {
                return goldAmount;
            }
            else
            {
                Debug.LogError("No such event manager");
                return 0;
            }
        }

        public void ReduceManagerResource(Manager.Name managerName, long reduceAmount)
        {
            if (managerName == Manager.Name.OilyGuy)
            {
                oilAmount -= reduceAmount;
            }
            else if (managerName == Manager.Name.Stonefeller)
            {
                gasAmount -= reduceAmount;
            }
            else if (managerName == Manager.Name.MrMocker)
            {
                // The amount is narrowed to int because the player's gold is an int.
                goldAmount -= (int)reduceAmount;
            }
            else
            {
                Debug.LogError("No such event manager");
            }
        }
        #endregion

        /// <summary>
        /// Each load of "event_1" resets the camera position. Only the first visit ever stores the
        /// visited flag and sends the analytics event.
        /// </summary>
        private void OnSceneLoaded(Scene thisScene, LoadSceneMode thisMode)
        {
            if(thisScene.name == "event_1")
            {
                if (!notFirstVisit)
                {
                    notFirstVisit = true;

                    GameAnalytics.Instance.SendOilEventFirstVisit();
                }
                Camera.main.transform.position = new Vector3(0, 0, -10);
            }
        }

        #region Utils
        /// <summary>
        /// Splits the elapsed time into segments, each with an income coefficient, a multiplier and
        /// a duration. For example, with 1000 s elapsed, the 100% timer at 300, the 300% timer at 0
        /// and 2X at 100, the result is (1.5, 2, 100), (1.5, 1, 200) and (1.0, 1, 700), which
        /// together cover all 1000 s.
        /// </summary>
        List<TimePassedCoeff> CalculatePassedTimeCoeff(double lastSeen)
        {
            double timeLeft = MyUtils.ToUnixTime(System.DateTime.Now) - lastSeen;

            double leftTime100Percent = GameLoader.GetMinDouble(boosterPercent.Timer, timeLeft);
            double leftTime300Percent = GameLoader.GetMinDouble(booster300Percents.Timer, timeLeft);
            double leftTime2X = GameLoader.GetMinDouble(booster2X.Timer, timeLeft);

            List<TimePassedCoeff> timeCoeffList = new List<TimePassedCoeff>();

            double minTime = GameLoader.GetMinDouble(leftTime100Percent, leftTime300Percent);
            // While both percent boosters overlap, that span earns 5.5. The -1 floor ensures that
            // a booster which runs out here fails the later > 0 checks.
            if (leftTime100Percent > 0 && leftTime300Percent > 0)
            {
                timeLeft -= minTime;
                leftTime100Percent = GameLoader.GetMaxDouble(-1, leftTime100Percent - minTime);
                leftTime300Percent = GameLoader.GetMaxDouble(-1, leftTime300Percent - minTime);

                CalculateBoosterCoeffs(5.5f, ref timeCoeffList, ref minTime, ref leftTime2X);
            }

            if (leftTime100Percent > 0)
            {
                timeLeft -= leftTime100Percent;
                CalculateBoosterCoeffs(1.5f, ref timeCoeffList, ref leftTime100Percent, ref leftTime2X);
            }

            if (leftTime300Percent > 0)
            {
                timeLeft -= leftTime300Percent;
                CalculateBoosterCoeffs(4.0f, ref timeCoeffList, ref leftTime300Percent, ref leftTime2X);
            }

            // Any doubling time not already used up by the booster segments earns the base
            // coefficient times 2.
            if (leftTime2X > 0)
            {
                timeLeft -= leftTime2X;

                timeCoeffList.Add(new TimePassedCoeff());
                timeCoeffList[timeCoeffList.Count - 1].Initialize(1.0f, 2, (float)leftTime2X);
            }

            // Whatever time remains after every booster segment earns base income.
            if (timeLeft > 0)
            {
                timeCoeffList.Add(new TimePassedCoeff());
                timeCoeffList[timeCoeffList.Count - 1].Initialize(1.0f, 1, (float)timeLeft);
            }

            return timeCoeffList;
        }

        /// <summary>
        /// Divides one booster's span into a part that overlaps the 2X timer (multiplier 2) and a
        /// remainder (multiplier 1). Because doubleTimer is passed by ref and consumed, later
        /// boosters cannot reuse the same doubled time.
        /// </summary>
        private void CalculateBoosterCoeffs(float incomeCoeff, ref List<TimePassedCoeff> coeffList, ref double boosterTimer, ref double doubleTimer)
        {
            if (doubleTimer > 0)
            {
                double minTime = GameLoader.GetMinDouble(boosterTimer, doubleTimer);
                boosterTimer = GameLoader.GetMaxDouble(-1, boosterTimer - minTime);
                doubleTimer = GameLoader.GetMaxDouble(-1, doubleTimer - minTime);

                coeffList.Add(new TimePassedCoeff());
                coeffList[coeffList.Count - 1].Initialize(incomeCoeff, 2, (float)minTime);
            }

            if (boosterTimer > 0)
            {
                coeffList.Add(new TimePassedCoeff());
                coeffList[coeffList.Count - 1].Initialize(incomeCoeff, 1, (float)boosterTimer);
            }
        }
        #endregion

        /// <summary>
        /// Duplicate instances reach this too. Removing handlers they never added has no effect,
        /// and their businessProcess is null, which the check below handles.
        /// </summary>
        public void OnDestroy()
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
            Player.GoldChanged -= GoldChanged;

            if(businessProcess != null)
            {
                foreach (OilEventBusinessProcess busProcess in businessProcess)
                {
                    busProcess.Dispose();
                }
            }
        }

        /// <summary>
        /// This sets the value in memory only. RestartEvent reloads endTime from PlayerPrefs and
        /// replaces it.
        /// </summary>
        public void ChangeEndTime(System.DateTime newEndTime)
        {
            endTime = newEndTime;
        }

        /// <summary>
        /// Identifies which balance ResourcesAmountChanged is reporting.
        /// </summary>
        public enum ResourcesType
        {
            Oil,
            Gas,
            Gold
        }
    }
}
