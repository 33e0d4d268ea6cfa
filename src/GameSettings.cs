using UnityEngine;

/// <summary>
/// Battle tuning values, read from Resources/GameSettings.
/// </summary>
public class GameSettings : ScriptableObject
{
	private static GameSettings settings;

	public GameBattleSettings gameBattleSettings;
	public GameSkillPointSettings skillPointSettings;
	public GameTimingShotSettings timingShotSettings;
	public GameEtcSettings etcSettings;
	/// <summary>
	/// Per-hit damage bonus by attack type for user units.
	/// </summary>
	public AttakcTypeBonusSettings attackTypeBonusSettings;
	/// <summary>
	/// The same bonus for mob units.
	/// </summary>
	public AttakcTypeBonusSettings mobAttackTypeBonusSettings;

	/// <summary>
	/// Loads the settings asset on first use and keeps it.
	/// </summary>
	public static GameSettings Get()
	{
		if (settings == null)
		{
			settings = Resources.Load<GameSettings>("GameSettings");
		}
		return settings;
	}
}
