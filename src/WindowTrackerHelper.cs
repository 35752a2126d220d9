/*
 * Reports which windows are open by searching the scene for active WindowTracker components.
 */
using System;
using UnityEngine;

public static class WindowTrackerHelper
{
	public static (string name, GameObject go)[] GetWindowOpening()
	{
		return Array.ConvertAll(GameObject.FindObjectsOfType<WindowTracker>(), x => (x.name, x.gameObject));
	}

	public static bool IsHaveWindow()
	{
		return GameObject.FindObjectsOfType<WindowTracker>().Length > 0;
	}

	public static (bool, bool) IsOpening(string name)
	{
		var arr = GameObject.FindObjectsOfType<WindowTracker>();

		// The first item is whether a tracker has this exact name; the second is whether any
		// tracker exists.
		return (Array.Exists(arr, x => x.name == name), arr.Length > 0);
	}
}
