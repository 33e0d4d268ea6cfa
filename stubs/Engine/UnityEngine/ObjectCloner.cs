// Part of the Unity engine stand-in: Object.Instantiate.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    // A GameObject is cloned with its children and components; serialized fields are copied and the
    // references that point inside the original point inside the clone. The clone is a root of the
    // scene named "<name>(Clone)"; Awake and OnEnable run once it is complete.
    internal static class ObjectCloner
    {
        internal static Object Instantiate(Object original)
        {
            GameObject source = SourceObject(original);
            if ((object)source == null)
            {
                return CloneAsset(original);
            }
            Transform sourceTransform = source.m_transform;
            return CloneTree(source, original, sourceTransform.position, sourceTransform.rotation);
        }

        internal static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject source = SourceObject(original);
            if ((object)source == null)
            {
                return CloneAsset(original);
            }
            return CloneTree(source, original, position, rotation);
        }

        // The GameObject cloned for a GameObject or a component; null for an asset.
        private static GameObject SourceObject(Object original)
        {
            GameObject go = original as GameObject;
            if ((object)go != null)
            {
                return go;
            }
            Component component = original as Component;
            return (object)component != null ? component.m_gameObject : null;
        }

        private static Object CloneTree(GameObject source, Object original, Vector3 position, Quaternion rotation)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceComparer.Instance);
            List<Component> sources = new List<Component>();
            GameObject clone = CopyObject(source, null, map, sources);
            clone.m_name = source.m_name + "(Clone)";
            clone.m_transform.m_localPosition = position;
            clone.m_transform.m_localRotation = rotation;
            clone.m_transform.m_localScale = source.m_transform.m_localScale;

            foreach (Component component in sources)
            {
                Component copy = (Component)map[component];
                SerializedFields.CopyFields(component, copy, map, 0);
                Behaviour behaviour = component as Behaviour;
                if ((object)behaviour != null)
                {
                    ((Behaviour)copy).m_enabled = behaviour.m_enabled;
                }
            }
            foreach (Component component in sources)
            {
                PrefabFile.CopyUnserialized(component, (Component)map[component], map);
            }
            if (clone.activeInHierarchy)
            {
                PlayerLoop.ActivateTree(clone);
            }
            return map[original];
        }

        private static GameObject CopyObject(GameObject source, Transform parent, Dictionary<Object, Object> map, List<Component> sources)
        {
            GameObject copy = GameObject.Create(source.m_name, source.isContent, false, parent);
            copy.m_activeSelf = source.m_activeSelf;
            copy.m_layer = source.m_layer;
            Transform sourceTransform = source.m_transform;
            Transform copyTransform = copy.m_transform;
            copyTransform.m_localPosition = sourceTransform.m_localPosition;
            copyTransform.m_localRotation = sourceTransform.m_localRotation;
            copyTransform.m_localScale = sourceTransform.m_localScale;
            map[source] = copy;
            map[sourceTransform] = copyTransform;
            foreach (Component component in source.components)
            {
                if (component.m_destroyed || component is Transform)
                {
                    continue;
                }
                Component componentCopy = ContentRules.NewComponent(component.GetType());
                copy.AttachComponent(componentCopy);
                map[component] = componentCopy;
                sources.Add(component);
            }
            foreach (Transform child in sourceTransform.children)
            {
                if (!child.m_destroyed)
                {
                    CopyObject(child.m_gameObject, copyTransform, map, sources);
                }
            }
            return copy;
        }

        // Other assets (a ScriptableObject, a texture, ...): a copy of all fields.
        private static Object CloneAsset(Object original)
        {
            MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
            // MemberwiseClone makes a shallow copy, so arrays, lists and [Serializable] class
            // instances held in fields stay shared between the asset and its clone, unlike Unity,
            // whose Instantiate gives the clone its own copies of serialized arrays, lists and
            // nested classes.
            Object copy = (Object)memberwiseClone.Invoke(original, null);
            copy.m_instanceId = PlayerLoop.NextInstanceId();
            copy.m_destroyed = false;
            copy.m_name = original.m_name + "(Clone)";
            return copy;
        }

        private sealed class ReferenceComparer : IEqualityComparer<Object>
        {
            internal static readonly ReferenceComparer Instance = new ReferenceComparer();

            public bool Equals(Object x, Object y)
            {
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(Object obj)
            {
                return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
            }
        }
    }
}
