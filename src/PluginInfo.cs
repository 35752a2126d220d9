/// <summary>
/// Keeps the static readonly identifiers that plugins read, grouped by service. Every value is set
/// at type initialization and cannot be reassigned at runtime.
/// </summary>
public static class PluginInfo
{
    public static readonly string SELDERIOGameID = "YOUR_GAME_ID";
    public static readonly string GameCodeName = "buzzde";

    public static readonly string AppsFlyerSELDERIOKey = "YOUR_APPSFLYER_KEY";

    public static readonly string AppIDIOS = "YOUR_IOS_APP_ID";
    /// <summary>
    /// Ad unit IDs come in Android and iOS pairs for the banner, interstitial and rewarded formats.
    /// The app-open ID below has only an Android entry, so callers must choose by platform.
    /// </summary>
    public static readonly string AdMobBannerAdIDAndroid = "YOUR_ADMOB_BANNER_AD_ID_ANDROID";
    public static readonly string AdMobBannerAdIDIOS = "YOUR_ADMOB_BANNER_AD_ID_IOS";
    public static readonly string AdMobInterstitialAdIDAndroid = "YOUR_ADMOB_INTERSTITIAL_AD_ID_ANDROID";
    public static readonly string AdMobInterstitialAdIDIOS = "YOUR_ADMOB_INTERSTITIAL_AD_ID_IOS";
    public static readonly string AdMobRewardedAdIDAndroid = "YOUR_ADMOB_REWARDED_AD_ID_ANDROID";
    public static readonly string AdMobRewardedAdIDIOS = "YOUR_ADMOB_REWARDED_AD_ID_IOS";
    public static readonly string AdmobAppOpenIdAndroid = "YOUR_ADMOB_APP_OPEN_ID_ANDROID";
    
    /// <summary>
    /// These three are ints, unlike the string IDs around them.
    /// </summary>
    public static readonly int ApplixirDevId = 0;
    public static readonly int ApplixirGameId = 0;
    public static readonly int ApplixirZoneId = 0;

    public static readonly string GoogleH5Client = "YOUR_GOOGLE_H5_CLIENT";
    public static readonly string GoogleH5Channel = "YOUR_GOOGLE_H5_CHANNEL";
    public static readonly string GoogleH5SecretKey = "YOUR_GOOGLE_H5_SECRET_KEY";
    /// <summary>
    /// The video ad settings that follow are grouped by network, with each network's Android and
    /// iOS values side by side.
    /// </summary>
    public static readonly string UnityVideoAdIDAndroid= "YOUR_UNITY_ADS_ID_ANDROID";
    public static readonly string UnityVideoAdIDIOS = "YOUR_UNITY_ADS_ID_IOS";
    
    public static readonly string VungleVideoAdIDAndroid = "YOUR_VUNGLE_APP_ID_ANDROID";
    public static readonly string VungleVideoPlacementAndroid = "YOUR_VUNGLE_PLACEMENT_ANDROID";
    public static readonly string VungleVideoAdIDIOS = "YOUR_VUNGLE_APP_ID_IOS";
    public static readonly string VungleVideoPlacementIOS = "YOUR_VUNGLE_PLACEMENT_IOS";

    /// <summary>
    /// These two groups hold four values each: an ID and a second key for each platform.
    /// </summary>
    public static readonly string ChartboostVideoAdIDAndroid = "YOUR_CHARTBOOST_APP_ID_ANDROID";
    public static readonly string ChartboostVideoAdKeyAndroid = "YOUR_CHARTBOOST_APP_SIGNATURE_ANDROID";
    public static readonly string ChartboostVideoAdIDIOS ="YOUR_CHARTBOOST_APP_ID_IOS";
    public static readonly string ChartboostVideoAdKeyIOS = "YOUR_CHARTBOOST_APP_SIGNATURE_IOS";

    public static readonly string AdColonyVideoAdIDAndroid = "YOUR_ADCOLONY_APP_ID_ANDROID";
    public static readonly string AdColonyVideoAdKeyAndroid = "YOUR_ADCOLONY_ZONE_ID_ANDROID";
    public static readonly string AdColonyVideoAdIDIOS = "YOUR_ADCOLONY_APP_ID_IOS";
    public static readonly string AdColonyVideoAdKeyIOS = "YOUR_ADCOLONY_ZONE_ID_IOS";

    public static readonly string LineChannelID = "YOUR_LINE_CHANNEL_ID";
    
    /// <summary>
    /// The push settings are three strings with no platform split.
    /// </summary>
    public static readonly string PushNotificationAppID = "YOUR_PUSH_APP_ID";
    public static readonly string PushNotificationGCNNumber = "YOUR_GCM_SENDER_ID";
    public static readonly string PushNotificationClientToken = "YOUR_PUSH_CLIENT_TOKEN";
    
    /// <summary>
    /// These settings pair an app token and a purchase token with a numeric key array.
    /// </summary>
    public static readonly string AdjustAppToken = "YOUR_ADJUST_APP_TOKEN";
    /// <summary>
    /// readonly fixes only the array reference, so any caller can still change its elements.
    /// </summary>
    public static readonly long[] AdjustSecretKey = new long[] {0, 0, 0, 0, 0};
    public static readonly string AdjustPurchaseToken = "YOUR_ADJUST_PURCHASE_TOKEN";

    public static readonly string CSPConnectorID = "YOUR_CSP_CONNECTOR_ID";
}
