/*
 * Sends the indexed clip to SoundFxPlayer under the mixer group's name. Out-of-range indices are
 * ignored, but channel must be assigned.
 */
using UnityEngine;
using UnityEngine.Audio;

public class AnimationPlaySoundOneShot : MonoBehaviour
{
    [SerializeField] private AudioMixerGroup channel;
    [SerializeField] private AudioClip[] audioClip;
        
    public void PlayOneShot(int index)
    {
        if (index < 0 || audioClip == null || index >= audioClip.Length)
        {
            return;
        }
            
        SoundFxPlayer.PlayFx(channel.name, audioClip[index]); 
    }
}
