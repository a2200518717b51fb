/*
 * Tracks a timed booster with a stock count, a remaining time in seconds, and a type that picks
 * the gold price, purchase duration and purchase identifier. Buy adds one to the stock and calls
 * Activate. Activate uses one from the stock and extends the timer. Update or AfterPeriod then
 * count the timer down. SendEvent reports start and end through boosterStatus, and isNeedToEnd
 * limits each run to one end report. Subclasses override Condition and DoWork, and may raise
 * boosterActivated through CallDoWorkEvent.
 */
using System;
using UnityEngine;

/*****************************************************
    This is an object with information about all
    active boosters and behaviours which describes
    what they do.
******************************************************/

[Serializable]
public class Booster
{
    public enum BoosterType
    {
        BoosterAcceleration,
        Booster100Percents,
        Booster300Percents
    }

    public delegate void BoosterStatus(BoosterType boosterType, bool isStarted);

    public event BoosterStatus boosterStatus;

    public event Action<Booster, int> boosterActivated;

    public BoosterType boosterType
    {
        get { return _boosterType; }
    }

    public int boosterGoldPrice
    {
        get
        {
            // BoosterAcceleration and any unlisted type fall through to the default and cost
            // BOOSTER_100_PRICE.
            switch (boosterType)
            {
                case BoosterType.Booster100Percents:
                    return BOOSTER_100_PRICE;
                case BoosterType.Booster300Percents:
                    return BOOSTER_300_PRICE;
                default:
                    return BOOSTER_100_PRICE;
            }
        }
    }

    public int boosterIAPTime {
        get
        {
            // Unlisted types, including BoosterAcceleration, get the 12-hour BOOSTER_100_IAP_TIME.
            switch (boosterType)
            {
                case BoosterType.Booster100Percents:
                    return BOOSTER_100_IAP_TIME;
                case BoosterType.Booster300Percents:
                    return BOOSTER_300_IAP_TIME;
                default:
                    return BOOSTER_100_IAP_TIME;
            }
        }
    }

    public string boosterIAPName
    {
        get
        {
            // Here the default returns the 2X identifier, while the price and time getters default
            // to the 100 values.
            switch (boosterType)
            {
                case BoosterType.Booster100Percents:
                    return BOOSTER_100_IAP_NAME;
                case BoosterType.Booster300Percents:
                    return BOOSTER_300_IAP_NAME;
                default:
                    return BOOSTER_2X_IAP_NAME;
            }
        }
    }

    /// <summary>
    /// Seconds added by an activation that is not a purchase. It is set once in the constructor.
    /// </summary>
    public readonly float operatingTime;
    [SerializeField]
    protected float _timer;
    [SerializeField]
    protected int _count;
    [SerializeField]
    protected int _goldPrice;
    BoosterType _boosterType;
    protected bool isNeedToEnd;

    public const int BOOSTER_100_PRICE = 10;
    public const int BOOSTER_2X_PRICE = 10;
    public const int BOOSTER_300_PRICE = 30;

    public const int BOOSTER_2X_TIME = 4 * 60;
    public const int BOOSTER_100_TIME = 4 * 60;
    public const int BOOSTER_300_TIME = 20 * 60;

    const int BOOSTER_2X_IAP_TIME = 12 * 60 * 60;
    const int BOOSTER_100_IAP_TIME = 12 * 60 * 60;
    const int BOOSTER_300_IAP_TIME = 6 * 60 * 60;
    
    const string BOOSTER_2X_IAP_NAME = "ru.torvibex.fingame.fastreturns";
    const string BOOSTER_100_IAP_NAME = "ru.torvibex.fingame.extraprofit";
    const string BOOSTER_300_IAP_NAME = "ru.torvibex.fingame.crazyprofit";

    protected Booster(int count, float timer, int goldPrice, float operatingTime, BoosterType boosterType)
    {
        this._count = count;
        this._timer = timer;
        this._goldPrice = goldPrice;
        this.operatingTime = operatingTime;
        this._boosterType = boosterType;
        // A booster restored with time left must still report its end, so the end flag is armed at
        // construction.
        if (_timer > 0)
        {
            isNeedToEnd = true;
        }
    }

    public int Count
    {
        get { return _count; }
        set { _count = value; }
    }

    public float Timer
    {
        get { return _timer; }
    }

    public int GoldPrice
    {
        get { return _goldPrice; }
    }

    public bool IsActive
    {
        get { return Timer > 0; }
    }

    #region PubMethods

    public void Buy(bool isIapPurchased)
    {
        _count++;
        // With the base Condition, the increment lets activation succeed whenever the stock was
        // zero or more before the call.
        if (Activate(isIapPurchased))
        {
            
        }
    }

    protected virtual bool Condition()
    {
        return Count > 0;
    }

    public bool Activate(bool isIapPurchased)
    {
        if (Condition())
        {
            _count--;
            // A start event fires only when the timer was at zero. Activating while running just
            // adds time: a timer of 100 with an operatingTime of 240 becomes 340, and no second
            // start event is sent.
            bool isDuplicatingEvents = true;
            if (_timer <= 0)
            {
                isDuplicatingEvents = false;
            }
            if (isIapPurchased) {
                // A purchase adds the type's purchase duration, for example 6*60*60 = 21600
                // seconds for Booster300Percents.
                _timer += boosterIAPTime;
            }
            else {
                _timer += operatingTime;
            }
            if (isDuplicatingEvents == false)
            {
                SendEvent(true);
            }
            // Arms the end report, so one end event fires when the timer next reaches zero.
            isNeedToEnd = true;
            DoWork();
            return true;
        }
        return false;
    }

    protected virtual void DoWork() { }

    protected void CallDoWorkEvent(Booster booster, int boosterType)
    {
        if (boosterActivated != null)
        {
            boosterActivated(booster, boosterType);
        }
    }

    #endregion

    #region Updating

    public void AfterPeriod(long timePassed)
    {
        // A timer already at exactly zero, or a negative elapsed time, leaves the state unchanged.
        if (this._timer == 0 || timePassed < 0)
        {
            return;
        }
        // If the elapsed time covers the rest, the timer clamps to zero and the end is reported. A
        // timer of 300 with 500 passed gives 0; with 200 passed it leaves 100.
        if (timePassed >= this._timer)
        {
            this._timer = 0;
            SendEvent(false);
        }
        else {
            this._timer -= timePassed;
        }
    }

    public void Update()
    {
        if (_timer > 0)
        {
            _timer -= Time.deltaTime;
        }
        // The clamp stops a frame's overshoot from leaving a negative timer.
        _timer = Math.Max(0, _timer);
        // This runs every idle frame, but SendEvent drops repeated end events because isNeedToEnd
        // is cleared after the first one.
        if (_timer <= 0)
        {
            SendEvent(false);
        }
    }

    public void SendEvent(bool isStarted)
    {
        // End events pass only once per armed run, while start events always pass.
        if (isStarted == false)
        {
            if (isNeedToEnd)
            {
                isNeedToEnd = false;
            }
            else
            {
                return;
            }
        }

        if (boosterStatus != null)
        {
            boosterStatus(boosterType, isStarted);
        }
    }

    #endregion
}
