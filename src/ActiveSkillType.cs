/// <summary>
/// Player active skill types (ExActiveSkillInfo "type"). Each member's StringValue names the
/// ActiveSkill subclass SkillFactory creates for it. As in MobActiveSkillType (6001 on), the last
/// two digits name the skill, so Shield is 1012 like the mob's 6012; FocusHP and FocusPW, which
/// mobs lack, follow at 1013 and 1014.
/// </summary>
public enum ActiveSkillType
{
	[StringValue ("None")]
	None = 0,
	[StringValue ("ActiveSkillAttack")]
	ScopeAttack = 1001,
	[StringValue ("ActiveSkillRecovery")]
	ScopeRecovery = 1002,
	[StringValue ("ActiveSkillDiffusion")]
	Diffusion = 1003,
	[StringValue ("ActiveSkillTracking")]
	Tracking = 1004,
	[StringValue ("ActiveSkillWave")]
	Wave = 1005,
	[StringValue ("ActiveSkillShield")]
	Shield = 1012,
	[StringValue ("ActiveSkillFocusHP")]
	FocusHP = 1013,
	[StringValue ("ActiveSkillFocusPW")]
	FocusPW = 1014,
}
