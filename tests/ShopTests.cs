/*
 * Checks the shop scene reached from the stage or planet menu. With no paid store, product buttons
 * report failure through Purchaser.PurchaseFinished and change no saved data. Buy calls
 * ProcessPurchase with a product built in the test, which applies a completed purchase without a
 * store.
 */
using UnityEngine.Purchasing;
using Xunit;

public class ShopTests : GameTest
{
    private static void Buy(string id)
    {
        Find<Purchaser>().ProcessPurchase(new PurchaseEventArgs(new Product(new ProductDefinition(id, ProductType.NonConsumable))));
    }

    [Fact]
    public void TheUnpaidStoreRefusesEachProductAndBackReturnsToTheStageMenu()
    {
        // 1182 622 opens the shop.
        Run("click 640 360", "click 200 240", "click 1182 622");
        Assert.Equal("shop", Scene);
        Assert.Contains("button [320 144 640x72] Remove ads \n", Shown);
        Purchaser purchaser = Find<Purchaser>();
        int failures = 0;
        purchaser.PurchaseFinished += (success, text) => { if (!success) { failures++; } };
        // Four rows are clicked and three report failure. The store's status text is then shown.
        foreach (string button in new[] { "click 640 180", "click 640 276", "click 640 372", "click 640 468" })
        {
            Run(button);
        }
        Assert.Equal(3, failures);
        Assert.Contains("label [320 528 640x72] PurchasingUnavailable", Shown);
        Assert.Equal((false, 0, false), (Saved.HasRemovedAds, Saved.AddedCoins, Saved.HasUnlockedLevels));
        // Back returns to the menu the shop was opened from, here the stage menu.
        Run("click 84 84");
        Assert.Equal("stageMenu", Scene);
    }

    [Fact]
    public void ACompletedPurchaseAppliesItsProduct()
    {
        Run("click 640 360", "click 1182 622");
        Buy("removeads");
        Assert.Equal((true, 0, false), (Saved.HasRemovedAds, Saved.AddedCoins, Saved.HasUnlockedLevels));
        Run("wait 1");
        Assert.Contains("Thank you for the purchase", Shown);
        Saved.HasRemovedAds = false;
        // HasRemovedAds is cleared before each later buy, and each product sets it again besides
        // its own effect of 20 coins or unlocked levels.
        Buy("buycoins");
        Assert.Equal((true, 20, false), (Saved.HasRemovedAds, Saved.AddedCoins, Saved.HasUnlockedLevels));
        Saved.HasRemovedAds = false;
        Buy("unlocklevels");
        Assert.Equal((true, 20, true), (Saved.HasRemovedAds, Saved.AddedCoins, Saved.HasUnlockedLevels));
        Run("click 84 84");
        // The 20 coins show as the badge total, and unlocked levels open Titan.
        Assert.Equal("planetMenu", Scene);
        Assert.Contains("label [1164 12 60x32] 20", Shown);
        Assert.True(Find<PlanetMenu>().IsTitanEnabled);
    }

    [Fact]
    public void TheShopOpenedASecondTimeStillShowsTheStoresAnswer()
    {
        // After reopening the shop, clicking a product still shows the store's status line.
        Run("click 640 360", "click 1182 622", "click 84 84", "click 1182 622", "click 640 180");
        Assert.Equal("shop", Scene);
        Assert.Contains("label [320 528 640x72] PurchasingUnavailable", Shown);
    }
}
