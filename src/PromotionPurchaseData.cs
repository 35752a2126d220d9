using System;

/// <summary>A promotion's packages bought so far (by package index) and when the promotion resets.</summary>
public class PromotionPurchaseData
{
    public bool[] PurchaseStatuses = new bool[0];
    public DateTime ResetTime;
}
