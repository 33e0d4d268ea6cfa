/// <summary>
/// Unit rarity as the data tables and the server store it: N is 1 up to SSR at 4, so a zeroed
/// field names no grade and (int)grade - 1 counts the steps above N. The sprite names are built
/// from the member name in lower case (rank_sr, slot_frame_ssr), so the four grades are declared
/// before the aliases below and keep their names in ToString.
/// </summary>
public enum CharacterGrade
{
	N = 1,
	R = 2,
	SR = 3,
	SSR = 4,

	/// <summary>
	/// The highest grade that still counts as a normal unit card (N and R).
	/// </summary>
	GRADE_NORMAL_GREAT = R,
	/// <summary>
	/// The lowest grade that counts as a special unit card (SR and SSR).
	/// </summary>
	GRADE_SPECIAL = SR,
	/// <summary>
	/// Grades from here up get the special unit icon in reward lists.
	/// </summary>
	Epic = SR,
}
