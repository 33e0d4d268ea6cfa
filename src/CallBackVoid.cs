using UnityEngine;

/// <summary>
/// UIEventHandle callback for an event with no value; receives the object that raised it.
/// </summary>
public delegate void CallBackVoid(GameObject go);
