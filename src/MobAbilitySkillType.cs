public enum MobAbilitySkillType
{ 
	NONE = 0,

	/// <summary>
	/// The 8xxx values follow the CubeSkillType numbering, but 8004 is not used.
	/// </summary>
	SK_ATTACK_UP = 8001,	/*	1	攻擊力UP		*/
	SK_HP_UP = 8002,		/*	2	HP UP			*/
	SK_MOVE_POWER_UP = 8003,	/*	3	移動力量UP		*/
	SK_ELEMENT_ATTACK_UP = 8005,	/*	5	擁有屬性時攻擊力UP	*/
	SK_ELEMENT_DEFENSE_UP = 8006,	/*	6	擁有屬性時防禦力UP	*/
	SK_JOB_ATTACK_UP = 8007,	/*	7	對象是某一職業時攻擊力UP		*/
	SK_JOB_DEFENSE_UP = 8008,	/*	8	對象是某一職業時防禦力UP		*/
	SK_TEAM_ATTACK_UP = 8009,	/*	9	隸屬某一隊伍時攻擊力UP			*/
	SK_TEAM_DEFENSE_UP = 8010,	/*	10	攻擊對象隸屬某一隊伍時防禦力UP	*/

	/// <summary>
	/// From 8020 on come skills found only on mobs, with the last two digits running 20 to 26.
	/// </summary>
	SK_ANTI_SKILL = 8020,			/*	20	攻撃対象スキル無効化								*/
	SK_GRAVITY_FIELD = 8021,		/*	21	パルルン状態(スキルダメージ0まで)					*/
	SK_SELF_DESTRUCT	= 8022,		/*	22	自爆(暗影のクレット)								*/
	SK_SUPER_ARMOUR	= 8023,			/*	23	いかなるダメージ・状態異常にもノックバックしない	*/
	SK_SKILL_SHIELD	= 8024,			/*	24	合計攻撃ダメージが最大HP%以下ならスキル防御		*/
	/// <summary>
	/// Each counter hits for 20% of max HP.
	/// </summary>
	SK_COUNTER_ATTACK	= 8025,		/*	25	反撃状態(最大HP x 20% / 回)						*/
	SK_BERSERK		= 8026,			/*	26	攻撃を受けた時に移動している場合スキル攻撃の威力UP	*/
};
