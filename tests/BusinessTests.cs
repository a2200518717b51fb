/*
 * Drives the city through host taps and waits, then checks the player's cash and gold, each
 * business's state, level, timer and paid counters, the modal queue, and which panels
 * Host.Commands finds. Most tests start from TestGame.InCity with no cash and 30 gold. The first
 * business, Hotdog on panel UI0, pays $1 per tap, so cash for later steps comes from tapping it,
 * as TapTimes does. A panel's name is UI plus the business's number. The theories at the end set a
 * state directly or through Commands and compare Snapshot before and after.
 */
using System.Linq;
using StandIn;
using Tapitalist;
using UnityEngine;
using Xunit;

/// <summary>Businesses in the city: collecting profit, buying, building, upgrading, skipping the wait for gold.</summary>
public class BusinessTests
{
    // The location in view (the first) is in the middle pool.
    private const string UI = "GameLoader/Locations/Pool1/Businesses/LocationUICanvas/UI";
    private const string Modals = "GameLoader/ModalManager/";

    private static Player Player => GameLoader.Instance.player;

    /// <summary>
    /// Looked up in GameLoader's dictionary on each call, so after a restart it gives the new
    /// game's business.
    /// </summary>
    private static Business Bus(Business.Name name) => GameLoader.Instance.businesses[name];

    private static TestGame TapTimes(TestGame game, string path, int times)
    {
        for (int i = 0; i < times; i++)
            game.Run("tap " + path);
        return game;
    }

    /// <summary>The city with Donuts bought for cash (half price in the tutorial) and still building.</summary>
    private static TestGame WithDonutsBuilding()
    {
        // Four taps earn $4; Donuts then costs $2 in the tutorial, leaving $2 and starting its
        // 5-second build.
        TestGame game = TapTimes(TestGame.InCity(), UI + "0/MainButton", 4);
        return game.Run("tap " + UI + "1/MainButton", "tap " + Modals + "BuyBusinessModal1/buyWithBacksButton");
    }

    private static bool Shown(string path) => Host.Commands.Find(path) != null;

    // ---- the jobs ----

    [Fact]
    public void TappingCollectsProfit_TheFirstBusinessOnEveryTap_OthersWhenTheirTimerHasRun()
    {
        TestGame game = TapTimes(TestGame.InCity(), UI + "0/MainButton", 4);
        Assert.Equal(4, Player.Balance);
        Assert.Contains("UICanvas/balanceText: $ 4", game.Show("UICanvas"));

        // The 5.5-second wait outlasts Donuts' 5-second build, so the next tap collects its $2
        // profit.
        game.Run("tap " + UI + "1/MainButton", "tap " + Modals + "BuyBusinessModal1/buyWithBacksButton", "wait 5.5");
        Assert.Equal(2, Player.Balance);
        game.Run("tap " + UI + "1/MainButton");
        Assert.Equal(4, Player.Balance);
        // A tap before the profit wait has run collects nothing; the timer has only begun counting
        // down from 3 seconds.
        game.Run("tap " + UI + "1/MainButton");
        Assert.Equal(4, Player.Balance);
        Assert.InRange(Bus(Business.Name.Donuts).timer, 2.5f, 3f);
        game.Run("wait 3", "tap " + UI + "1/MainButton");
        Assert.Equal(6, Player.Balance);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void LockedBusiness_NeedingStuff_IsPaidForThroughModal3ThenModal2()
    {
        TestGame game = TapTimes(TestGame.InCity(), UI + "0/MainButton", 30);
        game.Run("tap " + UI + "3/MainButton");
        string modal = game.Show(Modals + "BuyBusinessModal3");
        Assert.Contains("businessNameText: Coffee House", modal);
        // Thirty taps give $30; paying the $22 price leaves the $8 checked next.
        Assert.Contains("payBacksButton: Pay cash 22$", modal);

        game.Run("tap " + Modals + "BuyBusinessModal3/payBacksButton");
        Assert.Equal(8, Player.Balance);
        Assert.Equal(1, Bus(Business.Name.CoffeeHouse).backsPaid);
        Assert.False(Shown(Modals + "BuyBusinessModal3"));
        // Coffee House also needs a house, so paying the price opens the modal for that part,
        // priced 7 gold.
        Assert.Contains("stuffPayGoldButton/PriceText: 7", game.Show(Modals + "BuyBusinessModal2"));

        game.Run("tap " + Modals + "BuyBusinessModal2/stuffPayGoldButton");
        Business coffee = Bus(Business.Name.CoffeeHouse);
        Assert.Equal(Business.State.Building, coffee.state);
        Assert.Equal(60f, coffee.timer, 0);
        // 30 - 7 = 23 gold; Hotdog and Coffee House are the two activated businesses, and Coffee
        // House's build takes 60 seconds.
        Assert.Equal(23, Player.Gold);
        Assert.Equal(2, GameLoader.Instance.gameLevels[0].ActivatedBusinesses);
        Assert.Equal(0, GameLoader.Instance.modalsQueue.Count);
        Assert.True(Shown(UI + "3/ProgressBarActivating"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void BuildingTimerRunsOut_OrIsFinishedEarlyForGold()
    {
        TestGame game = WithDonutsBuilding();
        // Read right after buying, so the 5-second build still shows under 10 seconds.
        Assert.Contains("TimerProgressBarBackground/Text: 00:00:0", game.Show(UI + "1/ProgressBarActivating"));
        game.Run("wait 4");
        Assert.Equal(Business.State.Building, Bus(Business.Name.Donuts).state);
        // 4 + 1.5 seconds passes the 5-second build, so Donuts opens and shows its profit instead
        // of the progress bar.
        game.Run("wait 1.5");
        Assert.Equal(Business.State.Level1, Bus(Business.Name.Donuts).state);
        Assert.True(Shown(UI + "1/UIPanel/Hide/ProfitText_BIG"));
        Assert.False(Shown(UI + "1/ProgressBarActivating"));

        // Twenty-five more taps pay for Burgers, whose build the gold button then finishes at
        // once, here for all 30 gold.
        TapTimes(game, UI + "0/MainButton", 25).Run("tap " + UI + "2/MainButton", "tap " + Modals + "BuyBusinessModal1/buyWithBacksButton");
        Assert.Equal(Business.State.Building, Bus(Business.Name.Burgers).state);
        game.Run("tap " + UI + "2/ProgressBarActivating/GoldButton");
        Assert.Equal(Business.State.Level1, Bus(Business.Name.Burgers).state);
        Assert.Equal(0f, Bus(Business.Name.Burgers).timer);
        Assert.Equal(0, Player.Gold);
        Assert.True(Shown(UI + "2/UIPanel"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void UpgradeWithBucksAndGold_ShowsTheNewLookAndRaisesPriceAndReward()
    {
        TestGame game = TapTimes(TestGame.InCity(), UI + "0/MainButton", 5);
        // Five taps give $5; the first upgrade costs $3, leaving $2 and adding 3 to both the
        // player's and the location's expenditure.
        game.Run("tap " + UI + "0/UIPanel/Hide/UpgradeButton");
        Business hotdog = Bus(Business.Name.Hotdog);
        Assert.Equal(2, Player.Balance);
        Assert.Equal(1, hotdog.currentLevel);
        Assert.Equal(Business.State.Level2, hotdog.state); // in the tutorial the first upgrade brings the new look
        Assert.Equal(3, Player.Expenditure);
        Assert.Equal(3, GameLoader.Instance.gameLevels[0].Expenditure);

        // The upgrade modal shows the old and new looks by texture name (level 1, then 2); 1.5
        // seconds later it is gone and the city building has the new look.
        game.Run("wait 0.1");
        Assert.Equal("Location1/0/1/main", SpriteOf(Modals + "UpgradeBusinessModal/oldBuildingTransform/Main/MainSprite"));
        Assert.Equal("Location1/0/2/main", SpriteOf(Modals + "UpgradeBusinessModal/newBuildingTransform/Main/MainSprite"));
        game.Run("wait 1.5");
        Assert.False(Shown(Modals + "UpgradeBusinessModal"));
        Assert.Equal("Location1/0/2/main", GameObject.Find("GameLoader").transform.Find("Locations/Pool1/Businesses/0/graphics/Main/MainSprite").GetComponent<SpriteRenderer>().sprite.texture.name);

        // The gold upgrade costs 2 gold; its $3 cash price still counts to the location's
        // expenditure but not to the player's.
        game.Run("tap " + UI + "0/UIPanel/Hide/UpgradeButton/UpgradeGoldButton");
        Assert.Equal(2, hotdog.currentLevel);
        Assert.Equal(28, Player.Gold);
        Assert.Equal(2, Player.Balance);
        Assert.Equal(3, Player.Expenditure);
        Assert.Equal(6, GameLoader.Instance.gameLevels[0].Expenditure);
        string panel = game.Show(UI + "0/UIPanel/Hide");
        // The next cash price, $4, is prices[2] in the upgrade theory below.
        Assert.Contains("UpgradeButton/PriceText: $4", panel);
        Assert.Contains("UpgradeButton/UpgradeGoldButton: 2", panel);
        Assert.Contains("LevelProgressBar: 3", panel);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void SkippingTheProfitWaitForGold_LetsTheBusinessPayAgainAtOnce()
    {
        // Donuts, open after its build, pays $2 on this tap, giving $4, then shows the gold button
        // while its profit wait runs.
        TestGame game = WithDonutsBuilding().Run("wait 5.5", "tap " + UI + "1/MainButton");
        Assert.Equal(4, Player.Balance);
        Assert.True(Shown(UI + "1/UIPanel/Hide/GoldButton"));

        game.Run("tap " + UI + "1/UIPanel/Hide/GoldButton");
        Assert.Equal(0f, Bus(Business.Name.Donuts).timer);
        // Skipping the wait costs 1 gold and clears the timer, so the next tap pays another $2.
        Assert.Equal(29, Player.Gold);
        game.Run("tap " + UI + "1/MainButton");
        Assert.Equal(6, Player.Balance);
        Assert.Empty(Engine.Errors);
    }

    // ---- the rules these jobs rest on ----

    [Theory]
    [InlineData(Business.Name.Donuts, 0, 0, "BuyBusinessModal1")]      // needs no stuff
    [InlineData(Business.Name.CoffeeHouse, 0, 0, "BuyBusinessModal3")] // needs a house, nothing paid yet
    [InlineData(Business.Name.CoffeeHouse, 1, 0, "BuyBusinessModal2")] // the price is paid, the house is not
    [InlineData(Business.Name.CoffeeHouse, 0, 1, "BuyBusinessModal1")] // the house is paid for in gold
    public void LockedBusinessOpensTheModalItsPurchaseConditionsChoose(Business.Name name, int backsPaid, int stuffGoldPaid, string modal)
    {
        TestGame game = TestGame.InCity();
        Bus(name).backsPaid = backsPaid;
        Bus(name).stuffGoldPaid = stuffGoldPaid;
        // The panel is found by the business's number, e.g. UI3 for Coffee House.
        game.Run("tap " + UI + Bus(name).number + "/MainButton");
        Assert.Equal(1, GameLoader.Instance.modalsQueue.Count);
        // The queue holds modal names; the one queued is chosen from backsPaid and stuffGoldPaid.
        Assert.Equal(modal, GameLoader.Instance.modalsQueue.First.Value.ToString());
        Assert.True(Shown(Modals + modal));
        Assert.Same(Bus(name), GameLoader.Instance.currentBusinessSignal);
        Assert.Empty(Engine.Errors);
    }

    // Paid in gold, the business's cash price still counts to the location's expenditure, not to the player's.
    [Theory]
    [InlineData("buyWithBacksButton", 2, 0, 2, 1, 0)]
    [InlineData("buyWithGoldButton", 0, 22, 0, 0, 1)]
    public void BuyingABusinessCountsItForTheLocationAndAddsItsPriceToTheExpenditure(string button, long cash, int gold, long playerExpenditure, int backsPaid, int goldPaid)
    {
        TestGame game = TapTimes(TestGame.InCity(), UI + "0/MainButton", 4).Run("tap " + UI + "1/MainButton");
        long expenditure = Player.Expenditure;
        game.Run("tap " + Modals + "BuyBusinessModal1/" + button);
        Business donuts = Bus(Business.Name.Donuts);
        Assert.Equal(Business.State.Building, donuts.state);
        Assert.Equal(5f, donuts.timer, 0);
        Assert.Equal(4 - cash, Player.Balance);
        Assert.Equal(30 - gold, Player.Gold);
        Assert.Equal(playerExpenditure, Player.Expenditure - expenditure);
        Assert.Equal(2, GameLoader.Instance.gameLevels[0].Expenditure);
        Assert.Equal(2, GameLoader.Instance.gameLevels[0].ActivatedBusinesses);
        // backsPaid or goldPaid records which way the price was paid.
        Assert.Equal((backsPaid, goldPaid), (donuts.backsPaid, donuts.goldPaid));
        Assert.False(Shown(Modals + "BuyBusinessModal1"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ALockedBusinessOfALocationWithNothingOpenShowsNoModal()
    {
        TestGame game = TestGame.InCity();
        // Car Wash is in another location, so its panel is found from its wrapper rather than from
        // UI.
        BusinessWrapper carWash = GameLoader.Instance.busRetrieverScript.GetBusinessWrapperByName(Business.Name.CarWash);
        game.Run("tap " + Host.Commands.PathOf(carWash.transform.parent.Find("LocationUICanvas/UI1/MainButton").gameObject));
        // The host would print this if the path led to no active object, so the tap really reached
        // the button.
        Assert.DoesNotContain("no active object", game.Output.ToString());
        Assert.Equal(0, GameLoader.Instance.modalsQueue.Count);
        Assert.Equal(Business.State.NotActive, Bus(Business.Name.CarWash).state);
        Assert.Empty(Engine.Errors);
    }

    // Each line: what the player did first (';' between commands, $UI for the city's business panels), then the
    // cash button he taps with too little money.
    [Theory]
    [InlineData("", "$UI0/UIPanel/Hide/UpgradeButton")]
    [InlineData("tap $UI1/MainButton", "GameLoader/ModalManager/BuyBusinessModal1/buyWithBacksButton")]
    [InlineData("tap $UI3/MainButton", "GameLoader/ModalManager/BuyBusinessModal3/payBacksButton")]
    public void CashButtonsDoNothingWithTooLittleMoney(string before, string button)
    {
        // Commands turns the ';'-separated steps into host lines with $UI expanded.
        TestGame game = TestGame.InCity().Run(Commands(before));
        string was = Snapshot();
        // The city starts with no cash, so each of these buttons is disabled and the host refuses
        // the tap.
        game.Run("tap " + button.Replace("$UI", UI));
        Assert.Contains("is not interactable", game.Output.ToString());
        Assert.Equal(was, Snapshot());
        Assert.Empty(Engine.Errors);
    }

    // Each line: what the player did first, then the gold button he taps with no gold left.
    [Theory]
    [InlineData("", "$UI0/UIPanel/Hide/UpgradeButton/UpgradeGoldButton")]
    [InlineData("tap $UI1/MainButton", "GameLoader/ModalManager/BuyBusinessModal1/buyWithGoldButton")]
    [InlineData("tap $UI3/MainButton", "GameLoader/ModalManager/BuyBusinessModal3/payGoldButton")]
    [InlineData("tap $UI3/MainButton", "GameLoader/ModalManager/BuyBusinessModal3/stuffPayGoldButton")]
    [InlineData("tap $UI1/MainButton;tap GameLoader/ModalManager/BuyBusinessModal1/buyWithBacksButton", "$UI1/ProgressBarActivating/GoldButton")]
    [InlineData("tap $UI1/MainButton;tap GameLoader/ModalManager/BuyBusinessModal1/buyWithBacksButton;tap $UI1/ProgressBarActivating/GoldButton;tap $UI1/MainButton", "$UI1/UIPanel/Hide/GoldButton")]
    public void GoldButtonsWithTooLittleGoldOpenTheBankAndChangeNothing(string before, string button)
    {
        // The four taps give the $4 that the cash steps in before may need, and gold is emptied
        // only after them, so the last case can still finish the build with gold.
        TestGame game = TapTimes(TestGame.InCity(), UI + "0/MainButton", 4).Run(Commands(before));
        Player.Gold = 0;
        string was = Snapshot();
        game.Run("tap " + button.Replace("$UI", UI));
        // A gold button without gold opens the bank and leaves the state as it was.
        Assert.True(Shown("GameLoader/Screens/BankCanvas"));
        Assert.Equal(0, Player.Gold);
        Assert.Equal(was, Snapshot());
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData(TutorialManager.TutorialStep.Zero, 1)]
    [InlineData(TutorialManager.TutorialStep.Finished, 2)]
    public void UpgradesGoThroughLevel2AndLevel3ToTheLastLevel_AtTheLevelsPrices(TutorialManager.TutorialStep step, int level2At)
    {
        TestGame game = TestGame.InCity();
        TutorialManager.Instance.Step = step;
        // $2000 covers every upgrade: the 24 prices add up to 1166.
        Player.Balance = 2000;
        BusinessWrapper hotdog = GameLoader.Instance.busRetrieverScript.GetBusinessWrapperByName(Business.Name.Hotdog);
        Business bus = Bus(Business.Name.Hotdog);
        long[] prices = { 3, 3, 4, 5, 6, 7, 8, 10, 12, 15, 18, 22, 26, 32, 38, 46, 55, 66, 79, 95, 115, 138, 165, 198 };
        // Level3 comes at level 16, and level2At sets when Level2 comes; e.g. going from level 0
        // to 1 gives Level2 when level2At is 1 (tutorial) and Level1 when it is 2.
        for (int level = 0; level < 24; level++)
        {
            long expenditure = GameLoader.Instance.gameLevels[0].Expenditure;
            // Calls the wrapper's handler directly, without a tap, so the host's interactable
            // check plays no part.
            hotdog.UpgradeWithDollarsButtonClicked();
            Assert.Equal(level + 1, bus.currentLevel);
            Assert.Equal(prices[level], GameLoader.Instance.gameLevels[0].Expenditure - expenditure);
            Business.State expected = level + 1 >= 16 ? Business.State.Level3 : level + 1 >= level2At ? Business.State.Level2 : Business.State.Level1;
            Assert.Equal(expected, bus.state);
        }
        // A 25th call changes neither level nor expenditure: 24 is the last level.
        hotdog.UpgradeWithDollarsButtonClicked();
        Assert.Equal(24, bus.currentLevel);
        Assert.Equal(prices.Sum(), GameLoader.Instance.gameLevels[0].Expenditure);

        game.Run("wait 0.1");
        Assert.False(GameObject.Find("GameLoader").transform.Find("Locations/Pool1/Businesses/LocationUICanvas/UI0/UIPanel/Hide/UpgradeButton").gameObject.activeSelf);
        Assert.Equal(28, bus.levels[bus.currentLevel].reward);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ALaterStartKeepsLevelsBuildingsAndPurchases()
    {
        // Before the restart, Coffee House's price is paid in gold with its house left open, and
        // Hotdog is upgraded with gold.
        TestGame game = WithDonutsBuilding().Run("tap " + UI + "3/MainButton", "tap " + Modals + "BuyBusinessModal3/payGoldButton", "tap " + Modals + "BuyBusinessModal2/closeButton");
        game = game.Run("tap " + UI + "0/UIPanel/Hide/UpgradeButton/UpgradeGoldButton").Restart();
        Assert.Equal(1, Bus(Business.Name.Hotdog).currentLevel);
        Assert.Equal(Business.State.Level2, Bus(Business.Name.Hotdog).state);
        Assert.Equal(Business.State.Building, Bus(Business.Name.Donuts).state);
        // The build goes on from the save: between 2 and 5 of its 5 seconds remain.
        Assert.InRange(Bus(Business.Name.Donuts).timer, 2f, 5f);
        Assert.Equal(2, GameLoader.Instance.gameLevels[0].ActivatedBusinesses);
        // Paying the price in gold still counts as backsPaid, so the next tap on Coffee House
        // opens the house modal.
        Assert.Equal(1, Bus(Business.Name.CoffeeHouse).backsPaid);
        Assert.Contains("UI1/ProgressBarActivating/TimerProgressBarBackground/Text: 00:00:0", game.Show(UI + "1"));
        game.Run("tap " + UI + "3/MainButton");
        Assert.True(Shown(Modals + "BuyBusinessModal2"));
        Assert.Empty(Engine.Errors);
    }

    private static string[] Commands(string lines)
    {
        // Splits on ';' and drops empty parts, so "" gives no commands, then replaces $UI with the
        // panel path.
        return lines.Split(';', System.StringSplitOptions.RemoveEmptyEntries).Select(l => l.Replace("$UI", UI)).ToArray();
    }

    /// <summary>The player's money and what he has of each business.</summary>
    private static string Snapshot()
    {
        // Two equal snapshots mean no cash, gold, state, level or payment changed in between.
        return Player.Balance + " " + Player.Gold + " " + string.Join(";", GameLoader.Instance.businessesList.Select(b =>
            b.name + ":" + b.state + "," + b.currentLevel + "," + b.backsPaid + "," + b.goldPaid + "," + b.stuffGoldPaid));
    }

    private static string SpriteOf(string path)
    {
        // Gives the name of the texture behind the sprite, which the tests match to the building's
        // level.
        return Host.Commands.Find(path).GetComponent<SpriteRenderer>().sprite.texture.name;
    }
}
