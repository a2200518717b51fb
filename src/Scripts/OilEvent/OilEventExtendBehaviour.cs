/*
 * Turns an event-extension purchase into a longer event. The store button's completion is sent for
 * validation tagged with the oil event place. Validated results come back through the aggregator
 * and trigger analytics, the extension itself and the closing of the open modal.
 */
using UnityEngine.Purchasing;
using UnityEngine.UI;
using UnityEngine;
using Tapitalist;

namespace OilEvent
{
    public class OilEventExtendBehaviour : MonoBehaviour
    {
        [SerializeField] private IAPButton purchaseBtn;
        private Subscription purchaseSub;

        void Awake()
        {
            // Clears listeners added in code so that this handler is the one attached here.
            purchaseBtn.onPurchaseComplete.RemoveAllListeners();
            purchaseBtn.onPurchaseComplete.AddListener(PurchaseCompleted);
            purchaseSub = EventAggregator.SuccessfullValidationProduct.Subscribe(ResultOfPurchasing);
        }

        void PurchaseCompleted(Product product)
        {
            PurchasesController.ValidatePurchase(product, PurchaseData.PurchasePlace.OILEvent);
        }

        void ResultOfPurchasing(PurchaseData purchaseData)
        {
            // Validation results from every purchase place arrive on this subscription, so results
            // from other places are ignored.
            if (purchaseData == null || purchaseData.purchasePlace != PurchaseData.PurchasePlace.OILEvent)
            {
                return;
            }

            GameAnalytics.Instance.SendPurchaseGoldEvent(purchaseData.product.definition.id, "none",
                (float)purchaseData.product.metadata.localizedPrice,
                purchaseData.product.metadata.isoCurrencyCode);

            GameLoader.Instance.ExtendEvent();


            // Which controller closes the modal depends on the active scene.
            if (CurrentScene.sceneType == SceneType.Event_1)
            {
                OilEventMenusController.instance.CloseModal();
            }
            else
            {
                GameLoader.Instance.CloseModal();
            }
        }

        void OnDestroy()
        {
            // Ends the subscription so later validation results no longer reach a destroyed
            // object.
            purchaseSub.Unsubscribe();
        }
    }
}
