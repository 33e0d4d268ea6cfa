// Stand-in for the Unity engine (UnityEngine.Collider2D, UnityEngine.BoxCollider2D), written from the project's callers.

namespace UnityEngine
{
    // No physics runs; a collider keeps its shape and gives its world bounds.
    public class Collider2D : Behaviour
    {
        [SerializeField]
        private Vector2 m_Offset;

        public Vector2 offset
        {
            get { return m_Offset; }
            set { m_Offset = value; }
        }

        // The box around the shape, in world space.
        public Bounds bounds
        {
            get
            {
                Vector2 half = LocalSize * 0.5f;
                Transform t = transform;
                Vector3 a = t.TransformPoint(new Vector3(m_Offset.x - half.x, m_Offset.y - half.y, 0f));
                Vector3 b = t.TransformPoint(new Vector3(m_Offset.x + half.x, m_Offset.y + half.y, 0f));
                Vector3 c = t.TransformPoint(new Vector3(m_Offset.x - half.x, m_Offset.y + half.y, 0f));
                Vector3 d = t.TransformPoint(new Vector3(m_Offset.x + half.x, m_Offset.y - half.y, 0f));
                Bounds result = new Bounds(a, Vector3.zero);
                result.Encapsulate(b);
                result.Encapsulate(c);
                result.Encapsulate(d);
                return result;
            }
        }

        // The shape's size before the transform; a point for the base class.
        internal virtual Vector2 LocalSize
        {
            get { return Vector2.zero; }
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        [SerializeField]
        private Vector2 m_Size = new Vector2(1f, 1f);

        public Vector2 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        internal override Vector2 LocalSize
        {
            get { return m_Size; }
        }
    }
}
