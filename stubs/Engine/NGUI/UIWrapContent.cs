// Stand-in for NGUI (UIWrapContent), written from the project's callers.
using UnityEngine;

// Holds the spacing its children are laid out with (the callers place them at index x itemSize).
// Nothing is culled here, so no child ever needs to be moved round to the other end: WrapContent
// leaves every child where it is.
public class UIWrapContent : MonoBehaviour
{
    public int itemSize = 100;

    public void WrapContent()
    {
    }
}
