/*
 * Scripted UI tests for the Zero screen, which resets the city's progress for a gold reward once
 * enough stars are gathered. City writes a save past the tutorial with a chosen Zero step and star
 * counts, and OpenZeroScreen reaches the screen through the menu. The tests check the texts the
 * screen shows, the effect of a confirmed reset on businesses, managers and locations, and the
 * badge and tip that announce a possible reset.
 */
using System.Text.Json.Nodes;
using Host;
using StandIn;
using Tapitalist;
using Xunit;

public class ZeroTests
{
    private const string Zero = "GameLoader/Screens/ZeroCanvas";
    private const string Modals = "GameLoader/ModalManager/";

    /// <summary>A later start after the tutorial at a Zero step, with the stars of the first two locations; the second
    /// location open with two businesses, the hotdog run by Mustard with money in his wallet, the donuts upgraded.</summary>
    private static TestGame City(int zeroStep, int firstStars, int secondStars, bool secondOpen = true, long firstExpenditure = 0)
    {
        // The first location holds two activated businesses: business 0 run by manager 0 and
        // business 1 upgraded. These let the reset be seen undoing both.
        return Saves.Start(folder =>
        {
            Saves.GameLevels(folder, save =>
            {
                save["tutorialStep"] = (int)TutorialManager.TutorialStep.Finished;
                save["zeroStep"] = zeroStep;
                JsonNode first = save["gameLevels"][0], second = save["gameLevels"][1];
                first["stars"] = firstStars;
                first["expenditure"] = firstExpenditure;
                first["activatedBusinesses"] = 2;
                first["businesses"][0]["manager"] = "Mustard";
                first["businesses"][1]["state"] = (int)Business.State.Level2;
                first["businesses"][1]["currentLevel"] = 5;
                second["stars"] = secondStars;
                second["activated"] = secondOpen ? 1 : 0;
                second["activatedBusinesses"] = secondOpen ? 2 : 0;
                second["businesses"][0]["state"] = secondOpen ? (int)Business.State.Level1 : 0;
                second["businesses"][1]["state"] = secondOpen ? (int)Business.State.Level1 : 0;
            });
            Saves.Edit(folder, "managersListTemp", managers =>
            {
                managers["managers"][0]["purchased"] = 1;
                // The manager's wallet is saved as the string "14", not a number.
                managers["managers"][0]["money"] = "14";
                managers["managers"][0]["business"] = "Hotdog";
            });
            // Starts with 500 money and 10 gold. The reset tests expect the money to be wiped and
            // the gold to grow by the reward.
            Saves.Balance(folder, 500, 10);
        });
    }

    private static TestGame OpenZeroScreen(TestGame game)
    {
        return game.Run("tap UICanvas/menuButton", "wait 0.5", "tap GameLoader/Screens/MenuCanvas/zeroButton", "wait 0.5");
    }

    [Fact]
    public void ConfirmingZeroResetsTheCityAndPaysTheGoldReward()
    {
        // Three stars in the first location meet step 0's need of three, and the reward is 3 × 25
        // = 75.
        TestGame game = OpenZeroScreen(City(0, 3, 0));
        Assert.Contains(Zero + "/StarsText: Stars: 3/3", game.Show(Zero));
        Assert.Contains(Zero + "/RewardText: 75", game.Show(Zero));

        game.Run("tap " + Zero + "/ZeroButton", "wait 0.5", "tap " + Modals + "ZeroConfirm/confirmGoldButton", "wait 1");
        Assert.Contains(Modals + "ZeroCongratulations/goldAmountText: 75", game.Show(Modals + "ZeroCongratulations"));
        GameLoader loader = GameLoader.Instance;
        Assert.Equal(1, global::Zero.Instance.step);
        // The gold grows from 10 to 85 through the 75-gold reward.
        Assert.Equal(85, loader.player.Gold);
        Assert.Equal(0, loader.player.Balance);
        // The reset keeps the hotdog open at Level1 but without its manager. The manager stays
        // purchased with an empty wallet, while the donuts and the second location's businesses go
        // back to NotActive.
        Assert.Equal(Business.State.Level1, loader.businesses[Business.Name.Hotdog].state);
        Assert.False(loader.businesses[Business.Name.Hotdog].HasManager);
        Assert.Equal(0, loader.managers[Manager.Name.Mustard].moneyBox);
        Assert.Equal(1, loader.managers[Manager.Name.Mustard].purchased);
        Assert.Equal(Business.State.NotActive, loader.businesses[Business.Name.Donuts].state);
        Assert.Equal(0, loader.businesses[Business.Name.Donuts].currentLevel);
        Assert.Equal(Business.State.NotActive, loader.businesses[Business.Name.CarPress].state);
        Assert.Equal(new[] { 1, 0 }, new[] { loader.gameLevels[0].activated, loader.gameLevels[1].activated });
        Assert.Equal(0, loader.gameLevels[0].Stars);

        game.Run("tap " + Modals + "ZeroCongratulations/recieveBtn", "wait 2");
        Assert.Null(Commands.Find(Modals + "ZeroCongratulations"));
        Assert.NotNull(Commands.Find("UICanvas"));
        Assert.Empty(Engine.Errors);

        // After a restart the next step needs six stars and pays 150. The gold stays at 85, so the
        // reward was saved and is not paid twice.
        game = OpenZeroScreen(game.Restart());
        Assert.Contains(Zero + "/StarsText: Stars: 0/6", game.Show(Zero));
        Assert.Contains(Zero + "/RewardText: 150", game.Show(Zero));
        Assert.Equal(85, GameLoader.Instance.player.Gold);
    }

    // The stars needed grow with each Zero (3, 6, 9, 12, then 12 again), and so does the reward (25 gold a star);
    // the confirmation can be closed without a reset.
    [Theory]
    [InlineData(0, 2, "Stars: 2/3", "75", false)]
    [InlineData(1, 6, "Stars: 6/6", "150", true)]
    [InlineData(5, 11, "Stars: 11/12", "300", false)]
    public void TheZeroButtonWaitsForTheStarsTheStepNeeds(int zeroStep, int stars, string starsText, string reward, bool enabled)
    {
        // The first location always holds 3 stars and the second the rest, so the total equals the
        // stars argument; for 2 the second location's count is -1. A step needs 3, 6, 9, 12 stars,
        // capped at 12, so step 5 needs 12 and pays 12 × 25 = 300.
        TestGame game = OpenZeroScreen(City(zeroStep, 3, stars - 3));
        Assert.Contains(Zero + "/StarsText: " + starsText, game.Show(Zero));
        Assert.Contains(Zero + "/RewardText: " + reward, game.Show(Zero));

        // When the stars fall short the button opens no confirmation. Otherwise the close button
        // dismisses it, and in both cases the screen stays, with the step and the money unchanged.
        game.Run("tap " + Zero + "/ZeroButton", "wait 0.5");
        Assert.Equal(enabled, Commands.Find(Modals + "ZeroConfirm") != null);
        if (enabled)
            game.Run("tap " + Modals + "ZeroConfirm/closeButton", "wait 0.5");
        Assert.Null(Commands.Find(Modals + "ZeroConfirm"));
        Assert.NotNull(Commands.Find(Zero));
        Assert.Equal(zeroStep, global::Zero.Instance.step);
        Assert.Equal(500, GameLoader.Instance.player.Balance);
        Assert.Empty(Engine.Errors);
    }

    // A new star raises the Zero badge and tip once the second location is open and the stars suffice: before the
    // first Zero three more than needed. The tip opens the reset modal, which leads to the Zero screen or closes.
    [Theory]
    [InlineData(0, 3, true, true, true)]
    [InlineData(0, 2, true, false, false)]
    [InlineData(0, 3, false, false, false)]
    [InlineData(1, 3, true, true, false)]
    public void ANewStarRaisesTheZeroBadgeAndTip(int zeroStep, int secondStars, bool secondOpen, bool raised, bool goToZero)
    {
        // Expenditure 3999 lets one upgrade of business 0 earn the first location its third star,
        // so the total becomes 3 plus the second location's stars. At step 0 that gives 6 for
        // secondStars 3, enough, and 5 for 2, too few; a closed second location raises nothing. At
        // step 1 the total of 6 is enough.
        TestGame game = City(zeroStep, 2, secondStars, secondOpen, 3999);
        game.Run("tap GameLoader/Locations/Pool1/Businesses/LocationUICanvas/UI0/UIPanel/Hide/UpgradeButton", "wait 0.5",
            "tap " + Modals + "NewLevelStar/rewardButton", "wait 2");
        Assert.Equal(3, GameLoader.Instance.gameLevels[0].Stars);
        Assert.Equal(raised, Commands.Find("UICanvas/menuButton/Badge") != null);
        Assert.Equal(raised, Commands.Find("UICanvas/tipBtn") != null);
        if (!raised)
            return;

        // The tip opens the reset modal, from which the player either goes to the Zero screen or
        // closes it.
        game.Run("tap UICanvas/tipBtn", "wait 0.5", "tap " + Modals + "ResetGameModal/" + (goToZero ? "goToZero" : "closeBtn"), "wait 0.5");
        Assert.Null(Commands.Find(Modals + "ResetGameModal"));
        Assert.Null(Commands.Find("UICanvas/tipBtn"));
        Assert.Equal(goToZero, Commands.Find(Zero) != null);
        // Going to the Zero screen lowers the notification, while closing the modal leaves it
        // raised.
        Assert.Equal(!goToZero, ZeroNotifications.instance.isRaised);
        if (!goToZero)
        {
            // With the notification still raised, the menu's Zero button keeps its badge.
            game.Run("tap UICanvas/menuButton", "wait 0.5");
            Assert.NotNull(Commands.Find("GameLoader/Screens/MenuCanvas/zeroButton/Badge"));
        }
        Assert.Empty(Engine.Errors);
    }
}
