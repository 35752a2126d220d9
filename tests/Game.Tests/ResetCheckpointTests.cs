/*
 * Tests the reset-story dialog and the checkpoint category, both built from registered prefabs and
 * a sample story. ResetKit builds a ResourceLoader after handing two images to the test asset
 * hook. It also reads a sprite name from an Image, and clicks a named object, then runs 0.1 s so
 * the resulting UI change is there to inspect. ResetStoryTests opens the dialog through
 * ResetScreen and walks to the checkpoint list and its confirmation. It checks what reaches the
 * server and the analytics log. CheckpointCategoryTests sets up a CheckpointCategory directly and
 * checks slot order, texts, click handlers and the errors for missing templates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dml.AddressableAssets;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Shared by the reset and checkpoint tests: the example's prefabs and sample story, images loaded through ResourceLoader.</summary>
static class ResetKit
{
    public static ResourceLoader Loader(Action<string> asset)
    {
        // Both images are registered before the loader is built, so sample checkpoints can resolve
        // the crossroads and riverside sprites.
        asset("Addressables/cg/crossroads.png");
        asset("Addressables/cg/riverside.png");
        ResetPrefabs.Register();
        return new ResourceLoader(new Addressables(), null, new Database());
    }

    /// <summary>
    /// The ?. yields null for an Image without a sprite, but a missing object still throws.
    /// </summary>
    public static string Image(string path) => EngineHost.Find(path).GetComponent<Image>().sprite?.name;

    public static void Click(string name)
    {
        // Asserting the click hit something makes a missing button fail here and not at a later
        // lookup.
        Assert.True(EngineHost.Click(name));
        EngineHost.Run(0.1f);
    }
}

/// <summary>The reset-story dialog as the example's story screen opens it, with the server stand-in.</summary>
public class ResetStoryTests : ServerTest
{
    readonly ResourceLoader loader;
    readonly List<string> log = new List<string>();

    /// <summary>
    /// Asset is the inherited hook, passed in so ResetKit can register images for this test
    /// instance.
    /// </summary>
    public ResetStoryTests() => loader = ResetKit.Loader(key => Asset(key));

    void Open(Checkpoint.CheckpointData[] checkpoints)
    {
        // The last callback records "reset" so a test can tell whether the plain reset path ran.
        ResetScreen.OpenResetStory(loader, new DialogBuilder(loader), checkpoints, () => log.Add("reset"));
        EngineHost.Run(0.1f);
    }

    [Fact]
    public void ACheckpointChosenAndConfirmedSendsTheResetToItsStoryAndLabel()
    {
        // With checkpoints present the dialog offers Checkpoint and hides Cancel.
        Open(ResetScreen.Sample(loader).Data);
        Assert.Equal("เริ่มเรื่องใหม่", TextOf("ResetStoryDialog(Clone)/Title"));
        Assert.Equal("ต้องการเริ่มอ่านเรื่องนี้ใหม่ตั้งแต่ต้นหรือไม่", TextOf("ResetStoryDialog(Clone)/Content"));
        Assert.Null(EngineHost.Find("ResetStoryDialog(Clone)/Cancel"));

        // Choosing Checkpoint closes the reset dialog and lists each checkpoint as title, cost and
        // image name. For example, the second entry costs 10 and shows riverside.
        ResetKit.Click("ResetStoryDialog(Clone)/Checkpoint");
        Assert.Null(EngineHost.Find("ResetStoryDialog(Clone)"));
        Assert.Equal(new[] { "บทที่ 2 ทางแยก 5 crossroads", "บทที่ 3 ริมแม่น้ำ 10 riverside" },
            new[] { "Checkpoint1", "Checkpoint2" }.Select(e => $"{TextOf(e + "/Title")} {TextOf(e + "/Cost")} {ResetKit.Image(e + "/Image")}"));

        ResetKit.Click("Checkpoint2");
        // The confirmation names the chosen chapter, shows the cost 10 on its button and pays with
        // Ticket, not Diamond.
        Assert.Equal("ต้องการเข้าจุดเช็กพอยต์\nบทที่ 3 ริมแม่น้ำ\nหรือไม่", TextOf("ConfirmPurchaseWithCurrencyDialog(Clone)/Message"));
        Assert.Equal("เข้าเลย 10", TextOf("Confirm/Label"));
        Assert.NotNull(EngineHost.Find("Confirm/Currency/Ticket"));
        Assert.Null(EngineHost.Find("Confirm/Currency/Diamond"));

        ResetKit.Click("Confirm");
        // The packet carries story id 12 and the chosen label chapter3, and analytics logs the
        // same pair. The reset callback is not called on this path.
        WaitFor(() => Got("reset_story_to_checkpoint").Length == 1);
        Assert.Equal("server got: {\"cmd\":\"reset_story_to_checkpoint\",\"story_id\":12,\"label\":\"chapter3\"}", Got("reset_story_to_checkpoint")[0]);
        Assert.Contains("Log: Analytics event: reset_to_checkpoint story_id=12 label=chapter3", EngineHost.Logs);
        Assert.Null(EngineHost.Find("ConfirmPurchaseWithCurrencyDialog(Clone)"));
        Assert.Empty(log);
    }

    [Fact]
    public void WithoutCheckpointsCancelShowsInsteadAndResetRunsOnResetStoryThenCloses()
    {
        // An empty array and null both hide Checkpoint. The empty case is closed with Cancel and
        // the null case with Reset, and only Reset runs the callback, once.
        Open(new Checkpoint.CheckpointData[0]);
        Assert.Null(EngineHost.Find("ResetStoryDialog(Clone)/Checkpoint"));
        ResetKit.Click("ResetStoryDialog(Clone)/Cancel");
        Assert.Null(EngineHost.Find("ResetStoryDialog(Clone)"));

        Open(null);
        Assert.Null(EngineHost.Find("ResetStoryDialog(Clone)/Checkpoint"));
        ResetKit.Click("Reset");
        Assert.Null(EngineHost.Find("ResetStoryDialog(Clone)"));
        Assert.Equal(new[] { "reset" }, log);
    }

    [Fact]
    public void CancellingTheConfirmationSendsNothingAndLeavesTheCheckpointsOpen()
    {
        Open(ResetScreen.Sample(loader).Data);
        ResetKit.Click("ResetStoryDialog(Clone)/Checkpoint");
        ResetKit.Click("Checkpoint1");
        ResetKit.Click("ConfirmPurchaseWithCurrencyDialog(Clone)/Cancel");
        Assert.Null(EngineHost.Find("ConfirmPurchaseWithCurrencyDialog(Clone)"));
        Assert.NotNull(EngineHost.Find("ResetCheckpointDialog(Clone)"));
        // The server reads one connection in order: once the ping is in, a reset sent before it would be too.
        NetworkHelper.SendPing();
        WaitFor(() => Got("ping").Length == 1);
        Assert.Empty(Got("reset_story_to_checkpoint"));
        // Cancelling must keep analytics silent as well as the server.
        Assert.DoesNotContain(EngineHost.Logs, l => l.Contains("reset_to_checkpoint"));
    }
}

/// <summary>The checkpoint category from the example's prefab with the sample story's checkpoints.</summary>
public class CheckpointCategoryTests : EngineTest
{
    readonly Checkpoint checkpoint;
    readonly CheckpointCategory category;
    readonly List<string> log = new List<string>();

    public CheckpointCategoryTests()
    {
        // Sample supplies the checkpoints, slot count and unlock cost. NewCategory instantiates
        // the category each test sets up.
        checkpoint = ResetScreen.Sample(ResetKit.Loader(key => Asset(key)));
        category = ResetScreen.NewCategory();
    }

    /// <summary>
    /// Each callback appends a distinct entry to log, and saved slots record the id and label
    /// passed to them, so a click sequence compares as one list. onSeeAll records the seeAll text
    /// of this particular SetupParam, which shows which Setup's handler survived.
    /// </summary>
    CheckpointCategory.SetupParam Param(bool showEmpty = true, bool showAdd = true, bool enableEmpty = true, string seeAll = "see all") => new CheckpointCategory.SetupParam
    {
        checkpointDatas = checkpoint.Data,
        slotCount = checkpoint.SlotCount,
        addSlotCost = checkpoint.UnlockCost,
        enableEmptyClick = enableEmpty,
        showEmptySlot = showEmpty,
        showAddSlot = showAdd,
        onEmptyClick = () => log.Add("empty"),
        onAddClick = () => log.Add("add"),
        onSavedSlotClick = (id, label) => log.Add($"saved {id} {label}"),
        onSeeAll = () => log.Add(seeAll),
        savedSlotClickMode = 1,
    };

    string[] Slots()
    {
        // Running 0.1 s first lets the rebuild after Setup or UpdateData happen before the
        // children of Slots are listed in order.
        EngineHost.Run(0.1f);
        return category.transform.Find("Slots").Cast<Transform>().Select(t => t.name).ToArray();
    }

    [Fact]
    public void SavedSlotsComeFirstThenEmptySlotsThenTheAddSlotEachClickGivingItsOwn()
    {
        category.Setup(Param(enableEmpty: false));
        // Empty slots fill the slot count after the saved ones: the sample's two saved are
        // followed by two empty. Later, UpdateData with one saved and slotCount 2 leaves one empty
        // slot.
        Assert.Equal(new[] { "SavedSlot1", "SavedSlot2", "EmptySlot(Clone)", "EmptySlot(Clone)", "AddSlot(Clone)" }, Slots());
        // Index shows the slot position 2, not a cost. savedSlotClickMode 1 shows the Save mode
        // and not Enter, and the add price 50 is paid in Diamond.
        Assert.Equal("บทที่ 3 ริมแม่น้ำ 2 riverside", $"{TextOf("SavedSlot2/Title")} {TextOf("SavedSlot2/Index")} {ResetKit.Image("SavedSlot2/Image")}");
        Assert.NotNull(EngineHost.Find("SavedSlot2/Mode/Save"));
        Assert.Null(EngineHost.Find("SavedSlot2/Mode/Enter"));
        Assert.Equal("50", TextOf("AddSlot(Clone)/Price"));
        Assert.NotNull(EngineHost.Find("AddSlot(Clone)/Currency/Diamond"));
        Assert.Null(EngineHost.Find("AddSlot(Clone)/Currency/Ticket"));

        foreach (var slot in new[] { "SavedSlot2", "SavedSlot1", "EmptySlot(Clone)", "AddSlot(Clone)", "SeeAll" })
        {
            EngineHost.Click(slot);
        }
        // With enableEmptyClick false the empty slot's click records nothing, so five clicks leave
        // four entries.
        Assert.Equal(new[] { "saved 12 chapter3", "saved 12 chapter2", "add", "see all" }, log);
    }

    [Fact]
    public void UpdateDataRebuildsWithTheSameHandlersAndSetupAgainReplacesSeeAll()
    {
        // The second Setup replaces the see-all handler without duplicating slots. UpdateData
        // keeps the handlers while rebuilding with one saved slot, slotCount 2 and price 60.
        category.Setup(Param(seeAll: "see all 1"));
        category.Setup(Param(seeAll: "see all 2"));
        Assert.Equal(new[] { "SavedSlot1", "SavedSlot2", "EmptySlot(Clone)", "EmptySlot(Clone)", "AddSlot(Clone)" }, Slots());
        category.UpdateData(new CheckpointCategory.UpdateParam { checkpointDatas = checkpoint.Data.Take(1).ToArray(), slotCount = 2, addSlotCost = 60 });
        Assert.Equal(new[] { "SavedSlot1", "EmptySlot(Clone)", "AddSlot(Clone)" }, Slots());
        Assert.Equal("60", TextOf("AddSlot(Clone)/Price"));

        foreach (var slot in new[] { "SeeAll", "SavedSlot1", "EmptySlot(Clone)", "AddSlot(Clone)" })
        {
            EngineHost.Click(slot);
        }
        Assert.Equal(new[] { "see all 2", "saved 12 chapter2", "empty", "add" }, log);
    }

    [Fact]
    public void HiddenEmptyAndAddSlotsLeaveTheSavedOnesUpToTheSlotCount()
    {
        category.Setup(Param(showEmpty: false, showAdd: false));
        Assert.Equal(new[] { "SavedSlot1", "SavedSlot2" }, Slots());
        // With empty and add slots hidden, saved slots are cut to slotCount: two checkpoints and
        // slotCount 1 give one slot.
        category.UpdateData(new CheckpointCategory.UpdateParam { checkpointDatas = checkpoint.Data, slotCount = 1 });
        Assert.Equal(new[] { "SavedSlot1" }, Slots());
    }

    [Theory]
    [InlineData("savedSlotTemplate", "Missing checkpoint saved slot template")]
    [InlineData("emptySlotTemplate", "Missing checkpoint empty slot template")]
    [InlineData("addSlotTemplate", "Missing checkpoint add slot template")]
    public void AMissingTemplateFailsWithItsMessage(string template, string message)
    {
        // Set clears the named template, and Setup must then throw a plain Exception whose message
        // names it.
        category.Set(template, null);
        Assert.Equal(message, Assert.Throws<Exception>(() => category.Setup(Param())).Message);
    }
}
