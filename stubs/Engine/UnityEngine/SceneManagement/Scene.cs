// Stand-in for the Unity engine (UnityEngine.SceneManagement.Scene), written from the project's callers.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        private readonly int m_buildIndex;
        private readonly string m_name;

        internal Scene(int buildIndex, string name)
        {
            m_buildIndex = buildIndex;
            m_name = name;
        }

        public int buildIndex
        {
            get { return m_buildIndex; }
        }

        public string name
        {
            get { return m_name; }
        }
    }
}
