// Stand-in for the Unity engine (UnityEngine.Renderer, UnityEngine.SpriteRenderer), written from the project's callers.

namespace UnityEngine
{
    // Nothing is drawn; a renderer keeps its material and sorting values.
    public class Renderer : Component
    {
        [SerializeField]
        private Material m_SharedMaterial;
        private bool m_MaterialIsInstance;

        [SerializeField]
        private int m_SortingLayerID;
        [SerializeField]
        private int m_SortingOrder;

        public int sortingLayerID
        {
            get { return m_SortingLayerID; }
            set { m_SortingLayerID = value; }
        }

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }

        public Material sharedMaterial
        {
            get { return m_SharedMaterial; }
            set
            {
                m_SharedMaterial = value;
                m_MaterialIsInstance = false;
            }
        }

        // The renderer's own copy of its shared material, made on first use, as in Unity.
        public Material material
        {
            get
            {
                if (m_SharedMaterial != null && !m_MaterialIsInstance)
                {
                    m_SharedMaterial = new Material(m_SharedMaterial);
                    m_SharedMaterial.name = m_SharedMaterial.name + " (Instance)";
                    m_MaterialIsInstance = true;
                }
                return m_SharedMaterial;
            }
            set
            {
                m_SharedMaterial = value;
                m_MaterialIsInstance = true;
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField]
        private Sprite m_Sprite;
        [SerializeField]
        private Color m_Color = Color.white;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        // Unity's default sprite material.
        public SpriteRenderer()
        {
            Material material = new Material(Shader.Find("Sprites/Default"));
            material.name = "Sprites-Default";
            sharedMaterial = material;
        }
    }
}
