// Stand-in for NGUI (UIBasicSprite, the base of UISprite, UITexture and UI2DSprite), written from the project's callers.
using UnityEngine;

public abstract class UIBasicSprite : UIWidget
{
    public enum Type
    {
        Simple,
        Sliced,
        Tiled,
    }

    public enum Flip
    {
        Nothing,
        Horizontally,
        Vertically,
    }

    [SerializeField] private Type mType = Type.Simple;
    [SerializeField] private Flip mFlip = Flip.Nothing;
    [SerializeField] private float mFillAmount = 1f;

    public Type type
    {
        get { return mType; }
        set { mType = value; }
    }

    public Flip flip
    {
        get { return mFlip; }
        set { mFlip = value; }
    }

    // 0..1
    public float fillAmount
    {
        get { return mFillAmount; }
        set { mFillAmount = Mathf.Clamp01(value); }
    }
}
