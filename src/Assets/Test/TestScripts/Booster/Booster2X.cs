/*
 * A booster that does the shared Booster work and then raises the do-work event tagged with
 * BoosterAcceleration; its constructor only forwards its arguments to Booster.
 */
using System;
using UnityEngine;

/*****************************************************
    2X Booster object with parameters
******************************************************/
[Serializable]
public class Booster2X : Booster
{
    public Booster2X(int count, float timer, int goldPrice, float operatingTime, Booster.BoosterType boosterType) : base(count, timer, goldPrice, operatingTime, boosterType) { }

    protected override void DoWork()
    {
        base.DoWork();
        CallDoWorkEvent(this, (int)BoosterType.BoosterAcceleration);
    }
}
