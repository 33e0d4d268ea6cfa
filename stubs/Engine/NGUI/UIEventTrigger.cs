// Stand-in for NGUI (UIEventTrigger), written from the project's callers.
using System.Collections.Generic;
using UnityEngine;

// Runs its EventDelegate lists on the messages UICamera sends to its object.
public class UIEventTrigger : MonoBehaviour
{
    public List<EventDelegate> onClick = new List<EventDelegate>();
    public List<EventDelegate> onDrag = new List<EventDelegate>();
    public List<EventDelegate> onDragEnd = new List<EventDelegate>();

    private void OnClick()
    {
        EventDelegate.Execute(onClick);
    }

    private void OnDrag(Vector2 delta)
    {
        EventDelegate.Execute(onDrag);
    }

    private void OnDragEnd()
    {
        EventDelegate.Execute(onDragEnd);
    }
}
