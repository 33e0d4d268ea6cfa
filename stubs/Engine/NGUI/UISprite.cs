// Stand-in for NGUI (UISprite), written from the project's callers.
using UnityEngine;

// Keeps the sprite name and atlas; no atlas data exists, so the size stays what it is set to.
public class UISprite : UIBasicSprite
{
    [SerializeField] private string mSpriteName = "";
    // Not serialized: an atlas is an asset outside the object, and a serialized component field
    // would get a placeholder child on content objects.
    private UIAtlas mAtlas;

    public string spriteName
    {
        get { return mSpriteName; }
        set { mSpriteName = value; }
    }

    public UIAtlas atlas
    {
        get { return mAtlas; }
        set { mAtlas = value; }
    }
}
