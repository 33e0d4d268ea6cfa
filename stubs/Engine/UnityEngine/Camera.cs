// Stand-in for the Unity engine (UnityEngine.Camera, UnityEngine.CameraClearFlags), written from the project's callers.

namespace UnityEngine
{
    // Nothing is rendered. Every camera converts points as an orthographic camera covering the whole
    // screen: the screen's height spans 2 x orthographicSize world units, centred on the camera's
    // position and turned by its rotation.
    public class Camera : Behaviour
    {
        [SerializeField]
        private Color m_BackgroundColor = new Color(0.192156866f, 0.3019608f, 0.4745098f, 0f);
        [SerializeField]
        private CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
        [SerializeField]
        private int m_CullingMask = -1;
        [SerializeField]
        private float m_Depth;
        [SerializeField]
        private bool m_Orthographic;
        [SerializeField]
        private float m_OrthographicSize = 5f;
        [SerializeField]
        private float m_NearClipPlane = 0.3f;
        [SerializeField]
        private float m_FarClipPlane = 1000f;

        // The enabled camera on an active object with the lowest depth (the first found on a tie).
        // Unity picks the camera tagged MainCamera; overlay cameras such as the GUI one the code
        // makes are given a higher depth.
        public static Camera main
        {
            get
            {
                Object[] cameras = FindObjectsOfType(typeof(Camera));
                Camera best = null;
                for (int i = 0; i < cameras.Length; i++)
                {
                    Camera camera = (Camera)cameras[i];
                    if (!camera.isActiveAndEnabled)
                    {
                        continue;
                    }
                    if (best == null || camera.m_Depth < best.m_Depth)
                    {
                        best = camera;
                    }
                }
                return best;
            }
        }

        public Color backgroundColor
        {
            get { return m_BackgroundColor; }
            set { m_BackgroundColor = value; }
        }

        public CameraClearFlags clearFlags
        {
            get { return m_ClearFlags; }
            set { m_ClearFlags = value; }
        }

        public int cullingMask
        {
            get { return m_CullingMask; }
            set { m_CullingMask = value; }
        }

        public float depth
        {
            get { return m_Depth; }
            set { m_Depth = value; }
        }

        public bool orthographic
        {
            get { return m_Orthographic; }
            set { m_Orthographic = value; }
        }

        // Half the screen's height in world units.
        public float orthographicSize
        {
            get { return m_OrthographicSize; }
            set { m_OrthographicSize = value; }
        }

        public float nearClipPlane
        {
            get { return m_NearClipPlane; }
            set { m_NearClipPlane = value; }
        }

        public float farClipPlane
        {
            get { return m_FarClipPlane; }
            set { m_FarClipPlane = value; }
        }

        // The whole screen, in pixels.
        public Rect pixelRect
        {
            get { return new Rect(0f, 0f, Screen.width, Screen.height); }
        }

        // z of the screen point is the distance in front of the camera.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Rect rect = pixelRect;
            Vector3 viewport = new Vector3((position.x - rect.x) / rect.width, (position.y - rect.y) / rect.height, position.z);
            return ViewportToWorldPoint(viewport);
        }

        // (0, 0) is the bottom left of the screen and (1, 1) the top right; z is the distance in front.
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float height = 2f * m_OrthographicSize;
            float width = height * Aspect;
            Vector3 local = new Vector3((position.x - 0.5f) * width, (position.y - 0.5f) * height, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            float height = 2f * m_OrthographicSize;
            float width = height * Aspect;
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(local.x / width + 0.5f, local.y / height + 0.5f, local.z);
        }

        private float Aspect
        {
            get
            {
                Rect rect = pixelRect;
                return rect.width / rect.height;
            }
        }
    }

    public enum CameraClearFlags
    {
        Skybox = 1,
        Depth = 3,
    }
}
