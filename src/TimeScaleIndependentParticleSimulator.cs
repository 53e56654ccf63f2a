/*
 * Advances the attached particle system each frame by the unscaled frame time, so its particles
 * keep moving while Time.timeScale is slowed or zero.
 */
using UnityEngine;

public class TimeScaleIndependentParticleSimulator : MonoBehaviour {
    private ParticleSystem _particleSystem;
    private ParticleSystem ParticleSystem {
        get {
            if (_particleSystem == null) {
                _particleSystem = GetComponent<ParticleSystem>();
            }

            return _particleSystem;
        }
    }

    void Update() {
        // Simulates children too and does not restart, so each call continues the effect from
        // where it was.
        ParticleSystem.Simulate(Time.unscaledDeltaTime, true, false);
    }
}
