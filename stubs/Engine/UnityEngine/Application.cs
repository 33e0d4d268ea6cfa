// Stand-in for the Unity engine (UnityEngine.Application), written from the project's callers.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    // The Android build the code is written for, running from the host's folder with the player's data folder.
    public static class Application
    {
        private static int m_TargetFrameRate = -1;
        private static readonly List<string> m_OpenedURLs = new List<string>();
        private static bool m_QuitRequested;

        // EngineHost.DataPath, made on first use as the device would have it.
        public static string persistentDataPath
        {
            get
            {
                string path = EngineHost.DataPath;
                Directory.CreateDirectory(path);
                return path;
            }
        }

        // On Android this is the installed package file; here the game's assembly beside the host.
        public static string dataPath
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Game.dll"); }
        }

        public static string temporaryCachePath
        {
            get
            {
                string path = Path.Combine(EngineHost.DataPath, "cache");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        // Read-only files shipped with the app, beside the host.
        public static string streamingAssetsPath
        {
            get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.Android; }
        }

        public static SystemLanguage systemLanguage
        {
            get { return SystemLanguage.Korean; }
        }

        public static int targetFrameRate
        {
            get { return m_TargetFrameRate; }
            set { m_TargetFrameRate = value; }
        }

        // No browser opens; the url is kept for the host and tests (OpenedURLs).
        public static void OpenURL(string url)
        {
            m_OpenedURLs.Add(url);
        }

        // The player does not stop here; the host reads QuitRequested and ends the run.
        public static void Quit()
        {
            m_QuitRequested = true;
        }

        // Host-facing: every url given to OpenURL since the last EngineHost.Reset, oldest first.
        public static IList<string> OpenedURLs
        {
            get { return m_OpenedURLs.AsReadOnly(); }
        }

        // Host-facing: true once the code has called Quit.
        public static bool QuitRequested
        {
            get { return m_QuitRequested; }
        }

        internal static void Reset()
        {
            m_TargetFrameRate = -1;
            m_OpenedURLs.Clear();
            m_QuitRequested = false;
        }
    }
}
