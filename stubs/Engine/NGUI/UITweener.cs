// Stand-in for NGUI (UITweener, the base of the Tween* components), written from the project's callers.
using System.Collections.Generic;
using UnityEngine;

// While enabled, a tweener waits delay seconds from its first update and then runs its factor
// from 0 to 1 (or back, when played in reverse) over duration seconds of game time (real time when
// ignoreTimeScale), calling OnUpdate with the factor shaped by method. On reaching the end it
// samples the end, switches itself off and runs onFinished. Enabling it again plays on from where
// it stopped, so a finished tweener finishes again at once unless it is reset first.
public abstract class UITweener : MonoBehaviour
{
    public enum Method
    {
        Linear,
        EaseOut,
    }

    public Method method = Method.Linear;
    public float delay = 0f;
    public float duration = 1f;
    public bool ignoreTimeScale = true;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    private bool mStarted;
    private float mDelayLeft;
    private float mFactor;
    private bool mForward = true;

    // 0..1
    public float tweenFactor
    {
        get { return mFactor; }
        set { mFactor = Mathf.Clamp01(value); }
    }

    // The tweener of type T on go (added when there is none), set to play forward from the start
    // over duration seconds, and enabled.
    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = go.GetComponent<T>();
        if (comp == null)
        {
            comp = go.AddComponent<T>();
        }
        comp.mStarted = false;
        comp.duration = duration;
        comp.mFactor = 0f;
        comp.mForward = true;
        comp.enabled = true;
        return comp;
    }

    private void Update()
    {
        float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        if (!mStarted)
        {
            mStarted = true;
            mDelayLeft = delay;
        }
        if (mDelayLeft > 0f)
        {
            mDelayLeft -= delta;
            if (mDelayLeft > 0f)
            {
                return;
            }
            delta = -mDelayLeft;
            mDelayLeft = 0f;
        }
        float step = duration > 0f ? delta / duration : 1f;
        mFactor += mForward ? step : -step;
        if (duration <= 0f || (mForward ? mFactor >= 1f : mFactor <= 0f))
        {
            mFactor = Mathf.Clamp01(mFactor);
            Sample(mFactor, true);
            enabled = false;
            EventDelegate.Execute(onFinished);
        }
        else
        {
            Sample(mFactor, false);
        }
    }

    // Plays forward (from the current factor towards 1) or in reverse (towards 0).
    public void Play(bool forward)
    {
        mForward = forward;
        enabled = true;
    }

    public void PlayForward()
    {
        Play(true);
    }

    // Back to the start of the direction it plays in (its delay included), sampled there.
    public void ResetToBeginning()
    {
        mStarted = false;
        mFactor = mForward ? 0f : 1f;
        Sample(mFactor, false);
    }

    // Applies the tween at factor (0..1), shaped by method.
    public void Sample(float factor, bool isFinished)
    {
        float val = Mathf.Clamp01(factor);
        if (method == Method.EaseOut)
        {
            val = (float)System.Math.Sin(0.5 * System.Math.PI * val);
        }
        OnUpdate(val, isFinished);
    }

    // Makes del the only callback run when the tweener finishes.
    public void SetOnFinished(EventDelegate.Callback del)
    {
        EventDelegate.Set(onFinished, del);
    }

    protected abstract void OnUpdate(float factor, bool isFinished);
}
