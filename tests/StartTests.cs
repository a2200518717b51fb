/*
 * Covers the start sequence, the command parser's handling of bad input, saving and the offline
 * reward, and the screen stack, each driven through typed commands on a TestGame. Checks read the
 * loader's fields, the host's scene lookups, the printed output and the save files in the game's
 * folder. Restart quits, which saves, and starts a new game on the same folder, so tests use it to
 * prove that state survives.
 */
using System.Linq;
using Tapitalist;
using Xunit;

public class StartTests
{
    [Fact]
    public void FirstStartShowsTheComicsThenTheTermsThenTheCity()
    {
        TestGame game = new TestGame().Run("wait 5");
        Assert.NotNull(Host.Commands.Find("IntroComics/mainButton"));
        // Until the comics are passed the loader does not exist, so GameLoader.Instance is still
        // null.
        Assert.Null(GameLoader.Instance);

        game.Run("tap IntroComics/mainButton", "wait 1");
        Assert.NotNull(Host.Commands.Find("GameLoader/ModalManager/TermsOfUseModal"));
        game.Run("tap GameLoader/ModalManager/TermsOfUseModal/agreeBtn", "wait 1");

        Assert.Equal(0, GameLoader.Instance.currentLocationFocus);
        // The first location (focus 0) starts with six businesses of game level 0.
        Assert.Equal(6, GameLoader.Instance.businessesList.Count(b => b.gameLevel == 0));
        string hud = game.Show("UICanvas");
        Assert.Contains("UICanvas/balanceText: $ 0", hud);
        Assert.Contains("UICanvas/goldText: 30", hud);
        Assert.Contains("UICanvas/playerLevelText:", hud);
        Assert.Empty(StandIn.Engine.Errors);
    }

    [Fact]
    public void LaterStartGoesStraightToTheCity()
    {
        // The city is reached once, then the restart on the same folder must skip the comics and
        // load the loader straight away.
        TestGame.InCity().Restart();
        Assert.Null(Host.Commands.Find("IntroComics"));
        Assert.NotNull(GameLoader.Instance);
    }
}

public class CommandTests
{
    // A mistyped number prints the command's usage, and the session goes on.
    [Fact]
    public void AMistypedNumberPrintsTheUsageAndTheGameGoesOn()
    {
        TestGame game = new TestGame().Run("wait", "wait five", "drag 540 1700 x 300", "wait 5");
        // Splitting on the usage text and taking one off counts its occurrences: "wait" with no
        // number and "wait five" each print it once, giving 2.
        Assert.Equal(2, game.Output.ToString().Split("usage: wait SECONDS").Length - 1);
        Assert.Contains("usage: drag X1 Y1 X2 Y2", game.Output.ToString());
        // The comics button is still found after the bad lines, so the final "wait 5" ran.
        Assert.NotNull(Host.Commands.Find("IntroComics/mainButton"));
    }
}

public class SaveTests
{
    private const string Hotdog = "GameLoader/Locations/Pool1/Businesses/LocationUICanvas/UI0/MainButton";

    [Fact]
    public void ProgressIsSavedEveryTenSecondsAndOnQuitAndReadBack()
    {
        // Each tap of the first business adds one to the balance, and waiting 11 seconds passes
        // the ten-second save, so the file holds 3.
        TestGame game = TestGame.InCity().Run("tap " + Hotdog, "tap " + Hotdog, "tap " + Hotdog, "wait 11");
        string saved = System.IO.File.ReadAllText(System.IO.Path.Combine(game.Folder, "playerConfigTemp"));
        Assert.Equal(3, SimpleJSON.JSON.Parse(saved)["balance"].AsLong);

        game.Run("tap " + Hotdog, "tap " + Hotdog);
        // The two later taps are not yet in the file; quitting saves them, so the restart reads
        // back 5.
        game = game.Restart();

        Assert.Equal(5, GameLoader.Instance.player.Balance);
        Assert.Contains("UICanvas/balanceText: $ 5", game.Show("UICanvas"));
    }

    [Fact]
    public void ComingBackAfterTimeAwayOffersTheOfflineRewardAndCollectAddsIt()
    {
        TestGame game = TestGame.InCity();
        for (int i = 0; i < 12; i++)
            game.Run("tap " + Hotdog);
        // The twelve taps fund buying the second business with bucks; pausing then lets lastSeen
        // be moved back 600 so the resume sees time away.
        game.Run("tap GameLoader/Locations/Pool1/Businesses/LocationUICanvas/UI1/MainButton", "wait 1",
            "tap GameLoader/ModalManager/BuyBusinessModal1/buyWithBacksButton", "wait 8", "pause");
        GameLoader.Instance.lastSeen -= 600;
        game.Run("resume", "wait 1");

        // The balance is read after the reward is offered but before it is gathered, so gathering
        // must add exactly the reward.
        long before = GameLoader.Instance.player.Balance;
        Assert.True(GameLoader.Instance.reward > 0);
        Assert.Contains("GreetingModal/rewardText: $" + GameLoader.Instance.reward, game.Show("GameLoader/ModalManager"));
        game.Run("tap GameLoader/ModalManager/GreetingModal/gatherButton", "wait 1");
        Assert.Equal(before + GameLoader.Instance.reward, GameLoader.Instance.player.Balance);
        Assert.Empty(StandIn.Engine.Errors);
    }
}

public class ScreenTests
{
    [Theory]
    [InlineData("UICanvas/bankButton", ScreenName.Bank)]
    [InlineData("UICanvas/menuButton", ScreenName.Menu)]
    public void HudButtonsPushTheirScreenAndBackPopsIt(string button, ScreenName screen)
    {
        TestGame game = TestGame.InCity().Run("tap " + button, "wait 1");
        // The pushed screen's index sits on top of the stack and its object is active while the
        // city screen's is not.
        Assert.Equal((int)screen, GameLoader.Instance.scenesStack.Peek());
        Assert.True(GameLoader.Instance.scenesArray[(int)screen].activeSelf);
        Assert.False(GameLoader.Instance.scenesArray[(int)ScreenName.Locations].activeSelf);

        // Popping is called on the loader directly; the wait lets the switch finish before the
        // city is expected back on top.
        GameLoader.Instance.PopScreen();
        game.Run("wait 1");
        Assert.Equal((int)ScreenName.Locations, GameLoader.Instance.scenesStack.Peek());
        Assert.False(GameLoader.Instance.scenesArray[(int)screen].activeSelf);
        Assert.NotNull(Host.Commands.Find("UICanvas/balanceText"));
    }

    [Fact]
    public void TheHudsHomeButtonReachesTheHomeLocationAndItsBackButtonTheCity()
    {
        TestGame game = Saves.Start(1000, 30).Run("tap UICanvas/homeLocationButton", "wait 2");
        Assert.Contains("UICanvas/locationName: My Home", game.Show("UICanvas"));
        game.Run("tap UICanvas/footerBackButton", "wait 2");
        Assert.Equal((int)ScreenName.Locations, GameLoader.Instance.scenesStack.Peek());
        // The 1000 balance given to the save is shown as "$ 1K".
        Assert.Contains("UICanvas/balanceText: $ 1K", game.Show("UICanvas"));
        Assert.Empty(StandIn.Engine.Errors);

        // The city scene, loaded again, brings its own loader: it goes at the end of the frame and starts nothing.
        GameLoader loader = GameLoader.Instance;
        // The record count is taken before the second loader is made, so only records logged after
        // it are searched for a player level start.
        int records = StandIn.Engine.Records.Count;
        new UnityEngine.GameObject("GameLoader").AddComponent<GameLoader>();
        StandIn.Engine.FlushDestroyed();
        game.Run("wait 1");
        Assert.Same(loader, GameLoader.Instance);
        Assert.DoesNotContain(StandIn.Engine.Records.Skip(records), r => r.Contains("PlayerLevel"));
        Assert.Empty(StandIn.Engine.Errors);
    }

    [Fact]
    public void MenuPushesBankAndBackReturnsToTheMenu()
    {
        // Opening the bank from the menu stacks it over the menu, so back returns to the menu and
        // not the city.
        TestGame game = TestGame.InCity().Run("tap UICanvas/menuButton", "wait 1", "tap GameLoader/Screens/MenuCanvas/bankButton", "wait 1");
        Assert.Equal((int)ScreenName.Bank, GameLoader.Instance.scenesStack.Peek());
        game.Run("tap GameLoader/Screens/PlayerInfoScreen/backButton", "wait 1");
        Assert.Equal((int)ScreenName.Menu, GameLoader.Instance.scenesStack.Peek());
        Assert.True(GameLoader.Instance.scenesArray[(int)ScreenName.Menu].activeSelf);
    }
}
