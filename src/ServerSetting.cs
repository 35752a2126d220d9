using System;

/// <summary>
/// Where the game server is: GAME_SERVER_HOST and GAME_SERVER_PORT from the environment, else this
/// machine on port 7700.
/// </summary>
public static class ServerSetting
{
    public static string Host { get; } = Environment.GetEnvironmentVariable("GAME_SERVER_HOST") ?? "localhost";

    public static int Port { get; set; } = int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT"), out int port) ? port : 7700;
}
