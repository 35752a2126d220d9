/// <summary>
/// Container for BannerData, a nested class that has no members.
/// </summary>
public class HomeContent
{
    public class BannerData
    {
    }
}
