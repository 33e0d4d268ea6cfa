/*
 * Plays the card-flight animation as an effect that never releases itself: Awake turns off
 * AutoRelease, so the base timer never hides it. Play drops the card in with a bounce, pauses,
 * then flies it along a curved path to `to` and calls the given callback.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;

public class GameUnitCard : FXData
{
    public enum CardType
    {
        NORMAL,
        SPECAIL,
    }

    public CardType cardType;
    public Vector3 from = Vector3.zero;
    public Vector3 to;
    public float duration;

    /// <summary>
    /// This Awake sets only AutoRelease, so no particle start sizes are recorded here.
    /// </summary>
    void Awake()
    {
        AutoRelease = false;
    }

    public void Play(TweenDelegate.TweenCallback calbck)
    {
        transform.position = from;
        Vector3 delta = to - from;

        // Each control point is offset by the perpendicular (delta.y, -delta.x) to bend the path
        // sideways, and the middle offset is randomly 1 to 1.5 times larger. For example, a delta
        // of (10,0,0) gives a perpendicular of (0,-10,0).
        Vector3[] path =
        {
            from + delta * 0.1f + new Vector3(delta.y, -delta.x, delta.z) * 0.1f,
            from + delta * 0.3f + new Vector3(delta.y, -delta.x, delta.z) * 0.15f * Random.Range(1, 1.5f),
            from + delta * 0.6f + new Vector3(delta.y, -delta.x, delta.z) * 0.1f,
            to,
        };

        Sequence s = new Sequence();
        // Raises the card by 30 and tweens it back by a relative -30 with a bounce over 1.5
        // seconds. A 0.2 second pause follows, then the 0.8 second curved flight, then the
        // callback.
        transform.localPosition = transform.localPosition + new Vector3(0, 30, 0);
        s.Append(HOTween.To(transform, 1.5f, new TweenParms().Prop("localPosition", new Vector3(0, -30, 0), true).Ease(EaseType.EaseOutBounce)));
        s.AppendInterval(0.2f);
        s.Append(HOTween.To(transform, 0.8f, new TweenParms().Prop("position", new PlugVector3Path(path, EaseType.EaseInCirc, PathType.Curved))));
        s.AppendCallback(() => { calbck(); });
        s.Play();
    }
}
