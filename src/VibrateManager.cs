/*
 * Keeps a vibration on/off flag saved in PlayerPrefs and cached in a static field.
 */
using UnityEngine;

public static class VibrateManager
{
	/// <summary>
	/// Only whether the key exists counts, not its value.
	/// </summary>
	private static bool _VibrateOff = PlayerPrefs.HasKey("VibrateOff");
	public static bool is_vibrate_on => !_VibrateOff;

	public static void Vibrate()
	{
	}

	public static void DoEnabledVibrate(bool enabled)
	{
		_VibrateOff = !enabled;
		if (_VibrateOff)
		{
			PlayerPrefs.SetInt("VibrateOff", 1);
		}
		else
		{
			PlayerPrefs.DeleteKey("VibrateOff");
		}
	}
}
