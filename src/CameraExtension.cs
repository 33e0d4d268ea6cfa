using System.Collections;
using Holoville.HOTween;
using UnityEngine;

/// <summary>
/// Zoom and shake for the battle camera. It sits on the main camera, and the static calls work on
/// that camera. Zoom 1 is the orthographic size the camera starts with; zoom 2 halves it. The
/// position and size are tweened on a private state that LateUpdate copies to the camera with the
/// shake offset added, so a shake and a zoom can run at the same time.
/// </summary>
public class CameraExtension : MonoBehaviour
{
	private const float ShakeMagnitudeBig = 0.3f;
	private const float ShakeInterval = 0.06f;

	/// <summary>
	/// Tween target: HOTween moves these fields, LateUpdate applies them.
	/// </summary>
	private class CameraState
	{
		public Vector3 position;
		public float size;
	}

	private static CameraExtension instance;

	private Camera myCamera;
	private Transform myTransform;
	private float defaultSize;
	private CameraState state = new CameraState();
	private Vector3 shakeOffset = Vector3.zero;
	private Coroutine shakeCoroutine;

	private static CameraExtension Instance
	{
		get
		{
			if (instance == null)
			{
				instance = Camera.main.GetComponent<CameraExtension>();
			}
			return instance;
		}
	}

	public static Transform MyTransform
	{
		get { return Instance.myTransform; }
	}

	void Awake()
	{
		instance = this;
		myTransform = transform;
		myCamera = GetComponent<Camera>();
		defaultSize = myCamera.orthographicSize;
		state.position = myTransform.position;
		state.size = defaultSize;
	}

	void LateUpdate()
	{
		myTransform.position = state.position + shakeOffset;
		myCamera.orthographicSize = state.size;
	}

	/// <summary>
	/// Centres the camera on position over moveTime and zooms to zoom over zoomTime, each with its
	/// own ease. The camera keeps its z. A new zoom replaces one still running.
	/// </summary>
	public static void ZoomCamera(Vector3 position, float zoom, float moveTime, float zoomTime, EaseType moveEase, EaseType zoomEase)
	{
		Instance.Zoom(position, zoom, moveTime, zoomTime, moveEase, zoomEase);
	}

	/// <summary>
	/// Moves the camera by up to magnitude in x and y, a new random offset every interval seconds,
	/// for duration seconds, then puts it back. A new shake replaces one still running.
	/// </summary>
	public static void Shake(float duration, float magnitude, float interval)
	{
		Instance.StartShake(duration, magnitude, interval);
	}

	/// <summary>
	/// The strong shake of an ultimate skill.
	/// </summary>
	public static void ShakeBig(float duration)
	{
		Instance.StartShake(duration, ShakeMagnitudeBig, ShakeInterval);
	}

	private void Zoom(Vector3 position, float zoom, float moveTime, float zoomTime, EaseType moveEase, EaseType zoomEase)
	{
		HOTween.Kill(state);

		Vector3 targetPosition = new Vector3(position.x, position.y, state.position.z);
		HOTween.To(state, moveTime, new TweenParms().Prop("position", targetPosition).Ease(moveEase));
		HOTween.To(state, zoomTime, new TweenParms().Prop("size", defaultSize / zoom).Ease(zoomEase));
	}

	private void StartShake(float duration, float magnitude, float interval)
	{
		if (shakeCoroutine != null)
		{
			StopCoroutine(shakeCoroutine);
		}
		shakeCoroutine = StartCoroutine(ShakeCoroutine(duration, magnitude, interval));
	}

	private IEnumerator ShakeCoroutine(float duration, float magnitude, float interval)
	{
		float elapsed = 0f;
		while (elapsed < duration)
		{
			shakeOffset = new Vector3(Random.Range(-magnitude, magnitude), Random.Range(-magnitude, magnitude), 0f);
			yield return new WaitForSeconds(interval);
			elapsed += interval;
		}
		shakeOffset = Vector3.zero;
		shakeCoroutine = null;
	}
}
