using UnityEngine;

/// <summary>
/// Times out a request whose progress stops moving: isTimeout is true once the progress value has
/// stayed the same for the given number of real seconds.
/// </summary>
public class FGTimeOut
{
	private float lastProgress;
	private float lastChangeTime;

	public FGTimeOut()
	{
		init();
	}

	public void init()
	{
		lastProgress = 0f;
		lastChangeTime = Time.realtimeSinceStartup;
	}

	public bool isTimeout(float progress, float seconds)
	{
		float now = Time.realtimeSinceStartup;

		if (progress != lastProgress)
		{
			lastProgress = progress;
			lastChangeTime = now;
			return false;
		}

		return now - lastChangeTime >= seconds;
	}
}
