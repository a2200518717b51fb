/*
 * Checks the home treasure of stuff 0 from a later-start save whose stuff and treasure entries are
 * edited before the game loads. A test walks home with the shared command lines, then drives the
 * coin canvas and the home modals. Results are read from the treasure's state, count and timer,
 * the player's money and boosters, and the saved count of collected rewards.
 */
using StandIn;
using Structures;
using Tapitalist;
using UnityEngine;
using Xunit;
using State = Treasure.TreasureState;

public class TreasureTests
{
    private const string Coin = "0/Treasure/Canvas/";
    private const string Modals = "HomeModalController/";

    // The city, the house (0) placed, its treasure saved with the timer and state given.
    private static TestGame WithTreasure(double timer, State state, int gold = 30, double secondsAgo = 0, bool placed = true, int collected = 0)
    {
        // The edits run on the copied folder before the game starts, so the game loads with them.
        TestGame game = Saves.Start(1000, gold, f =>
        {
            // Unplaced stuff is saved as only purchased and stands on no cells.
            Saves.Stuff(f, 0, placed ? PurchseStatus.placed : PurchseStatus.purchased, placed ? new[] { "34,17" } : new string[0]);
            Saves.Treasure(f, 0, timer, state, secondsAgo);
            // Writes the saved count of collected rewards, which the reward theory expects to go
            // up by one per collection.
            Saves.Edit(f, "PlayerPrefs.json", p => p["drawCountSave"] = collected);
        });
        // Seeding the generator after the load makes the later draws repeat from run to run.
        Random.InitState(1);
        return game;
    }

    private static Treasure House
    {
        get { return GameLoader.Instance.stuffTreasures[0]; }
    }

    [Fact]
    public void TreasureIsSearchedSpedUpForGoldAndItsRewardCollected()
    {
        // The start and the home lines wait 1 + 1 + 1 seconds, so 7 more make the 10 the timer was
        // saved with, and the search modal comes up.
        TestGame game = WithTreasure(10, State.Waiting).Lines(Saves.Home).Run("wait 7");
        Assert.NotNull(Host.Commands.Find(Modals + "TreasureSearch"));

        game.Run("tap " + Modals + "TreasureSearch/OkButton", "tap " + Coin + "SearchButton", "wait 1");
        Assert.Equal(State.Searching, House.State);
        // A search that has just begun shows timer text starting "59:".
        Assert.StartsWith(Coin + "Timer/TimerText: 59:", game.Show(Coin));

        game.Run("tap " + Coin + "Timer/AccelerateButton", "wait 1", "tap " + Coin + "GetButton", "wait 1");
        // Speeding up costs 30 − 25 = 5 gold, and the first reward is $50, which collecting adds
        // to the 1000 balance.
        Assert.Equal(25, GameLoader.Instance.player.Gold);
        Assert.Contains(Modals + "TreasureReward/RewardText: $50", game.Show(Modals));

        game.Run("tap " + Modals + "TreasureReward/GetButton", "wait 1");
        Assert.Equal(1050, GameLoader.Instance.player.Balance);
        Assert.Equal(State.Waiting, House.State);
        Assert.Equal(1, House.Count);
        // After collection the treasure waits again with a count of 1 and a fresh timer just under
        // 7200, as a second has passed.
        Assert.InRange(House.Timer, 7190, 7200);
        Assert.Null(Host.Commands.Find(Coin));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void SpeedUpWithTooLittleGoldOpensTheBankAndTheSearchGoesOn()
    {
        // The 3 gold is under the 5 that the speed-up costs, so the bank opens and the search
        // keeps running.
        TestGame game = WithTreasure(3000, State.Searching, 3).Lines(Saves.Home).Run("tap " + Coin + "Timer/AccelerateButton", "wait 1");

        Assert.Equal((int)ScreenName.Bank, GameLoader.Instance.scenesStack.Peek());
        Assert.Equal(3, GameLoader.Instance.player.Gold);
        Assert.Equal(State.Searching, House.State);
        Assert.Null(Host.Commands.Find(Coin));

        game.Run("tap GameLoader/Screens/BankCanvas/backButton", "wait 1");
        // Back from the bank, the home and its coin canvas are shown again.
        Assert.NotNull(Host.Commands.Find(Coin + "Timer/AccelerateButton"));
        Assert.Empty(Engine.Errors);
    }

    // The first rewards come from fixed tables (bucks, gold, a 100% booster, a 2x booster), then from the mixed ones;
    // the count of collected rewards is saved, so the tables go on after a restart.
    [Theory]
    [InlineData(0, "$50", 50, 0, 0, 0)]
    [InlineData(1, "3", 0, 3, 0, 0)]
    [InlineData(2, "x1", 0, 0, 0, 1)]
    [InlineData(3, "x1", 0, 0, 1, 0)]
    public void RewardIsDrawnFromTheTableOfTheSavedCountOfRewards(int collected, string text, long bucks, int gold, int booster2X, int booster100)
    {
        TestGame game = WithTreasure(3000, State.Searching, collected: collected);
        game.Lines(Saves.Home).Run("tap " + Coin + "Timer/AccelerateButton", "wait 1", "tap " + Coin + "GetButton", "wait 1");
        Assert.Contains(Modals + "TreasureReward/RewardText: " + text, game.Show(Modals));
        // Booster counts are taken before collecting, so only the change is compared.
        int twoX = GameLoader.Instance.booster2X.Count, percents = GameLoader.Instance.boosterPercent.Count;

        game.Run("tap " + Modals + "TreasureReward/GetButton", "wait 1");

        Assert.Equal(1000 + bucks, GameLoader.Instance.player.Balance);
        // The speed-up has already cost 5 gold, hence 25 plus the reward's gold.
        Assert.Equal(25 + gold, GameLoader.Instance.player.Gold);
        Assert.Equal(twoX + booster2X, GameLoader.Instance.booster2X.Count);
        Assert.Equal(percents + booster100, GameLoader.Instance.boosterPercent.Count);
        Assert.Equal(collected + 1, PlayerPrefs.GetInt("drawCountSave"));
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData(true, State.ReadyToSearch)]
    [InlineData(false, State.Waiting)]
    public void WaitingTimeRunsWhileAwayOnlyForPlacedStuff(bool placed, State state)
    {
        // 700 seconds away exceeds the 600 left, so placed stuff is ready to search and raises the
        // notification, while unplaced stuff stays waiting.
        WithTreasure(600, State.Waiting, 30, 700, placed);

        Assert.Equal(state, House.State);
        Assert.Equal(placed, TreasureNotifications.instance.isRaised);
    }

    [Fact]
    public void BadgeShowsWhenATreasureIsReadyAndGoesAfterAVisitHome()
    {
        // The timer of 8 runs out after the start's wait 1 and the 7 below, which raises the
        // badge.
        TestGame game = WithTreasure(8, State.Waiting);
        Assert.Null(Host.Commands.Find("UICanvas/homeLocationButton/Badge"));

        game.Run("wait 7");
        Assert.NotNull(Host.Commands.Find("UICanvas/homeLocationButton/Badge"));
        game.Run("tap UICanvas/menuButton", "wait 1");
        Assert.NotNull(Host.Commands.Find("GameLoader/Screens/MenuCanvas/homeButton/Badge"));

        // A visit home and back clears the badge.
        game.Run("tap GameLoader/Screens/MenuCanvas/homeButton", "wait 1", "tap UICanvas/footerBackButton", "wait 1");
        Assert.Null(Host.Commands.Find("UICanvas/homeLocationButton/Badge"));
        Assert.Empty(Engine.Errors);
    }
}
