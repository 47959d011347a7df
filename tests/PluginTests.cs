/*
 * Tests the two billing paths inside this process. The Android test connects the billing
 * component, taps the store offer whose unpaid answer grants nothing, then feeds a paid result
 * twice and expects the start pack to be granted once. The Pay test loads the SDK example menu by
 * its type name, types a product into the hosted GUI, and expects the request to carry that
 * product and the status to start with Cancelled.
 */
using Facebook.Unity.Example;
using UnityEngine;
using Xunit;
using static MenuScenes;
using static TableScene;

/// <summary>The billing plug-ins: the store connects and answers unpaid; only a paid answer grants.</summary>
public class PluginTests : GameTest
{
    [Fact]
    public void InAppPurchaseConnectsAnUnpaidBuyGrantsNothingAndAPaidOneGrantsThePackOnce()
    {
        // Billing reports success within three frames after the component is added.
        Scene(() => Obj("Billing", Vector3.zero).AddComponent<IAAPAndroid>());
        Frames(3);
        Assert.True(IAAPAndroid.isSuccess);

        InAppCardFreeVideo offer = null;
        Engine.RegisterScene("Shop", () => { TableScene.Camera(); Bonuses(); offer = Offer(); });
        Engine.LoadScene("Shop");
        Frames(1);
        Assert.Equal(AndroidInAppPurchaseManager.Price, offer.btn_buy_text.text);
        Tap(offer.btn_buy);
        Frames(2);
        Assert.Equal((0, 0, 0), (Stats.Coins, Stats.Hint, Stats.Gems));
        Assert.False(IAAPAndroid.GetSKUActivate(IAAPAndroid.SKU.startpack));

        BillingResult paid = new BillingResult(true, new GooglePurchaseTemplate { SKU = "startpack" });
        // The same paid result is delivered twice, yet the totals below match a single pack.
        AndroidInAppPurchaseManager.ActionProductPurchased(paid);
        AndroidInAppPurchaseManager.ActionProductPurchased(paid);
        Frames(1);
        Assert.Equal((50000, 250, 10), (Stats.Coins, Stats.Hint, Stats.Gems));
        Assert.True(offer.BuyObject.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void PayMenuPaysForTheEnteredProductAndShowsTheAnswer()
    {
        MenuBase menu = null;
        // The Pay menu type is looked up by name in the assembly that contains Prefs.
        Scene(() => menu = (MenuBase)Obj("Pay", Vector3.zero).AddComponent(typeof(Prefs).Assembly.GetType("Facebook.Unity.Example.Pay")));
        Frames(1);
        GUILayout.HostType("Product: ", "https://example.org/og/coins100");
        GUILayout.HostClick("Call Pay");
        Frames(1);
        Assert.Contains("\"product\":\"https://example.org/og/coins100\"", menu.LastResponse);
        Assert.StartsWith("Cancelled", menu.Status);
        Assert.Empty(Engine.Errors);
    }
}
