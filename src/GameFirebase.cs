using UnityEngine;

public static class GameFirebase
{
    /// <summary>
    /// Analytics event: the player goes back to a checkpoint of a story.
    /// </summary>
    public static void ResetToCheckpoint(int storyId, string label)
    {
        Debug.Log("Analytics event: reset_to_checkpoint story_id=" + storyId + " label=" + label);
    }

    /// <summary>
    /// Analytics event: the login scene is shown.
    /// </summary>
    public static void LoginView()
    {
        Debug.Log("Analytics event: login_view");
    }

    /// <summary>
    /// Analytics event: a new guest starts the game.
    /// </summary>
    public static void LoginGuest()
    {
        Debug.Log("Analytics event: login_guest");
    }
}
