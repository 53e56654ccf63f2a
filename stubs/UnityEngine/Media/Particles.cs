// Stand-in for Unity's ParticleSystem (UnityEngine.ParticleSystemModule): no particles; the system
// keeps its time, which Simulate moves on.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public float time { get; private set; }

        /// <summary>Moves the system on by t seconds (from 0 when restart).</summary>
        public void Simulate(float t, bool withChildren, bool restart)
        {
            time = (restart ? 0f : time) + t;
            if (withChildren)
                foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>())
                    if (child != this) child.Simulate(t, false, restart);
        }
    }
}
