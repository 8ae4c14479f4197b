// Stand-in for Unity's Time (UnityEngine): frame time advanced by Engine.Step; realtimeSinceStartup is the unscaled game time.
namespace UnityEngine
{
    public static class Time
    {
        internal static double timeExact;
        private static double unscaledTimeExact;

        public static float deltaTime { get; private set; }

        public static float unscaledDeltaTime { get; private set; }

        public static float time
        {
            get { return (float)timeExact; }
        }

        public static float unscaledTime
        {
            get { return (float)unscaledTimeExact; }
        }

        public static float realtimeSinceStartup
        {
            get { return (float)unscaledTimeExact; }
        }

        public static int frameCount { get; private set; }

        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            // No cap here: Unity keeps deltaTime at or below Time.maximumDeltaTime, while this
            // passes dt times timeScale through unchanged.
            deltaTime = dt * timeScale;
            unscaledTimeExact += dt;
            timeExact += deltaTime;
        }

        internal static void Reset()
        {
            timeExact = 0;
            unscaledTimeExact = 0;
            deltaTime = 0f;
            unscaledDeltaTime = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }
}
