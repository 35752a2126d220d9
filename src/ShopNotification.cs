using System.Collections.Generic;
using System.Text.Json;

/// <summary>
/// The shop's notices as the server sends them: a JSON object from notice key to its parameters,
/// e.g. { "video_ads": { "remain": 3, "max": 20 } }.
/// </summary>
public class ShopNotification
{
    private readonly Dictionary<string, ShopNotificationData> data = new Dictionary<string, ShopNotificationData>();

    public ShopNotification(string json)
    {
        using (var document = JsonDocument.Parse(json))
        {
            foreach (var entry in document.RootElement.EnumerateObject())
            {
                this.data[entry.Name] = new ShopNotificationData(entry.Value.Clone());
            }
        }
    }

    /// <summary>The notice under that key, or null when the server sent none.</summary>
    public ShopNotificationData GetData(string key)
    {
        return this.data.TryGetValue(key, out var value) ? value : null;
    }

    /// <summary>Reports to the server that the notices were seen.</summary>
    public void SendUpdatePacket()
    {
        NetworkHelper.SendUpdateShopNotification();
    }
}
