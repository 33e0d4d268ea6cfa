// Stand-in for NGUI (UIWidget), written from the project's callers.
using UnityEngine;

// A widget keeps its colour, size, depth and pivot; nothing is drawn. Its rectangle (from the
// transform and the size) is what UICamera hits.
public class UIWidget : UIRect
{
    public enum Pivot
    {
        Center,
        Bottom,
    }

    [SerializeField] private Color mColor = Color.white;
    [SerializeField] private Pivot mPivot = Pivot.Center;
    [SerializeField] private int mWidth = 100;
    [SerializeField] private int mHeight = 100;
    [SerializeField] private int mDepth;

    // Nothing is drawn, so a widget never has a draw call.
    [System.NonSerialized] public UIDrawCall drawCall;

    public Color color
    {
        get { return mColor; }
        set { mColor = value; }
    }

    public override float alpha
    {
        get { return mColor.a; }
        set { mColor.a = value; }
    }

    public int width
    {
        get { return mWidth; }
        set { mWidth = value; }
    }

    public int height
    {
        get { return mHeight; }
        set { mHeight = value; }
    }

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

    public Pivot pivot
    {
        get { return mPivot; }
        set { mPivot = value; }
    }

    // The sprite border (left, bottom, right, top) comes from atlas data, of which none exists here.
    public virtual Vector4 border
    {
        get { return new Vector4(0f, 0f, 0f, 0f); }
    }

    // Takes the native size of what the widget shows, where that is known (see UITexture).
    public virtual void MakePixelPerfect()
    {
    }

    public void SetDimensions(int w, int h)
    {
        mWidth = w;
        mHeight = h;
    }

    public override Vector3[] localCorners
    {
        get { return RectCorners(0f, 0f, mWidth, mHeight, NGUIMath.GetPivotOffset(mPivot)); }
    }

    // The box around the widget's corners, in the space of relativeParent (the widget's own space
    // when null).
    public Bounds CalculateBounds(Transform relativeParent)
    {
        Vector3[] corners = localCorners;
        if ((object)relativeParent != null)
        {
            Transform t = transform;
            for (int i = 0; i < corners.Length; i++)
            {
                corners[i] = relativeParent.InverseTransformPoint(t.TransformPoint(corners[i]));
            }
        }
        Bounds bounds = new Bounds(corners[0], Vector3.zero);
        for (int i = 1; i < corners.Length; i++)
        {
            bounds.Encapsulate(corners[i]);
        }
        return bounds;
    }
}
