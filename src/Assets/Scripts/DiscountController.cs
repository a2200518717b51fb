using System;
using System.Collections.Generic;
using UnityEngine;

public class DiscountController : MonoBehaviour
{
	public static DiscountController instance;

	public Dictionary<Discount.DiscountType, Discount> discountDict = new Dictionary<Discount.DiscountType, Discount>();

	void Awake()
	{
		if (instance != null && instance != this)
		{
			Destroy(this);
			return;
		}
		instance = this;
	}

	void Update()
	{
		foreach (Discount discount in discountDict.Values)
		{
			if (discount.isActive && discount.GetEndTime() <= DateTime.Now)
			{
				discount.CloseDiscount();
			}
		}
	}

	/// <summary>
	/// регистрирует скидку из сохранения: isActivated - скидка уже запускалась и закончится в endTime,
	/// иначе при запуске она продлится durationSeconds
	/// </summary>
	public void AddDiscount(Discount.DiscountType type, bool isActivated, DateTime endTime, long durationSeconds)
	{
		discountDict[type] = new Discount(type, isActivated, endTime, durationSeconds);
	}

	public void ActivateDiscount(Discount.DiscountType type)
	{
		discountDict[type].Activate();
	}
}
