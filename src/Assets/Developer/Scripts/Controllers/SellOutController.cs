/*
 * Decides when to offer a discounted sell-out event and queues its modal. Two triggers feed
 * ShowEventModal. CheckNoWaitEvent is called from outside and looks for new buildings and idle
 * businesses. CheckDevelopEvent runs on each Player.ExpenditureChanged and counts upgrades the
 * balance cannot cover. Each trigger picks the full or light variant from a purchase counter in
 * PlayerPrefs, and is gated by a cooldown date that SellOutPurchased writes. The two business
 * lists remember which businesses were already counted, so a business triggers once until
 * ZeroReset clears them.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Tapitalist;
using UnityEngine.Purchasing;

public class SellOutController : MonoBehaviour
{
    public static SellOutController instance;

    public const float BUSINESS_LONG_WAIT_SEC = 40f;
    public const int UPGRADES_FOR_DEVELOP_EVENT = 6;



    private TypesOfSellOut currentType = TypesOfSellOut.none;
    /// <summary>
    /// Static, so the event table outlives a duplicate component; ShowEventModal reads it by key,
    /// and Awake fills an entry for every TypesOfSellOut except none.
    /// </summary>
    private static Dictionary<TypesOfSellOut, SellOutEvent> eventList = new Dictionary<TypesOfSellOut, SellOutEvent>();

    private List<TypesOfSellOut> typesThatWasShow = new List<TypesOfSellOut>();

    public TypesOfSellOut currentSellOut { get { return currentType; } }
    public static Dictionary<TypesOfSellOut, SellOutEvent> EventList { get { return eventList; } }
    /// <summary>
    /// Businesses already counted as idle too long, kept so the same business does not count toward
    /// the noWait check again.
    /// </summary>
    private List<Business> businessLongWaitList = new List<Business>();
    /// <summary>
    /// Businesses already seen in the Building state, including those found at startup by
    /// InitialAggregation.
    /// </summary>
    private List<Business> buildingBusinessTrash = new List<Business>();

    /// <summary>
    /// Expensive-upgrade count from the previous CheckDevelopEvent call, so the offer fires only
    /// when the count crosses the threshold.
    /// </summary>
    private int lastExpensiveUpgrades;
    public bool isDevelopEventShown;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;

            // Businesses already under construction at load are marked as seen, so they cannot
            // trigger a noWait offer.
            InitialAggregation();

            Player.ExpenditureChanged += CheckDevelopEvent;

            eventList[TypesOfSellOut.noWait] = new SellOutEvent(9, 460, 50f, SellOutModal.BoosterType.doubleAccelerate, "ru.torvibex.fingame.eventnowait");
            eventList[TypesOfSellOut.develop] = new SellOutEvent(5, 410, 50f, SellOutModal.BoosterType.threeHundreds, "ru.torvibex.fingame.eventdevelop");

            eventList[TypesOfSellOut.noWaitLight] = new SellOutEvent(8, 200, 50f, SellOutModal.BoosterType.doubleAccelerate, "ru.torvibex.fingame.eventnowaitlight");
            eventList[TypesOfSellOut.developLight] = new SellOutEvent(2, 220, 50f, SellOutModal.BoosterType.threeHundreds, "ru.torvibex.fingame.eventdeveloplight");

            DontDestroyOnLoad(gameObject);
        }
        else { Destroy(this); }
    }

    private void Start()
	{
        Zero.Instance.resetBuildings += ZeroReset;
    }

    private void InitialAggregation()
    {
        foreach (var business in GameLoader.Instance.businesses.Values)
        {
            if(business.state == Business.State.Building && buildingBusinessTrash.Contains(business) == false)
            {
                buildingBusinessTrash.Add(business);
            }
        }
    }

    public void CheckNoWaitEvent(bool isLongWait)
    {


        if (GameLoader.Instance == null || GameLoader.Instance.booster2X.IsActive)
        {
            return;
        }
        var newBuildings = new List<Business>();
        var newLongWaitBusinesses = new List<Business>();


        foreach (var business in GameLoader.Instance.businesses.Values)
        {
            if(business.state == Business.State.Building && buildingBusinessTrash.Contains(business) == false)
            {
                newBuildings.Add(business);
            }
            // Idle only counts for a business past Building with no manager whose timer exceeds 40
            // seconds.
            if(!business.HasManager && business.timer > BUSINESS_LONG_WAIT_SEC && business.state > Business.State.Building && businessLongWaitList.Contains(business) == false)
            {
                newLongWaitBusinesses.Add(business);
            }
         
        }

        // Two new buildings, or one new building plus one new idle business, trigger the offer.
        // Example: one new building and no idle business does nothing and leaves the lists
        // unchanged, so that building is counted again on the next call. Both paths check the
        // noWait cooldown even when the light variant is shown.
        if(newBuildings.Count >= 2 && CheckIfSellOutAvailable(TypesOfSellOut.noWait))
        {
            buildingBusinessTrash.AddRange(newBuildings);
            // The full variant goes only to a player who has bought a noWait offer before;
            // everyone else gets the light one.
            if (GetAmountOfEventPurchases(TypesOfSellOut.noWait) > 0)
            {
                ShowEventModal(TypesOfSellOut.noWait);
            }
            else
            {
                ShowEventModal(TypesOfSellOut.noWaitLight);
            }
          
        }
        else if (newBuildings.Count >= 1 && newLongWaitBusinesses.Count >= 1 && CheckIfSellOutAvailable(TypesOfSellOut.noWait))
        {
            buildingBusinessTrash.AddRange(newBuildings);
            businessLongWaitList.AddRange(newLongWaitBusinesses);
            if (GetAmountOfEventPurchases(TypesOfSellOut.noWait) > 0)
            {
                ShowEventModal(TypesOfSellOut.noWait);
            }
            else
            {
                ShowEventModal(TypesOfSellOut.noWaitLight);
            }
     
        }
    }

    void CheckDevelopEvent(object sender, EventArgs e)
    {
        CheckDevelopEvent();
    }
    public void CheckDevelopEvent()
    {
        if (GameLoader.Instance == null || GameLoader.Instance.booster300Percents.IsActive||GameLoader.Instance.boosterPercent.IsActive||isDevelopEventShown)
        {
            return;
        }

        var newExpensiveUpgrades = 0;
        foreach (var business in GameLoader.Instance.businesses.Values)
        {
            // Counts businesses past Building whose current-level price exceeds the balance.
            if (!(business.state <= Business.State.Building || business.levels[business.currentLevel].price <= GameLoader.Instance.player.Balance))
                newExpensiveUpgrades++;
        }
        // Fires only on the upward crossing: going from 5 to 6 shows the modal, while a later 7
        // after 6 does not. lastExpensiveUpgrades is updated even when the cooldown blocks the
        // modal.
        if (newExpensiveUpgrades >= UPGRADES_FOR_DEVELOP_EVENT 
            && lastExpensiveUpgrades < UPGRADES_FOR_DEVELOP_EVENT
            && CheckIfSellOutAvailable(TypesOfSellOut.develop))
        {
            if (GetAmountOfEventPurchases(TypesOfSellOut.develop) > 0)
            {
                ShowEventModal(TypesOfSellOut.develop);
            }
            else
            {
                ShowEventModal(TypesOfSellOut.developLight);
            }
          
        }
        lastExpensiveUpgrades = newExpensiveUpgrades;
    }

    public void SellOutClosed()
    {
        currentType = TypesOfSellOut.none;
    }

    public void SellOutPurchased()
    {
        // Casting 0 and 1 gives noWait and develop, so one purchase starts the cooldown for both
        // families; the light types are gated through these same keys.
        for (int i = 0; i < 2; i++)
        {
            // Stores tomorrow's date: a purchase on day D stores D+1, and CheckIfSellOutAvailable
            // returns true again only on D+2.
            PlayerPrefs.SetString(((TypesOfSellOut)i).ToString(), DateTime.Now.AddDays(1).ToString());

        }

        // Both variants add to the counter under the full type's key, which
        // GetAmountOfEventPurchases reads to choose full over light.
        if (currentType == TypesOfSellOut.develop || currentType == TypesOfSellOut.developLight)
        {
            PlayerPrefs.SetInt("int_" + TypesOfSellOut.develop.ToString(), PlayerPrefs.GetInt("int_" + TypesOfSellOut.develop.ToString(), 0) + 1);

        }
        else if (currentType == TypesOfSellOut.noWait || currentType == TypesOfSellOut.noWaitLight)
        {
            PlayerPrefs.SetInt("int_" + TypesOfSellOut.noWait.ToString(), PlayerPrefs.GetInt("int_" + TypesOfSellOut.noWait.ToString(), 0) + 1);
        }
        SellOutClosed();
    }



    bool CheckIfSellOutAvailable(TypesOfSellOut typesOfSellOut)
    {
        // No stored date means no purchase yet, so the offer is available.
        if (PlayerPrefs.GetString(typesOfSellOut.ToString(), "0") == "0")
        {
            return true;
        }
        // Compares calendar dates only, ignoring the time of day.
        if (DateTime.Parse(PlayerPrefs.GetString(typesOfSellOut.ToString())).Date < DateTime.Now.Date)
        {
            return true;
        }
        return false;
    }

    void ShowEventModal(TypesOfSellOut typesOfSellOut)
    {
        if (typesOfSellOut == TypesOfSellOut.none)
        {
            return;
        }
        // A pending offer is kept unless a noWait offer replaces a develop offer of the same tier
        // (full with full, light with light); any other request leaves currentType unchanged.
        if (currentType == TypesOfSellOut.none)
        {
            currentType = typesOfSellOut; ;
        }
       else if(currentType == TypesOfSellOut.develop&& typesOfSellOut == TypesOfSellOut.noWait)
        {
            currentType = typesOfSellOut; ;
        }
       else if (currentType == TypesOfSellOut.developLight && typesOfSellOut == TypesOfSellOut.noWaitLight)
        {
            currentType = typesOfSellOut; ;
        }  


        // The product checked belongs to currentType, which may differ from the requested type.
        // Nothing is shown before the tutorial passes FirstLockedDialog or while the scene stack
        // is empty.
        if (!CodelessIAPStoreListener.Instance.GetProduct(EventList[currentType].productID).availableToPurchase || currentType == TypesOfSellOut.none ||TutorialManager.Instance==null|| TutorialManager.Instance.Step <= TutorialManager.TutorialStep.FirstLockedDialog || GameLoader.Instance.scenesStack.Count <= 0)
        {
            return;
        }

        if (!GameLoader.Instance.modalsQueue.Contains(ModalName.SellOutModal))
        {
            // Outside the Locations screen, the modal is stored in restoreModal instead of being
            // shown.
            if (GameLoader.Instance.scenesStack.Peek() != (int)ScreenName.Locations)
            {
                GameLoader.Instance.restoreModal.value = ModalName.SellOutModal;
            }
            else
            {
                GameLoader.Instance.ShowModal(ModalName.SellOutModal);
            }
        }
    }
    int GetAmountOfEventPurchases(TypesOfSellOut typesOfSellOut)
    {
        return PlayerPrefs.GetInt("int_" + typesOfSellOut.ToString(), 0);

    }

    void ZeroReset()
    {
        // Clearing both lists lets businesses count toward offers again after a reset.
        buildingBusinessTrash.Clear();
        businessLongWaitList.Clear();
    }

    void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            // Regaining focus clears the flag that CheckDevelopEvent checks before doing anything.
            isDevelopEventShown = false;
        }
    }
    private void OnDestroy()
    {
        Player.ExpenditureChanged -= CheckDevelopEvent;
        Zero.Instance.resetBuildings -= ZeroReset;

    }

    private const int AMOUNT_OF_EVENTS = 2;
    public enum TypesOfSellOut
    {
        none = -1,
        noWait,
        develop,

        noWaitLight,
        developLight
    }
}
