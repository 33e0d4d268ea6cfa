// Stand-in for the Unity engine (UnityEngine.LayerMask), written from the project's callers.

namespace UnityEngine
{
    public struct LayerMask
    {
        // Unity's built-in layers, plus the project's "GUI" layer at 8 (AppManager.UI2DGUILayerID).
        private static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "GUI" };

        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < builtIn.Length; i++)
            {
                if (builtIn[i].Length > 0 && builtIn[i] == layerName)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
