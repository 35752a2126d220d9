using System;
using System.Linq;
using UnityEngine;
using static GameEntity;

/// <summary>
/// `screen rewards`: the rewards page (the missing home scene's part) from sample missions, a
/// seven-day daily login and a wallet, with RewardAds over the ad stand-in and the page wired to the
/// server stand-in and the dialogs. Extra commands: `login DAY` (the server accepts the login of that
/// day, from 1), `batch ID...` (RewardReceivedBatch over those reward ids).
/// </summary>
public static class RewardsScreen
{
    public static int Run()
    {
        Prefabs.RegisterAll();
        using var server = Host.Serve();
        var gameState = new GameState();
        var wallet = gameState.GetWallet();
        wallet.SetAdsToken(3);
        var dailyLogin = new DailyLogin();
        gameState.SetDailyLogin(dailyLogin);
        gameState.SetMissionContainer(new[] { SampleMissions() });
        var dialogBuilder = new DialogBuilder(new ResourceLoader());
        RewardAds.Setup(new Dml.Ads.RewardAds());
        RewardAds.SetupRewardAdsPayload(1, Application.version, PluginInfo.GameCodeName, "guest");

        var page = UnityEngine.Object.Instantiate(EngineHost.GetPrefab("ISP/Prefabs/RewardPage")).GetComponent<UIRewardPage>();
        page.Setup(new UIRewardPage.SetupParam
        {
            GameState = gameState,
            DialogBuilder = dialogBuilder,
            DailyResetTimeRemain = UIRewardPage.GetTimeUntilMidnight().Ticks,
            OnWatchVideoAds = () => VideoAdsUtility.ShowVideoAds("watch_ads", null, () =>
            {
                // The server's part: one more token, and the next ad after a cooldown.
                wallet.SetAdsToken(wallet.GetAdsToken() + 1);
                page.UpdateAdsToken(wallet.GetAdsToken());
                gameState.SetVideoAdsCooldownTimer(DateTime.Now.AddSeconds(5));
            }, null, () => Debug.Log("ads not ready")),
            DailyLoginParam = new UIDailyLogin.Param
            {
                Rewards = Enumerable.Range(1, 7).Select(d => new Mission.MissionReward { Id = d % 2, Quantity = d * 5 }).ToArray(),
                LoginCount = 2
            },
            MissionCategories = gameState.GetMissionContainer(),
            ToShop = () => ChangeSceneController.OpenShop(Database.ShopCategory.None),
            ToStory = () => Debug.Log("to a story")
        });
        Host.Loop((cmd, args) =>
        {
            if (cmd == "login") dailyLogin.LoginSuccess(int.Parse(args[0]) - 1);
            else if (cmd == "batch") new RewardReceivedBatch(dialogBuilder, args.Select(ulong.Parse).ToArray()).ShowFirstQueue();
            else return false;
            return true;
        });
        return 0;
    }

    private static MissionCategory SampleMissions()
    {
        var category = new MissionCategory { Name = "daily", Title = "ภารกิจประจำวัน", ExpireAt = DateTime.Now + UIRewardPage.GetTimeUntilMidnight() };
        Mission[] missions =
        {
            new() { Id = 1, Description = "อ่านเรื่องใดก็ได้ 1 ตอน", Action = Mission.MissionAction.Story, Progression = new() { Progress = 1, Max = 1 }, Reward = new[] { new Mission.MissionReward { Id = 0, Quantity = 5 } } },
            new() { Id = 2, Description = "เปิดร้านค้า", Action = Mission.MissionAction.Shop, Progression = new() { Progress = 0, Max = 1 }, Reward = new[] { new Mission.MissionReward { Id = 1, Quantity = 1 } } },
            new() { Id = 3, Description = "อยู่ในเกม 1 นาที", IsTimeProgress = true, Progression = new() { Progress = 60000, Max = 60000 }, Reward = new[] { new Mission.MissionReward { Id = 0, Quantity = 2 } } }
        };
        foreach (var mission in missions) category.Missions.Add(mission.Id, mission);
        return category;
    }
}
