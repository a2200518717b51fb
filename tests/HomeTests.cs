/*
 * Tests building at home: placing bought stuff from the footer, then moving, removing and selling
 * it, laying and erasing tiles, visiting the uncle's homestead and going back to the city. Each
 * test starts from a save made by AtHome and acts through host taps, holds and drags. The checks
 * cover GameLoader.Instance.stuff, which holds each item's purchase status and grid positions, and
 * the scene objects, which are named by item id. GridController turns grid Positions into world
 * positions.
 */
using System.Linq;
using StandIn;
using Structures;
using Tapitalist;
using UnityEngine;
using Xunit;

public class HomeTests
{
    private const string Panel = "UICanvas/ConfirmPanel/";
    /// <summary>
    /// Where a building placed from the footer goes when the cell is free, and the house's cell in
    /// most tests.
    /// </summary>
    private static readonly Position Center = new Position(34, 17);

    // At home, with a house (0), a trailer (1201) and road tiles (703) bought; the house placed at the cells given.
    private static TestGame AtHome(params string[] house)
    {
        // 801 is the bush item the bush test lays; the $1000 start shows in the sell test's 1035.
        return Saves.Start(1000, 30, f =>
        {
            // Given cells, the house starts placed there; given none, it waits in the footer as
            // bought.
            Saves.Stuff(f, 0, house.Length > 0 ? PurchseStatus.placed : PurchseStatus.purchased, house);
            Saves.Stuff(f, 1201, PurchseStatus.purchased);
            Saves.Stuff(f, 703, PurchseStatus.purchased);
            Saves.Stuff(f, 801, PurchseStatus.purchased);
        }).Lines(Saves.Home);
    }

    private static Vector3 At(Position cell)
    {
        return GridController.GetWorldPosition(cell);
    }

    [Fact]
    public void BoughtBuildingIsPlacedFromTheFooterConfirmedAndStandsThereAfterARestart()
    {
        TestGame game = AtHome().Run("tap " + Saves.Cells + "Cell0", "wait 1");
        Assert.NotNull(Host.Commands.Find(Panel + "ConfirmButton"));
        // Cancel is disabled while a new building is placed, and the uncle button is hidden until
        // the placement ends.
        Assert.False(Host.Commands.Find(Panel + "CancelButton").GetComponent<UnityEngine.UI.Button>().interactable);
        Assert.Null(Host.Commands.Find("UICanvas/uncleButton"));

        game.Run("tap " + Panel + "ConfirmButton", "wait 1");

        Assert.Equal(PurchseStatus.placed, GameLoader.Instance.stuff[0].purchased);
        Assert.Equal(new[] { Center }, GameLoader.Instance.stuff[0].position);
        Assert.Null(Host.Commands.Find(Saves.Cells + "Cell0"));
        Assert.NotNull(Host.Commands.Find("UICanvas/uncleButton"));
        game.Restart().Lines(Saves.Home);
        Assert.Equal(At(Center), Host.Commands.Find("0").transform.position);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void LongPressSelectsAPlacedBuildingThatMovesWithTheFingerAndCancelPutsItBack()
    {
        // A long press selects the placed house; unlike a new placement, Cancel is then enabled.
        TestGame game = AtHome("34,17").Run("hold 0 1");
        Assert.True(Host.Commands.Find(Panel + "CancelButton").GetComponent<UnityEngine.UI.Button>().interactable);

        // This drag moves the house two cells along I, from (34,17) to (36,17).
        game.Run("drag 540 960 732 1056");
        Assert.Equal(At(new Position(36, 17)), Host.Commands.Find("0").transform.position);
        // Cancel puts it back where it was; the second round confirms the move, and the new cell
        // is what is kept.
        game.Run("tap " + Panel + "CancelButton", "wait 1");
        Assert.Equal(At(Center), Host.Commands.Find("0").transform.position);

        game.Run("hold 0 1", "drag 540 960 732 1056", "tap " + Panel + "ConfirmButton", "wait 1");
        Assert.Equal(new[] { new Position(36, 17) }, GameLoader.Instance.stuff[0].position);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void RemoveTakesAPlacedBuildingBackToTheFooterAndItsTreasureWaitsAgain()
    {
        TestGame game = AtHome("34,17").Run("hold 0 1", "tap " + Panel + "RemoveButton", "wait 1");

        Assert.Null(Host.Commands.Find("0"));
        Assert.Equal(PurchseStatus.purchased, GameLoader.Instance.stuff[0].purchased);
        Assert.Empty(GameLoader.Instance.stuff[0].position);
        Assert.Equal(Treasure.TreasureState.Waiting, GameLoader.Instance.stuffTreasures[0].State);
        game.Run("tap UICanvas/Stuff Scroll View/MenuButton");
        Assert.NotNull(Host.Commands.Find(Saves.Cells + "Cell0"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void NewBuildingGoesToTheNearestFreeCellAndTheOneLowerOnScreenIsDrawnInFront()
    {
        AtHome("34,17").Run("tap " + Saves.Cells + "Cell1201", "wait 1", "tap " + Panel + "ConfirmButton", "wait 1");

        Position trailer = GameLoader.Instance.stuff[1201].position.Single();
        Assert.NotEqual(Center, trailer);
        // The trailer goes to a free cell next to Center, which the house already holds.
        Assert.True(System.Math.Abs(trailer.I - Center.I) <= 1 && System.Math.Abs(trailer.J - Center.J) <= 1);
        int house = Host.Commands.Find("0/Sprites/House").GetComponent<SpriteRenderer>().sortingOrder;
        int other = Host.Commands.Find("1201/Sprites/House").GetComponent<SpriteRenderer>().sortingOrder;
        // The building lower on screen (smaller y) gets the higher sortingOrder, so it is drawn in
        // front.
        Assert.Equal(At(Center).y < At(trailer).y, house > other);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TilesAreLaidAlongTheFingerErasedWithTheEraserAndCancelLaysNone()
    {
        // One horizontal drag lays three road tiles, from (34,15) to (38,17).
        TestGame game = AtHome().Run("tap " + Saves.Cells + "Cell703", "drag 540 1152 924 1152", "tap " + Panel + "ConfirmButton", "wait 1");
        Assert.Equal(3, GameLoader.Instance.stuff[703].position.Count);
        Assert.Contains(new Position(34, 15), GameLoader.Instance.stuff[703].position);
        Assert.Contains(new Position(38, 17), GameLoader.Instance.stuff[703].position);

        // The eraser (701), dragged over the first part, takes those tiles away and leaves only
        // (38,17).
        game.Run("tap " + Saves.Cells + "Cell701", "drag 540 1152 732 1152", "tap " + Panel + "ConfirmButton", "wait 1");
        Assert.Equal(new[] { new Position(38, 17) }, GameLoader.Instance.stuff[703].position);

        // Remove while laying drops the tiles being laid, so one tile remains before and after a
        // restart.
        game.Run("tap " + Saves.Cells + "Cell703", "drag 540 960 540 768", "tap " + Panel + "RemoveButton", "wait 1");
        Assert.Single(GameLoader.Instance.stuff[703].position);
        Assert.Single(Object.FindObjectsOfType<TileBehaviour>());
        game.Restart().Lines(Saves.Home);
        Assert.Single(Object.FindObjectsOfType<TileBehaviour>());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void BushesAreNotLaidNextToABuilding()
    {
        AtHome("34,17").Run("tap " + Saves.Cells + "Cell801", "drag 540 960 540 1152", "tap " + Panel + "ConfirmButton", "wait 1");

        Assert.Equal(new[] { new Position(34, 15) }, GameLoader.Instance.stuff[801].position);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void SoldBuildingPaysHalfItsPriceAndGoesBackToTheMarket()
    {
        TestGame game = AtHome().Run("tap " + Saves.Cells + "Cell1201/SellButton", "wait 1");
        // The offer is half of 70, the price the market shows again once the item is sold; the
        // city UI is hidden while the modal is up.
        Assert.Contains("SellStuff/bubbleText: Sell this item for $35?", game.Show("GameLoader/ModalManager"));
        Assert.Null(Host.Commands.Find("UICanvas"));

        game.Run("tap GameLoader/ModalManager/SellStuff/sellButton", "wait 1");

        Assert.Equal(1035, GameLoader.Instance.player.Balance);
        Assert.Equal(PurchseStatus.available, GameLoader.Instance.stuff[1201].purchased);
        Assert.Null(Host.Commands.Find(Saves.Cells + "Cell1201"));
        Assert.Contains(GameLoader.Instance.scenesArray[(int)ScreenName.Market].GetComponentsInChildren<StuffButtonBehaviour>(true), b => b.GetPrice() == 70);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void UnclesHomesteadShowsHisStuffInsteadOfOursUntilBack()
    {
        TestGame game = AtHome("34,17").Run("tap UICanvas/uncleButton", "wait 1");

        Assert.Null(Host.Commands.Find("0"));
        Assert.Null(Host.Commands.Find("UICanvas/Stuff Scroll View"));
        // The uncle's buildings come as clones, his house at (30,15) and two of item 600, while
        // ours and the footer are hidden.
        Assert.Equal(At(new Position(30, 15)), Host.Commands.Find("2(Clone)").transform.position);
        Assert.Equal(2, Engine.Roots.Count(r => r.name == "600(Clone)"));
        Assert.Contains("UICanvas/locationName: Uncle's Home", game.Show("UICanvas"));

        game.Run("tap UICanvas/backToLocation", "wait 1");
        Assert.NotNull(Host.Commands.Find("0"));
        Assert.Null(Host.Commands.Find("2(Clone)"));
        Assert.Contains("UICanvas/locationName: My Home", game.Show("UICanvas"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void BackButtonReturnsToTheCity()
    {
        AtHome().Run("tap UICanvas/footerBackButton", "wait 1");

        // Leaving home destroys the HomeManager and puts the Locations screen back on top of the
        // stack.
        Assert.True(HomeManager.Instance == null);
        Assert.Equal((int)ScreenName.Locations, GameLoader.Instance.scenesStack.Peek());
        Assert.NotNull(Host.Commands.Find("UICanvas/homeLocationButton"));
        Assert.NotNull(Host.Commands.Find("GameLoader/Locations"));
        Assert.Empty(Engine.Errors);
    }
}
