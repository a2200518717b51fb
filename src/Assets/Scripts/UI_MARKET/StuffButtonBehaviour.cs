/*
 * Each market item is a button showing its price in bucks or gold and its icon. A purchase charges
 * the player, marks the stuff as bought and wakes any business that is waiting for that category.
 * After every purchase, the static updateMarket event makes every initialized button check again
 * whether it is affordable. The static stuffButtonAnimate event passes a button object to
 * listeners for the fly-away animation: decor sends a clone, so the original can be bought again,
 * while tiles and bushes send the button itself with its listeners removed. Some tutorial tiles
 * also listen for MarketCanvas broadcasts that show or hide a pointer arrow.
 */
using System.Linq;
using Tapitalist;
using UnityEngine;
using UnityEngine.UI;

public class StuffButtonBehaviour : MonoBehaviour
{
    // Цвета текстов кнопки
    private static readonly Color32 textDisabledColor = new Color32(255, 255, 255, 146);
    private static readonly Color32 textEnabledColor = new Color32(255, 255, 255, 255);
    /// <summary>
    /// Icon tint for items the player cannot afford: white at alpha 146.
    /// </summary>
    private static readonly Color32 iconDisabledColor = new Color32(255, 255, 255, 146);
    /// <summary>
    /// Shared by all buttons. Set to true after any Tile or Bush purchase and never reset to false
    /// here.
    /// </summary>
    public static bool isTilesPurchased = false;
    /// <summary>
    /// Each initialized button subscribes its CheckBalance here, so one raise after a purchase
    /// updates every affordability display at once.
    /// </summary>
    public static event GameLoader.SimpleAction updateMarket;
    public static event StuffButtonAnimate stuffButtonAnimate;
    public delegate void StuffButtonAnimate(GameObject button, Stuff.Category category);

    /// <summary>
    /// Guards Initialize, so a second call cannot re-add listeners or subscribe to the events
    /// twice.
    /// </summary>
    private bool isInitialize = false;
    private bool isGold;
    private int structureId;
    private long price;
    private Stuff.Category category;
    private RectTransform thisTransform;
    private Button mainButton;
    private Text bucksText;
    private Text goldText;
    private Image imageRenderer;
    private Image buttonImage;
    private Image buyButtonImage;
    private GameObject tutorialArrow;

    /// <summary>
    /// Expects the children "bucksBg/bucksText", "bucksBg", "decorBg/decorText" and "StuffImage" to
    /// exist. The icon path depends on the category: Decor with id 12 loads "Market/Decor/12", Tile
    /// or Bush with id 5 loads "Market/Tile/5", and any other category loads "Market/5".
    /// </summary>
    public void Initialize(int structureId, long price, Stuff.Category category, bool isGold = false)
    {
        if (isInitialize) return;
        isInitialize = true;
        this.structureId = structureId;
        this.isGold = isGold;
        this.price = price;
        this.category = category;
        mainButton = GetComponent<Button>();
        mainButton.onClick.AddListener(ButtonPressed);
        buttonImage = GetComponent<Image>();
        bucksText = transform.Find("bucksBg/bucksText").GetComponent<Text>();
        buyButtonImage = transform.Find("bucksBg").GetComponent<Image>();
        goldText = transform.Find("decorBg/decorText").GetComponent<Text>();
        imageRenderer = transform.Find("StuffImage").GetComponent<Image>();
        thisTransform = GetComponent<RectTransform>();
        var path = new System.Text.StringBuilder();
        path.Append("Market/");
        switch (category)
        {
            case Stuff.Category.Decor:
                path.Append("Decor/");
                break;
            case Stuff.Category.Tile:
            case Stuff.Category.Bush:
                path.Append("Tile/");
                break;
        }

        path.Append(structureId);
        imageRenderer.sprite = Resources.Load<Sprite>(path.ToString());
        // Gold prices are shown as a plain number on the decor panel with the bucks panel hidden.
        // Bucks prices are formatted by MyUtils.FormatMoney after a "$ " prefix.
        if (isGold)
        {
            transform.Find("bucksBg").gameObject.SetActive(false);
            transform.Find("decorBg").gameObject.SetActive(true);
            goldText.text = price.ToString();
        }
        else
        {
            bucksText.text = "$ " + MyUtils.FormatMoney(price);
        }

        CheckBalance();
        updateMarket += CheckBalance;

        // Only ids listed in MarketCanvas.TUTORIAL_TILE_ID listen for arrow broadcasts, so other
        // buttons never create an arrow.
        if (MarketCanvas.TUTORIAL_TILE_ID.Contains(structureId))
        {
            MarketCanvas.tutorialArrowSwitch += SwitchTutorialArrow;
        }
    }

    private void OnEnable()
    {
        // Before Initialize the cached components are null, so the refresh is skipped until then.
        if (isInitialize) CheckBalance();
    }

    /// <summary>
    /// If bucks are short, the press does nothing. If gold is short, the Bank screen opens instead.
    /// The charge happens in BuyStuff before any animation starts.
    /// </summary>
    private void ButtonPressed()
    {
        // Покупка улицы или стены
        if (!isGold && GameLoader.Instance.player.Balance < price)
        {
            return;
        }

        if (isGold && GameLoader.Instance.player.Gold < price)
        {
            GameLoader.Instance.PushScreen((int)ScreenName.Bank);
            return;
        }

        BuyStuff();

        // Декорации моментально улетают в аутофитинг. Остальные остаются и потом залетают в док
        if (category == Stuff.Category.Decor)
        {
            if (stuffButtonAnimate != null)
            {
                // Decor can be bought again, so a copy of this button is made at the same position
                // and size, its listeners are removed, and the copy is what gets animated while
                // the original stays in the list.
                var animationButton =
                    Instantiate(this.gameObject, transform.position, Quaternion.identity).GetComponent<Button>();
                animationButton.GetComponent<RectTransform>().sizeDelta = thisTransform.sizeDelta;
                animationButton.onClick.RemoveAllListeners();
                stuffButtonAnimate(animationButton.gameObject, category);
            }

            #region Gameanalitycs Event Send

            GameAnalytics.Instance.SendGoldWasteTargetsInfo(GameAnalytics.GoldWasteTargetType.PurchaseOfDecor,
                (int) price);
            GameAnalytics.Instance.SendGoldWasteDecor(structureId, (int) price);

            #endregion
        }
        else
        {
            if (stuffButtonAnimate != null)
            {
                // Tiles and bushes are bought once: this button itself is animated, and its
                // listeners are removed so it cannot charge a second time.
                mainButton.onClick.RemoveAllListeners();
                stuffButtonAnimate(this.gameObject, category);
            }
        }

        if (category == Stuff.Category.Tile || category == Stuff.Category.Bush) isTilesPurchased = true;
        // Raises the refresh for all buttons, this one included, now that the balance has dropped.
        updateMarket?.Invoke();
    }

    private void BuyStuff()
    {
        // Выбранный currency находим в gameloaders и меняем
        if (category == Stuff.Category.Decor)
        {
            // Decor adds to a stacked quantity, while other categories only change their purchase
            // status, which matches the single-buy handling in ButtonPressed.
            GameLoader.Instance.stuff[structureId].quantity++;
        }
        else
        {
            GameLoader.Instance.stuff[structureId].purchased = Structures.PurchseStatus.purchased;
        }


        if (isGold)
        {
            // Gold is kept as an int, so the long price is cast to int. A bucks purchase also adds
            // to Expenditure.
            GameLoader.Instance.player.Gold -= (int) price;
            GameResources.Instance.PlaySound(GameResources.SoundsType.SpendGold);
        }
        else
        {
            GameLoader.Instance.player.Balance -= price;
            GameLoader.Instance.player.Expenditure += price;
            GameResources.Instance.PlaySound(GameResources.SoundsType.SpendBucks);
        }

        #region GameAnalytics Event Send

        GameAnalytics.Instance.SendStuffPurchasedEvent(structureId, category);

        #endregion

        FindBusinessesForActivating(GameLoader.Instance.stuff[structureId]);
    }

    /// <summary>
    /// Этот метод пытается найти бизнесы по stuffCategory стаффа и продлить в них время, пока не добавится стафф.
    /// </summary>
    /// <param name="stuff"></param>
    private void FindBusinessesForActivating(Stuff stuff)
    {
        // Every matching business is switched, not just the first. A match has backsPaid or
        // goldPaid equal to 1, the same stuffCategory as the bought stuff, and state NotActive.
        // With the 2X booster active the build timer starts at half, so an activationTime of 600
        // gives 300. Each switch adds one to ActivatedBusinesses on that business's gameLevel.
        foreach (var b in GameLoader.Instance.businesses.Values)
        {
            if (b.backsPaid != 1 && b.goldPaid != 1) continue;
            if (b.stuffCategory != stuff.category) continue;
            if (b.state != Business.State.NotActive) continue;
            b.state = Business.State.Building;
            if (GameLoader.Instance.booster2X.IsActive)
            {
                b.timer = b.activationTime / 2;
            }
            else
            {
                b.timer = b.activationTime;
            }

            GameLoader.Instance.gameLevels[b.gameLevel].ActivatedBusinesses++;
        }
    }

    private void CheckBalance()
    {
        // Only bucks prices are compared with the balance, so gold-priced buttons always stay
        // interactable here. ButtonPressed sends the player to the Bank screen for those instead.
        if ((!isGold && GameLoader.Instance.player.Balance < price))
        {
            imageRenderer.color = iconDisabledColor;
            buyButtonImage.sprite = GameResources.Instance.stuffBuyButtons[1];
            mainButton.interactable = false;
        }
        else
        {
            imageRenderer.color = Color.white;
            buyButtonImage.sprite = GameResources.Instance.stuffBuyButtons[0];
            mainButton.interactable = true;
        }
    }

    public long GetPrice()
    {
        return price;
    }

    private void SwitchTutorialArrow(int structureId, bool isActive, Transform parentTransform)
    {
        // The broadcast reaches every tutorial button: buttons whose id does not match hide their
        // arrow. The arrow prefab is created once as a child on first use and then reused.
        if (this.structureId != structureId)
        {
            if (tutorialArrow != null) tutorialArrow.SetActive(false);
            return;
        }

        if (!isActive)
        {
            if (tutorialArrow != null) tutorialArrow.SetActive(false);
            return;
        }

        if (tutorialArrow == null)
        {
            tutorialArrow = Instantiate(Resources.Load<GameObject>("Modals/roadTileArrow"),
                this.transform);
        }

        tutorialArrow.SetActive(true);
        tutorialArrow.transform.position = this.transform.position;
    }

    private void OnDestroy()
    {
        // Unsubscribes from the static events so destroyed buttons are not called after a market
        // refresh or a tutorial broadcast.
        updateMarket -= CheckBalance;
        MarketCanvas.tutorialArrowSwitch -= SwitchTutorialArrow;
    }
}
