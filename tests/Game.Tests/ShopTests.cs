using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dml.IAPAsync;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The shop as the example's `screen shop` joins it: UIShop over RemoteIAP, the store stand-in and the server stand-in.</summary>
public class ShopTests : ServerTest
{
    private readonly ShopScreen screen;

    public ShopTests()
    {
        EngineHost.AssetFolder = Path.Combine(AppContext.BaseDirectory, "Assets");
        Prefabs.RegisterAll();
        screen = new ShopScreen();
        EngineHost.Run(0.5f);
    }

    private static string[] Texts(string path) => EngineHost.FindAll(path).Select(go => go.GetComponent<Text>().text).ToArray();

    private static string[] Sections() => Children(EngineHost.Find("Content").transform).Select(t => t.name).ToArray();

    private static IEnumerable<Transform> Children(Transform t) => Enumerable.Range(0, t.childCount).Select(t.GetChild);

    private static bool Shown(string path) => EngineHost.Find(path) != null;

    private void Reopen(Action<GameState> change = null)
    {
        change?.Invoke(screen.GameState);
        screen.Shop.Setup(screen.Param);
        EngineHost.Run(0.5f);
    }

    [Fact]
    public void ListsPromotionsNoAdsCategoriesDailyLoginAndVideoAdsInOrder()
    {
        Assert.Equal(new[] { "DiamondPromotion(Clone)", "TicketPromotion(Clone)", "NoAdsPromotion(Clone)", "เพชร", "ตั๋ว", "DailyLoginBanner(Clone)", "VideoAdsCategory(Clone)" }, Sections());
        Assert.Equal(new[] { "฿35.00", "฿129.00" }, Texts("DiamondPromotion(Clone)/Products/Product(Clone)/Price"));
        Assert.Equal(new[] { "[image]  [button off]", "[image]  [button]" }, EngineHost.FindAll("DiamondPromotion(Clone)/Products/Product(Clone)/Buy").Select(b => string.Join("  ", b.GetComponents<Component>().Select(c => c.GetType().Name == "Button" ? (b.GetComponent<Button>().interactable ? "[button]" : "[button off]") : "[image]").Skip(1))).ToArray());
        Assert.Single(EngineHost.FindAll("DiamondPromotion(Clone)/Products/Product(Clone)/Purchased"));
        Assert.Equal(new[] { "N/A" }, Texts("TicketPromotion(Clone)/Products/Product(Clone)/Price"));
        Assert.Equal(new[] { "฿149.00", "฿49.00" }, Texts("NoAdsPromotion(Clone)/Products/Product(Clone)/Price"));
        Assert.Equal(new[] { "30วัน", "7วัน" }, Texts("NoAdsPromotion(Clone)/Products/Product(Clone)/Quantity"));
        Assert.Equal(new[] { "อ่านฟรีโดยไม่มีโฆษณา ลองเลย!" }, Texts("NoAdsPromotion(Clone)/ResetTimer"));
        Assert.Equal(new[] { "฿35.00" }, Texts("เพชร/Products/Product(Clone)/Price"));
        Assert.Equal(new[] { "[image diamond100]" }, EngineHost.FindAll("เพชร/Products/Product(Clone)/Image").Select(go => "[image " + go.GetComponent<Image>().sprite.name + "]"));
        Assert.True(Shown("DailyLoginBanner(Clone)/Notice/On"));
        Assert.Equal(new[] { "3/20" }, Texts("WatchAds/Bonus"));
        Assert.Equal(new[] { "10 เพชร" }, Texts("Items/TradeItem(Clone)/Quantity"));
    }
}
