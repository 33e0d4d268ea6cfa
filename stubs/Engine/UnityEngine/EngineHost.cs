// The host's hold on the Unity engine stand-in (no Unity counterpart): settings, tables, input and the frame loop.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class EngineHost
    {
        private static Dictionary<string, string> s_hostMap = new Dictionary<string, string>();

        // Library stand-ins (NGUI, HOTween, ...) clear their statics here.
        public static event Action OnReset;

        // Raised once a frame after all MonoBehaviour.Update calls and before the coroutines and
        // LateUpdate.
        public static event Action OnFrameUpdate;

        // The folder Resources.Load reads (src/Resources).
        public static string ResourcesPath { get; set; }

        // Application.persistentDataPath.
        public static string DataPath { get; set; }

        // "game.example" -> "127.0.0.1:PORT"; WWW rewrites urls through it.
        public static Dictionary<string, string> HostMap
        {
            get { return s_hostMap; }
        }

        // Android billing answers paid only when a test sets this.
        public static bool BillingPaid { get; set; }

        // Debug output and logged exceptions go here (null = dropped).
        public static TextWriter Log { get; set; }

        // build() makes the scene's root objects; they are content (see ContentRules), and their
        // Awake/OnEnable run after build returns.
        public static void RegisterScene(int buildIndex, string name, Action build)
        {
            SceneManagement.SceneManager.Register(buildIndex, name, build);
        }

        // The host's prefab table: the root component of the blank prefab that Resources.Load gives
        // for name (the prefab's name or its path under Resources, ignoring case).
        public static void RegisterPrefab(string name, Type rootComponent)
        {
            ContentRules.RegisterPrefab(name, rootComponent);
        }

        // One frame of 1/30 s: Start, FixedUpdate steps, Update, OnFrameUpdate, coroutines, animators,
        // LateUpdate, end-of-frame coroutines, deferred Destroy, then a pending scene load.
        public static void Frame()
        {
            PlayerLoop.Frame();
        }

        // Input for the next frame: each call is one frame's mouse state (queued, one a frame).
        public static void SetMouse(Vector3 screenPos, bool buttonDown)
        {
            Input.QueueMouse(screenPos, buttonDown);
        }

        // The key goes down and up within the next frame (GetKeyUp true).
        public static void PressKey(KeyCode key)
        {
            Input.QueueKey(key);
        }

        // Back to a fresh engine: every object counts as destroyed (no callbacks run), coroutines,
        // the scene and prefab tables, time, input, Resources' cache, the prefs cache, the host map
        // and BillingPaid are cleared; ResourcesPath, DataPath and Log stay. Then OnReset is raised.
        public static void Reset()
        {
            if (PlayerLoop.inFrame)
            {
                throw new InvalidOperationException("EngineHost.Reset was called inside a frame");
            }
            PlayerLoop.Reset();
            CoroutineRunner.Reset();
            SceneManagement.SceneManager.Reset();
            ContentRules.Reset();
            Resources.Reset();
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Reset();
            Application.Reset();
            Screen.Reset();
            Social.Reset();
            Random.Reseed();
            s_hostMap = new Dictionary<string, string>();
            BillingPaid = false;
            Action handler = OnReset;
            if (handler != null)
            {
                handler();
            }
        }

        // The state an animator plays ("" for its default state), since nothing draws it.
        public static string AnimatorState(Animator animator)
        {
            return animator.stateName;
        }

        internal static void RaiseFrameUpdate()
        {
            Action handler = OnFrameUpdate;
            if (handler == null)
            {
                return;
            }
            foreach (Action each in handler.GetInvocationList())
            {
                try
                {
                    each();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
