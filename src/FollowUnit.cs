using UnityEngine;

/// <summary>
/// Keeps this object on a unit's centre, plus offset, every frame. When this object is drawn by
/// another camera than the unit (an NGUI icon over a battle unit), the point is carried through
/// the viewport as AttachNGUI does. With FollowDirection the object also turns with the unit's
/// direction. A destroyed or unset unit leaves the object where it is.
/// </summary>
public class FollowUnit : MonoBehaviour
{
	public Vector3 offset = Vector3.zero;

	private Unit targetUnit;
	private Camera myCamera;
	private Camera targetCamera;

	public Unit TargetUnit
	{
		get { return targetUnit; }
		set
		{
			targetUnit = value;
			// The cameras are looked up again for the new unit on the next frame.
			myCamera = null;
			targetCamera = null;
		}
	}

	public bool FollowDirection { get; set; }

	/// <summary>
	/// Runs in LateUpdate so the unit has already moved this frame.
	/// </summary>
	void LateUpdate()
	{
		if (targetUnit == null)
		{
			return;
		}

		if (myCamera == null || targetCamera == null)
		{
			myCamera = NGUITools.FindCameraForLayer(gameObject.layer);
			targetCamera = NGUITools.FindCameraForLayer(targetUnit.gameObject.layer);
		}

		Vector3 position = targetUnit.CenterPosition;
		if (myCamera != null && targetCamera != null && myCamera != targetCamera)
		{
			position = myCamera.ViewportToWorldPoint(targetCamera.WorldToViewportPoint(position));
			// Keeps the result on the UI plane whatever depth the viewport conversion gave.
			position.z = 0f;
		}
		transform.position = position + offset;

		if (FollowDirection)
		{
			transform.rotation = Quaternion.FromToRotation(Vector3.up, targetUnit.Direction);
		}
	}
}
