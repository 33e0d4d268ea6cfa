// Stand-in for the Unity engine (UnityEngine.Ray, UnityEngine.Matrix4x4), written from the project's callers.

namespace UnityEngine
{
    // Only passed through to Gizmos.
    public struct Ray
    {
    }

    // Only passed through to Gizmos.matrix.
    public struct Matrix4x4
    {
    }
}
