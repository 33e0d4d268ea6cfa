/*
 * Reveals additionalText after the label's starting text as the tween runs.
 */
using UnityEngine;

public class TweenLabelAdditionalText : UITweener
{
    public UILabel uiLabel;
    private float from = 0;
    public string originalText;
    public string additionalText;
    private int additionalTextLength;
    private int currentAdditionalTextLength;
    private float to = 1f;

    public string value
    {
        get
        {
            if (uiLabel != null)
            {
                return uiLabel.text;
            }
            return string.Empty;
        }
        set
        {
            if (uiLabel != null)
            {
                uiLabel.text = value;
            }
        }
    }

    /// <summary>
    /// The current label text becomes the fixed prefix. A null additionalText here counts as empty.
    /// </summary>
    void Awake()
    {
        if (uiLabel != null)
        {
            originalText = uiLabel.text;
        }
        additionalTextLength = additionalText != null ? additionalText.Length : 0;

        from = 0f;
        // to is set one past the length so the floored count reaches the full length before factor
        // hits 1, e.g. length 3 gives to 4 and a count of 3 at factor 0.75.
        to = additionalTextLength + 1;
    }

    /// <summary>
    /// Writes the label only when the floored count changes, passing that count to SubstringFirst.
    /// currentAdditionalTextLength starts at 0, so nothing is written until the count reaches 1,
    /// and an empty suffix leaves the label untouched.
    /// </summary>
    protected override void OnUpdate(float factor, bool isFinished)
    {
        if (additionalTextLength > 0)
        {
            float count = from * (1f - factor) + to * factor;
            int length = Mathf.FloorToInt(count);
            if (length != currentAdditionalTextLength)
            {
                currentAdditionalTextLength = length;
                value = originalText + additionalText.SubstringFirst(length);
            }
        }
    }

    /// <summary>
    /// Does not reset the captured prefix. A zero or negative duration samples the end state at
    /// once and disables the tween.
    /// </summary>
    static public TweenLabelAdditionalText Begin(GameObject go, float duration)
    {
        TweenLabelAdditionalText comp = UITweener.Begin<TweenLabelAdditionalText>(go, duration);

        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}
