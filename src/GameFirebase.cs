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
}
