/*
 * Tests for the oil event, run on saves edited between runs. The edits open the second and third
 * locations, finish the game's tutorial, set gold and mark the event tutorial done, which turns
 * the event on at the next start. The tests then drive the city's countdown button, the event
 * scene with its three businesses, managers, wallets and boosters, the end-of-event modal, the
 * paid one-day extension and the event's own tutorial. Live state is read through
 * OilEventController.instance, GameLoader.Instance and PlayerPrefsSaves. StartWith and EventOn
 * quit and restart a game on its edited folder, and TheEndComes moves the stored end to now.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text.Json.Nodes;
using OilEvent;
using StandIn;
using Tapitalist;
using UnityEngine.Purchasing;
using Xunit;

public class OilEventTests
{
    private const string Button = "UICanvas/Footer/OilEventButton(Clone)";
    /// <summary>
    /// The business index is appended to this prefix. Per EachBusinessEarnsItsOwnResource, 0 is the
    /// oil pump, 1 the gas pump and 2 the stock exchange.
    /// </summary>
    private const string UI = "EventLocation/Businesses/LocationUICanvas/UI";
    private const string Final = "GameLoader/ModalManager/OilEventFinalModal";

    // ---- the save a player brings: the third location open, the game's tutorial done ----

    /// <summary>Starts again on the save after the edit (the game saved when it quit).</summary>
    private static TestGame StartWith(TestGame game, string file, Action<JsonNode> edit)
    {
        // Quitting first writes the save files, so the edit applies to what was just saved. The
        // new TestGame then reads the edited files from the same folder.
        game.Run("quit");
        Saves.Edit(game.Folder, file, edit);
        // The one-second wait lets the start-up checks run before the caller asserts.
        return new TestGame(game.Folder).Run("wait 1");
    }

    /// <summary>A player who has opened the second and third locations, with the gold given: the event is on.</summary>
    private static TestGame EventOn(int gold = 100, bool eventTutorialDone = true)
    {
        // InCity gives a fresh game in the city. Quitting writes the files that the edits below
        // change.
        TestGame game = TestGame.InCity().Run("quit");
        Saves.Edit(game.Folder, "gameLevelsTemp", d =>
        {
            d["gameLevels"][1]["activated"] = 1;
            d["gameLevels"][2]["activated"] = 1;
            d["tutorialStep"] = (int)TutorialManager.TutorialStep.Finished;
        });
        Saves.Edit(game.Folder, "playerConfigTemp", d => d["gold"] = gold);
        // A flag of 1 skips the event's own tutorial. TheEventTutorialRunsOnceOnTheFirstVisit
        // passes false in order to see it.
        if (eventTutorialDone)
            Saves.Edit(game.Folder, "PlayerPrefs.json", d => d["oilEventTutorialStatus"] = 1);
        return new TestGame(game.Folder).Run("wait 1");
    }

    private static TestGame InEvent(int gold = 100)
    {
        // A tenth of a second is enough for the switch to the Event_1 scene, as the first test
        // checks.
        return EventOn(gold).Run("tap " + Button, "wait 0.1");
    }

    /// <summary>
    /// These are properties, not fields, so each use reads the current static instance. After a
    /// restart they point at the new controller.
    /// </summary>
    private static OilEventController Event => OilEventController.instance;

    private static OilEventBusiness Biz(Business.Name name) => Event.businessDict[name];

    private static Manager Mgr(Manager.Name name) => Event.managersDict[name];

    /// <summary>
    /// This reads the end time stored in PlayerPrefs, not the controller's copy.
    /// </summary>
    private static DateTime EndTime => PlayerPrefsSaves.GetDateTime("oilEventEndTime");

    /// <summary>The wall clock reaches the saved end of the event; the game sees it within a second.</summary>
    private static void TheEndComes(TestGame game)
    {
        // Both the stored end and the running controller are moved, so the saved value and the
        // live countdown agree on the new end.
        PlayerPrefsSaves.SetDateTime("oilEventEndTime", DateTime.Now);
        Event.ChangeEndTime(DateTime.Now);
        game.Run("wait 1.1");
    }

    // ---- job 1: the event starts every 7 days for 24 hours; the city's button counts down ----

    [Fact]
    public void EventStartsForADayWithACountdownButtonThatOpensItsScene()
    {
        TestGame.InCity().Run("wait 1");
        // Before the two locations are opened, no controller exists and the city shows no event
        // button.
        Assert.Null(OilEventController.instance);
        Assert.Null(Host.Commands.Find(Button));

        TestGame game = EventOn();
        Assert.True(Event.isActive);
        // The event lasts 24 hours from its start. The 0.1-hour margin covers the time the
        // start-up takes.
        Assert.InRange((EndTime - DateTime.Now).TotalHours, 23.9, 24);
        // With just under 24 hours left, the countdown reads 23:59.
        Assert.Contains(Button + "/timerText: 23:59:", game.Show(Button));

        game.Run("tap " + Button, "wait 0.1");
        Assert.Equal(SceneType.Event_1, CurrentScene.sceneType);
        // The event header shows the 100 gold that EventOn put in the player's save.
        Assert.Contains("EventUICanvas/Header/GoldButton/GoldText: 100", game.Show("EventUICanvas"));
        Assert.Contains("EventUICanvas/Header/Timer/counterText: 23:59:", game.Show("EventUICanvas"));
        Assert.Empty(Engine.Errors);
    }

    // What GameLoader.SetUpEvent does at a start with the end of the last event so many days ago (negative: to come).
    [Theory]
    [InlineData(-0.5, true, false)]  // still on: kept, with its progress
    [InlineData(3, false, true)]     // over, less than 7 days ago: the final modal once
    [InlineData(7.5, true, false)]   // 7 days after: a new event, from scratch
    public void AStartKeepsRestartsOrClosesTheEvent(double daysSinceEnd, bool active, bool finalModal)
    {
        // One tap on the oil pump earns 10 oil. The home button then returns to the city, so the
        // save holds that oil when the game quits.
        TestGame game = EventOn().Run("tap " + Button, "wait 0.1", "tap " + UI + "0/MainButton", "tap EventUICanvas/MainFooter/HomeButton", "wait 1");
        Assert.Equal(10, Event.oilAmount);
        // The end time is written in the round-trip "o" format with the invariant culture. A
        // negative day count puts it in the future: −0.5 gives an end 12 hours ahead.
        game = StartWith(game, "PlayerPrefs.json", d => d["oilEventEndTime"] = DateTime.Now.AddDays(-daysSinceEnd).ToString("o", CultureInfo.InvariantCulture));

        Assert.Equal(active, OilEventController.instance != null && Event.isActive);
        Assert.Equal(finalModal, Host.Commands.Find(Final) != null);
        if (active)
            Assert.Equal(daysSinceEnd < 0 ? 10 : 0, Event.oilAmount);
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData(2, 26)]    // on: a day more from its end
    [InlineData(-1, 24)]   // over: a day from now
    public void ExtendingAddsADay(double hoursLeft, double hoursAfter)
    {
        EventOn();
        // First row: 2 hours left plus a day gives 26. Second row: ended an hour ago, so the new
        // end is a day from now, 24. The range allows 0.01 hour for the call.
        PlayerPrefsSaves.SetDateTime("oilEventEndTime", DateTime.Now.AddHours(hoursLeft));
        GameLoader.Instance.ExtendEvent();
        Assert.InRange((EndTime - DateTime.Now).TotalHours, hoursAfter - 0.01, hoursAfter);
        Assert.True(Event.isActive);
    }

    // ---- job 2: the event scene ----

    [Fact]
    public void PumpsEarnOilAndGasThatPayTheirUpgradesAndTheExchangeEarnsGold()
    {
        TestGame game = InEvent(gold: 100);
        for (int i = 0; i < 3; i++)
            game.Run("tap " + UI + "0/MainButton");
        // Each tap at level 0 earns 10 oil: three taps give 30.
        Assert.Equal(30, Event.oilAmount);

        game.Run("tap " + UI + "1/UIPanel/Hide/UpgradeButton");        // the gas pump, paid in oil: 25
        game.Run("tap " + UI + "1/MainButton", "tap " + UI + "2/MainButton");
        // The gas pump upgrade takes 25 of the 30 oil, leaving 5. A level-1 gas pump then earns 6
        // gas (5 at level 0, per the row test), and the exchange earns 1 gold: 100 → 101.
        Assert.Equal(5, Event.oilAmount);
        Assert.Equal(1, Biz(Business.Name.GasPump).currentLevel);
        Assert.Equal(6, Event.gasAmount);
        Assert.Equal(101, Event.goldAmount);

        game.Run("tap " + UI + "2/UIPanel/Hide/GoldButton");             // speed up the exchange: 3 gold
        game.Run("tap " + UI + "2/MainButton");
        // The speed-up costs 3 (101 → 98), and the next exchange tap adds 1 back: 99.
        Assert.Equal(99, Event.goldAmount);
        game.Run("tap " + UI + "2/UIPanel/Hide/UpgradeButton/UpgradeGoldButton");  // 5 gold
        Assert.Equal(1, Biz(Business.Name.StockExchange).currentLevel);
        // The exchange upgrade, paid in gold, costs 5: 99 → 94.
        Assert.Equal(94, Event.goldAmount);
        string shown = game.Show("EventUICanvas/Header");
        Assert.Contains("OilText: 5", shown);
        Assert.Contains("GasText: 6", shown);
        Assert.Contains("GoldText: 94", shown);
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData(Business.Name.OilPump, 0, 10, 0, 0)]
    [InlineData(Business.Name.GasPump, 1, 0, 5, 0)]
    [InlineData(Business.Name.StockExchange, 2, 0, 0, 1)]
    public void EachBusinessEarnsItsOwnResource(Business.Name name, int ui, long oil, long gas, int gold)
    {
        // Starting from 0 gold, one tap on one business moves only that business's resource and
        // its tapped count.
        TestGame game = InEvent(gold: 0).Run("tap " + UI + ui + "/MainButton");
        Assert.Equal((oil, gas, gold), (Event.oilAmount, Event.gasAmount, Event.goldAmount));
        Assert.Equal(1, Biz(name).tapped);
    }

    [Fact]
    public void TooLittleToPayLeavesTheBusinessAndOpensTheBankForGold()
    {
        // Gold 1 plus one exchange tap gives 2 gold and 10 oil. Neither upgrade can be paid with
        // that, so both buttons refuse taps.
        TestGame game = InEvent(gold: 1).Run("tap " + UI + "0/MainButton", "tap " + UI + "2/MainButton");
        Assert.Contains("not interactable", game.Run("tap " + UI + "0/UIPanel/Hide/UpgradeButton").Output.ToString());
        Assert.Contains("not interactable", game.Run("tap " + UI + "2/UIPanel/Hide/UpgradeButton").Output.ToString());

        // The speed-up needs 3 gold, but only 2 are held. Nothing is taken, the exchange timer is
        // not shortened, and the bank replaces the event location.
        game.Run("tap " + UI + "2/UIPanel/Hide/GoldButton");               // 3 gold, 2 held
        Assert.True(Biz(Business.Name.StockExchange).timer > 1);
        Assert.Equal(2, Event.goldAmount);
        Assert.NotNull(Host.Commands.Find("GameLoader/Screens/BankCanvas"));
        Assert.Null(Host.Commands.Find("EventLocation"));

        // The event footer's back button closes the bank and brings the event location back. The
        // oil pump is still at level 0.
        game.Run("tap EventUICanvas/ScreenFooter/BackButton");
        Assert.NotNull(Host.Commands.Find("EventLocation"));
        Assert.Null(Host.Commands.Find("GameLoader/Screens/BankCanvas"));
        Assert.Equal(0, Biz(Business.Name.OilPump).currentLevel);
        Assert.Empty(Engine.Errors);
    }

    private const string Item = "GameLoader/Screens/ManagersCanvas/contentListPanel/EventManagerItem(Clone)";
    private const string Wallet = "GameLoader/ModalManager/ManagerBuyWalletModal_1/contentListPanel/ItemListBuyWallet(Clone)/BuyButton";

    [Fact]
    public void AnEventManagerFillsItsWalletWhichABiggerOneForGoldHoldsMoreOf()
    {
        // With 45 gold and no oil, the manager's 200-oil price cannot be met, so only the gold
        // price works: 15 gold, leaving 30.
        TestGame game = InEvent(gold: 45).Run("tap " + UI + "0/UIPanel/ManagerButton");
        Assert.Contains(Item + "/managerNameText: Oily Guy", game.Show("GameLoader/Screens"));
        Assert.Contains("not interactable", game.Run("tap " + Item + "/buyBucksButton").Output.ToString());   // 200 oil
        game.Run("tap " + Item + "/buyGoldButton");                                                          // 15 gold
        Assert.Equal(30, Event.goldAmount);
        // Hiring links both ways: the manager records its business, and the business records its
        // manager.
        Assert.Equal(Business.Name.OilPump, Mgr(Manager.Name.OilyGuy).businessName);
        Assert.Equal(Manager.Name.OilyGuy, Biz(Business.Name.OilPump).managerName);
        Assert.NotNull(Host.Commands.Find("EventLocation"));

        game.Run("wait 3");
        // A managed oil pump fills its wallet at 10 oil a second, so 3 seconds give 30.
        Assert.Equal(30, Mgr(Manager.Name.OilyGuy).moneyBox);
        game.Run("tap " + UI + "0/MainButton");
        // Tapping the pump empties the wallet into the oil total: 30 oil, wallet 0.
        Assert.Equal((30L, 0L), (Event.oilAmount, Mgr(Manager.Name.OilyGuy).moneyBox));

        game.Run("tap " + UI + "0/UIPanel/ManagerButton/ManagerWallet", "tap " + Wallet);                   // 25 gold
        // The bigger wallet costs 25 gold (30 → 5). It doubles the capacity from 3000 to 6000 and
        // counts a second purchase.
        Assert.Equal((2, 6000L, 5), (Mgr(Manager.Name.OilyGuy).purchased, Mgr(Manager.Name.OilyGuy).capacity, Event.goldAmount));
        Assert.NotNull(Host.Commands.Find("EventLocation"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AWalletWithTooLittleGoldOpensTheBankAndComesBackAfter()
    {
        TestGame game = InEvent(gold: 20).Run("tap " + UI + "0/UIPanel/ManagerButton", "tap " + Item + "/buyGoldButton",
            "tap " + UI + "0/UIPanel/ManagerButton/ManagerWallet", "tap " + Wallet);
        // After the 15-gold manager, 5 gold is left. The 25-gold wallet is refused, so capacity
        // and the purchase count stay at 3000 and 1.
        Assert.Equal((1, 3000L, 5), (Mgr(Manager.Name.OilyGuy).purchased, Mgr(Manager.Name.OilyGuy).capacity, Event.goldAmount));
        Assert.NotNull(Host.Commands.Find("GameLoader/Screens/BankCanvas"));
        game.Run("tap EventUICanvas/ScreenFooter/BackButton");
        // Back from the bank returns to the wallet modal, not to the event location.
        Assert.NotNull(Host.Commands.Find("GameLoader/ModalManager/ManagerBuyWalletModal_1"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void EventBoostersAreTheEventsOwnForGoldOrAVideo()
    {
        TestGame game = InEvent(gold: 15).Run("tap EventUICanvas/MainFooter/Booster2XButton");
        Assert.Contains("descriptionText: Businesses work twice as fast", game.Show("GameLoader/ModalManager"));
        game.Run("tap GameLoader/ModalManager/Booster2XFaster/buyGoldButton");                   // 10 gold
        Assert.True(Event.booster2X.IsActive);
        // The event keeps its own booster objects. Buying one there leaves the city booster of the
        // same kind inactive. The 2X booster costs 10: 15 → 5.
        Assert.False(GameLoader.Instance.booster2X.IsActive);
        Assert.Equal(5, Event.goldAmount);
        Assert.NotNull(Host.Commands.Find("EventUICanvas"));

        game.Run("tap EventUICanvas/MainFooter/BoosterPercentButton", "tap GameLoader/ModalManager/Booster2XFaster/showAdButton");
        Assert.True(Event.boosterPercent.IsActive);
        game.Run("tap " + UI + "0/MainButton");
        // With the percent booster running, a 10-oil tap earns 15.
        Assert.Equal(15, Event.oilAmount);                                                       // half again the 10

        game.Run("tap EventUICanvas/MainFooter/Booster300PercentsButton", "tap GameLoader/ModalManager/Booster2XFaster/buyGoldButton");
        // The 300% booster costs 30 gold. With 5 held it stays inactive and the bank opens.
        Assert.False(Event.booster300Percents.IsActive);                                         // 30 gold, 5 held: the bank
        Assert.NotNull(Host.Commands.Find("GameLoader/Screens/BankCanvas"));
        Assert.Empty(Engine.Errors);
    }

    // OilEventNotificationController: the oil pump's manager alert shows once the oil held pays its manager (200).
    [Theory]
    [InlineData(19, false)]
    [InlineData(20, true)]
    public void TheManagerAlertShowsWhenTheResourceHeldPaysForIt(int taps, bool shown)
    {
        const string Alert = "EventLocation/Businesses/0/managerAlert";
        TestGame game = InEvent(gold: 0);
        for (int i = 0; i < taps; i++)
            game.Run("tap " + UI + "0/MainButton");
        Assert.Equal(shown, Host.Commands.Find(Alert) != null);
        Assert.Empty(Engine.Errors);
    }

    // A managed oil pump (10 oil a second, a 3000 wallet) while the game was closed for so many seconds.
    [Theory]
    [InlineData(100, 1000)]
    [InlineData(1000, 2900)]
    public void AManagerEarnsWhileTheGameIsClosedUpToItsWallet(int seconds, long wallet)
    {
        TestGame game = InEvent(gold: 15).Run("tap " + UI + "0/UIPanel/ManagerButton", "tap " + Item + "/buyGoldButton");
        // The saved time is pushed back by the given seconds, using DateTime.ToString() in the
        // current culture. First row: 100 s × 10 = 1000. Second row: 1000 s would earn 10000, but
        // the 3000 wallet caps it, and the asserted range is 2900 to 3000.
        game = StartWith(game, "EventLevelTemp", d => d["LastDateTime"][0] = DateTime.Now.AddSeconds(-seconds).ToString());
        // The upper bound allows 100 more than the row's value, for time that passes during the
        // start.
        Assert.InRange(Mgr(Manager.Name.OilyGuy).moneyBox, wallet, wallet + 100);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheEventIsSavedInEventLevelAndComesBackAtTheNextStart()
    {
        TestGame game = InEvent(gold: 40).Run("tap " + UI + "0/MainButton", "tap " + UI + "0/MainButton", "tap " + UI + "0/MainButton",
            "tap " + UI + "0/UIPanel/Hide/UpgradeButton", "tap " + UI + "2/UIPanel/ManagerButton", "tap " + Item + "/buyGoldButton",
            "tap EventUICanvas/MainFooter/Booster2XButton", "tap GameLoader/ModalManager/Booster2XFaster/buyGoldButton");
        // Restart reloads everything from the event's save. The asserts check each item set before
        // it: oil left after the upgrade, the upgrade level, the hired exchange manager, the
        // running booster and the spent gold.
        game = game.Restart();

        Assert.Equal(5, Event.oilAmount);
        Assert.Equal(1, Biz(Business.Name.OilPump).currentLevel);
        Assert.Equal(Manager.Name.MrMocker, Biz(Business.Name.StockExchange).managerName);
        Assert.Equal(1, Mgr(Manager.Name.MrMocker).purchased);
        Assert.True(Event.booster2X.IsActive);
        Assert.Equal(0, GameLoader.Instance.player.Gold);
        Assert.Empty(Engine.Errors);
    }

    // ---- job 3: the alert, the final modal, the extension, the event tutorial ----

    [Theory]
    [InlineData(2, true)]
    [InlineData(0.25, false)]
    public void PausingSchedulesTheAlertHalfAnHourBeforeTheEnd(double hoursLeft, bool alert)
    {
        TestGame game = EventOn();
        game = StartWith(game, "PlayerPrefs.json", d => d["oilEventEndTime"] = DateTime.Now.AddHours(hoursLeft).ToString("o", CultureInfo.InvariantCulture));
        // Pausing schedules the alert for 30 minutes before the end. With only a quarter hour
        // left, that moment has already passed and no alert is written.
        game.Run("pause", "resume");
        Assert.Equal(alert, game.Output.ToString().Contains("'Tapitalist': The Oil Rush ends in 30 minutes!"));
    }

    [Fact]
    public void AtTheEndTheButtonGoesAndTheFinalModalIsClosedForGood()
    {
        TestGame game = EventOn();
        TheEndComes(game);
        // At the end, the city button goes and the final modal opens.
        Assert.Null(Host.Commands.Find(Button));
        Assert.Contains(Final + "/mainText: The Oil Rush is over!", game.Show(Final));

        // Without PayNextPurchaseForTest, the store does not pay. The modal stays open and the
        // event stays over.
        game.Run("tap " + Final + "/purchaseBtn");                     // the store answers unpaid
        Assert.NotNull(Host.Commands.Find(Final));
        Assert.False(Event.isActive);

        // Closing needs a second step: the close button opens a confirm pop-up, and only its
        // confirm removes the modal.
        game.Run("tap " + Final + "/mainCloseBtn", "tap " + Final + "/popUpObj/popUpConfirmBtn");
        Assert.Null(Host.Commands.Find(Final));
        // This flag is saved, so the modal stays closed after a restart too.
        Assert.True(PlayerPrefsSaves.GetBool("oilEventFinalModalShowed"));
        game.Restart();
        Assert.Null(Host.Commands.Find(Final));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void InTheEventSceneTheFinalModalsConfirmLeadsBackToTheCity()
    {
        TestGame game = InEvent();
        TheEndComes(game);
        // Reaching the end inside the event scene removes the event UI. Confirming the final modal
        // then loads the main scene.
        Assert.Null(Host.Commands.Find("EventUICanvas"));
        game.Run("tap " + Final + "/mainCloseBtn", "tap " + Final + "/popUpObj/popUpConfirmBtn", "wait 0.1");
        Assert.Equal(SceneType.Main, CurrentScene.sceneType);
        Assert.Null(Host.Commands.Find(Final));
        Assert.Empty(Engine.Errors);
    }

    // The final modal's own purchase (then the city opens the event shop) and the pop-up's extension offer.
    [Theory]
    [InlineData("purchaseBtn", "GameLoader/Screens/EventShop")]
    [InlineData("popUpObj/extendBtn", Button)]
    public void APaidExtensionGivesTheEventADayMore(string button, string shownAfter)
    {
        TestGame game = EventOn();
        TheEndComes(game);
        if (button.StartsWith("popUpObj"))
            game.Run("tap " + Final + "/mainCloseBtn");
        // This makes the next store purchase succeed.
        CodelessIAPStoreListener.PayNextPurchaseForTest();
        game.Run("tap " + Final + "/" + button, "wait 0.1");

        // A paid extension after the end gives a full day from now, with the same 0.1-hour margin.
        Assert.InRange((EndTime - DateTime.Now).TotalHours, 23.9, 24);
        Assert.True(Event.isActive);
        Assert.Null(Host.Commands.Find(Final));
        // The purchase row leads on to the event shop, and the extension row brings the city's
        // event button back.
        Assert.NotNull(Host.Commands.Find(shownAfter));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheEventTutorialRunsOnceOnTheFirstVisit()
    {
        const string T = "EventUICanvas/Tutorial(Clone)/";
        TestGame game = EventOn(gold: 0, eventTutorialDone: false).Run("tap " + Button, "wait 0.1");
        Assert.Contains(T + "mainBubbleText: Oil is money! Tap the oil pump.", game.Show("EventUICanvas"));
        game.Run("tap " + T + "businessBtn", "tap " + T + "businessBtn", "tap " + T + "businessBtn");
        // The tutorial's business button stands in for the oil pump: three taps give 30 oil.
        Assert.Equal(30, Event.oilAmount);
        game.Run("tap " + T + "upgradeBtn");
        Assert.Equal((0L, 1), (Event.oilAmount, Biz(Business.Name.GasPump).currentLevel));
        game.Run("tap " + T + "businessBtn", "tap " + T + "businessBtn", "wait 0.1");
        // Two more tutorial taps work the gas pump and the exchange: 6 gas and 1 gold from a zero
        // start.
        Assert.Equal((6L, 1), (Event.gasAmount, Event.goldAmount));
        Assert.Null(Host.Commands.Find("EventUICanvas/Tutorial(Clone)"));
        // The runner logs an analytics event named OilEventTutorialCompleted at the tutorial's
        // end.
        Assert.Contains("amplitude: event OilEventTutorialCompleted", game.Output.ToString());

        // Leaving, restarting and coming back shows that the completed tutorial is remembered
        // across starts.
        game = game.Run("tap EventUICanvas/MainFooter/HomeButton", "wait 0.1").Restart().Run("tap " + Button, "wait 0.1");
        Assert.Null(Host.Commands.Find("EventUICanvas/Tutorial(Clone)"));
        Assert.Empty(Engine.Errors);
    }
}
