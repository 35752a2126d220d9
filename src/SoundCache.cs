using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps loaded BGM clips by name for the time asked, so a scene that comes back doesn't load its
/// music again.
/// </summary>
public static class SoundCache
{
    private static readonly Dictionary<string, (AudioClip clip, float keepUntil)> bgm = new Dictionary<string, (AudioClip, float)>();

    /// <summary>
    /// The clip at "bgm/" + name, kept for keepTime seconds of game time after it loads.
    /// </summary>
    public static void GetBGM(string name, Action<AudioClip> callback, float keepTime)
    {
        if (bgm.TryGetValue(name, out var cached) && cached.clip && Time.time < cached.keepUntil)
        {
            callback?.Invoke(cached.clip);
            return;
        }

        ResourceLoaderHelper.ResourceLoader.LoadBGM(name, clip =>
        {
            bgm[name] = (clip, Time.time + keepTime);
            callback?.Invoke(clip);
        });
    }
}
