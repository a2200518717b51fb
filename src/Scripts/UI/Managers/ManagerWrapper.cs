/*
 * Fills one manager's card and handles its purchase buttons. SetManager stores the manager and
 * Init fills the texts, icons and button states. Init then uses SetEmployment and ManagerPurchased
 * to choose a panel and attach click listeners. Manager.purchased acts as a level: 0 shows the
 * hiring panel, each buy path sets 1, and 3 hides the wallet upgrade. After a purchase or an
 * assign click, SetBusiness puts the manager's name on ManagersCanvas. It then either assigns the
 * manager directly or opens the business-selection modal.
 */
using UnityEngine;
using UnityEngine.UI;
using Tapitalist;
using SmartLocalization;


public class ManagerWrapper : MonoBehaviour
{
    protected Manager _manager;
    [SerializeField] protected Button buyBucksButton;
    [SerializeField] protected Button buyGoldButton;
    [SerializeField] protected Button buyWalletButton;
    [SerializeField] protected Button assignManagerButton;
    [SerializeField] protected Image managerAvatar;
    [SerializeField] protected Text workingOnText;
    [SerializeField] protected Text oz;
    [SerializeField] protected Text managerNameText;
    [SerializeField] protected Image walletCapacityImage;
    [SerializeField] protected Transform mascotPanel;
    [SerializeField] protected Text walletSizeText;
    [SerializeField] protected Text walletSizeBigText;
    [SerializeField] protected GameObject unEmployedPanel;
    [SerializeField] protected GameObject workingPanel;

    public Manager manager
    {
        get{ return _manager;}
    }

    /// <summary>
    /// isReassign is true only for the assign button on an employed card, which skips refreshing
    /// the panels.
    /// </summary>
    public void SetBusiness(bool isReassign)
    {
        if (!isReassign)
            ManagerPurchased();
        // The modals opened below read the chosen manager from ManagersCanvas.
        ManagersCanvas.Instance.managerName = _manager.name;
        GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
        // A new hire opened from a business is assigned to it at once: in the main scene as a
        // regular manager, otherwise as an event manager, which closes the oil event menu.
        if (ManagersCanvas.isCameFromBusiness && !isReassign)
        {
            if (CurrentScene.sceneType == SceneType.Main)
            {
                ManagerChangeBusiness.AssignManager(ManagersCanvas.GetBusinessName());
                GameLoader.Instance.ClearScreenStack();
            }
            else
            {
                ManagerChangeBusiness.AssignEventManagers(ManagersCanvas.GetBusinessName());
                OilEvent.OilEventMenusController.instance.CloseMenu();
            }
        }
        else
        {
            GameLoader.Instance.ShowModal(ModalName.ManagerSetBusiness);
        }
    }

    public void BuyWallet()
    {
        ManagersCanvas.Instance.managerName = _manager.name;
        GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
        GameLoader.Instance.ShowModal(ModalName.ManagerBuyWalletModal_1);
    }

    public virtual void BuyGold()
    {
        // Without enough gold the bank screen opens instead; BuyBacks does nothing in the matching
        // case.
        if (GameLoader.Instance.player.Gold >= _manager.priceGold)
        {
            GameResources.Instance.PlaySound(GameResources.SoundsType.SpendGold);
            GameLoader.Instance.player.Gold -= _manager.priceGold;

            _manager.purchased = 1;

            GameAnalytics.Instance.SendGoldWasteTargetsInfo(GameAnalytics.GoldWasteTargetType.PurchaseOfManagers, _manager.priceGold);
            GameAnalytics.Instance.SendManagerPurchaseGoldWasteInfo(_manager.name.ToString(), true, _manager.priceGold);

            SetBusiness(false);
        }
        else
        {
            GameLoader.Instance.PushScreen((int)ScreenName.Bank);
        }
    }

    public virtual void BuyBacks()
    {
        if (GameLoader.Instance.player.Balance >= _manager.price)
        {
            GameResources.Instance.PlaySound(GameResources.SoundsType.SpendBucks);
            GameLoader.Instance.player.Balance -= _manager.price;
            // Bucks spent on managers are also added to the player's Expenditure total.
            GameLoader.Instance.player.Expenditure += _manager.price;


            _manager.purchased = 1;

            GameAnalytics.Instance.SendManagerPurchaseGoldWasteInfo(_manager.name.ToString(), false, _manager.price);

            SetBusiness(false);
        }
    }

    public void SetManager(Manager manager)
    {
        _manager = manager;
        Init();
    }

    /// <summary>
    /// The localization key is "manager" plus the manager's name, for example "managerX" for a
    /// manager named X.
    /// </summary>
    protected virtual void Init()
    {
        managerNameText.text = LanguageManager.Instance.GetTextValue("manager" + _manager.name);

        foreach (Transform _mascot in mascotPanel)
            _mascot.gameObject.SetActive(false);

        if (_manager.purchased >= 1)
        {
            ManagerPurchased();
        }

        else
        {
            // An unhired manager has no wallet upgrade, so old wallet listeners are cleared.
            buyWalletButton.onClick.RemoveAllListeners();
            SetEmployment(false);
        }

        if (_manager.IsAttachedToBizz)
        {
            workingOnText.text = LanguageManager.Instance.GetTextValue("managerWorkingIn");
            // An attached manager shows only the first mascot slot, with the icon of the business
            // it works in.
            mascotPanel.GetChild(0).gameObject.SetActive(true);
            mascotPanel.GetChild(0).GetComponent<Image>().sprite = GameResources.Instance.GetBusinessIconByName(_manager.businessName);
            assignManagerButton.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("managerReassign");
        }
        else
        {
            workingOnText.text = LanguageManager.Instance.GetTextValue("managerOnlyFor");
            oz.text = "$ " + _manager.capacity.FormatMoney();
            assignManagerButton.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("managerAssign");

            // Index advances only on a match, so the icons of matching businesses fill the mascot
            // slots from the first one. A match is a business whose number equals the manager's
            // category and whose state is at least Level1. Slots are filled in the dictionary's
            // order.
            int index = 0;
            foreach (Business _biz in GameLoader.Instance.businesses.Values)
            {
                if (_biz.number == _manager.category && _biz.state >= Business.State.Level1)
                {
                    mascotPanel.GetChild(index).gameObject.SetActive(true);
                    mascotPanel.GetChild(index++).GetComponent<Image>().sprite = GameResources.Instance.GetBusinessIconByName(_biz.name);
                }
            }

        }


        walletSizeText.text = LanguageManager.Instance.GetTextValue("managerWalletSize") + " $ " + _manager.capacity.FormatMoney();
        walletSizeBigText.text = walletSizeText.text;
        managerAvatar.sprite = GameResources.Instance.managersSprite[_manager.number];

        buyBucksButton.GetComponentInChildren<Text>().text = "$ " + _manager.price.FormatMoney();
        // Init only disables this button; nothing shown here enables it again.
        if (GameLoader.Instance.player.Balance < _manager.price)
        {
            buyBucksButton.interactable = false;
        }

        buyGoldButton.GetComponentInChildren<Text>().text = _manager.priceGold.ToString();
    }

    /// <summary>
    /// Employed cards get the assign listener, unemployed ones the two buy listeners. AddListener
    /// adds to what is already there, so each call adds another listener.
    /// </summary>
    protected void SetEmployment(bool isEmployed)
    {
        workingPanel.SetActive(isEmployed);
        unEmployedPanel.SetActive(!isEmployed);

        if (isEmployed)
        {
            assignManagerButton.onClick.AddListener(() => SetBusiness(true));
        }



        else
        {
            buyBucksButton.onClick.AddListener(BuyBacks);
            buyGoldButton.onClick.AddListener(BuyGold);
            return;
        }

    }

    protected void ManagerPurchased()
    {
        SetEmployment(true);

        // Levels 1 and 2 keep the wallet upgrade open, and level 3 swaps to the large wallet text.
        // Any other value leaves the wallet controls unchanged.
        switch (_manager.purchased)
        {
            case 1:
                buyWalletButton.interactable = true;
                buyWalletButton.onClick.AddListener(BuyWallet);
                walletSizeBigText.gameObject.SetActive(false);  
                break;

            case 2:
                buyWalletButton.interactable = true;
                buyWalletButton.onClick.AddListener(BuyWallet);
                walletSizeBigText.gameObject.SetActive(false);
                break;

            case 3:
                buyWalletButton.gameObject.SetActive(false);
                buyWalletButton.onClick.RemoveAllListeners();
                walletSizeText.gameObject.SetActive(false);
                walletSizeBigText.gameObject.SetActive(true);
                break;
        }
    }

}
