public enum EmblemEffectType
{
	NONE = 0,

	/// <summary>
	/// The low two digits equal the CubeSkillType ones, e.g. 9005 pairs with 5005.
	/// </summary>
	EBLEM_ATTACK_UP			= 9001	,	/*	1	攻撃力UP		*/
	EBLEM_HP_UP				= 9002	,	/*	2	HP UP			*/
	EBLEM_MOVE_POWER_UP		= 9003	,	/*	3	移動力量UP		*/
	EBLEM_BACK_ATTACK_UP	= 9004	,	/*	4	対象背後攻撃力UP	*/
	EBLEM_ELEMENT_ATTACK_UP	= 9005	,	/*	5	属性を持っている場合の攻撃力UP	*/
	EBLEM_ELEMENT_DEFENSE_UP= 9006	,	/*	6	属性を持っている場合の防御力UP	*/
	EBLEM_JOB_ATTACK_UP		= 9007	,	/*	7	対象が某クラスの場合の攻撃力UP	*/
	EBLEM_JOB_DEFENSE_UP	= 9008	,	/*	8	対象が某クラスの場合の防御力UP	*/
	EBLEM_TEAM_ATTACK_UP	= 9009	,	/*	9	某チーム所属時の攻撃力UP					*/
	EBLEM_TEAM_DEFENSE_UP	= 9010	,	/*	10	攻撃対象か某チーム所属時の防御力UP		*/
	EBLEM_SP_HIT			= 9011	,	/*	11	「hit」に対するスキルスコア追加		*/
	EBLEM_SP_KILL			= 9012	,	/*	12	「kill」に対するスキルスコア追加		*/
	EBLEM_SP_ROUND			= 9013	,	/*	13	「 1 連」ボーナススコア追加		*/
	EBLEM_SP_TURN			= 9014	,	/*	14	「 1 Ｔｕｒｎ	Ｃｌｅａｒ」ボーナススコア追加	*/
};
