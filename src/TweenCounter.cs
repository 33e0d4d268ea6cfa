/*
 * Tweens a number shown in a UILabel, writing only whole numbers.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Tween/Counter")]
public class TweenCounter : UITweener
{
    public UILabel uiLabel;
    /// <summary>
    /// 起始值
    /// </summary>
    public float from = 1f;

    /// <summary>
    /// 结束值
    /// </summary>
    public float to = 1f;

    /// <summary>
    /// 无意义
    /// </summary>
    public float value
    {
        get
        {
            if (uiLabel != null)
            {
                // Throws unless the label text parses as an int.
                return int.Parse(uiLabel.text);
            }
            return 0;
        }
        set
        {
            if (uiLabel != null)
            {
                uiLabel.text = ((int)value).ToString();
            }
        }
    }

    /// <summary>
    /// Linear blend, truncated by the setter, e.g. 0 to 100 at factor 0.255 shows 25.
    /// </summary>
    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = from * (1f - factor) + to * factor;
    }

    /// <summary>
    /// Does not set from or to. A zero or negative duration jumps straight to the end value and
    /// disables the tween.
    /// </summary>
    static public TweenCounter Begin(GameObject go, float duration)
    {
        TweenCounter comp = UITweener.Begin<TweenCounter>(go, duration);

        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}
