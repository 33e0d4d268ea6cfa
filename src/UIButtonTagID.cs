using UnityEngine;

/// <summary>
/// A button told apart by a tag id; OnClickButtonTagID handlers receive it.
/// </summary>
public class UIButtonTagID : MonoBehaviour
{
}
