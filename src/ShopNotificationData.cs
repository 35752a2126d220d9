using System.Text.Json;

/// <summary>
/// One entry of the shop notification the server sends: its parameters, read as the type the caller
/// asks for (public fields by name).
/// </summary>
public class ShopNotificationData
{
    private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
    private readonly JsonElement param;

    public ShopNotificationData(JsonElement param)
    {
        this.param = param;
    }

    public T GetParam<T>()
    {
        return this.param.Deserialize<T>(options);
    }
}
