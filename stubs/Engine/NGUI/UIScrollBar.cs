// Stand-in for NGUI (UIScrollBar), written from the project's callers.
using UnityEngine;

// A slider that also keeps the share of the content in view (barSize, 0..1).
public class UIScrollBar : UISlider
{
    [SerializeField] private float mSize = 1f;

    public float barSize
    {
        get { return mSize; }
        set { mSize = Mathf.Clamp01(value); }
    }
}
