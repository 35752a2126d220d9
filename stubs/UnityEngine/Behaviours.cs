// Stand-ins for Unity's Canvas, CanvasGroup, Animator and AudioSource: plain state, no rendering or sound.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public float scaleFactor { get; set; } = 1f;
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }

        /// <summary>Layout is plain state here, so there is nothing to bring up to date.</summary>
        public static void ForceUpdateCanvases() { }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    /// <summary>No state machine runs: a set trigger stays set, and GetBool reads it, as Unity does for trigger parameters.</summary>
    public class Animator : Behaviour
    {
        private List<string> setTriggers = new List<string>();

        public void SetTrigger(string name) { if (!setTriggers.Contains(name)) setTriggers.Add(name); }
        public bool GetBool(string name) => setTriggers.Contains(name);
    }

    /// <summary>Plays nothing aloud: Play and Stop only set isPlaying.</summary>
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
        internal override string Describe() => isPlaying ? "[playing " + clip.name + "]" : null;
    }
}
