// Stand-in for the Unity engine (UnityEngine.KeyCode), written from the project's callers.
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Escape = 27,
    }
}
