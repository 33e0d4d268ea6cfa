using UnityEngine;

/// <summary>
/// Game object useful.
/// </summary>
public class GameObjectUseful : MonoBehaviour
{

}
