// Stands in for the maker's Dml.Ads library over an ad network, which is not rebuilt here. An ad is
// loaded from the start: ready listeners hear the ready state when they register and when it changes.
// ShowRewardAds plays the ad at once (open, earn, close), then the next ad is ready. A show fails while
// no ad is ready or while ShowError is set.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace Dml.Ads
{
    public enum AdsReady
    {
        NotReady,
        Ready
    }

    /// <summary>The custom data the ad network hands to the game server's reward callback, as JSON.</summary>
    public class CustomDataBuilder
    {
        private readonly Dictionary<string, object> data = new Dictionary<string, object>();

        public static CustomDataBuilder New(int serverId, string gameId, string user, string action)
        {
            var builder = new CustomDataBuilder();
            builder.data["s"] = serverId;
            builder.data["g"] = gameId;
            builder.data["u"] = user;
            builder.data["r"] = action;
            return builder;
        }

        public string Build() => JsonSerializer.Serialize(data);
    }

    public class ShowAdsCallback
    {
        public Action<string> OnShowFailed;
        public Action OnSkipReward;
        public Action OnEarnReward;
        public Action OnOpenAd;
        public Action OnCloseAd;
    }

    public class RewardAds
    {
        private readonly List<Action<AdsReady>> readyListeners = new List<Action<AdsReady>>();
        private AdsReady ready = AdsReady.Ready;

        /// <summary>Whether an ad is loaded; setting it tells the ready listeners.</summary>
        public AdsReady Ready
        {
            get => ready;
            set
            {
                ready = value;
                foreach (Action<AdsReady> listener in readyListeners.ToArray()) listener(value);
            }
        }

        /// <summary>While set, every show fails with this message.</summary>
        public string ShowError { get; set; }

        /// <summary>The custom data the last ad played carried.</summary>
        public string LastCustomData { get; private set; }

        public void RegisterRewardAdsReady(Action<AdsReady> listener)
        {
            readyListeners.Add(listener);
            listener(ready);
        }

        public void UnregisterRewardAdsReady(Action<AdsReady> listener) => readyListeners.Remove(listener);

        public void ShowRewardAds(string customData, ShowAdsCallback callback)
        {
            if (ready != AdsReady.Ready || ShowError != null)
            {
                callback.OnShowFailed?.Invoke(ShowError ?? "no ad loaded");
                return;
            }

            LastCustomData = customData;
            Ready = AdsReady.NotReady;
            callback.OnOpenAd?.Invoke();
            callback.OnEarnReward?.Invoke();
            callback.OnCloseAd?.Invoke();
            Ready = AdsReady.Ready;
        }
    }
}
