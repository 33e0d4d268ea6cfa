using UnityEngine;

/// <summary>
/// Keeps this object on another object's position, plus offset, every frame; across cameras the
/// point is carried through the viewport as in FollowUnit. A destroyed or unset target leaves the
/// object where it is.
/// </summary>
public class FollowObject : MonoBehaviour
{
	public GameObject targetObject;
	public Vector3 offset = Vector3.zero;

	private GameObject cameraTarget;
	private Camera myCamera;
	private Camera targetCamera;

	void LateUpdate()
	{
		if (targetObject == null)
		{
			return;
		}

		// The cameras are looked up again whenever the target changes.
		if (cameraTarget != targetObject || myCamera == null || targetCamera == null)
		{
			cameraTarget = targetObject;
			myCamera = NGUITools.FindCameraForLayer(gameObject.layer);
			targetCamera = NGUITools.FindCameraForLayer(targetObject.layer);
		}

		Vector3 position = targetObject.transform.position;
		if (myCamera != null && targetCamera != null && myCamera != targetCamera)
		{
			position = myCamera.ViewportToWorldPoint(targetCamera.WorldToViewportPoint(position));
			position.z = 0f;
		}
		transform.position = position + offset;
	}
}
