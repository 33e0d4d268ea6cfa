// Stand-in for the Unity engine (UnityEngine.Sprite), written from the project's callers.

namespace UnityEngine
{
    // A region of a texture with a pivot.
    public sealed class Sprite : Object
    {
        private Texture2D m_Texture;
        private Rect m_Rect;
        private Vector2 m_Pivot;

        // A blank placeholder sprite: the whole of a blank 2 x 2 texture.
        internal Sprite()
            : this(new Texture2D(), new Rect(0f, 0f, 2f, 2f), new Vector2(0.5f, 0.5f))
        {
        }

        private Sprite(Texture2D texture, Rect rect, Vector2 pivot)
        {
            m_Texture = texture;
            m_Rect = rect;
            m_Pivot = pivot;
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            Sprite sprite = new Sprite(texture, rect, pivot);
            sprite.name = texture != null ? texture.name : "";
            return sprite;
        }

        public Texture2D texture
        {
            get { return m_Texture; }
        }

        public Rect rect
        {
            get { return m_Rect; }
        }
    }
}
