// Stand-in for the Unity engine (UnityEngine.SceneManagement.SceneManager), written from the project's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    // Scenes come from the host's table (EngineHost.RegisterScene). A load is done at the end of the
    // frame: the roots not kept by DontDestroyOnLoad are destroyed and the scene's builder makes the
    // new roots. An asynchronous load held by allowSceneActivation = false stops at progress 0.9.
    public static class SceneManager
    {
        private sealed class Entry
        {
            public int buildIndex;
            public string name;
            public Action build;
        }

        private sealed class PendingLoad
        {
            public Entry entry;
            public AsyncOperation operation;
        }

        private static readonly List<Entry> table = new List<Entry>();
        /// <summary>
        /// Until a load runs, the active scene has build index -1 and an empty name, whereas Unity
        /// reports the first loaded scene here.
        /// </summary>
        private static Scene activeScene = new Scene(-1, "");
        private static PendingLoad pending;

        public static Scene GetActiveScene()
        {
            return activeScene;
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            Request(Find(sceneBuildIndex), sceneBuildIndex.ToString(), null);
        }

        public static void LoadScene(string sceneName)
        {
            Request(Find(sceneName), sceneName, null);
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            Entry entry = Find(sceneBuildIndex);
            return entry == null ? Request(null, sceneBuildIndex.ToString(), null) : Request(entry, null, new AsyncOperation());
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            Entry entry = Find(sceneName);
            return entry == null ? Request(null, sceneName, null) : Request(entry, null, new AsyncOperation());
        }

        private static AsyncOperation Request(Entry entry, string asked, AsyncOperation operation)
        {
            if (entry == null)
            {
                Debug.LogError("Scene '" + asked + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            PendingLoad load = new PendingLoad();
            load.entry = entry;
            load.operation = operation;
            // Only one load waits here. A later request replaces an earlier one, so the earlier
            // AsyncOperation never finishes, whereas Unity still runs each requested load in turn.
            pending = load;
            return operation;
        }

        private static Entry Find(int buildIndex)
        {
            foreach (Entry entry in table)
            {
                if (entry.buildIndex == buildIndex)
                {
                    return entry;
                }
            }
            return null;
        }

        private static Entry Find(string name)
        {
            foreach (Entry entry in table)
            {
                if (entry.name == name)
                {
                    return entry;
                }
            }
            return null;
        }

        internal static void Register(int buildIndex, string name, Action build)
        {
            table.RemoveAll(e => e.buildIndex == buildIndex);
            Entry entry = new Entry();
            entry.buildIndex = buildIndex;
            entry.name = name;
            entry.build = build;
            table.Add(entry);
        }

        // End of the frame.
        internal static void RunPendingLoad()
        {
            PendingLoad load = pending;
            if (load == null)
            {
                return;
            }
            // A load that is allowed to activate completes at this same frame end, with no
            // progress values before it. Unity loads over later frames.
            if (load.operation != null && !load.operation.allowSceneActivation)
            {
                load.operation.SetProgress(0.9f);
                return;
            }
            pending = null;
            foreach (GameObject root in PlayerLoop.roots.ToArray())
            {
                if (!root.dontDestroy && !root.m_destroyed)
                {
                    PlayerLoop.DestroyNow(root);
                }
            }
            activeScene = new Scene(load.entry.buildIndex, load.entry.name);
            Time.LevelLoaded();
            PlayerLoop.BuildScene(load.entry.build);
            if (load.operation != null)
            {
                load.operation.SetDone();
            }
        }

        internal static void Reset()
        {
            table.Clear();
            activeScene = new Scene(-1, "");
            pending = null;
        }
    }
}
