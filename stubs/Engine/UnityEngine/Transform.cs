// Stand-in for the Unity engine (UnityEngine.Transform), written from the project's callers.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    // Local position, rotation and scale; world values go through the parents (scale per axis).
    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 m_localPosition = new Vector3(0f, 0f, 0f);
        internal Quaternion m_localRotation = new Quaternion(0f, 0f, 0f, 1f);
        internal Vector3 m_localScale = new Vector3(1f, 1f, 1f);

        internal Transform()
        {
        }

        // ---- hierarchy

        public Transform parent
        {
            get { return m_parent; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if ((object)parent == (object)m_parent)
            {
                return;
            }
            for (Transform t = parent; (object)t != null; t = t.m_parent)
            {
                if ((object)t == this)
                {
                    Debug.LogError("SetParent: a transform can't be the child of itself or of its children", this);
                    return;
                }
            }
            GameObject go = m_gameObject;
            bool wasActive = go.activeInHierarchy;
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;

            if ((object)m_parent != null)
            {
                m_parent.children.Remove(this);
            }
            else
            {
                PlayerLoop.RemoveRoot(go);
            }
            m_parent = parent;
            if ((object)parent != null)
            {
                parent.children.Add(this);
            }
            else if (go.isAsset)
            {
                PlayerLoop.assetRoots.Add(go);
            }
            else
            {
                PlayerLoop.roots.Add(go);
            }

            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = (object)parent == null ? new Vector3(1f, 1f, 1f) : parent.lossyScale;
                m_localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
            }

            bool nowActive = go.activeInHierarchy;
            if (!go.isAsset && wasActive != nowActive)
            {
                if (nowActive)
                {
                    PlayerLoop.ActivateTree(go);
                }
                else
                {
                    PlayerLoop.DeactivateTree(go, true);
                }
            }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= children.Count)
            {
                // Unity throws UnityException with this same message, while this stub throws
                // ArgumentOutOfRangeException, so a catch written for one exception type will not
                // catch the other.
                throw new System.ArgumentOutOfRangeException("index", "Transform child out of bounds");
            }
            return children[index];
        }

        public int GetSiblingIndex()
        {
            if ((object)m_parent != null)
            {
                return m_parent.children.IndexOf(this);
            }
            int index = PlayerLoop.roots.IndexOf(m_gameObject);
            return index < 0 ? 0 : index;
        }

        // Keeps the world positions of the children, which become roots.
        public void DetachChildren()
        {
            foreach (Transform child in children.ToArray())
            {
                child.SetParent(null, true);
            }
        }

        // A descendant by a path of names ("a/b/c"); on a content object a missing one is made as
        // a blank content child.
        public Transform Find(string name)
        {
            return Find(name, true);
        }

        public Transform FindChild(string name)
        {
            return Find(name, true);
        }

        internal Transform FindExisting(string name)
        {
            return Find(name, false);
        }

        private Transform Find(string name, bool create)
        {
            if (name == null)
            {
                throw new System.ArgumentNullException("name");
            }
            if (name.IndexOf('/') < 0)
            {
                return name.Length == 0 ? this : FindOrMakeChild(this, name, create);
            }
            Transform current = this;
            foreach (string part in name.Split('/'))
            {
                if (part.Length == 0)
                {
                    continue;
                }
                current = FindOrMakeChild(current, part, create);
                if ((object)current == null)
                {
                    return null;
                }
            }
            return current;
        }

        private static Transform FindOrMakeChild(Transform transform, string childName, bool create)
        {
            List<Transform> list = transform.children;
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].m_gameObject.m_name == childName)
                {
                    return list[i];
                }
            }
            if (!create || !transform.m_gameObject.isContent || transform.m_gameObject.m_destroyed)
            {
                return null;
            }
            return ContentRules.MakeBlankChild(transform, childName);
        }

        public IEnumerator GetEnumerator()
        {
            // The loop walks a copy of the child list taken when it starts, so reparenting, adding
            // or removing children inside a foreach does not change which children are visited.
            // Unity's enumerator instead reads children by index from the live list.
            return children.ToArray().GetEnumerator();
        }

        // ---- position, rotation, scale

        public Vector3 localPosition
        {
            get { return m_localPosition; }
            set { m_localPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return m_localRotation; }
            set { m_localRotation = value; }
        }

        public Vector3 localScale
        {
            get { return m_localScale; }
            set { m_localScale = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return m_localRotation.eulerAngles; }
            set { m_localRotation = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return (object)m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
            set { m_localPosition = (object)m_parent == null ? value : m_parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return (object)m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
            set { m_localRotation = (object)m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
        }

        /// <summary>
        /// Internal in this stub, whereas Unity exposes lossyScale as a public read-only property,
        /// so code outside this assembly cannot read it here.
        /// </summary>
        internal Vector3 lossyScale
        {
            get
            {
                if ((object)m_parent == null)
                {
                    return m_localScale;
                }
                Vector3 p = m_parent.lossyScale;
                return new Vector3(p.x * m_localScale.x, p.y * m_localScale.y, p.z * m_localScale.z);
            }
        }

        public Vector3 TransformPoint(Vector3 position)
        {
            Vector3 scaled = new Vector3(position.x * m_localScale.x, position.y * m_localScale.y, position.z * m_localScale.z);
            Vector3 local = m_localPosition + m_localRotation * scaled;
            return (object)m_parent == null ? local : m_parent.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            Vector3 p = (object)m_parent == null ? position : m_parent.InverseTransformPoint(position);
            Vector3 unrotated = Quaternion.Inverse(m_localRotation) * (p - m_localPosition);
            return new Vector3(Divide(unrotated.x, m_localScale.x), Divide(unrotated.y, m_localScale.y), Divide(unrotated.z, m_localScale.z));
        }

        // Moves along the transform's own axes.
        public void Translate(Vector3 translation)
        {
            position = position + rotation * translation;
        }

        // Turns about the transform's own axes (Euler angles in degrees).
        public void Rotate(Vector3 eulerAngles)
        {
            m_localRotation = m_localRotation * Quaternion.Euler(eulerAngles);
        }

        private static float Divide(float value, float scale)
        {
            return scale == 0f ? 0f : value / scale;
        }
    }
}
