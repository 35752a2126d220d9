using Dml.UIKit;
using UnityEngine;

/// <summary>
/// The rewards area's prefabs: the rewards page with its mission category and mission row templates,
/// the reward dialog and the daily login info dialog. A reward icon shows page Id of its icons.
/// </summary>
public static class RewardPrefabs
{
    /// <summary>
    /// The array index is the page Id: Diamond is 0, Ticket is 1 and MissionReward is 6. Reordering
    /// changes which icon an Id shows.
    /// </summary>
    private static readonly string[] Icons = { "Diamond", "Ticket", "Reward2", "Reward3", "Reward4", "Reward5", "MissionReward" };

    public static void Register()
    {
        EngineHost.RegisterPrefab("ISP/Prefabs/RewardPage", RewardPage);
        EngineHost.RegisterPrefab("ISP/Prefabs/RewardMissionCategory", MissionCategory);
        EngineHost.RegisterPrefab("ISP/Prefabs/RewardMissionDetail", MissionDetail);
        EngineHost.RegisterPrefab("ISP/Prefabs/RewardReceiveDialog", RewardReceive);
        EngineHost.RegisterPrefab("ISP/Prefabs/DailyLoginInfoDialog", () => CorePrefabs.TextContent("DailyLoginInfoDialog"));
    }

    private static PageSelecter Icon(GameObject parent)
    {
        var icon = parent.Child<PageSelecter>("Icon");
        // Each icon page starts inactive.
        foreach (string name in Icons) icon.gameObject.Child(name, false);
        return icon;
    }

    private static ButtonManager Button(GameObject parent, string name) => parent.Button(name).gameObject.AddComponent<ButtonManager>();

    private static GameObject RewardPage()
    {
        var root = new GameObject("RewardPage");
        var daily = root.Child("DailyLogin");
        // There are seven days. Slot i is named Day(i+1), so Day1 sits at index 0.
        var slots = new UIDailyLoginSlot[7];
        for (int i = 0; i < slots.Length; i++)
        {
            var day = daily.Child("Day" + (i + 1));
            slots[i] = day.AddComponent<UIDailyLoginSlot>().Set("rewardIcon", Icon(day))
                .Set("amountText", day.Child<UITextTMP>("Amount")).Set("stamp", day.Child("Stamp", false));
        }
        // The slots go in day order. The component added here is fetched again below, so this step
        // must come first.
        daily.AddComponent<UIDailyLogin>().Set("slots", slots).Set("helpButton", Button(daily, "Help"));
        var ads = root.Child("Ads");
        var watch = Button(ads, "WatchAds");
        root.AddComponent<UIRewardPage>()
            .Set("_dailyResetTimer", root.AddComponent<CountdownTimerUI>())
            .Set("_dailyLoginTimerText", daily.Child<UIText>("ResetTime"))
            .Set("_dailyLoginUI", daily.GetComponent<UIDailyLogin>())
            .Set("_adsResetTimerText", ads.Child<UIText>("ResetTime"))
            .Set("_adsTokenText", ads.Child<UITextTMP>("Token"))
            .Set("_adsBonusText", ads.Child<UITextTMP>("Bonus"))
            .Set("_adsButton", watch)
            .Set("_adsCooldownTimer", ads.AddComponent<CountdownTimerUI>())
            .Set("_adsCooldownText", ads.Child<UIText>("Cooldown"))
            .Set("_adsButtonBlocker", new[] { watch.gameObject.Child("Blocker", false) })
            .Set("_missionCategoryTemplate", EngineHost.GetPrefab("ISP/Prefabs/RewardMissionCategory").GetComponent<UIRewardPageMissionCategory>())
            .Set("_missionCategoryParent", root.Child("Missions").transform);
        return root;
    }

    private static GameObject MissionCategory()
    {
        var root = new GameObject("MissionCategory");
        root.AddComponent<UIRewardPageMissionCategory>()
            .Set("titleText", root.Child<UITextTMP>("Title"))
            .Set("remainTimeText", root.Child<UIText>("RemainTime"))
            .Set("missionParent", root.Child("Missions").transform)
            .Set("missionTemplate", EngineHost.GetPrefab("ISP/Prefabs/RewardMissionDetail").GetComponent<UIRewardPageMissionDetail>())
            .Set("timer", root.AddComponent<CountdownTimerUI>());
        return root;
    }

    private static GameObject MissionDetail()
    {
        var root = new GameObject("Mission");
        var button = Button(root, "Action");
        root.AddComponent<UIRewardPageMissionDetail>()
            .Set("descText", root.Child<UITextTMP>("Desc"))
            .Set("progressText", root.Child<UIText>("Progress"))
            .Set("reward", Icon(root))
            .Set("rewardAmountText", root.Child<UITextTMP>("Amount"))
            .Set("button", button)
            .Set("buttonText", button.gameObject.Child<UITextTMP>("Label"))
            .Set("blocker", root.Child("Blocker", false));
        return root;
    }

    private static GameObject RewardReceive()
    {
        var root = new GameObject("RewardReceiveDialog");
        root.AddComponent<Canvas>();
        var header = root.Child<UITextTMP>("Header");
        // The header text is fixed here, before the view receives it.
        header.text = "ได้รับรางวัล";
        root.AddComponent<UIRewardReceive>()
            .Set("rewardIcon", Icon(root))
            .Set("headerText", header)
            .Set("amountText", root.Child<UITextTMP>("Amount"))
            .Set("diamondDetail", root.Label("DiamondDetail", "เพชร").gameObject)
            .Set("ticketDetail", root.Label("TicketDetail", "ตั๋ว").gameObject)
            .Set("closeButton", Button(root, "Close"));
        return root;
    }
}
