using UnityEngine.Purchasing;

// проверенная покупка: что куплено и в каком окне
public class PurchaseData
{
	public enum PurchasePlace
	{
		BankGold,
		Booster,
		sellOutModal,
		FinalEventModal,
		OILEvent
	}

	public Product product;
	public PurchasePlace purchasePlace;

	public PurchaseData(Product product, PurchasePlace purchasePlace)
	{
		this.product = product;
		this.purchasePlace = purchasePlace;
	}
}
