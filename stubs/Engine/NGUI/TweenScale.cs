// Stand-in for NGUI (TweenScale), written from the project's callers.
using UnityEngine;

// Tweens the local scale of its object between the scales it was given (no caller sets them: a
// blank one scales from one to one).
public class TweenScale : UITweener
{
    [SerializeField] private Vector3 from = Vector3.one;
    [SerializeField] private Vector3 to = Vector3.one;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        transform.localScale = from + (to - from) * factor;
    }
}
