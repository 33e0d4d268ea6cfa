/*
 * Turns a data-driven passive ability into status effects on its owner when it is executed.
 * Assigning SkillData copies the record's Uid, Id, name and description into the base Skill
 * fields. OnExecute then reads the record's type and runs at most one matching branch; a type with
 * no branch does nothing. Most branches create a buff with Owner as both source and holder. The
 * scenario branches call GameBuff.CreateBuffSkill instead, and one branch only sets a flag on the
 * owning user.
 */
using UnityEngine;
using System.Collections;

public class AbilitySkill : Skill 
{
	[SerializeField] private ExAbilitySkill skillData;
	/// <summary>
	/// When true, every GameBuff.Create call in OnExecute gets a turn count of 1 instead of 0; the
	/// CreateBuffSkill branches do not take this count.
	/// </summary>
	[SerializeField] public bool isTimingSkill = false;

	#region PROPERTIES
	public ExAbilitySkill SkillData
	{
		get { return skillData; }
		// The record is dereferenced right after skillData is replaced, so assigning null throws
		// with the field already overwritten and the base fields unchanged.
		set
		{
			skillData		= value;
			Uid				= skillData.Uid;
			Id				= skillData.Id;
			SkillName		= skillData.SkillName;
			SkillDescription= skillData.SkillDescription;
		}
	}
	#endregion
	//-----------------------------------------//
	//	METHODS
	//-----------------------------------------//
	public override IEnumerator OnExecute()
	{
		// Computed once and shared by every GameBuff.Create branch below: 0 normally, 1 for a
		// timing skill.
		int turns = 0;
		if(isTimingSkill) turns = 1;
		//	攻撃力UP
		if (skillData.type == AbilitySkillType.SK_ATTACK_UP)
		{
			// The stat-boost branches such as this one create nothing when SkillValue is 0 or
			// negative.
			if (skillData.SkillValue > 0)
				GameBuff.Create(GameStatusEffectType.AttackUp, SkillData.SkillValue, SkillData.SkillTarget, Owner, Owner, this, turns, false, true);
		}
		//	HP上昇
		else if (skillData.type == AbilitySkillType.SK_HP_UP)
		{
			if (skillData.SkillValue > 0)
				GameBuff.Create(GameStatusEffectType.HpUp, SkillData.SkillValue, SkillData.SkillTarget, Owner, Owner, this, turns, false, true);
		}
		//	移動力 UP
		else if (skillData.type == AbilitySkillType.SK_MOVE_POWER_UP)
		{
			if (skillData.SkillValue > 0)
				GameBuff.Create(GameStatusEffectType.MoveUp, SkillData.SkillValue, SkillData.SkillTarget, Owner, Owner, this, turns, false, true);
		}
		//	背面攻撃ボーナスUP
		else if (skillData.type == AbilitySkillType.SK_BACK_ATTACK_UP)
		{
			if (skillData.SkillValue > 0)
				GameBuff.Create(GameStatusEffectType.BackAttackUp, SkillData.SkillValue, SkillData.SkillTarget, Owner, Owner, this, turns, false, true);
		}
		//	属性別攻撃力 UP
		else if (skillData.type == AbilitySkillType.SK_ELEMENT_ATTACK_UP)
		{
			// The element, job, team and anti-skill branches gate on SkillTarget instead of
			// SkillValue, so a positive target with a value of 0 still creates the buff.
			if (skillData.SkillTarget > 0)
				GameBuff.Create(GameStatusEffectType.ElementAttackUp, SkillData.SkillValue,SkillData.SkillTarget, Owner, Owner, this, turns, false, true);
		}
		//	属性別防御力 UP
		else if (skillData.type == AbilitySkillType.SK_ELEMENT_DEFENSE_UP)
		{
			if (skillData.SkillTarget > 0)
				GameBuff.Create(GameStatusEffectType.ElementDefenseUp, SkillData.SkillValue, SkillData.SkillTarget, Owner, Owner, this, turns, false, true);
		}
		//	職業別攻撃力 UP
		else if (skillData.type == AbilitySkillType.SK_JOB_ATTACK_UP)
		{
			if (skillData.SkillTarget > 0)
				GameBuff.Create(GameStatusEffectType.JobAttackUp, SkillData.SkillValue, SkillData.SkillTarget, Owner, Owner, this, turns, false, true);
		}
		//	職業別防御力 UP
		else if (skillData.type == AbilitySkillType.SK_JOB_DEFENSE_UP)
		{
			if (skillData.SkillTarget > 0)
				GameBuff.Create(GameStatusEffectType.JobDefenseUp, SkillData.SkillValue, SkillData.SkillTarget, Owner, Owner, this, turns, false, true);
		}
		//	チーム攻撃ボーナス UP
		else if (skillData.type == AbilitySkillType.SK_TEAM_ATTACK_UP)
		{
			if (skillData.SkillTarget > 0)
				GameBuff.Create(GameStatusEffectType.TeamAttackUp, SkillData.SkillValue, SkillData.SkillTarget, Owner, Owner, this, turns, false, true);
		}
		//	チーム防御ボーナス UP
		else if (skillData.type == AbilitySkillType.SK_TEAM_DEFENSE_UP)
		{
			if (skillData.SkillTarget > 0)
				GameBuff.Create(GameStatusEffectType.TeamDefenseUp, SkillData.SkillValue, SkillData.SkillTarget, Owner, Owner, this, turns, false, true);
		}
		//	ヒットSPボーナス UP
		else if (skillData.type == AbilitySkillType.SK_SP_HIT)
		{
			// The hit, kill, round and turn SP bonuses each map to their own SpBonus effect under
			// the same positive-SkillValue gate.
			if (skillData.SkillValue > 0)
				GameBuff.Create(GameStatusEffectType.SpBonusHit, SkillData.SkillValue, SkillData.SkillTarget, Owner, Owner, this, turns, false, true);
		}
		//	キルSPボーナス UP
		else if (skillData.type == AbilitySkillType.SK_SP_KILL)
		{
			if (skillData.SkillValue > 0)
				GameBuff.Create(GameStatusEffectType.SpBonusKill, SkillData.SkillValue, SkillData.SkillTarget, Owner, Owner, this, turns, false, true);
		}
		//	周SPボーナス UP
		else if (skillData.type == AbilitySkillType.SK_SP_ROUND)
		{
			if (skillData.SkillValue > 0)
				GameBuff.Create(GameStatusEffectType.SpBonusRound, SkillData.SkillValue, SkillData.SkillTarget, Owner, Owner, this, turns, false, true);
		}
		//	ターンSPボーナス UP
		else if (skillData.type == AbilitySkillType.SK_SP_TURN)
		{
			if (skillData.SkillValue > 0)
				GameBuff.Create(GameStatusEffectType.SpBonusTurn, SkillData.SkillValue, SkillData.SkillTarget, Owner, Owner, this, turns, false, true);
		}
		//	アンチスキル UP
		else if (skillData.type == AbilitySkillType.SK_ANTI_SKILL)
		{
			if (skillData.SkillTarget > 0)
				GameBuff.Create(GameStatusEffectType.AntiSkill, SkillData.SkillValue, SkillData.SkillTarget, Owner, Owner, this, turns, false, true);
		}
		//	ヒット&アウェイ UP
		else if (skillData.type == AbilitySkillType.SK_HIT_AND_ATTACK_UP)
		{
			if (skillData.SkillValue > 0)
				GameBuff.Create(GameStatusEffectType.HitAndAttackUp, SkillData.SkillValue, SkillData.SkillTarget, Owner, Owner, this, turns, false, true);
		}
		//	フルHP攻撃力 UP
		else if (skillData.type == AbilitySkillType.SK_FULL_HP_ATTACK_UP)
		{
			if (skillData.SkillValue > 0)
				GameBuff.Create(GameStatusEffectType.FullHPAttackUp, SkillData.SkillValue, SkillData.SkillTarget, Owner, Owner, this, turns, false, true);
		}
		//	自動発動スキル
		else if (skillData.type == AbilitySkillType.SK_AUTO_ACTIVESKILL)
		{
			// Only a user-controlled owner gets the flag; for any other owner this type does
			// nothing, and it creates no buff in either case.
			if (Owner.IsUser)
				Owner.User.AutoActiveSkill = true;
		}
		//	スリングショットresistance UP
		else if (skillData.type == AbilitySkillType.SK_SLINGSHOT_DEFENCE)
		{
			if (skillData.SkillValue > 0)
				GameBuff.Create(GameStatusEffectType.SlingShotDefenceUp, SkillData.SkillValue, SkillData.SkillTarget, Owner, Owner, this, turns, false, true);
		}
		else if(skillData.type == AbilitySkillType.SK_ATTACK_UP_MALE)
		{
			// The male, female and no-sex attack boosts use the same positive-SkillValue gate and
			// turn count as the stat boosts above.
			if (skillData.SkillValue > 0)
				GameBuff.Create(GameStatusEffectType.AttackUpWithMale, SkillData.SkillValue, SkillData.SkillTarget, Owner, Owner, this, turns, false, true);
		}
		else if(skillData.type == AbilitySkillType.SK_ATTACK_UP_FEMALE)
		{
			if (skillData.SkillValue > 0)
				GameBuff.Create(GameStatusEffectType.AttackUpWithFemale, SkillData.SkillValue, SkillData.SkillTarget, Owner, Owner, this, turns, false, true);
		}
		else if(skillData.type == AbilitySkillType.SK_ATTACK_UP_NOSEX)
		{
			if (skillData.SkillValue > 0)
				GameBuff.Create(GameStatusEffectType.AttackUpWithNoSex, SkillData.SkillValue, SkillData.SkillTarget, Owner, Owner, this, turns, false, true);
		}
		//	Scenario 
		else if(skillData.type == AbilitySkillType.SK_BUFF_ATTACK)
		{
			// The scenario buff types have no value or target gate, and they pass SkillTarget both
			// as the target and as the final argument.
			GameBuff.CreateBuffSkill(GameStatusEffectType.BuffAttack, skillData.SkillValue, skillData.SkillTarget, Owner, this,skillData.SkillTarget);
		}
		else if(skillData.type == AbilitySkillType.SK_BUFF_MOVE)
		{
			GameBuff.CreateBuffSkill(GameStatusEffectType.BuffMove, skillData.SkillValue, skillData.SkillTarget, Owner, this,skillData.SkillTarget);
		}
		else if(skillData.type == AbilitySkillType.SK_BUFF_SP)
		{
			GameBuff.CreateBuffSkill(GameStatusEffectType.BuffSp, skillData.SkillValue, skillData.SkillTarget, Owner, this, skillData.SkillTarget);
		}
		else if(skillData.type == AbilitySkillType.SK_DAMAGE_LINE)
		{
			GameBuff.CreateBuffSkill(GameStatusEffectType.DamageLine, skillData.SkillValue, skillData.SkillTarget, Owner, this,skillData.SkillTarget);
		}

		// All the work is synchronous, so the coroutine ends on its first step without yielding
		// any value.
		yield break;
	}
}
