// Stand-in for the Unity engine (UnityEngine.Ray, UnityEngine.Matrix4x4), written from the project's callers.

namespace UnityEngine
{
    // Only passed through to Gizmos.
    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    // Only passed through to Gizmos.matrix.
    public struct Matrix4x4
    {
    }
}
