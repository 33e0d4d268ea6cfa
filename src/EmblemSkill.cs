/*
 * Applies an emblem's effect as status buffs to each unit in EntityManager.UserUnitList. Setting
 * SkillData copies the emblem's identity and text into the base Skill members. OnExecute then maps
 * the emblem's effect type to one GameStatusEffectType and calls GameBuff.Create once per user
 * unit, passing the emblem's value and target. The coroutine has no yield before its final yield
 * break, so the whole pass runs in the first step of iteration.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EmblemSkill : Skill
{
	[SerializeField]
	ExEmblemData skillData;

	public ExEmblemData SkillData
	{
		get { return skillData; }
		set
		{
			// Assigning null throws a NullReferenceException, because the setter reads Uid, Id,
			// SkillName and SkillDescription from the new value to copy them into the base Skill
			// members.
			skillData = value;
			Uid = skillData.Uid;
			Id = skillData.Id;
			SkillName = skillData.SkillName;
			SkillDescription = skillData.SkillDescription;
		}
	}

	public override IEnumerator OnExecute()
	{
		List<Unit> unitList = EntityManager.UserUnitList;

		// One buff is created per user unit. An empty list creates nothing, and an effect type
		// that matches no branch below creates nothing either.
		for (int index = 0; index < unitList.Count; index++)
		{
			Unit unit = unitList[index];

			// Attack, HP and move emblems need a positive SkillValue; a zero or negative value
			// skips the buff for every unit.
			if (SkillData.type == EmblemEffectType.EBLEM_ATTACK_UP)
			{
				// The trailing arguments are the same in every branch. Only the status effect type
				// and the field that guards it differ between emblem types.
				if (SkillData.SkillValue > 0) GameBuff.Create(GameStatusEffectType.AttackUp, SkillData.SkillValue, SkillData.SkillTarget, Owner, unit, this, 0, false, true, false);
			}
			else if (SkillData.type == EmblemEffectType.EBLEM_HP_UP)
			{
				if (SkillData.SkillValue > 0) GameBuff.Create(GameStatusEffectType.HpUp, SkillData.SkillValue, SkillData.SkillTarget, Owner, unit, this, 0, false, true, false);
			}
			else if (SkillData.type == EmblemEffectType.EBLEM_MOVE_POWER_UP)
			{
				if (SkillData.SkillValue > 0) GameBuff.Create(GameStatusEffectType.MoveUp, SkillData.SkillValue, SkillData.SkillTarget, Owner, unit, this, 0, false, true, false);
			}
			else if (SkillData.type == EmblemEffectType.EBLEM_BACK_ATTACK_UP)
			{
				// From here through the team defense branch, the guard checks SkillTarget instead
				// of SkillValue. These emblems are therefore created whenever SkillTarget is
				// positive, even when SkillValue is zero.
				if (SkillData.SkillTarget > 0) GameBuff.Create(GameStatusEffectType.BackAttackUp, SkillData.SkillValue, SkillData.SkillTarget, Owner, unit, this, 0, false, true, false);
			}
			else if (SkillData.type == EmblemEffectType.EBLEM_ELEMENT_ATTACK_UP)
			{
				if (SkillData.SkillTarget > 0) GameBuff.Create(GameStatusEffectType.ElementAttackUp, SkillData.SkillValue, SkillData.SkillTarget, Owner, unit, this, 0, false, true, false);
			}
			else if (SkillData.type == EmblemEffectType.EBLEM_ELEMENT_DEFENSE_UP)
			{
				if (SkillData.SkillTarget > 0) GameBuff.Create(GameStatusEffectType.ElementDefenseUp, SkillData.SkillValue, SkillData.SkillTarget, Owner, unit, this, 0, false, true, false);
			}
			else if (SkillData.type == EmblemEffectType.EBLEM_JOB_ATTACK_UP)
			{
				if (SkillData.SkillTarget > 0) GameBuff.Create(GameStatusEffectType.JobAttackUp, SkillData.SkillValue, SkillData.SkillTarget, Owner, unit, this, 0, false, true, false);
			}
			else if (SkillData.type == EmblemEffectType.EBLEM_JOB_DEFENSE_UP)
			{
				if (SkillData.SkillTarget > 0) GameBuff.Create(GameStatusEffectType.JobDefenseUp, SkillData.SkillValue, SkillData.SkillTarget, Owner, unit, this, 0, false, true, false);
			}
			else if (SkillData.type == EmblemEffectType.EBLEM_TEAM_ATTACK_UP)
			{
				if (SkillData.SkillTarget > 0) GameBuff.Create(GameStatusEffectType.TeamAttackUp, SkillData.SkillValue, SkillData.SkillTarget, Owner, unit, this, 0, false, true, false);
			}
			else if (SkillData.type == EmblemEffectType.EBLEM_TEAM_DEFENSE_UP)
			{
				if (SkillData.SkillTarget > 0) GameBuff.Create(GameStatusEffectType.TeamDefenseUp, SkillData.SkillValue, SkillData.SkillTarget, Owner, unit, this, 0, false, true, false);
			}
			else if (SkillData.type == EmblemEffectType.EBLEM_SP_HIT)
			{
				// The four SP bonus emblems go back to requiring a positive SkillValue.
				if (SkillData.SkillValue > 0) GameBuff.Create(GameStatusEffectType.SpBonusHit, SkillData.SkillValue, SkillData.SkillTarget, Owner, unit, this, 0, false, true, false);
			}
			else if (SkillData.type == EmblemEffectType.EBLEM_SP_KILL)
			{
				if (SkillData.SkillValue > 0) GameBuff.Create(GameStatusEffectType.SpBonusKill, SkillData.SkillValue, SkillData.SkillTarget, Owner, unit, this, 0, false, true, false);
			}
			else if (SkillData.type == EmblemEffectType.EBLEM_SP_ROUND)
			{
				if (SkillData.SkillValue > 0) GameBuff.Create(GameStatusEffectType.SpBonusRound, SkillData.SkillValue, SkillData.SkillTarget, Owner, unit, this, 0, false, true, false);
			}
			else if (SkillData.type == EmblemEffectType.EBLEM_SP_TURN)
			{
				if (SkillData.SkillValue > 0) GameBuff.Create(GameStatusEffectType.SpBonusTurn, SkillData.SkillValue, SkillData.SkillTarget, Owner, unit, this, 0, false, true, false);
			}
		}

		yield break;
	}
}
