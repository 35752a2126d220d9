using UnityEngine;

/// <summary>
/// The loading overlay: a blocking screen named "UILoading" over every scene. Show puts it up, Close
/// takes it down.
/// </summary>
public static class UILoading
{
    private static GameObject overlay;

    public static void Show()
    {
        if (!overlay)
        {
            overlay = Utility.CreateBlockingScreen();
            overlay.name = "UILoading";
            Object.DontDestroyOnLoad(overlay);
        }
        overlay.SetActive(true);
    }

    public static void Close()
    {
        if (overlay)
        {
            overlay.SetActive(false);
        }
    }
}
