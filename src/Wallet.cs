/// <summary>
/// The player's wallet as the game state keeps it: the ad tokens earned by watching ads.
/// </summary>
public class Wallet
{
    private int adsToken;

    public int GetAdsToken()
    {
        return adsToken;
    }

    public void SetAdsToken(int adsToken)
    {
        this.adsToken = adsToken;
    }
}
