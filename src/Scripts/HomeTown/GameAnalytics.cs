/*
 * Forwards gameplay and purchase events to Unity Analytics, Amplitude and the Facebook SDK from
 * one scene-persistent MonoBehaviour reached through Instance. Most public Send methods write an
 * event name and a parameter dictionary into the two static fields, then pass them to the Unity
 * and Amplitude helpers; others set or add Amplitude user properties instead. On the first run
 * after install, Start launches a coroutine that waits for the game loader, then pushes a snapshot
 * of player level, zero step, opened locations, open businesses and purchase count. PlayerPrefs
 * keys hold the first-send flag, the last location count and its time, and the purchase counter.
 */
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using Debug = UnityEngine.Debug;


public class GameAnalytics : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; any later copy destroys its own GameObject, so Instance keeps
    /// pointing at the surviving one.
    /// </summary>
    private static GameAnalytics _instance;
    public static GameAnalytics Instance => _instance;

    /// <summary>
    /// Members are sent by their ToString names, so renaming a member changes the values recorded
    /// in events from then on.
    /// </summary>
    public enum RewardedVideoType
    {
        BoosterAcceleration,
        Booster100Percents,
        BoosterPurseOff,
        Greeting,
        NewLevel,
        FreeGold,
        Booster300Percents,
        DoubleRewardNewPlayerLevel,
        DoubleRewardLootBox,
        DoubleRewardNewStar
    }

    /// <summary>
    /// Used as the type parameter of GoldWasteTargets events, again by member name.
    /// </summary>
    public enum GoldWasteTargetType
    {
        PurchaseOfBusiness,
        Development,
        ExpectationOfProfit,
        PurchaseOfManagers,
        PurchaseOfDecor,
        Booster,
        UnlockGameLevel,
        PurchaseOfWallets,
        NewExperience,
        TreasureAcceleration,
        UpgradeBusiness,
        MoreProfitZero
    }

    /// <summary>
    /// Static and shared by every sender: each Send method overwrites both before dispatch, so
    /// their contents only reflect the most recent event.
    /// </summary>
    protected static string eventName;
    protected static Dictionary<string, object> dictionary;
    /// <summary>
    /// PlayerPrefs key; once it holds a nonzero value, SendFirstPlayerInfo exits without sending
    /// the startup snapshot.
    /// </summary>
    public const string FIRST_SEND_SAVE = "firstAnalyticsSend";
    private const string LOCATIONS_OPENED_COUNT = "locationsOpened";
    private const string LOCATIONS_OPENED_TIMESTAMP = "locationsTimestamp";
    private const string AMOUNT_OF_PURCHASES_SAVE = "amountOfPurchases";



    /// <summary>
    /// Keeps one instance alive across scene loads; the duplicate check returns before Amplitude is
    /// initialised again or the level handler is subscribed a second time.
    /// </summary>
    private void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
            return;
        }

        _instance = this;

        DontDestroyOnLoad(gameObject);

        Amplitude amplitude = Amplitude.Instance;
        amplitude.logging = false;
        amplitude.init("YOUR_AMPLITUDE_API_KEY");
        // Each LevelChanged raise refreshes the Amplitude playerLevel user property from the game
        // loader.
        Player.LevelChanged += UpdatePlayerLevelInfo;
    }

    private void Start()
    {
        StartCoroutine(SendFirstPlayerInfo());
    }

    /// <summary>
    /// Exits at once if the flag is set; otherwise waits frame by frame until the game loader
    /// exists, because SendLocationsOpened and UpdatePlayerLevelInfo read its data without a null
    /// check.
    /// </summary>
    private IEnumerator SendFirstPlayerInfo()
    {
        if (PlayerPrefs.GetInt(FIRST_SEND_SAVE, 0) != 0) 
        {
            yield break;
        }
        yield return new WaitUntil(() => Tapitalist.GameLoader.Instance != null);
        // The flag is written before the snapshot calls, so later launches skip the snapshot
        // whatever those calls do.
        PlayerPrefs.SetInt(FIRST_SEND_SAVE, 1);

        // Null sender and args are accepted because the handler ignores both.
        UpdatePlayerLevelInfo(null, null);
        SendZeroStep();
        SendLocationsOpened();
        SendOpenBusinessProperty();
        // With no stored counter this records 0 for purchasesCount and creates the key that later
        // purchases increment.
        IncreaseAmountOfUserPurchasesProperty();
    }
    public void SendPlayerLevelData(int playerLevel)
    {
        eventName = "PlayerLevel";
        dictionary = new Dictionary<string, object>
            {
                {"playerLevel", playerLevel}
            };
        SendEventToUnityAnalytics(eventName, dictionary);
        SendEventToAmplitudeAnalytics(eventName, dictionary);
    }

    public void SendPayerInfo(int playerLevel)
    {
        eventName = "PayerPlayerLevel";
        dictionary = new Dictionary<string, object>
            {
                {"playerLevel", playerLevel}
            };
        SendEventToUnityAnalytics(eventName, dictionary);
        SendEventToAmplitudeAnalytics(eventName, dictionary);
    }

    public void SendRewardedVideoType(RewardedVideoType type)
    {
        eventName = "RewardedVideoType";
        dictionary = new Dictionary<string, object>
            {
                { "type", type.ToString() }
            };
        SendEventToUnityAnalytics(eventName, dictionary);
        SendEventToAmplitudeAnalytics(eventName, dictionary);
    }

    /// <summary>
    /// Only Unity Analytics gets this event; on Amplitude the amount is added to the cumulative
    /// gold user property instead.
    /// </summary>
    public void SendGoldWasteInfo(int playerLevel, int gold)
    {
        eventName = "GoldWasteByPlayerLevel";
        dictionary = new Dictionary<string, object>
            {
                {"playerLevel", playerLevel},
                {"gold", gold}
            };
        SendEventToUnityAnalytics(eventName, dictionary);
        UpdateGoldWasteInfo(gold);
    }

    public void SendGoldWasteTargetsInfo(GoldWasteTargetType type, int gold)
    {
        eventName = "GoldWasteTargets";
        dictionary = new Dictionary<string, object>
            {
                {"type", type.ToString()},
                {"gold", gold}
            };
        SendEventToUnityAnalytics(eventName, dictionary);
        SendEventToAmplitudeAnalytics(eventName, dictionary);
    }

    public void SendGoldWasteBusiness(string business, int gold)
    {
        eventName = "BusinessBuyGoldWaste";
        dictionary = new Dictionary<string, object>
            {
                {"typeOfBusiness", business},
                {"gold", gold}
            };
        SendEventToUnityAnalytics(eventName, dictionary);
        SendEventToAmplitudeAnalytics(eventName, dictionary);
    }

    /// <summary>
    /// walletsCount is sent as a signed string, so 3 is recorded as "+3".
    /// </summary>
    public void SendGoldWasteWallets(int walletsCount, int gold)
    {
        eventName = "WalletsGoldWaste";
        dictionary = new Dictionary<string, object>
            {
                {"walletsCount", $"+{walletsCount}"},
                {"gold", gold}
            };
        SendEventToUnityAnalytics(eventName, dictionary);
        SendEventToAmplitudeAnalytics(eventName, dictionary);
    }

    public void SendGoldWasteDecor(int decorIndex, int gold)
    {
        eventName = "DecorGoldWaste";
        dictionary = new Dictionary<string, object>
            {
                {"decorID", decorIndex},
                {"gold", gold}
            };
        SendEventToUnityAnalytics(eventName, dictionary);
        SendEventToAmplitudeAnalytics(eventName, dictionary);
    }

    /// <summary>
    /// This overload and SendGoldWasterBooster share the event name BoosterGoldWaste, so both enum
    /// types land under the same boosterType key.
    /// </summary>
    public void SendGoldWasteBooster(RewardedVideoType type, int gold)
    {
        eventName = "BoosterGoldWaste";
        dictionary = new Dictionary<string, object>
            {
                {"boosterType", type.ToString()},
                {"gold", gold}
            };
        SendEventToUnityAnalytics(eventName, dictionary);
        SendEventToAmplitudeAnalytics(eventName, dictionary);
    }

    public void SendGoldWasterBooster(Booster.BoosterType type, int gold)
    {
        eventName = "BoosterGoldWaste";
        dictionary = new Dictionary<string, object>
        {
            {"boosterType", type.ToString()},
            {"gold", gold}
        };
        SendEventToUnityAnalytics(eventName, dictionary);
        SendEventToAmplitudeAnalytics(eventName, dictionary);
    }

    public void SendGoldWasteTreasure(int gold)
    {
        eventName = "TreasureAcceleration";
        dictionary = new Dictionary<string, object>
        {
            {"gold", gold}
        };
        SendEventToUnityAnalytics(eventName, dictionary);
        SendEventToAmplitudeAnalytics(eventName, dictionary);
    }

    public void SendObjectPlaced(int structureId)
    {
        eventName = "HomeLocationObjectPlaced";
        dictionary = new Dictionary<string, object>
            {
                {"objectId", structureId}
            };
        SendEventToUnityAnalytics(eventName, dictionary);
        SendEventToAmplitudeAnalytics(eventName, dictionary);
    }

    public void SendZeroEvent(int zeroStep)
    {
        eventName = "ZeroUsed";
        dictionary = new Dictionary<string, object>
            {
                {"zeroStep", zeroStep}
            };
        SendEventToUnityAnalytics(eventName, dictionary);
        SendEventToAmplitudeAnalytics(eventName, dictionary);
    }

    public void SendBusinessDevelopmentGoldWasteInfo(string businessName, int gold)
    {
        eventName = "BusinessDevelopmentGoldWaste";
        dictionary = new Dictionary<string, object>
            {
                {"business", businessName},
                {"gold", gold}
            };
        SendEventToUnityAnalytics(eventName, dictionary);
        SendEventToAmplitudeAnalytics(eventName, dictionary);
    }

    public void SendBusinessExpectationGoldWasteInfo(string businessName, int gold)
    {
        eventName = "BusinessExpectationGoldWaste";
        dictionary = new Dictionary<string, object>
            {
                {"business", businessName},
                {"gold", gold}
            };
        SendEventToUnityAnalytics(eventName, dictionary);
        SendEventToAmplitudeAnalytics(eventName, dictionary);
    }

    public void SendBusinessUpgradeGoldWasteInfo(string businessName, int gold)
    {
        eventName = "BusinessUpgradeGoldWaste";
        dictionary = new Dictionary<string, object>
            {
                {"business", businessName},
                {"gold", gold}
            };
        SendEventToUnityAnalytics(eventName, dictionary);
        SendEventToAmplitudeAnalytics(eventName, dictionary);
    }

    /// <summary>
    /// The amount goes under gold or bucks depending on isGoldPurchase, so each event carries
    /// exactly one currency key.
    /// </summary>
    public void SendManagerPurchaseGoldWasteInfo(string managerName, bool isGoldPurchase, long currencyCount)
    {
        eventName = "ManagerPurchaseWaste";
        dictionary = new Dictionary<string, object>
            {
                {"managerName", managerName}
            };
        if (isGoldPurchase)
            dictionary.Add("gold", currencyCount);
        else
            dictionary.Add("bucks", currencyCount);

        SendEventToUnityAnalytics(eventName, dictionary);
        SendEventToAmplitudeAnalytics(eventName, dictionary);
    }

    /// <summary>
    /// Sums the activated field of every game level, then reports only when the sum exceeds the
    /// stored count, which defaults to -1 so the first call passes even at zero.
    /// </summary>
    public void SendLocationsOpened()
    {
        int count = 0;
        for (int i = 0; i < Tapitalist.GameLoader.Instance.gameLevels.Count; ++i)
        {
            count += Tapitalist.GameLoader.Instance.gameLevels[i].activated;
        }

        if (PlayerPrefs.GetInt(LOCATIONS_OPENED_COUNT, -1) < count)
        {
            UpdatePlayerOpenedLocationInfo(count);
            PlayerPrefs.SetInt(LOCATIONS_OPENED_COUNT, count);

            // Hours since the previous increase come from Unix seconds: with a stored 1000 and now
            // 8200, the difference 7200 divided by 3600 gives 2.0, and fractions survive because
            // difference is a float. With no stored timestamp the default is now, giving 0 on the
            // first report.
            System.DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
            int timestamp = (int)(System.DateTime.UtcNow - epochStart).TotalSeconds;
            float difference = (timestamp - PlayerPrefs.GetInt(LOCATIONS_OPENED_TIMESTAMP, timestamp));
            difference /= 60 * 60;
            // Stored after the difference is taken, so the next increase is measured from this
            // one.
            PlayerPrefs.SetInt(LOCATIONS_OPENED_TIMESTAMP, timestamp);
            // The opened-location count is what goes out as locationId.
            SendLocationOpenTime(difference, count);
        }
    }

    /// <summary>
    /// The key literally contains a comma and space, so queries must use "time, hours".
    /// </summary>
    public void SendLocationOpenTime(float timeInHours, int locationId)
    {
        eventName = "LocationOpenTime";
        dictionary = new Dictionary<string, object>
            {
                {"time, hours", timeInHours},
                {"locationId", locationId}
            };
        SendEventToUnityAnalytics(eventName, dictionary);
        SendEventToAmplitudeAnalytics(eventName, dictionary);
    }

    /// <summary>
    /// Reads Zero.Instance, which must exist when this is called; the step is stored as a string
    /// user property.
    /// </summary>
    public void SendZeroStep()
    {
        SetUserProperty("zeroStep", Zero.Instance.step.ToString());
    }

    /// <summary>
    /// price and currencyISO go only to Facebook; the Unity and Amplitude events get product ID and
    /// discount.
    /// </summary>
    public void SendPurchaseGoldEvent(string productID, string discount, float price, string currencyISO)
    {
        eventName = "goldPurchased";
        dictionary = new Dictionary<string, object>
            {
                {"productID", productID},
                {"discount", discount}
            };

        SendEventToUnityAnalytics(eventName, dictionary);
        SendEventToAmplitudeAnalytics(eventName, dictionary);
        IncreaseAmountOfUserPurchasesProperty();
        // dictionary still holds this purchase's data here because
        // IncreaseAmountOfUserPurchasesProperty does not reassign it, so Facebook receives the
        // same productID and discount as the other services.
        SendPurchaseToFacebook(price, currencyISO, dictionary);
    }

    protected static void SendEventToUnityAnalytics(string eventName, Dictionary<string, object> dictionary)
    {
        Analytics.CustomEvent(eventName, dictionary);
    }

    protected static void SendEventToAmplitudeAnalytics(string eventName, Dictionary<string, object> dictionary)
    {
        Amplitude.Instance.logEvent(eventName, dictionary);
    }

    /// <summary>
    /// Has the event handler signature so it can subscribe to Player.LevelChanged; it ignores its
    /// arguments and reads the current level from the game loader.
    /// </summary>
    protected void UpdatePlayerLevelInfo(object sender, System.EventArgs e)
    {
        Amplitude.Instance.setUserProperty("playerLevel", Tapitalist.GameLoader.Instance.player.CurrentPlayerLevel);
    }

    /// <summary>
    /// addUserProperty adds to the existing Amplitude value instead of replacing it, so gold
    /// accumulates across calls.
    /// </summary>
    protected void UpdateGoldWasteInfo(int gold)
    {
        Amplitude.Instance.addUserProperty("gold", gold);
    }

    protected void UpdatePlayerOpenedLocationInfo(int locationCount)
    {
        SetUserProperty(LOCATIONS_OPENED_COUNT, locationCount.ToString());
    }

    public void SetUserProperty(string propertyName, string value)
    {
        Amplitude.Instance.setUserProperty(propertyName, value);
    }

    public void SendTutorialStepFinishedEvent(int step)
    {
        eventName = "tutorialStepFinished";
        dictionary = new Dictionary<string, object>
        {
            { "step", step}
        };
        SendEventToUnityAnalytics(eventName, dictionary);
        SendEventToAmplitudeAnalytics(eventName, dictionary);
    }

    public void SendTutorialStepEvent(int step)
    {
        SetUserProperty("tutorialStep", step.ToString());
    }

    /// <summary>
    /// Goes to Amplitude only: the event name doubles as the user property name, so the property
    /// holds the latest substep.
    /// </summary>
    public void SendTutorial1StepsEvent(int substep)
    {
        eventName = "tutorial1_substep";
        dictionary = new Dictionary<string, object>
        {
            { "substep", substep}
        };
        SetUserProperty(eventName, substep.ToString());
        SendEventToAmplitudeAnalytics(eventName, dictionary);
    }

    public void SendTutorial4StepsEvent(int substep)
    {
        // The enum name is concatenated, giving tutorial_TeachToPlaceStuffOnLocation_substep for
        // both the event and the user property.
        eventName = "tutorial_" + TutorialManager.TutorialStep.TeachToPlaceStuffOnLocation + "_substep";
        dictionary = new Dictionary<string, object>
        {
            { "substep", substep}
        };
        SetUserProperty(eventName, substep.ToString());
        SendEventToAmplitudeAnalytics(eventName, dictionary);
    }

    /// <summary>
    /// stuffCategory is passed as the enum value itself, not its string, unlike the ToString used
    /// by other senders.
    /// </summary>
    public void SendStuffPurchasedEvent(int structureId, Stuff.Category stuffCategory)
    {
        eventName = "stuffPurchased";
        dictionary = new Dictionary<string, object>
        {
            { "stuffId", structureId},
            { "stuffCategory", stuffCategory}
        };
        SendEventToUnityAnalytics(eventName, dictionary);
        SendEventToAmplitudeAnalytics(eventName, dictionary);
    }

    /// <summary>
    /// Counts owned items that can appear in the footer: bushes and tiles are skipped, decor counts
    /// when its quantity is above zero and other categories count when purchased. Returns without
    /// sending if the game loader is not yet present.
    /// </summary>
    public void SendStuffInFooterEvent()
    {
        if (Tapitalist.GameLoader.Instance == null)
        {
            return;
        }

        int count = 0;
        foreach (var item in Tapitalist.GameLoader.Instance.stuff.Values)
        {
            if (item.category == Stuff.Category.Bush || item.category == Stuff.Category.Tile)
            {
                continue;
            }

            if (item.category == Stuff.Category.Decor)
            {
                if (item.quantity > 0)
                {
                    count++;
                }
            }
            else
            {
                if (item.purchased == Structures.PurchseStatus.purchased)
                {
                    count++;
                }
            }
        }

        Amplitude.Instance.setUserProperty("stuffInFooter", count);
    }

    /// <summary>
    /// Counts businesses whose state is Level1 or later by enum order; when none qualify, the
    /// property is left unchanged rather than set to zero.
    /// </summary>
    public void SendOpenBusinessProperty()
    {
        int count = 0;
        if (Tapitalist.GameLoader.Instance == null)
        {
            Debug.LogWarning("Gameloader instance is null!");
            return;
        }

        foreach (var item in Tapitalist.GameLoader.Instance.businesses.Values)
        {
            if (item.state >= Tapitalist.Business.State.Level1)
                count++;
        }

        if (count == 0)
        {
            return;
        }

        Amplitude.Instance.setUserProperty("businessOpened", count);
    }

    /// <summary>
    /// Only the pause transition triggers the footer count, so the property is refreshed as the app
    /// goes to the background.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            SendStuffInFooterEvent();
        }
    }

    public void SendFacebookEvent(bool isLoggedIn)
    {
        eventName = "facebookAction";
        dictionary = new Dictionary<string, object>
        {
            {"isLoggedIn", isLoggedIn}
        };
        SendEventToUnityAnalytics(eventName, dictionary);
        SendEventToAmplitudeAnalytics(eventName, dictionary);
    }

    public void SendComicsEndEvent()
    {
        eventName = "ComicsLookedThrough";
        dictionary = new Dictionary<string, object>
        {
            {"isLookedThrough", true}
        };
        SendEventToUnityAnalytics(eventName, dictionary);
        SendEventToAmplitudeAnalytics(eventName, dictionary);
    }

    public void SendRatingInfo(int gameLevel, int rating)
    {
        eventName = "RateGame";
        dictionary = new Dictionary<string, object>
        {
            { "gameLevel", gameLevel},
            { "ratingStars", rating}
        };
        SendEventToUnityAnalytics(eventName, dictionary);
        SendEventToAmplitudeAnalytics(eventName, dictionary);
    }

    /// <summary>
    /// The first call, with no saved key, stores and sends 0; each later call reads the saved value
    /// and adds one, so values run 0, 1, 2 and so on.
    /// </summary>
    public void IncreaseAmountOfUserPurchasesProperty()
    {
        int CurrentCountOfPurchases = 0;
        if (PlayerPrefs.HasKey(AMOUNT_OF_PURCHASES_SAVE))
        {
            CurrentCountOfPurchases = PlayerPrefs.GetInt(AMOUNT_OF_PURCHASES_SAVE);
            CurrentCountOfPurchases++;
        }

        Amplitude.Instance.setUserProperty("purchasesCount", CurrentCountOfPurchases);
        PlayerPrefs.SetInt(AMOUNT_OF_PURCHASES_SAVE, CurrentCountOfPurchases);
    }

    /// <summary>
    /// Passes null as parameters and leaves the static dictionary holding the previous event's
    /// data.
    /// </summary>
    public void SendFacebookJoinBtnPressed()
    {
        eventName = "facebookJoinBtnPressed";
        SendEventToUnityAnalytics(eventName, null);
        SendEventToAmplitudeAnalytics(eventName, null);
    }

    public void SendOilEventFirstVisit()
    {
        eventName = "OilEventFirstVisit";
        dictionary = new Dictionary<string, object>
        {
            { "isFirstVisit", true}
        };
        SendEventToUnityAnalytics(eventName, dictionary);
        SendEventToAmplitudeAnalytics(eventName, dictionary);
    }

    public void SendOilEventTutorialFinished()
    {
        eventName = "OilEventTutorialCompleted";
        dictionary = new Dictionary<string, object>
        {
            { "isCompleted", true}
        };
        SendEventToUnityAnalytics(eventName, dictionary);
        SendEventToAmplitudeAnalytics(eventName, dictionary);
    }

    /// <summary>
    /// Also called from SendPurchaseGoldEvent with its event dictionary as the extra parameters.
    /// </summary>
    public void SendPurchaseToFacebook(float price, string currencyISO, Dictionary<string, object> additionalData)
    {
        FB.LogPurchase(price, currencyISO, additionalData);
    }

    /// <summary>
    /// The step's enum name is embedded, so each step logs a distinct Facebook event.
    /// </summary>
    public void SendTutorialOverToFacebook(TutorialManager.TutorialStep tutorialStep)
    {
        FB.LogAppEvent("tutorial_" + tutorialStep + "_over");
    }
}
