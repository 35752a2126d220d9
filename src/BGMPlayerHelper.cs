using UnityEngine;

/// <summary>
/// Plays the background music on one looping AudioSource that outlives scene changes.
/// </summary>
public static class BGMPlayerHelper
{
    private static AudioSource source;

    public static void PlayBGM(AudioClip clip)
    {
        if (!source)
        {
            var go = new GameObject("BGMPlayer");
            Object.DontDestroyOnLoad(go);
            source = go.AddComponent<AudioSource>();
            source.loop = true;
        }

        source.clip = clip;
        source.Play();
    }
}
