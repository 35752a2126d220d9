using System;
using System.Collections.Generic;
using static GameEntity;

public class GameState
{
    private readonly Dictionary<string, PromotionPurchaseData> promotionPurchaseData = new Dictionary<string, PromotionPurchaseData>();

    /// <summary>The promotion's purchase data; one with nothing bought until the server's arrives.</summary>
    public PromotionPurchaseData GetPromotionPurchaseData(string name)
    {
        if (!this.promotionPurchaseData.TryGetValue(name, out var data))
        {
            data = this.promotionPurchaseData[name] = new PromotionPurchaseData();
        }
        return data;
    }

    public void SetPromotionPurchaseData(string name, PromotionPurchaseData data)
    {
        this.promotionPurchaseData[name] = data;
    }

    private bool isComplete1Chapter;

    public bool IsComplete1Chapter()
    {
        return this.isComplete1Chapter;
    }

    public void SetComplete1Chapter(bool value)
    {
        this.isComplete1Chapter = value;
    }

    private DateTime? noAdsTimer;

    /// <summary>When the bought no-ads time ends; null when none was bought.</summary>
    public DateTime? GetNoAdsTimer()
    {
        return this.noAdsTimer;
    }

    private readonly Wallet wallet = new Wallet();

    public Wallet GetWallet()
    {
        return this.wallet;
    }

    private MissionCategory[] missionContainer;

    public MissionCategory[] GetMissionContainer()
    {
        return this.missionContainer;
    }

    public void SetMissionContainer(MissionCategory[] missionContainer)
    {
        this.missionContainer = missionContainer;
    }

    private DailyLogin dailyLogin;

    /// <summary>
    /// Null while the server has sent no daily login.
    /// </summary>
    public DailyLogin GetDailyLogin()
    {
        return this.dailyLogin;
    }

    public void SetDailyLogin(DailyLogin dailyLogin)
    {
        this.dailyLogin = dailyLogin;
    }

    /// <summary>
    /// Forgets the daily login, so a new login waits for the server's.
    /// </summary>
    public void ClearDailyLogin()
    {
        this.dailyLogin = null;
    }

    private DateTime? videoAdsCooldownTimer;
    private Action<DateTime?> onVideoAdsCooldownTimer;

    /// <summary>
    /// When the player may watch the next ad; null when there is no cooldown.
    /// </summary>
    public DateTime? GetVideoAdsCooldownTimer()
    {
        return this.videoAdsCooldownTimer;
    }

    public void SetVideoAdsCooldownTimer(DateTime? timer)
    {
        this.videoAdsCooldownTimer = timer;
        this.onVideoAdsCooldownTimer?.Invoke(timer);
    }

    public void SubscribeVideoAdsCooldownTimer(Action<DateTime?> callback)
    {
        this.onVideoAdsCooldownTimer += callback;
    }

    public void UnsubscribeVideoAdsCooldownTimer(Action<DateTime?> callback)
    {
        this.onVideoAdsCooldownTimer -= callback;
    }

    private ShopNotification shopNotification = new ShopNotification("{}");

    public ShopNotification GetShopNotification()
    {
        return this.shopNotification;
    }

    public void SetShopNotification(ShopNotification shopNotification)
    {
        this.shopNotification = shopNotification;
    }

    private CategoryContent.RecommendedNextStoryCategoryData recommendStory;

    /// <summary>
    /// Forgets the recommended next stories, so a new login shows none from an earlier session.
    /// </summary>
    public void ClearRecommendStory()
    {
        this.recommendStory = null;
    }
}
