using UnityEngine;
using System;

[RequireComponent(typeof(UILabel))]
public class TweenLabelCounter : UITweener
{
    /// <summary>
    /// 起始值
    /// </summary>
    public int from;

    /// <summary>
    /// 结束值
    /// </summary>
    public int to;

    public string formatString;

    private int? _count;

    private UILabel _label;
    public UILabel label
    {
        get { return _label; }
        private set { _label = value; }
    }

    public int Value
    {
        // Convert.ToInt32 throws when the label holds formatted or non-numeric text. Begin reads
        // this unless a format string is set and a count has been written, so the label must show a
        // plain integer first.
        get { return Convert.ToInt32(label.text); }
        set { _count = value; label.text = value.ToString(); }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        // Fetches the label if it was not assigned yet.
        if(label == null)
        {
            label = GetComponent<UILabel>();
        }

        // Floors: from 0 to 10 at factor 0.55 gives 5, and -2.5 becomes -3.
        int count = Mathf.FloorToInt(from * (1f - factor) + to * factor);
        _count = count;
        label.text = formatString != null && formatString.Length > 0 ? string.Format(formatString, count) : count.ToString();
    }

    static public TweenLabelCounter Begin(GameObject go, float duration, int value)
    {
        TweenLabelCounter comp = UITweener.Begin<TweenLabelCounter>(go, duration);

        // Counting starts from the number the label currently shows.
        comp.from = comp._count.HasValue && !string.IsNullOrEmpty(comp.formatString) ? comp._count.Value : comp.Value;
        comp.to = value;

        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }

    void Awake()
    {
        label = GetComponent<UILabel>();
    }
}
