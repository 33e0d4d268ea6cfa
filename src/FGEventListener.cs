using UnityEngine;
using System;

/// <summary>
/// A lighter UIEventListener: NGUI sends OnClick, OnPress and OnDrag to the object, and they are
/// passed on without the GameObject argument.
/// </summary>
public class FGEventListener : MonoBehaviour
{
	public Action onClick;
	public Action<bool> onPress;
	public Action<Vector2> onDrag;

	/// <summary>
	/// Returns the listener of the object, adding one the first time.
	/// </summary>
	public static FGEventListener Get(GameObject go)
	{
		FGEventListener listener = go.GetComponent<FGEventListener>();
		if (listener == null)
		{
			listener = go.AddComponent<FGEventListener>();
		}
		return listener;
	}

	void OnClick()
	{
		if (onClick != null)
		{
			onClick();
		}
	}

	void OnPress(bool isPressed)
	{
		if (onPress != null)
		{
			onPress(isPressed);
		}
	}

	void OnDrag(Vector2 delta)
	{
		if (onDrag != null)
		{
			onDrag(delta);
		}
	}
}
