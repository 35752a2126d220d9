/*
 * Holds purchase settings: fixed URL and license key strings, plus consumable and non-consumable
 * product ID lists. The lists start empty until LoadData replaces them.
 */
using System.Collections.Generic;

public static class IAPConfig
{
    public static readonly string IAPFBProductURL = "https://api-payment.example/facebook.php/product-list/th/YOUR_GAME_ID/thb";

    public static readonly string IAPGooglePlayKey = "YOUR_GOOGLE_PLAY_LICENSE_KEY";

    public static IReadOnlyList<string> IAPConsumableProductsID { get; private set; } = new List<string>();
    public static IReadOnlyList<string> IAPNonConsumableProductsID { get; private set; } = new List<string>();

    /// <summary>
    /// Stores both references as given, nulls included. Nothing is merged or copied.
    /// </summary>
    public static void LoadData(IReadOnlyList<string> consumable, IReadOnlyList<string> nonConsumable)
    {
        IAPConsumableProductsID = consumable;
        IAPNonConsumableProductsID = nonConsumable;
    }
    
}
