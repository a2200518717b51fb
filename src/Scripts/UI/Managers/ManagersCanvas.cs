/*
 * Rebuilds the managers list on each tab change. ShowManagers clears contentListPanel and
 * instantiates one item for each manager that passes the purchase and category filters. It reads
 * the oil event's managers in the Event_1 scene and GameLoader's managers otherwise. The category
 * set by SetManagerFilter lasts for one opening, since OnDisable clears it along with the panel
 * flag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Tapitalist;
using OilEvent;

/// <summary>
/// Managers screen: list of all managers or of purchased ones, only of one business category when came from a business.
/// </summary>
public class ManagersCanvas : MonoBehaviour
{
    private static ManagersCanvas _instance;

    public static ManagersCanvas Instance
    {
        get { return _instance; }
    }

    public static bool isCameFromBusiness;  // экран открыт с бизнеса: показываем менеджеров только его категории
    public static bool activatePanel = true; // показывать ли панель игрока (в ивенте своя)
    /// <summary>
    /// Compared with Manager.category while isCameFromBusiness is true; only SetManagerFilter
    /// writes it.
    /// </summary>
    private static int filterBusinessIndex;
    private static Business.Name filterBusinessName;

    private const int MY_MANAGERS = 0;
    private const int ALL_MANAGERS = 1;

    public int currentFilter;
    public Manager.Name managerName; // менеджер, с которым работают модалки (назначение, кошелёк)

    [SerializeField] private PlayerInfoBehaviour panelScript;
    [SerializeField] private Transform contentListPanel;

    private GameObject managerPrefab;
    private GameObject eventManagerPrefab;
    private Button allManagersButton;
    private Button myManagersButton;

    /// <summary>
    /// Only the first canvas is kept: a later copy destroys its object and returns before loading
    /// prefabs or wiring buttons, so Instance keeps pointing at the first one.
    /// </summary>
    private void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
            return;
        }
        _instance = this;

        managerPrefab = Resources.Load<GameObject>("Managers/ManagerItem");
        eventManagerPrefab = Resources.Load<GameObject>("Event/EventManagerItem");

        allManagersButton = transform.Find("AllManagersButton").GetComponent<Button>();
        myManagersButton = transform.Find("MyManagersButton").GetComponent<Button>();
        allManagersButton.onClick.AddListener(() =>
        {
            GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
            ShowAllManagers();
        });
        myManagersButton.onClick.AddListener(() =>
        {
            GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
            ShowMyManagers();
        });
    }

    private void OnEnable()
    {
        // The panel follows the static flag, which a caller can clear before enabling; the list
        // opens on the all-managers tab every time.
        panelScript.SetActiveness(activatePanel, false);
        ShowAllManagers();
    }

    private void OnDisable()
    {
        // Resetting both statics makes the next opening unfiltered and shows the panel, unless
        // they are set again before it.
        panelScript.SetActiveness(false, false);
        isCameFromBusiness = false;
        activatePanel = true;
    }

    /// <summary>
    /// Read at the next ShowManagers, so when called before the canvas is enabled it narrows the
    /// first list shown.
    /// </summary>
    public static void SetManagerFilter(int businessIndex, Business.Name businessName)
    {
        filterBusinessIndex = businessIndex;
        filterBusinessName = businessName;
        isCameFromBusiness = true;
    }

    public static Business.Name GetBusinessName()
    {
        return filterBusinessName;
    }

    public void ShowAllManagers()
    {
        currentFilter = ALL_MANAGERS;
        ShowManagers(false);
    }

    public void ShowMyManagers()
    {
        currentFilter = MY_MANAGERS;
        ShowManagers(true);
    }

    private void ShowManagers(bool onlyPurchased)
    {
        allManagersButton.interactable = currentFilter != ALL_MANAGERS;
        myManagersButton.interactable = currentFilter != MY_MANAGERS;

        // Destroy takes effect at the end of the frame, so the old items sit beside the new ones
        // until then.
        foreach (Transform child in contentListPanel)
        {
            Destroy(child.gameObject);
        }

        bool isEvent = CurrentScene.sceneType == SceneType.Event_1;
        IEnumerable<Manager> managers = isEvent ? OilEventController.instance.managersDict.Values : GameLoader.Instance.managers.Values;
        foreach (Manager manager in managers)
        {
            // Any nonzero purchased value counts as bought; the category test applies on both
            // tabs.
            if (onlyPurchased && manager.purchased == 0)
                continue;
            if (isCameFromBusiness && manager.category != filterBusinessIndex)
                continue;

            ManagerWrapper wrapper;
            // Event items come from their own prefab and component, held as ManagerWrapper so both
            // kinds get the same SetManager call.
            if (isEvent)
                wrapper = Instantiate(eventManagerPrefab, contentListPanel).GetComponent<OilEventManagerWrapper>();
            else
                wrapper = Instantiate(managerPrefab, contentListPanel).GetComponent<ManagerWrapper>();
            wrapper.SetManager(manager);
        }
    }
}
