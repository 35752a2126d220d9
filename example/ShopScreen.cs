using System;
using System.Collections.Generic;
using System.Linq;
using Dml.AddressableAssets;
using Dml.IAPAsync;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// `screen shop`: the home scene's part around UIShop. Opens the shop with a few sample packages and
/// items, the store stand-in's product list giving the prices, RemoteIAP over that store, the game's
/// ResourceLoader and the server stand-in; takes buy N, trade N, open CATEGORY.
/// </summary>
public class ShopScreen
{
    /// <summary>
    /// Each pair is a product id and a whole price in THB. The price string adds the symbol and two
    /// decimals, so 35 becomes "฿35.00" with a PriceAmount of 35.
    /// </summary>
    public static readonly ProductData[] StoreProducts = new[] { ("game.newbie.diamond1", 129), ("game.newbie.diamond2", 35), ("game.noads.noads30", 149), ("game.noads.noads7", 49), ("game.diamond.diamond100", 35), ("game.ticket.ticket10", 29) }
        .Select(p => new ProductData { ProductId = p.Item1, Price = "฿" + p.Item2 + ".00", PriceAmount = p.Item2, CurrencyCode = "THB" }).ToArray();

    public UIShop Shop { get; }
    public UIShop.Param Param;
    public GameState GameState { get; } = new GameState();
    /// <summary>
    /// Kept equal to Param.AdsToken, which starts as "12"; WatchVideoAds and Trade always change
    /// both together.
    /// </summary>
    private int adsToken = 12;
    /// <summary>
    /// Matches the remain of 3 in the video-ads entry of ShopNotification; each watch lowers it by
    /// one, never below 0.
    /// </summary>
    private int bonusRemain = 3;
    /// <summary>
    /// The shop's cooldown subscriber, set and cleared through Param; while it is null, a watch
    /// only updates Param.
    /// </summary>
    private Action<DateTime?> cooldownTimer;

    public static int Run(string[] args)
    {
        Prefabs.RegisterAll();
        using (Host.Serve())
        {
            var screen = new ShopScreen();
            Host.Loop(screen.Command);
        }
        return 0;
    }

    public ShopScreen()
    {
        // The store's product list goes in before RemoteIAP and the shop are built over it.
        IapCore.SetProducts(StoreProducts);
        var iap = new RemoteIAP();
        var database = new Database();
        var loader = new ResourceLoader(new Addressables(), null, database);
        var dialogs = new DialogBuilder(loader);
        GameState.SetComplete1Chapter(true);
        // Sample promotion state: "newbie" has two purchase statuses and "newbie_ticket" has one,
        // and both reset in three days.
        GameState.SetPromotionPurchaseData("newbie", new PromotionPurchaseData { PurchaseStatuses = new[] { false, true }, ResetTime = DateTime.Now.AddDays(3) });
        GameState.SetPromotionPurchaseData("newbie_ticket", new PromotionPurchaseData { PurchaseStatuses = new[] { false }, ResetTime = DateTime.Now.AddDays(3) });
        // Gives each item a function to call later, so a shop image is loaded only when the view
        // asks for it.
        Action<Action<Sprite>> Image(string name) => callback => loader.LoadShop(name, callback);
        string diamond = database.GetCurrencyName(GameType.CurrencyType.Diamond), ticket = database.GetCurrencyName(GameType.CurrencyType.Ticket);
        Shop = UnityEngine.Object.Instantiate(EngineHost.GetPrefab("ISP/Prefabs/Shop")).GetComponent<UIShop>();
        Param = new UIShop.Param
        {
            AdsToken = "12",
            Iap = iap,
            GameState = GameState,
            Database = database,
            DialogBuilder = dialogs,
            ResourceLoader = loader,
            ShopData = new Dictionary<Database.ShopCategory, UIShop.ShopData>
            {
                [Database.ShopCategory.Diamond] = new UIShop.ShopData(diamond, new List<ShopDataView.ShopData> { new ShopDataView.ShopData("d100", "game.diamond.diamond100", "100 " + diamond, Image("diamond100")) }),
                [Database.ShopCategory.Ticket] = new UIShop.ShopData(ticket, new List<ShopDataView.ShopData> { new ShopDataView.ShopData("t10", "game.ticket.ticket10", "10 " + ticket, Image("ticket10")) }),
            },
            VideoAdsShopData = new UIShop.VideoAdsShopData("แลกของด้วยโฆษณา", Database.ShopCategory.VideoAds, new List<VideoAdsShopDataView.VideoAdsShopData>
            {
                new VideoAdsShopDataView.VideoAdsShopData(1, 2, 5, diamond, 10, "แลกได้อีก {0} ครั้ง", Image("diamond100")),
                new VideoAdsShopDataView.VideoAdsShopData(2, 3, 4, ticket, 1, "แลกได้อีก {0} ครั้ง", Image("ticket10")),
            }),
            VideoAdsShopTimer = DateTime.Now.AddHours(6),
            OnBuyProduct = (id, productId, onSuccess) => iap.Purchase(productId, result =>
            {
                // Only a successful purchase runs the shop's success step. The result dialog opens
                // either way, showing the error text or, when there is none, the product id.
                if (result.Type == IapResultType.Success) onSuccess?.Invoke();
                loader.LoadAndNewUI("UITextContent", ui => ui.GetComponent<UITextContent>().Setup(result.Type == IapResultType.Success ? "ซื้อสำเร็จ" : "ซื้อไม่สำเร็จ", result.Error ?? productId, "ตกลง"));
            }),
            OnWatchVideoAds = WatchVideoAds,
            OnTradeProduct = Trade,
            SubscribeOnVideoAdsCooldownTimer = onTimer => cooldownTimer = onTimer,
            ClearOnVideoAdsCooldownTimer = () => cooldownTimer = null,
            OpenDailyLoginPopup = () => Debug.Log("daily login popup"),
            GetPromotionData = database.GetPromotionShop,
            ShopNotification = new ShopNotification("{ \"" + Const.SHOP_VIDEO_ADS_NOTI_KEY + "\": { \"remain\": 3, \"max\": 20 }, \"" + Const.SHOP_DAILY_LOGIN_NOTI_KEY + "\": { \"remain\": 1, \"max\": 7 } }"),
            DailyLogin = new DailyLogin(),
            IsCompleteStoryOnce = true,
            VideoAdsActive = true,
            DiamondExchangeActive = true,
        };
        Shop.Setup(Param);
    }

    /// <summary>The ad network's part: an ad watched gives a token, uses a bonus and starts the cooldown.</summary>
    private void WatchVideoAds()
    {
        Debug.Log("video ad watched");
        // The count grows by one before it is shown, 12 to 13 on the first watch, and Param keeps
        // the new string.
        Shop.UpdateAdsToken(Param.AdsToken = (++adsToken).ToString());
        // The bonus counts down 3, 2, 1, 0 and then stays at 0; the maximum shown is fixed at 20.
        Shop.UpdateAdsBannerNoti(new UIShop.UpdateAdsBonusParam { BonusRemain = bonusRemain = Math.Max(0, bonusRemain - 1), BonusMax = 20 });
        // The cooldown end, 30 seconds from now, is stored in Param and passed to the subscriber
        // if there is one.
        cooldownTimer?.Invoke(Param.VideoAdsCountdownTimer = DateTime.Now.AddSeconds(30));
    }

    private void Trade(int id)
    {
        var item = Shop.GetVideoAdsShopData(id);
        // A trade with no limit left, or with fewer tokens than the price, does nothing and prints
        // nothing.
        if (item.Limit <= 0 || adsToken < item.Price) return;
        // Tokens drop by the item's price, so 13 tokens with a price of 2 leaves 11; after that,
        // the item's limit drops by one.
        Shop.UpdateAdsToken(Param.AdsToken = (adsToken -= item.Price).ToString());
        Shop.UpdateVideoAdsProductLimit(id, item.Limit - 1);
    }

    /// <summary>Presses the button of item n (from 1) of those named name.</summary>
    public static bool Press(string name, int n)
    {
        // n counts from 1. ElementAtOrDefault gives null for an index out of range, including n of
        // 0, so a missing button returns false.
        var button = EngineHost.FindAll(name).ElementAtOrDefault(n - 1)?.GetComponent<IPointerClickHandler>();
        button?.OnPointerClick(new PointerEventData());
        return button != null;
    }

    public bool Command(string cmd, string[] args)
    {
        switch (cmd)
        {
            case "buy": case "trade":
                // The argument picks the N-th Buy or Trade button. A missing button prints a line,
                // but the command still counts as handled.
                if (!Press(cmd == "buy" ? "Buy" : "Trade", int.Parse(args[0]))) Console.WriteLine("no such item");
                return true;
            case "open":
                // The category is parsed by its enum name. After OpenShop, the same Param, now
                // carrying this category, goes to Setup again, so the shop reopens there with the
                // current tokens and cooldown.
                var category = Enum.Parse<Database.ShopCategory>(args[0]);
                ChangeSceneController.OpenShop(category);
                Param.ShopCategory = category;
                Shop.Setup(Param);
                return true;
        }
        // Any other command is left to Host.Loop.
        return false;
    }
}
