/*
 * Drives the modal where the player spends gold to add wallets to a manager. On enable it chooses
 * a behaviour object, using the event variant in Event_1 scenes, and lets it load the manager and
 * headers. It then rebuilds the offer list from the manager's purchased count. A click goes to
 * ItemClicked, which charges gold and updates purchased and capacity, and always ends in Close.
 * Close hands onMainLocation and isPurchased to the behaviour object to choose the next screen.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using Tapitalist;

public class ManagerBuyWallet : MonoBehaviour 
{
    Manager manager;
    [SerializeField]
    GameObject ItemListBuyWalletPrefab;
    [SerializeField]
    Transform contentListPanel;
    [SerializeField]
    RectTransform rect;
    [SerializeField]
    Text headerText_1;
    [SerializeField]
    Text headerText_2;
    [SerializeField]
    Image resourceIcon;
    [SerializeField]
    Image managerFace;
    bool onMainLocation;
    bool isPurchased; //yes - if purchased someting

    /// <summary>
    /// Panel size and anchored position for the one-offer and two-offer layouts; OnEnable applies
    /// one pair to rect.
    /// </summary>
    static readonly Vector3 ONE_WALLET_SIZE_DELTA = new Vector3(234.1f, 151.3f);
    static readonly Vector3 ONE_WALLET_POSITION = new Vector3(0.5f, -19.6f, 0);
    static readonly Vector3 TWO_WALLETS_SIZE_DELTA = new Vector3(234.1f, 232.2f);
    static readonly Vector3 TWO_WALLETS_POSITION = new Vector3(0.5f, -60, 0);

    /// <summary>
    /// Gold prices, shown on the buy buttons and charged by ItemClicked.
    /// </summary>
    const int ONE_PURSE_COST = 25;
    const int TWO_PURSE_COST = 40;

    ManagerBuyWalletLogic modalLogic;

    void OnEnable()
    {
        if (CurrentScene.sceneType == SceneType.Event_1)
            modalLogic = new ManagerBuyWalletEventLogic();
        else
            modalLogic = new ManagerBuyWalletLogic();

        // Centres the modal on the main camera, at z 10.
        transform.position = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y, 10);
        // Reset on each opening so a purchase made in an earlier opening does not change how Close
        // navigates.
        isPurchased = false;

        modalLogic.LoadManager(ref manager, ref onMainLocation, ref headerText_1, ref headerText_2, ref resourceIcon);
        managerFace.sprite = modalLogic.LoadManagerSprite(manager);

        // Removes items left from an earlier opening before new ones are instantiated under
        // contentListPanel.
        DestroyListPanel();        

        // purchased counts the manager's wallets. A value of 1 offers two options and 2 offers
        // one. A value of 0, or 3 and above, only logs and creates no items.
        switch (manager.purchased)
        {
            case 0:
                Debug.Log("Error! Manager " + manager.name + " was not bought");
                break;
            case 1:
                //Two new wallets
               
                GameObject oneWalletItem = Instantiate(ItemListBuyWalletPrefab, new Vector3(0f, 0f, 5f), Quaternion.identity, contentListPanel);                
                oneWalletItem.transform.Find("BuyButton").GetComponent<Button>().onClick.AddListener(() => ItemClicked(0));
                // The shown gain equals the capacity the purchase adds. With capacity 100, option
                // 0 shows +100 and doubles capacity to 200. Option 1 shows +200 and triples
                // capacity to 300.
                oneWalletItem.transform.Find("Text").GetComponent<Text>().text = "+" + manager.capacity.FormatMoney();
                oneWalletItem.transform.Find("BuyButton").Find("PriceGoldText").GetComponent<Text>().text = ONE_PURSE_COST.ToString();
                
                GameObject twoWalletsItem = Instantiate(ItemListBuyWalletPrefab, new Vector3(0f, 0f, 5f), Quaternion.identity, contentListPanel);                
                twoWalletsItem.transform.Find("BuyButton").GetComponent<Button>().onClick.AddListener(() => ItemClicked(1));
                twoWalletsItem.transform.Find("Text").GetComponent<Text>().text = "+" + (manager.capacity * 2).FormatMoney();
                twoWalletsItem.transform.Find("BuyButton").Find("PriceGoldText").GetComponent<Text>().text = TWO_PURSE_COST.ToString();
                
                rect.sizeDelta = TWO_WALLETS_SIZE_DELTA;
                rect.anchoredPosition = TWO_WALLETS_POSITION;
                break;

            case 2:
                //CapacityUp 
                GameObject walletItem = Instantiate(ItemListBuyWalletPrefab, new Vector3(0f, 0f, 5f), Quaternion.identity, contentListPanel);
                walletItem.transform.Find("BuyButton").GetComponent<Button>().onClick.AddListener(() => ItemClicked(0));
                // A third wallet adds half the current capacity. With capacity 200 the item shows
                // +100, and capacity becomes 300 on purchase.
                walletItem.transform.Find("Text").GetComponent<Text>().text = "+" + (manager.capacity / 2).FormatMoney();
                walletItem.transform.Find("BuyButton").Find("PriceGoldText").GetComponent<Text>().text = ONE_PURSE_COST.ToString();
                
                rect.sizeDelta = ONE_WALLET_SIZE_DELTA;
                rect.anchoredPosition = ONE_WALLET_POSITION;
                break;

            default:
                Debug.Log("Error! Manager " + manager.name + " has 2 wallets");
                break;
        }
    }

    void ItemClicked(int buttonId)
    {
        // The sound plays on every click, before gold is checked.
        GameResources.Instance.PlaySound(GameResources.SoundsType.SpendGold);

        // Each branch checks gold first. With too little gold the bank screen is pushed and the
        // manager is left unchanged.
        if (manager.purchased == 1)
        {
            //if 1 wallet
            if (buttonId == 0) //25
            {
                if (GameLoader.Instance.player.Gold >= ONE_PURSE_COST)
                {
                    GameLoader.Instance.player.Gold = GameLoader.Instance.player.Gold - ONE_PURSE_COST;
                    GameAnalytics.Instance.SendGoldWasteTargetsInfo(GameAnalytics.GoldWasteTargetType.PurchaseOfWallets, ONE_PURSE_COST);
                    GameAnalytics.Instance.SendGoldWasteWallets(1, ONE_PURSE_COST);

                    // Setting purchased to 2 means the next opening offers only the single
                    // half-capacity wallet.
                    manager.purchased = 2;
                    manager.capacity = manager.capacity * 2;
                    isPurchased = true;
                }
                else
                {
                    modalLogic.ShowBank();
                }
            }


            //if 2 wallet
            if (buttonId == 1) //40
            {
                if (GameLoader.Instance.player.Gold >= TWO_PURSE_COST)
                {
                    GameLoader.Instance.player.Gold = GameLoader.Instance.player.Gold - TWO_PURSE_COST;
                    GameAnalytics.Instance.SendGoldWasteTargetsInfo(GameAnalytics.GoldWasteTargetType.PurchaseOfWallets, TWO_PURSE_COST);
                    GameAnalytics.Instance.SendGoldWasteWallets(2, TWO_PURSE_COST);
                    
                    // Jumping straight to 3 uses up both wallets, so later openings create no
                    // items.
                    manager.purchased = 3;
                    manager.capacity = manager.capacity * 3;
                    isPurchased = true;
                }
                else
                {
                    modalLogic.ShowBank();
                }
            }
        }
        else if (manager.purchased == 2)
        {
            if (buttonId == 0) //25
            {
                if (GameLoader.Instance.player.Gold >= ONE_PURSE_COST)
                {
                    GameLoader.Instance.player.Gold = GameLoader.Instance.player.Gold - ONE_PURSE_COST;
                    GameAnalytics.Instance.SendGoldWasteTargetsInfo(GameAnalytics.GoldWasteTargetType.PurchaseOfWallets, ONE_PURSE_COST);
                    GameAnalytics.Instance.SendGoldWasteWallets(1, ONE_PURSE_COST);
                    manager.purchased = 3;
                    manager.capacity = manager.capacity + (manager.capacity / 2);
                    isPurchased = true;
                }
                else
                {
                    modalLogic.ShowBank();
                }
            }
        }

        // Runs after every click, whether or not a purchase happened. isPurchased tells the
        // behaviour object which path to take.
        Close();
    }

    public void Close()
    {
        modalLogic.Close(ref onMainLocation, ref isPurchased, manager);
    }

    void DestroyListPanel()
    {
        // Unity defers Destroy until the end of the frame, so destroying children while iterating
        // the transform does not disturb the loop.
        foreach (Transform childTransform in contentListPanel)
        {
            Destroy(childTransform.gameObject);
        }
    }

}
