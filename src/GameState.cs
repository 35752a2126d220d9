using System;
using System.Collections.Generic;

public class GameState
{
    private readonly Dictionary<string, PromotionPurchaseData> promotionPurchaseData = new Dictionary<string, PromotionPurchaseData>();

    /// <summary>The promotion's purchase data; one with nothing bought until the server's arrives.</summary>
    public PromotionPurchaseData GetPromotionPurchaseData(string name)
    {
        if (!this.promotionPurchaseData.TryGetValue(name, out var data))
        {
            data = this.promotionPurchaseData[name] = new PromotionPurchaseData();
        }
        return data;
    }

    public void SetPromotionPurchaseData(string name, PromotionPurchaseData data)
    {
        this.promotionPurchaseData[name] = data;
    }

    private bool isComplete1Chapter;

    public bool IsComplete1Chapter()
    {
        return this.isComplete1Chapter;
    }

    public void SetComplete1Chapter(bool value)
    {
        this.isComplete1Chapter = value;
    }

    private DateTime? noAdsTimer;

    /// <summary>When the bought no-ads time ends; null when none was bought.</summary>
    public DateTime? GetNoAdsTimer()
    {
        return this.noAdsTimer;
    }

    public void SetNoAdsTimer(DateTime? value)
    {
        this.noAdsTimer = value;
    }

    private CategoryContent.RecommendedNextStoryCategoryData recommendStory;

    /// <summary>
    /// Forgets the recommended next stories, so a new login shows none from an earlier session.
    /// </summary>
    public void ClearRecommendStory()
    {
        this.recommendStory = null;
    }

    // TEMP-I9 until issue 9's GameState members land
    public void ClearDailyLogin() { }
    public void SetMissionContainer(object missionContainer) { }
}
