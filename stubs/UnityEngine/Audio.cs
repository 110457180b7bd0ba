// Stand-in for the Unity engine's audio (not the real engine): it plays no sound. A source keeps what
// it plays until each clip's length has run out in real time, so isPlaying answers as Unity's does.
using System.Collections.Generic;
using System.Linq;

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
        public float volume = 1;
        readonly List<(AudioClip clip, double end, bool oneShot)> voices = new List<(AudioClip, double, bool)>();

        public bool isPlaying => playing.Any();
        internal IEnumerable<AudioClip> playing => voices.Where(v => v.end > Time.unscaledNow).Select(v => v.clip);

        // Play replaces the source's own clip; one-shots play over it.
        public void Play()
        {
            voices.RemoveAll(v => !v.oneShot);
            voices.Add((clip, Time.unscaledNow + clip.length, false));
        }

        public void PlayOneShot(AudioClip clip) => voices.Add((clip, Time.unscaledNow + clip.length, true));
        public void Stop() => voices.Clear();
    }
}
