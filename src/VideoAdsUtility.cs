using System;
using UnityEngine;
public static class VideoAdsUtility
{
	/// <summary>
	/// 播放广告（reward/interstitial）
	/// </summary>
	/// <param name="action">action name</param>
	/// <param name="onSkip">对已设定是 skipable 的广告点击 skip 时的回呼.
	/// 对于 interstitial 可以设为 null</param>
	/// <param name="onStartShowAds">广告播出时触发</param>
	/// <param name="onWatchAdsFinish">成功播完</param>
	/// <param name="onAdsNotReady">广告未准备好</param>
	/// <param name="onAdsFailed">播放失败</param>
	public static void ShowVideoAds(
		string action,
		Action onStartShowAds,
		Action onWatchAdsFinish,
		Action onSkip,
		Action onAdsNotReady,
		Action onAdsNotSupport = null,
		Action onAdsFailed = null)
	{
		// When no ad is ready, onAdsNotReady is the only callback that runs.
		if (!RewardAds.IsReady)
		{
			Debug.LogWarning("Reward ads not ready");
			onAdsNotReady?.Invoke();
			return;
		}

		// On failure onAdsFailed runs first, then the failure message is logged.
		RewardAds.Show(onWatchAdsFinish, onStartShowAds, null, onSkip, delegate (string message)
		{
			onAdsFailed?.Invoke();
			Debug.LogWarning("[Ads] - show ads failed. msg:" + message);
		}, action);
	}
}
