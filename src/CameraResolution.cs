using UnityEngine;

/// <summary>
/// The UI is laid out for a 640 x 1136 screen with the width fitted. GetAspectScreen says how much
/// taller the screen is than that, so edge-anchored layouts can scale 568 (half the design
/// height) to the real half height: 1 for 640 x 1136 or anything wider, about 1.13 for 1080 x 2160.
/// </summary>
public static class CameraResolution
{
	private const float DesignWidth = 640f;
	private const float DesignHeight = 1136f;

	public static float GetAspectScreen()
	{
		float screenAspect = (float)Screen.height / (float)Screen.width;
		float designAspect = DesignHeight / DesignWidth;
		return Mathf.Max(1f, screenAspect / designAspect);
	}
}
