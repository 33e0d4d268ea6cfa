// Stand-in for NGUI (UIScrollView), written from the project's callers.
using UnityEngine;

// Scrolling moves the scroll view's object and shifts its panel's clip offset the opposite way, so
// the viewed region stays put while the content under it moves. Dragging (through
// UIDragScrollView) moves it along its movement axis; when the drag ends, UICenterOnChild scripts
// under it centre the nearest child. ResetPosition goes back to where it was before it was first
// moved.
[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
    public enum Movement
    {
        Horizontal,
        Vertical,
    }

    public Movement movement = Movement.Horizontal;

    private UIPanel mPanel;
    private bool mStartKept;
    private Vector3 mStartPosition;
    private bool mDragged;

    // No scroll bar is wired to a scroll view here: none is serialized and the code sets none.
    public UIProgressBar verticalScrollBar
    {
        get { return null; }
    }

    public UIPanel panel
    {
        get
        {
            if (mPanel == null)
            {
                mPanel = GetComponent<UIPanel>();
                if (mPanel == null)
                {
                    mPanel = gameObject.AddComponent<UIPanel>();
                }
            }
            return mPanel;
        }
    }

    public bool canMoveHorizontally
    {
        get { return movement == Movement.Horizontal; }
    }

    public bool canMoveVertically
    {
        get { return movement == Movement.Vertical; }
    }

    // True when the content is taller than the view.
    public bool shouldMoveVertically
    {
        get
        {
            if (!canMoveVertically)
            {
                return false;
            }
            Vector3 min;
            Vector3 max;
            if (!ContentExtent(out min, out max))
            {
                return false;
            }
            return max.y - min.y > ViewSize().y + 0.001f;
        }
    }

    private void KeepStart()
    {
        if (!mStartKept)
        {
            mStartKept = true;
            mStartPosition = transform.localPosition;
        }
    }

    public void ResetPosition()
    {
        KeepStart();
        StopSpring();
        Vector3 now = transform.localPosition;
        MoveRelative(mStartPosition - now);
    }

    public void MoveRelative(Vector3 relative)
    {
        KeepStart();
        transform.localPosition = transform.localPosition + relative;
        Vector2 offset = panel.clipOffset;
        panel.clipOffset = new Vector2(offset.x - relative.x, offset.y - relative.y);
    }

    // Moves the view to match the vertical scroll bar's value; without a scroll bar (see
    // verticalScrollBar) nothing moves.
    public void UpdatePosition()
    {
    }

    // ---- dragging (from UIDragScrollView)

    internal void Press(bool pressed)
    {
        if (pressed)
        {
            mDragged = false;
            StopSpring();
            return;
        }
        if (!mDragged)
        {
            return;
        }
        mDragged = false;
        foreach (UICenterOnChild center in GetComponentsInChildren<UICenterOnChild>())
        {
            center.Recenter();
        }
    }

    internal void Drag(Vector2 screenDelta)
    {
        Transform t = transform;
        Vector3 worldA = UICamera.ScreenToWorld(t, Vector2.zero);
        Vector3 worldB = UICamera.ScreenToWorld(t, screenDelta);
        Vector3 delta = (object)t.parent == null ? worldB - worldA : t.parent.InverseTransformPoint(worldB) - t.parent.InverseTransformPoint(worldA);
        if (!canMoveHorizontally)
        {
            delta.x = 0f;
        }
        if (!canMoveVertically)
        {
            delta.y = 0f;
        }
        delta.z = 0f;
        if (delta.x == 0f && delta.y == 0f)
        {
            return;
        }
        mDragged = true;
        StopSpring();
        MoveRelative(delta);
    }

    private void StopSpring()
    {
        foreach (SpringPanel spring in GetComponents<SpringPanel>())
        {
            spring.enabled = false;
        }
    }

    // ---- extents, in the scroll view's space

    private Vector2 ViewSize()
    {
        Vector2 size = panel.GetViewSize();
        Vector2 soft = panel.clipSoftness;
        return new Vector2(size.x - soft.x * 2f, size.y - soft.y * 2f);
    }

    private bool ContentExtent(out Vector3 min, out Vector3 max)
    {
        min = Vector3.zero;
        max = Vector3.zero;
        bool any = false;
        Transform t = transform;
        foreach (UIWidget widget in GetComponentsInChildren<UIWidget>())
        {
            foreach (Vector3 corner in widget.worldCorners)
            {
                Vector3 p = t.InverseTransformPoint(corner);
                if (!any)
                {
                    min = p;
                    max = p;
                    any = true;
                }
                else
                {
                    min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), 0f);
                    max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), 0f);
                }
            }
        }
        return any;
    }
}
