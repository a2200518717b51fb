/*
 * Drives the booster purchase popup, which shows the chosen booster's picture, description,
 * durations and prices. It offers three ways to get the booster: gold, a rewarded ad or an in-app
 * purchase. Behaviour that differs by location lives in a BoosterModalLogic held in a static
 * field, so the static SetBooster must run before the popup is enabled. The IAP price arrives
 * through CodelessIAPStoreListener.productInfo. A completed store purchase goes through
 * PurchasesController validation and the SuccessfullValidationProduct event before the booster is
 * granted. OnDestroy detaches each event subscribed in Awake and Start.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Purchasing;
using UnityEngine.Analytics;

public class BoosterModalBase : MonoBehaviour {
    [SerializeField]
    private RectTransform bgTransform;
    [SerializeField]
    private Button closeButton;
    [SerializeField]
    private Button buyGoldButton;
    [SerializeField]
    private Button showAdButton;
    [SerializeField]
    private Button purchaseButton;
    [SerializeField]
    private Image boosterImage;
    [SerializeField]
    private Text descriptionText;
    [SerializeField]
    private Text iapPriceText;
    [SerializeField]
    private Text goldPriceText;
    [SerializeField]
    private List<Text> timeTexts;
    [SerializeField]
    private List<Sprite> boosterSprites;

    private IEnumerator productRoutine;
    private Subscription purchaseSub;

    private static Booster _booster;

    /// <summary>
    /// Awake captures the prefab's size and position here, so SetUpSize can restore them after
    /// showing the shortened 300 percent layout.
    /// </summary>
    private Vector2 fullSize;
    private Vector2 positionOfModal;

    private const float SHORT_SIZE_HEIGHT = 306.3f;
    private static BoosterModalLogic modalLogic;

    private void Awake()
    {
        fullSize = bgTransform.sizeDelta;
        positionOfModal = bgTransform.anchoredPosition;
        Ads.rewardVideoFinished += AdsEventCompleted;
    }

    /// <summary>
    /// Unity runs Start once, after the first OnEnable, so modalLogic.booster has already been
    /// defaulted when the gold price label is read here. The event subscriptions are made here
    /// once, not on every enable.
    /// </summary>
    public virtual void Start()
    {
        buyGoldButton.GetComponentInChildren<Text>().text = modalLogic.booster.GoldPrice.ToString();
        // Clearing before adding keeps exactly one purchase callback on the IAPButton.
        purchaseButton.GetComponent<IAPButton>().onPurchaseComplete.RemoveAllListeners();
        purchaseButton.GetComponent<IAPButton>().onPurchaseComplete.AddListener(PurchaseCompleted);
        CodelessIAPStoreListener.productInfo += ProductInfoRecieved;
        purchaseSub = EventAggregator.SuccessfullValidationProduct.Subscribe((PurchaseData buyProduct) => ResultOfPurchasing(buyProduct));
    }

    public virtual void OnEnable()
    {
        // OnEnable runs on every reopen, so each button's listeners are cleared first to keep
        // handlers from stacking.
        closeButton.onClick.RemoveAllListeners();
        closeButton.onClick.AddListener(modalLogic.Close);
        buyGoldButton.onClick.RemoveAllListeners();
        buyGoldButton.onClick.AddListener(modalLogic.BuyGold);
        showAdButton.onClick.RemoveAllListeners();
        showAdButton.onClick.AddListener(ShowAd);
        // Falls back to the 2X booster when none was chosen. modalLogic itself must already exist,
        // or this line throws a NullReferenceException.
        if (modalLogic.booster == null)
        {
            Debug.LogWarning("No booster is choosed, setting up default");
            modalLogic.SetBooster(Tapitalist.GameLoader.Instance.booster2X);
        }
        SetUpInfo();
        SetUpSize();
        transform.position = new Vector3(0, Camera.main.transform.position.y, 10);
        GameResources.Instance.PlaySound(GameResources.SoundsType.ModalOpened);
        transform.position = new Vector3(0, Camera.main.transform.position.y, 10);
        // The ad button's state is decided once, when the popup opens, and is not checked again
        // while it stays open.
        if (Ads.Instance.IsReady)
        {
            showAdButton.interactable = true;
        }
        else
        {
            showAdButton.interactable = false;
        }
    }

    void SetUpSize()
    {
        // Booster300Percents gets the shorter height at the same width, and every other type gets
        // the captured full size. The position is reset in both cases.
        if (modalLogic.booster.boosterType == Booster.BoosterType.Booster300Percents)
        {
            bgTransform.sizeDelta = new Vector2(fullSize.x, SHORT_SIZE_HEIGHT);
        }
        else
        {
            bgTransform.sizeDelta = fullSize;
        }
        bgTransform.anchoredPosition = positionOfModal;
    }

    void SetUpInfo()
    {
        // boosterSprites is indexed by the enum's integer value, so the list order must match the
        // order of BoosterType.
        boosterImage.sprite = boosterSprites[(int)modalLogic.booster.boosterType];
        string description = string.Empty;
        switch (modalLogic.booster.boosterType)
        {
            case Booster.BoosterType.Booster100Percents:
                description = "boosterReward_Text";
                break;
            case Booster.BoosterType.Booster300Percents:
                description = "booster300Percents_Text";
                break;
            case Booster.BoosterType.BoosterAcceleration:
            // Any type not listed above, including BoosterAcceleration, uses the faster-booster
            // description key.
            default:
                description = "booster2XFaster_Text";
                break;
        }
        // For the 300 percent booster, the ad button and the first duration label are hidden;
        // other types show them again when the popup is reused.
        if (modalLogic.booster.boosterType == Booster.BoosterType.Booster300Percents)
        {
            timeTexts[0].gameObject.SetActive(false);
            showAdButton.gameObject.SetActive(false);
        }
        else
        {
            timeTexts[0].gameObject.SetActive(true);
            showAdButton.gameObject.SetActive(true);
        }
        descriptionText.text = SmartLocalization.LanguageManager.Instance.GetTextValue(description);
        // Durations are divided down for display: an operatingTime of 1800 shows "30 min", and a
        // boosterIAPTime of 7200 shows "2 hours". timeTexts needs at least three entries.
        timeTexts[0].text = (modalLogic.booster.operatingTime / 60f) + " " + SmartLocalization.LanguageManager.Instance.GetTextValue("min");
        timeTexts[1].text = timeTexts[0].text;
        timeTexts[2].text = (modalLogic.booster.boosterIAPTime / 3600) + " " + SmartLocalization.LanguageManager.Instance.GetTextValue("hours");
        goldPriceText.text = modalLogic.booster.boosterGoldPrice.ToString();
        // The IAPButton is pointed at this booster's product before the price wait starts.
        purchaseButton.GetComponent<IAPButton>().productId = modalLogic.booster.boosterIAPName;
        productRoutine = WaitingForPriceRoutine();
        StartCoroutine(productRoutine);
    }

    /// <summary>
    /// Waits three frames, then repeats the product lookup every three seconds. It ends only when
    /// ProductInfoRecieved stops it for a matching product.
    /// </summary>
    IEnumerator WaitingForPriceRoutine()
    {
        yield return null;
        yield return null;
        yield return null;
        while (true)
        {
            Product product = CodelessIAPStoreListener.Instance.GetProduct(modalLogic.booster.boosterIAPName);
            yield return new WaitForSeconds(3.0f);
        }
    }
    private void ProductInfoRecieved(Product product)
    {
        // productInfo is raised for every product, so notifications for other product ids are
        // ignored.
        if (modalLogic.booster.boosterIAPName != product.definition.id)
        {
            return;
        }
        if (productRoutine != null)
        {
            StopCoroutine(productRoutine);
            productRoutine = null;
        }

        iapPriceText.text = product.metadata.localizedPriceString;
    }

    /// <summary>
    /// The booster is not granted here; the product is sent for validation tagged with the Booster
    /// place, and ResultOfPurchasing grants it afterwards.
    /// </summary>
    private void PurchaseCompleted(Product product)
    {
        PurchasesController.ValidatePurchase(product, PurchaseData.PurchasePlace.Booster);
    }
    private void ResultOfPurchasing(PurchaseData purchaseData)
    {
        // The validation event is shared with other purchase places, so only results tagged
        // Booster are handled here.
        if (purchaseData == null || purchaseData.purchasePlace != PurchaseData.PurchasePlace.Booster) {
            return;
        }
        GameAnalytics.Instance.SendPurchaseGoldEvent(purchaseData.product.definition.id, "none", (float)purchaseData.product.metadata.localizedPrice, purchaseData.product.metadata.isoCurrencyCode);
        // Passing true marks the booster as bought through an in-app purchase.
        modalLogic.BuyBooster(true);
        modalLogic.Close();
    }

    void ShowAd()
    {
        modalLogic.CallAds();
        // Cleared after the ad starts, so the later Close plays the click sound instead of the
        // modal-closed sound.
        modalLogic.playCloseSound = false;
    }

    void AdsEventCompleted(GameAnalytics.RewardedVideoType rewardType, bool isSuccessful)
    {
        // Closes the popup for any of the three booster reward types, whether or not isSuccessful
        // is true.
        if (rewardType == GameAnalytics.RewardedVideoType.Booster100Percents ||
            rewardType == GameAnalytics.RewardedVideoType.Booster300Percents || 
            rewardType == GameAnalytics.RewardedVideoType.BoosterAcceleration) {
            modalLogic.Close();
        }
    }
    /// <summary>
    /// Must be called before the popup is enabled. When isMainLocation is true it selects
    /// BoosterModalLogic; otherwise it selects BoosterModalEventLogic.
    /// </summary>
    public static void SetBooster(Booster booster, bool isMainLocation)
    {
        _booster = booster;
        if (isMainLocation)
        {
            modalLogic = new BoosterModalLogic(booster);
        }
        else
        {
            modalLogic = new BoosterModalEventLogic(booster);
        }
    }

    void OnDestroy()
    {
        Ads.rewardVideoFinished -= AdsEventCompleted;
        CodelessIAPStoreListener.productInfo -= ProductInfoRecieved;
        // purchaseSub stays null if Start never ran, hence the null-conditional call.
        purchaseSub?.Unsubscribe();
    }
}
