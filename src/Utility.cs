using UnityEngine;
using UnityEngine.UI;

public static class Utility
{
    /// <summary>
    /// A see-through screen on top of every canvas that takes all touches; the caller destroys it.
    /// </summary>
    public static GameObject CreateBlockingScreen()
    {
        var blocker = new GameObject("BlockingScreen");
        var canvas = blocker.AddComponent<Canvas>();
        canvas.overrideSorting = true;
        canvas.sortingOrder = short.MaxValue;
        blocker.AddComponent<Image>().color = new Color(0, 0, 0, 0);
        return blocker;
    }

    /// <summary>
    /// Scales game time: 1 is normal speed, higher runs delays and fades faster.
    /// </summary>
    public static void SetGameSpeed(float speed)
    {
        Time.timeScale = speed;
    }
}
