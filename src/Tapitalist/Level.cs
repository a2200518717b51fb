/*
 * Serializable pair of a long price and a long reward.
 */
using System;

[Serializable]
public class Level {

	public long price;
	public long reward;

	public Level(long price, long reward) {
		this.price = price;
		this.reward = reward;
	}

}
