/*
 * Returns Unity's screen safe-area rectangle in pixels, unchanged.
 */
using UnityEngine;

public static class SafeArea
{
    public static Rect GetSafeArea()
    {
        return Screen.safeArea;
    }

}
