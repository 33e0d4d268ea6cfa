// Stand-in for NGUI (UIPanel), written from the project's callers.
using UnityEngine;

// A panel keeps its alpha, depth, sorting order and clip region. The region (baseClipRegion: centre
// x, y and size z, w in the panel's space) is moved by clipOffset; a region without a size views
// the whole screen. Changing the offset or the region raises onClipMove.
public class UIPanel : UIRect
{
    public delegate void OnClippingMoved(UIPanel panel);

    [SerializeField] private float mAlpha = 1f;
    [SerializeField] private int mDepth;
    [SerializeField] private int mSortingOrder;
    [SerializeField] private UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
    [SerializeField] private Vector4 mClipRange = new Vector4(0f, 0f, 0f, 0f);
    [SerializeField] private Vector2 mClipOffset = Vector2.zero;
    [SerializeField] private Vector2 mClipSoftness = Vector2.zero;

    public OnClippingMoved onClipMove;

    public override float alpha
    {
        get { return mAlpha; }
        set { mAlpha = Mathf.Clamp01(value); }
    }

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

    public int sortingOrder
    {
        get { return mSortingOrder; }
        set { mSortingOrder = value; }
    }

    public UIDrawCall.Clipping clipping
    {
        get { return mClipping; }
        set { mClipping = value; }
    }

    public Vector4 baseClipRegion
    {
        get { return mClipRange; }
        set
        {
            if (mClipRange.x == value.x && mClipRange.y == value.y && mClipRange.z == value.z && mClipRange.w == value.w)
            {
                return;
            }
            mClipRange = value;
            if (onClipMove != null)
            {
                onClipMove(this);
            }
        }
    }

    // Changes smaller than a thousandth are ignored, so a value read back and set again does not
    // raise onClipMove.
    public Vector2 clipOffset
    {
        get { return mClipOffset; }
        set
        {
            if (Mathf.Abs(mClipOffset.x - value.x) <= 0.001f && Mathf.Abs(mClipOffset.y - value.y) <= 0.001f)
            {
                return;
            }
            mClipOffset = value;
            if (onClipMove != null)
            {
                onClipMove(this);
            }
        }
    }

    public Vector2 clipSoftness
    {
        get { return mClipSoftness; }
    }

    // The region actually viewed: the base region moved by the offset, with the view size.
    public Vector4 finalClipRegion
    {
        get
        {
            Vector2 size = GetViewSize();
            return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, size.x, size.y);
        }
    }

    public float height
    {
        get { return GetViewSize().y; }
    }

    public Vector2 GetViewSize()
    {
        if (mClipRange.z > 0f && mClipRange.w > 0f)
        {
            return new Vector2(mClipRange.z, mClipRange.w);
        }
        return new Vector2(Screen.width, Screen.height);
    }

    public override Vector3[] localCorners
    {
        get
        {
            Vector4 region = finalClipRegion;
            return RectCorners(region.x, region.y, region.z, region.w, new Vector2(0.5f, 0.5f));
        }
    }
}
