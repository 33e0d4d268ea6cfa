using UnityEngine;

/// <summary>
/// UIEventHandle callback for an event with a flag, e.g. OnSelect(selected).
/// </summary>
public delegate void CallBackBool(GameObject go, bool value);
