/*
 * Runs the profit cycle of one Business during play. The process registers itself on its business
 * and listens to all three boosters. The owner subtracts time through UpdateTimer(float) or
 * UpdateTimerSecond and calls CheckTimer. Once business.timer reaches zero, TimerIsFinished pays a
 * managed business into its manager's money box and restarts the cycle unless the box is full.
 * Income per cycle is the current level's reward times the booster multiplier, and the
 * acceleration booster halves both running and new cycles.
 */
using System;
using Tapitalist;
using UnityEngine;

public class BusinessProcess
{
    protected Business business;
    
    /// <summary>
    /// Moment of the last timer update; the parameterless UpdateTimer measures wall-clock time from
    /// it.
    /// </summary>
    protected DateTime previousDateTime;

    /// <summary>
    /// Constructor, need DateTime from the last time when game was closed
    /// </summary>
    public BusinessProcess(Business business, DateTime previousDateTime)
    {
        this.business = business;
        this.previousDateTime = previousDateTime;
        business.SetBusinessProcess(this);

        GameLoader.Instance.booster2X.boosterStatus += HandleBoosterEvents;
        GameLoader.Instance.boosterPercent.boosterStatus += HandleBoosterEvents;
        GameLoader.Instance.booster300Percents.boosterStatus += HandleBoosterEvents;
        
    }
    
    /// <summary>
    /// Leaves business null. income then returns 0, but the timer methods dereference business.
    /// </summary>
    public BusinessProcess()
    {

    }

    public event GameLoader.SimpleAction managerIterationDone;

    public static event BusinessUnlocked.BusinessUnlockedEvent managerWalletFull;

    /// <summary>
    /// Both income boosters together give 5.5, the 300 percent booster alone 4, the percent booster
    /// alone 1.5, and otherwise 1. A missing loader or booster falls back to 1.
    /// </summary>
    public virtual float incomeCoeff {
        get   
        {
            if (GameLoader.Instance == null || GameLoader.Instance.booster300Percents == null || 
                GameLoader.Instance.booster2X == null || GameLoader.Instance.boosterPercent == null)
            {
                return 1f;
            }
            if (GameLoader.Instance.booster300Percents.IsActive && GameLoader.Instance.boosterPercent.IsActive)
            {
                return 5.5f;
            }
            else if (GameLoader.Instance.booster300Percents.IsActive)
            {
                return 4;
            }
            else if (GameLoader.Instance.boosterPercent.IsActive)
            {
                return 1.5f;
            }
            return 1;
        }
    }

    /// <summary>
    /// Pays floor(incomeCoeff) rewards, plus half a reward when the multiplier has a fraction. A
    /// reward of 101 at 5.5 gives 505 + 50 = 555, with the half using integer division.
    /// </summary>
    public virtual long income {
        get {
            if (this.business == null || this.business.levels == null) {
                return 0;
            }
            if (this.incomeCoeff % 1 == 0) {
                return this.business.levels[this.business.currentLevel].reward * Mathf.FloorToInt(this.incomeCoeff);
            }
            return this.business.levels[this.business.currentLevel].reward * Mathf.FloorToInt(this.incomeCoeff) +
                this.business.levels[this.business.currentLevel].reward / 2;
        }
    }

    
    /// <summary>
    /// Subtracts real time since previousDateTime, treating a clock that moved backwards as no
    /// time, and pays out as soon as the timer ends.
    /// </summary>
    private void UpdateTimer()
    {
        if (business.timer <= 0)
        {
            return;
        }
        var deltaTime = Math.Max(0, (DateTime.Now - previousDateTime).TotalSeconds);

        business.timer -= ( float )deltaTime;
        business.timer = Mathf.Max(0, business.timer);
        previousDateTime = DateTime.Now;
       
        if (business.timer <= 0)
        {
            TimerIsFinished();
        }
    }

    public void UpdateTimerSecond()
    {
        if (business.timer <= 0)
        {
            return;
        }
        var deltaTime = 1f;

        business.timer -= deltaTime;
        business.timer = Mathf.Max(0, business.timer);
        previousDateTime = DateTime.Now;

        if (business.timer <= 0)
        {
            TimerIsFinished();
        }

    }

    /// <summary>
    /// Unlike the other two update methods, this one only counts down and clamps at 0; the payout
    /// waits for CheckTimer.
    /// </summary>
    public virtual void UpdateTimer(float time)
    {
        if (business.timer <= 0)
        {
            return;
        }
        business.timer -= time;
        business.timer = Mathf.Max(0, business.timer);
        previousDateTime = DateTime.Now;
    }

    

    /// <summary>
    /// While the timer sits at 0, every call runs TimerIsFinished again, until that method restarts
    /// the timer.
    /// </summary>
    public void CheckTimer()
    {
        if (business.timer <= 0)
        {
            TimerIsFinished();
        }
    }

    /// <summary>
    /// A business still Building is left alone here. One without a manager earns nothing here and
    /// its timer is not restarted, while a managed one adds income to the money box.
    /// </summary>
    protected virtual void TimerIsFinished()
    {
        if (business.state == Business.State.Building)
        {
        }
        else if (business.state >= Business.State.Level1)
        {
            if (business.HasManager)
            {
                // A full box stops the cycle: the timer stays at 0, so every later check returns
                // here until the box has room.
                if (GameLoader.Instance.managers[business.managerName].moneyBox >= GameLoader.Instance.managers[business.managerName].capacity) {
                    return;
                }
                GameLoader.Instance.managers[business.managerName].moneyBox += income;
                // Overflow is clamped to capacity and reported through managerWalletFull; the
                // timer is not restarted in this case either.
                if (GameLoader.Instance.managers[business.managerName].moneyBox > GameLoader.Instance.managers[business.managerName].capacity)
                {
                    GameLoader.Instance.managers[business.managerName].moneyBox = GameLoader.Instance.managers[business.managerName].capacity;
                    if (managerWalletFull != null) {
                        managerWalletFull(business);
                    }
                }
                else
                {
                    //updating timer
                    if (GameLoader.Instance.booster2X.IsActive)
                    {
                        // Under the 2X booster a new cycle lasts half of waitingTimeForProfit, for
                        // example 5 instead of 10.
                        business.timer += business.waitingTimeForProfit / 2;
                    }
                    else
                    {
                        business.timer += business.waitingTimeForProfit;
                    }
                }
            }
        }
    }

    public virtual void BusinessClicked()
    {
        GameLoader.Instance.player.Balance += income;
    }

    /// <summary>
    /// For every business past Building, empties the manager's money box and starts a fresh cycle,
    /// half length under 2X. BusinessController calls this for all processes when the loader's
    /// greeting collect event fires.
    /// </summary>
    public void GreetingsCollect()
    {
        if (business.state != Business.State.Building && business.state != Business.State.NotActive) {
            if (business.HasManager)
            {
                GameLoader.Instance.managers[business.managerName].moneyBox = 0;
            }
            if (GameLoader.Instance.booster2X.IsActive)
            {
                business.timer = business.waitingTimeForProfit / 2;
            }
            else
            {
                business.timer = business.waitingTimeForProfit;
            }
        }
    }

    /// <summary>
    /// When the acceleration booster starts, a running timer is halved, for example 8 s left
    /// becomes 4. This matches the halved restart length in TimerIsFinished.
    /// </summary>
    protected void HandleBoosterEvents(Booster.BoosterType boosterType, bool isStarted)
    {
        if (boosterType == Booster.BoosterType.BoosterAcceleration && isStarted &&
            business.timer > 0 && business.state >= Business.State.Building)
        {
            business.timer /= 2;
        }
    }
}
