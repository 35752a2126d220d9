/*
 * Static front for a reward-ad service. Setup stores the service and makes IsReady follow its
 * ready events, and SetupRewardAdsPayload stores the server, version, game and user. Show then
 * plays an ad using that data plus an action tag, so both setups should come first. While the ad
 * is open, the MusicVolume and SoundVolume mixer parameters are silenced, and the levels read just
 * before showing are put back when it closes.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// ยิงเรียกจะ mute work fine
///
/// เล่นจบต้อง recover เพราะ เขาขอ 1. ตอน เล่น ต้อง ล้างเสียงก่อน 2. พอเล่นจบ ปิดจบคืนเสียงได้
/// </summary>
public static class RewardAds
{
    public static void Setup(Dml.Ads.RewardAds ads)
    {
        rewardAds = ads;
        // OnReady is registered here, so a null service leaves IsReady at its default of false.
        rewardAds?.RegisterRewardAdsReady(OnReady);  
    }

    public static void RegisterRewardAdsReady(Action<Dml.Ads.AdsReady> action)
    {
        rewardAds?.RegisterRewardAdsReady(action);
    }

    public static void UnregisterRewardAdsReady(Action<Dml.Ads.AdsReady> action)
    {
        rewardAds?.UnregisterRewardAdsReady(action);   
    }

    public static void SetupRewardAdsPayload(int server_id, string version, string game_id, string user)
    {
        // r starts as "none" and is overwritten with the action tag on every Show call.
        payload = new DataPayload()
        {
            s = server_id,
            v = version,
            r = "none",
            g = game_id,
            u = user
        };
    }

    [Serializable]
    private class DataPayload
    {
        public int s;
        public string v;
        public string r;
        public string g;
        public string u;
    }

    public static bool IsReady { get; private set; }
    private static DataPayload payload;
    private static Dml.Ads.RewardAds rewardAds;

    private static void OnReady(Dml.Ads.AdsReady ready)
    {
        // Any state other than Ready counts as not ready.
        IsReady = ready ==Dml.Ads.AdsReady.Ready;
    }

    public static void Show(Action onFinished = null, Action onStarted = null, Action onClosed = null, Action onSkipped = null, Action<string> onFailed = null,string action="none")
    {
        // With no service set up, onFinished runs at once as if the reward had been earned, and no
        // other callback runs.
        if (rewardAds==null)
        {
            onFinished?.Invoke();
            return;
        }

        // Without a payload the call is dropped: a warning is logged and none of the callbacks
        // run.
        if (payload == null)
        {
            Debug.LogWarning("VideoAdsHelper: Must setup data payload for reward ads first");
            return;
        }

        payload.r = action;

        var mixer = SoundController.Mixer;
        // The levels are read before the ad opens, so the close handler restores the player's
        // settings rather than the muted values.
        mixer.GetFloat("MusicVolume", out float currentMusicVolume);
        mixer.GetFloat("SoundVolume", out float currentSoundVolume);

        // Cleared before showing; it turns true again only when the service next reports Ready
        // through OnReady.
        IsReady = false;
        // The custom data carries the server, game, user and action tag; the payload's version
        // field is not part of it.
        var customData = Dml.Ads.CustomDataBuilder.New(payload.s, payload.g,  payload.u, action ).Build();

        rewardAds.ShowRewardAds(customData, new Dml.Ads.ShowAdsCallback()
        {
            OnShowFailed = (message) =>
            {
                Debug.LogWarning("RewardAds vdo show failed: " + message);
                onFailed?.Invoke(message);
            },
            OnSkipReward = () =>
            {
                Debug.Log($"<color=green>RewardAds vdo skipped</color>");
                onSkipped?.Invoke();
            },
            OnEarnReward = () =>
            {
                Debug.Log($"<color=green>RewardAds vdo completed</color>");
                onFinished?.Invoke();
            },
            OnOpenAd = () =>
            {
                // Both parameters are set to -80 dB while the ad plays.
                mixer.SetFloat("MusicVolume", -80);
                mixer.SetFloat("SoundVolume", -80);
                onStarted?.Invoke();
            },
            OnCloseAd = () =>
            {
                // This runs whether the reward was earned or skipped; OnShowFailed leaves the
                // mixer unchanged.
                mixer.SetFloat("MusicVolume", currentMusicVolume);
                mixer.SetFloat("SoundVolume", currentSoundVolume);
                onClosed?.Invoke();
            }
        });
    }
}
