// Stand-in for NGUI (UITexture), written from the project's callers.
using UnityEngine;

public class UITexture : UIBasicSprite
{
    [SerializeField] private Texture mTexture;

    public Texture mainTexture
    {
        get { return mTexture; }
        set { mTexture = value; }
    }

    // The widget takes the texture's size.
    public override void MakePixelPerfect()
    {
        if (mTexture != null)
        {
            width = mTexture.width;
            height = mTexture.height;
        }
    }
}
