// Stand-in for the Unity engine (UnityEngine.KeyCode), written from the project's callers.
namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27,
    }
}
