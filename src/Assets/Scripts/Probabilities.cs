/*
 * Carries five float weights, one per reward kind, which callers can read but only the constructor
 * sets.
 */
using UnityEngine;

public class Probabilities
{
    public float bucks { get; private set; }
    public float booster2X { get; private set; }
    public float booster100Percent { get; private set; }
    public float booster300Percent { get; private set; }
    public float gold { get; private set; }

    /// <summary>
    /// Arguments map to the properties in the same order, with no check on their range or their
    /// sum.
    /// </summary>
    public Probabilities (float bucks, float booster2X, float booster100Percent, float booster300Percent, float gold) {
	this.bucks = bucks;
	this.booster2X = booster2X;
	this.booster100Percent = booster100Percent;
	this.booster300Percent = booster300Percent;
	this.gold = gold;
    }
}
