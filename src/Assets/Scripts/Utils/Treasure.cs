/*
 * Holds one treasure's countdown and its state machine. Waiting counts down to ReadyToSearch,
 * StartSearchingTimer begins a 3600-second Searching countdown, and its end rolls a reward and
 * enters Ready until ActivateReward pays it and returns to Waiting. Time enters only through
 * DecreaseTime, which is fed by UpdateTimer from the wall-clock gap since SaveState, and by
 * AccelerateSearchingTimer. When a countdown reaches zero, the static TimeExpired event is raised.
 * Each instance built by the full constructor subscribes its own UpdateState to that event and
 * ignores raises from treasures with a different StuffStructureId.
 */
using System;
using UnityEngine;
using Tapitalist;

/// <summary>
/// Объект, который описывает клада, а также его состояние.
/// </summary>
[Serializable]
public class Treasure
{
    ///<summary>Структура предметов, к которому привязан клад.</summary>
    [SerializeField]
    public readonly int StuffStructureId;

    /// <summary>
    /// Number of rewards already collected. It sets the length of the next Waiting countdown in
    /// StartIntermediateTimer.
    /// </summary>
    protected int count;
    public readonly int AccelerateGoldPrice;
    public readonly int GoldReward;
    public readonly long BucksReward;
    public readonly int Booster2XFasterRewardCount;
    public readonly int Booster50PercentsRewardCount;
    public readonly int Booster300PercentsRewardCount;

    public readonly int BucksRewardChance;
    public readonly int Booster2XFasterRewardCountChance;
    public readonly int Booster50PercentsRewardCountChance;
    public readonly int Booster300PercentsRewardCountChance;
    public readonly int GoldRewardChance;

    /// <summary>
    /// Seconds left in the current countdown. DecreaseTime clamps it at 0.
    /// </summary>
    [SerializeField] protected double timer;
    [SerializeField] protected TreasureState state;
    [SerializeField] protected TreasureRewardType rewardType;

    /// <summary>
    /// The wall-clock time recorded by SaveState. UpdateTimer subtracts it from now to count time
    /// spent away.
    /// </summary>
    protected DateTime lastDateTime;

    public Treasure(int stuffStructureId, int count, int accelerateGoldPrice, int goldReward, long bucksReward,
        int booster2XFasterRewardCount, int booster50PercentsRewardCount, int booster300PercentsRewardCount,
        double timer, TreasureState state, DateTime lastDateTime, int BucksRewardChance,
        int Booster2XFasterRewardCountChance, int Booster50PercentsRewardCountChance,
        int Booster300PercentsRewardCountChance, int GoldRewardChance)
    {
        StuffStructureId = stuffStructureId;
        this.count = count;
        AccelerateGoldPrice = accelerateGoldPrice;

        GoldReward = goldReward;
        BucksReward = bucksReward;
        Booster2XFasterRewardCount = booster2XFasterRewardCount;
        Booster50PercentsRewardCount = booster50PercentsRewardCount;
        Booster300PercentsRewardCount = booster300PercentsRewardCount;

        this.timer = timer;
        this.state = state;
        this.lastDateTime = lastDateTime;

        // Catches up the time that passed since lastDateTime before this instance subscribes to
        // TimeExpired.
        UpdateTimer();
        TimeExpired += UpdateState;

        this.BucksRewardChance = BucksRewardChance;
        this.Booster2XFasterRewardCountChance = Booster2XFasterRewardCountChance;
        this.Booster50PercentsRewardCountChance = Booster50PercentsRewardCountChance;
        this.Booster300PercentsRewardCountChance = Booster300PercentsRewardCountChance;
        this.GoldRewardChance = GoldRewardChance;

        // Генерируем случайную награду для того клада, который загружается
        if (state == TreasureState.Ready)
        {
            // A treasure loaded already in Ready gets a new reward roll, because rewardType is not
            // taken as a constructor argument.
            rewardType = RequestReward();
        }
    }

    /// <summary>
    /// Leaves every readonly field at its default and does not subscribe UpdateState, so
    /// TimeExpired will not advance this instance.
    /// </summary>
    public Treasure()
    {
    }

    public int Count
    {
        get { return count; }
    }

    public double Timer
    {
        get { return timer; }
    }

    public TreasureState State
    {
        get { return state; }
    }

    public TreasureRewardType RewardType
    {
        get { return rewardType; }
    }

    public void ActivateReward()
    {
        switch (rewardType)
        {
            // Если награда в долларах, то выдаём деньги
            case TreasureRewardType.Bucks:
                GameLoader.Instance.player.Balance += BucksReward;
                break;

            // Если награда в золоте, то выдаем золото отложенное в константе
            case TreasureRewardType.Gold:
                GameLoader.Instance.player.Gold += GoldReward;
                break;

            // В остальных случаях выдаём количество бустеров, описанное в константах.
            case TreasureRewardType.Booster2XFaster:
                GameLoader.Instance.booster2X.Count += Booster2XFasterRewardCount;
                break;

            case TreasureRewardType.Booster50Percents:
                GameLoader.Instance.boosterPercent.Count += Booster50PercentsRewardCount;
                break;

            case TreasureRewardType.Booster300Percents:
                GameLoader.Instance.booster300Percents.Count += Booster300PercentsRewardCount;
                break;
        }

        // count is raised before the new wait is set, so the first payout gives count 1 and a
        // 7200-second wait.
        count++;
        StartIntermediateTimer();
    }

    /// <summary>
    /// ListOfProbabilities supplies percentages, and a roll of 0 to 99 is checked against running
    /// totals. With bucks 40, booster2X 20, booster100Percent 10 and booster300Percent 10, a roll
    /// of 55 falls below 60 and gives Booster2XFaster. Rolls from 80 to 99 give Gold. The
    /// booster100Percent share maps to Booster50Percents.
    /// </summary>
    public TreasureRewardType RequestReward()
    {
        // Генерируем случайную награду 
        var currentProbabilities = ListOfProbabilities.GetCurrentProbabilities();
        ListOfProbabilities.IncreaseTempDrawCount();
        var rndAmount = UnityEngine.Random.Range(0, 100);

        if (rndAmount < currentProbabilities.bucks)
        {
            return TreasureRewardType.Bucks;
        }
        else if (rndAmount < currentProbabilities.bucks + currentProbabilities.booster2X)
        {
            return TreasureRewardType.Booster2XFaster;
        }
        else if (rndAmount < currentProbabilities.bucks + currentProbabilities.booster2X +
                 currentProbabilities.booster100Percent)
        {
            return TreasureRewardType.Booster50Percents;
        }
        else if (rndAmount < currentProbabilities.bucks + currentProbabilities.booster2X +
                 currentProbabilities.booster100Percent + currentProbabilities.booster300Percent)
        {
            return TreasureRewardType.Booster300Percents;
        }
        else
        {
            return TreasureRewardType.Gold;
        }
    }

    public void StartIntermediateTimer()
    {
        // The first wait lasts 1200 seconds. After that the wait is count times 7200 seconds, so
        // count 3 gives 21600 seconds.
        if (count == 0)
        {
            timer = 1200d;
        }
        else
        {
            timer = count * 2 * 60 * 60; // 2 часов
        }


        state = TreasureState.Waiting;
    }

    public void StartSearchingTimer()
    {
        timer = 3600d; // 60 минут
        state = TreasureState.Searching;
    }

    public void DecreaseTime(double deltaSeconds)
    {
        // Only Waiting and Searching count down. An expiry raises the event on every call that
        // leaves the timer at or below 0 while the state is unchanged. UpdateState changes the
        // state, which stops further raises.
        if (timer < 0) return;
        if (state == TreasureState.Waiting || state == TreasureState.Searching)
        {
            timer -= deltaSeconds;
            if (timer <= 0 && TimeExpired != null) TimeExpired(this, new EventArgs());
        }

        timer = Math.Max(0, timer);
    }

    public bool AccelerateSearchingTimer()
    {
        // Отнимаем вапрошенное количество золота
        if (GameLoader.Instance.player.Gold >= AccelerateGoldPrice)
        {
            GameLoader.Instance.player.Gold -= AccelerateGoldPrice;

            #region Gameanalitycs Event Send

            if (GameAnalytics.Instance != null)
            {
                GameAnalytics.Instance.SendGoldWasteTargetsInfo(GameAnalytics.GoldWasteTargetType
                    .TreasureAcceleration, AccelerateGoldPrice);
                GameAnalytics.Instance.SendGoldWasteInfo(GameLoader.Instance.player.CurrentPlayerLevel,
                    AccelerateGoldPrice);
                GameAnalytics.Instance.SendGoldWasteTreasure(AccelerateGoldPrice);
            }
            else
            {
                Debug.LogError("Something wrong with gameAnalytics");
            }

            #endregion

            DecreaseTime(timer);
            return true;
        }

        return false;
    }

    public void SaveState()
    {
        lastDateTime = DateTime.Now;
    }

    public void OnStuffMovedToFooter()
    {
        // With the timer at 0 in Waiting, the next DecreaseTime call, even with a zero delta,
        // raises TimeExpired.
        state = TreasureState.Waiting;
        timer = 0;
    }

    public void UpdateTimer()
    {
        // Time away counts only while the stuff is placed. Otherwise the countdown stays paused at
        // its saved value.
        if (GameLoader.Instance.stuff[StuffStructureId].purchased == Structures.PurchseStatus.placed)
        {
            var timeDiff = (DateTime.Now - lastDateTime).TotalSeconds;
            DecreaseTime(timeDiff);
        }
    }

    public void UpdateState(object sender, EventArgs e)
    {
        // Every subscribed treasure receives every raise, so the id check makes sure only the
        // treasure that expired changes state.
        var clickedTreasure = sender as Treasure;
        var stuffId = StuffStructureId;

        if (clickedTreasure == null)
            return;

        if (clickedTreasure.StuffStructureId != stuffId)
            return;

        switch (state)
        {
            // Если клад в ожидании то делаем его доступным
            case TreasureState.Waiting:
                state = TreasureState.ReadyToSearch;
                break;
            // Если идёт поиск, то клад готов к получению награды
            case TreasureState.Searching:
                state = TreasureState.Ready;
                rewardType = RequestReward();
                break;
        }
    }

    /// <summary>
    /// Static and shared by all treasures. Handlers added after the constructor's subscription run
    /// after UpdateState and so see the new state.
    /// </summary>
    public static event TimeExpiredHandler TimeExpired;

    // Объявление делегата
    public delegate void TimeExpiredHandler(object sender, EventArgs e);

    // описывает возможные состояния клада.
    public enum TreasureState
    {
        Waiting, // Ожидание
        ReadyToSearch, // Готов к поиску
        Searching, // Идёт поиск
        Ready // Готов к получению награды.
    }

    // Описывает возможные типы наград.
    public enum TreasureRewardType
    {
        Gold,
        Bucks,
        Booster2XFaster,
        Booster50Percents,
        Booster300Percents
    }
}
