/*
 * Applies a mob's passive ability when executed. Assigning SkillData copies the record's Uid, Id,
 * name and description into the base Skill, and OnExecute runs at most one branch chosen by the
 * record's type; a type with no branch does nothing. Most branches create a buff on the owner
 * through GameBuff.Create with a turn count of 0. The gravity branch spawns a field object under
 * the owner instead.
 */
using UnityEngine;
using System.Collections;

public class MobAbilitySkill : Skill 
{
	[SerializeField] private ExMobAbilitySkill skillData;

	#region PROPERTIES
	public ExMobAbilitySkill SkillData
	{
		get { return skillData; }
		set
		{
			// skillData is replaced before the record is read, so assigning null throws with the
			// field already overwritten.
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
		//	攻撃力UP
		if (skillData.type == MobAbilitySkillType.SK_ATTACK_UP)
		{
			// The attack, HP and move boosts require a positive SkillValue; a value of 0 or less
			// creates nothing.
			if (skillData.SkillValue > 0)
				GameBuff.Create(GameStatusEffectType.AttackUp, SkillData.SkillValue, SkillData.SkillTarget, Owner, Owner, this, 0, false, true);
		}
		//	HP上昇
		else if (skillData.type == MobAbilitySkillType.SK_HP_UP)
		{
			if (skillData.SkillValue > 0)
				GameBuff.Create(GameStatusEffectType.HpUp, SkillData.SkillValue, SkillData.SkillTarget, Owner, Owner, this, 0, false, true);
		}
		//	移動力 UP
		else if (skillData.type == MobAbilitySkillType.SK_MOVE_POWER_UP)
		{
			if (skillData.SkillValue > 0)
				GameBuff.Create(GameStatusEffectType.MoveUp, SkillData.SkillValue, SkillData.SkillTarget, Owner, Owner, this, 0, false, true);
		}
		//	属性別攻撃力 UP
		else if (skillData.type == MobAbilitySkillType.SK_ELEMENT_ATTACK_UP)
		{
			// The element, job, team and anti-skill branches gate on SkillTarget instead, so a
			// positive target with a value of 0 still creates the buff.
			if (skillData.SkillTarget > 0)
				GameBuff.Create(GameStatusEffectType.ElementAttackUp, SkillData.SkillValue,SkillData.SkillTarget, Owner, Owner, this, 0, false, true);
		}
		//	属性別防御力 UP
		else if (skillData.type == MobAbilitySkillType.SK_ELEMENT_DEFENSE_UP)
		{
			if (skillData.SkillTarget > 0)
				GameBuff.Create(GameStatusEffectType.ElementDefenseUp, SkillData.SkillValue, SkillData.SkillTarget, Owner, Owner, this, 0, false, true);
		}
		//	職業別攻撃力 UP
		else if (skillData.type == MobAbilitySkillType.SK_JOB_ATTACK_UP)
		{
			if (skillData.SkillTarget > 0)
				GameBuff.Create(GameStatusEffectType.JobAttackUp, SkillData.SkillValue, SkillData.SkillTarget, Owner, Owner, this, 0, false, true);
		}
		//	職業別防御力 UP
		else if (skillData.type == MobAbilitySkillType.SK_JOB_DEFENSE_UP)
		{
			if (skillData.SkillTarget > 0)
				GameBuff.Create(GameStatusEffectType.JobDefenseUp, SkillData.SkillValue, SkillData.SkillTarget, Owner, Owner, this, 0, false, true);
		}
		//	チーム攻撃ボーナス UP
		else if (skillData.type == MobAbilitySkillType.SK_TEAM_ATTACK_UP)
		{
			if (skillData.SkillTarget > 0)
				GameBuff.Create(GameStatusEffectType.TeamAttackUp, SkillData.SkillValue, SkillData.SkillTarget, Owner, Owner, this, 0, false, true);
		}
		//	チーム防御ボーナス UP
		else if (skillData.type == MobAbilitySkillType.SK_TEAM_DEFENSE_UP)
		{
			if (skillData.SkillTarget > 0)
				GameBuff.Create(GameStatusEffectType.TeamDefenseUp, SkillData.SkillValue, SkillData.SkillTarget, Owner, Owner, this, 0, false, true);
		}
		//	アンチスキル
		else if (skillData.type == MobAbilitySkillType.SK_ANTI_SKILL)
		{
			if (skillData.SkillTarget > 0)
				GameBuff.Create(GameStatusEffectType.AntiSkill, SkillData.SkillValue, SkillData.SkillTarget, Owner, Owner, this, 0, false, true);
		}
		//	グラビティフィールド
		else if (skillData.type == MobAbilitySkillType.SK_GRAVITY_FIELD)
		{
			// The field is created under the owner's body transform and linked back to this skill
			// through OwnerSkill. It is sized from SkillValue and the owner's scale.
			GameObject gameObject	= EntityManager.Create<GravityField>(Owner.BodyTransform);
			GravityField gravityField	= gameObject.GetComponent<GravityField>();
			gravityField.OwnerSkill		= this;
			gravityField.SetSize(skillData.SkillValue, Owner.Scale);
		}
		// SUPER_ARMOUR
		else if (skillData.type == MobAbilitySkillType.SK_SUPER_ARMOUR)
		{
			// Super armour, skill shield and counter pass 0 for both value and target, with no
			// gate.
			GameBuff.Create(GameStatusEffectType.SuperArmour, 0, 0, Owner, Owner, this, 0, false, true);
		}
		//  skill shield
		else if (skillData.type == MobAbilitySkillType.SK_SKILL_SHIELD)
		{
			GameBuff.Create(GameStatusEffectType.SkillShield, 0, 0, Owner, Owner, this, 0, false, true);
		}
		//  skill counter
		else if (skillData.type == MobAbilitySkillType.SK_COUNTER_ATTACK)
		{
			GameBuff.Create(GameStatusEffectType.Counter, 0, 0, Owner, Owner, this, 0, false, true);
		}
		//  skill Berserk
		else if (skillData.type == MobAbilitySkillType.SK_BERSERK)
		{
			// Berserk forwards the record's value and target with no gate.
			GameBuff.Create(GameStatusEffectType.Berserk, skillData.SkillValue, skillData.SkillTarget, Owner, Owner, this, 0, false, true);
		}

		// Everything runs before this line; the coroutine finishes on its first step.
		yield break;
	}
}
