using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Threading;
using GameServer;
using UnityEngine;

/// <summary>
/// The player's side of the host: runs frames, prints the screen whenever it changes and plays the
/// hands read from stdin (click NAME, type NAME TEXT, key NAME, back, drag NAME FROM_X TO_X, wait SECONDS, screen, quit).
/// A mode hands in its own commands through <c>extra</c>; it returns false for a command it doesn't know.
/// </summary>
public static class Host
{
    private static string lastScreen;

    /// <summary>
    /// Starts the game server stand-in on a free loopback port, printing what it gets, and points the
    /// setting at it; with connect, joins a connector to it too (what the game's start leaves in place).
    /// </summary>
    public static Server Serve(bool connect = true)
    {
        var server = new Server(0, Console.Out);
        ServerSetting.Port = server.Port;
        if (connect) new GameObject("Connector").AddComponent<GameConnector>().Connect(ServerSetting.Host, server.Port);
        return server;
    }

    public static void Loop(Func<string, string[], bool> extra = null)
    {
        var lines = new BlockingCollection<string>();
        var reader = new Thread(() =>
        {
            string line;
            while ((line = Console.In.ReadLine()) != null) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true };
        reader.Start();
        PrintIfChanged();
        while (!EngineHost.QuitRequested)
        {
            if (lines.TryTake(out string line))
            {
                if (!Do(line.Trim(), extra)) break;
                Step(0.25f);
            }
            else if (lines.IsCompleted)
            {
                Step(1f);
                break;
            }
            else Step(1f / 60f);
        }
    }

    /// <summary>Runs frames for that much time, at the pace of real time (the server answers in real time), printing the screen when it changed.</summary>
    public static void Step(float seconds)
    {
        for (int i = 0; i < Math.Max(1, (int)Math.Round(seconds * 60)) && !EngineHost.QuitRequested; i++)
        {
            EngineHost.Frame(1f / 60f);
            Thread.Sleep(16);
        }
        PrintIfChanged();
    }

    public static void PrintIfChanged()
    {
        string screen = EngineHost.ScreenText();
        if (screen == lastScreen) return;
        lastScreen = screen;
        Print(screen);
    }

    public static void Print(string screen)
    {
        Console.WriteLine("--- screen ---");
        Console.Write(screen);
        Console.WriteLine("--------------");
    }

    private static bool Do(string line, Func<string, string[], bool> extra)
    {
        if (line.Length == 0) return true;
        string[] parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string cmd = parts[0];
        string[] args = parts[1..];
        Console.WriteLine("> " + line);
        switch (cmd)
        {
            case "quit": return false;
            case "click": if (!EngineHost.Click(string.Join(" ", args))) Console.WriteLine("nothing to click: " + string.Join(" ", args)); break;
            case "type": if (args.Length < 1 || !EngineHost.TypeText(args[0], string.Join(" ", args[1..]))) Console.WriteLine("nothing to type into"); break;
            case "key": EngineHost.PressKey(string.Join(" ", args)); break;
            case "back": EngineHost.PressKey("escape"); break;
            case "drag": if (args.Length < 3 || !EngineHost.Drag(string.Join(" ", args[..^2]), float.Parse(args[^2], CultureInfo.InvariantCulture), float.Parse(args[^1], CultureInfo.InvariantCulture))) Console.WriteLine("nothing to drag"); break;
            case "wait": Step(float.Parse(args[0], CultureInfo.InvariantCulture)); break;
            case "screen": lastScreen = EngineHost.ScreenText(); Print(lastScreen); break;
            default:
                if (extra == null || !extra(cmd, args)) Console.WriteLine("unknown command: " + cmd);
                break;
        }
        return true;
    }
}
