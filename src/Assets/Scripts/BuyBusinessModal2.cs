/*
 * Asks for an item from the current business's required market category before the business opens.
 * It offers two ways forward: going to the market, or paying a gold price to skip the item. The
 * business is read from GameLoader.currentBusinessSignal on each enable, and the speech bubble and
 * picture come from its stuffCategory. Leaving for the market or the bank records
 * BuyBusinessModal3 in GameLoader.restoreModal before closing. Opening or closing the modal
 * normally sets restoreModal.exists to false. Paying gold ends in Success, which counts the
 * activation, unlocks the business, starts its timer and closes the modal.
 */
using UnityEngine;
using UnityEngine.UI;
using Tapitalist;

public class BuyBusinessModal2 : MonoBehaviour {
    [SerializeField]
    private Text businessNameText;

    [SerializeField]
    private Button closeButton;

    [SerializeField]
    private Button toMarketButton;
    [SerializeField]
    private Button stuffImageButton;
    [SerializeField]
    private Button stuffPayGoldButton;

    [SerializeField]
    private RectTransform panelRectTransform;

    [SerializeField]
    Text bubble;
    [SerializeField]
    Image stuffImage;
    [SerializeField]
    Tapitalist.Business business;

    bool cond1, cond2;
    ModalTutorialArrows tutorialArrows;

    float height = 221f;
    int _stuffGoldPrice = 7;
    /// <summary>
    /// The price depends on the business and the tutorial. Donuts or Burgers cost 21 while
    /// TutorialStep is at or before Finished in enum order. Everything else costs _stuffGoldPrice,
    /// which starts at 7.
    /// </summary>
    private int stuffGoldPrice
    {
        get
        {
            if ((business.name == Business.Name.Donuts || business.name == Business.Name.Burgers) && TutorialManager.Instance.Step <= TutorialManager.TutorialStep.Finished)
            {
                return 21;
            }
            else
            {
                return _stuffGoldPrice;
            }
        }
        set
        {
            _stuffGoldPrice = value;
        }
    }

    /// <summary>
    /// Listeners are added once here, so reopening the modal does not add duplicates.
    /// </summary>
    void Awake()
    {
        tutorialArrows = new ModalTutorialArrows(transform, new string[] { "Modals/arrowBusinessModal2" });

        closeButton.onClick.AddListener(CloseWindow);
        toMarketButton.onClick.AddListener(ToMarket);
        stuffImageButton.onClick.AddListener(ToMarket);
        stuffPayGoldButton.onClick.AddListener(StuffPayGold);
        stuffPayGoldButton.transform.Find("PriceText").GetComponent<Text>().text = stuffGoldPrice.ToString();
    }

    void OnEnable()
    {
        business = Tapitalist.GameLoader.Instance.currentBusinessSignal;
        businessNameText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("business" + business.name);
        // Recomputed on each enable, because the price depends on the current business and
        // tutorial step, which the value set in Awake does not follow.
        stuffPayGoldButton.transform.Find("PriceText").GetComponent<Text>().text = stuffGoldPrice.ToString();
        // The market button uses btnSprites[1] when the cheapest item in the category is
        // affordable, for example cheapest 500 with a Balance of 800, and btnSprites[0] otherwise.
        if (MarketCanvas.GetPriceOfCheapestStuff(business.stuffCategory) <= Tapitalist.GameLoader.Instance.player.Balance)
        {
            toMarketButton.GetComponent<Image>().sprite = GameResources.Instance.btnSprites[1];
        }
        else
        {
            toMarketButton.GetComponent<Image>().sprite = GameResources.Instance.btnSprites[0];
        }
        string bubbleText = SmartLocalization.LanguageManager.Instance.GetTextValue("buyBusinessModal3_Text1") + " ";
        // spriteId names a sprite under Resources/Market. A category not listed keeps "0" and gets
        // no category name appended to the bubble.
        string spriteId = "0";
        switch (business.stuffCategory)
        {
            case Stuff.Category.Trailer:
                spriteId = "1200";
                bubbleText += SmartLocalization.LanguageManager.Instance.GetTextValue("anyTrailer");
                break;
            case Stuff.Category.Motorbike:
                spriteId = "1102";
                bubbleText += SmartLocalization.LanguageManager.Instance.GetTextValue("anyMotorbike");
                break;
            case Stuff.Category.Homestad:
                spriteId = "0";
                bubbleText += SmartLocalization.LanguageManager.Instance.GetTextValue("anyHomestad");
                break;
            case Stuff.Category.Car:
                spriteId = "100";
                bubbleText += SmartLocalization.LanguageManager.Instance.GetTextValue("anyCar");
                break;
            case Stuff.Category.Gym:
                spriteId = "200";
                bubbleText += SmartLocalization.LanguageManager.Instance.GetTextValue("anyGym");
                break;
            case Stuff.Category.SwimmingPool:
                spriteId = "300";
                bubbleText += SmartLocalization.LanguageManager.Instance.GetTextValue("anySwimmingPool");
                break;
            case Stuff.Category.EntertainmentArea:
                spriteId = "400";
                bubbleText += SmartLocalization.LanguageManager.Instance.GetTextValue("anyEntertaiment");
                break;
            case Stuff.Category.Minibar:
                spriteId = "500";
                bubbleText += SmartLocalization.LanguageManager.Instance.GetTextValue("anyMinibar");
                break;
            case Stuff.Category.SecurityService:
                spriteId = "1000";
                bubbleText += SmartLocalization.LanguageManager.Instance.GetTextValue("anySecurity");
                break;
            case Stuff.Category.Boat:
                spriteId = "900";
                bubbleText += SmartLocalization.LanguageManager.Instance.GetTextValue("anyBoat");
                break;
            case Stuff.Category.Tile:
                // Tile sprites are loaded from a subfolder of Market.
                spriteId = "Tile/702";
                bubbleText += SmartLocalization.LanguageManager.Instance.GetTextValue("anyTile");
                break;
            case Stuff.Category.Chopper:
                spriteId = "1300";
                bubbleText += SmartLocalization.LanguageManager.Instance.GetTextValue("anyChopper");
                break;
            case Stuff.Category.Android:
                spriteId = "1400";
                bubbleText += SmartLocalization.LanguageManager.Instance.GetTextValue("anyAndroid");
                break;
            case Stuff.Category.Plane:
                spriteId = "1500";
                bubbleText += SmartLocalization.LanguageManager.Instance.GetTextValue("anyPlane");
                break;
        }
        bubbleText += " Х-0";
        bubble.text = bubbleText;
        stuffImage.sprite = Resources.Load<Sprite>("Market/" + spriteId);
        // restoreModal.exists is cleared each time this modal opens.
        GameLoader.Instance.restoreModal.exists = false;
        GameResources.Instance.PlaySound(GameResources.SoundsType.ModalOpened);
        tutorialArrows.CheckBusiness(business);
    }

    private void ToMarket()
    {
        // The category is handed to MarketCanvas through a static field before the market screen
        // is pushed.
        MarketCanvas.businessCategory = business.stuffCategory;
        Tapitalist.GameLoader.Instance.PushScreen((int)Tapitalist.ScreenName.Market);
        // restoreModal.value is set before CloseModal, and the main UI canvas is hidden only after
        // the modal has closed.
        Tapitalist.GameLoader.Instance.restoreModal.value = ModalName.BuyBusinessModal3;
        Tapitalist.GameLoader.Instance.CloseModal();
        UICanvas.Instance.gameObject.SetActive(false);
    }

    private void StuffPayGold()
    {
        // Too little gold leads to the bank, setting the restore value just as the market path
        // does. Enough gold deducts stuffGoldPrice, so paying 21 out of 30 leaves 9, and then
        // opens the business.
        if (Tapitalist.GameLoader.Instance.player.Gold < stuffGoldPrice)
        {
            Tapitalist.GameLoader.Instance.PushScreen((int)Tapitalist.ScreenName.Bank);
            //closing window
            GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
            Tapitalist.GameLoader.Instance.restoreModal.value = ModalName.BuyBusinessModal3;
            Tapitalist.GameLoader.Instance.CloseModal();
            UICanvas.Instance.gameObject.SetActive(false);
        }
        else
        {
            Tapitalist.GameLoader.Instance.player.Gold -= stuffGoldPrice;
            business.stuffGoldPaid = 1;
            GameResources.Instance.PlaySound(GameResources.SoundsType.SpendGold);
            Success();
        }
    }

    /// <summary>
    /// Always plays ModalClosed, since this modal has no sound flag, and clears restoreModal.exists
    /// before closing.
    /// </summary>
    private void CloseWindow()
    {
        GameResources.Instance.PlaySound(GameResources.SoundsType.ModalClosed);
        Camera.main.GetComponent<TouchCamera>().enabled = false;
        Tapitalist.GameLoader.Instance.restoreModal.exists = false;
        Tapitalist.GameLoader.Instance.CloseModal();
    }

    private void Success()
    {
        Tapitalist.GameLoader.Instance.gameLevels[business.gameLevel].ActivatedBusinesses++;
        BusinessUnlocked.UnlockBusiness(business);
        // Uses the same timer rule as the purchase modal: with booster2X active, an activationTime
        // of 60 starts the timer at 30.
        if (Tapitalist.GameLoader.Instance.booster2X.IsActive)
        {
            business.timer = business.activationTime / 2;
        }
        else
        {
            business.timer = business.activationTime;
        }
        CloseWindow();
    }
}
