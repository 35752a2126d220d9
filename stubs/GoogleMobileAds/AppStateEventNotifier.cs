// Stand-in for the Google Mobile Ads plugin's app-state notifier: the host raises foreground/background.
using System;

namespace GoogleMobileAds.Common
{
    public enum AppState { Background, Foreground }

    public static class AppStateEventNotifier
    {
        public static event Action<AppState> AppStateChanged;

        /// <summary>Host side: the app went to the background or came back to the foreground.</summary>
        public static void Raise(AppState state) => AppStateChanged?.Invoke(state);
    }
}
