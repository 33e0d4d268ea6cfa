// Stand-in for the Unity engine (UnityEngine.Sprite), written from the project's callers.

namespace UnityEngine
{
    // A region of a texture with a pivot; only the name (the texture's) is kept.
    public sealed class Sprite : Object
    {
        // A blank placeholder sprite.
        internal Sprite()
        {
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            Sprite sprite = new Sprite();
            sprite.name = texture != null ? texture.name : "";
            return sprite;
        }
    }
}
