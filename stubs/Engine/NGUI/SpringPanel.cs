// Stand-in for NGUI (SpringPanel), written from the project's callers.
using UnityEngine;

// Moves a scroll view (or a panel's object) towards a target local position, closing the gap by a
// share of 1 - e^(-strength x seconds) each frame on unscaled time, and switches itself off on
// arrival. It does nothing until Begin gives it a target.
public class SpringPanel : MonoBehaviour
{
    private bool mHasTarget;
    private Vector3 mTarget;
    private float mStrength = 10f;

    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel spring = go.GetComponent<SpringPanel>();
        if (spring == null)
        {
            spring = go.AddComponent<SpringPanel>();
        }
        spring.mHasTarget = true;
        spring.mTarget = pos;
        spring.mStrength = strength;
        spring.enabled = true;
        return spring;
    }

    private void Update()
    {
        if (!mHasTarget)
        {
            return;
        }
        Transform t = transform;
        Vector3 before = t.localPosition;
        Vector3 gap = mTarget - before;
        float share = 1f - (float)System.Math.Exp(-mStrength * Time.unscaledDeltaTime);
        Vector3 after = before + gap * share;
        bool arrived = (mTarget - after).sqrMagnitude < 0.0001f;
        if (arrived)
        {
            after = mTarget;
        }
        Move(after - before);
        if (arrived)
        {
            mHasTarget = false;
            enabled = false;
        }
    }

    private void Move(Vector3 relative)
    {
        UIScrollView scrollView = NGUITools.FirstComponent<UIScrollView>(gameObject);
        if (scrollView != null)
        {
            scrollView.MoveRelative(relative);
            return;
        }
        transform.localPosition = transform.localPosition + relative;
        UIPanel panel = NGUITools.FirstComponent<UIPanel>(gameObject);
        if (panel != null)
        {
            Vector2 offset = panel.clipOffset;
            panel.clipOffset = new Vector2(offset.x - relative.x, offset.y - relative.y);
        }
    }
}
