/*
 * Runs one business of the oil event. It counts the timer down, fills a hired manager's money box,
 * turns taps into oil, gas or gold, and credits income earned while the game was closed. The
 * percent boosters scale income through incomeCoeff, and the acceleration booster halves the
 * manager's cycle. The constructor subscribes to the three event boosters, so Dispose must be
 * called to remove those handlers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Tapitalist;

namespace OilEvent
{
    /// <summary>
    /// Процесс бизнеса ивента: таймер, бустеры ивента, кошелек менеджера и доход за время отсутствия.
    /// Нефтяная вышка дает нефть, газовая вышка - газ, биржа - золото.
    /// </summary>
    public class OilEventBusinessProcess : BusinessProcess, IDisposable
    {
        public event GameLoader.SimpleAction timerFinished;

        public OilEventBusinessProcess(Business business, DateTime previousDateTime)
        {
            this.business = business;
            this.previousDateTime = previousDateTime;
            business.SetBusinessProcess(this);

            OilEventController.instance.booster2X.boosterStatus += HandleBoosterEvents;
            OilEventController.instance.boosterPercent.boosterStatus += HandleBoosterEvents;
            OilEventController.instance.booster300Percents.boosterStatus += HandleBoosterEvents;
        }

        public override float incomeCoeff
        {
            get
            {
                // The fractional results 1.5 and 5.5 are what the half-reward branch of
                // GetRewardForPassedTime accounts for.
                if (OilEventController.instance.booster300Percents.IsActive && OilEventController.instance.boosterPercent.IsActive)
                {
                    return 5.5f;
                }
                else if (OilEventController.instance.booster300Percents.IsActive)
                {
                    return 4;
                }
                else if (OilEventController.instance.boosterPercent.IsActive)
                {
                    return 1.5f;
                }
                return 1;
            }
        }

        public override void UpdateTimer(float time)
        {
            // A timer at or below zero stays stopped, so TimerIsFinished fires once, on the update
            // that takes the timer from above zero to zero or below.
            if (business.timer <= 0)
            {
                return;
            }
            base.UpdateTimer(time);

            if (business.timer <= 0)
            {
                TimerIsFinished();
            }
        }

        protected override void TimerIsFinished()
        {
            // Below Level1 nothing is paid and timerFinished is not raised.
            if (business.state < Business.State.Level1)
            {
                return;
            }
            if (business.HasManager)
            {
                Manager manager = OilEventController.instance.managersDict[business.managerName];
                manager.moneyBox = Math.Min(manager.capacity, manager.moneyBox + income);
                // Once the box is full the timer is not restarted and stays at or below zero, so
                // UpdateTimer does nothing until the timer is set above zero elsewhere.
                if (manager.moneyBox < manager.capacity)
                {
                    //updating timer
                    if (OilEventController.instance.booster2X.IsActive)
                    {
                        // Added to the leftover, so any overshoot carries over: a timer of -0.3
                        // with a 10 s wait becomes 9.7, or 4.7 under the acceleration booster.
                        business.timer += business.waitingTimeForProfit / 2;
                    }
                    else
                    {
                        business.timer += business.waitingTimeForProfit;
                    }
                }
            }
            if (timerFinished != null)
            {
                timerFinished();
            }
        }

        public override void BusinessClicked()
        {
            switch (business.name)
            {
                case Business.Name.OilPump:
                    OilEventController.instance.oilAmount += income;
                    break;
                case Business.Name.GasPump:
                    OilEventController.instance.gasAmount += income;
                    break;
                case Business.Name.StockExchange:
                    // Gold counts whole units, so the fractional part of income is dropped. Other
                    // business names add nothing.
                    OilEventController.instance.goldAmount += (int)income;
                    break;
            }
        }

        /// <summary>
        /// Менеджер работает и без игрока: доход за прошедшее время в кошелек, таймеры идут дальше
        /// </summary>
        public void GetRewardForPassedTime(List<TimePassedCoeff> coeffs, double secondsPassed)
        {
            if (business.state >= Business.State.Level1 && business.HasManager && business.timer > 0)
            {
                Manager manager = OilEventController.instance.managersDict[business.managerName];
                long reward = 0;
                for (int i = 0; i < coeffs.Count; i++)
                {
                    // Full cycles in each segment: a 10 s wait with speedCoeff 2 gives a 5 s
                    // cycle, so 100 s yields 20 repeats, truncated.
                    int repeats = (int)Mathf.Abs(coeffs[i].time / (business.waitingTimeForProfit / coeffs[i].speedCoeff));
                    if (coeffs[i].incomeCoeff % 1 != 0)
                    {
                        // A fractional coefficient adds half a reward per cycle on top of its
                        // whole part. Coefficient 5.5 with reward 40 and 20 repeats gives 400 +
                        // 4000.
                        reward += repeats * business.levels[business.currentLevel].reward / 2;
                    }
                    reward += repeats * business.levels[business.currentLevel].reward * Mathf.FloorToInt(coeffs[i].incomeCoeff);
                }
                manager.moneyBox = Math.Min(manager.capacity, manager.moneyBox + reward);
            }
            // Runs even without a manager or reward, so the timer catches up on the elapsed
            // seconds and TimerIsFinished runs if it ends at or below zero.
            UpdateTimer((float)secondsPassed);
        }

        public void Dispose()
        {
            OilEventController.instance.booster2X.boosterStatus -= HandleBoosterEvents;
            OilEventController.instance.boosterPercent.boosterStatus -= HandleBoosterEvents;
            OilEventController.instance.booster300Percents.boosterStatus -= HandleBoosterEvents;
        }
    }
}
