/// <summary>A promotion's purchase statuses as the server sends them: "Y" or "N" for each package.</summary>
public class PromotionPurchasedStatus
{
    public string promotion_name;
    public string[] status;
}
