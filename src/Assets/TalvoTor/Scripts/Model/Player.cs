/*
 * Holds the player's saved state. Gold, balance, expenditure and level sit behind properties whose
 * setters raise static events, so listeners hear about changes from any Player instance. Lowering
 * gold also sends the amount spent to analytics. The nested FreeGold struct gates ad-rewarded gold
 * behind a one-hour cooldown and a watch-count cap.
 */
using System;
using System.Collections.Generic;
using Tapitalist;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

[Serializable]
public class Player
{

    public delegate void PlayerBalanceHandler(object sender, StringEventArgs e);
    public delegate void PlayerExpenditureHandler(object sender, EventArgs e);
    public delegate void LevelHandler(object sender, EventArgs e);
    public delegate void GoldHandler(object sender, EventArgs e);
    
    /////////////////////////////////////////////////////////////////////////////////////////
    public string name;
    public string deviceToken;
    public string userIdFirebase;

    //keep the information private so it can only be accessed through the property so we can do event handling
    [SerializeField]
    private int gold;
    [SerializeField]
    private long balance;
    [SerializeField]
    private long expenditure;
    /// <summary>
    /// Unlike the fields above, this private field has no SerializeField, so Unity's serializer
    /// skips it and it is set only by a constructor or the property.
    /// </summary>
    private int currentPlayerLevel;

    public double lastDate;
    [NonSerialized]
    public List<Level> levels;
    public int treasureFound;//total treasures found

    /// <summary>
    /// Fields are assigned directly rather than through the properties, so construction raises no
    /// events and sends no analytics.
    /// </summary>
    public Player(string name, string deviceToken, string userIdFirebase, int gold, long balance, long expenditure, int currentPlayerLevel, double lastDate, List<Level> levels)
    {
        this.name = name;
        this.deviceToken = deviceToken;
        this.userIdFirebase = userIdFirebase;
        this.gold = gold;
        this.balance = balance;
        this.expenditure = expenditure;
        this.currentPlayerLevel = currentPlayerLevel;
        this.lastDate = lastDate;
        this.levels = levels;
    }

    /// <summary>
    /// This overload leaves deviceToken, userIdFirebase and levels null and lastDate at zero.
    /// </summary>
    public Player(string name, int gold, long balance, long expenditure, int currentPlayerLevel)
    {
        this.name = name;
        this.gold = gold;
        this.balance = balance;
        this.expenditure = expenditure;
        this.currentPlayerLevel = currentPlayerLevel;
    }

    /// <summary>
    /// Because the events are static, one handler receives changes from every Player, and the
    /// sender argument tells which instance raised it.
    /// </summary>
    public static event PlayerBalanceHandler BalanceChanged;
    public static event PlayerExpenditureHandler ExpenditureChanged;
    public static event GoldHandler GoldChanged;
    public static event LevelHandler LevelChanged;

    public int Gold
    {
        get => gold;
        set
        {
            // Only decreases are reported, as the amount spent at the current level: for example,
            // gold 10 set to 7 sends 3. Increases and unchanged values are stored and still raise
            // GoldChanged.
            if(gold > value)
            {
                GameAnalytics.Instance.SendGoldWasteInfo(currentPlayerLevel, gold - value);
            }
            gold = value;
            GoldChanged?.Invoke(this, new EventArgs());
        }
    }

    public long Balance
    {
        get => balance;
        set
        {
            // Profit is measured against the requested value before clamping: from balance 50,
            // setting -20 stores 0 but reports -70, formatted.
            long generatedProfit = value - balance;
            balance = value;
            // Prevent the bank balance from becoming negative
            balance = (balance < 0) ? 0 : balance;
            BalanceChanged?.Invoke(this,
                new StringEventArgs(MyUtils.FormatMoney(generatedProfit)));
        }
    }

    public long Expenditure
    {
        get => expenditure;
        set
        {
            // There is no clamping or comparison, so every set raises the event, even when the
            // value is unchanged.
            expenditure = value;
            ExpenditureChanged?.Invoke(this,
                EventArgs.Empty);
        }
    }
    //Current player level is index in level list
    public int CurrentPlayerLevel
    {
        get => currentPlayerLevel;
        set
        {
            currentPlayerLevel = value;
            LevelChanged?.Invoke(this,
                EventArgs.Empty);
        }
    }

    //When event takes place, some object handles this event with its own method (event targets)
    public class StringEventArgs : EventArgs
    {
        private readonly string balance;
        public StringEventArgs(string balance)
        {
            this.balance = balance;
        }
        //Value can be only read, not saved
        public string Value => balance;
    }

    public struct FreeGold
    {
        public DateTime viewingTime;
        public int reward;
        public int adsWatchedCount;
        public const int MAX_ADS_PER_DAY = 6;

        public bool Enabled()
        {
            // This is true only when more than one hour has passed since the last viewing and
            // fewer than MAX_ADS_PER_DAY ads have been watched. A default viewingTime passes the
            // time check.
            return viewingTime.AddHours(1.0d) < DateTime.Now && adsWatchedCount < FreeGold.MAX_ADS_PER_DAY;
        }

        public void Activate()
        {
            // The reward goes through the Gold property, so GoldChanged fires. Since FreeGold is a
            // struct, the timestamp and count updates land only in the value this is called on,
            // which is the stored field when it is called as player.freeGold.Activate().
            GameLoader.Instance.player.Gold += Player.FREE_GOLD_AMOUNT;
            viewingTime = DateTime.Now;
            adsWatchedCount++;
        }
    }

    public const int FREE_GOLD_AMOUNT = 4;
    public FreeGold freeGold;

    //Print object, when we use "print" method
    public override string ToString()
    {
        return string.Format("[Player] name: {0}, deviceToken: {1}, firebaseId: {2}, balance: {3}", name, deviceToken, userIdFirebase, balance);
    }
}
