using UnityEngine;

/// <summary>
/// Plays sound effects on channels named like the mixer groups: each channel is an AudioSource on a
/// child of the "SoundFxPlayer" object, kept across scenes; a new effect replaces the channel's last.
/// </summary>
public static class SoundFxPlayer
{
    private static GameObject player;

    public static void PlayFx(string channelName, AudioClip clip)
    {
        if (!player)
        {
            player = new GameObject("SoundFxPlayer");
            Object.DontDestroyOnLoad(player);
        }
        Transform channel = player.transform.Find(channelName);
        if (!channel)
        {
            channel = new GameObject(channelName).transform;
            channel.SetParent(player.transform);
            channel.gameObject.AddComponent<AudioSource>();
        }
        AudioSource source = channel.GetComponent<AudioSource>();
        source.clip = clip;
        source.Play();
    }
}
