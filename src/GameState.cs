using System;
using static GameEntity;

public class GameState
{
    private readonly Wallet wallet = new Wallet();

    public Wallet GetWallet()
    {
        return wallet;
    }

    private MissionCategory[] missionContainer;

    public MissionCategory[] GetMissionContainer()
    {
        return missionContainer;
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
        return dailyLogin;
    }

    public void SetDailyLogin(DailyLogin dailyLogin)
    {
        this.dailyLogin = dailyLogin;
    }

    private DateTime? videoAdsCooldownTimer;
    private Action<DateTime?> onVideoAdsCooldownTimer;

    /// <summary>
    /// When the player may watch the next ad; null when there is no cooldown.
    /// </summary>
    public DateTime? GetVideoAdsCooldownTimer()
    {
        return videoAdsCooldownTimer;
    }

    public void SetVideoAdsCooldownTimer(DateTime? timer)
    {
        videoAdsCooldownTimer = timer;
        onVideoAdsCooldownTimer?.Invoke(timer);
    }

    public void SubscribeVideoAdsCooldownTimer(Action<DateTime?> callback)
    {
        onVideoAdsCooldownTimer += callback;
    }

    public void UnsubscribeVideoAdsCooldownTimer(Action<DateTime?> callback)
    {
        onVideoAdsCooldownTimer -= callback;
    }

    private ShopNotification shopNotification = new ShopNotification("{}");

    public ShopNotification GetShopNotification()
    {
        return shopNotification;
    }

    public void SetShopNotification(ShopNotification shopNotification)
    {
        this.shopNotification = shopNotification;
    }
}
