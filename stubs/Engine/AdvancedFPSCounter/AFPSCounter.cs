// Stand-in for Advanced FPS Counter (AFPSCounter), written from the project's callers.
using UnityEngine;

namespace CodeStage.AdvancedFPSCounter
{
    /// <summary>The device information readout; its colour is kept, nothing is drawn.</summary>
    public class DeviceInfoCounter
    {
        public Color Color { get; set; }
    }

    /// <summary>An FPS counter that counts and draws nothing. One instance at a time.</summary>
    public class AFPSCounter : MonoBehaviour
    {
        /// <summary>When set, the counter survives scene loads.</summary>
        public bool keepAlive = true;

        public DeviceInfoCounter deviceInfoCounter = new DeviceInfoCounter();

        public OperationMode OperationMode { get; set; } = OperationMode.Normal;

        public static AFPSCounter Instance { get; private set; }

        static AFPSCounter()
        {
            EngineHost.OnReset += () => Instance = null;
        }

        /// <summary>Returns the counter, making a GameObject for it first when there is none.</summary>
        public static AFPSCounter AddToScene()
        {
            if (Instance == null)
            {
                new GameObject("Advanced FPS Counter").AddComponent<AFPSCounter>();
            }
            return Instance;
        }

        void Awake()
        {
            Instance = this;
            if (keepAlive)
            {
                DontDestroyOnLoad(gameObject);
            }
        }

        void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }
    }
}
