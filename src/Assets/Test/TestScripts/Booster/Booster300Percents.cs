/*
 * A booster that does the base Booster work and then raises the do-work event tagged with
 * Booster300Percents.
 */
using UnityEngine;

public class Booster300Percents : Booster
{
    public Booster300Percents(int count, float timer, int goldPrice, float operatingTime, Booster.BoosterType boosterType) : base(count, timer, goldPrice, operatingTime, boosterType)
    {
    }

    protected override void DoWork()
    {
        base.DoWork();
        CallDoWorkEvent(this, (int)BoosterType.Booster300Percents);
    }
}
