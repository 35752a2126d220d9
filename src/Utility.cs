using UnityEngine;

public static class Utility
{
    /// <summary>
    /// Scales game time: 1 is normal speed, higher runs delays and fades faster.
    /// </summary>
    public static void SetGameSpeed(float speed)
    {
        Time.timeScale = speed;
    }
}
