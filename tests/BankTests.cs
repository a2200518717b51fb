/*
 * Tests the bank's gold packs and the sell-out offers by driving a game with host commands such as
 * tap and wait. The checks cover the player's gold, the discounts held by DiscountController and
 * SellOutController, and which objects Host.Commands can still find. A store purchase goes through
 * only when CodelessIAPStoreListener.PayNextPurchaseForTest is called just before the tap;
 * otherwise the record shows it failed. RestartWithSave is how a test changes saved state: it
 * quits, edits the save on disk and starts again on the same folder. Gold is written as 30 plus
 * the grant, 30 being what the city starts with.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using StandIn;
using Tapitalist;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class BankTests
{
    private const string Bank = "GameLoader/Screens/BankCanvas/";
    private const string SellOut = "GameLoader/ModalManager/SellOutModal/";

    /// <summary>
    /// Read through DiscountController.instance on every use, so after a restart it gives whatever
    /// discount the new controller holds.
    /// </summary>
    private static Discount FirstSellOut
    {
        get { return DiscountController.instance.discountDict[Discount.DiscountType.startSellOut]; }
    }

    // Quits, lets the save be changed as chosen, and starts again on it.
    private static TestGame RestartWithSave(TestGame game, Action<JsonNode> change)
    {
        game.Run("quit");
        Saves.GameLevels(game.Folder, change);
        return new TestGame(game.Folder).Run("wait 1");
    }

    // Past the tutorial, the first street's six businesses open, no offline earnings: six upgrades out of reach.
    private static TestGame CityOfSixBusinesses()
    {
        return RestartWithSave(TestGame.InCity(), save =>
        {
            save["tutorialStep"] = (int)TutorialManager.TutorialStep.Finished;
            save["lastSeen"] = DateTimeOffset.Now.AddDays(1).ToUnixTimeSeconds();
            save["gameLevels"][0]["activatedBusinesses"] = 6;
            foreach (JsonNode business in save["gameLevels"][0]["businesses"].AsArray())
                business["state"] = (int)Business.State.Level1;
        });
    }

    [Fact]
    public void GoldPackIsGrantedOnlyWhenTheStorePaysAndOnceAfterALaterStart()
    {
        TestGame game = TestGame.InCity().Run("tap UICanvas/bankButton");
        // No payment is arranged before this tap, so the store refuses it and the gold stays at
        // 30.
        game.Run("tap " + Bank + "goldSmall/discountObject1(Clone)/PurchaseButton");
        Assert.Equal(30, GameLoader.Instance.player.Gold);
        Assert.Contains("purchase: ru.torvibex.fingame.gold360 -> failed (not paid)", Engine.Records);

        // Moving the sell-out's saved end an hour into the past ends it (the theory's -1 case), so
        // the bank shows its usual packs with plain buy buttons.
        game = RestartWithSave(game, save => save["firstSellOutEndTime"] = DateTime.Now.AddHours(-1).ToString()).Run("tap UICanvas/bankButton");
        Assert.Contains(Bank + "goldMini/buyButton/goldText: +70 gold", game.Show(Bank));
        CodelessIAPStoreListener.PayNextPurchaseForTest();
        game.Run("tap " + Bank + "goldMini/buyButton");
        Assert.Equal(30 + 70, GameLoader.Instance.player.Gold);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void FirstSellOutDoublesThePacksUntilOneIsBoughtAndItsEndTimeIsSaved()
    {
        // Tapping the offer icon opens the bank with the sell-out running: the big pack shows its
        // discounted amount and its usual buy button is hidden.
        TestGame game = TestGame.InCity().Run("tap UICanvas/offerPanelTransform/firstSellOutUI(Clone)");
        Assert.Contains(Bank + "goldBig/discountObject1(Clone)/NewAmount: 7000", game.Show(Bank));
        Assert.Null(Host.Commands.Find(Bank + "goldBig/buyButton"));
        DateTime end = FirstSellOut.GetEndTime();
        // The sell-out lasts a day from when it is first opened; the range allows for the time the
        // test itself takes.
        Assert.InRange((end - DateTime.Now).TotalHours, 23.9, 24);

        game = game.Restart();
        Assert.True(FirstSellOut.isActive);
        // Compared as strings because the end is saved as text, which keeps only the precision of
        // DateTime.ToString.
        Assert.Equal(end.ToString(), FirstSellOut.GetEndTime().ToString());

        game.Run("tap UICanvas/bankButton");
        CodelessIAPStoreListener.PayNextPurchaseForTest();
        game.Run("tap " + Bank + "goldSmall/discountObject1(Clone)/PurchaseButton", "wait 0.1");
        // While the sell-out runs the small pack grants 720 gold; buying it ends the sell-out,
        // removes its discount object and brings back the plain buy button.
        Assert.Equal(30 + 720, GameLoader.Instance.player.Gold);
        Assert.False(FirstSellOut.isActive);
        Assert.NotNull(Host.Commands.Find(Bank + "goldSmall/buyButton"));
        Assert.Null(Host.Commands.Find(Bank + "goldSmall/discountObject1(Clone)"));
        game.Run("tap " + Bank + "backButton");
        Assert.Null(Host.Commands.Find("UICanvas/offerPanelTransform/firstSellOutUI(Clone)"));
        Assert.Empty(Engine.Errors);
    }

    // A bank made again (as a scene made again holds a new one) grants a paid pack once, and the old one, gone, is not
    // touched when the sell-out ends.
    [Fact]
    public void ABankMadeAgainGrantsAPaidPackOnceAndTheOldOneIsLeftAlone()
    {
        TestGame game = TestGame.InCity().Run("tap UICanvas/bankButton", "tap " + Bank + "backButton");
        GameObject old = GameLoader.Instance.scenesArray[(int)ScreenName.Bank];
        // Taken before the old bank is destroyed, so the last checks can see the sell-out's end
        // did not switch this header on.
        GameObject usual = old.transform.Find("Header/usualHeader").gameObject;
        GameLoader.Instance.scenesArray[(int)ScreenName.Bank] = UnityEngine.Object.Instantiate(old, old.transform.parent);
        UnityEngine.Object.Destroy(old);
        game.Run("wait 0.1", "tap UICanvas/bankButton");
        CodelessIAPStoreListener.PayNextPurchaseForTest();
        // [1]: the pack the new bank made; the copy of the old one's pack has no store answer wired
        game.Run("tap " + Bank + "goldSmall/discountObject1(Clone)[1]/PurchaseButton", "wait 0.1");
        Assert.Equal(30 + 720, GameLoader.Instance.player.Gold);
        Assert.False(FirstSellOut.isActive);
        Assert.False(usual.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    // The saved end of a sell-out that ran: kept if near, cut to a day if far, over if past, and offered again for a
    // day once it has been over for more than four days.
    [Theory]
    [InlineData(2, true, 2)]
    [InlineData(24 * 3, true, 24)]
    [InlineData(-1, false, -1)]
    [InlineData(-24 * 5, true, 24)]
    public void SavedEndOfTheFirstSellOutDecidesItOnTheNextStart(int hoursFromNow, bool active, int endHoursFromNow)
    {
        RestartWithSave(TestGame.InCity(), save => save["firstSellOutEndTime"] = DateTime.Now.AddHours(hoursFromNow).ToString());
        Assert.Equal(active, FirstSellOut.isActive);
        // The 0.1-hour margin covers the time between writing the save and this check.
        Assert.InRange((FirstSellOut.GetEndTime() - DateTime.Now).TotalHours, endHoursFromNow - 0.1, endHoursFromNow + 0.1);
        Assert.Equal(active, Host.Commands.Find("UICanvas/offerPanelTransform/firstSellOutUI(Clone)") != null);
    }

    // Six businesses whose upgrades the player can't afford: the develop sell-out, the light one until one was bought.
    [Theory]
    [InlineData(0, 220, 2)]
    [InlineData(1, 410, 5)]
    public void DevelopSellOutIsOfferedWhenUpgradesAreOutOfReachAndPaysGoldAndBoosters(int bought, int gold, int boosters)
    {
        TestGame game = CityOfSixBusinesses();
        // int_develop counts develop sell-outs bought, and its value chooses the offer: none
        // bought gives 220 gold and 2 boosters, one bought gives 410 gold and 5.
        PlayerPrefs.SetInt("int_develop", bought);
        SellOutController.instance.CheckDevelopEvent();
        Assert.Contains(SellOut + "goldCountText: " + gold, game.Show(SellOut));
        Assert.Contains(SellOut + "boosterCount: " + boosters, game.Show(SellOut));

        // No payment is arranged for this first tap, so the store refuses it and the modal stays
        // open.
        game.Run("tap " + SellOut + "buyBtn");
        Assert.NotNull(Host.Commands.Find(SellOut));
        CodelessIAPStoreListener.PayNextPurchaseForTest();
        game.Run("tap " + SellOut + "buyBtn");
        Assert.Null(Host.Commands.Find(SellOut));
        Assert.Equal(30 + gold, GameLoader.Instance.player.Gold);
        Assert.Equal(boosters, GameLoader.Instance.booster300Percents.Count);
        Assert.Equal(bought + 1, PlayerPrefs.GetInt("int_develop"));

        // Clearing the shown flag takes that guard away, so the modal's absence below does not
        // come from it.
        SellOutController.instance.isDevelopEventShown = false;
        SellOutController.instance.CheckDevelopEvent();
        Assert.Null(Host.Commands.Find(SellOut));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ClosedSellOutIsNotOfferedAgainUntilTheAppComesBack()
    {
        TestGame game = CityOfSixBusinesses();
        SellOutController.instance.CheckDevelopEvent();
        game.Run("tap " + SellOut + "closeButton");
        // Closing leaves no sell-out current; unlike the develop test, isDevelopEventShown is not
        // cleared before the second check.
        Assert.Equal(SellOutController.TypesOfSellOut.none, SellOutController.instance.currentSellOut);
        SellOutController.instance.CheckDevelopEvent();
        Assert.Null(Host.Commands.Find(SellOut));
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData("closeButton", false)]
    [InlineData("proceedToBankButton", true)]
    public void DiscountRetryGoesToTheBankOrCloses(string button, bool toBank)
    {
        TestGame game = TestGame.InCity();
        new GameObject("DiscountRetry").AddComponent<DiscountRetry>();
        game.Run("wait 0.1", "tap DiscountRetry/" + button, "wait 0.1");
        // Either button destroys the object; only the proceed button also opens the bank.
        Assert.Null(GameObject.Find("DiscountRetry"));
        Assert.Equal(toBank, Host.Commands.Find("GameLoader/Screens/BankCanvas") != null);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ApologyIsNotedAndLeadsToTheBank()
    {
        TestGame game = TestGame.InCity();
        GameLoader.Instance.ShowModal(ModalName.ApologyModal);
        game.Run("wait 0.1");
        Assert.Contains("We have left a little gift for you in the bank.", game.Show("GameLoader/ModalManager/ApologyModal"));
        // Showing the modal is enough to store this flag, before any button is tapped.
        Assert.Equal(1, PlayerPrefs.GetInt(ApologyModal.APOLOGY_SAVE_NAME));
        game.Run("tap GameLoader/ModalManager/ApologyModal/mainBody(Clone)/bankBtn");
        Assert.Null(Host.Commands.Find("GameLoader/ModalManager/ApologyModal"));
        Assert.NotNull(Host.Commands.Find("GameLoader/Screens/BankCanvas"));
        Assert.False(GameLoader.Instance.modalsQueue.Contains(ModalName.ApologyModal));
        Assert.Empty(Engine.Errors);
    }
}
