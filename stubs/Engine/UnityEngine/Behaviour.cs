// Stand-in for the Unity engine (UnityEngine.Behaviour), written from the project's callers.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool m_enabled = true;
        // OnEnable has run and OnDisable has not yet.
        internal bool onEnableCalled;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value)
                {
                    return;
                }
                m_enabled = value;
                PlayerLoop.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return m_enabled && (object)m_gameObject != null && m_gameObject.activeInHierarchy; }
        }
    }
}
