using UnityEngine;

/// <summary>
/// A button that stands for a GNB screen; OnClickLayerButton handlers receive it.
/// </summary>
public class GNBLayerButton : MonoBehaviour
{
}
