/*
 * Fills one discounted gold pack in the bank. It shows the pack's usual gold amount next to that
 * amount times the discount, points the row's IAP button at the matching store product and shows
 * its localized price. A completed purchase goes to PurchasesController.ValidatePurchase with the
 * BankGold place, which publishes it to subscribers.
 */
namespace Tapitalist {
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.Purchasing;

    // пак золота в банке на время скидки: старое и новое количество, кнопка покупки
    public class DiscountObjectBehaviour : MonoBehaviour {

        // по порядку BankCanvas.BankPurchases
        private static readonly string[] productIds = {
            "ru.torvibex.fingame.gold50",
            "ru.torvibex.fingame.gold360",
            "ru.torvibex.fingame.gold1500",
            "ru.torvibex.fingame.gold2700",
            "ru.torvibex.fingame.gold7500",
        };

        public void SetUp(BankCanvas.BankPurchases purchase, int discount) {
            int amount = BankCanvas.GetGoldAmount(purchase);
            transform.Find("OldAmount").GetComponent<Text>().text = amount.ToString();
            // The discount is a multiplier, not a percentage: an amount of 100 with discount 2
            // shows 200.
            transform.Find("NewAmount").GetComponent<Text>().text = (amount * discount).ToString();

            IAPButton purchaseButton = transform.Find("PurchaseButton").GetComponent<IAPButton>();
            // The enum value is used as the array index, so the five entries must follow
            // BankPurchases order; a value past 4 would throw.
            purchaseButton.productId = productIds[(int)purchase];
            // Clearing first keeps a repeated SetUp on the same row from attaching
            // PurchaseCompleted twice, which would validate one purchase twice.
            purchaseButton.onPurchaseComplete.RemoveAllListeners();
            purchaseButton.onPurchaseComplete.AddListener(PurchaseCompleted);

            Product product = CodelessIAPStoreListener.Instance.GetProduct(purchaseButton.productId);
            // When no product comes back, the button keeps whatever label it had.
            if (product != null) {
                purchaseButton.GetComponentInChildren<Text>().text = product.metadata.localizedPriceString;
            }
        }

        private void PurchaseCompleted(Product product) {
            PurchasesController.ValidatePurchase(product, PurchaseData.PurchasePlace.BankGold);
        }
    }
}
