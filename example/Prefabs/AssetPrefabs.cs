using UnityEngine;

/// <summary>
/// The asset-loading area's prefabs: the fatal error dialog (a plain text dialog) and the server info
/// text a scene places.
/// </summary>
public static class AssetPrefabs
{
    public static void Register()
    {
        EngineHost.RegisterPrefab("ISP/Prefabs/FatalErrorDialog", () => CorePrefabs.TextContent("FatalErrorDialog"));
    }

    /// <summary>The server info text, with its ads count and its ads regen countdown.</summary>
    public static GameObject ServerInfo()
    {
        var root = new GameObject("ServerInfo");
        var regen = root.Label("AdsRegen");
        root.AddComponent<TextGameServer>()
            .Set("adsRegenText", regen)
            .Set("adsCountText", root.Label("AdsCount"))
            .Set("adsTimer", regen.gameObject.AddComponent<CountdownTimerUI>());
        return root;
    }
}
