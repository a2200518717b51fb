using System.Linq;
using StandIn;
using Tapitalist;
using UnityEngine.Purchasing;
using Xunit;

public class BankTests
{
    private const string Bank = "GameLoader/Screens/BankCanvas/";

    [Fact]
    public void DoubledPackBoughtInTheFirstSellOutArrivesOnceAndEndsIt()
    {
        TestGame game = TestGame.InCity().Run("tap UICanvas/bankButton");
        game.Run("tap " + Bank + "goldSmall/discountObject1(Clone)/PurchaseButton");
        Assert.Equal(30, GameLoader.Instance.player.Gold);

        CodelessIAPStoreListener.PayNextPurchaseForTest();
        game.Run("tap " + Bank + "goldSmall/discountObject1(Clone)/PurchaseButton", "wait 0.1");
        Assert.Equal(30 + 720, GameLoader.Instance.player.Gold);
        Assert.False(DiscountController.instance.discountDict[Discount.DiscountType.startSellOut].isActive);
        Assert.NotNull(Host.Commands.Find(Bank + "goldSmall/buyButton"));
        Assert.Null(Host.Commands.Find(Bank + "goldSmall/discountObject1(Clone)"));

        game.Run("tap " + Bank + "goldMini/buyButton");
        Assert.Equal(750, GameLoader.Instance.player.Gold);
        Assert.Empty(Engine.Errors);
    }
}
