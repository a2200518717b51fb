using System;

// одна скидка (стартовая распродажа: паки золота вдвое больше)
public class Discount
{
	public enum DiscountType
	{
		startSellOut
	}

	public delegate void DiscountEventHandler(DiscountType discountType, bool isActive);
	public static event DiscountEventHandler discountEvent;

	public bool isActive { get; private set; }

	private DiscountType type;
	private bool wasActivated;		// скидка уже запускалась: время окончания известно
	private DateTime endTime;
	private long durationSeconds;

	public Discount(DiscountType type, bool wasActivated, DateTime endTime, long durationSeconds)
	{
		this.type = type;
		this.wasActivated = wasActivated;
		this.endTime = endTime;
		this.durationSeconds = durationSeconds;
	}

	public DateTime GetEndTime()
	{
		return endTime;
	}

	public void Activate()
	{
		if (isActive)
			return;
		if (!wasActivated)
		{
			// первый запуск: скидка идёт durationSeconds с этого момента
			wasActivated = true;
			endTime = DateTime.Now.AddSeconds(durationSeconds);
		}
		if (endTime <= DateTime.Now)
			return;

		isActive = true;
		if (discountEvent != null)
			discountEvent(type, true);
	}

	// скидка закончилась: по времени или после покупки со скидкой
	public void CloseDiscount()
	{
		if (endTime > DateTime.Now)
			endTime = DateTime.Now;
		if (!isActive)
			return;

		isActive = false;
		if (discountEvent != null)
			discountEvent(type, false);
	}
}
