/*
 * Turns one cube skill record into a buff on its owner. Assigning SkillData copies the record's
 * identity and display text onto the skill. OnExecute then maps the record's type to one status
 * effect and asks GameBuff.Create for a buff whose owner and target are both the skill's owner.
 * Types that match no branch, or whose gate value is not positive, produce no buff.
 */
using UnityEngine;

using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 큐브 스킬(Cube Skill) 실행을 정의한다.
/// </summary>
public class CubeSkill : Skill
{
	/// <summary>
	/// 큐브 스킬(Cube Skill) 데이터를 반환한다.
	/// </summary>
	public ExCubeSkill SkillData
	{
		get { return skillData; }

		set
		{
			// The value must not be null, because the lines below read its members straight away;
			// the skill's Uid, Id, name and description follow whatever record was assigned last.
			skillData = value;
			Uid = skillData.Uid;
			Id = skillData.Id;
			SkillName = skillData.SkillName;
			SkillDescription = skillData.SkillDescription;
		}
	}

	/// <summary>
	/// 큐브 스킬(Cube Skill)의 효과를 적용을 정의한다.
	/// </summary>
	public override IEnumerator OnExecute()
	{
		// Each type maps to exactly one effect. SkillValue becomes the buff's statusValue and
		// SkillTarget its targetValue. For the single stat, SP and boss types, the gate is
		// SkillValue > 0, so a record with value 0 adds no buff.
		if(skillData.type == CubeSkillType.SK_ATTACK_UP)
		{
			if(SkillData.SkillValue > 0)
				GameBuff.Create(GameStatusEffectType.AttackUp, SkillData.SkillValue, SkillData.SkillTarget, Owner, Owner, this);
		}
		else if(skillData.type == CubeSkillType.SK_HP_UP)
		{
			if(SkillData.SkillValue > 0)
				GameBuff.Create(GameStatusEffectType.HpUp, SkillData.SkillValue, SkillData.SkillTarget, Owner, Owner, this);
		}
		else if(skillData.type == CubeSkillType.SK_MOVE_POWER_UP)
		{
			if(SkillData.SkillValue > 0)
				GameBuff.Create(GameStatusEffectType.MoveUp, SkillData.SkillValue, SkillData.SkillTarget, Owner, Owner, this);
		}
		else if(skillData.type == CubeSkillType.SK_BACK_ATTACK_UP)
		{
			if(SkillData.SkillValue > 0)
				GameBuff.Create(GameStatusEffectType.BackAttackUp, SkillData.SkillValue, SkillData.SkillTarget, Owner, Owner, this);
		}
		else if(skillData.type == CubeSkillType.SK_ELEMENT_ATTACK_UP)
		{
			// The element, job and team types are gated on SkillTarget instead, because
			// GameBuff.Apply uses it as a slot. For example, target 1 writes
			// ElementAttackBonus[0], so a target of 0 would index slot -1.
			if(SkillData.SkillTarget > 0)
				GameBuff.Create(GameStatusEffectType.ElementAttackUp, SkillData.SkillValue, SkillData.SkillTarget, Owner, Owner, this);
		}
		else if(skillData.type == CubeSkillType.SK_ELEMENT_DEFENSE_UP)
		{
			if(SkillData.SkillTarget > 0)
				GameBuff.Create(GameStatusEffectType.ElementDefenseUp, SkillData.SkillValue, SkillData.SkillTarget, Owner, Owner, this);
		}
		else if(skillData.type == CubeSkillType.SK_JOB_ATTACK_UP)
		{
			if(SkillData.SkillTarget > 0)
				GameBuff.Create(GameStatusEffectType.JobAttackUp, SkillData.SkillValue, SkillData.SkillTarget, Owner, Owner, this);
		}
		else if(skillData.type == CubeSkillType.SK_JOB_DEFENSE_UP)
		{
			if(SkillData.SkillTarget > 0)
				GameBuff.Create(GameStatusEffectType.JobDefenseUp, SkillData.SkillValue, SkillData.SkillTarget, Owner, Owner, this);
		}
		else if(skillData.type == CubeSkillType.SK_TEAM_ATTACK_UP)
		{
			if(SkillData.SkillTarget > 0)
				GameBuff.Create(GameStatusEffectType.TeamAttackUp, SkillData.SkillValue, SkillData.SkillTarget, Owner, Owner, this);
		}
		else if(skillData.type == CubeSkillType.SK_TEAM_DEFENSE_UP)
		{
			if(SkillData.SkillTarget > 0)
				GameBuff.Create(GameStatusEffectType.TeamDefenseUp, SkillData.SkillValue, SkillData.SkillTarget, Owner, Owner, this);
		}
		else if(skillData.type == CubeSkillType.SK_SP_HIT)
		{
			if(SkillData.SkillValue > 0)
				GameBuff.Create(GameStatusEffectType.SpBonusHit, SkillData.SkillValue, SkillData.SkillTarget, Owner, Owner, this);
		}
		else if(skillData.type == CubeSkillType.SK_SP_KILL)
		{
			if(SkillData.SkillValue > 0)
				GameBuff.Create(GameStatusEffectType.SpBonusKill, SkillData.SkillValue, SkillData.SkillTarget, Owner, Owner, this);
		}
		else if(skillData.type == CubeSkillType.SK_SP_ROUND)
		{
			if(SkillData.SkillValue > 0)
				GameBuff.Create(GameStatusEffectType.SpBonusRound, SkillData.SkillValue, SkillData.SkillTarget, Owner, Owner, this);
		}
		else if(skillData.type == CubeSkillType.SK_SP_TURN)
		{
			if(SkillData.SkillValue > 0)
				GameBuff.Create(GameStatusEffectType.SpBonusTurn, SkillData.SkillValue, SkillData.SkillTarget, Owner, Owner, this);
		}
		else if(skillData.type == CubeSkillType.SK_BOSS_HP)
		{
			if(SkillData.SkillValue > 0)
				GameBuff.Create(GameStatusEffectType.Boss, SkillData.SkillValue, SkillData.SkillTarget, Owner, Owner, this);
		}
		// The coroutine finishes in one step; buff creation itself happens synchronously inside
		// GameBuff.Create.
		yield break;
	}

	[SerializeField]
	private ExCubeSkill skillData;

}
