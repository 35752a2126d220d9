using System;
using Dml.AddressableAssets;
using UnityEngine;

/// <summary>
/// `screen reset`: the story screen's part (not in this code) around the reset-story dialog and the
/// checkpoint category, for a sample story with two checkpoints; clicks go to the server stand-in,
/// which prints what it gets, and the category's clicks print what they give.
/// </summary>
public static class ResetScreen
{
    public const int StoryId = 12;

    public static int Run()
    {
        Prefabs.RegisterAll();
        using var server = Host.Serve();
        var loader = new ResourceLoader(new Addressables(), null, new Database());
        var checkpoint = Sample(loader);
        OpenResetStory(loader, new DialogBuilder(loader), checkpoint.Data, () => Console.WriteLine("reset story " + StoryId));
        NewCategory().Setup(new CheckpointCategory.SetupParam
        {
            checkpointDatas = checkpoint.Data,
            slotCount = checkpoint.SlotCount,
            addSlotCost = checkpoint.UnlockCost,
            enableEmptyClick = true,
            showEmptySlot = true,
            showAddSlot = true,
            onEmptyClick = () => Console.WriteLine("empty slot"),
            onAddClick = () => Console.WriteLine("add slot for " + checkpoint.UnlockCost),
            onSavedSlotClick = (id, label) => Console.WriteLine("saved slot: story " + id + " label " + label),
            onSeeAll = () => Console.WriteLine("see all checkpoints"),
        });
        // The dialog's prefab loads in a later frame.
        EngineHost.Run(0.1f);
        Host.Loop();
        return 0;
    }

    /// <summary>The sample story's checkpoints: two saved, four slots, a slot costs 50.</summary>
    public static Checkpoint Sample(ResourceLoader loader) => new Checkpoint(new[]
    {
        Data(loader, "chapter2", "บทที่ 2 ทางแยก", 5, "crossroads", 0),
        Data(loader, "chapter3", "บทที่ 3 ริมแม่น้ำ", 10, "riverside", 1),
    }, 4, 50);

    static Checkpoint.CheckpointData Data(ResourceLoader loader, string label, string title, int cost, string image, int index) => new Checkpoint.CheckpointData
    {
        storyId = StoryId, label = label, title = title, resetCost = cost, index = index,
        loadImage = callback => loader.LoadNovelCG(image, callback),
    };

    /// <summary>The reset-story dialog from its prefab, as the story screen opens it.</summary>
    public static void OpenResetStory(ResourceLoader loader, DialogBuilder dialogs, Checkpoint.CheckpointData[] checkpoints, Action onReset)
    {
        loader.LoadAndNewUI("ResetStoryDialog", ui => ui.GetComponent<UIResetStory>().Setup(new UIResetStory.Param
        {
            Title = "เริ่มเรื่องใหม่",
            Content = "ต้องการเริ่มอ่านเรื่องนี้ใหม่ตั้งแต่ต้นหรือไม่",
            OnResetStory = onReset,
            DialogBuilder = dialogs,
            CheckpointDatas = checkpoints,
        }));
    }

    public static CheckpointCategory NewCategory() => UnityEngine.Object.Instantiate(EngineHost.GetPrefab(ResetPrefabs.Category)).GetComponent<CheckpointCategory>();
}
