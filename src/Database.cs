using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

public class Database
{
    /// <summary>
    /// The shop's sections. The values are the shop's child order with the newbie promotions shown
    /// (the diamond promotion is the top, None): NewbieTicket, NoAds, the product categories, then the
    /// daily login banner and the video-ads exchange.
    /// </summary>
    public enum ShopCategory
    {
        None,
        NewbieTicket,
        NoAds,
        Diamond,
        Ticket,
        DailyLogin,
        VideoAds,
    }

    public string GetCurrencyName(GameType.CurrencyType currency)
    {
        return this.GetShopTables().currencies[currency.ToString()];
    }

    /// <summary>The packages of the named promotion in the data's order; null when it has none.</summary>
    public List<PromotionShopRewardData> GetPromotionShop(string name)
    {
        return this.GetShopTables().promotions.TryGetValue(name, out var packages) ? packages : null;
    }

    private ShopTables shopTables;

    /// <summary>The shop's tables, read once from the data file Resources/Database/Shop (JSON).</summary>
    private ShopTables GetShopTables()
    {
        return this.shopTables ??= JsonSerializer.Deserialize<ShopTables>(Resources.Load<TextAsset>("Database/Shop").text, new JsonSerializerOptions { IncludeFields = true });
    }

    private class ShopTables
    {
        public Dictionary<string, string> currencies;
        public Dictionary<string, List<PromotionShopRewardData>> promotions;
    }

    public class PromotionShopRewardData
    {
        public string productId;
        public string desc;
        public Rewards rewards;

        public class Rewards
        {
            public RewardAmount android;
        }

        public class RewardAmount
        {
            public int amount;
            public int reward_id;
            public int? saving;
            public int? oldPrice;
        }
    }

    /// <summary>
    /// Story languages; each name is the key of its flag image ("flag/NAME").
    /// </summary>
    public enum Language
    {
        th,
        en
    }
}
