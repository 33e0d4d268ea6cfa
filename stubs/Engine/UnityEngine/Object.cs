// Stand-in for the Unity engine (UnityEngine.Object), written from the project's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal string m_name;
        internal int m_instanceId;
        internal bool m_destroyed;

        public Object()
        {
            m_instanceId = PlayerLoop.NextInstanceId();
        }

        // A component has the name of its GameObject.
        public string name
        {
            get
            {
                Component component = this as Component;
                if (component != null && (object)component.m_gameObject != null)
                {
                    return component.m_gameObject.m_name;
                }
                return m_name;
            }
            set
            {
                Component component = this as Component;
                if (component != null && (object)component.m_gameObject != null)
                {
                    component.m_gameObject.m_name = value;
                    return;
                }
                m_name = value;
            }
        }

        public int GetInstanceID()
        {
            return m_instanceId;
        }

        // Destruction waits for the end of the frame.
        public static void Destroy(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            PlayerLoop.QueueDestroy(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            PlayerLoop.DestroyNow(obj);
        }

        // Marks the object's root GameObject to survive scene loads.
        public static void DontDestroyOnLoad(Object target)
        {
            if (target == null)
            {
                return;
            }
            GameObject go = target as GameObject;
            if ((object)go == null)
            {
                Component component = target as Component;
                if ((object)component == null)
                {
                    return;
                }
                go = component.m_gameObject;
            }
            // Unity logs a warning when the target is not on a root GameObject; this stub gives no
            // warning and instead walks up the parents and marks the root.
            Transform root = go.m_transform;
            while ((object)root.m_parent != null)
            {
                root = root.m_parent;
            }
            root.m_gameObject.dontDestroy = true;
        }

        public static Object Instantiate(Object original)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            return ObjectCloner.Instantiate(original);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            return ObjectCloner.Instantiate(original, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        // Active scene objects only; prefabs and other assets are not searched.
        public static Object FindObjectOfType(Type type)
        {
            List<Object> found = PlayerLoop.FindObjects(type, true);
            return found.Count > 0 ? found[0] : null;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return PlayerLoop.FindObjects(type, false).ToArray();
        }

        public override bool Equals(object other)
        {
            Object obj = other as Object;
            if ((object)obj == null && other != null)
            {
                return false;
            }
            return CompareBaseObjects(this, obj);
        }

        public override int GetHashCode()
        {
            return m_instanceId;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        // A destroyed object compares equal to null.
        private static bool CompareBaseObjects(Object lhs, Object rhs)
        {
            bool lhsNull = (object)lhs == null;
            bool rhsNull = (object)rhs == null;
            if (lhsNull && rhsNull)
            {
                return true;
            }
            if (rhsNull)
            {
                return lhs.m_destroyed;
            }
            if (lhsNull)
            {
                return rhs.m_destroyed;
            }
            return ReferenceEquals(lhs, rhs);
        }

        public static bool operator ==(Object x, Object y)
        {
            return CompareBaseObjects(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !CompareBaseObjects(x, y);
        }

        public static implicit operator bool(Object exists)
        {
            return !CompareBaseObjects(exists, null);
        }
    }
}
