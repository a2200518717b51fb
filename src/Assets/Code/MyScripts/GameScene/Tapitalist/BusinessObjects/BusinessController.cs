/*
 * Drives the runtime timers of all businesses and estimates what was earned while the game was
 * closed. Initalize, which takes effect only once, wraps each Business in a BusinessProcess and
 * hooks the loader's greeting collect event, which resets all of them. Update subtracts frame time
 * from each timer, and FixedUpdate lets each process act on a timer that has reached zero.
 * GetRewardForPassedTime splits the offline interval into segments by which boosters were running,
 * then sums each business's earnings over those segments.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using UnityEngine.SceneManagement;

public class BusinessController : MonoBehaviour
{
    List<BusinessProcess> listOfBusinessProcess;
    
    bool isInitialized;

    Tapitalist.GameLoader gameLoader;

    /// <summary>
    /// gameLoader is taken from this same GameObject, and GetRewardForPassedTime reads it. Creating
    /// each BusinessProcess also links it to its Business and to the booster events. OnDestroy
    /// removes the subscription added here.
    /// </summary>
    public void Initalize(List<Tapitalist.Business> listOfBusiness, DateTime lastSeenDate)
    {
        if (isInitialized)
        {
            return;
        }
        isInitialized = true;
        listOfBusinessProcess = new List<BusinessProcess>();
        for (int i = 0; i < listOfBusiness.Count; i++)
        {
            listOfBusinessProcess.Add(new BusinessProcess(listOfBusiness[i], lastSeenDate));
        }
        gameLoader = GetComponent<Tapitalist.GameLoader>();
        Tapitalist.GameLoader.Instance.greetingModalCollect += CollectGreetingsMoney;
    }

    public void CollectGreetingsMoney() {
        foreach (var businesProcess in this.listOfBusinessProcess) {
            businesProcess.GreetingsCollect();
        }
    }

    /// <summary>
    /// Frame time only counts timers down; payouts happen through CheckTimer in FixedUpdate, so a
    /// finished timer waits for the next physics step.
    /// </summary>
    void Update()
    {
        for (int i = 0; i < listOfBusinessProcess.Count; i++)
        {
            listOfBusinessProcess[i].UpdateTimer(Time.deltaTime);
        }
    }

    void FixedUpdate()
    {
        for (int i = 0; i < listOfBusinessProcess.Count; i++)
        {
            listOfBusinessProcess[i].CheckTimer();
        }
    }
	
	/// <summary>
	/// Advances every timer by a fixed second instead of frame time, paying out as soon as one
	/// reaches zero.
	/// </summary>
	void Process()
    {
        for (int i = 0; i < listOfBusinessProcess.Count; i++)
        {
            listOfBusinessProcess[i].UpdateTimerSecond();
        }
    }

    /// <summary>
    /// lastSeen is subtracted from MyUtils.ToUnixTime(DateTime.Now), so it must be in the same Unix
    /// time units. Businesses below Level1 earn nothing.
    /// </summary>
    public long GetRewardForPassedTime(double lastSeen)
    {
        long allTimeIncome = 0;
        var coeffList = CalculatePassedTimeCoeff(lastSeen);
        if (coeffList.Count == 0) {
            return 0;
        }
        double deltaTime = Tapitalist.MyUtils.ToUnixTime(DateTime.Now) - lastSeen;
        foreach (var business in gameLoader.businesses.Values) {
            if (business.state < Tapitalist.Business.State.Level1) {
                continue;
            }
            if (business.HasManager)
            {
                // Each segment yields whole cycles at its speed. Each cycle pays
                // floor(incomeCoeff) rewards, plus half a reward when the coefficient has a
                // fraction, and the total is clamped to the manager's capacity after every
                // segment. For waitingTimeForProfit 10, a 40 s segment at speed 2 and coefficient
                // 1.5 gives 8 cycles, or 12 rewards.
                int repeats = 0;
                long income = 0;
                for (int i = 0; i < coeffList.Count; i++)
                {
                    repeats = (int)Mathf.Abs(coeffList[i].time / (business.waitingTimeForProfit / coeffList[i].speedCoeff));
                    if (coeffList[i].incomeCoeff % 1 != 0) {
                        income += repeats * business.levels[business.currentLevel].reward / 2;
                    }
                    income += repeats * business.levels[business.currentLevel].reward * Mathf.FloorToInt(coeffList[i].incomeCoeff);
                    income = (long)(GetMinDouble(income, gameLoader.managers[business.managerName].capacity));
                }
                allTimeIncome += income;
            }
            else
            {
                // An unmanaged business collects at most one reward, scaled by the first segment's
                // coefficient. That happens if a cycle at that segment's speed fits in the elapsed
                // time or the timer was already stopped. Business number 0 is skipped here.
                if (business.number == 0)
                {
                    continue;
                }
                if (deltaTime - business.waitingTimeForProfit / coeffList[0].speedCoeff > 0 || business.timer == 0)
                {
                    if (coeffList[0].incomeCoeff % 1 != 0)
                    {
                        allTimeIncome += business.levels[business.currentLevel].reward / 2;
                    }
                    allTimeIncome += business.levels[business.currentLevel].reward * Mathf.FloorToInt(coeffList[0].incomeCoeff);
                }
            }
        }
        return allTimeIncome;
    }

    /// <summary>
    /// The returned segments' durations sum to the elapsed time, after each booster timer is capped
    /// at it. The overlap of both income boosters comes first at 5.5, then each one's remaining
    /// time alone at 1.5 or 4, each split again where the 2X timer still runs. Leftover 2X time
    /// gets income 1 at double speed, and the rest is plain time. Example: 100 s elapsed, 1.5
    /// booster 30 s and 2X 50 s give (1.5, 2, 30), (1, 2, 20) and (1, 1, 50).
    /// </summary>
    private List<Tapitalist.TimePassedCoeff> CalculatePassedTimeCoeff(double lastSeen)
    {
        //Returns list with TimePassedCoeff objects, showing passed time in 4 different modes
        double deltaTime = Tapitalist.MyUtils.ToUnixTime(DateTime.Now) - lastSeen;
        double boosterPercentTimer = GetMinDouble(gameLoader.boosterPercent.Timer, deltaTime);
        double booster300PercentsTimer = GetMinDouble(gameLoader.booster300Percents.Timer, deltaTime);
        double booster2XTimer = GetMinDouble(gameLoader.booster2X.Timer, deltaTime);
        List<Tapitalist.TimePassedCoeff> list = new List<Tapitalist.TimePassedCoeff>();
        double time = GetMinDouble(boosterPercentTimer, booster300PercentsTimer);
        if (boosterPercentTimer > 0 && booster300PercentsTimer > 0)
        {
            deltaTime -= time;
            // Both booster timers lose the shared overlap, so the later branches see only the time
            // each ran alone. The -1 floor keeps a used-up timer from passing the > 0 checks.
            boosterPercentTimer = GetMaxDouble(-1, boosterPercentTimer - time);
            booster300PercentsTimer = GetMaxDouble(-1, booster300PercentsTimer - time);
            CalculateBoosterCoeffs(5.5f, ref list, ref time, ref booster2XTimer);
        }
        if (boosterPercentTimer > 0)
        {
            deltaTime -= boosterPercentTimer;
            CalculateBoosterCoeffs(1.5f, ref list, ref boosterPercentTimer, ref booster2XTimer);
        }
        if (booster300PercentsTimer > 0)
        {
            deltaTime -= booster300PercentsTimer;
            CalculateBoosterCoeffs(4, ref list, ref booster300PercentsTimer, ref booster2XTimer);
        }
        if (booster2XTimer > 0)
        {
            deltaTime -= booster2XTimer;
            list.Add(new Tapitalist.TimePassedCoeff());
            list[list.Count - 1].Initialize(1, 2f, (float)booster2XTimer);
        }
        if (deltaTime > 0)
        {
            list.Add(new Tapitalist.TimePassedCoeff());
            list[list.Count - 1].Initialize(1, 1f, (float)deltaTime);
        }
        return list;
    }

    /// <summary>
    /// The 2X timer is consumed through ref, so later boosters overlap only with 2X time not yet
    /// claimed. The part of boosterTimer covered by 2X gets speed 2, and the remainder gets speed
    /// 1.
    /// </summary>
    private void CalculateBoosterCoeffs(float incomeCoeff, ref List<Tapitalist.TimePassedCoeff> coeffList, ref double boosterTimer, ref double doubleTimer)
    {
        //Calculates income coeff for different booster behaviour
        if (doubleTimer > 0)
        {
            double time = GetMinDouble(boosterTimer, doubleTimer);
            boosterTimer = GetMaxDouble(-1, boosterTimer - time);
            doubleTimer = GetMaxDouble(-1, doubleTimer - time);
            coeffList.Add(new Tapitalist.TimePassedCoeff());
            coeffList[coeffList.Count - 1].Initialize(incomeCoeff, 2f, (float)time);
        }
        if (boosterTimer > 0)
        {
            coeffList.Add(new Tapitalist.TimePassedCoeff());
            coeffList[coeffList.Count - 1].Initialize(incomeCoeff, 1f, (float)boosterTimer);
        }
    }

    /// <summary>
    /// On a tie the first argument is returned; GetMaxDouble behaves the same way.
    /// </summary>
    private double GetMinDouble(double value1, double value2)
    {
        if (value1 <= value2)
        {
            return value1;
        }
        return value2;
    }

    private double GetMaxDouble(double value1, double value2)
    {
        if (value1 >= value2)
        {
            return value1;
        }
        return value2;
    }

    /// <summary>
    /// Removes the handler added in Initalize so the loader stops calling this controller once it
    /// is destroyed.
    /// </summary>
    private void OnDestroy() {
        Tapitalist.GameLoader.Instance.greetingModalCollect -= CollectGreetingsMoney;
    }
}
