// Stand-in for Unity's audio (UnityEngine.AudioModule). No sound is made: an AudioSource keeps its
// settings and its playing state, whose time runs on with the unscaled game clock
// while AudioListener.pause is off, until the clip ends (a looping source plays on).
// AudioClip is a blank placeholder with a length.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public class AudioListener : Behaviour
    {
        static bool paused;
        static float pausedTotal, pausedSince;

        /// <summary>Pausing stops every source's clock; unpausing lets them run on.</summary>
        public static bool pause
        {
            get { return paused; }
            set
            {
                if (value == paused) return;
                if (value) pausedSince = Time.unscaledTime;
                else pausedTotal += Time.unscaledTime - pausedSince;
                paused = value;
            }
        }

        /// <summary>The sources' clock: unscaled game time, less the spans that pause was on.</summary>
        internal static float Clock { get { return (paused ? pausedSince : Time.unscaledTime) - pausedTotal; } }

        static AudioListener() { Engine.OnReset += () => { paused = false; pausedTotal = pausedSince = 0f; }; }
    }

    public class AudioSource : Behaviour
    {
        bool playing;
        float since;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;

        // Called by the engine's life cycle, as for any Behaviour: a source plays when it becomes
        // enabled (if playOnAwake) and stops when disabled.
        void OnEnable() { if (playOnAwake) Play(); }
        void OnDisable() { Stop(); }

        /// <summary>Seconds into the clip.</summary>
        public float time
        {
            get
            {
                float t = playing ? AudioListener.Clock - since : 0f;
                return loop && clip != null && clip.length > 0f ? t % clip.length : t;
            }
        }

        public bool isPlaying
        {
            get
            {
                if (playing && !loop && (clip == null || time >= clip.length)) playing = false;
                return playing;
            }
        }

        /// <summary>Starts the clip from its beginning; without a clip nothing plays.</summary>
        public void Play()
        {
            if (clip == null) return;
            playing = true;
            since = AudioListener.Clock;
        }

        public void Stop() { playing = false; }
    }
}
