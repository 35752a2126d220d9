/*
 * Tests the shop screen as a whole. ShopScreen builds a UIShop with its Param and GameState, and
 * the constructor runs half a second so sections are built before each test. Reopen applies one
 * GameState change and calls Setup again with the same Param, so a test can flip one input and
 * inspect the rebuilt sections. Sections lists Content's children in order. Texts and Buttons read
 * every match of a path, so one assertion covers all products in a section. Purchases go through
 * IapCore, whose next answer a test can set, and server packets are read back with Got.
 */
using System;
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
        // Assets are read from the Assets folder beside the test binaries.
        EngineHost.AssetFolder = Path.Combine(AppContext.BaseDirectory, "Assets");
        Prefabs.RegisterAll();
        screen = new ShopScreen();
        EngineHost.Run(0.5f);
    }

    private static string[] Texts(string path) => EngineHost.FindAll(path).Select(go => go.GetComponent<Text>().text).ToArray();

    private static bool[] Buttons(string path) => EngineHost.FindAll(path).Select(go => go.GetComponent<Button>().interactable).ToArray();

    /// <summary>
    /// Content's children are the shop sections in display order; scroll position is read from its
    /// anchoredPosition.
    /// </summary>
    private static RectTransform Content => (RectTransform)EngineHost.Find("Content").transform;

    private static string[] Sections() => Enumerable.Range(0, Content.childCount).Select(i => Content.GetChild(i).name).ToArray();

    private static bool Shown(string path) => EngineHost.Find(path) != null;

    private void Reopen(Action<GameState> change = null)
    {
        // The change is applied before Setup so the rebuilt shop reflects it; the same Param
        // object is reused.
        change?.Invoke(screen.GameState);
        screen.Shop.Setup(screen.Param);
        EngineHost.Run(0.5f);
    }

    [Fact]
    public void ListsPromotionsNoAdsCategoriesDailyLoginAndVideoAdsInOrder()
    {
        // Promotions come first, then the no-ads offer, the product categories named by their
        // titles, the daily login banner and video ads.
        Assert.Equal(new[] { "DiamondPromotion(Clone)", "TicketPromotion(Clone)", "NoAdsPromotion(Clone)", "เพชร", "ตั๋ว", "DailyLoginBanner(Clone)", "VideoAdsCategory(Clone)" }, Sections());
        Assert.Equal(new[] { "฿35.00", "฿129.00" }, Texts("DiamondPromotion(Clone)/Products/Product(Clone)/Price"));
        // The first diamond promotion product is already bought: its Buy is off and it alone
        // carries a Purchased mark.
        Assert.Equal(new[] { false, true }, Buttons("DiamondPromotion(Clone)/Products/Product(Clone)/Buy"));
        Assert.Single(EngineHost.FindAll("DiamondPromotion(Clone)/Products/Product(Clone)/Purchased"));
        Assert.Equal(new[] { "N/A" }, Texts("TicketPromotion(Clone)/Products/Product(Clone)/Price"));
        Assert.Equal(new[] { "฿149.00", "฿49.00" }, Texts("NoAdsPromotion(Clone)/Products/Product(Clone)/Price"));
        Assert.Equal(new[] { "30วัน", "7วัน" }, Texts("NoAdsPromotion(Clone)/Products/Product(Clone)/Quantity"));
        Assert.Equal(new[] { "อ่านฟรีโดยไม่มีโฆษณา ลองเลย!" }, Texts("NoAdsPromotion(Clone)/ResetTimer"));
        Assert.Equal(new[] { "฿35.00" }, Texts("เพชร/Products/Product(Clone)/Price"));
        Assert.Equal("diamond100", EngineHost.Find("เพชร/Products/Product(Clone)/Image").GetComponent<Image>().sprite.name);
        Assert.True(Shown("DailyLoginBanner(Clone)/Notice/On"));
        Assert.Equal(new[] { "3/20" }, Texts("WatchAds/Bonus"));
        Assert.Equal(new[] { "10 เพชร" }, Texts("Items/TradeItem(Clone)/Quantity"));
    }

    [Fact]
    public void PromotionsNeedTheFirstChapterAndBothTemplatesTheNoAdsOfferOnlyTheChapter()
    {
        // Without the first chapter, all three promotion sections go.
        Reopen(state => state.SetComplete1Chapter(false));
        Assert.Equal(new[] { "เพชร", "ตั๋ว", "DailyLoginBanner(Clone)", "VideoAdsCategory(Clone)" }, Sections());
        screen.Shop.Set("ticketPromotionCategoryTemplate", null);
        // With the chapter complete but the ticket template cleared, the no-ads offer is first, so
        // the diamond promotion is dropped as well.
        Reopen(state => state.SetComplete1Chapter(true));
        Assert.Equal("NoAdsPromotion(Clone)", Sections()[0]);
        // A product missing from the store shows N/A in place of a price.
        IapCore.SetProducts(ShopScreen.StoreProducts.Where(p => p.ProductId != "game.noads.noads7").ToArray());
        Reopen();
        Assert.Equal(new[] { "฿149.00", "N/A" }, Texts("NoAdsPromotion(Clone)/Products/Product(Clone)/Price"));
    }

    [Fact]
    public void DailyLoginBannerComesAfterAStoryItsNoticeWhileLoginsRemainAndItsClickReportsTheNotice()
    {
        // Clicking the banner clears its notice and sends update_shop_notification. A notice with
        // remain 0 keeps it off on reopening, and IsCompleteStoryOnce false removes the banner.
        EngineHost.Click("DailyLoginBanner(Clone)");
        Assert.False(Shown("DailyLoginBanner(Clone)/Notice/On"));
        WaitFor(() => Got("update_shop_notification").Length == 1);
        screen.Param.ShopNotification = new ShopNotification("{ \"daily_login\": { \"remain\": 0, \"max\": 7 } }");
        Reopen();
        Assert.False(Shown("DailyLoginBanner(Clone)/Notice/On"));
        screen.Param.IsCompleteStoryOnce = false;
        Reopen();
        Assert.False(Shown("DailyLoginBanner(Clone)"));
    }

    [Fact]
    public void VideoAdsLeavesOutInactiveExchangesAndItsWatchButtonIsOffDuringTheCooldown()
    {
        screen.Param.TicketExchangeActive = true;
        Reopen();
        // Turning the ticket exchange on adds a second trade item.
        Assert.Equal(new[] { "10 เพชร", "1 ตั๋ว" }, Texts("Items/TradeItem(Clone)/Quantity"));
        EngineHost.Click("WatchAds");
        EngineHost.Run(1f);
        // After watching, the button stays off with a countdown that reads 29 seconds one second
        // in. Another 30 s bring the button back and hide the timer.
        Assert.Equal(new[] { false }, Buttons("WatchAds"));
        Assert.Equal(new[] { "กดดูได้อีกครั้งใน 29 วินาที" }, Texts("WatchAds/Timer/Text"));
        EngineHost.Run(30f);
        Assert.Equal(new[] { true }, Buttons("WatchAds"));
        Assert.False(Shown("WatchAds/Timer"));
        // Turning all three flags off removes the whole video-ads category.
        screen.Param.VideoAdsActive = screen.Param.DiamondExchangeActive = screen.Param.TicketExchangeActive = false;
        Reopen();
        Assert.False(Shown("VideoAdsCategory(Clone)"));
    }

    [Fact]
    public void GotoCategoryBringsTheCategoryToTheTopAndNoneToTheTopOfTheShop()
    {
        screen.Param.ShopCategory = Database.ShopCategory.Ticket;
        Reopen();
        // What the layout does after Setup: each section 400 high, one under the other, and the viewport resized.
        for (var i = 0; i < Content.childCount; i++) ((RectTransform)Content.GetChild(i)).anchoredPosition = new Vector2(0, -400 * i);
        Content.sizeDelta = new Vector2(1080, 400 * Content.childCount);
        ((RectTransform)EngineHost.Find("Scroll").transform).sizeDelta = new Vector2(1080, 1000);
        EngineHost.Frame();
        // Ticket is the fifth section, index 4, so with sections 400 apart the content scrolls up
        // 1600 to bring it to the top. None scrolls back to 0.
        Assert.Equal(4 * 400, Content.anchoredPosition.y);
        screen.Shop.GotoCategory(Database.ShopCategory.None);
        Assert.Equal(0, Content.anchoredPosition.y);
    }

    [Fact]
    public void WithoutPromotionsOrNoAdsTheCategoryIsShiftedByWhatIsMissing()
    {
        Reopen(state => state.SetComplete1Chapter(false));
        for (var i = 0; i < Content.childCount; i++) ((RectTransform)Content.GetChild(i)).anchoredPosition = new Vector2(0, -400 * i);
        Content.sizeDelta = new Vector2(1080, 4000);
        screen.Shop.GotoCategory(Database.ShopCategory.Ticket);
        // Without the three promotion sections Ticket sits at index 1, so it scrolls to 400.
        Assert.Equal(400, Content.anchoredPosition.y);
    }

    [Fact]
    public void BuyingAsksTheStoreWhichAnswersUnpaidAndTheBuyerIsTold()
    {
        // The store answers this purchase with the error unpaid, shown in a dialog under the
        // failure title.
        EngineHost.Click("เพชร/Products/Product(Clone)/Buy");
        EngineHost.Run(0.2f);
        Assert.Equal(new[] { "unpaid" }, Texts("UITextContent(Clone)/Content"));
        Assert.Equal(new[] { "ซื้อไม่สำเร็จ" }, Texts("UITextContent(Clone)/Title"));
    }

    [Fact]
    public void ASecondPurchaseWhilePendingIsRefusedAtOnceAndTheFirstStillAnswers()
    {
        var answers = new System.Collections.Generic.List<string>();
        screen.Param.Iap.Purchase("game.ticket.ticket10", result => answers.Add(result.Error));
        // A Purchase issued while another is pending is answered at once with the pending error.
        // The first answers unpaid on the next frame, and a new purchase is accepted again
        // afterwards.
        screen.Param.Iap.Purchase("game.ticket.ticket10", result => answers.Add(result.Error));
        Assert.Equal(new[] { "IAP purchase pending" }, answers);
        EngineHost.Frame();
        Assert.Equal(new[] { "IAP purchase pending", "unpaid" }, answers);
        screen.Param.Iap.Purchase("game.ticket.ticket10", result => answers.Add(result.Error));
        EngineHost.Frame();
        Assert.Equal("unpaid", answers.Last());
    }

    [Fact]
    public void APromotionBoughtIsMarkedAndItsStatusesGoToTheServer()
    {
        // With the store set to succeed, both statuses become Y, both Buy buttons turn off and the
        // statuses go to the server as Y,Y.
        IapCore.AnswerNextPurchase(IapResultType.Success);
        ShopScreen.Press("DiamondPromotion(Clone)/Products/Product(Clone)/Buy", 2);
        WaitFor(() => Got("update_promotion_purchased").Length == 1);
        Assert.Contains("\"promotion_name\":\"newbie\",\"statuses\":[\"Y\",\"Y\"]", Got("update_promotion_purchased")[0]);
        Assert.Equal(new[] { true, true }, screen.GameState.GetPromotionPurchaseData("newbie").PurchaseStatuses);
        Assert.Equal(new[] { false, false }, Buttons("DiamondPromotion(Clone)/Products/Product(Clone)/Buy"));
        // New promotion data with a later reset time carries no purchases, so the next bought
        // product alone is sent: N,Y.
        Reopen(state => state.SetPromotionPurchaseData("newbie", new PromotionPurchaseData { ResetTime = DateTime.Now.AddDays(3) }));
        IapCore.AnswerNextPurchase(IapResultType.Success);
        ShopScreen.Press("DiamondPromotion(Clone)/Products/Product(Clone)/Buy", 1);
        WaitFor(() => Got("update_promotion_purchased").Length == 2);
        Assert.Contains("\"statuses\":[\"N\",\"Y\"]", Got("update_promotion_purchased")[1]);
    }

    [Fact]
    public void ProductDetailsComeOneOrNullAndManyByIdOrEmpty()
    {
        // missing starts non-null so the assertion proves the callback delivered null for an
        // unknown id. A batch containing any unknown id yields an empty dictionary, not a partial
        // one. All answers arrive on the next frame.
        ProductData one = null, missing = new ProductData();
        System.Collections.Generic.Dictionary<string, ProductData> many = null, failed = null;
        screen.Param.Iap.RequestOneProductDetail("game.noads.noads7", detail => one = detail);
        screen.Param.Iap.RequestOneProductDetail("game.none", detail => missing = detail);
        screen.Param.Iap.RequestManyProductDetails(new[] { "game.noads.noads7", "game.ticket.ticket10" }, details => many = details);
        screen.Param.Iap.RequestManyProductDetails(new[] { "game.noads.noads7", "game.none" }, details => failed = details);
        EngineHost.Frame();
        Assert.Equal("฿49.00", one.Price);
        Assert.Null(missing);
        Assert.Equal(new[] { "game.noads.noads7", "game.ticket.ticket10" }, many.Keys.OrderBy(k => k));
        Assert.Empty(failed);
    }

    [Fact]
    public void OpenShopSendsTheGotoScenePacketAndTheOpenShopMission()
    {
        ChangeSceneController.OpenShop(Database.ShopCategory.Ticket);
        WaitFor(() => Got("update_mission_progress").Length == 1);
        // The log prefix is cut off so the packet parses as JSON. The params string then carries
        // the Ticket category and the scene is 0.
        var packet = System.Text.Json.JsonDocument.Parse(Got("goto_scene_with_params").Single().Substring("server got: ".Length)).RootElement;
        Assert.Equal(0, packet.GetProperty("scene").GetInt32());
        Assert.Equal("{ \"UIName\": \"Shop\", \"Category\": \"Ticket\" }", packet.GetProperty("params").GetString());
        Assert.Contains("\"key\":\"open_shop\",\"amount\":1", Got("update_mission_progress")[0]);
    }

    [Fact]
    public void UpdatesChangeWhatTheShopShows()
    {
        // After these updates the trade item shows 0 trades left with its button off. The bonus
        // reads 0/20, both notices are off, a no-ads end two days and a minute ahead reads as 2
        // days 0 hours, and UpdateIAPStatus(false) turns product Buy buttons off.
        screen.Shop.UpdateVideoAdsProductLimit(1, 0);
        screen.Shop.UpdateAdsBannerNoti(new UIShop.UpdateAdsBonusParam { BonusRemain = 0, BonusMax = 20 });
        screen.Shop.UpdateDailyLoginBannerNoti(false);
        screen.Shop.UpdateNoAdsTimer(DateTime.Now.AddDays(2).AddMinutes(1));
        screen.Shop.UpdateIAPStatus(false);
        EngineHost.Frame();
        Assert.Equal(new[] { "แลกได้อีก 0 ครั้ง" }, Texts("Items/TradeItem(Clone)/Desc"));
        Assert.Equal(new[] { false }, Buttons("Items/TradeItem(Clone)/Trade"));
        Assert.Equal(new[] { "0/20" }, Texts("WatchAds/Bonus"));
        Assert.False(Shown("WatchAds/Notice/On"));
        Assert.False(Shown("DailyLoginBanner(Clone)/Notice/On"));
        Assert.Equal(new[] { "2 วัน 0 ชม." }, Texts("NoAdsPromotion(Clone)/ResetTimer"));
        Assert.Equal(new[] { false }, Buttons("ตั๋ว/Products/Product(Clone)/Buy"));
    }
}
