/*
 * Drives the home-location screen's canvas as a singleton. In Start it wires the footer, header,
 * friend and tips buttons, and it keeps the balance, gold and level texts current through static
 * Player events. It also reacts to editor-mode events raised by HomeManager's build and grass
 * scripts. Awake subscribes to those scripts right away, so HomeManager.Instance must already
 * exist. Switching to or from the uncle's homestead runs in coroutines: show the splash screen,
 * wait a frame, swap the UI and scene, wait again, then hide it. Leaving the screen zooms the
 * camera out and then pops and clears the screen stack. OnDestroy removes the Player subscriptions
 * and restores the main music theme.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Structures;
using System;
using SmartLocalization;
using Tapitalist;

public class UIHomeLocation : MonoBehaviour, IUITargetPosition {
    /// <summary>
    /// Backing field for Instance, set by the first instance whose Awake runs.
    /// </summary>
    private static UIHomeLocation _instance;
    public Button footerBackButton;

    [SerializeField]
    private Button footerBankButton;

    [SerializeField]
    private Text locationName;

    public Image incomingLikeProgressImage;    //прогрессбар входящих лайков
    public Image upcomingLikeProgressImage;    //прогрессбар исходящих лайков

    #region ПАНЕЛЬ ИНФОРМАЦИИ ИГРОКА
    [Header ("Player Info Panel")]
    [SerializeField]
    private Button playerAvatarButton;

    [SerializeField]
    private Button playerGoldButton;

    [SerializeField]
    private Text balanceText;

    [SerializeField]
    private Text goldText;

    [SerializeField]
    private Text playerLevelText;

    [SerializeField]
    private Transform levelProgressBar;

    [SerializeField]
    private Image levelProgressBarImage;

    [SerializeField]
    private PlayerAvatarBehaviour avatarScript;

    [SerializeField]
    private RectTransform[] headerElements;
    #endregion

    #region ЗАГОЛОВОК ДРУЗЕЙ
    [Header ("Friend list content")]
    [SerializeField]
    private Button uncleButton;

    [SerializeField]
    private Button backToLocation;

    public bool _isShowingFriendLoc = false;

    public bool isShowingFriendLoc { get { return _isShowingFriendLoc; } }
    #endregion

    #region STUFF PANEL
    public Stuff currentStuffSignal;                                                    //то, что надо отобразить

    private List<GameObject> listOfUsualStuff;                                          //постройки

    private List<GameObject> listOfGrass;                                               //уличные элементы

    private ConfirmPanelBehaviour confirmPanelScript;                                   //панель подверждения / отмены   

    private StuffScrollBehaviour stuffScrollScript;                                     //"скрипт" панели
    #endregion

    #region TIPS SECTION
    [Header ("Tips")]
    [SerializeField]
    private Button tipsButton;
    [SerializeField]
    private GameObject tipPopUp; 
    #endregion

    [Space (10)]
    [SerializeField]
    private CellBackgroundBehaviour cellBGScript;

    [SerializeField]
    private GameObject fader;

    [Header("Other")]
    [SerializeField]
    private List<Transform> particlesTargetTransforms;

    /// <summary>
    /// Key into GameLoader's stuff table: the placement tutorial opens only if this entry is
    /// purchased and the home tutorial is not yet completed.
    /// </summary>
    private const int TRAILER_ID = 1200;

    //singleton instance
    public static UIHomeLocation Instance {
        get {
            return _instance;
        }
    }

    void Awake () {
        // Destroy only takes effect at the end of the frame and Awake carries on below, so the
        // event subscriptions are made in both branches.
        if (_instance != null && _instance != this) {
            Destroy (gameObject);
        } else {
            _instance = this;
        }
        HomeManager.Instance.buildScript.editorModeActivation += ActivateEditorMode;
        HomeManager.Instance.grassScript.editorModeActivation += ActivateEditorMode;
        HomeManager.Instance.buildScript.setConfirmPanelActiveness += SetConfirmPanelActiveness;
        HomeManager.Instance.buildScript.setResetBtnActiveness += SetResetBtnActiveness;
        // The theme is only started when a GameLoader instance exists; OnDestroy uses the same
        // check before switching back to the main theme.
        if (GameLoader.Instance != null) {
            GameResources.Instance.PlayMusic(GameResources.SoundsType.homeLocationTheme);
        }
    }

    #region метод Start()
    // Use this for initialization
    void Start () {
        GetComponent<Canvas> ().worldCamera = Camera.main.GetComponent<Camera> ();
        // Both this lookup and the scroll-view one depend on the exact child names; Find returns
        // null for a missing child, and GetComponent on null would throw.
        confirmPanelScript = transform.Find ("ConfirmPanel").GetComponent<ConfirmPanelBehaviour> ();
        confirmPanelScript.Initialize ();
        footerBackButton.onClick.AddListener (BackButtonClicked);
        footerBankButton.onClick.AddListener (delegate {
            HomeManager.Instance.LoadBank ();
        });

        // Multi-touch stays on while this screen is open and is switched off again in
        // BackButtonClicked.
        Input.multiTouchEnabled = true;

        HomeManager.Instance.cameraScript.EnableCameraSettings ();
        HomeManager.Instance.cameraScript.CalculateRealSize ();
        AttachPlayerInfoPanel ();
        SetLocationName (true);
        stuffScrollScript = transform.Find ("Stuff Scroll View").GetComponent<StuffScrollBehaviour> ();
        stuffScrollScript.Initialize ();
        cellBGScript.Initialize ();
        uncleButton.onClick.AddListener (delegate { ShowFriendLocation ("uncle"); });
        backToLocation.onClick.AddListener (delegate { HideFriendLocation (); });
        tipsButton.onClick.AddListener (SwitchTips);
        if (!TutorialManager.Instance.IsHomeLocationTutorialCompleted() && GameLoader.Instance.stuff[TRAILER_ID].purchased == PurchseStatus.purchased) {
            // The resource path comes from the enum name, giving
            // "Tutorial/TutorialTeachToPlaceStuffOnLocation", and the instance is parented under
            // this canvas.
            GameObject tut = Instantiate(Resources.Load<GameObject>("Tutorial/Tutorial" + TutorialManager.TutorialStep.TeachToPlaceStuffOnLocation.ToString()), Vector3.zero, Quaternion.identity, transform);
            tut.GetComponent<RectTransform>().anchorMin = new Vector2(0f, 0f);
            tut.GetComponent<RectTransform>().anchorMax = new Vector2(1f, 1f);
            // Anchors from 0,0 to 1,1 with zero offsets stretch the tutorial to cover the whole
            // canvas.
            tut.GetComponent<RectTransform>().offsetMax = tut.GetComponent<RectTransform>().offsetMin = new Vector2(0f, 0f);
            tut.SetActive(true);
            // The tips and bank buttons stay hidden while the tutorial is shown.
            tipsButton.gameObject.SetActive(false);
            footerBankButton.gameObject.SetActive(false);
        }
    }
    #endregion

    #region методы отвечающие за верхнее информационное окно игрока
    //описание нажатий информационной панели игрока
    void AttachPlayerInfoPanel () {
        playerGoldButton.onClick.AddListener (
            delegate {
                GameResources.Instance.PlaySound (GameResources.SoundsType.Click);
                HomeManager.Instance.LoadBank ();
            }
        );
        // Set listeners to follow to changes in player economics
        Player.BalanceChanged += UpdateBalance;
        Player.ExpenditureChanged += UpdatePlayerLevel;
        Player.GoldChanged += UpdatePlayerGold;
        // None of the handlers read their arguments, so calling them with nulls fills the texts
        // once with current values before any event fires.
        UpdateBalance (null, null);
        UpdatePlayerGold (null, null);
        UpdatePlayerLevel (null, null);
    }

    void UpdateBalance (object sender, Player.StringEventArgs e) {
        balanceText.text = "$ " + MyUtils.FormatMoney (GameLoader.Instance.player.Balance);
    }

    void UpdatePlayerGold (object sender, EventArgs e) {
        goldText.text = MyUtils.FormatGoldReserve (GameLoader.Instance.player.Gold);
    }

    void UpdatePlayerLevel (object sender, EventArgs e) {
        // Levels are stored 0-based and shown 1-based: a CurrentPlayerLevel of 0 is shown with the
        // localized "level" text followed by 1.
        playerLevelText.text = LanguageManager.Instance.GetTextValue ("level") + " " + (GameLoader.Instance.player.CurrentPlayerLevel + 1).ToString ();
        UpdatePlayerLevelProgressBar ();
    }
    /// <summary>
    /// Shows a level number as given and leaves the progress bar alone; the friend view uses it.
    /// </summary>
    void UpdatePlayerLevel (int level) {
        playerLevelText.text = LanguageManager.Instance.GetTextValue ("level") +" " + level.ToString ();
    }

    void UpdatePlayerLevelProgressBar () {
        // On the last level the bar keeps its previous fill: with 5 levels and CurrentPlayerLevel
        // 4, 4+1 equals 5. Otherwise fill is Expenditure divided by the current level's price, for
        // example 250/1000 gives 0.25.
        if (GameLoader.Instance.player.CurrentPlayerLevel + 1 != GameLoader.Instance.player.levels.Count) {
            levelProgressBarImage.fillAmount = (float)GameLoader.Instance.player.Expenditure / GameLoader.Instance.player.levels[GameLoader.Instance.player.CurrentPlayerLevel].price;
        }
    }

    void SetLocationName (bool isMyLocation) {
        if (isMyLocation) {
            locationName.text = LanguageManager.Instance.GetTextValue ("myHomestad");
        } else {
            locationName.text = LanguageManager.Instance.GetTextValue ("uncleHomestad");
        }
    }

    public void ShowControlPanel (bool isActive, StuffType type) {
        confirmPanelScript.ShowControlPanel (isActive, type);
    }
    #endregion

    #region методы отвечающие за подсветку панелей во время выполнения первого квеста
    /// <summary>
    /// Hides the tips button and the stuff scroll, and activates the back button's first child
    /// object.
    /// </summary>
    public void ShowTutorialArrow () {
        tipsButton.gameObject.SetActive(false);
        stuffScrollScript.gameObject.SetActive(false);
        footerBackButton.transform.GetChild(0).gameObject.SetActive(true);
    }

    public void AddOneShotListenerToFooterBackButton(System.Action action) {
        // The variable gets a no-op first so the lambda below can capture it and remove itself;
        // the action then runs on the first click only.
        UnityEngine.Events.UnityAction listener = delegate { return; };
        listener = delegate {
            action();
            footerBackButton.onClick.RemoveListener(listener);
        };
        footerBackButton.onClick.AddListener(listener);
    }
    #endregion

    #region методы, отвечающие за активность элементов окна во время Редактора
    void ActivateEditorMode (bool isActive, StuffType type) {
        // In editor mode the header elements are hidden and the bank button is disabled; leaving
        // editor mode restores both.
        foreach (RectTransform headerItems in headerElements) {
            headerItems.gameObject.SetActive (!isActive);
        }
        ShowControlPanel (isActive, type);

        cellBGScript.SetActiveness (isActive);

        footerBankButton.interactable = !isActive;

        tipsButton.gameObject.SetActive(!isActive);

        tipPopUp.SetActive(false);

        // Entering editor mode always closes the stuff menu, but leaving it reopens the menu only
        // for tiles. The fader is switched only for buildings.
        if (isActive) {
            stuffScrollScript.ShowMenu (!isActive);
        }
        if (type == StuffType.tile && !isActive) {
            stuffScrollScript.ShowMenu (!isActive);
        }
        if (type == StuffType.building) {
            fader.SetActive (isActive);
        }
    }

    /// <summary>
    /// The type argument is unused; it is only there so the method fits the build script's
    /// delegate, as with SetResetBtnActiveness.
    /// </summary>
    void SetConfirmPanelActiveness (bool isActive, StuffType type) {
        confirmPanelScript.SetButtonActiveness (isActive);
    }

    void SetResetBtnActiveness (bool isActive, StuffType type) {
        confirmPanelScript.SetResetActiveness (isActive);
    }
    #endregion
    #region методы, отвечающие за список соседей
    void CreateFriendList () {

    }

    void ShowFriendLocation (string friendId) {
        // Clicks are ignored while HomeManager pauses input, or when IfSameFriend reports this
        // friend is already shown.
        if (HomeManager.Instance.PauseInput || HomeManager.Instance.friendsScript.IfSameFriend (GameLoader.Instance.friends[friendId]))
            return;
        StartCoroutine(ShowFriendLocationRoutine(friendId));
    }

    IEnumerator ShowFriendLocationRoutine(string friendId) {
        GameLoader.Instance.ShowSplashscreen(true);
        // Waiting one frame gives the splash screen time to appear before the scene is swapped.
        yield return null;
        uncleButton.gameObject.SetActive (false);
        _isShowingFriendLoc = true;     //чтобы не вызывалась лишний раз реакция на обновление профиля игрока
        Friend friend = GameLoader.Instance.friends[friendId];
        // The friend view shows the player's stored level plus 6, through the int overload, so a
        // stored level of 2 is shown as 8.
        UpdatePlayerLevel (GameLoader.Instance.player.CurrentPlayerLevel + 6);
        // Update UI and scene objects to show friend's merchandize
        HomeManager.Instance.friendsScript.ShowFriendHomeLocation (friend);
        backToLocation.gameObject.SetActive (true);
        avatarScript.LoadUnclePhoto (true);
        SetLocationName (false);
        tipsButton.gameObject.SetActive(false);
        tipPopUp.SetActive(false); 
        yield return null;
        GameLoader.Instance.ShowSplashscreen(false);
    }

    void HideFriendLocation () {
        StartCoroutine(HideFriendLocationRoutine());
    }

    IEnumerator HideFriendLocationRoutine() {
        GameLoader.Instance.ShowSplashscreen(true);
        yield return null;
        uncleButton.gameObject.SetActive (true);
        HomeManager.Instance.friendsScript.HideFriendLocation ();
        backToLocation.gameObject.SetActive (false);
        // Brings back the player's own level text and progress bar.
        UpdatePlayerLevel (null, null);
        avatarScript.LoadUnclePhoto (false);
        _isShowingFriendLoc = false;    //чтобы не вызывалась лишний раз реакция на обновление профиля игрока
        SetLocationName (true);
        tipsButton.gameObject.SetActive(true);
        yield return null;
        GameLoader.Instance.ShowSplashscreen(false);
    }
    #endregion
    void BackButtonClicked () {
        _isShowingFriendLoc = false;
        Input.multiTouchEnabled = false;
        HomeManager.Instance.cameraScript.ZoomOut ();
        StartCoroutine(BackButtonRoutine());
    }

    /// <summary>
    /// Waits three frames after the zoom-out starts, then pops this screen and clears the whole
    /// stack.
    /// </summary>
    IEnumerator BackButtonRoutine() {
        yield return null;
        yield return null;
        yield return null;
        GameLoader.Instance.PopScreen();
        GameLoader.Instance.ClearScreenStack();
    }

    void SwitchTips() {
        // activeInHierarchy is false whenever a parent is inactive, and in that case the toggle
        // always activates the popup.
        tipPopUp.SetActive(!tipPopUp.activeInHierarchy);
    }

    void OnDestroy () {
        if (Tapitalist.GameLoader.Instance != null) {
            GameResources.Instance.PlayMusic (GameResources.SoundsType.mainTheme);
        }
        // Player's events are static, so without this they would keep calling into this destroyed
        // instance and its Text components.
        Player.BalanceChanged -= UpdateBalance;
        Player.ExpenditureChanged -= UpdatePlayerLevel;
        Player.GoldChanged -= UpdatePlayerGold;
    }

    #region интерфейс IUITargetPosition
    public Transform GetTargetPosition(ModalParticlesData.ParticlesTargertTransform targetTransform) {
        // The enum value is cast to int and used as an index into the inspector list. The list
        // order must follow the enum, and an index past its end throws
        // ArgumentOutOfRangeException.
        return particlesTargetTransforms[(int)targetTransform];
    }
    #endregion

    /// <summary>
    /// Turns this canvas's GraphicRaycaster on or off, so its UI starts or stops receiving pointer
    /// events; the component must be on this object.
    /// </summary>
    public void SetActiveRaycaster(bool isEnabling) {
        GetComponent<GraphicRaycaster>().enabled = isEnabling;
    }
}
