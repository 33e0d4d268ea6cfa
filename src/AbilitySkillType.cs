/// <summary>
/// Player ability skill types (ExAbilitySkill "type"). As in CubeSkillType, EmblemEffectType and
/// MobAbilitySkillType, the last two digits name the effect: 3001 to 3014 pair with 5001 to 5014,
/// and SK_ANTI_SKILL 3020 pairs with the mob's 8020. Player-only effects start at 3030 and the
/// scenario buffs at 3040.
/// </summary>
public enum AbilitySkillType
{
	SK_ATTACK_UP = 3001,			/*	1	攻撃力UP		*/
	SK_HP_UP = 3002,				/*	2	HP上昇			*/
	SK_MOVE_POWER_UP = 3003,		/*	3	移動力 UP		*/
	SK_BACK_ATTACK_UP = 3004,		/*	4	背面攻撃ボーナスUP	*/
	SK_ELEMENT_ATTACK_UP = 3005,	/*	5	属性別攻撃力 UP	*/
	SK_ELEMENT_DEFENSE_UP = 3006,	/*	6	属性別防御力 UP	*/
	SK_JOB_ATTACK_UP = 3007,		/*	7	職業別攻撃力 UP	*/
	SK_JOB_DEFENSE_UP = 3008,		/*	8	職業別防御力 UP	*/
	SK_TEAM_ATTACK_UP = 3009,		/*	9	チーム攻撃ボーナス UP	*/
	SK_TEAM_DEFENSE_UP = 3010,		/*	10	チーム防御ボーナス UP	*/
	SK_SP_HIT = 3011,				/*	11	ヒットSPボーナス UP	*/
	SK_SP_KILL = 3012,				/*	12	キルSPボーナス UP	*/
	SK_SP_ROUND = 3013,				/*	13	周SPボーナス UP	*/
	SK_SP_TURN = 3014,				/*	14	ターンSPボーナス UP	*/

	SK_ANTI_SKILL = 3020,			/*	20	アンチスキル UP	*/

	SK_HIT_AND_ATTACK_UP = 3030,	/*	30	ヒット&アウェイ UP	*/
	SK_FULL_HP_ATTACK_UP = 3031,	/*	31	フルHP攻撃力 UP	*/
	SK_AUTO_ACTIVESKILL = 3032,		/*	32	自動発動スキル	*/
	SK_SLINGSHOT_DEFENCE = 3033,	/*	33	スリングショットresistance UP	*/
	SK_ATTACK_UP_MALE = 3034,		/*	34	attack up, male units	*/
	SK_ATTACK_UP_FEMALE = 3035,		/*	35	attack up, female units	*/
	SK_ATTACK_UP_NOSEX = 3036,		/*	36	attack up, units with no sex	*/

	SK_BUFF_ATTACK = 3040,			/*	40	Scenario: attack buff	*/
	SK_BUFF_MOVE = 3041,			/*	41	Scenario: move buff	*/
	SK_BUFF_SP = 3042,				/*	42	Scenario: SP buff	*/
	SK_DAMAGE_LINE = 3043,			/*	43	Scenario: damage line	*/
}
