/// <summary>
/// Starts at 1, so (int)type - 1 indexes the touch arrow's sprites and colours and the label key
/// tutorial_attacktype_0N uses the value. The order matches SkillSecondaryEffect MOVE_N_REFLECTION,
/// MOVE_N_PUSH and MOVE_N_PENETRATION.
/// </summary>
public enum AttackType
{
	REFLECTION = 1,
	PUSH = 2,
	PENETRATION = 3,
}
