using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The host example: what Unity's player and the missing scenes do around the game's scripts.
/// No arguments starts the game; other modes are named by their first argument.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        EngineHost.AssetFolder = Path.Combine(AppContext.BaseDirectory, "Assets");
        EngineHost.EchoLogs = true;
        switch (args.Length > 0 ? args[0] : "")
        {
            case "screen" when args.Length > 1 && args[1] == "reset": return ResetScreen.Run();
            case "screen" when args.Length > 1 && args[1] == "home": return HomeScreen.Run();
            case "story": return StoryMode.Run(args);
            case "screen" when args.Length > 1 && args[1] == "rewards": return RewardsScreen.Run();
            case "screen" when args.Length > 1 && args[1] == "shop": return ShopScreen.Run(args);
            default: return StartMode.Run();
        }
    }
}
