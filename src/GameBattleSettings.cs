using System;

[Serializable]
public class GameBattleSettings
{
	/// <summary>
	/// Seconds the revive popup waits, by how many revives the run has used; the last entry
	/// applies to every later revive.
	/// </summary>
	public int[] time;
}
