// Stand-in for Unity's AudioSource and AudioClip, written from this project's callers: plays nothing, keeps state.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool isPlaying { get; private set; }
        // Clips given to PlayOneShot, in order (what a test checks was heard).
        public readonly List<AudioClip> oneShots = new List<AudioClip>();

        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip c, float volumeScale = 1) => oneShots.Add(c);
    }
}
