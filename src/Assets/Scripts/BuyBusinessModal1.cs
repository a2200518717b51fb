/*
 * Offers to open a locked business by paying its opening price in cash or in gold. The business is
 * read from GameLoader.currentBusinessSignal on each enable. Both payment paths end in Success,
 * which counts the activation, unlocks the business, starts its activation timer and closes the
 * modal. When gold is short, the player is sent to the bank instead. _playCloseSound decides
 * whether CloseWindow plays the close sound and is reset on every enable.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuyBusinessModal1 : MonoBehaviour
{

    [SerializeField]
    private Text headerText;

    [SerializeField]
    private Button buyWithGoldButton;

    [SerializeField]
    private Button buyWithBacksButton;

    [SerializeField]
    private Button closeModalButton;

    [SerializeField]
    private Tapitalist.Business business;

    ModalTutorialArrows tutorialArrows;
    bool _playCloseSound = true;

    /// <summary>
    /// Listeners are added in Awake, which runs once, so reopening the modal does not stack
    /// handlers.
    /// </summary>
    void Awake()
    {
        tutorialArrows = new ModalTutorialArrows(transform, new string[] { "Modals/arrowBusinessModal1" });
        buyWithGoldButton.onClick.AddListener(BuyBusinessWithGold);
        buyWithBacksButton.onClick.AddListener(BuyBusinessWithBacks);
        closeModalButton.onClick.AddListener(CloseWindow);
    }

    void OnEnable()
    {
        business = Tapitalist.GameLoader.Instance.currentBusinessSignal;
        _playCloseSound = true;
        string priceText = SmartLocalization.LanguageManager.Instance.GetTextValue("payCash") + "\n" + Tapitalist.MyUtils.FormatMoney(business.openingPriceBacks) + "$";

        buyWithBacksButton.GetComponentInChildren<Text>().text = priceText;
        // Long price strings get a smaller font: text of 23 or more characters uses size 13, and
        // shorter text uses size 15.
        if (priceText.Length >= 23)
        {
            buyWithBacksButton.GetComponentInChildren<Text>().fontSize = 13;
        }
        else
        {
            buyWithBacksButton.GetComponentInChildren<Text>().fontSize = 15;
        }

        buyWithGoldButton.GetComponentInChildren<Text>().text = business.openingPriceGold.ToString();
        // The cash button is disabled when Balance is below the cash price, for example a Balance
        // of 900 against a price of 1000.
        buyWithBacksButton.interactable = Tapitalist.GameLoader.Instance.player.Balance < business.openingPriceBacks ? false : true;
        headerText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("business" + business.name);
        // Only x and y follow the camera; the modal keeps its existing z.
        float prevZ = transform.position.z;
        transform.position = new Vector3(0, Camera.main.transform.position.y, prevZ);
        GameResources.Instance.PlaySound(GameResources.SoundsType.ModalOpened);
        tutorialArrows.CheckBusiness(business);
    }

    private void BuyBusinessWithGold()
    {
        // Cleared on both branches, so CloseWindow skips the close sound and only the branch's own
        // sound plays.
        _playCloseSound = false;
        if (Tapitalist.GameLoader.Instance.player.Gold < business.openingPriceGold)
        {
            Tapitalist.GameLoader.Instance.PushScreen((int)Tapitalist.ScreenName.Bank);
            //closing window
            GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
            CloseWindow();
            UICanvas.Instance.gameObject.SetActive(false);
        }
        else
        {
            Tapitalist.GameLoader.Instance.player.Gold -= business.openingPriceGold;
            Tapitalist.GameLoader.Instance.gameLevels[business.gameLevel].Expenditure += business.openingPriceBacks;
            business.goldPaid = 1;
            GameAnalytics.Instance.SendGoldWasteTargetsInfo(GameAnalytics.GoldWasteTargetType.PurchaseOfBusiness, business.openingPriceGold);
            GameAnalytics.Instance.SendGoldWasteBusiness(business.name.ToString(), business.openingPriceGold);
            GameResources.Instance.PlaySound(GameResources.SoundsType.SpendGold);
            Success();
        }
    }

    /// <summary>
    /// This method has no balance check of its own; the cash button is only interactable when
    /// Balance covers the price. The cost is added to both the player's and the level's
    /// expenditure.
    /// </summary>
    public void BuyBusinessWithBacks()
    {
        Tapitalist.GameLoader.Instance.player.Balance -= business.openingPriceBacks;
        Tapitalist.GameLoader.Instance.player.Expenditure += business.openingPriceBacks;
        Tapitalist.GameLoader.Instance.gameLevels[business.gameLevel].Expenditure += business.openingPriceBacks;
        business.backsPaid = 1;
        GameResources.Instance.PlaySound(GameResources.SoundsType.SpendBucks);
        _playCloseSound = false;
        Success();
    }

    private void CloseWindow()
    {
        if (_playCloseSound)
        {
            GameResources.Instance.PlaySound(GameResources.SoundsType.ModalClosed);
        }
        // Closing also disables the main camera's TouchCamera component.
        Camera.main.GetComponent<TouchCamera>().enabled = false;
        Tapitalist.GameLoader.Instance.CloseModal();
    }

    private void Success()
    {
        Tapitalist.GameLoader.Instance.gameLevels[business.gameLevel].ActivatedBusinesses++;
        BusinessUnlocked.UnlockBusiness(business);
        // With booster2X active, the activation timer starts at half: an activationTime of 60
        // starts the timer at 30.
        if (Tapitalist.GameLoader.Instance.booster2X.IsActive)
        {
            business.timer = business.activationTime / 2;
        }
        else
        {
            business.timer = business.activationTime;
        }
        Player player = Tapitalist.GameLoader.Instance.player;
        player.Balance = player.Balance;
        CloseWindow();

        // The manager tutorial starts only after the modal has closed, and only for CarPress at
        // the manager wallet step.
        if (business.name == Tapitalist.Business.Name.CarPress)
        {
            if (TutorialManager.Instance.Step == TutorialManager.TutorialStep.TeachToUpgradeManagerWallet_1)
            {
                TutorialManager.Instance.PlayManagerTutorial();
            }
        }
    }
}
