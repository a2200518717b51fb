using UnityEngine;
using UnityEngine.Purchasing;

public static class PurchasesController
{
	/// <summary>
	/// Проверяет покупку, завершённую магазином (onPurchaseComplete), и сообщает о ней подписчикам:
	/// товар выдают они, по месту покупки.
	/// </summary>
	public static void ValidatePurchase(Product product, PurchaseData.PurchasePlace place)
	{
		if (product == null || product.definition == null || string.IsNullOrEmpty(product.definition.id) || !product.availableToPurchase)
		{
			Debug.LogWarning("Purchase validation failed: " + place);
			return;
		}

		EventAggregator.SuccessfullValidationProduct.Publish(new PurchaseData(product, place));
	}
}
