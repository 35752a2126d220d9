/// <summary>The parameters of a counting notice: how many are left of the most there can be.</summary>
public class ShopNoticeValueLeftData
{
    public int remain;
    public int max;
}
