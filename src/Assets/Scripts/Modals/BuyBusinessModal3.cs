/*
 * Runs the modal that offers to unlock a business in three ways: buy any item of the business's
 * stuff category in the market (or pay gold in place of that item), pay the opening price in cash,
 * or pay it in gold. OnEnable reads the business from GameLoader.Instance.currentBusinessSignal
 * and fills every label, sprite and button state from it. The listeners wired once in Awake act on
 * that same business field. A successful payment sets a flag on the business, shows the next modal
 * and closes this one. A shortfall, or a trip to the market, pushes the Market or Bank screen,
 * records this modal in restoreModal.value and hides the UI canvas.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Tapitalist;

public class BuyBusinessModal3 : MonoBehaviour
{
    [SerializeField]
    Text businessNameText;
    [SerializeField]
    Button closeButton;
    [SerializeField]
    Button toMarketButton;
    [SerializeField]
    Button stuffImageButton;
    [SerializeField]
    Button stuffPayGoldButton;
    [SerializeField]
    Button payBacksButton;
    [SerializeField]
    Button payGoldButton;
    [SerializeField]
    RectTransform panelRectTransform;
    [SerializeField]
    Text bubble;
    [SerializeField]
    Image stuffImage;
    /// <summary>
    /// Serialized, but OnEnable overwrites it with GameLoader.Instance.currentBusinessSignal each
    /// time the modal is shown, and every handler reads or changes this object.
    /// </summary>
    [SerializeField]
    Business business;
    float height = 221f;

    bool cond1;
    bool cond2;

    public const int STUFF_GOLD_PRICE_TUTORIAL = 21;

    int _stuffGoldPrice = 7;
    /// <summary>
    /// Gold price for skipping the item purchase. While the tutorial step is at or before
    /// TeachToBuyBooster50Percents, the getter returns the constant 21 and ignores the backing
    /// field. After that step it returns _stuffGoldPrice, which is 7 unless it has been set. The
    /// setter only changes the backing field, so a new value has no effect during those early
    /// tutorial steps.
    /// </summary>
    int stuffGoldPrice
    {
        get
        {
            if (TutorialManager.Instance.Step <= TutorialManager.TutorialStep.TeachToBuyBooster50Percents)
            {
                return STUFF_GOLD_PRICE_TUTORIAL;
            }
            return _stuffGoldPrice;
        }
        set
        {
            _stuffGoldPrice = value;
        }
    }

    ModalTutorialArrows tutorialArrows;

    void Awake()
    {
        // Arrow overlays built from two resource paths; OnEnable hands them the current business
        // through CheckBusiness.
        tutorialArrows = new ModalTutorialArrows(transform, new string[] { "Modals/arrowBusinessModal3", "Modals/arrowBusinessModal3_2" });
        // Listeners are added once here rather than in OnEnable, so showing and hiding the modal
        // repeatedly does not stack duplicate handlers; the market button and the item image both
        // lead to ToMarket.
        closeButton.onClick.AddListener(CloseWindow);
        toMarketButton.onClick.AddListener(ToMarket);
        stuffImageButton.onClick.AddListener(ToMarket);
        stuffPayGoldButton.onClick.AddListener(StuffPayGold);
        payBacksButton.onClick.AddListener(PayBacks);
        payGoldButton.onClick.AddListener(PayGold);
        // The same label is written again in OnEnable, because the getter reads the tutorial step
        // at the moment it is called and the step can move between showings.
        stuffPayGoldButton.transform.Find("PriceText").GetComponent<Text>().text = stuffGoldPrice.ToString();
    }

    void OnEnable()
    {
        // Must come first in OnEnable, since every later line reads business; the title's
        // localization key is "business" followed by the business's name.
        business = GameLoader.Instance.currentBusinessSignal;
        businessNameText.text =
            SmartLocalization.LanguageManager.Instance.GetTextValue("business" + business.name);

        stuffPayGoldButton.transform.Find("PriceText").GetComponent<Text>().text = stuffGoldPrice.ToString();
        // Affordability shows on the market button: btnSprites[1] when the cheapest item in the
        // category costs no more than the cash balance (an equal amount counts as affordable),
        // otherwise btnSprites[0].
        if (MarketCanvas.GetPriceOfCheapestStuff(business.stuffCategory) <=
            GameLoader.Instance.player.Balance)
        {
            toMarketButton.GetComponent<Image>().sprite = GameResources.Instance.btnSprites[1];
        }
        else
        {
            toMarketButton.GetComponent<Image>().sprite = GameResources.Instance.btnSprites[0];
        }
        // The bubble is the intro string, a space, then a phrase chosen per category, and imgName
        // picks the item image under Market/. A category not listed in the switch keeps imgName
        // "0", and its bubble ends with the intro and the trailing space.
        string buff = SmartLocalization.LanguageManager.Instance.GetTextValue("buyBusinessModal3_Text1") + " ";
        string imgName = "0";
        switch (business.stuffCategory)
        {
            case Stuff.Category.Trailer:
                imgName = "1200";
                buff += SmartLocalization.LanguageManager.Instance.GetTextValue("anyTrailer");
                break;
            case Stuff.Category.Motorbike:
                imgName = "1102";
                buff += SmartLocalization.LanguageManager.Instance.GetTextValue("anyMotorbike");
                break;
            case Stuff.Category.Homestad:
                imgName = "0";
                buff += SmartLocalization.LanguageManager.Instance.GetTextValue("anyHomestad");
                break;
            case Stuff.Category.Car:
                imgName = "100";
                buff += SmartLocalization.LanguageManager.Instance.GetTextValue("anyCar");
                break;
            case Stuff.Category.Gym:
                imgName = "200";
                buff += SmartLocalization.LanguageManager.Instance.GetTextValue("anyGym");
                break;
            case Stuff.Category.SwimmingPool:
                imgName = "300";
                buff += SmartLocalization.LanguageManager.Instance.GetTextValue("anySwimmingPool");
                break;
            case Stuff.Category.EntertainmentArea:
                imgName = "400";
                buff += SmartLocalization.LanguageManager.Instance.GetTextValue("anyEntertaiment");
                break;
            case Stuff.Category.Minibar:
                imgName = "500";
                buff += SmartLocalization.LanguageManager.Instance.GetTextValue("anyMinibar");
                break;
            case Stuff.Category.SecurityService:
                imgName = "1000";
                buff += SmartLocalization.LanguageManager.Instance.GetTextValue("anySecurity");
                break;
            case Stuff.Category.Boat:
                imgName = "900";
                buff += SmartLocalization.LanguageManager.Instance.GetTextValue("anyBoat");
                break;
            case Stuff.Category.Tile:
                // Tile is the only case whose image path includes a subfolder, giving
                // Market/Tile/702.
                imgName = "Tile/702";
                buff += SmartLocalization.LanguageManager.Instance.GetTextValue("anyTile");
                break;
            case Stuff.Category.Chopper:
                imgName = "1300";
                buff += SmartLocalization.LanguageManager.Instance.GetTextValue("anyChopper");
                break;
            case Stuff.Category.Android:
                imgName = "1400";
                buff += SmartLocalization.LanguageManager.Instance.GetTextValue("anyAndroid");
                break;
            case Stuff.Category.Plane:
                imgName = "1500";
                buff += SmartLocalization.LanguageManager.Instance.GetTextValue("anyPlane");
                break;
            default:
                break;
        }
        bubble.text = buff;
        stuffImage.sprite = Resources.Load<Sprite>("Market/" + imgName);

        //Pay Backs
        string payBacks = SmartLocalization.LanguageManager.Instance.GetTextValue("payCash") +
            "\n" + MyUtils.FormatMoney(business.openingPriceBacks) + "$";
        payBacksButton.GetComponentInChildren<Text>().text = payBacks;
        // Long labels get the smaller font. A total length of 23 or more, counting the newline and
        // the dollar sign, gives size 13; anything shorter gives 15. For example, a 9-character
        // caption, the newline and a 12-character price string make 22 characters and stay at 15.
        if (payBacks.Length >= 23)
        {
            payBacksButton.GetComponentInChildren<Text>().fontSize = 13;
        }
        else
        {
            payBacksButton.GetComponentInChildren<Text>().fontSize = 15;
        }
        //Pay Gold
        payGoldButton.GetComponentInChildren<Text>().text =
            business.openingPriceGold.ToString();
        
        // PayBacks subtracts the price with no balance check of its own and depends on this line:
        // the button is disabled whenever the balance is below openingPriceBacks.
        payBacksButton.interactable = GameLoader.Instance.player.Balance < business.openingPriceBacks ? false : true;
        // Cleared on every opening; the handlers that leave for another screen set only
        // restoreModal.value, never exists.
        GameLoader.Instance.restoreModal.exists = false;
        GameResources.Instance.PlaySound(GameResources.SoundsType.ModalOpened);

        // Called last, after business has been replaced, so the arrows are checked against the
        // business now on display.
        tutorialArrows.CheckBusiness(business);
    }

    /// <summary>
    /// Passes the category to MarketCanvas through a static field and sets isMovedFromBusiness
    /// before pushing the Market screen. It then records this modal for restoring, closes it and
    /// hides the UI canvas.
    /// </summary>
    void ToMarket()
    {
        GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
        MarketCanvas.businessCategory = business.stuffCategory;
        GameLoader.Instance.isMovedFromBusiness = true;
        GameLoader.Instance.PushScreen((int)ScreenName.Market);
        GameLoader.Instance.restoreModal.value = ModalName.BuyBusinessModal3;
        GameLoader.Instance.CloseModal();
        UICanvas.Instance.gameObject.SetActive(false);
    }

    /// <summary>
    /// Gold stands in for buying an item. With too little gold it leaves for the Bank the same way
    /// PayGold does, but plays no click sound. Otherwise it deducts stuffGoldPrice (21 during the
    /// early tutorial, 7 after), sets stuffGoldPaid to 1 and opens BuyBusinessModal1.
    /// </summary>
    void StuffPayGold()
    {
        if (GameLoader.Instance.player.Gold < stuffGoldPrice)
        {
            GameLoader.Instance.PushScreen((int)ScreenName.Bank);
            GameLoader.Instance.restoreModal.value = ModalName.BuyBusinessModal3;
            GameLoader.Instance.CloseModal();
            UICanvas.Instance.gameObject.SetActive(false);
        }
        else
        {
            GameLoader.Instance.player.Gold -= stuffGoldPrice;
            business.stuffGoldPaid = 1;
            GameResources.Instance.PlaySound(GameResources.SoundsType.SpendGold);
            GameLoader.Instance.ShowModal(ModalName.BuyBusinessModal1);
            GameLoader.Instance.CloseModal();
        }
    }

    /// <summary>
    /// The check is a strict less-than, so gold exactly equal to openingPriceGold is enough to pay.
    /// On success this handler sets the same backsPaid flag that cash payment sets, repaints the
    /// lock sprite of the wrapper found by the business's name, and opens BuyBusinessModal2.
    /// </summary>
    void PayGold()
    {
        if (GameLoader.Instance.player.Gold < business.openingPriceGold)
        {
            GameLoader.Instance.PushScreen((int)ScreenName.Bank);
            GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
            GameLoader.Instance.restoreModal.value = ModalName.BuyBusinessModal3;
            GameLoader.Instance.CloseModal();
            UICanvas.Instance.gameObject.SetActive(false);
        }
        else
        {
            GameLoader.Instance.player.Gold -= business.openingPriceGold;
            GameLoader.Instance.gameLevels[business.gameLevel].Expenditure +=
                business.openingPriceBacks;
            business.backsPaid = 1;
            GameResources.Instance.PlaySound(GameResources.SoundsType.SpendGold);
            BusinessRetriever.Instance
                .GetBusinessWrapperByName(business.name)
                .RepaintLockSprite();
            GameLoader.Instance.ShowModal(ModalName.BuyBusinessModal2);
            GameLoader.Instance.CloseModal();
        }
    }

    /// <summary>
    /// Cash unlock: the price comes off the balance and is added to both the player's Expenditure
    /// and the level's Expenditure. The flag, lock repaint and follow-up modal are the same as in
    /// PayGold.
    /// </summary>
    void PayBacks()
    {
        GameLoader.Instance.player.Balance -= business.openingPriceBacks;
        GameLoader.Instance.player.Expenditure += business.openingPriceBacks;
        GameLoader.Instance.gameLevels[business.gameLevel].Expenditure +=
            business.openingPriceBacks;
        business.backsPaid = 1;
        GameResources.Instance.PlaySound(GameResources.SoundsType.SpendBucks);
        BusinessRetriever.Instance
                .GetBusinessWrapperByName(business.name)
                .RepaintLockSprite();
        GameLoader.Instance.ShowModal(ModalName.BuyBusinessModal2);
        GameLoader.Instance.CloseModal();
    }

    /// <summary>
    /// Unlike the other exits, this one clears restoreModal.exists and disables the main camera's
    /// TouchCamera component before closing.
    /// </summary>
    void CloseWindow()
    {
        GameResources.Instance.PlaySound(GameResources.SoundsType.ModalClosed);
        Camera.main.GetComponent<TouchCamera>().enabled = false;
        GameLoader.Instance.restoreModal.exists = false;
        GameLoader.Instance.CloseModal();
    }
}
