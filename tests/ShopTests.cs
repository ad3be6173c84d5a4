// The shop with tokens, in-app purchases (the store stand-in pays only through the test's own PayForTest),
// and ads through the Heyzap stand-in.
using System;
using System.Linq;
using Heyzap;
using Prime31;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test boots a Player, drives the UI with clicks and waits, and then checks the screen text,
/// the printed log and SaveDataScript. xUnit creates a new instance for each test and disposes it
/// afterwards, so the constructor and Dispose wrap every test.
/// </summary>
public class ShopTests : IDisposable
{
    public ShopTests()
    {
        // Resetting at the start as well as in Dispose means a test does not rely on the previous
        // test having been disposed.
        Dispose();
    }

    // the store and the ad service outlive a boot: nothing owned, unpaid, no ad left showing
    public void Dispose()
    {
        GoogleIAB.Reset();
        HeyzapAds.Reset();
    }

    /// <summary>
    /// Finds a shop entry by its label text. FindObjectsOfType returns only active objects, and
    /// Single throws unless exactly one item has that name, so call this only after ShopButton has
    /// been clicked and the shop has had time to appear.
    /// </summary>
    static ShopItemScript Item(string name)
    {
        return UnityEngine.Object.FindObjectsOfType<ShopItemScript>().Single(i => i.itemNameLabel.text == name);
    }

    [Fact]
    public void BuysAnOutfitAfterConfirmingAndWearsItOnTheTitle()
    {
        // Starting with 300 tokens, the confirmed 100-token swap for Red Vest leaves the 200
        // checked below.
        using (Player player = Player.WithTokens(300))
        {
            player.Do("click ShopButton", "wait 2", "click Red Vest", "wait 1");
            Assert.Contains("label AlertDescriptionLabel: Do you want to swap 100 tokens for this item?", player.Screen());
            player.Do("click TickButton", "wait 3");
            string screen = player.Screen();
            Assert.Contains("panels: TitlePanel", screen);
            Assert.Contains("label TokenLabel: 200", screen);
            // The purchase saves shopitem3 as the active item and also dresses the runner in
            // OutfitTexture3. Passing true to GetComponentInChildren makes it search inactive
            // children too.
            Assert.Equal("shopitem3", SaveDataScript.instance.GetActiveItem());
            Assert.Equal("OutfitTexture3", GameSceneScript.instance.playerRunner.GetComponentInChildren<SkinnedMeshRenderer>(true).material.mainTexture.name);
            Assert.Empty(EngineHost.exceptions);
        }
    }

    [Fact]
    public void TheStoreRefusesUnpaidPurchasesAndNothingIsGranted()
    {
        using (Player player = new Player())
        {
            // Without PayForTest(true) the store declines both money items, NoAdsButton and Gold
            // Kit. The test then expects no no-ads flag, no outfit pack, no tokens, and the no-ads
            // button still on screen.
            player.Do("click ShopButton", "wait 2", "click NoAdsButton", "wait 1", "click Gold Kit", "wait 1");
            Assert.True(player.Printed("[store] purchase noads: declined"));
            Assert.True(player.Printed("[store] purchase outfitpack: declined"));
            Assert.False(SaveDataScript.instance.GetNoAds());
            Assert.False(SaveDataScript.instance.GetIAPPurchaseItem("outfitpack"));
            Assert.Equal(0, SaveDataScript.instance.GetTokens());
            Assert.Contains("NoAdsButton,", player.Screen());
            Assert.Empty(EngineHost.exceptions);
        }
    }

    [Fact]
    public void VideoForTokensAtLevelEndAndAnInterstitialAfterTheInterval()
    {
        using (Player player = new Player())
        {
            // the configured interval: a video offered every AdInterval plays, an interstitial one play later
            DramemexConfigControllerScript.instance.defaultAdInterval = 1;
            // The counters are reset after the interval is set to 1, so counting for this level
            // starts under the new value.
            GameControllerScript.instance.ResetAdIntervalCounters();
            player.PlayToLevelEnd();
            Assert.True(player.Printed("[ads] show banner (bottom)"));
            int tokens = SaveDataScript.instance.GetTokens();
            player.Do("click VideoButton", "wait 3");
            Assert.True(player.Printed("[ads] show incentivized"));
            // The video adds exactly 20 tokens, so the check is relative to the count read after
            // the level ended rather than a fixed total.
            Assert.Equal(tokens + 20, SaveDataScript.instance.GetTokens());
            player.Do("click LevelEndTitleButton", "wait 3");
            // After the first level end the return to the title shows no interstitial. Only after
            // the second level end does one show and then hide.
            Assert.False(player.Printed("[ads] show interstitial"));
            player.PlayToLevelEnd();
            player.Do("click LevelEndTitleButton", "wait 3");
            Assert.True(player.Printed("[ads] show interstitial"));
            Assert.True(player.Printed("[ads] hide interstitial"));
            Assert.Empty(EngineHost.exceptions);
        }
    }

    [Fact]
    public void ShopItemsAreOwnedLockedOrAffordableAndTheTitleAlertsWhatCanBeBought()
    {
        // 120 tokens are enough for the 50-token Blue Vest but not for Green Vest. Buying the vest
        // leaves 120 − 50 = 70, which is the value checked below.
        using (Player player = Player.WithTokens(120))
        {
            // The test expects the title's shop alert to be on while something is affordable, and
            // off once buying the vest drops the tokens to 70.
            Assert.True(GameControllerScript.instance.titlescreenPanelScript.shopButtonAlert.activeSelf);
            player.Do("click ShopButton", "wait 2");
            // The four items cover each state. Classic is owned and selected with its button
            // disabled. Blue Vest shows shopLock but is not darkened and can be clicked. Green
            // Vest is darkened and disabled. Gold Kit shows iapLock and a price label.
            ShopItemScript owned = Item("Classic"), affordable = Item("Blue Vest"), locked = Item("Green Vest"), iap = Item("Gold Kit");
            Assert.True(owned.selectedItem.activeSelf);
            Assert.False(owned.GetComponent<UIButton>().isEnabled);
            Assert.True(affordable.shopLock.activeSelf);
            Assert.False(affordable.shopDarken.activeSelf);
            Assert.True(affordable.GetComponent<UIButton>().isEnabled);
            Assert.True(locked.shopDarken.activeSelf);
            Assert.False(locked.GetComponent<UIButton>().isEnabled);
            Assert.True(iap.iapLock.activeSelf);
            Assert.Equal("$2.99", iap.itemIAPPriceLabel.text);
            // declining the alert takes nothing
            player.Do("click Blue Vest", "wait 1", "click CrossButton", "wait 1");
            Assert.Equal(120, SaveDataScript.instance.GetTokens());
            player.Do("click Blue Vest", "wait 1", "click TickButton", "wait 3");
            Assert.Equal(70, SaveDataScript.instance.GetTokens());
            Assert.False(GameControllerScript.instance.titlescreenPanelScript.shopButtonAlert.activeSelf);
            // an owned item is selected without paying again
            player.Do("click ShopButton", "wait 2", "click Classic", "wait 3");
            Assert.Equal("shopitem1", SaveDataScript.instance.GetActiveItem());
            Assert.Equal(70, SaveDataScript.instance.GetTokens());
        }
    }

    [Fact]
    public void PaidNoAdsSuspendsAdsAndRestoreGrantsItAgainOnANewDevice()
    {
        // With paying turned on, the store completes purchases for this test; Dispose turns it off
        // again afterwards.
        GoogleIAB.PayForTest(true);
        using (Player player = new Player())
        {
            player.Do("click ShopButton", "wait 2", "click NoAdsButton", "wait 1");
            Assert.True(player.Printed("[store] purchase noads: paid"));
            Assert.True(SaveDataScript.instance.GetNoAds());
            Assert.DoesNotContain("NoAdsButton", player.Screen());
            // Once no-ads is owned, DisplayInterstitialAd returns false and enabling banners
            // prints no "[ads] show" line.
            Assert.False(AdControllerScript.instance.DisplayInterstitialAd());
            AdControllerScript.instance.EnableBannerAds(true);
            Assert.False(player.Printed("[ads] show"));
        }
        // A second Player with the store still holding the purchase stands for a new device. Its
        // inventory lists one owned product out of three, and no-ads is granted again from it.
        using (Player player = new Player())
        {
            Assert.True(player.Printed("[store] inventory: 3 products, 1 owned"));
            Assert.True(SaveDataScript.instance.GetNoAds());
            Assert.False(AdControllerScript.instance.DisplayInterstitialAd());
        }
    }

    [Fact]
    public void PaidTokensAreAwardedAndConsumedAndAnOutfitPackIsRestored()
    {
        GoogleIAB.PayForTest(true);
        using (Player player = new Player())
        {
            // Each tokens500 purchase adds 500, for 1000 in total, and is consumed. Because it is
            // consumed, a restore does not bring it back.
            IAPControllerScript.instance.PurchaseItem("tokens500");
            IAPControllerScript.instance.PurchaseItem("tokens500");
            Assert.Equal(1000, SaveDataScript.instance.GetTokens());
            Assert.True(player.Printed("[store] consume tokens500: consumed"));
            player.Do("click ShopButton", "wait 2", "click Gold Kit", "wait 1");
            Assert.True(SaveDataScript.instance.GetIAPPurchaseItem("outfitpack"));
            Assert.True(Item("Gold Kit").selectedItem.activeSelf);
            Assert.False(SaveDataScript.instance.GetNoAds());
        }
        using (Player player = new Player())
        {
            // a new device: the outfit pack comes back, the consumed tokens do not
            PlayerPrefs.DeleteKey("IAPItemoutfitpack");
            // Restore brings the pack back from the store after its local preference key was
            // deleted.
            player.Do("click ShopButton", "wait 2", "click RestoreButton", "wait 1");
            Assert.True(SaveDataScript.instance.GetIAPPurchaseItem("outfitpack"));
            Assert.Equal(0, SaveDataScript.instance.GetTokens());
            Assert.Empty(EngineHost.exceptions);
        }
    }
}
