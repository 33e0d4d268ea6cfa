// Stand-in for the Unity engine (UnityEngine.AsyncOperation), written from the project's callers.
namespace UnityEngine
{
    // A yielded AsyncOperation keeps its coroutine waiting until isDone.
    public class AsyncOperation : YieldInstruction
    {
        internal bool m_isDone;
        internal float m_progress;
        private bool m_allowSceneActivation = true;

        internal AsyncOperation()
        {
        }

        public bool isDone
        {
            get { return m_isDone; }
        }

        public float progress
        {
            get { return m_progress; }
        }

        // A scene load held by false stops at progress 0.9 until it turns true.
        public bool allowSceneActivation
        {
            get { return m_allowSceneActivation; }
            set { m_allowSceneActivation = value; }
        }

        internal void SetProgress(float value)
        {
            m_progress = value;
        }

        internal void SetDone()
        {
            m_progress = 1f;
            m_isDone = true;
        }
    }
}
