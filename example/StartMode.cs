using UnityEngine.SceneManagement;

/// <summary>
/// The start (no arguments): the game from its first scene, the logo, with the game server stand-in
/// on a free loopback port.
/// </summary>
public static class StartMode
{
    public static int Run()
    {
        Prefabs.RegisterAll();
        using var server = Host.Serve(connect: false);
        SceneManager.LoadScene("Logo");
        Host.Loop();
        return 0;
    }
}
