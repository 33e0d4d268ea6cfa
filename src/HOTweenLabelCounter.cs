/*
 * Counts a UILabel from one number to another over duration seconds, writing it through format
 * when one is set, with {0} receiving the number. A nonzero longTo selects a frame-by-frame long
 * count. Otherwise HOTween tweens the int field value from from to to, and the label is rewritten
 * on each update.
 */
using System.Collections;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class HOTweenLabelCounter : MonoBehaviour
{
    public int from;
    public int to;
    public long longFrom;
    public long longTo;
    public float duration;
    public string format;

    private UILabel label;

    public int value;
    public long longValue;

    void Awake()
    {
        label = GetComponent<UILabel>();
    }

    public void Play()
    {
        if (label != null)
        {
            if (longTo != 0)
            {
				StartCoroutine(longValueCount(0));
			}
            else
            {
                value = from;
                HOTween.To(this, duration, new TweenParms().
                    Prop("value", to).OnUpdate(() => { label.text = format != null && format.Length > 0 ? string.Format(format, value) : value.ToString(); }));
            }
        }
    }

    /// <summary>
    /// Each frame adds deltaTime and starts itself again until duration has passed, e.g. 0 to 1000
    /// over 2 s shows 250 after 0.5 s. Play always passes 0, so the count always begins at
    /// longFrom.
    /// </summary>
    private System.Collections.IEnumerator longValueCount(float startTime = 0)
    {
        yield return null;

        startTime += Time.deltaTime;
        longValue = longFrom + (long)((longTo - longFrom) * Mathf.Clamp(startTime / duration, 0f, 1f));

        label.text = format != null && format.Length > 0 ? string.Format(format, longValue) : longValue.ToString();

        if (duration > startTime)
        {
            StartCoroutine(longValueCount(startTime));
        }
    }
}
