using Dml.UIKit;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The shop's prefabs: ISP/Prefabs/Shop (the home scene's shop page, UIShop with its templates) and
/// ISP/Prefabs/NoAdsNoticeDialog.
/// </summary>
public static class ShopPrefabs
{
    public static void Register()
    {
        EngineHost.RegisterPrefab("ISP/Prefabs/Shop", Shop);
        EngineHost.RegisterPrefab("ISP/Prefabs/NoAdsNoticeDialog", () => CorePrefabs.TextContent("NoAdsNoticeDialog"));
    }

    public static GameObject Shop()
    {
        var root = new GameObject("Shop");
        root.AddComponent<Canvas>();
        var scroll = root.Child<ScrollRect>("Scroll");
        // The viewport is the scroll's own transform at 1080x1600, and the content is its child.
        var viewport = (RectTransform)scroll.transform;
        viewport.sizeDelta = new Vector2(1080, 1600);
        var content = (RectTransform)scroll.gameObject.Child("Content").transform;
        scroll.content = content;
        scroll.viewport = viewport;
        // The templates parent is inactive, which keeps every template hidden. The templates
        // themselves stay active, so their copies show.
        var templates = root.Child("Templates", false);
        // One product template is shared by the three promotions and by productTemplate, so it is
        // built first.
        var product = Product(templates, "Product", "Buy");
        root.AddComponent<UIShop>()
            .Set("productCategoryTemplate", ProductCategory(templates))
            .Set("videoAdsCategoryTemplate", VideoAdsCategory(templates))
            .Set("diamondPromotionCategoryTemplate", Promotion(templates, "DiamondPromotion", "โปรมือใหม่: เพชร", product))
            .Set("ticketPromotionCategoryTemplate", Promotion(templates, "TicketPromotion", "โปรมือใหม่: ตั๋ว", product))
            .Set("noAdsPromotionTemplate", Promotion(templates, "NoAdsPromotion", "อ่านแบบไม่มีโฆษณา", product))
            .Set("productTemplate", product.gameObject)
            .Set("videoAdsProductTemplate", Product(templates, "TradeItem", "Trade").gameObject)
            .Set("dailyLoginBannerTemplate", DailyLoginBanner(templates))
            .Set("content", content)
            .Set("scroll", scroll)
            .Set("scrollRect", viewport);
        return root;
    }

    private static UIProduct Product(GameObject parent, string name, string buy)
    {
        var go = parent.Child(name);
        return go.AddComponent<UIProduct>()
            .Set("productImage", go.Child<Image>("Image"))
            .Set("price", go.Label("Price"))
            .Set("quantity", go.Label("Quantity"))
            .Set("saving", go.Label("Saving"))
            .Set("oldPrice", go.Label("OldPrice"))
            .Set("desc", go.Label("Desc"))
            .Set("purchased", go.Label("Purchased", "ซื้อแล้ว").gameObject)
            .Set("buyButton", go.Button(buy));
    }

    private static UIPromotionCategory Promotion(GameObject parent, string name, string title, UIProduct product)
    {
        var go = parent.Child(name);
        go.Label("Title", title);
        return go.AddComponent<UIPromotionCategory>()
            .Set("infoButton", go.Button("Info"))
            .Set("resetTimerText", go.Label("ResetTimer"))
            .Set("resetTimer", go.AddComponent<CountdownTimerUI>())
            .Set("container", go.Child("Products").transform)
            .Set("productTemplate", product);
    }

    private static GameObject ProductCategory(GameObject parent)
    {
        var go = parent.Child("ProductCategory");
        go.AddComponent<UIProductCategory>().Set("title", go.Label("Title")).Set("container", go.Child("Products"));
        return go;
    }

    private static GameObject VideoAdsCategory(GameObject parent)
    {
        var go = parent.Child("VideoAdsCategory");
        var banner = go.Child("WatchAds");
        banner.AddComponent<Image>();
        banner.AddComponent<ButtonManager>();
        var timer = banner.Child("Timer");
        // The notice, bonus and timer all sit under the banner, not under the category.
        var watch = banner.AddComponent<UIVideoAdsButton>()
            .Set("_noticeSelecter", Notice(banner))
            .Set("bonusRemainText", banner.Label("Bonus"))
            .Set("timerParent", timer)
            .Set("timerText", timer.Label("Text"));
        var viewport = go.Child("Viewport");
        go.AddComponent<UIVideoAdsCategory>()
            .Set("title", go.Label("Title"))
            .Set("adsVideoBanner", watch)
            .Set("adsToken", go.Label("AdsToken"))
            .Set("timerText", go.Label("ResetTimer"))
            .Set("productViewport", viewport)
            .Set("container", viewport.Child("Items"));
        return go;
    }

    private static GameObject DailyLoginBanner(GameObject parent)
    {
        var go = parent.Child("DailyLoginBanner");
        go.AddComponent<Image>();
        go.Label("Title", "เช็กอินรายวัน");
        go.AddComponent<UIBanner>().Set("button", go.AddComponent<Button>());
        // The banner and its notice badge share one GameObject.
        go.AddComponent<UIWithNotice>().Set("_noticeSelecter", Notice(go));
        return go;
    }

    /// <summary>The notice badge: page 0 hidden, page 1 shown.</summary>
    private static PageSelecter Notice(GameObject parent)
    {
        var notice = parent.Child<PageSelecter>("Notice");
        // Child order gives the page index, so Off must stay before On.
        notice.gameObject.Child("Off");
        notice.gameObject.Label("On", "!");
        return notice;
    }
}
