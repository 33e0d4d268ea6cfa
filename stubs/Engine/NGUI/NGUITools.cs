// Stand-in for NGUI (NGUITools), written from the project's callers.
using UnityEngine;

public static class NGUITools
{
    // A copy of prefab, placed under parent at its origin with no rotation and unit scale, on the
    // parent's layer.
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        // A blank prefab stands for one made on the layer of the UI it is added to, as its Awake expects.
        if (parent != null && prefab != null && prefab.isAsset && prefab.isContent && prefab.layer == 0)
        {
            prefab.layer = parent.layer;
        }
        GameObject go = (GameObject)Object.Instantiate(prefab);
        if (go != null && parent != null)
        {
            Transform t = go.transform;
            t.SetParent(parent.transform, false);
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    // Destroyed at the end of the frame (Object.Destroy): until then it stays in its parent.
    public static void Destroy(Object obj)
    {
        if (obj != null)
        {
            Object.Destroy(obj);
        }
    }

    // The panel of the UI root on that layer: the first active panel under the first such root
    // (one is added to the root when it has none), or else a new "UI Root" object on the layer
    // with a UIRoot and a UIPanel, and a "Camera" child with a Camera and a UICamera that sees
    // the layer (orthographic unless advanced3D, one world unit per screen pixel, drawn over the
    // other cameras). The new root belongs to the scene, so each scene makes its own once.
    public static UIPanel CreateUI(bool advanced3D, int layer)
    {
        foreach (UIRoot root in UIRoot.list)
        {
            if (root == null || root.gameObject.layer != layer)
            {
                continue;
            }
            UIPanel[] panels = root.GetComponentsInChildren<UIPanel>();
            if (panels.Length > 0)
            {
                return panels[0];
            }
            return root.gameObject.AddComponent<UIPanel>();
        }

        float depth = 0f;
        bool anyCamera = false;
        foreach (Object found in Object.FindObjectsOfType(typeof(Camera)))
        {
            Camera other = (Camera)found;
            depth = anyCamera ? Mathf.Max(depth, other.depth) : other.depth;
            anyCamera = true;
        }

        GameObject rootObject = new GameObject("UI Root");
        rootObject.layer = layer;
        rootObject.AddComponent<UIRoot>();

        GameObject cameraObject = new GameObject("Camera");
        cameraObject.layer = layer;
        cameraObject.transform.SetParent(rootObject.transform, false);
        Camera camera = cameraObject.AddComponent<Camera>();
        camera.orthographic = !advanced3D;
        camera.orthographicSize = Screen.height * 0.5f;
        camera.cullingMask = 1 << layer;
        camera.clearFlags = CameraClearFlags.Depth;
        camera.depth = anyCamera ? depth + 1f : 0f;
        cameraObject.AddComponent<UICamera>();

        return rootObject.AddComponent<UIPanel>();
    }

    // Widgets keep nothing from their parents (a panel is looked up when needed), so there is
    // nothing to refresh after a reparenting.
    public static void MarkParentAsChanged(GameObject go)
    {
    }

    // The first camera that sees the layer: a UI camera, then the main camera, then any other.
    public static Camera FindCameraForLayer(int layer)
    {
        int mask = 1 << layer;
        UICamera uiCamera = UICamera.FindCameraForLayer(layer);
        if (uiCamera != null)
        {
            return uiCamera.cachedCamera;
        }
        Camera main = Camera.main;
        if (main != null && (main.cullingMask & mask) != 0)
        {
            return main;
        }
        foreach (Object found in Object.FindObjectsOfType(typeof(Camera)))
        {
            Camera camera = (Camera)found;
            if (camera.isActiveAndEnabled && (camera.cullingMask & mask) != 0)
            {
                return camera;
            }
        }
        return null;
    }

    // The first T on go or one of its parents (only those there, none added).
    internal static T FindInParents<T>(GameObject go) where T : Component
    {
        for (Transform t = go == null ? null : go.transform; t != null; t = t.parent)
        {
            T found = FirstComponent<T>(t.gameObject);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    // The first T on go (none added).
    internal static T FirstComponent<T>(GameObject go) where T : Component
    {
        T[] found = go.GetComponents<T>();
        return found.Length > 0 ? found[0] : null;
    }
}
