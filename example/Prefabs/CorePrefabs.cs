using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The prefabs of the engine-only parts: the capture-screen blocker and the plain text dialog.
/// </summary>
public static class CorePrefabs
{
    public static void Register()
    {
        EngineHost.RegisterPrefab("ISP/Prefabs/CaptureScreenBlocker", CaptureScreenBlocker);
        EngineHost.RegisterPrefab("ISP/Prefabs/UITextContent", () => TextContent("UITextContent"));
    }

    public static GameObject CaptureScreenBlocker()
    {
        var root = new GameObject("CaptureScreenBlocker");
        var blocker = root.Child("Blocker", false);
        blocker.AddComponent<Canvas>().sortingOrder = short.MaxValue;
        blocker.AddComponent<Image>().color = Color.black;
        root.AddComponent<CaptureScreenBlocker>().Set("_blocker", blocker);
        return root;
    }

    /// <summary>A UITextContent window: Title, Content, Confirm (with its label) and Close.</summary>
    public static GameObject TextContent(string name)
    {
        var root = new GameObject(name);
        root.AddComponent<Canvas>();
        var window = root.AddComponent<UITextContent>();
        var confirm = root.Button("Confirm");
        window.Set("title", root.Label("Title"))
            .Set("content", root.Label("Content"))
            .Set("confirm", confirm.gameObject.Label("Label"))
            .Set("confirmButton", confirm)
            .Set("closeButton", root.Button("Close", window.DoClose).gameObject);
        return root;
    }
}
