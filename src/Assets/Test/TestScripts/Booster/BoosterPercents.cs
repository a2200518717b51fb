/*
 * A booster that does the base work and then raises the do-work event tagged with
 * Booster100Percents.
 */
using UnityEngine;


public class BoosterPercents : Booster
{
    public BoosterPercents(int count, float timer, int goldPrice, float operatingTime, BoosterType boosterType) : base(count, timer, goldPrice, operatingTime, boosterType) { }

    protected override void DoWork()
    {
        base.DoWork();
        CallDoWorkEvent(this, (int)BoosterType.Booster100Percents);
    }
}
