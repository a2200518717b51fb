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
        Assert.Null(GameLoader.Instance);

        game.Run("tap IntroComics/mainButton", "wait 1");
        Assert.NotNull(Host.Commands.Find("GameLoader/ModalManager/TermsOfUseModal"));
        game.Run("tap GameLoader/ModalManager/TermsOfUseModal/agreeBtn", "wait 1");

        Assert.Equal(0, GameLoader.Instance.currentLocationFocus);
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
        TestGame.InCity().Restart();
        Assert.Null(Host.Commands.Find("IntroComics"));
        Assert.NotNull(GameLoader.Instance);
    }
}
