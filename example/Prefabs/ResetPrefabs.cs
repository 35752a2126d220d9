using Dml.UIKit;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The reset and checkpoint prefabs: the reset-story dialog, the checkpoint dialog and its entry,
/// the confirm-purchase dialog, and the checkpoint category with its saved, empty and add slots.
/// </summary>
public static class ResetPrefabs
{
    public const string Category = "ISP/Prefabs/CheckpointCategory";
    /// <summary>
    /// These paths are used only in this file. Category stays public for lookups from elsewhere.
    /// </summary>
    const string Entry = "ISP/Prefabs/ResetCheckpointEntry";
    const string SavedSlot = "ISP/Prefabs/CheckpointSavedSlot";
    const string EmptySlot = "ISP/Prefabs/CheckpointEmptySlot";
    const string AddSlot = "ISP/Prefabs/CheckpointAddSlot";

    public static void Register()
    {
        EngineHost.RegisterPrefab("ISP/Prefabs/ResetStoryDialog", () =>
        {
            var root = Dialog("ResetStoryDialog", out UIResetStory view);
            view.Set("title", root.Label("Title"))
                .Set("content", root.Child<UITextTMP>("Content"))
                .Set("resetStoryButton", Btn(root, "Reset"))
                .Set("resetToCheckpointButton", Btn(root, "Checkpoint"))
                .Set("cancelBtn", Btn(root, "Cancel"));
            return root;
        });
        EngineHost.RegisterPrefab("ISP/Prefabs/ResetCheckpointDialog", () =>
        {
            var root = Dialog("ResetCheckpointDialog", out UIResetCheckpoint view);
            root.Label("Title", "จุดเช็กพอยต์");
            view.Set("parent", root.Child("Entries").transform)
                .Set("entryTemplate", EngineHost.GetPrefab(Entry).GetComponent<UIResetCheckpointEntry>());
            // Close calls the view's DoClose directly and has no ButtonManager field of its own.
            root.Button("Close", view.DoClose);
            return root;
        });
        EngineHost.RegisterPrefab(Entry, () =>
        {
            var root = new GameObject("Entry");
            root.AddComponent<Image>();
            root.AddComponent<UIResetCheckpointEntry>().Set("button", root.AddComponent<ButtonManager>()).Set("title", root.Label("Title"))
                .Set("image", root.Child<Image>("Image")).Set("cost", root.Label("Cost"));
            return root;
        });
        EngineHost.RegisterPrefab("ISP/Prefabs/ConfirmPurchaseWithCurrencyDialog", () =>
        {
            var root = Dialog("ConfirmPurchaseWithCurrencyDialog", out UIConfirmPurchaseWithCurrency view);
            view.Set("title", root.Label("Title")).Set("message", root.Label("Message"));
            var confirm = Btn(root, "Confirm");
            // The label and the currency pages are children of the confirm button, so they move
            // and show with it.
            view.Set("confirmButton", confirm).Set("confirmText", confirm.gameObject.Label("Label"))
                .Set("currencySelecter", Currency(confirm.gameObject)).Set("cancelButton", Btn(root, "Cancel"));
            return root;
        });
        EngineHost.RegisterPrefab(Category, () =>
        {
            var root = new GameObject("CheckpointCategory");
            // The category needs all three slot prefabs registered by the time it is built. Each
            // becomes a template under Slots.
            root.AddComponent<CheckpointCategory>().Set("seeAllBtn", Btn(root, "SeeAll")).Set("parent", root.Child("Slots").transform)
                .Set("savedSlotTemplate", EngineHost.GetPrefab(SavedSlot).GetComponent<CheckpointSavedSlot>())
                .Set("emptySlotTemplate", EngineHost.GetPrefab(EmptySlot).GetComponent<CheckpointSlot>())
                .Set("addSlotTemplate", EngineHost.GetPrefab(AddSlot).GetComponent<CheckpointAddSlot>());
            return root;
        });
        EngineHost.RegisterPrefab(SavedSlot, () =>
        {
            var root = Slot<CheckpointSavedSlot>("SavedSlot", out CheckpointSavedSlot slot);
            // Child order gives the page index: Enter is page 0 and Save is page 1.
            var mode = root.Child<PageSelecter>("Mode");
            mode.gameObject.Child<Image>("Enter");
            mode.gameObject.Child<Image>("Save");
            slot.Set("indexText", root.Child<TextMeshProUGUI>("Index")).Set("titleText", root.Child<TextMeshProUGUI>("Title"))
                .Set("image", root.Child<Image>("Image")).Set("modeSelecter", mode);
            return root;
        });
        // The empty slot is a bare CheckpointSlot: just its Image and its button.
        EngineHost.RegisterPrefab(EmptySlot, () => Slot<CheckpointSlot>("EmptySlot", out _));
        EngineHost.RegisterPrefab(AddSlot, () =>
        {
            var root = Slot<CheckpointAddSlot>("AddSlot", out CheckpointAddSlot slot);
            slot.Set("priceText", root.Child<TextMeshProUGUI>("Price")).Set("currencySelecter", Currency(root));
            return root;
        });
    }

    static GameObject Dialog<T>(string name, out T view) where T : Component
    {
        var root = new GameObject(name);
        // Every dialog root gets its own Canvas.
        root.AddComponent<Canvas>();
        view = root.AddComponent<T>();
        return root;
    }

    static ButtonManager Btn(GameObject parent, string name) => parent.Button(name).gameObject.AddComponent<ButtonManager>();

    /// <summary>A slot: its button on the root, wired to the slot view.</summary>
    static GameObject Slot<T>(string name, out T slot) where T : CheckpointSlot
    {
        var root = new GameObject(name);
        root.AddComponent<Image>();
        slot = root.AddComponent<T>();
        slot.Set("button", root.AddComponent<ButtonManager>());
        return root;
    }

    /// <summary>The currency icon pages, in CurrencyType order from Diamond.</summary>
    static PageSelecter Currency(GameObject parent)
    {
        // Child order is page order. A new currency needs its child added at its CurrencyType
        // position.
        var pages = parent.Child<PageSelecter>("Currency");
        pages.gameObject.Child<Image>("Diamond");
        pages.gameObject.Child<Image>("Ticket");
        return pages;
    }
}
