// Stand-in for the Unity engine (UnityEngine.GUI, GUIStyle, GUIStyleState, FontStyle, GUILayer), written from the project's callers.

namespace UnityEngine
{
    // Immediate-mode GUI: nothing is drawn without a screen.
    public static class GUI
    {
        public static void Label(Rect position, string text, GUIStyle style)
        {
        }
    }

    public class GUIStyle
    {
        private readonly GUIStyleState m_Normal = new GUIStyleState();

        public int fontSize;
        public FontStyle fontStyle;

        public GUIStyleState normal
        {
            get { return m_Normal; }
        }
    }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public enum FontStyle
    {
        Bold = 1,
    }

    // The camera component that draws GUI elements; only added by type.
    public sealed class GUILayer : Behaviour
    {
    }
}
