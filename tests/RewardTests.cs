/*
 * Tests that start from a save written on the spot and check the game's rewards against live
 * state. Later builds a temporary folder from the config templates: PlayerPrefs, game levels and
 * player. Callers can change fields through its actions before the game starts on that folder. The
 * tests then tap the HUD and the modals, and read the player, GameLoader's boosters, counters and
 * rewards, and which objects are shown. Restart checks that a change reached the save.
 */
using System;
using System.IO;
using System.Text.Json.Nodes;
using StandIn;
using Tapitalist;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>Boosters, free gold, the welcome-back reward, the daily prize, player levels and location stars.</summary>
public class RewardTests
{
    private const string Modals = "GameLoader/ModalManager/";
    private const string BoosterModal = Modals + "Booster2XFaster/";
    /// <summary>
    /// The first business of the first location. Its main button earns income, and its upgrade
    /// button spends money that counts toward player levels and location stars.
    /// </summary>
    private const string Hotdog = "GameLoader/Locations/Pool1/Businesses/LocationUICanvas/UI0/";

    /// <summary>
    /// A later start on a save written here: past the comics, the terms and the tutorial, at player level 2, last
    /// played <paramref name="daysAgo"/> days and <paramref name="away"/> seconds ago; the actions change the save's
    /// game levels and player.
    /// </summary>
    private static TestGame Later(int daysAgo = 0, int away = 0, Action<JsonNode> levels = null, Action<JsonNode> player = null)
    {
        // Each call gets its own folder, named by a new GUID, so no test sees another's save.
        string folder = Path.Combine(Path.GetTempPath(), "tapitalist-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        // Marking the comics and the terms as seen stops either from opening at start-up.
        File.WriteAllText(Path.Combine(folder, "PlayerPrefs.json"), "{\"introComicsSeen\":1,\"termShowedStatus\":1}");
        JsonNode save = Template("gameLevels");
        save["tutorialStep"] = (int)TutorialManager.TutorialStep.Finished;
        // Shifting lastDateTime back by whole days is what makes the daily prize see a
        // played-yesterday or a missed-day streak.
        save["lastDateTime"] = DateTime.Now.AddDays(-daysAgo).ToString();
        save["daysInSequence"] = 1;
        // lastSeen is in Unix seconds. Subtracting away makes the start count that many seconds of
        // absence, and a negative value puts it ahead of now.
        save["lastSeen"] = MyUtils.ToUnixTime(DateTime.Now) - away;
        save["firstSellOutActivated"] = 1;
        save["firstSellOutEndTime"] = DateTime.Now.AddDays(-1).ToString();
        // The caller's edits run after the defaults, so they can override any of them.
        levels?.Invoke(save);
        File.WriteAllText(Path.Combine(folder, "gameLevelsTemp"), save.ToJsonString());
        JsonNode me = Template("playerConfig");
        // The stored level is one below the level shown: 1 here is level 2. After one level-up the
        // modal reads "Level 3!".
        me["currentPlayerLevel"] = 1;
        // A viewing time of now means free gold is not on offer unless a test moves it back.
        me["viewingTime"] = DateTime.Now.ToString();
        player?.Invoke(me);
        File.WriteAllText(Path.Combine(folder, "playerConfigTemp"), me.ToJsonString());
        return new TestGame(folder).Run("wait 1");
    }

    private static JsonNode Template(string name)
    {
        // Reads a template named name + "Temp.json" from the Config folder under the engine's
        // resources.
        return JsonNode.Parse(File.ReadAllText(Path.Combine(Engine.ResourcesPath, "Config", name + "Temp.json")));
    }

    private static Player Me => GameLoader.Instance.player;

    private static bool Shown(string path) => Host.Commands.Find(path) != null;

    // ---- boosters ----

    [Fact]
    public void BoostersAreBoughtWithGoldOrByVideoAndTheHudShowsTheirTimers()
    {
        TestGame game = Later(player: p => p["gold"] = 40);
        // With no stored boosters, the HUD's count slot shows "+".
        Assert.Contains("UICanvas/booster2XButton/0: +", game.Show("UICanvas"));

        game.Run("tap UICanvas/booster2XButton", "tap " + BoosterModal + "buyGoldButton");
        // The 2X booster costs 10 gold: 40 → 30.
        Assert.Equal(30, Me.Gold);
        game.Run("tap UICanvas/boosterRewardButton");
        Assert.Contains("descriptionText: +50% income", game.Show(BoosterModal));
        game.Run("tap " + BoosterModal + "showAdButton");
        game.Run("tap UICanvas/booster300Percents");
        // The 300% booster's modal has no video button, only a gold price, here 30: 30 → 0.
        Assert.False(Shown(BoosterModal + "showAdButton"));
        game.Run("tap " + BoosterModal + "buyGoldButton", "wait 1");

        Assert.Equal(0, Me.Gold);
        Assert.False(Shown(BoosterModal));
        string hud = game.Show("UICanvas/Boosters");
        // One second after buying, the 2X and percent timers read just under four minutes, and the
        // 300% timer just under twenty.
        Assert.Contains("Timer0/timePanel/timerText: 00:03:5", hud);
        Assert.Contains("Timer1/timePanel/timerText: 00:03:5", hud);
        Assert.Contains("Timer2/timePanel/timerText: 00:19:5", hud);
        Assert.Empty(Engine.Errors);
    }

    // The hotdog at level 11 earns $4 a tap: +50% and +300%, as the welcome-back reward counts them.
    [Theory]
    [InlineData(0, 0, 4)]
    [InlineData(600, 0, 6)]
    [InlineData(600, 600, 22)]
    public void RunningBoostersMultiplyATapsIncome(int percentTimer, int threeHundredTimer, long income)
    {
        TestGame game = Later(levels: l => { l["boosterRewardTimer"] = percentTimer; l["boosterPurseTimer"] = threeHundredTimer;
            l["gameLevels"][0]["businesses"][0]["currentLevel"] = 10; });
        // The profit label shows the same amount that a single tap then adds to a zero balance.
        Assert.Contains("ProfitText_BIG: $" + income, game.Show(Hotdog + "UIPanel"));
        game.Run("tap " + Hotdog + "MainButton");
        Assert.Equal(income, Me.Balance);
    }

    [Fact]
    public void AStoredBoosterStartsFromTheHudAndTheTimerHidesWhenItRunsOut()
    {
        // last seen a minute ahead: the wall-clock time the start takes does not count against the short timer
        TestGame game = Later(away: -60, levels: l => { l["booster2XCount"] = 2; l["boosterRewardTimer"] = 2; });
        // The stored count of 2 shows on the button, and the percent booster's 2-second timer is
        // visible.
        Assert.Contains("UICanvas/booster2XButton/0: 2", game.Show("UICanvas"));
        Assert.True(Shown("UICanvas/Boosters/Timer1/timePanel"));

        // With a stored booster, the tap starts it straight away and uses one, with no modal. Two
        // seconds later the percent timer has run out and is hidden.
        game.Run("tap UICanvas/booster2XButton", "wait 2");
        Assert.Contains("UICanvas/booster2XButton/0: 1", game.Show("UICanvas"));
        Assert.False(Shown(BoosterModal));
        Assert.True(Shown("UICanvas/Boosters/Timer0/timePanel"));
        Assert.False(Shown("UICanvas/Boosters/Timer1/timePanel"));
        Assert.False(GameLoader.Instance.boosterPercent.IsActive);
    }

    [Fact]
    public void TooLittleGoldForABoosterOpensTheBank()
    {
        TestGame game = Later(player: p => p["gold"] = 29);
        game.Run("tap UICanvas/booster300Percents", "tap " + BoosterModal + "buyGoldButton");
        // 29 gold is one short of the 30 price. Nothing is taken or started, and the modal gives
        // way to the bank.
        Assert.Equal(29, Me.Gold);
        Assert.False(GameLoader.Instance.booster300Percents.IsActive);
        Assert.True(Shown("GameLoader/Screens/BankCanvas"));
        Assert.False(Shown(BoosterModal));
    }

    [Theory]
    [InlineData(false, 0f)]
    [InlineData(true, 6 * 3600f)]
    public void ABoosterPurchaseRunsOnlyWhenPaid(bool paid, float timer)
    {
        TestGame game = Later();
        game.Run("tap UICanvas/booster300Percents");
        if (paid)
            CodelessIAPStoreListener.PayNextPurchaseForTest();
        game.Run("tap " + BoosterModal + "purchaseButton");
        // Unpaid, the timer stays at 0 and the modal stays open. Paid, it runs for 6 hours and the
        // modal closes.
        Assert.InRange(GameLoader.Instance.booster300Percents.Timer, timer - 1, timer);
        Assert.Equal(!paid, Shown(BoosterModal));
    }

    [Fact]
    public void ABoosterModalMadeAgainRunsAPaidBoosterOnce()
    {
        TestGame game = Later().Run("tap UICanvas/booster300Percents");
        UnityEngine.GameObject old = Host.Commands.Find(BoosterModal);
        game.Run("tap " + BoosterModal + "closeButton");
        // A copy of the modal replaces the original before the next purchase.
        UnityEngine.Object.Instantiate(old, old.transform.parent);
        UnityEngine.Object.Destroy(old);
        game.Run("wait 0.1", "tap UICanvas/booster300Percents");
        CodelessIAPStoreListener.PayNextPurchaseForTest();
        game.Run("tap " + BoosterModal + "purchaseButton");
        // After the copy, a paid purchase still adds a single 6-hour run, not two.
        Assert.InRange(GameLoader.Instance.booster300Percents.Timer, 6 * 3600 - 1, 6 * 3600);
        Assert.Empty(Engine.Errors);
    }

    // ---- free gold ----

    [Fact]
    public void FreeGoldByVideoGivesFourGoldOnceAnHour()
    {
        TestGame game = Later(player: p => p["viewingTime"] = DateTime.Now.AddHours(-2).ToString());
        game.Run("tap UICanvas/freeGoldButton");
        Assert.Contains("bubbleText: Watch a video and get 4 gold!", game.Show(Modals + "FreeGold"));
        game.Run("tap " + Modals + "FreeGold/showAdButton", "wait 2");

        // The video gives 4 gold: 30 → 34. The button then hides until the next offer.
        Assert.Equal(34, Me.Gold);
        Assert.False(Shown(Modals + "FreeGold"));
        Assert.False(Shown("UICanvas/freeGoldButton"));
        game = game.Restart();
        // After a restart the watched count is 1, and the button stays hidden because the last
        // video was under an hour ago.
        Assert.Equal(1, Me.freeGold.adsWatchedCount);
        Assert.False(Shown("UICanvas/freeGoldButton"));
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData(120, 5, 0, true)]
    [InlineData(50, 0, 0, false)]
    [InlineData(120, 6, 0, false)]
    [InlineData(120, 6, 1, true)]
    public void FreeGoldIsOfferedAnHourAfterTheLastVideoAndSixTimesADay(int minutesAgo, int watched, int daysAgo, bool offered)
    {
        Later(daysAgo, levels: l => l["amountOfAdsWatched"] = watched, player: p => p["viewingTime"] = DateTime.Now.AddMinutes(-minutesAgo).ToString());
        // Rows: two hours after 5 videos, offered; 50 minutes after, not; 6 videos the same day,
        // not; 6 counted on a day before, offered again.
        Assert.Equal(offered, Shown("UICanvas/freeGoldButton"));
    }

    // ---- welcome back ----

    [Theory]
    [InlineData("gatherButton", 2)]
    [InlineData("getDoubleReward", 4)]
    public void WelcomeBackRewardIsCollectedOrDoubledByVideo(string button, long balance)
    {
        TestGame game = Later(away: 3600, levels: l => l["gameLevels"][0]["businesses"][1]["state"] = (int)Business.State.Level1);
        // An hour away with the second business at Level1 gives $2. Gathering pays 2, and the
        // video pays double, 4.
        Assert.Contains("GreetingModal/rewardText: $2", game.Show(Modals + "GreetingModal"));
        game.Run("tap " + Modals + "GreetingModal/" + button, "wait 2");

        Assert.Equal(balance, Me.Balance);
        Assert.False(Shown(Modals + "GreetingModal"));
        // The reward is given only once: a pause and resume does not bring the modal back.
        game.Run("pause", "resume");
        Assert.False(Shown(Modals + "GreetingModal"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheHudTakesNoTapWhileTheWelcomeBackModalIsUp()
    {
        TestGame game = Later(away: 3600, levels: l => l["gameLevels"][0]["businesses"][1]["state"] = (int)Business.State.Level1);
        game.Run("tap UICanvas/menuButton", "wait 1");
        // While the greeting modal is up, the HUD's menu button takes no tap and the locations
        // screen stays on top.
        Assert.Contains("the object at UICanvas/menuButton takes no taps", game.Output.ToString());
        Assert.Equal((int)ScreenName.Locations, GameLoader.Instance.scenesStack.Peek());

        game.Run("tap " + Modals + "GreetingModal/gatherButton", "wait 2", "tap UICanvas/menuButton", "wait 1");
        Assert.Equal((int)ScreenName.Menu, GameLoader.Instance.scenesStack.Peek());
    }

    [Theory]
    [InlineData(600, 0, 0, 3)]
    [InlineData(0, 600, 0, 8)]
    [InlineData(600, 600, 600, 11)]
    public void TheWelcomeBackRewardCountsTheBoostersThatRanMeanwhile(int percentTimer, int threeHundredTimer, int fasterTimer, long reward)
    {
        Later(away: 3600, levels: l =>
        {
            l["gameLevels"][0]["businesses"][1]["state"] = (int)Business.State.Level1;
            l["boosterRewardTimer"] = percentTimer;
            l["boosterPurseTimer"] = threeHundredTimer;
            l["booster2XTimer"] = fasterTimer;
        });
        // The base for this hour away is the $2 of the test above. Rows: 600 s of the percent
        // booster give 3; 600 s of the 300% booster give 8; all three give 11.
        Assert.Equal(reward, GameLoader.Instance.reward);
        // Each 600-second timer runs out within the hour away, so no booster is still active at
        // start.
        Assert.False(GameLoader.Instance.boosterPercent.IsActive || GameLoader.Instance.booster300Percents.IsActive || GameLoader.Instance.booster2X.IsActive);
    }

    // ---- daily prize ----

    [Fact]
    public void DailyPrizeGivesTheGoldOfTheStreaksDay()
    {
        TestGame game = Later(1, levels: l => l["daysInSequence"] = 2);
        string modal = game.Show(Modals + "PrizeEveryday");
        // Played yesterday on a 2-day streak makes this day 3. Day 2 shows as done, and day 3's
        // prize is 5 gold.
        Assert.Contains("bubbleText: You have played 3 days in a row!", modal);
        Assert.Contains("Day3/goldValueLabel: 5", modal);
        Assert.Contains("Day7/dayNumberLabel: Day 7+", modal);
        Assert.True(Shown(Modals + "PrizeEveryday/Days/Day2/completeEffect"));
        Assert.False(Shown(Modals + "PrizeEveryday/Days/Day3/completeEffect"));

        game.Run("tap " + Modals + "PrizeEveryday/getButton");
        // Taking the prize adds 5 to the template's 30 gold.
        Assert.Equal(35, Me.Gold);
        Assert.False(Shown(Modals + "PrizeEveryday"));
        game.Restart();
        // After a restart the streak stays at 3 and the modal does not open again that day.
        Assert.Equal(3, GameLoader.Instance.daysInSequence);
        Assert.False(Shown(Modals + "PrizeEveryday"));
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData(1, 9, 10, 10)]
    [InlineData(3, 5, 1, 2)]
    [InlineData(0, 4, 4, 0)]
    public void TheStreakGrowsOnTheNextDayAndStartsAgainAfterADayMissed(int daysAgo, int streak, int day, int gold)
    {
        TestGame game = Later(daysAgo, levels: l => l["daysInSequence"] = streak);
        // Rows: yesterday on day 9 becomes day 10 with 10 gold; three days ago resets day 5 to day
        // 1 with 2 gold; the same day keeps day 4 with no prize or modal.
        Assert.Equal(day, GameLoader.Instance.daysInSequence);
        Assert.Equal(gold > 0, Shown(Modals + "PrizeEveryday"));
        game.Run("tap " + Modals + "PrizeEveryday/closeButton");
        // The close button also pays the day's gold: 30 + gold.
        Assert.Equal(30 + gold, Me.Gold);
    }

    // ---- player level ----

    [Theory]
    [InlineData("getRewardButton", 107)]
    [InlineData("showAd", 117)]
    public void LevelUpPaysItsRewardAndAVideoDoublesIt(string button, long balance)
    {
        TestGame game = Later(player: p => { p["balance"] = 100; p["expenditure"] = 46; });
        game.Run("tap " + Hotdog + "UIPanel/Hide/UpgradeButton");
        // The upgrade costs 3, taking spending from 46 to 49, past the level price of 48. The
        // level reward of 10 is paid at once: 100 − 3 + 10 = 107.
        Assert.Equal(107, Me.Balance);
        Assert.Contains("NewPlayerLevel/playerLevelText: Level 3!", game.Show(Modals + "NewPlayerLevel"));
        Assert.Contains("UICanvas/playerLevelText: Level 3", game.Show("UICanvas"));

        game.Run("tap " + Modals + "NewPlayerLevel/" + button, "wait 2");
        // The reward button keeps 107, while the video pays the 10 again: 117.
        Assert.Equal(balance, Me.Balance);
        Assert.False(Shown(Modals + "NewPlayerLevel"));
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData(47, 1, 0)]
    [InlineData(48, 2, 10)]
    [InlineData(170, 4, 34)]
    public void SavedSpendingReachesTheHighestLevelItPaysFor(long spent, int level, long reward)
    {
        Later(player: p => p["expenditure"] = spent);
        Assert.Equal(level, Me.CurrentPlayerLevel);
        Assert.Equal(reward, Me.Balance);
        // Rows: 47 stays below the 48 price; 48 reaches level 2, with a reward of 10; 170 reaches
        // level 4, with 34 for all the levels passed. On any level-up the saved spending goes to
        // 0.
        Assert.Equal(reward == 0 ? spent : 0, Me.Expenditure);
        Assert.Equal(reward > 0, Shown(Modals + "NewPlayerLevel"));
    }

    // The HUD's bar fills toward the spending that takes the player up a level; spending past the last price stops at the
    // last level.
    [Theory]
    [InlineData(1, 24, 1, 0.5f)]
    [InlineData(58, 700000000000000000, 59, 0f)]
    public void TheLevelBarFillsTowardTheNextLevelUpToTheLast(int level, long spent, int nowLevel, float fill)
    {
        Later(player: p => { p["currentPlayerLevel"] = level; p["expenditure"] = spent; });
        Assert.Equal(nowLevel, Me.CurrentPlayerLevel);
        // At level 1 the next price is 48, so 24 spent fills half the bar. The huge spend stops at
        // level 59 with an empty bar.
        Assert.Equal(fill, Host.Commands.Find("UICanvas/levelProgressBar").GetComponent<UnityEngine.UI.Image>().fillAmount, 3);
        Assert.Empty(Engine.Errors);
    }

    // ---- location stars ----

    [Theory]
    [InlineData("rewardButton", 164)]
    [InlineData("doubleRewardButton", 231)]
    public void LocationStarPaysItsRewardAndAVideoDoublesIt(string button, long balance)
    {
        TestGame game = Later(levels: l => l["gameLevels"][0]["expenditure"] = 398, player: p => p["balance"] = 100);
        game.Run("tap " + Hotdog + "UIPanel/Hide/UpgradeButton");
        // Spending 3 more takes the location from 398 to 401, past its first star. The star's $67
        // is paid at once: 97 + 67 = 164.
        Assert.Equal(1, GameLoader.Instance.gameLevels[0].Stars);
        Assert.Equal(164, Me.Balance);
        Assert.Contains("NewLevelStar/rewardButton: Get $67", game.Show(Modals + "NewLevelStar"));

        game.Run("tap " + Modals + "NewLevelStar/" + button, "wait 2");
        // The video pays the $67 again: 164 + 67 = 231.
        Assert.Equal(balance, Me.Balance);
        Assert.False(Shown(Modals + "NewLevelStar"));
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData(1, 1298, 2, 170)]
    [InlineData(2, 3998, 3, 340)]
    [InlineData(3, 9000, 3, 0)]
    public void EachStarComesOnceAtItsSpending(int stars, long spent, int nowStars, long reward)
    {
        TestGame game = Later(levels: l => { l["gameLevels"][0]["stars"] = stars; l["gameLevels"][0]["expenditure"] = spent; }, player: p => p["balance"] = 100);
        game.Run("tap " + Hotdog + "UIPanel/Hide/UpgradeButton");
        Assert.Equal(nowStars, GameLoader.Instance.gameLevels[0].Stars);
        // Rows: 1298 + 3 crosses the second star (+170); 3998 + 3 crosses the third (+340); with 3
        // stars already, 9003 gives nothing. The 97 is the 100 balance less the upgrade's 3.
        Assert.Equal(97 + reward, Me.Balance);
        Assert.Equal(reward > 0, Shown(Modals + "NewLevelStar"));
    }
}
