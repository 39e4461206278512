// Stand-in for Unity's UnityEngine.Time: the frame clock, advanced by EngineLoop.Step.
namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; }

        public static float unscaledDeltaTime { get; private set; }

        public static float time { get; private set; }

        public static float unscaledTime { get; private set; }

        /// <summary>
        /// Grows by each step's dt, not by wall-clock time as in Unity.
        /// </summary>
        public static float realtimeSinceStartup { get; private set; }

        public static int frameCount { get; private set; }

        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
            unscaledTime += dt;
            realtimeSinceStartup += dt;
        }
    }
}
