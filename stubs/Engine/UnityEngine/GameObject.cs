// Stand-in for the Unity engine (UnityEngine.GameObject), written from the project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>(2);
        internal Transform m_transform;
        internal bool m_activeSelf = true;
        internal int m_layer;
        // Made by a scene builder, a prefab, Resources.Load or Find/FindChild on content: the
        // placeholder rules apply (see ContentRules).
        internal bool isContent;
        // A prefab asset (or a part of one): not in the scene, no script callbacks.
        internal bool isAsset;
        // Set on a root by DontDestroyOnLoad.
        internal bool dontDestroy;

        public GameObject()
            : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            Init(name, PlayerLoop.IsBuildingScene, false, null);
        }

        public GameObject(string name, params Type[] components)
            : this(name)
        {
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        private GameObject(string name, bool content, bool asset, Transform parent)
        {
            Init(name, content, asset, parent);
        }

        // A GameObject made by the engine (content children, prefabs, clones); no callbacks run.
        internal static GameObject Create(string name, bool content, bool asset, Transform parent)
        {
            return new GameObject(name, content, asset, parent);
        }

        private void Init(string name, bool content, bool asset, Transform parent)
        {
            m_name = name;
            isContent = content;
            isAsset = asset;
            m_transform = new Transform();
            m_transform.m_gameObject = this;
            components.Add(m_transform);
            if ((object)parent != null)
            {
                m_transform.m_parent = parent;
                parent.children.Add(m_transform);
                m_layer = parent.m_gameObject.m_layer;
            }
            else if (asset)
            {
                PlayerLoop.assetRoots.Add(this);
            }
            else
            {
                PlayerLoop.roots.Add(this);
            }
        }

        public Transform transform
        {
            get { return m_transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public int layer
        {
            get { return m_layer; }
            // Any value is stored here, while Unity accepts only layers 0 to 31 and logs an error
            // for others.
            set { m_layer = value; }
        }

        public bool activeSelf
        {
            get { return m_activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_transform; (object)t != null; t = t.m_parent)
                {
                    if (!t.m_gameObject.m_activeSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            m_activeSelf = value;
            bool nowActive = activeInHierarchy;
            if (isAsset || m_destroyed || wasActive == nowActive)
            {
                return;
            }
            if (nowActive)
            {
                PlayerLoop.ActivateTree(this);
            }
            else
            {
                PlayerLoop.DeactivateTree(this, true);
            }
        }

        // ---- components

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        // Awake runs at once when the GameObject is active in the scene (else on its activation),
        // then OnEnable. As in Unity, a component the game's code adds at play time starts with no
        // object references (its other serialized fields get the serializer's values); the
        // placeholder rules fill the references of prefabs' components, of the scene being built's
        // and of those GetComponent adds.
        public Component AddComponent(Type componentType)
        {
            return AddComponent(componentType, isAsset || PlayerLoop.IsBuildingScene);
        }

        internal Component AddComponent(Type componentType, bool fill)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract
                || componentType.ContainsGenericParameters || typeof(Transform).IsAssignableFrom(componentType))
            {
                Debug.LogError("AddComponent: '" + componentType + "' can't be added", this);
                return null;
            }
            foreach (Type required in ScriptMethods.Get(componentType).required)
            {
                if (FindComponent(required) == null && ContentRules.IsAddable(required))
                {
                    AddComponent(required, fill);
                }
            }
            Component component = ContentRules.NewComponent(componentType);
            AttachComponent(component);
            if (isContent)
            {
                ContentRules.FillFields(component, null, fill);
            }
            if (!isAsset && !m_destroyed && !component.m_destroyed && activeInHierarchy)
            {
                PlayerLoop.AwakeAndEnable(component);
            }
            return component;
        }

        internal void AttachComponent(Component component)
        {
            component.m_gameObject = this;
            components.Add(component);
            MonoBehaviour behaviour = component as MonoBehaviour;
            if ((object)behaviour != null && !isAsset)
            {
                PlayerLoop.behaviours.Add(behaviour);
            }
        }

        internal Component FindComponent(Type type)
        {
            for (int i = 0; i < components.Count; i++)
            {
                Component component = components[i];
                if (!component.m_destroyed && type.IsInstanceOfType(component))
                {
                    return component;
                }
            }
            return null;
        }

        // On a content object a missing concrete component is added.
        public Component GetComponent(Type type)
        {
            Component component = FindComponent(type);
            if ((object)component == null && isContent && !m_destroyed && ContentRules.IsAddable(type))
            {
                // Unity's GetComponent never adds a component; it returns null when none is found.
                component = AddComponent(type, true);
            }
            return component;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        // Active objects only; on a content object a concrete component that is nowhere in the
        // hierarchy is added to this object.
        public T GetComponentInChildren<T>()
        {
            Type type = typeof(T);
            Component component = FindInChildren(type, m_transform, false);
            if ((object)component == null && isContent && !m_destroyed && ContentRules.IsAddable(type)
                && (object)FindInChildren(type, m_transform, true) == null)
            {
                // Unity's GetComponentInChildren never adds a component; it returns null when none
                // is found.
                component = AddComponent(type, true);
            }
            return (T)(object)component;
        }

        private static Component FindInChildren(Type type, Transform transform, bool includeInactive)
        {
            GameObject go = transform.m_gameObject;
            if (!includeInactive && !go.m_activeSelf)
            {
                return null;
            }
            Component component = go.FindComponent(type);
            if ((object)component != null)
            {
                return component;
            }
            List<Transform> children = transform.children;
            for (int i = 0; i < children.Count; i++)
            {
                component = FindInChildren(type, children[i], includeInactive);
                if ((object)component != null)
                {
                    return component;
                }
            }
            return null;
        }

        public T GetComponentInParent<T>()
        {
            Type type = typeof(T);
            for (Transform t = m_transform; (object)t != null; t = t.m_parent)
            {
                if (!t.m_gameObject.activeInHierarchy)
                {
                    continue;
                }
                Component component = t.m_gameObject.FindComponent(type);
                if ((object)component != null)
                {
                    return (T)(object)component;
                }
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component component in components)
            {
                if (!component.m_destroyed && component is T)
                {
                    list.Add((T)(object)component);
                }
            }
            return list.ToArray();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            CollectInChildren(m_transform, includeInactive, list);
            return list.ToArray();
        }

        private static void CollectInChildren<T>(Transform transform, bool includeInactive, List<T> list)
        {
            GameObject go = transform.m_gameObject;
            if (!includeInactive && !go.m_activeSelf)
            {
                return;
            }
            foreach (Component component in go.components)
            {
                if (!component.m_destroyed && component is T)
                {
                    list.Add((T)(object)component);
                }
            }
            List<Transform> children = transform.children;
            for (int i = 0; i < children.Count; i++)
            {
                CollectInChildren(children[i], includeInactive, list);
            }
        }

        // ---- messages

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, false);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, true);
        }

        // Calls the method (any visibility, with no parameter or one) on every script of this
        // GameObject; a method returning IEnumerator is started as a coroutine. Nothing is sent to
        // an inactive GameObject.
        private void SendMessage(string methodName, object value, bool hasValue)
        {
            if (m_destroyed || !activeInHierarchy)
            {
                return;
            }
            bool received = false;
            foreach (Component component in components.ToArray())
            {
                MonoBehaviour behaviour = component as MonoBehaviour;
                if ((object)behaviour == null || behaviour.m_destroyed)
                {
                    continue;
                }
                MethodInfo method = ScriptMethods.FindMessage(behaviour.GetType(), methodName, hasValue);
                if (method == null)
                {
                    continue;
                }
                received = true;
                object[] args = null;
                ParameterInfo[] parameters = method.GetParameters();
                if (parameters.Length == 1)
                {
                    Type parameterType = parameters[0].ParameterType;
                    object arg = value;
                    if (arg == null && parameterType.IsValueType)
                    {
                        arg = Activator.CreateInstance(parameterType);
                    }
                    args = new object[] { arg };
                }
                object result = ScriptMethods.Call(method, behaviour, args);
                IEnumerator routine = result as IEnumerator;
                if (routine != null && typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
                {
                    behaviour.StartCoroutine(routine, null);
                }
            }
            if (!received)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!", this);
            }
        }

        // ---- lookup

        // An active scene object by name, or by a path of names from a root ("UI Root/Camera").
        public static GameObject Find(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            if (name.IndexOf('/') >= 0)
            {
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string rootName = slash < 0 ? path : path.Substring(0, slash);
                foreach (GameObject root in PlayerLoop.roots)
                {
                    if (root.m_destroyed || !root.m_activeSelf || root.m_name != rootName)
                    {
                        continue;
                    }
                    Transform found = slash < 0 ? root.m_transform : root.m_transform.FindExisting(path.Substring(slash + 1));
                    if ((object)found != null && found.m_gameObject.activeInHierarchy)
                    {
                        return found.m_gameObject;
                    }
                }
                return null;
            }
            foreach (GameObject root in PlayerLoop.roots.ToArray())
            {
                GameObject found = FindActiveByName(root.m_transform, name);
                if ((object)found != null)
                {
                    return found;
                }
            }
            return null;
        }

        private static GameObject FindActiveByName(Transform transform, string name)
        {
            GameObject go = transform.m_gameObject;
            if (go.m_destroyed || !go.m_activeSelf)
            {
                return null;
            }
            if (go.m_name == name)
            {
                return go;
            }
            List<Transform> children = transform.children;
            for (int i = 0; i < children.Count; i++)
            {
                GameObject found = FindActiveByName(children[i], name);
                if ((object)found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
