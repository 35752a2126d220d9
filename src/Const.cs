public static class Const
{
    public const string SHOP_VIDEO_ADS_NOTI_KEY = "video_ads";
    public const string SHOP_DAILY_LOGIN_NOTI_KEY = "daily_login";

    /// <summary>
    /// The rich-text tag of a chat style name: bold, italic, underline, strike, size; null for others.
    /// </summary>
    public static string GetChatFontStyle(string style)
    {
        switch (style)
        {
            case "bold": return "b";
            case "italic": return "i";
            case "underline": return "u";
            case "strike": return "s";
            case "size": return "size";
            default: return null;
        }
    }

    /// <summary>
    /// The size-tag value of a chat size name: small 80%, big 150%; any other value (a number) as given.
    /// </summary>
    public static string GetChatFontSize(string size)
    {
        switch (size)
        {
            case "small": return "80%";
            case "big": return "150%";
            default: return size;
        }
    }
}
