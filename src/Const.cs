public static class Const
{
    public const string SHOP_VIDEO_ADS_NOTI_KEY = "video_ads";
    public const string SHOP_DAILY_LOGIN_NOTI_KEY = "daily_login";
}
