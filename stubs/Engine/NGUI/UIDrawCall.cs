// Stand-in for NGUI (UIDrawCall and its Clipping modes), written from the project's callers.
using UnityEngine;

// Nothing is drawn; only the clipping modes a panel can name are here.
public class UIDrawCall : MonoBehaviour
{
    public enum Clipping
    {
        None,
    }

    public int renderQueue;
}
