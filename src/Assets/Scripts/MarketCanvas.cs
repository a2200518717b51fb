/*
 * Builds and keeps up a scrollable shop list, grouped into three tabs: Estate, Decor and Tiles.
 * Initialize runs once from Awake. It clears the content field, creates a section panel for every
 * item category (Estate categories also get a heading) and fills the panels with buttons for
 * buyable items. It then subscribes to sale, purchase and balance events. Enabling the canvas
 * hides the touch camera and main UI and picks a tab from the current business's category.
 * SwitchMarketCategory shows only the objects registered for the chosen tab, and RefreshList
 * destroys sections that have become empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Tapitalist;

public sealed class MarketCanvas : MonoBehaviour
{
    [Header("Common UI")]
    [SerializeField] PlayerInfoBehaviour panelScript;
    [SerializeField] Button estateButton;
    [SerializeField] Button decorButton;
    [SerializeField] Button tilesButton;
    [SerializeField] Scrollbar verticalScroll;
    [SerializeField] DownArrowBehaviour arrowScript;

    [Header("Fabs")]
    [SerializeField, Space(10)] GameObject stuffButtonPrefab;
    [SerializeField] GameObject sectionPanel;
    [SerializeField] GameObject marketText;
    [SerializeField] RectTransform mainContentField;

    /// <summary>
    /// Maps each item category to the section panel that holds its buttons. An entry is removed
    /// when its panel empties, so ContainsKey tells whether a section currently exists.
    /// </summary>
    private Dictionary<Stuff.Category, RectTransform> categoryDict = new Dictionary<Stuff.Category, RectTransform>();
    /// <summary>
    /// Only categories that fall into the Estate tab (the default branch of RecreateCategory) get a
    /// heading here.
    /// </summary>
    private Dictionary<Stuff.Category, Text> categoryText = new Dictionary<Stuff.Category, Text>();
    private MarketCategory currentCategory;
    /// <summary>
    /// Panels and headings that are shown or hidden together for each tab. Entries can turn into
    /// destroyed objects, which SwitchMarketCategory prunes.
    /// </summary>
    private Dictionary<MarketCategory, List<GameObject>> marketCategories = new Dictionary<MarketCategory, List<GameObject>>();

    public enum MarketCategory { Estate, Decor, Tiles }

    /// <summary>
    /// Must equal the number of MarketCategory values, since SwitchMarketCategory indexes
    /// marketCategories for tabs 0 to 2 and needs a key for each.
    /// </summary>
    private const int MARKET_CATEGORIES_COUNT = 3;

    private static Stuff.Category _businessCategory = Stuff.Category.None;
    /// <summary>
    /// Reading consumes the value: the getter returns the stored category and resets it to None, so
    /// a second read yields None.
    /// </summary>
    public static Stuff.Category businessCategory
    {
        get {
            Stuff.Category value = _businessCategory;
            _businessCategory = Stuff.Category.None;
            return value;
        }
        set { _businessCategory = value; }
    }

    /// <summary>
    /// Subscribers get -1 and false to hide the arrow, or a structure id and true to show it over
    /// that item.
    /// </summary>
    public delegate void TutorialTileDelegate(int stuffId, bool isActive, Transform transform);
    public static event TutorialTileDelegate tutorialArrowSwitch;
    public static readonly int[] TUTORIAL_TILE_ID = { 702, 0, 100, 1100 };

    private bool isInitialized = false;
    private int categoriesCount;

    private void Awake()
    {
        Initialize();
    }

    /// <summary>
    /// The isInitialized guard makes the setup run only once, whether it is called from Awake or
    /// from outside.
    /// </summary>
    public void Initialize()
    {
        if (isInitialized) return;
        isInitialized = true;

        DestroyChilds(mainContentField);
        // Enum values are cast from 0 to count-1 throughout, which assumes Stuff.Category values
        // run contiguously from zero.
        categoriesCount = System.Enum.GetNames(typeof(Stuff.Category)).Length;

        // Sections must exist before LocalizeText fills their headings and before
        // RefreshListController prunes the empty ones.
        CreateAllCategories();
        LocalizeText();
        RefreshListController();

        StuffButtonBehaviour.updateMarket += RefreshListController;
        StuffButtonCell.stuffSold += RecreateButton;
        MarketAnimationController.stuffPurchased += ShowSecondCondition;
        SetUpTutorialsSubscribes();

        estateButton.onClick.AddListener(() =>
        {
            GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
            SwitchMarketCategory(MarketCategory.Estate);
        });
        decorButton.onClick.AddListener(() =>
        {
            GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
            SwitchMarketCategory(MarketCategory.Decor);
        });
        tilesButton.onClick.AddListener(() =>
        {
            GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
            SwitchMarketCategory(MarketCategory.Tiles);
        });
    }

    private void OnEnable()
    {
        // The touch camera and the main UI canvas are turned off while the market is open.
        TouchCamera camera = Camera.main.GetComponent<TouchCamera>();
        if (camera != null) camera.enabled = false;
        if (UICanvas.Instance != null) UICanvas.Instance.gameObject.SetActive(false);

        panelScript.SetActiveness(true, false);
        SetUpTutorialStuff();
        LocalizeText();

        // The tab opened depends on the category of the business that sent the player here, with
        // Estate as the fallback.
        Business signalBus = GameLoader.Instance.currentBusinessSignal;
        if (signalBus != null)
        {
            switch (signalBus.stuffCategory)
            {
                case Stuff.Category.None:
                case Stuff.Category.Trailer:
                case Stuff.Category.Motorbike:
                case Stuff.Category.Car:
                case Stuff.Category.Homestad:
                case Stuff.Category.Gym:
                case Stuff.Category.SwimmingPool:
                case Stuff.Category.EntertainmentArea:
                case Stuff.Category.Minibar:
                case Stuff.Category.SecurityService:
                case Stuff.Category.Boat:
                case Stuff.Category.Chopper:
				case Stuff.Category.Android:
				case Stuff.Category.Plane:
                    // The businessCategory read happens here and clears the static value; the
                    // coroutine scrolls to that heading two frames later.
                    StartCoroutine(SetEstatePositionRoutine(businessCategory));
                    SwitchMarketCategory(MarketCategory.Estate);
                    break;

                case Stuff.Category.Decor:
                    SwitchMarketCategory(MarketCategory.Decor);
                    break;

                case Stuff.Category.Tile:
                case Stuff.Category.Bush:
                    SwitchMarketCategory(MarketCategory.Tiles);
                    break;
            }
        }
        else
        {
            SwitchMarketCategory(MarketCategory.Estate);
        }

        // During the buy-stuff tutorial step, the purchase tutorial starts and the price text on
        // the trailer button is hidden.
        if (TutorialManager.Instance.Step == TutorialManager.TutorialStep.TeachToBuyStuff)
        {
            TutorialManager.Instance.PlayPurchaseStuff();
            TurnOffTrailerText();
        }

        ArrowRefreshRoutine();
    }

    private void ArrowRefreshRoutine()
    {
        arrowScript.ReCheck();
    }

    /// <summary>
    /// Creates every section first, because CreateButton indexes categoryDict by category.
    /// </summary>
    private void CreateAllCategories()
    {
        for (int i = 0; i < categoriesCount; i++)
        {
            RecreateCategory((Stuff.Category)i);
        }

        foreach (Stuff stuff in GameLoader.Instance.stuff.Values)
        {
            // Decor items keep their button even after purchase, while other items are listed only
            // while available.
            if (stuff.purchased == Structures.PurchseStatus.available || (stuff.category == Stuff.Category.Decor && stuff.purchased == Structures.PurchseStatus.purchased))
            {
                // A nonzero gold price takes precedence: an item with goldPrice 5 and price 1000
                // gets a gold button priced 5.
                if (stuff.goldPrice != 0)
                {
                    CreateButton(stuff.structureId, stuff.goldPrice, stuff.category, true);
                }
                else
                {
                    CreateButton(stuff.structureId, stuff.price, stuff.category);
                }
            }
        }
    }

    private GameObject CreateButton(int structureId, long price, Stuff.Category stuffCategory, bool isGold = false)
    {
        // The button is parented to its category's panel, which must already exist in
        // categoryDict.
        GameObject button = Instantiate(stuffButtonPrefab, categoryDict[stuffCategory]);
        button.GetComponent<StuffButtonBehaviour>().Initialize(structureId, price, stuffCategory, isGold);
        return button;
    }

    private void SwitchMarketCategory(MarketCategory category)
    {
        currentCategory = category;
        for (MarketCategory i = 0; (int)i < MARKET_CATEGORIES_COUNT; i++)
        {
            // Iterates backwards so RemoveAt does not skip the next element; the null test catches
            // objects Unity has destroyed.
            for (int j = marketCategories[i].Count - 1; j >= 0; j--)
            {
                if (marketCategories[i][j] != null)
                {
                    marketCategories[i][j].SetActive(i == category);
                }
                else {
                    marketCategories[i].RemoveAt(j);
                }
            }
        }

        // The active tab's button is made non-interactable; the other two stay clickable.
        estateButton.interactable = category != MarketCategory.Estate;
        decorButton.interactable = category != MarketCategory.Decor;
        tilesButton.interactable = category != MarketCategory.Tiles;

        verticalScroll.value = 1;
        ArrowRefreshRoutine();
        ShowTutorialTileArrow();
    }

    private void RefreshListController()
    {
        // When the canvas is active, the layout is rebuilt immediately so the arrow check that
        // follows sees current sizes.
        if (gameObject.activeInHierarchy)
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(mainContentField);
            RefreshListRoutine();
        }
        else
        {
            RefreshList();
        }
        ShowTutorialTileArrow();
    }

    /// <summary>
    /// Removes the panel and heading of every category whose panel has no children left.
    /// </summary>
    private void RefreshList()
    {
        for (int i = 0; i < categoriesCount; i++)
        {
            Stuff.Category removeCategory = (Stuff.Category)i;

            // Destroy is deferred to the end of the frame, so children destroyed in the current
            // frame still count here; DestroyTrailerRoutine waits one frame for that reason.
            if (categoryDict.ContainsKey(removeCategory) && categoryDict[removeCategory].childCount == 0)
            {
                Destroy(categoryDict[removeCategory].gameObject);
                categoryDict.Remove(removeCategory);

                if (categoryText.ContainsKey(removeCategory))
                {
                    Destroy(categoryText[removeCategory].gameObject);
                    categoryText.Remove(removeCategory);
                }
            }
        }
    }

    private void RefreshListRoutine()
    {
        RefreshList();
        ArrowRefreshRoutine();
    }

    /// <summary>
    /// Destroy is deferred, so destroying children while enumerating the transform does not disturb
    /// the loop.
    /// </summary>
    private void DestroyChilds(Transform parent)
    {
        foreach (Transform child in parent)
        {
            Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Handles a sold item by adding its button back to the list. Decor returns early because decor
    /// buttons are never removed on purchase. The structure id must be a key of the stuff
    /// dictionary.
    /// </summary>
    private void RecreateButton(int structureId, Structures.StuffType stuffType)
    {
        Stuff tempStuff = GameLoader.Instance.stuff[structureId];

        if (tempStuff.category == Stuff.Category.Decor) return;

        // If the section was destroyed when it emptied, it is rebuilt. Instantiate appends it at
        // the end, so it is then moved back into enum order.
        if (!categoryDict.ContainsKey(tempStuff.category))
        {
            RecreateCategory(tempStuff.category);
            ChangeCategoryPosition(tempStuff.category);
        }

        GameObject buttonCreated;
        if (tempStuff.goldPrice != 0)
        {
            buttonCreated = CreateButton(tempStuff.structureId, tempStuff.goldPrice, tempStuff.category, true);
        }
        else
        {
            buttonCreated = CreateButton(tempStuff.structureId, tempStuff.price, tempStuff.category);
        }

        SortObjectInCategory(tempStuff.category, buttonCreated);
        RefreshListController();
    }

    /// <summary>
    /// Moves the button to the lowest sibling index held by a pricier button. For example, with
    /// prices 100, 300, 500 and a new 200 at the end, 300 sits at index 1, so the new button goes
    /// there, giving 100, 200, 300, 500. If no button is pricier, the new one stays last.
    /// </summary>
    private void SortObjectInCategory(Stuff.Category category, GameObject buttonToSort)
    {
        RectTransform buttonRect = buttonToSort.GetComponent<RectTransform>();
        RectTransform cuurentRect;
        int count = categoryDict[category].childCount;
        int firstIDPosition = System.Int32.MaxValue;

        for (int i = 0; i < count; i++)
        {
            cuurentRect = categoryDict[category].GetChild(i) as RectTransform;

            if (buttonRect != cuurentRect
                && buttonRect.GetComponent<StuffButtonBehaviour>().GetPrice()
                      < cuurentRect.GetComponent<StuffButtonBehaviour>().GetPrice()
                && firstIDPosition > cuurentRect.GetSiblingIndex())
            {
                firstIDPosition = cuurentRect.GetSiblingIndex();
            }
        }

        if (firstIDPosition != System.Int32.MaxValue) buttonRect.SetSiblingIndex(firstIDPosition);
    }

    /// <summary>
    /// Tile and Bush share the Tiles tab, and Decor has its own tab. Every other category goes to
    /// Estate and gets a heading, instantiated before its panel so it sits above it.
    /// </summary>
    private void RecreateCategory(Stuff.Category newCategory)
    {
        switch (newCategory)
        {
            case Stuff.Category.Tile:
            case Stuff.Category.Bush:
                {
                    if (!marketCategories.ContainsKey(MarketCategory.Tiles))
                    {
                        marketCategories[MarketCategory.Tiles] = new List<GameObject>();
                    }

                    categoryDict[newCategory] = Instantiate(sectionPanel, mainContentField).GetComponent<RectTransform>();
                    marketCategories[MarketCategory.Tiles].Add(categoryDict[newCategory].gameObject);
                    break;
                }

            case Stuff.Category.Decor:
                {
                    if (!marketCategories.ContainsKey(MarketCategory.Decor))
                    {
                        marketCategories[MarketCategory.Decor] = new List<GameObject>();
                    }

                    categoryDict[newCategory] = Instantiate(sectionPanel, mainContentField).GetComponent<RectTransform>();
                    marketCategories[MarketCategory.Decor].Add(categoryDict[newCategory].gameObject);
                    break;
                }

            default:
                {
                    if (!marketCategories.ContainsKey(MarketCategory.Estate))
                    {
                        marketCategories[MarketCategory.Estate] = new List<GameObject>();
                    }

                    categoryText[newCategory] = Instantiate(marketText, mainContentField).GetComponent<Text>();
                    marketCategories[MarketCategory.Estate].Add(categoryText[newCategory].gameObject);

                    categoryDict[newCategory] = Instantiate(sectionPanel, mainContentField).GetComponent<RectTransform>();
                    marketCategories[MarketCategory.Estate].Add(categoryDict[newCategory].gameObject);
                    break;
                }
        }
    }

    /// <summary>
    /// Finds the next existing category in enum order and takes the sibling index of its heading
    /// (or its panel if it has none), pushing that one down. If no later category exists, the
    /// section stays at the end.
    /// </summary>
    private void ChangeCategoryPosition(Stuff.Category movingCategory)
    {
        for (int i = (int)movingCategory + 1; i < categoriesCount; i++)
        {
            if (categoryDict.ContainsKey((Stuff.Category)i))
            {
                if (categoryText.ContainsKey((Stuff.Category)i))
                {
                    categoryDict[movingCategory].SetSiblingIndex(categoryText[(Stuff.Category)i].GetComponent<RectTransform>().GetSiblingIndex());
                }
                else
                {
                    categoryDict[movingCategory].SetSiblingIndex(categoryDict[(Stuff.Category)i].GetSiblingIndex());
                }
                break;
            }
        }

        // Putting the heading at the panel's index shifts the panel down one place, so the heading
        // ends up directly above its panel.
        if (categoryText.ContainsKey(movingCategory))
        {
            categoryText[movingCategory].GetComponent<RectTransform>().SetSiblingIndex(categoryDict[movingCategory].GetSiblingIndex());
        }
    }

    public void DestroyTrailer()
    {
        if (categoryDict.ContainsKey(Stuff.Category.Trailer))
        {
            // The now-empty panel is removed by the refresh one frame later, once the deferred
            // destroys have taken effect.
            DestroyChilds(categoryDict[Stuff.Category.Trailer]);
            StartCoroutine(DestroyTrailerRoutine());
        }
    }

    IEnumerator DestroyTrailerRoutine()
    {
        yield return null;
        RefreshListController();
    }

    private void TurnOffTrailerText()
    {
        if (categoryDict.ContainsKey(Stuff.Category.Trailer))
        {
            // Expects the trailer section to hold at least one button whose prefab has a
            // bucksBg/bucksText child.
            categoryDict[Stuff.Category.Trailer].GetChild(0).Find("bucksBg/bucksText").gameObject.SetActive(false);
        }
        panelScript.SetUpArrows(false);
    }

    private void LocalizeText()
    {
        for (int i = 0; i < categoriesCount; i++)
        {
            Stuff.Category category = (Stuff.Category)i;
            if (categoryText.ContainsKey(category))
            {
                // Keys are built from the enum name; for example, Category.Gym looks up
                // "stuffGym".
                categoryText[category].text = SmartLocalization.LanguageManager.Instance.GetTextValue("stuff" + category.ToString());
            }
        }
    }

    private void OnDisable()
    {
        // Leaving the market clears the came-from-business flag, so ShowSecondCondition cannot
        // fire for a later purchase.
        GameLoader.Instance.isMovedFromBusiness = false;
        panelScript.SetActiveness(false, false);
    }

    /// <summary>
    /// Runs after a purchase. If the item's category matches the current business, that business is
    /// not active and the player came from it, a popup is shown once; the flag is cleared first.
    /// </summary>
    private void ShowSecondCondition(Stuff.Category category)
    {
        if (Tapitalist.GameLoader.Instance.currentBusinessSignal.stuffCategory == category
            && Tapitalist.GameLoader.Instance.currentBusinessSignal.state == Tapitalist.Business.State.NotActive
            && GameLoader.Instance.isMovedFromBusiness)
        {
            // In early tutorial steps, the popup is held back while the balance is below the
            // business's opening price.
            if (IsTutorialSecondCondition() && Tapitalist.GameLoader.Instance.currentBusinessSignal.openingPriceBacks > GameLoader.Instance.player.Balance) {
                return;
            }

            GameLoader.Instance.isMovedFromBusiness = false;
            ModalManager.Instance.ShowPopUpModal(ModalManager.PopUpModals.secondConditionalModal);
        }
    }

    /// <summary>
    /// Shows the panel arrows only when no available, non-gold item is affordable. The parameters
    /// let it subscribe to Player.BalanceChanged.
    /// </summary>
    private void SetUpTutorialStuff(object sender = null, Player.StringEventArgs e = null)
    {
        if (TutorialManager.Instance == null || TutorialManager.Instance.Step > TutorialManager.TutorialStep.BuyBuckShopItems || TutorialManager.Instance.IsPlayingTutorialStep)
        {
            return;
        }

        foreach (Stuff stuff in GameLoader.Instance.stuff.Values)
        {
            // Returns as soon as one affordable, available, non-gold item is found.
            if (stuff.goldPrice == 0 && stuff.purchased == Structures.PurchseStatus.available && GameLoader.Instance.player.Balance >= stuff.price)
            {
                return;
            }
        }

        panelScript.SetUpArrows(true);
    }

    private bool IsTutorialSecondCondition() {
        if (TutorialManager.Instance == null || TutorialManager.Instance.Step > TutorialManager.TutorialStep.FirstLockedDialog) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// First tells subscribers to hide any arrow. Then, up to the WaterAd tutorial step, it points
    /// at the cheapest non-gold item in the current business's category, but only if that item is
    /// available and affordable.
    /// </summary>
    private void ShowTutorialTileArrow(object sender = null, Player.StringEventArgs e = null)
    {
        if (tutorialArrowSwitch == null) {
            return;
        }

        if (tutorialArrowSwitch != null)
        {
            tutorialArrowSwitch(-1, false, transform);
        }

        if (TutorialManager.Instance == null || TutorialManager.Instance.Step > TutorialManager.TutorialStep.WaterAd)
        {
            return;
        }

        Stuff cheapestStuff = GetCheapestStuff(Tapitalist.GameLoader.Instance.currentBusinessSignal.stuffCategory);
        if (cheapestStuff == null)
        {
            return;
        }

        if (GameLoader.Instance.player.Balance < cheapestStuff.price || cheapestStuff.purchased != Structures.PurchseStatus.available)
        {
            return;
        }

        if (tutorialArrowSwitch != null)
        {
            tutorialArrowSwitch(cheapestStuff.structureId, true, transform);
        }
    }

    private void SetUpTutorialsSubscribes()
    {
        // Balance listeners are attached only if the tutorial has not passed the first locked
        // dialog at initialization.
        if (TutorialManager.Instance == null || TutorialManager.Instance.Step > TutorialManager.TutorialStep.FirstLockedDialog)
        {
            return;
        }

        Player.BalanceChanged += SetUpTutorialStuff;
        Player.BalanceChanged += ShowTutorialTileArrow;
    }

    /// <summary>
    /// Returns Int64.MaxValue when no item matches. Gold-priced and zero-priced items are skipped,
    /// and with the strict comparison the first item met among equal prices wins.
    /// </summary>
    public static long GetPriceOfCheapestStuff(Stuff.Category category)
    {
        long price = System.Int64.MaxValue;

        foreach (Stuff stuff in GameLoader.Instance.stuff.Values)
        {
            if (stuff.category == category && stuff.goldPrice == 0 && stuff.price != 0 && price > stuff.price)
            {
                price = stuff.price;
            }
        }

        return price;
    }

    /// <summary>
    /// Same selection as GetPriceOfCheapestStuff, but it returns the item itself, or null when none
    /// matches.
    /// </summary>
    public static Stuff GetCheapestStuff(Stuff.Category category)
    {
        long price = System.Int64.MaxValue;

        Stuff cheapestStuff = null;

        foreach (Stuff stuff in GameLoader.Instance.stuff.Values)
        {
            if (stuff.category == category && stuff.goldPrice == 0 && stuff.price != 0 && price > stuff.price)
            {
                price = stuff.price;
                cheapestStuff = stuff;
            }
        }

        return cheapestStuff;
    }

    private void SetEstatePosition(Stuff.Category stuffCategory)
    {
        // Without a heading for the category, or while a tutorial step is playing, it jumps to the
        // scrollbar's value 1 instead.
        if (!categoryText.ContainsKey(stuffCategory) || TutorialManager.Instance.IsPlayingTutorialStep)
        {
            verticalScroll.value = 1f;
            return;
        }

        Vector2 pos = mainContentField.GetComponent<RectTransform>().anchoredPosition;
        // The content's y becomes the heading's absolute offset, scrolling the heading to the top;
        // a heading at y -850 sets content y to 850.
        pos.y = Mathf.Abs(categoryText[stuffCategory].GetComponent<RectTransform>().anchoredPosition.y);
        mainContentField.GetComponent<RectTransform>().anchoredPosition = pos;
    }

    IEnumerator SetEstatePositionRoutine(Stuff.Category stuffCategory)
    {
        // Two frames pass before positioning so that layout has placed the headings inside the
        // newly enabled content.
        yield return null;
        yield return null;
        SetEstatePosition(stuffCategory);
    }

    /// <summary>
    /// The events are static and would keep calling into this destroyed object, so every handler is
    /// removed here.
    /// </summary>
    private void OnDestroy()
    {
        StuffButtonBehaviour.updateMarket -= RefreshList;
        StuffButtonBehaviour.updateMarket -= RefreshListController;
        StuffButtonCell.stuffSold -= RecreateButton;
        MarketAnimationController.stuffPurchased -= ShowSecondCondition;
        Player.BalanceChanged -= SetUpTutorialStuff;
        Player.BalanceChanged -= ShowTutorialTileArrow;
    }
}
