// Stand-in for NGUI (TweenAlpha), written from the project's callers.
using UnityEngine;

// Tweens the alpha of the UIRect (widget or panel) on its object.
public class TweenAlpha : UITweener
{
    [SerializeField] private float from = 1f;
    public float to = 1f;

    private UIRect mRect;
    private bool mCached;
    private float mAlpha = 1f;

    // The rect's alpha; without a rect the tweener keeps the value itself.
    public float value
    {
        get
        {
            Cache();
            return mRect != null ? mRect.alpha : mAlpha;
        }
        set
        {
            Cache();
            if (mRect != null)
            {
                mRect.alpha = value;
            }
            else
            {
                mAlpha = value;
            }
        }
    }

    private void Cache()
    {
        if (!mCached || mRect == null)
        {
            mCached = true;
            mRect = NGUITools.FirstComponent<UIRect>(gameObject);
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = from + (to - from) * factor;
    }

    // Fades go's alpha from its current value to alpha over duration seconds (at once when the
    // duration is not positive).
    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha comp = UITweener.Begin<TweenAlpha>(go, duration);
        comp.from = comp.value;
        comp.to = alpha;
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}
