using System;

/// <summary>
/// Timing shot thresholds on the 0 to 100 gauge: from goodEffect up the shot is good, from
/// perfectEffect up it is perfect.
/// </summary>
[Serializable]
public class GameTimingShotSettings
{
	public int goodEffect;
	public int perfectEffect;
	/// <summary>
	/// Seconds the timing UI stays after the shot.
	/// </summary>
	public float removeUIDelay;
}
