// Stand-in for Unity's ParticleSystem (UnityEngine.ParticleSystemModule): no particles; the system
// keeps its playing state and its time, which Simulate moves on.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public float time { get; private set; }

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }

        /// <summary>Moves the system on by t seconds (from 0 when restart), leaving it paused there.</summary>
        public void Simulate(float t, bool withChildren, bool restart)
        {
            time = (restart ? 0f : time) + t;
            isPlaying = false;
            if (withChildren)
                foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>())
                    if (child != this) child.Simulate(t, false, restart);
        }
    }
}
