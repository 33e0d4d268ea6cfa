// Stand-in for NGUI (UIRect, the base of widgets and panels), written from the project's callers.
using UnityEngine;

// Nothing is drawn: a rect keeps its alpha and reports its corners from its own size and transform.
public abstract class UIRect : MonoBehaviour
{
    public abstract float alpha { get; set; }

    public Transform cachedTransform
    {
        get { return transform; }
    }

    public GameObject cachedGameObject
    {
        get { return gameObject; }
    }

    // Corners in the order bottom-left, top-left, top-right, bottom-right.
    public abstract Vector3[] localCorners { get; }

    public Vector3[] worldCorners
    {
        get { return ToWorld(transform, localCorners); }
    }

    // No anchor targets are kept (no caller sets any), so a rect's size only changes when it is
    // set; there is nothing to recompute here.
    public void ResetAnchors()
    {
    }

    public void UpdateAnchors()
    {
    }

    internal static Vector3[] ToWorld(Transform t, Vector3[] corners)
    {
        Vector3[] world = new Vector3[corners.Length];
        for (int i = 0; i < corners.Length; i++)
        {
            world[i] = t.TransformPoint(corners[i]);
        }
        return world;
    }

    // Corners of a w x h rectangle whose pivot point (0..1 on each axis) sits at (cx, cy).
    internal static Vector3[] RectCorners(float cx, float cy, float w, float h, Vector2 pivot)
    {
        float x0 = cx - pivot.x * w;
        float y0 = cy - pivot.y * h;
        float x1 = x0 + w;
        float y1 = y0 + h;
        return new Vector3[]
        {
            new Vector3(x0, y0, 0f),
            new Vector3(x0, y1, 0f),
            new Vector3(x1, y1, 0f),
            new Vector3(x1, y0, 0f),
        };
    }
}
