// Stand-in for NGUI (UIDragScrollView), written from the project's callers.
using UnityEngine;

// Passes presses and drags on its object to the scroll view above it.
public class UIDragScrollView : MonoBehaviour
{
    private void OnPress(bool pressed)
    {
        UIScrollView scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
        if (scrollView != null)
        {
            scrollView.Press(pressed);
        }
    }

    private void OnDrag(Vector2 delta)
    {
        UIScrollView scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
        if (scrollView != null)
        {
            scrollView.Drag(delta);
        }
    }
}
