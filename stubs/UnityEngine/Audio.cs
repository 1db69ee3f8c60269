// Stand-in for the Unity engine: audio. Nothing is heard; sources keep their values and a playing state.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        internal AudioClip() { }
        /// <summary>Seconds; a blank clip is empty (0).</summary>
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }
        public int samples { get; private set; }
        public int frequency { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        bool playing;
        float startTime;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        /// <summary>From Play until Stop, or until the clip's length has passed when not looping.</summary>
        public bool isPlaying { get { return playing && (loop || Time.time - startTime < clip.length); } }
        public void Play()
        {
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            if (clip == null) return;
            playing = true;
            startTime = Time.time;
        }
        public void Stop() { playing = false; }
    }
}
