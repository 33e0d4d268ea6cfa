// Stand-in for NGUI (TweenRotation), written from the project's callers.
using UnityEngine;

// Tweens the local rotation of its object between the Euler angles it was given (no caller sets
// them: a blank one stays unrotated).
public class TweenRotation : UITweener
{
    [SerializeField] private Vector3 from = Vector3.zero;
    [SerializeField] private Vector3 to = Vector3.zero;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        transform.localRotation = Quaternion.Euler(from + (to - from) * factor);
    }
}
