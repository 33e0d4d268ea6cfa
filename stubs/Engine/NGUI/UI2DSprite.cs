// Stand-in for NGUI (UI2DSprite), written from the project's callers.
using UnityEngine;

public class UI2DSprite : UIBasicSprite
{
    [SerializeField] private Sprite mSprite;

    public Sprite sprite2D
    {
        get { return mSprite; }
        set { mSprite = value; }
    }
}
