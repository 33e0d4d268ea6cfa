// Stand-in for NGUI (UIProgressBar, the base of UISlider and UIScrollBar), written from the project's callers.
using System.Collections.Generic;
using UnityEngine;

// Keeps a value from 0 to 1 (in numberOfSteps even steps when that is above 1) and runs onChange
// when it changes. Pressing or dragging on the bar (or on a child of it, such as its thumb) sets
// the value from the pointer's place along the background widget (the bar's own widget when
// there is none); letting go after that calls onDragFinished.
public class UIProgressBar : MonoBehaviour
{
    public delegate void OnDragFinished();

    public UIWidget foregroundWidget;
    public UIWidget backgroundWidget;
    public int numberOfSteps = 0;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    public OnDragFinished onDragFinished;

    [SerializeField] private float mValue = 1f;
    private float mAlpha = 1f;
    private bool mPointerMoved;

    public float value
    {
        get { return mValue; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (numberOfSteps > 1)
            {
                v = Mathf.Round(v * (numberOfSteps - 1)) / (numberOfSteps - 1);
            }
            if (mValue == v)
            {
                return;
            }
            mValue = v;
            EventDelegate.Execute(onChange);
        }
    }

    // Applied to the foreground and background widgets.
    public float alpha
    {
        get { return mAlpha; }
        set
        {
            mAlpha = value;
            if (foregroundWidget != null)
            {
                foregroundWidget.alpha = value;
            }
            if (backgroundWidget != null)
            {
                backgroundWidget.alpha = value;
            }
        }
    }

    // ---- pointer (from UICamera)

    internal void PointerPressed(bool pressed, Vector2 screenPos)
    {
        if (pressed)
        {
            mPointerMoved = false;
            PointerAt(screenPos);
            return;
        }
        if (mPointerMoved && onDragFinished != null)
        {
            mPointerMoved = false;
            onDragFinished();
        }
    }

    internal void PointerAt(Vector2 screenPos)
    {
        UIWidget bar = backgroundWidget != null ? backgroundWidget : NGUITools.FirstComponent<UIWidget>(gameObject);
        if (bar == null)
        {
            bar = foregroundWidget;
        }
        if (bar == null)
        {
            return;
        }
        Transform t = bar.transform;
        Vector3 local = t.InverseTransformPoint(UICamera.ScreenToWorld(t, screenPos));
        Vector3[] corners = bar.localCorners;
        float w = corners[2].x - corners[0].x;
        if (w <= 0f)
        {
            return;
        }
        mPointerMoved = true;
        value = (local.x - corners[0].x) / w;
    }
}
