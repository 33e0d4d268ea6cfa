/// <summary>
/// 1v1 battle tier as user_tbl.ovsobattlescoregrade carries it. NONE is 0 and each tier after it
/// is reached at the matching ovso_battle_rank threshold: rank1 gives BRONZE, rank4 RAINBOW.
/// </summary>
public enum BattleTierGrade
{
	NONE = 0,
	BRONZE = 1,
	SILVER = 2,
	GOLD = 3,
	RAINBOW = 4,
}
