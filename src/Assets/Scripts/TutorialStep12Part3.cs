/*
 * Walks the player through upgrading a manager, taken from GameLoader's managers table, to gold.
 * Start binds the canvas, fills the wallet text, upgrade text and face image from that manager,
 * then shows the step 0 panels. The buy gold button upgrades the manager, finishes the tutorial
 * step, clears the screen stack and loads the business's level.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialStep12Part3 : MonoBehaviour
{
    [SerializeField]
    Animation grayAnimation;

    [Header("Step0")]
    [SerializeField]
    GameObject step0;
    [SerializeField]
    GameObject step0part2;
    [SerializeField]
    GameObject gray2;
    [SerializeField]
    Button buyGoldButton;
    [SerializeField]
    Text walletSizeText;
    [SerializeField]
    Text upgradeWalletText;
    [SerializeField]
    Image managerFace;

    Manager manager;
    readonly Tapitalist.Business.Name busName;
    Manager.Name managerName;

    void Start()
    {
        transform.parent.GetComponent<Canvas>().worldCamera = Camera.main;

        // The manager must be looked up before the lines below, since all of them read from it.
        manager = Tapitalist.GameLoader.Instance.managers[managerName];

        walletSizeText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("managerWalletSize") + " $ " + Tapitalist.MyUtils.FormatMoney(manager.capacity);
        upgradeWalletText.text = "+" + manager.capacity;
        managerFace.sprite = GameResources.Instance.managersSprite[manager.number];

        PlayStep0Animations();
    }

    #region Step0 Animations

    void PlayStep0Animations()
    {
        step0.SetActive(true);
        step0part2.SetActive(true);

        // The manager is set to Bronze here, so the later click moves it from Bronze to Gold.
        manager.purchased = (int)Manager.PurchaseState.Bronze;

        GameResources.Instance.PlaySound(GameResources.SoundsType.HelloTutorial);
        buyGoldButton.onClick.AddListener(BuyGoldButtonClicked);
    }

    void PlayStep1Animations()
    {
        step0.SetActive(false);
        step0part2.SetActive(true);

        gray2.SetActive(true);
    }

    void BuyGoldButtonClicked()
    {
        GameResources.Instance.PlaySound(GameResources.SoundsType.SpendGold);
        manager.purchased = (int)Manager.PurchaseState.Gold;
        // Gold doubles the wallet capacity, e.g. 500 becomes 1000, so the "+500" text set in Start
        // matches the amount added.
        manager.capacity *= 2;

        TutorialManager.Instance.DidFinishTutorialStep();

        UICanvas.Instance.gameObject.SetActive(false);
        Tapitalist.GameLoader.Instance.ClearScreenStack();
        Tapitalist.GameLoader.Instance.LoadLocation(Tapitalist.GameLoader.Instance.businesses[busName].gameLevel);
    }
    #endregion
}
