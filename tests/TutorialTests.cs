/*
 * Scripted UI tests that walk the game's tutorial from step to step and check the hints, arrows
 * and tips shown around it. The Walk table pairs each step with the commands that bring up its
 * window and the taps that finish it. Play drives one entry of that table, and the tests chain
 * entries by their Index, often after starting from a save edited by AtStep. Every test ends by
 * asserting that the engine logged no errors.
 */
using System.Linq;
using Host;
using StandIn;
using Tapitalist;
using Xunit;
using Step = TutorialManager.TutorialStep;

public class TutorialTests
{
    private const string Ui = "GameLoader/Locations/Pool1/Businesses/LocationUICanvas/UI";

    /// <summary>
    /// Builds the scene path of a step's window from the enum name, so Window(Step.FirstBuy) gives
    /// "GameLoader/Tutorial/TutorialFirstBuy(Clone)". Play substitutes this path for each "#" in a
    /// Walk entry's taps.
    /// </summary>
    private static string Window(Step step)
    {
        return "GameLoader/Tutorial/Tutorial" + step + "(Clone)";
    }

    // Each step with window: what brings it up when it waits for the player, then the taps its file codes.
    private static readonly (Step step, string[] before, string[] taps)[] Walk =
    {
        (Step.Zero, new string[0], new[] { "tap #", "tap #", "tap #", "tap #", "tap #", "wait 1", "tap #/step1/upgradeButton", "wait 2", "tap #" }),
        (Step.FirstBuy, new string[0], new[] { "tap #/step0/buyButton", "tap #/step1/next1Button", "tap #/step2/backsButton", "tap #/step3/next3Button" }),
        (Step.FirstLockedDialog, new string[0], new[] { "tap #/step0/buyBusinessButton", "tap #/step1/buyBacksButton", "tap #/step2/toMarketButton", "wait 1" }),
        (Step.TeachToBuyStuff, new string[0], new[] { "tap #/step0/next0Button", "tap #/step1/buyStuffButton" }),
        (Step.TeachToBuyBooster50Percents,
            new[] { "tap GameLoader/Screens/PlayerInfoScreen/locationButton", "wait 1", "tap " + Ui + "2/MainButton", "wait 1",
                "tap GameLoader/ModalManager/BuyBusinessModal1/buyWithBacksButton", "wait 21", "tap " + Ui + "2/MainButton" },
            new[] { "tap #/step0/boosterButton", "wait 1", "tap #/step1/goldButton", "tap #/step2/next2Button" }),
        (Step.TeachToAccelerateBusinessTimer, new string[0], new[] { "tap #/step0/goldButton" }),
        (Step.TeachToHireManager_1, new string[0], new[] { "tap #/menuButton", "wait 1" }),
        (Step.TeachToHireManager_2, new string[0], new[] { "tap #/managersMenuButton", "wait 1" }),
        (Step.TeachToHireManager_3, new string[0], new[] { "tap #/step0/hireManagerButton", "wait 1" }),
        (Step.Booster2X, new[] { "drag 540 1700 540 300", "wait 2", "tap GameLoader/ModalManager/NextLevel/buyGoldButton", "wait 1" }, new[] { "tap #/boosterButton" }),
        (Step.Walkthrough_2_1, new string[0], new[] { "tap #/step0/nextButton", "drag 540 1700 540 300", "wait 2", "tap #/step2/buyBusinessButton", "tap #/step3/payBacksButton" }),
        (Step.ManagerPressed, new string[0], new[] { "tap #" }),
        (Step.TeachToUpgradeManagerWallet_1, new string[0], new[] { "tap #/walletBtn" }),
        (Step.TeachToUpgradeManagerWallet_2, new string[0], new[] { "tap #/managersMenuButton", "wait 1" }),
        (Step.RebuyManager, new string[0], new[] { "tap #/step0/buyGoldButton", "wait 1" }),
        (Step.TeachToResetGameProgress_1, new string[0], new[] { "tap #/menuButton", "wait 1" }),
        (Step.TeachToResetGameProgress_2, new string[0], new[] { "tap #/zeroMenuButton", "wait 1" }),
        (Step.SecondLocation_RebuyGame, new string[0], new[] { "tap #/nextButton", "wait 1" }),
    };

    /// <summary>
    /// Runs one Walk entry in three stages. First the "before" commands run. Then it asserts that
    /// the manager sits at the entry's step and that the step's window exists. Last it runs the
    /// taps with "#" expanded to that window, so "tap #/step0/buyButton" targets a child of the
    /// window. The returned game lets a caller chain further commands.
    /// </summary>
    private static TestGame Play(TestGame game, (Step step, string[] before, string[] taps) s)
    {
        game.Run(s.before);
        // This check fails the test if the "before" commands did not move the tutorial to this
        // step, so entries must be played in table order.
        Assert.Equal(s.step, TutorialManager.Instance.Step);
        Assert.NotNull(Commands.Find(Window(s.step)));
        return game.Run(s.taps.Select(t => t.Replace("#", Window(s.step))).ToArray());
    }

    /// <summary>
    /// Gives the position of a step in Walk. The tests use it to play ranges of entries; FindIndex
    /// returns -1 for a step missing from the table, but every step passed here is present.
    /// </summary>
    private static int Index(Step step)
    {
        return System.Array.FindIndex(Walk, s => s.step == step);
    }

    /// <summary>A later start on a saved city at a tutorial step, with the businesses of the first location in the
    /// states given (by number) and the money given.</summary>
    public static TestGame AtStep(Step step, long balance, int gold, params (int business, Business.State state)[] businesses)
    {
        return Saves.Start(folder =>
        {
            // The first location is gameLevels[0] in the save, and businesses are addressed by
            // their position in it.
            Saves.GameLevels(folder, save =>
            {
                save["tutorialStep"] = (int)step;
                foreach (var b in businesses)
                    save["gameLevels"][0]["businesses"][b.business]["state"] = (int)b.state;
                // Business 0 counts as activated in every case, so AtStep(..., (2, Level1)) writes
                // 2 and a call with no businesses writes 1. Only states from Level1 upward add to
                // the count.
                save["gameLevels"][0]["activatedBusinesses"] = 1 + businesses.Count(b => b.state >= Business.State.Level1);
            });
            // Sets the starting balance and gold, which several steps spend.
            Saves.Balance(folder, balance, gold);
        });
    }

    /// <summary>
    /// Starts from an empty save, plays the opening step, then restarts to show that the saved
    /// step, not the first one, comes back.
    /// </summary>
    [Fact]
    public void FromAnEmptySaveTheFirstStepsPlayInOrderAndARestartResumesAtTheSavedStep()
    {
        TestGame game = TestGame.InCity();
        // The FirstBuy window must not appear before the opening step has been played.
        Assert.Null(Commands.Find(Window(Step.FirstBuy)));
        Play(game, Walk[0]);
        Assert.Equal(Step.FirstBuy, TutorialManager.Instance.Step);
        // After the opening step the hotdog stand has been upgraded to Level2 and two units of
        // money remain.
        Assert.Equal(Business.State.Level2, GameLoader.Instance.businesses[Business.Name.Hotdog].state);
        Assert.Equal(2, GameLoader.Instance.player.Balance);

        game = game.Restart();
        Assert.Equal(2, GameLoader.Instance.businesses[Business.Name.Donuts].openingPriceBacks);
        // The range runs from FirstBuy through TeachToBuyStuff, so the loop ends with the booster
        // lesson still to come.
        for (int i = Index(Step.FirstBuy); i <= Index(Step.TeachToBuyStuff); i++)
            Play(game, Walk[i]);
        Assert.Equal(Step.TeachToBuyBooster50Percents, TutorialManager.Instance.Step);
        Assert.Equal(Business.State.Building, GameLoader.Instance.businesses[Business.Name.Pizzeria].state);
        // The booster lesson's window waits for its "before" actions in Walk, so it is absent
        // right after the step is reached.
        Assert.Null(Commands.Find("GameLoader/Tutorial/Tutorial" + Step.TeachToBuyBooster50Percents + "(Clone)"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void FromTheBoosterLessonTheStepsPlayInOrderToTheEnd()
    {
        // Business 2 is already open at Level1, so the booster lesson needs only a tap on it
        // instead of the full buy sequence that Walk lists.
        TestGame game = AtStep(Step.TeachToBuyBooster50Percents, 5, 30, (2, Business.State.Level1));
        // Tapping business 0 must not bring up the booster window; only business 2 does.
        game.Run("tap " + Ui + "0/MainButton", "wait 1");
        Assert.Null(Commands.Find(Window(Step.TeachToBuyBooster50Percents)));
        var lesson = Walk[Index(Step.TeachToBuyBooster50Percents)];
        // Reuses the lesson's taps but replaces its "before" list with the single tap on business
        // 2.
        Play(game, (lesson.step, new[] { "tap " + Ui + "2/MainButton" }, lesson.taps));
        for (int i = Index(Step.TeachToBuyBooster50Percents) + 1; i < Walk.Length; i++)
            Play(game, Walk[i]);
        Assert.Equal(Step.Finished, TutorialManager.Instance.Step);
        // At the end no child of the tutorial manager is still named like a tutorial window.
        Assert.DoesNotContain(TutorialManager.Instance.transform.Cast<UnityEngine.Transform>(), t => t.name.StartsWith("Tutorial"));
        Assert.Equal(Manager.Name.Mustard, GameLoader.Instance.businesses[Business.Name.Hotdog].managerName);
        Assert.Equal(Business.State.Level1, GameLoader.Instance.businesses[Business.Name.CarPress].state);
        Assert.Empty(Engine.Errors);
        // Restarting shows that Finished is saved and no lesson comes back.
        game.Restart();
        Assert.Equal(Step.Finished, TutorialManager.Instance.Step);
    }

    // The hiring window stands on the managers screen: a restart there takes the lesson again from its first part.
    [Fact]
    public void ARestartAtTheHiringStepIsFinishedByHiring()
    {
        // Business 2 open makes activatedBusinesses 2, as in the booster test.
        TestGame game = AtStep(Step.TeachToHireManager_1, 5, 30, (2, Business.State.Level1));
        Play(game, Walk[Index(Step.TeachToHireManager_1)]);
        Play(game, Walk[Index(Step.TeachToHireManager_2)]);
        // The restart happens after the second hiring part, while the third part's window is up.
        game = game.Restart();
        for (int i = Index(Step.TeachToHireManager_1); i <= Index(Step.TeachToHireManager_3); i++)
            Play(game, Walk[i]);
        Assert.Equal(Step.Booster2X, TutorialManager.Instance.Step);
        Assert.Equal(Manager.Name.Mustard, GameLoader.Instance.businesses[Business.Name.Hotdog].managerName);
        Assert.Empty(Engine.Errors);
    }

    // The swipe is taught by the second bubble: a drag while the first one shows opens no later bubble.
    [Fact]
    public void ADragBeforeNextInTheSecondLocationLessonKeepsItsBubblesInOrder()
    {
        // Balance 0 keeps the player from buying anything, and the three-second wait lets the
        // scene settle before the Booster2X entry's drag.
        TestGame game = AtStep(Step.TeachToBuyBooster50Percents, 0, 30).Run("wait 3");
        // The Booster2X entry's "before" opens the second location for gold. The extra drag then
        // tests the second lesson while its first bubble still shows.
        Play(game, Walk[Index(Step.Booster2X)]).Run("drag 540 1700 540 300", "wait 2");
        Assert.NotNull(Commands.Find(Window(Step.Walkthrough_2_1) + "/step0"));
        Assert.Null(Commands.Find(Window(Step.Walkthrough_2_1) + "/step2"));
        // After the stray drag the lesson still plays through its normal taps and ends with the
        // car press bought.
        Play(game, Walk[Index(Step.Walkthrough_2_1)]);
        Assert.Equal(Business.State.Level1, GameLoader.Instance.businesses[Business.Name.CarPress].state);
        Assert.Empty(Engine.Errors);
    }

    /// <summary>
    /// Returns the world position of the floating tap hint, or null when none exists. Assert.Equal
    /// on Vector3? then checks both that the hint exists and where it is.
    /// </summary>
    private static UnityEngine.Vector3? Hint()
    {
        UnityEngine.GameObject click = Commands.Find("GameLoader/Tutorial/tutorClick(Clone)");
        return click == null ? (UnityEngine.Vector3?)null : click.transform.position;
    }

    private static BusinessWrapper Wrapper(Business.Name name)
    {
        return GameLoader.Instance.busRetrieverScript.GetBusinessWrapperByName(name);
    }

    // Between steps the hint points at the dearest business the player can open, else at an upgrade; the buy modal's
    // arrow shows only when the business is affordable; both hide while a modal is up.
    [Theory]
    [InlineData(18, Business.Name.Burgers, true)]
    [InlineData(10, Business.Name.Donuts, false)]
    [InlineData(3, Business.Name.Hotdog, false)]
    public void BetweenStepsTheHintPointsAtTheNextActionAndTheBuyModalArrowAtWhatIsAffordable(long balance, Business.Name target, bool arrow)
    {
        TestGame game = AtStep(Step.TeachToBuyBooster50Percents, balance, 30);
        // The menu round trip returns to the location screen, and the wait gives the hint time to
        // appear.
        game.Run("tap UICanvas/menuButton", "wait 0.5", "tap GameLoader/Screens/PlayerInfoScreen/locationButton", "wait 1.5");
        // Only the hotdog case compares against the upgrade text position; the other cases compare
        // against the lock button.
        Assert.Equal(target == Business.Name.Hotdog ? Wrapper(target).GetUpgradeBtnTextPosition() : Wrapper(target).GetLockButtonPosition(), Hint());

        // Opening business 2's buy modal must hide the floating hint, whatever the balance.
        game.Run("tap " + Ui + "2/MainButton", "wait 0.5");
        Assert.Null(Hint());
        Assert.Equal(arrow, Commands.Find("GameLoader/ModalManager/BuyBusinessModal1/arrowBusinessModal1(Clone)") != null);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AfterTheTutorialAdviceShowsAfterThreeIdleSecondsAndATouchHidesIt()
    {
        // The tutorial is finished and 18 money is enough for the burgers, the same case the
        // theory above points at.
        TestGame game = AtStep(Step.Finished, 18, 30);
        game.Run("tap UICanvas/menuButton", "wait 0.5", "tap GameLoader/Screens/PlayerInfoScreen/locationButton", "wait 2.5");
        // After 2.5 seconds of idling there is still no advice.
        Assert.Null(Hint());
        // This extra second passes the three-second idle mark, and the advice appears at the
        // burgers' lock.
        game.Run("wait 1");
        Assert.Equal(Wrapper(Business.Name.Burgers).GetLockButtonPosition(), Hint());
        // Even a small drag counts as a touch and removes the advice.
        game.Run("drag 540 900 545 905");
        Assert.Null(Hint());

        game.Run("tap " + Ui + "2/MainButton", "wait 0.5");
        Assert.NotNull(Commands.Find("GameLoader/ModalManager/BuyBusinessModal1"));
        // After the tutorial the buy modal opens without its arrow.
        Assert.Null(Commands.Find("GameLoader/ModalManager/BuyBusinessModal1/arrowBusinessModal1(Clone)"));
        Assert.Empty(Engine.Errors);
    }

    // Opening the second location for gold ends the first location's lessons: the booster step plays at once.
    [Theory]
    [InlineData(30, true)]
    [InlineData(10, false)]
    public void OpeningTheSecondLocationForGoldPlaysTheBoosterStep(int gold, bool paid)
    {
        TestGame game = AtStep(Step.TeachToBuyBooster50Percents, 0, gold);
        // The three-second wait, the drag and the gold button are the same actions as Booster2X's
        // "before" list in Walk.
        game.Run("wait 3", "drag 540 1700 540 300", "wait 2", "tap GameLoader/ModalManager/NextLevel/buyGoldButton", "wait 1");
        Assert.Equal(paid, Commands.Find(Window(Step.Booster2X)) != null);
        Assert.Equal(paid ? Step.Booster2X : Step.TeachToBuyBooster50Percents, TutorialManager.Instance.Step);
        // gameLevels[1] is the second location, and its activated flag is 1 only when the gold was
        // paid.
        Assert.Equal(paid, GameLoader.Instance.gameLevels[1].activated == 1);
        Assert.Equal(!paid, Commands.Find("GameLoader/Screens/BankCanvas") != null);
        Assert.Empty(Engine.Errors);
    }

    // Filling a location after the tutorial offers the rating tip, unless the player has rated the game already.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void AFullLocationShowsTheRatingTipUntilTheGameIsRated(bool rated)
    {
        // Marks businesses 2 to 5 as open. With business 0 that makes five activated, so buying
        // business 1 fills the location.
        var open = Business.State.Level1;
        TestGame game = Saves.Start(folder =>
        {
            Saves.GameLevels(folder, save =>
            {
                save["tutorialStep"] = (int)Step.Finished;
                for (int b = 2; b < 6; b++)
                    save["gameLevels"][0]["businesses"][b]["state"] = (int)open;
                save["gameLevels"][0]["activatedBusinesses"] = 5;
            });
            Saves.Balance(folder, 10, 30);
            // The rating flag lives in PlayerPrefs.json, not in the level save.
            Saves.Edit(folder, "PlayerPrefs.json", prefs => prefs["rateApp"] = rated ? 1 : 0);
        });
        // Buying business 1 fills the location and brings up the full-level modal. Its next button
        // leads to the point where the tip is offered.
        game.Run("tap " + Ui + "1/MainButton", "wait 0.5", "tap GameLoader/ModalManager/BuyBusinessModal1/buyWithBacksButton", "wait 1",
            "tap GameLoader/ModalManager/FullLevel/nextButton", "wait 1");
        Assert.Equal(!rated, Commands.Find("UICanvas/tipBtn") != null);
        if (!rated)
        {
            // Tapping the fifth star records a store link through the engine and then removes both
            // the tip and the modal.
            game.Run("tap UICanvas/tipBtn", "wait 0.5", "tap GameLoader/ModalManager/RateGameModal/star5", "wait 1");
            Assert.Contains("market://details?id=ru.torvibex.fingame", string.Join("\n", Engine.Records));
            Assert.Null(Commands.Find("UICanvas/tipBtn"));
            Assert.Null(Commands.Find("GameLoader/ModalManager/RateGameModal"));
        }
        Assert.Empty(Engine.Errors);
    }

    // After the tutorial the second business of a location brings the Facebook button of the tips bar, until the
    // player has joined the page once.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ASecondBusinessShowsTheFacebookButtonUntilThePlayerJoined(bool joined)
    {
        TestGame game = Saves.Start(folder =>
        {
            // Only the tutorial step changes in the level save, so the location starts with
            // business 0 alone and buying business 1 makes it the second.
            Saves.GameLevels(folder, save => save["tutorialStep"] = (int)Step.Finished);
            Saves.Balance(folder, 10, 30);
            // The joined flag is read from PlayerPrefs.json.
            Saves.Edit(folder, "PlayerPrefs.json", prefs => prefs["facebookJoinPressed"] = joined ? 1 : 0);
        });
        game.Run("tap " + Ui + "1/MainButton", "wait 0.5", "tap GameLoader/ModalManager/BuyBusinessModal1/buyWithBacksButton", "wait 1");
        Assert.Equal(!joined, Commands.Find("UICanvas/facebookBtn") != null);
        if (!joined)
        {
            // Joining records the page link and pays gold. Starting from 30, the assertion below
            // expects 37, a reward of 7.
            game.Run("tap UICanvas/facebookBtn", "wait 0.5", "tap GameLoader/ModalManager/FacebookJoinModal/joinBtn", "wait 2");
            Assert.Contains("example-game-page", string.Join("\n", Engine.Records));
            Assert.Equal(37, GameLoader.Instance.player.Gold);
            Assert.Null(Commands.Find("UICanvas/facebookBtn"));
            Assert.Null(Commands.Find("GameLoader/ModalManager/FacebookJoinModal"));
        }
        Assert.Empty(Engine.Errors);
    }
}
