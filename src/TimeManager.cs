using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Game time: Now is the server's time advanced by the real time since it was set, and the time
/// scale with pause and the short slow-motion effects of a battle.
/// </summary>
public class TimeManager : Singleton<TimeManager>
{
	/// <summary>
	/// Time scale a slow motion starts at before it eases back to 1.
	/// </summary>
	private const float SlowMotionTimeScale = 0.2f;
	private const float TimingShotTimeScale = 0.3f;
	private const float TimingShotTime = 0.5f;

	private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	private bool hasServerTime = false;
	private DateTime serverTime;
	private float serverTimeSetAt;

	private float timeScale = 1f;
	private bool isPause = false;
	private Coroutine timeScaleCoroutine;

	/// <summary>
	/// The server time plus the real seconds since SetServerTimeNow; the device clock until the
	/// server time is known.
	/// </summary>
	public DateTime Now
	{
		get
		{
			if (!hasServerTime)
			{
				return DateTime.Now;
			}
			return serverTime.AddSeconds(Time.realtimeSinceStartup - serverTimeSetAt);
		}
	}

	public void SetServerTimeNow(DateTime now)
	{
		serverTime = now;
		serverTimeSetAt = Time.realtimeSinceStartup;
		hasServerTime = true;
	}

	/// <summary>
	/// Whole seconds since 1970-01-01 00:00; the caller passes a UTC time.
	/// </summary>
	public static long GetUnixTimestamp(DateTime date)
	{
		return (long)(date - UnixEpoch).TotalSeconds;
	}

	/// <summary>
	/// Setting it ends a pause and any slow motion.
	/// </summary>
	public float TimeScale
	{
		get
		{
			return timeScale;
		}
		set
		{
			StopTimeScaleAnimation();
			isPause = false;
			timeScale = value;
			Time.timeScale = value;
		}
	}

	public void TimePause()
	{
		isPause = true;
		Time.timeScale = 0f;
	}

	public void TimeResume()
	{
		isPause = false;
		Time.timeScale = timeScale;
	}

	/// <summary>
	/// Slow motion that eases back to normal speed over the given real seconds (the boss kill).
	/// </summary>
	public void StartTimeScaleAnimation(float time)
	{
		StartTimeScale(SlowMotionTimeScale, time);
	}

	/// <summary>
	/// The short slow motion of a good or perfect timing shot.
	/// </summary>
	public void StartTimeScaleTimingShot()
	{
		StartTimeScale(TimingShotTimeScale, TimingShotTime);
	}

	private void StartTimeScale(float startScale, float time)
	{
		StopTimeScaleAnimation();
		timeScaleCoroutine = StartCoroutine(TimeScaleCoroutine(startScale, time));
	}

	private void StopTimeScaleAnimation()
	{
		if (timeScaleCoroutine != null)
		{
			StopCoroutine(timeScaleCoroutine);
			timeScaleCoroutine = null;
		}
	}

	/// <summary>
	/// Runs on real time, so the slow motion itself does not stretch it; a pause keeps the game
	/// stopped while it runs.
	/// </summary>
	private IEnumerator TimeScaleCoroutine(float startScale, float time)
	{
		float startTime = Time.realtimeSinceStartup;
		float elapsed = 0f;

		while (elapsed < time)
		{
			ApplyTimeScale(Mathf.Lerp(startScale, 1f, elapsed / time));
			yield return null;
			elapsed = Time.realtimeSinceStartup - startTime;
		}

		ApplyTimeScale(1f);
		timeScaleCoroutine = null;
	}

	private void ApplyTimeScale(float scale)
	{
		timeScale = scale;
		if (!isPause)
		{
			Time.timeScale = scale;
		}
	}
}
