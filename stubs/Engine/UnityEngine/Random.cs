// Stand-in for the Unity engine (UnityEngine.Random), written from the project's callers.

namespace UnityEngine
{
    // A fixed seed, so every run draws the same numbers; EngineHost.Reset calls Reseed.
    public static class Random
    {
        private const int Seed = 12345;
        private static System.Random generator = new System.Random(Seed);

        internal static void Reseed()
        {
            generator = new System.Random(Seed);
        }

        // min inclusive, max exclusive; max <= min gives min.
        public static int Range(int min, int max)
        {
            if (max <= min)
            {
                return min;
            }
            return generator.Next(min, max);
        }

        // Both ends inclusive.
        public static float Range(float min, float max)
        {
            return min + (float)generator.NextDouble() * (max - min);
        }
    }
}
