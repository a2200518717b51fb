/*
 * Shows the player's balance, gold and level progress in a header, and wires the header and footer
 * buttons to GameLoader's screen stack. The first OnEnable runs Initialize once: it subscribes to
 * the static Player events and the language change event, finds the gold label and adds every
 * click listener. Every OnEnable then redraws balance, gold and level progress so the panel is
 * current when it appears. OnDestroy removes the static subscriptions. SetActiveness chooses
 * between the main-menu footer and the default footer, and the arrow methods drive a tutorial
 * hint.
 */
using SmartLocalization;
using Tapitalist;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

public class PlayerInfoBehaviour : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last instance to wake is the one Instance returns; before any Awake it
    /// is null.
    /// </summary>
    private static PlayerInfoBehaviour _instance;
    
    [SerializeField] private Button playerAvatarButton;
    [SerializeField] private Button bankButton;
    [SerializeField] private Text playerBalanceText;
    [SerializeField] private PlayerAvatarBehaviour avatarScript;
    [SerializeField] private Image progressImage;
    [SerializeField] private Text progressText;
    
    [Header("Footer Button")]
    [SerializeField] private Button homeButton;
    [SerializeField] private Button locationButton;
    [SerializeField] private Button footerBackButton;
    [SerializeField] private Button footerBankButton;
    [SerializeField] private GameObject defaultFooter;
    
    [Header("MainMenu Footer")]
    [SerializeField] private Button backButton;
    [SerializeField] private GameObject mainMenuFooter;

    [Header("Tutorial Arrows")] 
    [SerializeField] private GameObject arrowToLocation;
    
    /// <summary>
    /// Found in Initialize among the bank button's children, so it stays null until Initialize has
    /// run.
    /// </summary>
    private Text goldButtonText;


    /// <summary>
    /// Keeps Initialize to a single run; without it each re-enable would add another set of click
    /// listeners and event subscriptions, doubling sounds and screen pushes.
    /// </summary>
    private bool isInitialized;

    public static PlayerInfoBehaviour Instance
    {
        get => _instance;
    }
    
    void Awake()
    {
        _instance = this;
    }

    private void Initialize()
    {
        if (this.isInitialized)
        {
            return;
        }

        this.isInitialized = true;
        
        // These events are static and outlive this object, which is why OnDestroy unsubscribes
        // from each one.
        Player.BalanceChanged += UpdateBalance;
        Player.GoldChanged += UpdatePlayerGold;
        Player.ExpenditureChanged += UpdatePlayerLevelProgressBar;
        // languageChanged passes no arguments, so it goes through the parameterless
        // UpdateLevelProgressBar adapter, which re-reads the localized "level" text.
        LocalizationController.languageChanged += UpdateLevelProgressBar;

        playerAvatarButton.onClick.AddListener(() =>
        {
            GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
            GameLoader.Instance.PushScreen((int)ScreenName.HomeLocation);
        });
        bankButton.onClick.AddListener(BankButtonClicked);
        goldButtonText = bankButton.GetComponentInChildren<Text>();
        avatarScript.Initialize();
        homeButton.onClick.AddListener(() =>
        {
            GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
            GameLoader.Instance.PushScreen((int)ScreenName.HomeLocation);
        });
        // The screen stack clear is added before the location load, so the stack is emptied before
        // the focused location opens.
        locationButton.onClick.AddListener((() => { GameLoader.Instance.ClearScreenStack(); }));
        locationButton.onClick.AddListener((() => { GameLoader.Instance.LoadLocation(GameLoader.Instance.currentLocationFocus); }));
        footerBackButton.onClick.AddListener(() =>
        {
            GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
            GameLoader.Instance.PopScreen();
        });
        footerBankButton.onClick.AddListener(() =>
        {
            GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
            GameLoader.Instance.PushScreen((int)ScreenName.Bank);
        });
        backButton.onClick.AddListener(() =>
        {
            GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
            GameLoader.Instance.PopScreen();
        });


    }


    // ReSharper disable once UnusedMember.Local
    private void OnEnable()
    {
        // Must come before the updates, because UpdatePlayerGold writes to goldButtonText, which
        // Initialize assigns.
        Initialize();
        // The handlers ignore sender and e, so null arguments are enough for a forced refresh.
        UpdateBalance(null, null);
        UpdatePlayerGold(null, null);
        UpdatePlayerLevelProgressBar(null, null);
    }

    private void BankButtonClicked()
    {
        // Checks whether the Bank screen object is already active, so a tap while on the bank
        // pushes no second Bank screen and plays no sound.
        if (!GameLoader.Instance.scenesArray[(int)ScreenName.Bank].activeSelf) //If we are not on the bank screen
        {
            GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
            GameLoader.Instance.PushScreen((int)ScreenName.Bank);
        }
    } 

    private void UpdateBalance(object sender, Player.StringEventArgs e)
    {
        playerBalanceText.text = "$ " + MyUtils.FormatMoney(GameLoader.Instance.player.Balance);
    }

    private void UpdatePlayerGold(object sender, System.EventArgs e)
    {
        goldButtonText.text = MyUtils.FormatGoldReserve(GameLoader.Instance.player.Gold);
    }

    /// <summary>
    /// The tutorial arrow is hidden on every call. When isActive is false the method returns before
    /// touching the footers, which keep their last state; otherwise exactly one of the two footers
    /// is shown.
    /// </summary>
    public void SetActiveness(bool isActive, bool isMainMenu = false)
    {
        gameObject.SetActive(isActive);
        SetUpArrows(false);

        if(!isActive)
        {
            return;
        }

        if (isMainMenu)
        {
            mainMenuFooter.SetActive(true);
            defaultFooter.SetActive(false);
        }
        else
        {
            mainMenuFooter.SetActive(false);
            defaultFooter.SetActive(true);
        }
    }

    private void UpdateLevelProgressBar()
    {
        UpdatePlayerLevelProgressBar(null, null);
    }

    private void UpdatePlayerLevelProgressBar(object sender, System.EventArgs e)
    {
        // The level is shown 1-based: CurrentPlayerLevel 0 reads as "<level text> 1".
        progressText.text = LanguageManager.Instance.GetTextValue("level") + " " + (GameLoader.Instance.player.CurrentPlayerLevel+1).ToString();
        // On the last level, where CurrentPlayerLevel + 1 equals levels.Count, the fill is left as
        // it was. Otherwise it is expenditure over the current level's price, for example 250 /
        // 1000 = 0.25.
        if (GameLoader.Instance.player.CurrentPlayerLevel + 1 != GameLoader.Instance.player.levels.Count)
        {
            progressImage.fillAmount =
                    (float) GameLoader.Instance.player.Expenditure /
                    (float) GameLoader.Instance.player.levels[GameLoader.Instance.player.CurrentPlayerLevel].price;
        }
    }
    
    void OnDestroy()
    {
        Player.BalanceChanged -= UpdateBalance;
        Player.GoldChanged -= UpdatePlayerGold;
        Player.ExpenditureChanged -= UpdatePlayerLevelProgressBar;
        LocalizationController.languageChanged -= UpdateLevelProgressBar;
    }
    
    /// <summary>
    /// Toggles only the main-menu footer; the default footer is left as it is.
    /// </summary>
    public void ShowFooterButtons(bool show)
    {
        mainMenuFooter.SetActive(show);
    }

    public void SetUpArrows(bool isActive)
    {
        arrowToLocation.SetActive(isActive);
    }
}
