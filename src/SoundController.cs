using UnityEngine.Audio;

/// <summary>
/// The game's audio mixer; MusicVolume and SoundVolume are its exposed levels in dB (0 = full).
/// </summary>
public static class SoundController
{
    public static AudioMixer Mixer { get; } = NewMixer();

    private static AudioMixer NewMixer()
    {
        var mixer = new AudioMixer { name = "Mixer" };
        mixer.SetFloat("MusicVolume", 0f);
        mixer.SetFloat("SoundVolume", 0f);
        return mixer;
    }
}
