/*
 * Holds the data of one business: its tile position, state, prices, timing, manager link and a
 * level table. The constructor builds that table by compounding the first profit and the first
 * upgrade price. A BusinessProcess registers itself through SetBusinessProcess and runs the timer
 * during play. AfterPeriod settles the timer against a block of elapsed seconds: it pays into the
 * manager's money box or into moneyCurrentLevel, and it promotes a finished Building to Level1.
 * Prices read through properties are adjusted while the tutorial is at an early step, and resource
 * paths are built from gameLevel, name and state.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Tapitalist
{
    /// <summary>
    /// Бизнес является основной структурой всей игры. Все что есть это бизнесы, у которых есть подкатегории, св-ва характеризующие их и тд.
    /// </summary>
    [Serializable]
    public class Business
    {
        // Значения пронумерованы в порядке от 0 до max от левого угла к правому и от нижней строки бизнесов к верхней
        // начальная матрица бизнесов 4х4
        // после завершения первого уровня создается еще одна матрица 4х4, объединенная с предыдущей получаем 8х4
        // матрицы материков:0 - 3х4 1 - 2х4 2 - 3x6 3 - 2х6
        public enum Name
        {
            Hotdog,
            Donuts,
            Burgers,
            CoffeeHouse,
            Pizzeria,
            Sushi,
            CarPress,
            CarWash,
            AutoRepair,
            GasStation,
            AutoDealer,
            Taxi,
            Basketball,
            Hockey,
            Baseball,
            Football,
            Rugby,
            Formula_1,
            Bar,
            Pool,
            PrivateDetective,
            GunShop,
            Casino,
            Cabaret,
            SpyOffice,
            HackersAcademy,
            MilitaryBase,
            SpaceProgramm,
            SecretLab,
            /// <summary>
            /// The explicit 29 continues the run from Hotdog = 0 to SecretLab = 28, and the four
            /// entries after it are negative, outside that index range.
            /// </summary>
            RocketRange = 29,
            OilPump = -10,
            GasPump = -11,
            StockExchange = -12,
            OilTruck = -13
        }

        /// <summary>
        /// The declaration order is relied on. Code compares states with &gt;= Level1, AfterPeriod
        /// moves Building to Level1 by adding one to the numeric value, and GetResourcePath uses
        /// the value minus one, so Building maps to index 0 and NotActive to -1.
        /// </summary>
        public enum State
        {
            NotActive,
            Building,
            Level1,
            Level2,
            Level3,
            LastLevel
        }

        /// <summary>
        /// Gold opening price that openingPriceGold reports, whatever the stored price, while the
        /// tutorial has not passed its Zero step.
        /// </summary>
        private const int TUTORIAL_OPENING_PRICE = 22;


        public int gameLevel;
        public Name name;
        public int number; 
        [SerializeField]
        private State _state;
        public int upgradingLevelsCount;

        public State state
        {
            get { return _state; }
            set { _state = value; }
        }
        /// <summary>
        /// Set only by the constructor.
        /// </summary>
        public readonly int upgradeGoldPrice;
        private long _openingPriceBacks;
        private int _openingPriceGold;

        /// <summary>
        /// The setter stores the raw price. The getter halves it with integer division while a
        /// tutorial exists and is at or before FirstBuy, so a stored 1001 then reads as 500.
        /// </summary>
        public long openingPriceBacks
        {
            get {
                if (TutorialManager.Instance != null && TutorialManager.Instance.Step <= TutorialManager.TutorialStep.FirstBuy) {
                    return _openingPriceBacks / 2;
                }
                return _openingPriceBacks;
            }
            set { _openingPriceBacks = value; }
        }
        /// <summary>
        /// Returns TUTORIAL_OPENING_PRICE while the tutorial step is Zero or earlier. Unlike
        /// openingPriceBacks, it reads TutorialManager.Instance with no null check, so it requires
        /// an instance.
        /// </summary>
        public int openingPriceGold
        {
            get {
                if (TutorialManager.Instance.Step <= TutorialManager.TutorialStep.Zero)
                {
                    return TUTORIAL_OPENING_PRICE;
                }
                return _openingPriceGold;
            }

            set { _openingPriceGold = value; }
        }
        public int backsPaid; // сколько всего было оплачено баксами, чтобы посчитать возможный рефанд при ресетке
        public int goldPaid;  // сколько всего было оплачено золотом, чтобы посчитать возможный рефанд при ресетке
        public long firstProfit;
        /// <summary>
        /// Percent growth applied to profit from one level to the next in the constructor;
        /// deltaUpgradePercents does the same for the upgrade price.
        /// </summary>
        public int deltaProfitPercents;
        public long firstUpgradePrice;
        public int deltaUpgradePercents;
        public int accelerateProfitGold;
        public int accelerateDevelopmentGold;
        public int activationTime;
        /// <summary>
        /// Length of one profit cycle, in the same units as timer. AfterPeriod counts cycles with
        /// it, and BusinessProcess restarts timer from it, halved under the 2X booster.
        /// </summary>
        public float waitingTimeForProfit;
        /// <summary>
        /// Index into levels. Every reward lookup reads levels[currentLevel], so it must stay below
        /// upgradingLevelsCount.
        /// </summary>
        public int currentLevel;
        /// <summary>
        /// Receives one level reward from AfterPeriod when a cycle ends for a business without a
        /// manager.
        /// </summary>
        public long moneyCurrentLevel;

        /// <summary>
        /// Seconds left in the current cycle or building phase; 0 means nothing is running, and
        /// AfterPeriod then returns at once.
        /// </summary>
        public float timer;

        public int hidePanel;

        public int tapped;

        public int stuffGoldPaid; // Золото уже потачено на стафф
        private const int GAME_LEVEL_WITHOUT_UPGRADES = 4;

        private bool hasManager;

        /// <summary>
        /// False only for businesses on game level 4; every other level allows upgrades.
        /// </summary>
        public bool isCanBeUpgraded
        {
            get { return !(gameLevel == GAME_LEVEL_WITHOUT_UPGRADES); }
        }

        public bool HasManager
        {
            get { return hasManager; }
        }

        private Manager.Name _managerName;
        /// <summary>
        /// Setting a manager name also marks the business as managed. RemoveRelationWithManager
        /// clears only the flag, so the old name is still returned afterwards.
        /// </summary>
        public Manager.Name managerName
        {
            get { return _managerName; }
            set { hasManager = true; _managerName = value; }
        }

        public Stuff.Category stuffCategory;

        private BusinessProcess _businessProcess;

        public void RemoveRelationWithManager()
        {
            hasManager = false;
        }

        public BusinessProcess businessProcess {
            get { return _businessProcess; }
        }

        /// <summary>
        /// Not serialized, so the constructor rebuilds it from the first values and growth percents
        /// instead of loading it.
        /// </summary>
        [NonSerialized]
        public Level[] levels;

        /// <summary>
        /// Assignments go through the property setters, so the raw opening prices are stored
        /// without any tutorial adjustment.
        /// </summary>
        public Business(int gameLevel, Name name, int number, State state, int upgradingLevelsCount, 
            long openingPriceBacks, int openingPriceGold, int backsPaid, int goldPaid,
            long firstProfit, int deltaProfitPercents,
            long firstUpgradePrice, int deltaUpgradePercents,
            int upgradeGoldPrice, int accProfitGold, int accDevGold,
            int activationTime, float waitingTimeForProfit,
            int currentLevel, long moneyCurrentLevel, float timer, int hidePanel, int tapped, int stuffGoldPaid,
            Stuff.Category stuffCategory
            )
        {
            this.gameLevel = gameLevel;
            this.name = name;
            this.number = number;
            this.state = state;
            this.upgradingLevelsCount = upgradingLevelsCount;
            this.openingPriceBacks = openingPriceBacks;
            this.openingPriceGold = openingPriceGold;
            this.backsPaid = backsPaid;
            this.goldPaid = goldPaid;
            this.firstProfit = firstProfit;
            this.deltaProfitPercents = deltaProfitPercents;
            this.firstUpgradePrice = firstUpgradePrice;
            this.deltaUpgradePercents = deltaUpgradePercents;
            this.upgradeGoldPrice = upgradeGoldPrice;
            this.accelerateProfitGold = accProfitGold;
            this.accelerateDevelopmentGold = accDevGold;
            this.activationTime = activationTime;
            this.waitingTimeForProfit = waitingTimeForProfit;
            this.currentLevel = currentLevel;
            this.moneyCurrentLevel = moneyCurrentLevel;
            this.timer = timer;
            this.hidePanel = hidePanel;
            this.tapped = tapped;
            this.stuffGoldPaid = stuffGoldPaid;
            this.stuffCategory = stuffCategory;

            // Compounds in double and truncates each entry to long. With firstUpgradePrice 100 and
            // deltaUpgradePercents 10 the prices are 100, 110, 121, 133 (from 133.1), while the
            // running value keeps its fraction.
            double profit = firstProfit;
            double upPrice = firstUpgradePrice;
            levels = new Level[upgradingLevelsCount];
            for (int i = 0; i < levels.Length; i++)
            {
                levels[i] = new Level(( long )upPrice, ( long )profit);
                upPrice = upPrice + upPrice * deltaUpgradePercents / 100;
                profit = profit + profit * deltaProfitPercents / 100;
            }
        }

        public override string ToString()
        {
            return String.Format("[Business]: name {0}, state {1}, manager {2}", name, state, managerName);
        }

        /// <summary>
        /// Applies timePassed seconds in one step. A timer that outlasts timePassed is only
        /// reduced; otherwise the cycle ends and pays out.
        /// </summary>
        public void AfterPeriod(long timePassed)
        {
            if (this.timer == 0) {
                return;
            }
            if (timePassed > this.timer) {
                if (this.HasManager) {
                    // Counts the whole cycles in timePassed and pays each one into the manager's
                    // money box, capped at its capacity. With waitingTimeForProfit 10 and
                    // timePassed 25, rewardCount is 2 and the timer becomes 10 - 5 = 5, the rest
                    // of the third cycle. If no whole cycle fits, the timer is left unchanged.
                    int rewardCount = (int)Mathf.Abs(timePassed / waitingTimeForProfit);
                    long reward = rewardCount * levels[currentLevel].reward;
                    GameLoader.Instance.managers[managerName].moneyBox += reward;
                    GameLoader.Instance.managers[managerName].moneyBox = Math.Min(GameLoader.Instance.managers[managerName].capacity,
                        GameLoader.Instance.managers[managerName].moneyBox);
                    if (rewardCount > 0) {
                        this.timer = waitingTimeForProfit - Mathf.Abs(timePassed - rewardCount * waitingTimeForProfit);
                    }
                } else {
                    // Without a manager only one reward is credited, however long the gap, and the
                    // timer is then stopped at 0.
                    if (this.state >= State.Level1) {
                        this.moneyCurrentLevel += levels[currentLevel].reward;
                    }
                    // Finishing construction advances Building to Level1. The wrapper is asked to
                    // show the new state only when a loader and a wrapper exist and the active
                    // scene is not homeLocation.
                    if (state == State.Building)
                    {
                        state = (State)((int)state + 1);
                        if (GameLoader.Instance == null || 
                            GameLoader.Instance.busRetrieverScript.GetBusinessWrapperByName(this.name) == null ||
                             UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "homeLocation")
                        {
                            this.timer = 0;
                            return;
                        }
                        GameLoader.Instance.busRetrieverScript.GetBusinessWrapperByName(this.name).ActivateState(this.state, true, false, false);
                    }
                    this.timer = 0;
                }
            } else {
                this.timer -= timePassed;
            }
        }

        /// <summary>
        /// Builds Location{gameLevel + 1}/{name}/{stateIndex}; for gameLevel 0, Hotdog and index 2
        /// that is Location1/Hotdog/2.
        /// </summary>
        public string GetResourcePath(int stateIndex)
        {
            return "Location" + ( gameLevel + 1 ).ToString() + "/" + name + "/" + ( stateIndex ).ToString();
        }

        public void SetBusinessProcess(BusinessProcess businessProcess) {
            this._businessProcess = businessProcess;
        }

        /// <summary>
        /// Uses the state value minus one, so Building gives index 0, Level1 index 1 and NotActive
        /// -1.
        /// </summary>
        public string GetResourcePath()
        {
            return GetResourcePath(( int )state - 1);
        }
    }
}
