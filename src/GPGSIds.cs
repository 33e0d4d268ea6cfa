/// <summary>
/// Seven const achievement identifier strings, act1 through act7, grouped in a static class that
/// cannot be instantiated or changed at runtime.
/// </summary>
public static class GPGSIds {
	public const string achievement_act1 = "ACHIEVEMENT_ACT1_ID";
	public const string achievement_act2 = "ACHIEVEMENT_ACT2_ID";
	public const string achievement_act3 = "ACHIEVEMENT_ACT3_ID";
	public const string achievement_act4 = "ACHIEVEMENT_ACT4_ID";
	public const string achievement_act5 = "ACHIEVEMENT_ACT5_ID";
	public const string achievement_act6 = "ACHIEVEMENT_ACT6_ID";
	public const string achievement_act7 = "ACHIEVEMENT_ACT7_ID";
}
