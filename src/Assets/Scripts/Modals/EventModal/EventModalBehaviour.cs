/*
 * Drives the final event modal, which offers an in-app purchase that extends the event. Each
 * enable resets the texts, hides the confirm pop-up and starts a polling coroutine. When the store
 * listener reports the event product, that coroutine is stopped and the localized price is shown.
 * A completed purchase is sent for validation, and the validated result comes back through an
 * aggregator subscription filtered by purchase place; it then extends the event and closes the
 * modal. Closing goes through a confirm pop-up that records the modal as shown before leaving.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class EventModalBehaviour : MonoBehaviour
{
    [SerializeField]
    [Header("Main")]
    Text mainText;
    [SerializeField]
    Button mainCloseBtn;
    [SerializeField]
    IAPButton purchaseBtn;
    [SerializeField]
    Text purchaseBtnText;
    [SerializeField]
    Text purchasePriceText;
    [SerializeField]
    [Header("ConfirmPopUp")]
    GameObject popUpObj;
    [SerializeField]
    GameObject popUpFader;
    [SerializeField]
    Button popUpCloseBtn;
    [SerializeField]
    Button popUpConfirmBtn;

    /// <summary>
    /// Handle to the price coroutine, so OnEnable and ProductInfoRecieved can stop it; null means
    /// no polling is running.
    /// </summary>
    IEnumerator productRoutine;
    /// <summary>
    /// Kept from Awake so OnDestroy can unsubscribe from validation results.
    /// </summary>
    Subscription purchaseSub;

    const string EVENT_PRODUCT_ID = "ru.torvibex.fingame.oileventextend";

    void Awake()
    {
        mainCloseBtn.onClick.AddListener(Close);

        popUpCloseBtn.onClick.AddListener(PopUpClose);
        popUpConfirmBtn.onClick.AddListener(PopUpConfirm);

        CodelessIAPStoreListener.productInfo += ProductInfoRecieved;

        // Clearing first leaves PurchaseCompleted as the only purchase-complete handler, including
        // over any listeners wired in the inspector.
        purchaseBtn.onPurchaseComplete.RemoveAllListeners();
        purchaseBtn.onPurchaseComplete.AddListener(PurchaseCompleted);

        purchaseSub = EventAggregator.SuccessfullValidationProduct.Subscribe(ResultOfPurchasing);
    }

    void OnEnable()
    {
        mainText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("eventFinalModal_Text_1");
        purchaseBtnText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("eventFinalModal_Text_4");

        purchasePriceText.gameObject.SetActive(false);

        popUpFader.SetActive(false);
        popUpObj.SetActive(false);

        // Stopping the previous routine before starting a new one keeps at most one polling
        // coroutine across repeated enables.
        if (productRoutine != null)
        {
            StopCoroutine(productRoutine);
            productRoutine = null;
        }
        productRoutine = WaitingForPriceRoutine();
        StartCoroutine(productRoutine);
    }

    IEnumerator WaitingForPriceRoutine()
    {
        yield return null;
        yield return null;
        yield return null;

        // Looks the product up every three seconds until ProductInfoRecieved or the next OnEnable
        // stops the routine.
        while (true)
        {
            var product = CodelessIAPStoreListener.Instance.GetProduct(EVENT_PRODUCT_ID);

            yield return new WaitForSeconds(3);
        }
    }

    void ProductInfoRecieved(Product product)
    {
        if (EVENT_PRODUCT_ID == product.definition.id)
        {
            if (productRoutine != null)
            {
                StopCoroutine(productRoutine);
                productRoutine = null;
            }
        }

        // The price is displayed only once no polling routine is running. A notification for the
        // event product clears the routine just above, so it always reaches the display, while
        // other products are ignored as long as polling continues.
        if (productRoutine != null)
            return;

        purchaseBtnText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("eventFinalModal_Text_2");
        purchasePriceText.gameObject.SetActive(true);
        // Joins price and currency code with a space, so a localizedPrice of 4.99 with code USD
        // shows "4.99 USD".
        purchasePriceText.text = product.metadata.localizedPrice + " " + product.metadata.isoCurrencyCode;
    }

    /// <summary>
    /// The main close button only opens the confirm pop-up; leaving the modal happens in
    /// PopUpConfirm.
    /// </summary>
    void Close()
    {
        GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
        popUpObj.SetActive(true);
        popUpFader.SetActive(true);
    }

    void PopUpClose()
    {
        GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
        popUpObj.SetActive(false);
        popUpFader.SetActive(false);
    }

    void PopUpConfirm()
    {
        GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
        // Saved before branching, so the shown flag is set whichever way the modal is closed.
        PlayerPrefsSaves.SetBool("oilEventFinalModalShowed", true);
        // In the event scene the modal is closed through the event menu controller, and the screen
        // stack is popped and then cleared; elsewhere only the game loader's modal is closed.
        if (CurrentScene.sceneType == SceneType.Event_1)
        {
            OilEvent.OilEventMenusController.instance.CloseModal();
            Tapitalist.GameLoader.Instance.PopScreen();
            Tapitalist.GameLoader.Instance.ClearScreenStack();
        }
        else
        {
            Tapitalist.GameLoader.Instance.CloseModal();
        }
    }

    void PurchaseCompleted(Product product)
    {
        // The purchase place travels with the validation request so that ResultOfPurchasing can
        // pick out the results meant for this modal.
        PurchasesController.ValidatePurchase(product, PurchaseData.PurchasePlace.FinalEventModal);
    }

    void ResultOfPurchasing(PurchaseData purchaseData)
    {
        // Every validated purchase is published on the same aggregator, so null results and those
        // from other places are dropped here.
        if (purchaseData == null || purchaseData.purchasePlace != PurchaseData.PurchasePlace.FinalEventModal)
            return;

        GameAnalytics.Instance.SendPurchaseGoldEvent(purchaseData.product.definition.id, "none",
                    (float)purchaseData.product.metadata.localizedPrice, purchaseData.product.metadata.isoCurrencyCode);

        // After extending the event, the modal is closed; outside the event scene the event shop
        // screen is then pushed.
        Tapitalist.GameLoader.Instance.ExtendEvent();
        if (CurrentScene.sceneType == SceneType.Event_1)
        {
            OilEvent.OilEventMenusController.instance.CloseModal();
        }
        else
        {
            Tapitalist.GameLoader.Instance.CloseModal();
            Tapitalist.GameLoader.Instance.PushScreen((int)Tapitalist.ScreenName.EventShop);
        }
    }

    void OnDestroy()
    {
        CodelessIAPStoreListener.productInfo -= ProductInfoRecieved;
        purchaseSub.Unsubscribe();
    }
}
