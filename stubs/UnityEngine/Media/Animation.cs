// Stand-in for Unity's legacy Animation component and AnimationClip (UnityEngine.AnimationModule):
// no poses; playing keeps the clip's time, which runs on with the game clock until the clip's
// length has passed (a looping clip never ends).
namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; set; }
        public bool isLooping { get; set; }
    }

    public class Animation : Behaviour
    {
        bool playing;
        float startedAt;

        public AnimationClip clip { get; set; }

        public bool isPlaying
        {
            get
            {
                if (!playing) return false;
                if (clip != null && !clip.isLooping && Time.time - startedAt >= clip.length) playing = false;
                return playing;
            }
        }

        public bool Play()
        {
            if (clip == null) return false;
            if (!isPlaying) startedAt = Time.time;
            playing = true;
            return true;
        }

        public void Stop() { playing = false; }

        /// <summary>Back to the start of the clip, playing or not.</summary>
        public void Rewind() { startedAt = Time.time; }
    }
}
