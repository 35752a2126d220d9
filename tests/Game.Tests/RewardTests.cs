/*
 * Tests the rewards page and the reward-ads wrapper. RewardPageTests instantiates the RewardPage
 * prefab and sets it up with a GameState, a dialog builder, a two-hour reset countdown, and shop
 * and story callbacks that record into went. It then inspects each category's mission rows through
 * Rows, Desc and Button. M builds missions whose only reward is item 1 with quantity ten times the
 * mission id, so an amount in a dialog identifies its mission. Claims reach the connected server
 * and are read back with Got. RewardAdsTests wires RewardAds to a Dml.Ads.RewardAds object and
 * checks mixer levels and callbacks for each outcome of VideoAdsUtility.ShowVideoAds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameEntity;
using Action = Mission.MissionAction;

/// <summary>The rewards page, its missions and dialogs, as the example's prefabs join them.</summary>
public class RewardPageTests : ServerTest
{
    private readonly GameState gameState = new GameState();
    private readonly DialogBuilder dialogs = new DialogBuilder(new ResourceLoader());
    private readonly List<string> went = new List<string>();

    /// <summary>
    /// Registers all prefabs so the page and its dialogs can be instantiated.
    /// </summary>
    public RewardPageTests() => Prefabs.RegisterAll();

    private UIRewardPage Page(UIDailyLogin.Param daily, params MissionCategory[] categories)
    {
        var page = UnityEngine.Object.Instantiate(EngineHost.GetPrefab("ISP/Prefabs/RewardPage")).GetComponent<UIRewardPage>();
        page.Setup(new UIRewardPage.SetupParam
        {
            GameState = gameState, DialogBuilder = dialogs, DailyResetTimeRemain = TimeSpan.FromHours(2).Ticks,
            DailyLoginParam = daily, MissionCategories = categories, ToShop = () => went.Add("shop"), ToStory = () => went.Add("story")
        });
        // One frame lets the page build before tests read it.
        EngineHost.Frame();
        return page;
    }

    private static MissionCategory Category(string name, params Mission[] missions) => new MissionCategory
    {
        Name = name, Title = "T " + name, ExpireAt = DateTime.Now.AddHours(1), Missions = missions.ToDictionary(m => m.Id)
    };

    private static Mission M(int id, long progress, long max, Action action = Action.None, bool received = false, bool time = false) => new Mission
    {
        Id = id, Description = "m" + id, Action = action, Received = received, IsTimeProgress = time,
        Progression = new Mission.MissionProgression { Progress = progress, Max = max },
        Reward = new[] { new Mission.MissionReward { Id = 1, Quantity = id * 10 } }
    };

    private static GameObject[] Rows(int category = 0) =>
        EngineHost.FindAll("MissionCategory(Clone)").ElementAt(category).transform.Find("Missions").Cast<Transform>().Select(t => t.gameObject).ToArray();

    private static string Desc(GameObject row) => row.transform.Find("Desc").GetComponent<UITextTMP>().text;

    /// <summary>
    /// Returns the Action button only while active, so null means the row offers no button.
    /// </summary>
    private static GameObject Button(GameObject row) => row.transform.Find("Action")?.gameObject is { activeSelf: true } b ? b : null;

    /// <summary>
    /// Invokes onClick directly and throws when the row has no active button.
    /// </summary>
    private static void Press(GameObject row) => Button(row).GetComponent<Button>().onClick.Invoke();

    [Fact]
    public void PageShowsOneResetCountdownTokensBonusAndTheDailyLogin()
    {
        // Four tokens show as 4, and with no shop notification the bonus reads 0/20.
        gameState.GetWallet().SetAdsToken(4);
        var daily = new DailyLogin();
        gameState.SetDailyLogin(daily);
        var rewards = Enumerable.Range(0, 7).Select(i => new Mission.MissionReward { Id = 0, Quantity = i }).ToArray();
        // Login count 2 stamps Day2 and not Day3 until LoginSuccess(2) reaches the DailyLogin held
        // by GameState. After that, one frame shows Day3 stamped.
        Page(new UIDailyLogin.Param { Rewards = rewards, LoginCount = 2 });

        Assert.Equal("รีเซ็ตในอีก 2 ชม.", TextOf("DailyLogin/ResetTime"));
        Assert.Equal("รีเซ็ตในอีก 2 ชม.", TextOf("Ads/ResetTime"));
        Assert.Equal("4", TextOf("Token"));
        Assert.Equal("0/20", TextOf("Bonus"));
        Assert.NotNull(EngineHost.Find("Day2/Stamp"));
        Assert.Null(EngineHost.Find("Day3/Stamp"));

        daily.LoginSuccess(2);
        EngineHost.Frame();
        Assert.NotNull(EngineHost.Find("Day3/Stamp"));

        EngineHost.Click("Help");
        EngineHost.Frame();
        Assert.Equal("ล็อกอินรายวัน", TextOf("DailyLoginInfoDialog(Clone)/Title"));
    }

    [Fact]
    public void NoDailyLoginDataHidesThePanelAndTheShopNoticeGivesTheBonus()
    {
        // The notice's video_ads remain 3 and max 15 replace the bonus text, and the default Param
        // hides the daily login panel.
        gameState.SetShopNotification(new ShopNotification("{\"video_ads\":{\"remain\":3,\"max\":15}}"));
        Page(default);
        Assert.Null(EngineHost.Find("DailyLogin"));
        Assert.Equal("3/15", TextOf("Bonus"));
    }

    [Fact]
    public void AdsCooldownBlocksTheWatchButtonWhileTimeRemainsThenClears()
    {
        Page(default);
        // A cooldown two seconds ahead turns the watch button off behind a blocker. After 2.5 s
        // the button is back and the Cooldown label gone.
        gameState.SetVideoAdsCooldownTimer(DateTime.Now.AddSeconds(2));
        EngineHost.Frame();
        Assert.Contains("WatchAds  [image]  [button off]\n      Blocker", EngineHost.ScreenText());
        Assert.Equal("2 วินาที", TextOf("Cooldown"));

        EngineHost.Run(2.5f);
        Assert.Contains("WatchAds  [image]  [button]\n    ResetTime", EngineHost.ScreenText());
        Assert.Null(EngineHost.Find("Cooldown"));
    }

    [Fact]
    public void MissionsShowOnePanelACategoryUnclaimedFirstWithTheirButtons()
    {
        // Unclaimed missions keep their given order and the received m1 goes last. The time
        // mission's 90000 reads as one minute thirty seconds, so these values are in milliseconds.
        Page(default, Category("daily", M(1, 1, 1, received: true), M(2, 3, 3), M(3, 0, 1, Action.Shop), M(4, 1, 2, Action.Story), M(5, 0, 1), M(6, 90000, 90000, time: true)),
            Category("weekly", M(7, 0, 5)));

        Assert.Equal(new[] { "T daily", "T weekly" }, EngineHost.FindAll("Title").Select(t => t.GetComponent<UITextTMP>().text));
        Assert.Equal("เหลือเวลาอีก 01:00:00", TextOf("RemainTime"));
        var rows = Rows();
        Assert.Equal(new[] { "m2", "m3", "m4", "m5", "m6", "m1" }, rows.Select(Desc));
        Assert.Equal("3/3", rows[0].transform.Find("Progress").GetComponent<Text>().text);
        Assert.Equal("เหลือเวลาอีก 1 นาที 30 วินาที", rows[4].transform.Find("Progress").GetComponent<Text>().text);
        Assert.Equal("Ticket", rows[0].transform.Find("Icon").Cast<Transform>().Single(t => t.gameObject.activeSelf).name);
        Assert.Equal("20", rows[0].transform.Find("Amount").GetComponent<UITextTMP>().text);

        // A complete mission gets the claim label, and the Shop and Story actions get the go
        // label. The incomplete m5 with no action gets no button, and the received m1 gets none
        // plus an active blocker.
        Assert.Equal(new[] { "รับรางวัล", "ไป", "ไป" }, rows.Take(3).Select(r => Button(r).GetComponentInChildren<UITextTMP>().text));
        Assert.Null(Button(rows[3]));
        Assert.Null(Button(rows[5]));
        Assert.True(rows[5].transform.Find("Blocker").gameObject.activeSelf);
        Press(rows[1]);
        Press(rows[2]);
        Assert.Equal(new[] { "shop", "story" }, went);
    }

    [Fact]
    public void ClaimingSendsTheClaimAndQueuesOneRewardDialogAtATime()
    {
        // Each press sends receive_mission_reward with its mission id, and the first row loses its
        // button at once.
        Page(default, Category("daily", M(2, 3, 3), M(3, 1, 1)));
        Press(Rows()[0]);
        Press(Rows()[1]);
        WaitFor(() => Got("receive_mission_reward").Length == 2);
        Assert.EndsWith("\"mission_id\":3}", Got("receive_mission_reward")[1]);
        Assert.Null(Button(Rows()[0]));
        EngineHost.Frame();

        // Only one reward dialog is open at a time: +20 first, and closing it brings a new dialog
        // showing +30.
        var dialog = EngineHost.FindAll("RewardReceiveDialog(Clone)").Single();
        Assert.Equal("ได้รับรางวัลจากภารกิจ", TextOf("RewardReceiveDialog(Clone)/Header"));
        Assert.Equal("+ 20", TextOf("RewardReceiveDialog(Clone)/Amount"));
        Assert.NotNull(EngineHost.Find("Icon/MissionReward"));
        EngineHost.Click("Close");
        EngineHost.Frame();
        Assert.NotEqual(dialog, EngineHost.Find("RewardReceiveDialog(Clone)"));
        Assert.Equal("+ 30", TextOf("RewardReceiveDialog(Clone)/Amount"));
    }

    [Fact]
    public void UpdateMissionProgressRefreshesRowsInPlaceMovesClaimedLastAndAddsNew()
    {
        var page = Page(default, Category("daily", M(1, 0, 2, Action.Story), M(2, 0, 1, Action.Shop)));
        var before = Rows();
        // The existing row objects are reused. m1, now received, moves last with its blocker. m2
        // becomes claimable and moves first, and the new m8 gets a fresh row between them.
        page.UpdateMissionProgress(new[] { Category("daily", M(1, 2, 2, received: true), M(2, 1, 1), M(8, 0, 1)) });
        var after = Rows();
        Assert.Equal(new[] { "m2", "m8", "m1" }, after.Select(Desc));
        Assert.Same(before[0], after[2]);
        Assert.Same(before[1], after[0]);
        Assert.True(after[2].transform.Find("Blocker").gameObject.activeSelf);
        Assert.Equal("รับรางวัล", Button(after[0]).GetComponentInChildren<UITextTMP>().text);
    }

    [Fact]
    public void ATimeMissionWhoseTimeIsUpCanBeClaimedUnlessClaimed()
    {
        Page(default, Category("daily", M(6, 0, 60000, time: true), M(9, 0, 60000, received: true, time: true)));
        // Within half a second m6 offers the claim button and the page sends
        // update_mission_time_progress, while the received m9 never gets a button.
        EngineHost.Run(0.5f);
        Assert.Equal("รับรางวัล", Button(Rows()[0]).GetComponentInChildren<UITextTMP>().text);
        Assert.Null(Button(Rows()[1]));
        WaitFor(() => Got("update_mission_time_progress").Length > 0);
    }

    [Fact]
    public void ATimeMissionSetUpAgainCountsOnlyItsNewTime()
    {
        var page = Page(default, Category("daily", M(6, 1000, 60000, time: true)));
        // Setting the mission up again as received leaves no button after 2 s and one
        // CountdownTimerUI in the row, so the first countdown does not run beside the new one.
        page.UpdateMissionProgress(new[] { Category("daily", M(6, 5000, 60000, received: true, time: true)) });
        EngineHost.Run(2f);
        Assert.Null(Button(Rows()[0]));
        Assert.Single(Rows()[0].GetComponentsInChildren<CountdownTimerUI>());
    }

    [Fact]
    public void RewardReceivedBatchShowsOneDialogAnIdInOrder()
    {
        // Ids 0 and 1 show the Diamond and then the Ticket detail. Each Close brings the next
        // dialog, and after the last none remains.
        new RewardReceivedBatch(dialogs, new ulong[] { 0, 1 }).ShowFirstQueue();
        EngineHost.Frame();
        Assert.Equal("DiamondDetail", EngineHost.Find("Icon/Diamond") ? Detail() : null);
        EngineHost.Click("Close");
        EngineHost.Run(0.1f);
        Assert.Equal("TicketDetail", EngineHost.Find("Icon/Ticket") ? Detail() : null);
        EngineHost.Click("Close");
        EngineHost.Run(0.1f);
        Assert.Null(EngineHost.Find("RewardReceiveDialog(Clone)"));
    }

    /// <summary>
    /// Name of the single active child ending in Detail; it throws if none or several are active.
    /// </summary>
    private static string Detail() => EngineHost.FindAll("RewardReceiveDialog(Clone)").Single().transform.Cast<Transform>()
        .Single(t => t.name.EndsWith("Detail") && t.gameObject.activeSelf).name;

    [Fact]
    public void TimeUntilMidnightCountsToMidnightInUtcPlus7()
    {
        TimeSpan left = UIRewardPage.GetTimeUntilMidnight();
        TimeSpan at = (DateTime.UtcNow.AddHours(7) + left).TimeOfDay;
        Assert.InRange(left, TimeSpan.Zero, TimeSpan.FromDays(1));
        // The current time in UTC+7 plus the result must land within a second of midnight on
        // either side, which allows for the clock moving between the two reads.
        Assert.True(at < TimeSpan.FromSeconds(1) || at > TimeSpan.FromDays(1) - TimeSpan.FromSeconds(1));
    }
}

public class RewardAdsTests : EngineTest
{
    private readonly Dml.Ads.RewardAds ads = new Dml.Ads.RewardAds();
    private readonly List<string> calls = new List<string>();

    public RewardAdsTests()
    {
        RewardAds.Setup(ads);
        // The payload makes Show send custom data. Mixer levels of -5 and -3 make it visible
        // whether muting is undone.
        RewardAds.SetupRewardAdsPayload(1, "1.0", "game", "user");
        SoundController.Mixer.SetFloat("MusicVolume", -5f);
        SoundController.Mixer.SetFloat("SoundVolume", -3f);
    }

    private string Levels()
    {
        SoundController.Mixer.GetFloat("MusicVolume", out float music);
        SoundController.Mixer.GetFloat("SoundVolume", out float sound);
        return music + " " + sound;
    }

    /// <summary>
    /// The fifth callback is null. Every other outcome records its own entry, and start and earn
    /// also record the mixer levels at that moment.
    /// </summary>
    private void Watch() => VideoAdsUtility.ShowVideoAds("watch", () => calls.Add("start " + Levels()), () => calls.Add("earn " + Levels()),
        () => calls.Add("skip"), () => calls.Add("not ready"), null, () => calls.Add("failed"));

    [Fact]
    public void AReadyAdMutesWhilePlayingRewardsOnEarningAndPutsTheLevelsBack()
    {
        Watch();
        // Both levels read -80 while the ad plays and when the reward is earned, then return to -5
        // -3. The custom data carries the placement watch under r.
        Assert.Equal(new[] { "start -80 -80", "earn -80 -80" }, calls);
        Assert.Equal("-5 -3", Levels());
        Assert.Contains("\"r\":\"watch\"", ads.LastCustomData);
        Assert.True(RewardAds.IsReady);
    }

    [Fact]
    public void NotReadyFailedNoPayloadAndNoAdsEachTakeTheirOwnPath()
    {
        // NotReady takes the not-ready path and a ShowError takes the failed path, each leaving
        // the levels untouched.
        ads.Ready = Dml.Ads.AdsReady.NotReady;
        Watch();
        ads.Ready = Dml.Ads.AdsReady.Ready;
        ads.ShowError = "no fill";
        Watch();
        Assert.Equal(new[] { "not ready", "failed" }, calls);
        Assert.Equal("-5 -3", Levels());

        ads.ShowError = null;
        // Clearing the private static payload by reflection makes Show pass no custom data.
        typeof(RewardAds).GetField("payload", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        RewardAds.Show(() => calls.Add("reward"));
        Assert.Null(ads.LastCustomData);

        RewardAds.Setup(null);
        RewardAds.Show(() => calls.Add("reward"));
        // Across the Show without a payload and the Show after Setup(null), the reward callback
        // runs once in total.
        Assert.Equal(new[] { "not ready", "failed", "reward" }, calls);
    }
}
