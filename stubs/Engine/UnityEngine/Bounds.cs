// Stand-in for the Unity engine (UnityEngine.Bounds), written from the project's callers.

namespace UnityEngine
{
    // An axis-aligned box.
    public struct Bounds
    {
        private Vector3 m_Center;
        private Vector3 m_Extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            m_Center = center;
            m_Extents = size * 0.5f;
        }

        public Vector3 min { get { return m_Center - m_Extents; } }
        public Vector3 max { get { return m_Center + m_Extents; } }

        public bool Intersects(Bounds bounds)
        {
            Vector3 aMin = min, aMax = max, bMin = bounds.min, bMax = bounds.max;
            return aMin.x <= bMax.x && aMax.x >= bMin.x
                && aMin.y <= bMax.y && aMax.y >= bMin.y
                && aMin.z <= bMax.z && aMax.z >= bMin.z;
        }

        // Grows the box to take in the point.
        public void Encapsulate(Vector3 point)
        {
            Vector3 lo = min, hi = max;
            lo = new Vector3(Mathf.Min(lo.x, point.x), Mathf.Min(lo.y, point.y), Mathf.Min(lo.z, point.z));
            hi = new Vector3(Mathf.Max(hi.x, point.x), Mathf.Max(hi.y, point.y), Mathf.Max(hi.z, point.z));
            m_Center = (lo + hi) * 0.5f;
            m_Extents = (hi - lo) * 0.5f;
        }

        public override string ToString()
        {
            return string.Format("Center: {0}, Extents: {1}", m_Center, m_Extents);
        }
    }
}
