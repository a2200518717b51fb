/*
 * Scripted runs drive the game through the market and check the result on live game state. Each
 * Run takes commands such as "tap <object path>" and "wait <seconds>". The asserts then read
 * GameLoader.Instance, the shown object tree (Show, Host.Commands.Find) and Engine.Errors. The
 * path constants are joined into full object paths. MarketFromPizzeria is the shared way in: a tap
 * on the locked pizzeria, then its modal's market button. The tests cover cash and gold prices,
 * repeat buys of decor, and refusal for lack of money. They also cover how buying a trailer moves
 * the pizzeria through its opening conditions.
 */
using StandIn;
using Structures;
using Tapitalist;
using Xunit;

public class MarketTests
{
    /// <summary>
    /// Tapping this button opens one of several BuyBusinessModal variants, depending on what the
    /// pizzeria still needs. The tests below show modal 3 at first, modal 2 once its cash is paid,
    /// and modal 1 once only the opening is left.
    /// </summary>
    private const string Pizzeria = "GameLoader/Locations/Pool1/Businesses/LocationUICanvas/UI4/MainButton";
    private const string Modals = "GameLoader/ModalManager/";
    private const string Market = "GameLoader/Screens/MarketCanvas/";
    /// <summary>
    /// Item paths are built as Content plus "SectionPanel(Clone)[n]/StuffButton(Clone)[m]". A
    /// bracketed index picks one of several same-named clones.
    /// </summary>
    private const string Content = Market + "mainContentField/";

    // The locked pizzeria (it needs a trailer) and, from its modal, the market.
    private static TestGame MarketFromPizzeria(long balance, int gold)
    {
        // A one-second wait follows each tap, so the modal, and then the market screen, have
        // opened before the next command looks for them.
        return Saves.Start(balance, gold).Run("tap " + Pizzeria, "wait 1", "tap " + Modals + "BuyBusinessModal3/toMarketButton", "wait 1");
    }

    [Fact]
    public void LockedBusinessPaidInCashGetsItsTrailerInTheMarketAndStartsBuilding()
    {
        // With 1000 cash, the pay button on modal 3 moves the pizzeria on to modal 2, whose bubble
        // then asks for a trailer.
        TestGame game = Saves.Start(1000, 30).Run("tap " + Pizzeria, "wait 1", "tap " + Modals + "BuyBusinessModal3/payBacksButton", "wait 1");
        Assert.Contains("BuyBusinessModal2/bubble: To open this business, buy any trailer", game.Show(Modals + "BuyBusinessModal2"));

        // The second button of the first section is the trailer: its purchase is checked below as
        // stuff 1201.
        game.Run("tap " + Modals + "BuyBusinessModal2/toMarketButton", "wait 1", "tap " + Content + "SectionPanel(Clone)/StuffButton(Clone)[1]", "wait 1");

        Assert.Equal(Business.State.Building, GameLoader.Instance.businesses[Business.Name.Pizzeria].state);
        Assert.Equal(PurchseStatus.purchased, GameLoader.Instance.stuff[1201].purchased);
        // Two separate charges must both have landed: 1000 − 140 − 70 = 790.
        Assert.Equal(1000 - 140 - 70, GameLoader.Instance.player.Balance);
        // Once bought, the item no longer shows its "$ 70" price in the section.
        Assert.DoesNotContain("$ 70", game.Show(Content + "SectionPanel(Clone)"));
        Assert.Empty(Engine.Errors);
        // Restart reloads from the saved files, so this second check proves the trailer purchase
        // was written to the save, not only held in memory.
        game.Restart();
        Assert.Equal(PurchseStatus.purchased, GameLoader.Instance.stuff[1201].purchased);
    }

    [Theory]
    [InlineData("estateButton", "SectionPanel(Clone)[3]/StuffButton(Clone)", 0, 22, 0, PurchseStatus.purchased, 0)]
    [InlineData("estateButton", "SectionPanel(Clone)[3]/StuffButton(Clone)[2]", 2, 0, 15, PurchseStatus.purchased, 0)]
    [InlineData("decorButton", "SectionPanel(Clone)/StuffButton(Clone)", 600, 0, 5, PurchseStatus.available, 1)]
    [InlineData("tilesButton", "SectionPanel(Clone)/StuffButton(Clone)[1]", 703, 10, 0, PurchseStatus.purchased, 0)]
    public void StuffIsBoughtForItsPriceInBucksOrGold(string category, string button, int id, long bucks, int gold, PurchseStatus status, int quantity)
    {
        // The category tab is tapped first so that the later button path resolves inside that
        // category's content. Only the buy is followed by a wait.
        MarketFromPizzeria(1000, 30).Run("tap " + Market + category, "tap " + Content + button, "wait 1");

        // Row by row: id 0 costs 22 cash (1000 → 978); id 2 costs 15 gold (30 → 15); decor 600
        // costs 5 gold and stays available, quantity 1; tile 703 costs 10 cash.
        Assert.Equal(1000 - bucks, GameLoader.Instance.player.Balance);
        Assert.Equal(30 - gold, GameLoader.Instance.player.Gold);
        Assert.Equal(status, GameLoader.Instance.stuff[id].purchased);
        Assert.Equal(quantity, GameLoader.Instance.stuff[id].quantity);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void DecorStaysOnSaleAndEachBuyAddsOne()
    {
        string decor = Content + "SectionPanel(Clone)/StuffButton(Clone)";
        // A zero balance shows that decor needs no cash. Two buys at 5 gold each take gold from 30
        // to 20 and leave quantity 2.
        MarketFromPizzeria(0, 30).Run("tap " + Market + "decorButton", "tap " + decor, "wait 1", "tap " + decor, "wait 1");

        Assert.Equal(2, GameLoader.Instance.stuff[600].quantity);
        Assert.Equal(20, GameLoader.Instance.player.Gold);
    }

    [Theory]
    [InlineData(10, 30, "SectionPanel(Clone)[3]/StuffButton(Clone)", 0, ScreenName.Market)]
    [InlineData(1000, 3, "SectionPanel(Clone)[3]/StuffButton(Clone)[2]", 2, ScreenName.Bank)]
    public void TooLittleMoneyLeavesItUnboughtAndTooLittleGoldOpensTheBank(long balance, int gold, string button, int id, ScreenName screen)
    {
        // First row: 10 cash cannot pay the 22 for id 0, so the button takes no tap and the market
        // stays on top. Second row: 3 gold cannot pay the 15 for id 2, so the tap goes through and
        // the bank screen is pushed.
        TestGame game = MarketFromPizzeria(balance, gold).Run("tap " + Content + button, "wait 1");

        Assert.Equal(PurchseStatus.available, GameLoader.Instance.stuff[id].purchased);
        Assert.Equal(balance, GameLoader.Instance.player.Balance);
        Assert.Equal(gold, GameLoader.Instance.player.Gold);
        // scenesStack holds screens as ints, so the enum is cast before comparing with the top of
        // the stack.
        Assert.Equal((int)screen, GameLoader.Instance.scenesStack.Peek());
        if (screen == ScreenName.Market)
            Assert.Contains("is not interactable", game.Output.ToString());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void StuffBoughtBeforeTheCashConditionShowsTheSecondConditionAndThenOnlyTheOpeningIsLeft()
    {
        // Here the trailer is bought straight from the market, without the cash step from modal 3.
        // That opens the second-condition modal, and the pizzeria stays NotActive.
        TestGame game = MarketFromPizzeria(1000, 30).Run("tap " + Content + "SectionPanel(Clone)/StuffButton(Clone)[1]", "wait 1");

        Assert.NotNull(Host.Commands.Find(Modals + "secondConditionalModal"));
        Assert.Equal(Business.State.NotActive, GameLoader.Instance.businesses[Business.Name.Pizzeria].state);

        // Closing that modal leaves the player info screen showing. Its back button returns to the
        // location, where the pizzeria's tap now opens modal 1.
        game.Run("tap " + Modals + "secondConditionalModal/CloseButton", "tap GameLoader/Screens/PlayerInfoScreen/backButton", "wait 1", "tap " + Pizzeria, "wait 1");
        Assert.NotNull(Host.Commands.Find(Modals + "BuyBusinessModal1"));
        Assert.Empty(Engine.Errors);
    }

    // The trailer and a tile fly to the home button together: the trailer's landing still counts as a trailer.
    [Fact]
    public void ATrailerBoughtWithATileRightAfterItStillShowsTheSecondCondition()
    {
        // No wait separates the trailer buy from the tab switch and the tile buy, so both
        // purchases are in progress at the same time.
        MarketFromPizzeria(1000, 30).Run("tap " + Content + "SectionPanel(Clone)/StuffButton(Clone)[1]", "tap " + Market + "tilesButton",
            "tap " + Content + "SectionPanel(Clone)/StuffButton(Clone)[1]", "wait 1");

        // The tile is bought as well, and the trailer's condition modal still appears despite the
        // overlap.
        Assert.Equal(PurchseStatus.purchased, GameLoader.Instance.stuff[703].purchased);
        Assert.NotNull(Host.Commands.Find(Modals + "secondConditionalModal"));
    }
}
