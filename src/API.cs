using System;
using UnityEngine;
using UnityEngine.SceneManagement;

//Common enum

public enum CharacterSex
{
	/// <summary>
	/// Numeric values follow declaration order from 0, so a new member belongs at the end to keep
	/// stored values stable.
	/// </summary>
	None,
	Male,
	Female,
}

public enum CharacterType
{
	None,
	Normal,
	Material,
	Boost,
	Sphere,
	LuckySphere,
	Gold,
	Exp,
	LuckyGem
};

[Beebyte.Obfuscator.Skip]
public enum CharacterGradeEX
{
	NoneGrade = 0,
	/// <summary>
	/// Starts at 1, so a zeroed field holds NoneGrade.
	/// </summary>
	N = 1,
	R,
	SR,
	SSR,
	PLUS,
	EX,
};

/// <summary>
/// Bit flags: combine with |, e.g. NO_SELL | NO_UPGRADE is 10, and test each bit with &amp;.
/// </summary>
[Flags]
public enum CharacterLimitType
{
	NO_BATTLE = 1,
	NO_UPGRADE = 2,
	NO_AWAKE = 4,
	NO_SELL = 8,
};

public enum CollectionState
{
	/// <summary>
	/// NULL is -1, which shifts None to 0, Experience to 1 and Get to 2.
	/// </summary>
	NULL = -1,
	None,
	Experience,
	Get,
}

[Beebyte.Obfuscator.Skip]
public enum CubeSkillType
{
	NONE = 0,

	/// <summary>
	/// Values 5001 to 5014 run in parallel with EmblemEffectType 9001 to 9014 and
	/// MobAbilitySkillType 8001 to 8010, so the last two digits match across the three enums.
	/// </summary>
	SK_ATTACK_UP = 5001,	/*	1	攻擊力UP		*/
	SK_HP_UP = 5002,		/*	2	HP UP			*/
	SK_MOVE_POWER_UP = 5003,	/*	3	移動力量UP		*/
	SK_BACK_ATTACK_UP = 5004,	/*	4	對象背後攻擊力UP	*/
	SK_ELEMENT_ATTACK_UP = 5005,	/*	5	擁有屬性時攻擊力UP	*/
	SK_ELEMENT_DEFENSE_UP = 5006,	/*	6	擁有屬性時防禦力UP	*/
	SK_JOB_ATTACK_UP = 5007,	/*	7	對象是某一職業時攻擊力UP		*/
	SK_JOB_DEFENSE_UP = 5008,	/*	8	對象是某一職業時防禦力UP		*/
	SK_TEAM_ATTACK_UP = 5009,	/*	9	隸屬某一隊伍時攻擊力UP			*/
	SK_TEAM_DEFENSE_UP = 5010,	/*	10	攻擊對象隸屬某一隊伍時防禦力UP	*/
	SK_SP_HIT = 5011,		/*	11	「hit」與技能分數追加		*/
	SK_SP_KILL = 5012,		/*	12	「kill」與技能分數追加		*/
	SK_SP_ROUND = 5013,		/*	13	「 1 連擊」獎勵分數追加		*/
	SK_SP_TURN = 5014,		/*	14	「 1 Turn Clear	」獎勵分數追加	*/

	/* target boss(player or mob),use board 20 percent */
	SK_BOSS_HP = 5030,			/*放射線能力UP：固定一定機率(設計值為20%)套用給玩家方或敵方						*/
	SK_ELEMENT_DE_HP = 5041,	/*Element Type HP Down , cant equals element type*/
	SK_BOSS_DE_HP = 5042,		/*Boss HP Down , only element type can  ability to Down HP Status, no stack eff */

	SK_RECOVERY_UP = 5043,			/*Recovery Down , bonus unit type go to recovery HP more*/
	SK_AUTO_RECOVERY_HP = 5044,		/*consis:pct per turn -> Auto Recovery HP , Bike Move for auto recovery two steps to recovery HP*/
	SK_AUTO_RECOVERY_SP = 5045,		/*Auto Recovery SP Status , put unit 9( battery sample unit) Auto Recovery SP */

	SK_GEN_ITEM = 5046,				/*get item Status , Auto get item by hit floor element type must same unit ( test unit fire~warrior)*/

	SK_BONUS_RANKEXP = 5047,		/*In normal bonus, teamplay no bonus , use normmal board eff */
	SK_BONUS_UNITEXP = 5048,		/*per unit exp to bonus , use board board aiff*/
	SK_BONUS_COIN = 5049,			/*all jeton to bonus , use board aiff*/
};

/// <summary>
/// No member is 0, so default(CubeElement) names no element.
/// </summary>
[Beebyte.Obfuscator.Skip]
public enum CubeElement
{
	FIRE = 1,
	WATER = 2,
	TREE = 3,
	LIGHT = 4,
	DARK = 5,
	SPECIAL = 6,	/*	6	無屬性*/
};

[Beebyte.Obfuscator.Skip]
public enum CharacterJob
{
	None,
	STRIKER,
	CASTER,
	RANGER,
	FIGHTER,
	LANCER,
	ELEMENTER,
}

/// <summary>
/// Each job takes one bit, so a mask like STRIKER | RANGER is 5; bit order follows CharacterJob,
/// which counts from 1.
/// </summary>
[Flags]
[Beebyte.Obfuscator.Skip]
public enum CharacterJobBitMask
{
	STRIKER = 1,
	CASTER = 2,
	RANGER = 4,
	FIGHTER = 8,
	LANCER = 16,
	ELEMENTARY = 32,
};
