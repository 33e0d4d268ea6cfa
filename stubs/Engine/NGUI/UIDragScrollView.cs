// Stand-in for NGUI (UIDragScrollView), written from the project's callers.
using System;
using UnityEngine;

// Passes presses and drags on its object to its scroll view: the one a view file sets (a drag area
// beside the scroll view), else the one above it. The field is left to view files: the placeholder
// rules would give it a blank scroll view of its own.
public class UIDragScrollView : MonoBehaviour
{
    [NonSerialized] public UIScrollView scrollView;

    private void OnPress(bool pressed)
    {
        UIScrollView view = Target();
        if (view != null)
        {
            view.Press(pressed);
        }
    }

    private void OnDrag(Vector2 delta)
    {
        UIScrollView view = Target();
        if (view != null)
        {
            view.Drag(delta);
        }
    }

    private UIScrollView Target()
    {
        return scrollView != null ? scrollView : NGUITools.FindInParents<UIScrollView>(gameObject);
    }
}
