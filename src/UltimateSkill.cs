/*
 * Runs an area ultimate skill and tracks the units it touches. OnExecute clears the contact list,
 * zeroes the owner's SP, places the skill and its effect at the owner's center, and registers it
 * with SkillManager. UpdateTime is advanced by fixedDeltaTime. It ends the active phase after
 * attackTime and unregisters the skill after totalTime. OnSkillCollision hits each enemy at most
 * once during a short window and records every unit touched in that window. CheckSecondaryEffect
 * later applies the configured secondary effect to each recorded unit, based on its relation to
 * the owner. SkillData must be set before execution, because its setter copies the ids, effect
 * name and attack ratio.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UltimateSkill : Skill
{
	public string fxName;
	public bool onActiveSkill;
	public float skillTimer;
	[SerializeField]
	protected ExUltimateSkill skillData;
	[SerializeField]
	private List<Unit> contactList = new List<Unit>();

	public List<Unit> ContactList
	{
		get
		{
			return this.contactList;
		}
	}

	public ExUltimateSkill SkillData
	{
		get
		{
			return this.skillData;
		}
		set
		{
			this.skillData = value;
			// The setter reads the new value at once, so it must not be null.
			this.Uid = this.skillData.Uid;
			this.Id = this.skillData.Id;
			this.fxName = this.skillData.fx;
			this.SkillValue = this.skillData.attackRatioValue;
		}
	}

	protected override void OnFinalize()
	{
		SkillManager.RemoveUltimateSkill(this);
	}

	public override IEnumerator OnExecute()
	{
		this.ContactList.Clear();
		this.onActiveSkill = true;
		this.skillTimer = 0f;
		// ConsumeCost sets SP to 0 before its first yield. Unity runs a coroutine up to that point
		// inside StartCoroutine, so SP is already zero on the next line.
		base.StartCoroutine(this.ConsumeCost());
		base.transform.position = new Vector3(this.Owner.CenterPosition.x, this.Owner.CenterPosition.y, 0f);
		Singleton<FXManager>.Instance.ActivateFX(this.fxName, new Vector3(this.Owner.CenterPosition.x, this.Owner.CenterPosition.y, 0f), true);
		SkillManager.AddUltimateSkill(this);
		yield break;
	}

	public void UpdateTime()
	{
		if (this.onActiveSkill)
		{
			// Phase one ends once the timer passes attackTime: the flag drops and a big camera
			// shake plays. Phase two waits for totalTime, then removes the skill. The increment
			// comes after the checks. With a 0.02 step and attackTime 0.5, the flag drops on the
			// call that reads about 0.52.
			if (this.skillTimer > this.skillData.attackTime)
			{
				this.onActiveSkill = false;
				CameraExtension.ShakeBig(2f);
			}
		}
		else if (this.skillTimer > this.skillData.totalTime)
		{
			SkillManager.RemoveUltimateSkill(this);
		}
		this.skillTimer += Time.fixedDeltaTime;
	}

	public override float GetSize()
	{
		return this.skillData.size;
	}

	public override SkillScopeType GetScopeType()
	{
		return this.skillData.scopeType;
	}

	public override float GetAttackRatio()
	{
		return this.skillData.attackRatioValue;
	}

	public override int GetMultiHitCount()
	{
		return this.skillData.multiHitNum;
	}

	public override float GetMultiHitTime()
	{
		return this.skillData.multiHitTime;
	}

	private IEnumerator ConsumeCost()
	{
        Owner.User.SP = 0;
        yield return null;
	}

	public void OnSkillCollision(Unit unit)
	{
		// A unit already in the list is ignored, even after it has only been recorded and not hit.
		if (this.ContactList.Contains(unit))
		{
			return;
		}
		// Contacts count only once attackTime has elapsed and before UpdateTime clears
		// onActiveSkill. UpdateTime does that on its first call after the timer exceeds
		// attackTime, so the window lasts about one fixed step.
		if (this.onActiveSkill && this.skillTimer >= this.SkillData.attackTime)
		{
			if (Unit.IsRelation(this.Owner, unit, Unit.Relation.ENEMY))
			{
				// Damage runs as a coroutine on this component. Knockback uses the skill's
				// direction type, with speed and distance converted from user meters to game
				// meters.
				base.StartCoroutine(this.Owner.SkillAttack(unit, this));
				Vector3 knockbackDirection = Skill.GetKnockbackDirection(this.Owner, unit, this.skillData.knockbackDirectionType);
				unit.Impulse(knockbackDirection, GameMeterData.UserMeterToGameMeter(this.skillData.SkillInfo.knockbackSpeed), GameMeterData.UserMeterToGameMeter(this.skillData.SkillInfo.knockbackDistance), this.Owner);
			}
			// Units that are not enemies are also recorded, so team or self effects can reach them
			// in CheckSecondaryEffect.
			this.ContactList.Add(unit);
		}
	}

	public IEnumerator CheckSecondaryEffect()
	{
		int turn = 5;
		// The effect lasts SecondaryEffectTurn + 1 turns, so a configured 3 gives 4. A configured
		// value of 0 or less falls back to 5, or to 2 for BARRIER.
		turn = this.SkillData.SkillInfo.SecondaryEffectTurn + 1;
		if (turn <= 1)
		{
			turn = 5;
			if (this.SkillData.SkillInfo.secondaryEffectType == SkillSecondaryEffect.BARRIER)
			{
				turn = 2;
			}
		}
		int i = 0;
		while (i < this.ContactList.Count)
		{
			Unit unit = this.ContactList[i];
			// Every branch also requires SecondaryEffectValue above zero. A unit that fails the
			// relation test is skipped without error.
			if (this.SkillData.SkillInfo.secondaryEffectType != SkillSecondaryEffect.NONE)
			{
				if (this.SkillData.SkillInfo.secondaryEffectType == SkillSecondaryEffect.HP_RECOVERY)
				{
					if (Unit.IsRelation(this.Owner, unit, Unit.Relation.ENEMY_OR_TEAM) && this.SkillData.SecondaryEffectValue > 0f)
					{
						unit.RecoveryHPPercent(this.Owner, this.SkillData.SecondaryEffectValue, 0f);
					}
				}
				else if (this.SkillData.SkillInfo.secondaryEffectType == SkillSecondaryEffect.SP_RECOVERY)
				{
					// SP goes only to team units that are users, through their User component.
					if (Unit.IsRelation(this.Owner, unit, Unit.Relation.TEAM) && unit.IsUser && this.SkillData.SecondaryEffectValue > 0f)
					{
						unit.User.RecoverySP(this.SkillData.SecondaryEffectValue);
					}
				}
				else if (this.SkillData.SkillInfo.secondaryEffectType == SkillSecondaryEffect.MOVE_RECOVERY)
				{
					// Only the owner (relation ME) is sent running in its current direction. The
					// distance is SecondaryEffectValue converted to game meters.
					if (Unit.IsRelation(this.Owner, unit, Unit.Relation.ME) && this.SkillData.SecondaryEffectValue > 0f)
					{
						unit.Shoot(unit.Direction, GameMeterData.UserMeterToGameMeter(this.SkillData.SecondaryEffectValue), unit.MovementSpeed.MeterGame);
						unit.AnimationControl.PlayRun();
					}
				}
				else if (this.SkillData.SkillInfo.secondaryEffectType == SkillSecondaryEffect.FAINTING)
				{
					if (Unit.IsRelation(this.Owner, unit, Unit.Relation.ENEMY) && this.SkillData.SecondaryEffectValue > 0f)
					{
						// Fainting adds turns only to mobs; other enemies receive nothing.
						if (unit.IsMob)
						{
							unit.Mob.AddTurn(this.SkillData.SecondaryEffectValue);
							unit.FXControl.ShowFX(UnitFXControl.UnitFXType.FX_FAINTING);
						}
					}
				}
				else if (this.SkillData.SkillInfo.secondaryEffectType != SkillSecondaryEffect.SILENCE)
				{
					// SILENCE falls past this block with no effect. Each type checked below
					// creates a GameBuff or moves the owner.
					if (this.SkillData.SkillInfo.secondaryEffectType == SkillSecondaryEffect.WOUND)
					{
						if (Unit.IsRelation(this.Owner, unit, Unit.Relation.ENEMY) && this.SkillData.SecondaryEffectValue > 0f)
						{
							// Wound and poison pass false as the eighth argument to
							// GameBuff.Create. The branches from ATTACK_UP on pass true, and the
							// last two flags are true in every call.
							GameBuff.Create(GameStatusEffectType.Wound, this.SkillData.SecondaryEffectValue, 0, this.Owner, unit, this, turn, false, true, true);
						}
					}
					else if (this.SkillData.SkillInfo.secondaryEffectType == SkillSecondaryEffect.POISONING)
					{
						if (Unit.IsRelation(this.Owner, unit, Unit.Relation.ENEMY) && this.SkillData.SecondaryEffectValue > 0f)
						{
							GameBuff.Create(GameStatusEffectType.Poison, this.SkillData.SecondaryEffectValue, 0, this.Owner, unit, this, turn, false, true, true);
						}
					}
					else if (this.SkillData.SkillInfo.secondaryEffectType == SkillSecondaryEffect.ATTACK_UP)
					{
						if (Unit.IsRelation(this.Owner, unit, Unit.Relation.ENEMY_OR_TEAM) && this.SkillData.SecondaryEffectValue > 0f)
						{
							GameBuff.Create(GameStatusEffectType.AttackUp, this.SkillData.SecondaryEffectValue, 0, this.Owner, unit, this, turn, true, true, true);
						}
					}
					else if (this.SkillData.SkillInfo.secondaryEffectType == SkillSecondaryEffect.ATTACK_DOWN)
					{
						if (Unit.IsRelation(this.Owner, unit, Unit.Relation.ENEMY) && this.SkillData.SecondaryEffectValue > 0f)
						{
							GameBuff.Create(GameStatusEffectType.AttackDown, this.SkillData.SecondaryEffectValue, 0, this.Owner, unit, this, turn, true, true, true);
						}
					}
					else if (this.SkillData.SkillInfo.secondaryEffectType == SkillSecondaryEffect.MOVE_UP)
					{
						if (Unit.IsRelation(this.Owner, unit, Unit.Relation.ENEMY_OR_TEAM) && this.SkillData.SecondaryEffectValue > 0f)
						{
							GameBuff.Create(GameStatusEffectType.MoveUp, this.SkillData.SecondaryEffectValue, 0, this.Owner, unit, this, turn, true, true, true);
						}
					}
					else if (this.SkillData.SkillInfo.secondaryEffectType == SkillSecondaryEffect.MOVE_DOWN)
					{
						if (Unit.IsRelation(this.Owner, unit, Unit.Relation.ENEMY) && this.SkillData.SecondaryEffectValue > 0f)
						{
							GameBuff.Create(GameStatusEffectType.MoveDown, this.SkillData.SecondaryEffectValue, 0, this.Owner, unit, this, turn, true, true, true);
						}
					}
					else if (this.SkillData.SkillInfo.secondaryEffectType == SkillSecondaryEffect.BARRIER)
					{
						if (Unit.IsRelation(this.Owner, unit, Unit.Relation.ENEMY_OR_TEAM) && this.SkillData.SecondaryEffectValue > 0f)
						{
							GameBuff.Create(GameStatusEffectType.Barrier, this.SkillData.SecondaryEffectValue, 0, this.Owner, unit, this, turn, true, true, true);
						}
					}
					else if (this.SkillData.SkillInfo.secondaryEffectType == SkillSecondaryEffect.BARRIER_SHOT)
					{
						if (Unit.IsRelation(this.Owner, unit, Unit.Relation.ENEMY_OR_TEAM) && this.SkillData.SecondaryEffectValue > 0f)
						{
							GameBuff.Create(GameStatusEffectType.BarrierShot, this.SkillData.SecondaryEffectValue, 0, this.Owner, unit, this, turn, true, true, true);
						}
					}
					else if (this.SkillData.SkillInfo.secondaryEffectType == SkillSecondaryEffect.BARRIER_SKILL)
					{
						if (Unit.IsRelation(this.Owner, unit, Unit.Relation.ENEMY_OR_TEAM) && this.SkillData.SecondaryEffectValue > 0f)
						{
							GameBuff.Create(GameStatusEffectType.BarrierSkill, this.SkillData.SecondaryEffectValue, 0, this.Owner, unit, this, turn, true, true, true);
						}
					}
					else if (this.SkillData.SkillInfo.secondaryEffectType == SkillSecondaryEffect.MOVE_N_REFLECTION)
					{
						if (Unit.IsRelation(this.Owner, unit, Unit.Relation.ME) && this.SkillData.SecondaryEffectValue > 0f)
						{
							unit.Shoot(unit.Direction, GameMeterData.UserMeterToGameMeter(this.SkillData.SecondaryEffectValue), unit.MovementSpeed.MeterGame);
							unit.AnimationControl.PlayRun();
							// Each move variant also sets the owner's attackType after starting
							// the run: REFLECTION here, PUSH and PENETRATION below.
							unit.attackType = AttackType.REFLECTION;
						}
					}
					else if (this.SkillData.SkillInfo.secondaryEffectType == SkillSecondaryEffect.MOVE_N_PUSH)
					{
						if (Unit.IsRelation(this.Owner, unit, Unit.Relation.ME) && this.SkillData.SecondaryEffectValue > 0f)
						{
							unit.Shoot(unit.Direction, GameMeterData.UserMeterToGameMeter(this.SkillData.SecondaryEffectValue), unit.MovementSpeed.MeterGame);
							unit.AnimationControl.PlayRun();
							unit.attackType = AttackType.PUSH;
						}
					}
					else if (this.SkillData.SkillInfo.secondaryEffectType == SkillSecondaryEffect.MOVE_N_PENETRATION && Unit.IsRelation(this.Owner, unit, Unit.Relation.ME) && this.SkillData.SecondaryEffectValue > 0f)
					{
						unit.Shoot(unit.Direction, GameMeterData.UserMeterToGameMeter(this.SkillData.SecondaryEffectValue), unit.MovementSpeed.MeterGame);
						unit.AnimationControl.PlayRun();
						unit.attackType = AttackType.PENETRATION;
					}
				}
			}
			i++;
		}
		// All effects are applied in the single step before this yield, so the coroutine finishes
		// on its first MoveNext.
		yield break;
	}
}
