// Stand-in for the Unity engine (UnityEngine.Handheld, FullScreenMovieControlMode), written from the project's callers.

namespace UnityEngine
{
    public static class Handheld
    {
        // Movies are blank placeholders: none plays, so this reports false.
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
        {
            return false;
        }
    }

    public enum FullScreenMovieControlMode
    {
        Hidden = 3,
    }
}
