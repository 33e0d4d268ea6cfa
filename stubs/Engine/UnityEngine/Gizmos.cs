// Stand-in for the Unity engine (UnityEngine.Gizmos), written from the project's callers.

namespace UnityEngine
{
    // Gizmos are drawn in the editor's scene view only; here they keep their settings and draw nothing.
    public static class Gizmos
    {
        /// <summary>
        /// Color and matrix are plain fields that no draw call reads, whereas Unity applies them to
        /// the gizmos drawn after they are set.
        /// </summary>
        public static Color color = Color.white;
        public static Matrix4x4 matrix;

        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawFrustum(Vector3 center, float fov, float maxRange, float minRange, float aspect) { }
        public static void DrawGUITexture(Rect screenRect, Texture texture) { }
        public static void DrawGUITexture(Rect screenRect, Texture texture, Material mat) { }
        public static void DrawGUITexture(Rect screenRect, Texture texture, int leftBorder, int rightBorder, int topBorder, int bottomBorder) { }
        public static void DrawGUITexture(Rect screenRect, Texture texture, int leftBorder, int rightBorder, int topBorder, int bottomBorder, Material mat) { }
        public static void DrawIcon(Vector3 center, string name) { }
        public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Ray r) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
