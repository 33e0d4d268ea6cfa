// Stand-in for NGUI (TweenPosition), written from the project's callers.
using UnityEngine;

// Tweens the local position of its object.
public class TweenPosition : UITweener
{
    [SerializeField] private Vector3 from = Vector3.zero;
    [SerializeField] private Vector3 to = Vector3.zero;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        transform.localPosition = from + (to - from) * factor;
    }

    // Moves go from its current local position to pos over duration seconds (at once when the
    // duration is not positive).
    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition comp = UITweener.Begin<TweenPosition>(go, duration);
        comp.from = comp.transform.localPosition;
        comp.to = pos;
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}
