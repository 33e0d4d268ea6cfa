// Stand-in for the Unity engine (UnityEngine.EventSystems.IEventSystemHandler, BaseEventData), written from the project's callers.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public class BaseEventData
    {
    }
}
