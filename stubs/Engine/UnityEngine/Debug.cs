// Stand-in for the Unity engine (UnityEngine.Debug, UnityEngine.LogType), written from the project's callers.
using System;

namespace UnityEngine
{
    // Writes to EngineHost.Log; nothing is written while it is null.
    public static class Debug
    {
        public static bool isDebugBuild
        {
            // Always false here, even though Unity reports true in the Editor and in development
            // builds, so code guarded by this flag never runs under this stub.
            get { return false; }
        }

        public static void Log(object message)
        {
            Write("Log", message, null);
        }

        public static void Log(object message, Object context)
        {
            Write("Log", message, context);
        }

        public static void LogWarning(object message)
        {
            Write("Warning", message, null);
        }

        public static void LogWarning(object message, Object context)
        {
            Write("Warning", message, context);
        }

        public static void LogError(object message)
        {
            Write("Error", message, null);
        }

        public static void LogError(object message, Object context)
        {
            Write("Error", message, context);
        }

        public static void LogException(Exception exception)
        {
            Write("Exception", exception, null);
        }

        public static void LogException(Exception exception, Object context)
        {
            Write("Exception", exception, context);
        }

        // Lines are drawn in the scene view only; there is none here.
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest)
        {
        }

        private static void Write(string kind, object message, Object context)
        {
            System.IO.TextWriter log = EngineHost.Log;
            if (log == null)
            {
                return;
            }
            string text = message == null ? "Null" : message.ToString();
            if (ReferenceEquals(context, null))
            {
                log.WriteLine("[{0}] {1}", kind, text);
            }
            else
            {
                log.WriteLine("[{0}] {1} ({2})", kind, text, context.name);
            }
        }
    }

    /// <summary>
    /// Only Warning and Log exist here, with Unity's values; Unity's LogType also has Error, Assert
    /// and Exception.
    /// </summary>
    public enum LogType
    {
        Warning = 2,
        Log = 3,
    }
}
