/*
 * Component whose only content is a public sorting layer ID.
 */
using UnityEngine;

public class SortingLayerExposed : MonoBehaviour
{
    public int sortingLayerID;
}
