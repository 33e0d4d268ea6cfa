// Stand-in for the Unity engine (UnityEngine.Component), written from the project's callers.

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_gameObject;
        internal bool awakened;

        public Transform transform
        {
            get { return (object)m_gameObject == null ? null : m_gameObject.m_transform; }
        }

        public GameObject gameObject
        {
            get { return m_gameObject; }
        }

        public T GetComponent<T>()
        {
            return m_gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return m_gameObject.GetComponentInChildren<T>();
        }

        public T GetComponentInParent<T>()
        {
            return m_gameObject.GetComponentInParent<T>();
        }

        public T[] GetComponents<T>()
        {
            return m_gameObject.GetComponents<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return m_gameObject.GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return m_gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public void SendMessage(string methodName)
        {
            m_gameObject.SendMessage(methodName);
        }
    }
}
