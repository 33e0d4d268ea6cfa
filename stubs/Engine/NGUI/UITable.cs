// Stand-in for NGUI (UITable), written from the project's callers.
using System.Collections.Generic;
using UnityEngine;

// Stacks its active children in one column from the table's origin downwards, each as tall as the
// widgets under it, in the order of their current heights (top first, sibling order on a tie).
public class UITable : MonoBehaviour
{
    private void Start()
    {
        Reposition();
    }

    public void Reposition()
    {
        Transform t = transform;
        List<Transform> order = UIGrid.ActiveChildren(t, UIGrid.SortVertical);

        float y = 0f;
        foreach (Transform child in order)
        {
            float top;
            float bottom;
            if (!ChildExtent(t, child, out top, out bottom))
            {
                Vector3 q = child.localPosition;
                child.localPosition = new Vector3(q.x, y, q.z);
                continue;
            }
            Vector3 p = child.localPosition;
            child.localPosition = new Vector3(p.x, y - top, p.z);
            y -= top - bottom;
        }
    }

    // The top and bottom of the active widgets under child (itself included), in the table's
    // space, measured from the child's origin.
    private static bool ChildExtent(Transform table, Transform child, out float top, out float bottom)
    {
        top = 0f;
        bottom = 0f;
        bool any = false;
        float originY = child.localPosition.y;
        foreach (UIWidget widget in child.GetComponentsInChildren<UIWidget>())
        {
            foreach (Vector3 corner in widget.worldCorners)
            {
                float cy = table.InverseTransformPoint(corner).y - originY;
                if (!any)
                {
                    top = cy;
                    bottom = cy;
                    any = true;
                }
                else
                {
                    top = Mathf.Max(top, cy);
                    bottom = Mathf.Min(bottom, cy);
                }
            }
        }
        return any;
    }
}
