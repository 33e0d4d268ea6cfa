// Stand-in for the Unity engine (UnityEngine.Input), written from the project's callers.
using System.Collections.Generic;

namespace UnityEngine
{
    // Fed by EngineHost.SetMouse and EngineHost.PressKey. Each frame takes the next queued mouse
    // state (or keeps the last one); a pressed key is down and released within the next frame.
    // Only mouse button 0 exists.
    public static class Input
    {
        private struct MouseState
        {
            public Vector3 position;
            public bool down;
        }

        private static readonly Queue<MouseState> queuedMouse = new Queue<MouseState>();
        private static readonly List<KeyCode> queuedKeys = new List<KeyCode>();
        private static readonly List<KeyCode> frameKeys = new List<KeyCode>();
        private static Vector3 s_mousePosition;
        private static bool buttonDown;
        private static bool buttonWasDown;

        public static Vector3 mousePosition
        {
            get { return s_mousePosition; }
        }

        /// <summary>
        /// Buttons other than 0 always read as not pressed here, unlike Unity, which also tracks
        /// the right and middle mouse buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && buttonDown && !buttonWasDown;
        }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && buttonDown;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && !buttonDown && buttonWasDown;
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return frameKeys.Contains(key);
        }

        internal static void QueueMouse(Vector3 position, bool down)
        {
            MouseState state;
            state.position = position;
            state.down = down;
            queuedMouse.Enqueue(state);
        }

        internal static void QueueKey(KeyCode key)
        {
            queuedKeys.Add(key);
        }

        internal static void BeginFrame()
        {
            buttonWasDown = buttonDown;
            if (queuedMouse.Count > 0)
            {
                MouseState state = queuedMouse.Dequeue();
                s_mousePosition = state.position;
                buttonDown = state.down;
            }
            frameKeys.Clear();
            frameKeys.AddRange(queuedKeys);
            queuedKeys.Clear();
        }

        internal static void Reset()
        {
            queuedMouse.Clear();
            queuedKeys.Clear();
            frameKeys.Clear();
            s_mousePosition = new Vector3(0f, 0f, 0f);
            buttonDown = false;
            buttonWasDown = false;
        }
    }
}
