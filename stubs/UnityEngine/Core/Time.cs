// Stand-in for Unity's engine: Time, read from the engine's fixed-step simulated frame loop.
namespace UnityEngine
{
    public static class Time
    {
        /// <summary>Scaled seconds since start; inside FixedUpdate the fixed-step time, as in Unity.</summary>
        public static float time { get { return (float)(Engine.inFixedUpdate ? Engine.fixedTime : Engine.time); } }
        public static float deltaTime { get { return Engine.inFixedUpdate ? fixedDeltaTime : Engine.deltaTime; } }
        public static float unscaledTime { get { return (float)Engine.unscaledTime; } }
        public static float unscaledDeltaTime { get { return Engine.frameCount == 0 ? 0f : Engine.FrameStep; } }
        public static float fixedTime { get { return (float)Engine.fixedTime; } }
        public static float fixedDeltaTime { get { return Engine.FixedStep; } set { Engine.FixedStep = value; } }
        /// <summary>0 pauses: scaled time stops and FixedUpdate does not run.</summary>
        public static float timeScale { get { return Engine.timeScale; } set { Engine.timeScale = value < 0 ? 0 : value; } }
        /// <summary>The simulated real time (unscaled), so that runs repeat exactly.</summary>
        public static float realtimeSinceStartup { get { return (float)Engine.unscaledTime; } }
        public static int frameCount { get { return Engine.frameCount; } }
        public static float timeSinceLevelLoad { get { return (float)(Engine.time - Engine.levelLoadTime); } }
    }
}
