/*
 * Plays one clip at a time, chosen by index, through an AudioSource added on first use. Any clip
 * already playing is stopped before the next one starts.
 */
using UnityEngine;
using UnityEngine.Audio;

public class AnimationPlaySound : MonoBehaviour
{
	[SerializeField] private AudioMixerGroup channel;
	[SerializeField] private bool loop;
	[SerializeField] private AudioClip[] audioClip;

	private AudioSource audioSource;

	public void Play(int index)
	{
		if (index < 0 || audioClip == null || index >= audioClip.Length)
		{
			return;
		}
		
		// The mixer group and loop flag are applied only when the source is created.
		if (!audioSource)
		{
			audioSource = gameObject.AddComponent<AudioSource>();
			audioSource.outputAudioMixerGroup = channel;
			audioSource.loop = loop;
		}
		
		Stop();

		audioSource.clip = audioClip[index];
		audioSource.Play();
	}

	public void Stop()
	{
		if (audioSource)
		{
			audioSource.Stop();
		}
	}
}
