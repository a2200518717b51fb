/*
 * Tests hiring, assigning, moving and wallet upgrades of managers by scripting taps on generated
 * saves and reading manager, business and player state afterwards. Later builds each save: it
 * copies one shared save taken after a city game quits into a fresh temp folder, rewrites the
 * level, player and manager JSON files, and starts a TestGame on that folder. Helpers turn
 * business indices into button paths, list the manager names the screen shows and tap a chosen
 * clone in a list. Several tests end with Restart to check that the state survives a reload from
 * the same folder.
 */
using System;
using System.IO;
using System.Linq;
using SimpleJSON;
using StandIn;
using Tapitalist;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ManagerTests
{
    /// <summary>
    /// Business index is appended to this prefix, giving UI0, UI1 and so on under the first pool.
    /// </summary>
    const string City = "GameLoader/Locations/Pool1/Businesses/LocationUICanvas/UI";
    const string Screen = "GameLoader/Screens/ManagersCanvas";
    /// <summary>
    /// A path of same-named clones; the tests use it for the first item listed, and TapNth reaches
    /// the others.
    /// </summary>
    const string Item = Screen + "/contentListPanel/ManagerItem(Clone)";
    const string SetBusiness = "GameLoader/ModalManager/ManagerSetBusiness";
    const string BuyWallet = "GameLoader/ModalManager/ManagerBuyWalletModal_1";

    /// <summary>
    /// Folder of a save from a city game that quit, made on the first Later call and shared by
    /// every later one in the process; nothing writes to it afterwards.
    /// </summary>
    static string saved;

    /// <summary>
    /// A later start of a save past the tutorial: the player's bucks and gold, the businesses open ("location:number"),
    /// the second location open or not, managers as "Name:wallet:purchased:Business". Last seen just now, so no greeting.
    /// </summary>
    static TestGame Later(long balance, int gold, string open, bool secondLocation = false, params string[] managers)
    {
        // Each call copies the shared save into its own new temp folder, so edits and later saves
        // of one test never reach another.
        if (saved == null)
            saved = TestGame.InCity().Run("quit").Folder;
        string folder = Path.Combine(Path.GetTempPath(), "tapitalist-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        foreach (string file in Directory.GetFiles(saved))
            File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));

        JSONNode levels = Load(folder, "gameLevelsTemp");
        // The tutorial is marked finished and lastSeen is set 60 ahead of the current Unix time,
        // which the summary says avoids the return greeting.
        levels["tutorialStep"].AsInt = (int)TutorialManager.TutorialStep.Finished;
        levels["lastSeen"].Value = (MyUtils.ToUnixTime(DateTime.Now) + 60).ToString();
        levels["gameLevels"][1]["activated"].AsInt = secondLocation ? 1 : 0;
        // Each entry is "level:business", e.g. "0:1" puts business 1 of level 0 at Level1; at
        // least one entry must be given, since an empty piece would not parse as a number.
        foreach (string b in open.Split(' '))
        {
            string[] at = b.Split(':');
            levels["gameLevels"][int.Parse(at[0])]["businesses"][int.Parse(at[1])]["state"].AsInt = (int)Business.State.Level1;
        }
        // Recounts each level's activatedBusinesses as its businesses at Level1 or above, so "0:0
        // 0:1 0:2" gives level 0 a count of 3 and leaves the other levels at whatever the copied
        // save holds.
        for (int l = 0; l < levels["gameLevels"].Count; l++)
            levels["gameLevels"][l]["activatedBusinesses"].AsInt = Enumerable.Range(0, levels["gameLevels"][l]["businesses"].Count)
                .Count(b => levels["gameLevels"][l]["businesses"][b]["state"].AsInt >= (int)Business.State.Level1);
        File.WriteAllText(Path.Combine(folder, "gameLevelsTemp"), levels.ToString());

        JSONNode player = Load(folder, "playerConfigTemp");
        // Balance is written as a string value, gold as an integer.
        player["balance"].Value = balance.ToString();
        player["gold"].AsInt = gold;
        File.WriteAllText(Path.Combine(folder, "playerConfigTemp"), player.ToString());

        JSONNode list = Load(folder, "managersListTemp");
        // Manager entries are addressed by position among the enum's non-negative names, so the
        // list's order must follow that enum order.
        var names = Enum.GetValues(typeof(Manager.Name)).Cast<Manager.Name>().Where(n => n >= 0).ToList();
        foreach (string m in managers)
        {
            string[] v = m.Split(':');
            // E.g. "Donut:1000:1:CarWash" sets Donut's money to "1000", purchased to 1 and
            // business to "CarWash".
            JSONNode entry = list["managers"][names.IndexOf(Enum.Parse<Manager.Name>(v[0]))];
            entry["money"].Value = v[1];
            entry["purchased"].AsInt = int.Parse(v[2]);
            entry["business"].Value = v[3];
        }
        File.WriteAllText(Path.Combine(folder, "managersListTemp"), list.ToString());
        return new TestGame(folder);
    }

    static JSONNode Load(string folder, string file)
    {
        return JSON.Parse(File.ReadAllText(Path.Combine(folder, file)));
    }

    static string ManagerButton(int business)
    {
        // E.g. 1 gives ".../UI1/UIPanel/ManagerButton".
        return City + business + "/UIPanel/ManagerButton";
    }

    static Manager M(Manager.Name name)
    {
        return GameLoader.Instance.managers[name];
    }

    static Player Player
    {
        get { return GameLoader.Instance.player; }
    }

    static string[] Listed(TestGame game)
    {
        // Keeps the lines of the screen dump that carry a manager name and takes the text after
        // the first ": ", in the order the screen lists them.
        return game.Show(Screen).Split('\n').Where(l => l.Contains("managerNameText: ")).Select(l => l.Substring(l.IndexOf(": ") + 2).Trim()).ToArray();
    }

    /// <summary>Taps the button at `inner` under the index-th child of the object at `list` (same-named clones).</summary>
    static void TapNth(string list, int index, string inner)
    {
        // Clicks through onClick directly, then runs one frame so that what the click sets in
        // motion is processed before the test reads state.
        Host.Commands.Find(list).transform.GetChild(index).Find(inner).GetComponent<Button>().onClick.Invoke();
        Engine.Frame(Engine.FrameTime);
    }

    // ---- the Managers screen: hiring ----

    [Fact]
    public void HiringFromABusinessPaysBucksOrGoldAndTooLittleLeavesTheManagerUnhired()
    {
        // 20 bucks and 10 gold, with the first three businesses of the first location open.
        TestGame game = Later(20, 10, "0:0 0:1 0:2");

        game.Run("tap " + ManagerButton(1));
        Assert.Equal(new[] { "Donut", "Cleanberg", "Wallberg", "Billi", "Bond" }, Listed(game));
        game.Run("tap " + Item + "/buyBucksButton");
        // Donut costs 8 bucks: 20 − 8 = 12, and the hire closes the screen.
        Assert.Equal(12, Player.Balance);
        Assert.Equal(1, M(Manager.Name.Donut).purchased);
        Assert.Equal(Business.Name.Donuts, M(Manager.Name.Donut).businessName);
        Assert.Equal(Manager.Name.Donut, GameLoader.Instance.businesses[Business.Name.Donuts].managerName);
        Assert.Null(Host.Commands.Find(Screen));

        game.Run("tap " + ManagerButton(2), "tap " + Item + "/buyBucksButton");
        // With 12 bucks the business 2 manager, listed at 26, is out of reach, so the gold button
        // is used instead: 10 gold become 1.
        Assert.Contains("buyBucksButton is not interactable", game.Output.ToString());
        game.Run("tap " + Item + "/buyGoldButton");
        Assert.Equal(1, Player.Gold);
        Assert.True(GameLoader.Instance.businesses[Business.Name.Burgers].HasManager);

        // One gold left is too little for Mustard, so the bank opens and Mustard stays unhired.
        game.Run("tap " + ManagerButton(0), "tap " + Item + "/buyGoldButton");
        Assert.Equal(0, M(Manager.Name.Mustard).purchased);
        Assert.Equal(1, Player.Gold);
        Assert.NotNull(Host.Commands.Find("GameLoader/Screens/BankCanvas"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheMenuListsAllManagersOrMineAndAHireFromItAsksWhichBusiness()
    {
        TestGame game = Later(60, 0, "0:0 0:1", true, "Donut:0:1:Donuts");
        game.Run("tap UICanvas/menuButton", "tap GameLoader/Screens/MenuCanvas/managersButton");
        // The all-managers tab lists 30 names; the mine tab lists only the hired Donut.
        Assert.Equal(30, Listed(game).Length);
        game.Run("tap " + Screen + "/MyManagersButton");
        Assert.Equal(new[] { "Donut" }, Listed(game));
        game.Run("tap " + Screen + "/AllManagersButton");
        Assert.Equal("Mustard", Listed(game)[0]);

        // Mustard costs 50 of the 60 bucks; a hire from the menu leaves him unattached until a
        // business is chosen.
        game.Run("tap " + Item + "/buyBucksButton");
        Assert.Equal(1, M(Manager.Name.Mustard).purchased);
        Assert.False(M(Manager.Name.Mustard).IsAttachedToBizz);
        // Only Hot Dogs is offered: the other open business already has Donut.
        Assert.Equal("GameLoader/ModalManager/ManagerSetBusiness/contentListPanel/ItemListSetBusiness(Clone): Hot Dogs\n",
            game.Show(SetBusiness + "/contentListPanel").Replace("\r", ""));
        game.Run("tap " + SetBusiness + "/contentListPanel/ItemListSetBusiness(Clone)");
        Assert.Equal(Business.Name.Hotdog, M(Manager.Name.Mustard).businessName);
        Assert.Equal(Manager.Name.Mustard, GameLoader.Instance.businesses[Business.Name.Hotdog].managerName);
        // After the choice, only the locations screen is left on the screen stack.
        Assert.Equal(new[] { (int)ScreenName.Locations }, GameLoader.Instance.scenesStack.ToArray());
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData(false, false)]
    [InlineData(true, true)]
    public void TheMenusManagersButtonOpensOnceTheSecondLocationIsOpen(bool secondLocation, bool opens)
    {
        TestGame game = Later(0, 0, "0:0", secondLocation);
        game.Run("tap UICanvas/menuButton", "tap GameLoader/Screens/MenuCanvas/managersButton");
        Assert.Equal(opens, Host.Commands.Find(Screen) != null);
    }

    // ---- assigning and moving ----

    [Fact]
    public void MovingAManagerPaysItsWalletOutAndFreesTheOldBusiness()
    {
        // Mustard works on Car Press in the second location; Hot Dogs in the first is open and
        // free.
        TestGame game = Later(0, 0, "0:0 1:0", true, "Mustard:0:1:CarPress");
        game.Run("wait 2");
        long wallet = M(Manager.Name.Mustard).moneyBox;
        Assert.True(wallet > 0);

        game.Run("tap UICanvas/menuButton", "tap GameLoader/Screens/MenuCanvas/managersButton", "tap " + Screen + "/MyManagersButton",
            "tap " + Item + "/assignManagerButton");
        Assert.Contains("Car Press", game.Show(SetBusiness));
        // Closing the choice keeps the old assignment and the managers screen.
        game.Run("tap " + SetBusiness + "/closeButton");
        Assert.Equal(Business.Name.CarPress, M(Manager.Name.Mustard).businessName);
        Assert.NotNull(Host.Commands.Find(Screen));

        game.Run("tap " + Item + "/assignManagerButton");
        // Read just before the move, because the wallet keeps filling while the game runs.
        wallet = M(Manager.Name.Mustard).moneyBox;
        game.Run("tap " + SetBusiness + "/contentListPanel/ItemListSetBusiness(Clone)");
        // The balance was 0, so it now equals the wallet paid out on the move.
        Assert.Equal(wallet, Player.Balance);
        Assert.Equal(Business.Name.Hotdog, M(Manager.Name.Mustard).businessName);
        Assert.False(GameLoader.Instance.businesses[Business.Name.CarPress].HasManager);
        // Focus goes to location 0, where the new business is.
        Assert.Equal(0, GameLoader.Instance.currentLocationFocus);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void MovingOntoABusinessWithAManagerDismissesItAndPaysBothWallets()
    {
        TestGame game = Later(0, 0, "0:0 1:0", true, "Mustard:300:1:CarPress", "Figaro:500:1:Hotdog");
        game.Run("tap UICanvas/menuButton", "tap GameLoader/Screens/MenuCanvas/managersButton", "tap " + Screen + "/MyManagersButton",
            "tap " + Item + "/assignManagerButton");
        // Both wallets are read just before the move; Figaro's is paid out and reset along with
        // Mustard's.
        long wallets = M(Manager.Name.Mustard).moneyBox + M(Manager.Name.Figaro).moneyBox;
        game.Run("tap " + SetBusiness + "/contentListPanel/ItemListSetBusiness(Clone)");

        Assert.Equal(wallets, Player.Balance);
        Assert.Equal(Manager.Name.Mustard, GameLoader.Instance.businesses[Business.Name.Hotdog].managerName);
        Assert.False(M(Manager.Name.Figaro).IsAttachedToBizz);
        Assert.Equal(0, M(Manager.Name.Figaro).moneyBox);
        Assert.False(GameLoader.Instance.businesses[Business.Name.CarPress].HasManager);
    }

    // ---- the wallet ----

    [Fact]
    public void AManagedBusinessFillsTheWalletToCapacityShowsFullWalletAndATapCollects()
    {
        // the car wash (second location) earns $490 every 4 s into Donut's $2.4K wallet
        TestGame game = Later(0, 0, "0:0 1:1", true, "Donut:1000:1:CarWash");
        game.Run("wait 4");
        // After the first wait the wallet holds 1980, still under the 2400 capacity, and no modal
        // is queued.
        Assert.Equal(1980, M(Manager.Name.Donut).moneyBox);
        Assert.Equal(0, GameLoader.Instance.modalsQueue.Count);

        game.Run("wait 4");
        // The next income would give 2470, so the wallet stops at its capacity of 2400 and the
        // full wallet modal appears.
        Assert.Equal(2400, M(Manager.Name.Donut).moneyBox);
        Assert.Contains("wallet at Car Wash is full", game.Show("GameLoader/ModalManager/FullWallet"));
        // Visiting moves focus to location 1, and four more seconds add nothing to the full
        // wallet.
        game.Run("tap GameLoader/ModalManager/FullWallet/visitButton", "wait 4");
        Assert.Equal(0, GameLoader.Instance.modalsQueue.Count);
        Assert.Equal(1, GameLoader.Instance.currentLocationFocus);
        Assert.Equal(2400, M(Manager.Name.Donut).moneyBox);
        // After the visit the car wash shows under Pool0, so pool names do not follow location
        // indices.
        const string carWash = "GameLoader/Locations/Pool0/Businesses/LocationUICanvas/UI1";
        Assert.Contains("Percents: 100%", game.Show(carWash + "/UIPanel/ManagerButton"));

        game.Run("tap " + carWash + "/MainButton");
        Assert.Equal(2400 + 490, Player.Balance); // the wallet, and the tap's own income: the full wallet had stopped the timer
        Assert.Equal(0, M(Manager.Name.Donut).moneyBox);
        Assert.Contains("Percents: 0.00%", game.Show(carWash + "/UIPanel/ManagerButton"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AWorkingManagersWalletPercentageRisesWhileTimePasses()
    {
        // Donut earns $2 every 3 s on Donuts into a $2.4K wallet
        TestGame game = Later(0, 0, "0:0 0:1", false, "Donut:0:1:Donuts");
        // Eleven seconds of $2 every 3 s give a few dollars, a fraction of a percent of 2400 that
        // the pattern accepts while "0.00%" does not.
        game.Run("wait 1");
        Assert.Contains("Percents: 0.00%", game.Show(ManagerButton(1)));
        game.Run("wait 10");
        Assert.Matches(@"Percents: 0\.[1-9]\d%", game.Show(ManagerButton(1)));
    }

    [Theory]
    [InlineData(1, 0, 25, 2, 2)]
    [InlineData(1, 1, 40, 3, 3)]
    [InlineData(2, 0, 25, 3, 3)]
    public void ABiggerWalletCostsGoldAndMultipliesTheCapacity(int purchased, int option, int cost, int nowPurchased, int factor)
    {
        // 50 gold; the theory rows pair each starting purchased count and option with its gold
        // cost and the new purchased count.
        TestGame game = Later(0, 50, "0:0 0:1", true, "Donut:0:" + purchased + ":Donuts");
        game.Run("tap UICanvas/menuButton", "tap GameLoader/Screens/MenuCanvas/managersButton", "tap " + Screen + "/MyManagersButton",
            "tap " + Item + "/buyWalletButton");
        // Options left are 3 minus the purchased count: 2 at purchased 1, 1 at purchased 2.
        Assert.Equal(3 - purchased, Host.Commands.Find(BuyWallet + "/contentListPanel").transform.childCount);
        TapNth(BuyWallet + "/contentListPanel", option, "BuyButton");

        Assert.Equal(50 - cost, Player.Gold);
        Assert.Equal(nowPurchased, M(Manager.Name.Donut).purchased);
        // Capacity is 2400 times the new purchased count, e.g. option 1 at purchased 1 costs 40
        // and gives 3 × 2400 = 7200.
        Assert.Equal(2400 * factor, M(Manager.Name.Donut).capacity);
        Assert.Equal(new[] { (int)ScreenName.Locations }, GameLoader.Instance.scenesStack.ToArray());
        Assert.Empty(Engine.Errors);

        // The new capacity is checked again after a reload of the saved game.
        game = game.Restart();
        Assert.Equal(2400 * factor, M(Manager.Name.Donut).capacity);
    }

    [Fact]
    public void TheWalletButtonOnTheBusinessSendsTooPoorAPlayerToTheBankAndHidesWhenTheWalletIsBiggest()
    {
        TestGame game = Later(0, 10, "0:0 0:1", true, "Donut:0:2:Donuts");
        game.Run("tap " + ManagerButton(1) + "/ManagerWallet");
        // The header shows the current capacity, 2 × 2400 = 4.8K.
        Assert.Contains("headerText_2:  $ 4.8K", game.Show(BuyWallet));
        // The one option costs 25 gold against 10 held, so the purchase fails and the bank opens
        // with no modal left queued.
        game.Run("tap " + BuyWallet + "/contentListPanel/ItemListBuyWallet(Clone)/BuyButton");
        Assert.Equal(2, M(Manager.Name.Donut).purchased);
        Assert.Equal(10, Player.Gold);
        Assert.NotNull(Host.Commands.Find("GameLoader/Screens/BankCanvas"));
        Assert.Equal(0, GameLoader.Instance.modalsQueue.Count);

        game = Later(0, 0, "0:0 0:1", true, "Donut:0:3:Donuts");
        game.Run("tap UICanvas/menuButton", "tap GameLoader/Screens/MenuCanvas/managersButton", "tap " + Screen + "/MyManagersButton");
        // At purchased 3 the wallet button is gone and the item shows 3 × 2400 = 7.2K.
        Assert.Null(Host.Commands.Find(Item + "/buyWalletButton"));
        Assert.Contains("walletSizeBigText: Wallet: $ 7.2K", game.Show(Item));
    }

    [Fact]
    public void TheManagersScreenTakesTapsAgainAfterItsWalletModalIsClosedOrAWalletBought()
    {
        TestGame game = Later(0, 50, "0:0 0:1", true, "Donut:0:1:Donuts");
        string[] open = { "tap UICanvas/menuButton", "tap GameLoader/Screens/MenuCanvas/managersButton", "tap " + Screen + "/MyManagersButton" };
        game.Run(open);
        // The modal is first closed, the tab switched back and forth, then a wallet is bought,
        // which closes the managers screen.
        game.Run("tap " + Item + "/buyWalletButton", "tap " + BuyWallet + "/closeButton", "tap " + Screen + "/AllManagersButton",
            "tap " + Screen + "/MyManagersButton", "tap " + Item + "/buyWalletButton", "tap " + BuyWallet + "/contentListPanel/ItemListBuyWallet(Clone)/BuyButton");
        game.Run(open);
        // Reopened, the screen shows 4.8K for purchased 2, and no tap since the start was refused.
        Assert.Contains("walletSizeText: Wallet: $ 4.8K", game.Show(Item));
        Assert.DoesNotContain("takes no taps", game.Output.ToString());
        Assert.Empty(Engine.Errors);
    }

    // Another modal up (the full wallet) leaves the screen taking taps: each tap on assign asks for a business once.
    [Fact]
    public void EachTapOnAssignUnderAnotherModalQueuesOneBusinessChoice()
    {
        TestGame game = Later(0, 0, "0:0 1:1", true, "Donut:1000:1:CarWash");
        // Eight seconds fill Donut's wallet, queuing the full wallet modal while the managers
        // screen is open.
        game.Run("tap UICanvas/menuButton", "tap GameLoader/Screens/MenuCanvas/managersButton", "tap " + Screen + "/MyManagersButton", "wait 8");
        Assert.Equal(ModalName.FullWallet, GameLoader.Instance.modalsQueue.First.Value);

        game.Run("tap " + Item + "/assignManagerButton", "tap " + Item + "/assignManagerButton", "tap " + Item + "/assignManagerButton");
        Assert.Equal(1 + 3, GameLoader.Instance.modalsQueue.Count); // the full wallet, then one business choice a tap
    }

    // ---- alerts ----

    [Fact]
    public void ABusinessShowsAnAlertWhileOneOfItsManagersIsAffordableAndNotOnceItHasOne()
    {
        TestGame game = Later(20, 0, "0:0 0:1 0:2");
        game.Run("wait 1");
        Func<int, bool> alert = b => Host.Commands.Find(ManagerButton(b) + "/AlertManager(Clone)") != null;
        // The balance is 20: only Donut's 8 is affordable.
        Assert.False(alert(0)); // Mustard: $50
        Assert.True(alert(1));  // Donut: $8
        Assert.False(alert(2)); // Sesame: $26

        game.Run("tap " + ManagerButton(1), "tap " + Item + "/buyBucksButton", "wait 3");
        // Once business 1 has a manager its alert goes, even though the player still has 12 bucks.
        Assert.False(alert(1));
        Assert.Empty(Engine.Errors);
    }

    // ---- the save ----

    [Fact]
    public void HiredManagersTheirBusinessesAndWalletsAreSaved()
    {
        TestGame game = Later(20, 0, "0:0 0:1");
        // Donut is hired on Donuts and works for four seconds so the wallet holds money before the
        // reload.
        game.Run("tap " + ManagerButton(1), "tap " + Item + "/buyBucksButton", "wait 4");
        long wallet = M(Manager.Name.Donut).moneyBox;
        Assert.True(wallet > 0);

        game = game.Restart();
        Assert.Equal(1, M(Manager.Name.Donut).purchased);
        Assert.Equal(Manager.Name.Donut, GameLoader.Instance.businesses[Business.Name.Donuts].managerName);
        // At least the earlier amount, as the wallet may fill further before and after the
        // restart.
        Assert.True(M(Manager.Name.Donut).moneyBox >= wallet);
        Assert.False(M(Manager.Name.Mustard).IsAttachedToBizz);
    }
}
