// Stand-in for the Unity engine (UnityEngine.Time), written from the project's callers.
namespace UnityEngine
{
    // Simulated time: each frame advances by FrameStep seconds (scaled by timeScale for game time);
    // real time is the unscaled time, so nothing waits on the clock.
    public static class Time
    {
        internal const double FrameStep = 1.0 / 30.0;
        internal const double Epsilon = 1e-6;
        private const float FixedStep = 0.02f;

        internal static double timeExact;
        internal static double unscaledTimeExact;
        internal static double fixedTimeExact;
        internal static double levelLoadTime;
        internal static bool inFixedStep;
        private static int s_frameCount;
        private static float s_timeScale = 1f;

        // Inside FixedUpdate the fixed step, as in Unity.
        public static float deltaTime
        {
            get { return inFixedStep ? FixedStep : (float)(FrameStep * s_timeScale); }
        }

        public static float unscaledDeltaTime
        {
            get { return (float)FrameStep; }
        }

        public static float fixedDeltaTime
        {
            get { return FixedStep; }
        }

        public static float time
        {
            get { return (float)(inFixedStep ? fixedTimeExact : timeExact); }
        }

        public static float unscaledTime
        {
            get { return (float)unscaledTimeExact; }
        }

        public static float realtimeSinceStartup
        {
            get { return (float)unscaledTimeExact; }
        }

        public static int frameCount
        {
            get { return s_frameCount; }
        }

        public static float timeSinceLevelLoad
        {
            get { return (float)(timeExact - levelLoadTime); }
        }

        public static float timeScale
        {
            get { return s_timeScale; }
            set { s_timeScale = value < 0f ? 0f : value; }
        }

        internal static void BeginFrame()
        {
            s_frameCount++;
            timeExact += FrameStep * s_timeScale;
            unscaledTimeExact += FrameStep;
        }

        // Advances the fixed clock by one step when it is behind the game clock.
        internal static bool NextFixedStep()
        {
            if (fixedTimeExact + FixedStep > timeExact + Epsilon)
            {
                return false;
            }
            fixedTimeExact += FixedStep;
            return true;
        }

        internal static void LevelLoaded()
        {
            levelLoadTime = timeExact;
        }

        internal static void Reset()
        {
            timeExact = 0;
            unscaledTimeExact = 0;
            fixedTimeExact = 0;
            levelLoadTime = 0;
            inFixedStep = false;
            s_frameCount = 0;
            s_timeScale = 1f;
        }
    }
}
