// Stand-in for NGUI (NGUIMath), written from the project's callers.
using UnityEngine;

public static class NGUIMath
{
    // Where the pivot sits in a rectangle, 0..1 from the left and from the bottom.
    public static Vector2 GetPivotOffset(UIWidget.Pivot pivot)
    {
        switch (pivot)
        {
            case UIWidget.Pivot.Bottom:
                return new Vector2(0.5f, 0f);
            default:
                return new Vector2(0.5f, 0.5f);
        }
    }
}
