// Stand-in for the Unity engine (UnityEngine.Screen, UnityEngine.SleepTimeout), written from the project's callers.

namespace UnityEngine
{
    // A portrait phone screen of 720 x 1280 pixels.
    public static class Screen
    {
        public static int width
        {
            get { return 720; }
        }

        public static int height
        {
            get { return 1280; }
        }

        private static int m_SleepTimeout = SleepTimeout.SystemSetting;

        public static int sleepTimeout
        {
            get { return m_SleepTimeout; }
            set { m_SleepTimeout = value; }
        }

        internal static void Reset()
        {
            m_SleepTimeout = SleepTimeout.SystemSetting;
        }
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }
}
