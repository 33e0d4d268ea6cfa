// Stand-in for NGUI (UIRoot), written from the project's callers.
using System.Collections.Generic;
using UnityEngine;

// The top of a UI hierarchy. list holds the enabled roots in the order they were enabled. A root
// is one unit per screen pixel: a screen point is its offset from the screen's centre in the
// root's space (see UICamera).
public class UIRoot : MonoBehaviour
{
    public static List<UIRoot> list = new List<UIRoot>();

    private void OnEnable()
    {
        UICamera.Hook();
        if (!list.Contains(this))
        {
            list.Add(this);
        }
    }

    private void OnDisable()
    {
        list.Remove(this);
    }

    private void OnDestroy()
    {
        list.Remove(this);
    }
}
