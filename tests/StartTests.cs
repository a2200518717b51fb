using System.Linq;
using StandIn;
using Tapitalist;
using Xunit;

public class StartTests
{
    [Fact]
    public void FirstStartShowsTheComicsThenTheCity()
    {
        TestGame game = new TestGame().Run("wait 5");
        Assert.NotNull(Host.Commands.Find("IntroComics/mainButton"));
        Assert.Null(GameLoader.Instance);

        game.Run("tap IntroComics/mainButton", "wait 1");

        Assert.Equal(0, GameLoader.Instance.currentLocationFocus);
        Assert.Equal(6, GameLoader.Instance.businessesList.Count(b => b.gameLevel == 0));
        string hud = game.Show("UICanvas");
        Assert.Contains("UICanvas/balanceText: $ 0", hud);
        Assert.Contains("UICanvas/goldText: 30", hud);
        Assert.Contains("UICanvas/playerLevelText:", hud);
    }

    [Fact]
    public void LaterStartGoesStraightToTheCity()
    {
        TestGame game = TestGame.InCity().Restart();
        Assert.Null(Host.Commands.Find("IntroComics"));
        Assert.NotNull(GameLoader.Instance);
    }
}
