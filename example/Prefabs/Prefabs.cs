/// <summary>
/// The stand-in for the game's prefab and scene assets: each area registers the builders of the
/// prefabs its code loads by path. The start registers them all.
/// </summary>
public static class Prefabs
{
    public static void RegisterAll()
    {
        HomePrefabs.Register();
        AssetPrefabs.Register();
        CorePrefabs.Register();
        NetPrefabs.Register();
        RewardPrefabs.Register();
        ShopPrefabs.Register();
        ResetPrefabs.Register();
        StartPrefabs.Register();
    }
}
