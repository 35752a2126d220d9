using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

/// <summary>
/// The packets the game sends to the server: each one JSON object with its command name ("cmd") and
/// its arguments by name, through the current connector. With no connection it logs and sends nothing.
/// </summary>
public static class NetworkHelper
{
    public static void SendGotoSceneWithParams(uint scene, string json)
    {
        Send(new JsonObject { ["cmd"] = "goto_scene_with_params", ["scene"] = scene, ["params"] = json });
    }

    public static void SendUpdateMissionProgress(string key, int amount)
    {
        Send(new JsonObject { ["cmd"] = "update_mission_progress", ["key"] = key, ["amount"] = amount });
    }

    public static void SendUpdateMissionTimeProgress()
    {
        Send(new JsonObject { ["cmd"] = "update_mission_time_progress" });
    }

    public static void SendReceiveMissionReward(uint missionId)
    {
        Send(new JsonObject { ["cmd"] = "receive_mission_reward", ["mission_id"] = missionId });
    }

    public static void SendResetStoryToCheckpoint(uint storyId, string label)
    {
        Send(new JsonObject { ["cmd"] = "reset_story_to_checkpoint", ["story_id"] = storyId, ["label"] = label });
    }

    public static void SendRequestUpdatePromotionPurchasedStatus()
    {
        Send(new JsonObject { ["cmd"] = "request_update_promotion_purchased_status" });
    }

    public static void SendUpdatePromotionPurchased(string promotionName, string[] statuses)
    {
        Send(new JsonObject { ["cmd"] = "update_promotion_purchased", ["promotion_name"] = promotionName, ["statuses"] = JsonSerializer.SerializeToNode(statuses) });
    }

    public static void SendRequestCheckUserNoAds(string productId)
    {
        Send(new JsonObject { ["cmd"] = "request_check_user_no_ads", ["product_id"] = productId });
    }

    /// <summary>Tells the server the shop's notices were seen, so it sends them up to date.</summary>
    public static void SendUpdateShopNotification()
    {
        Send(new JsonObject { ["cmd"] = "update_shop_notification" });
    }

    public static void SendPing()
    {
        Send(new JsonObject { ["cmd"] = "ping" });
    }

    /// <summary>
    /// Asks for a new guest id; the server answers "login_new_user" with its id and password.
    /// </summary>
    public static void SendLoginNewUser()
    {
        Send(new JsonObject { ["cmd"] = "login_new_user" });
    }

    /// <summary>
    /// The server answers "login_guest" with ok true for an id and password it issued, else ok false and
    /// an error.
    /// </summary>
    public static void SendLoginGuest(uint id, string password)
    {
        Send(new JsonObject { ["cmd"] = "login_guest", ["id"] = id, ["password"] = password });
    }

    private static void Send(JsonObject packet)
    {
        GameConnector connector = GameConnector.Current;
        if (connector == null || !connector.IsConnected)
        {
            Debug.LogWarning("No connection to the game server, not sent: " + packet.ToJsonString());
            return;
        }

        connector.Send(packet);
    }
}
