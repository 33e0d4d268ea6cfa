/*
 * Represents one battle participant, on either the user side or the mob side, and drives its
 * stats, HP, buffs, movement, attacks and effects. Stats are layered: state1 holds base values
 * from the Default* setters, state2 is rebuilt from buffList, and state3 = state1 + state2 is what
 * every bonus getter and HPMax read. ComputeFianlState must therefore run after any buff or base
 * change before state3 reflects it. Every user-side unit shares one static HP pool, while each mob
 * keeps its own hp and mirrors it to Mob. A launch (Shoot or Impulse) sets direction, speed and
 * distance, and a collision starts the chain SlingShotAttack → damage callback → AttackContinuous
 * → target.Hurt → MinusHP.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using FrigLib;
using Holoville.HOTween;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Unit : Entity
{
	/// <summary>
	/// Created lazily by ShowTextThinking and null while hidden; the null check is what keeps
	/// repeated calls from spawning a second instance.
	/// </summary>
	private GameObject textThinking;

	/// <summary>
	/// Per-turn counters. They are reset in Ready, filled through RecordMultiKill in HurtWithDelay,
	/// and read in CheckBuffStateMyTurnExit.
	/// </summary>
	public UnitFeedbackData feedbackData = new UnitFeedbackData();

	/// <summary>
	/// Integer store behind GetData and SetData. ComputeFianlState writes the "IB_ATTACK_DAMAGE"
	/// entry here.
	/// </summary>
	public Dictionary<string, ObscuredInt> iDataDic = new Dictionary<string, ObscuredInt>();

	/// <summary>
	/// Each FXData handle below is null while its effect is not shown. The Show* method creates the
	/// effect only when the handle is null, and Hide* deactivates it, hands it back through
	/// AddDisabledFXData and clears the handle.
	/// </summary>
	private FXData fxAttackReadyStandard;

	private FXData fxAttackReadySkill;

	private FXData fxTargetCircle;

	/// <summary>
	/// Assigned only in Start, and only for user units.
	/// </summary>
	private FXData fxAreaPosition;

	private FXData fxBerserk;

	/// <summary>
	/// Base stats. DefaultHPMax and the Default*UserMeter setters write here.
	/// </summary>
	[SerializeField]
	public UnitState state1 = new UnitState();

	/// <summary>
	/// Scratch layer that ComputeFianlState resets and refills by applying each buff in buffList.
	/// </summary>
	[SerializeField]
	public UnitState state2 = new UnitState();

	/// <summary>
	/// Effective stats, reassigned to state1 + state2 by ComputeFianlState. Until that runs, it
	/// still holds the values from before the last buff or base change.
	/// </summary>
	[SerializeField]
	public UnitState state3 = new UnitState();

	public List<GameBuff> buffSkills = new List<GameBuff>();

	[SerializeField]
	private Unit.Type unitType;

	[SerializeField]
	private long uid;

	[SerializeField]
	private int id;

	[SerializeField]
	private int personId;

	[SerializeField]
	private int teamId;

	[SerializeField]
	private CharacterGrade grade;

	[SerializeField]
	private CharacterJob job;

	[SerializeField]
	private CharacterElement element;

	[SerializeField]
	private CharacterSex sex;

	private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt level;

	private string unitName;

	[SerializeField]
	private int multiHitNum;

	[SerializeField]
	private float multiHitTime;

	/// <summary>
	/// Used only by mob units; user units read and write the static userHP instead.
	/// </summary>
	[SerializeField]
	private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt hp;

	/// <summary>
	/// Shared by every user-side unit, so HP on any user unit returns this same value.
	/// </summary>
	private static CodeStage.AntiCheat.ObscuredTypes.ObscuredInt userHP;

	public static ObscuredInt userMaxHp;

	[SerializeField]
	private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt defaultHPMax;

	[SerializeField]
	private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt attackDamage;

	[SerializeField]
	private bool isInsideShield;

	/// <summary>
	/// Active buffs in the order they were added, and ComputeFianlState applies them to state2 in
	/// that order. AddBuff can add the same instance more than once when isRefresh is true.
	/// </summary>
	public List<GameBuff> buffList;

	/// <summary>
	/// Effective movement values, recomputed in ComputeFianlState. Shoot launches with their
	/// MeterGame values.
	/// </summary>
	[SerializeField]
	private GameMeterData movementDistance = new GameMeterData();

	[SerializeField]
	private GameMeterData movementSpeed = new GameMeterData();

	[SerializeField]
	private float defaultMovemnetDistanceUserMeter;

	[SerializeField]
	private float defaultMovemnetSpeedUserMeter;

	[SerializeField]
	private float defaultKnockbackDistanceUserMeter;

	[SerializeField]
	private float defaultKnockbackSpeedUserMeter;

	private int orderNo;

	private bool attacker;

	private bool sleep;

	private bool alive = true;

	private bool move;

	[SerializeField]
	private bool breaking;

	/// <summary>
	/// Set by Shoot and Impulse to -3 × the launch speed, and applied by UpdateUnit once the
	/// remaining distance is 2 or less. For example, a launch speed of 10 gives -30 per second.
	/// </summary>
	public float breakAcceleratoion;

	[SerializeField]
	private float currentMoveSpeed;

	[SerializeField]
	private AttackType _attackType;

	public AttackType baseAttackType;

	public bool ignoreKnockback;

	public bool isSeige;

	public Vector3 direction = Vector3.zero;

	/// <summary>
	/// The previous value moves to preLookAtDirection whenever LookAtDirection is set.
	/// </summary>
	[SerializeField]
	private Vector3 lookAtDirection = new Vector3(1f, -1f);

	public Vector3 preLookAtDirection = new Vector3(1f, -1f);

	/// <summary>
	/// Remaining travel budget. UpdateUnit subtracts each step's length from it, so it can drop
	/// below zero while the unit decelerates.
	/// </summary>
	public float currentMoveDistance;

	/// <summary>
	/// Cleared at the start of every Update, so it only holds ids added during the current frame.
	/// </summary>
	private List<int> collisionIdList = new List<int>();

	private List<Unit> contactList = new List<Unit>();

	/// <summary>
	/// Set by the attackType setter from the game settings for the reflection, push and penetration
	/// types.
	/// </summary>
	public float hitCountBonus;

	/// <summary>
	/// Hit counters, cleared in both Ready and ResetCo; beShotCountCorner counts only slingshot
	/// hits from an attacker that was already braking.
	/// </summary>
	public int beShotCount;

	public int beShotCountCorner;

	public int collisionWallCount;

	public bool collisionWall;

	/// <summary>
	/// Incremented while an AttackContinuous coroutine runs and decremented when it finishes, so a
	/// nonzero value means hits are still being delivered.
	/// </summary>
	public int currentAttackCount;

	public UserCharacter userCharacter;

	public Unit NextUnit;

	public ExCharacterResourceData resourceData;

	public bool EnableDeadFX
	{
		get;
		set;
	}

	/// <summary>
	/// Relation is a bit set, so each flag is tested on its own. TEAM requires the same type but a
	/// different unit, and ME requires the same unit. For example, ENEMY_OR_TEAM (6) with two
	/// distinct user units matches through TEAM, while TEAM_ALL (3) with a unit and itself matches
	/// through ME.
	/// </summary>
	public static bool IsRelation(Unit a, Unit b, Relation relation)
	{
		if ((relation & Relation.ENEMY) != 0 && a.UnitType != b.UnitType)
		{
			return true;
		}
		if ((relation & Relation.TEAM) != 0 && a.UnitType == b.UnitType && a != b)
		{
			return true;
		}
		if ((relation & Relation.ME) != 0 && a == b)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Only two types exist, so this equals the TEAM flag test: same side, but never a unit paired
	/// with itself.
	/// </summary>
	public static bool IsFriendlyRelationship(Unit unitA, Unit unitB)
	{
		return unitA != unitB && ((unitA.IsUser && unitB.IsUser) || (unitA.IsMob && unitB.IsMob));
	}

	/// <summary>
	/// True when the two units are on opposite sides. A unit is never its own enemy, because its
	/// type always matches itself.
	/// </summary>
	public static bool IsEnemyRelationship(Unit unitA, Unit unitB)
	{
		return (unitA.IsUser && unitB.IsMob) || (unitA.IsMob && unitB.IsUser);
	}

	/// <summary>
	/// Sets FollowUnit's target on the instantiated object so that it tracks this unit.
	/// </summary>
	public void ShowTextThinking()
	{
		if (textThinking == null)
		{
			textThinking = ResourceHelper.Instantiate("Game/TextThinking");
			FollowUnit followUnit = textThinking.GetComponent<FollowUnit>();
			followUnit.TargetUnit = this;
		}
	}

	/// <summary>
	/// Destroys the object instead of pooling it, so the next Show instantiates a new one.
	/// </summary>
	public void HideTextThinking()
	{
		if (textThinking != null)
		{
			UnityEngine.Object.Destroy(textThinking);
			textThinking = null;
		}
	}

	/// <summary>
	/// Parenting the effect to BodyTransform makes it move with the unit's body. This one spawns at
	/// CenterPosition, while the skill, target-circle and berserk effects spawn at BottomPosition.
	/// </summary>
	public void ShowFXReadyStandard()
	{
		if (fxAttackReadyStandard == null)
		{
			fxAttackReadyStandard = Singleton<FXManager>.Instance.ActivateFX("ef_attack_ready_standard", CenterPosition, true);
			fxAttackReadyStandard.transform.parent = BodyTransform;
		}
	}

	public void HideFXReadyStandard()
	{
		if (fxAttackReadyStandard != null)
		{
			fxAttackReadyStandard.SetActive(false);
			Singleton<FXManager>.Instance.AddDisabledFXData(fxAttackReadyStandard);
			fxAttackReadyStandard = null;
		}
	}

	/// <summary>
	/// fxAreaPosition is assigned only in Start for user units, so this needs a user unit that has
	/// already run Start.
	/// </summary>
	public void SetActiveFXAreaPosition(bool value)
	{
		fxAreaPosition.SetActive(value);
	}

	public void ShowFXReadySkill()
	{
		if (fxAttackReadySkill == null)
		{
			fxAttackReadySkill = Singleton<FXManager>.Instance.ActivateFX("ef_attack_ready_skill", BottomPosition, true);
			fxAttackReadySkill.transform.parent = BodyTransform;
		}
	}

	public void HideFXReadySkill()
	{
		if (fxAttackReadySkill != null)
		{
			fxAttackReadySkill.SetActive(false);
			Singleton<FXManager>.Instance.AddDisabledFXData(fxAttackReadySkill);
			fxAttackReadySkill = null;
		}
	}

	public void ShowFXTargetCircle()
	{
		if (fxTargetCircle == null)
		{
			fxTargetCircle = Singleton<FXManager>.Instance.ActivateFX("ef_target_circle", BottomPosition, true);
			fxTargetCircle.transform.parent = BodyTransform;
		}
	}

	public void HideFXTargetCircle()
	{
		if (fxTargetCircle != null)
		{
			fxTargetCircle.SetActive(false);
			Singleton<FXManager>.Instance.AddDisabledFXData(fxTargetCircle);
			fxTargetCircle = null;
		}
	}

	public void ShowFXBerserk()
	{
		if (fxBerserk == null)
		{
			fxBerserk = Singleton<FXManager>.Instance.ActivateFX("ef_rage_boss", BottomPosition, true);
			fxBerserk.transform.parent = BodyTransform;
		}
	}

	public void HideFXBerserk()
	{
		if (fxBerserk != null)
		{
			fxBerserk.SetActive(false);
			Singleton<FXManager>.Instance.AddDisabledFXData(fxBerserk);
			fxBerserk = null;
		}
	}

	/// <summary>
	/// Maps a status type to its unit FX. Reverse shows two parts, and any type not listed shows
	/// nothing.
	/// </summary>
	public void ShowFX(GameStatusEffectType type)
	{
		if (type == GameStatusEffectType.AttackUp)
		{
			FXControl.ShowFX(UnitFXControl.UnitFXType.FX_ATTACK_UP);
		}
		if (type == GameStatusEffectType.AttackDown)
		{
			FXControl.ShowFX(UnitFXControl.UnitFXType.FX_ATTACK_DOWN);
		}
		if (type == GameStatusEffectType.Wound)
		{
			FXControl.ShowFX(UnitFXControl.UnitFXType.FX_WOUND);
		}
		if (type == GameStatusEffectType.Poison)
		{
			FXControl.ShowFX(UnitFXControl.UnitFXType.FX_POISON);
		}
		if (type == GameStatusEffectType.MoveUp)
		{
			FXControl.ShowFX(UnitFXControl.UnitFXType.FX_MOVE_UP);
		}
		if (type == GameStatusEffectType.MoveDown)
		{
			FXControl.ShowFX(UnitFXControl.UnitFXType.FX_MOVE_DOWN);
		}
		if (type == GameStatusEffectType.Silence)
		{
			FXControl.ShowFX(UnitFXControl.UnitFXType.FX_SILENCE);
		}
		if (type == GameStatusEffectType.SuperArmour)
		{
			FXControl.ShowFX(UnitFXControl.UnitFXType.FX_SUPER_ARMOUR);
		}
		if (type == GameStatusEffectType.SkillShield)
		{
			FXControl.ShowFX(UnitFXControl.UnitFXType.FX_SKILL_SHIELD);
		}
		if (type == GameStatusEffectType.Barrier)
		{
			FXControl.ShowFX(UnitFXControl.UnitFXType.FX_BARRIER);
		}
		if (type == GameStatusEffectType.Reverse)
		{
			FXControl.ShowFX(UnitFXControl.UnitFXType.FX_REVERS_1);
			FXControl.ShowFX(UnitFXControl.UnitFXType.FX_REVERS_2);
		}
	}

	/// <summary>
	/// Only Reverse is handled here, and only its FX_REVERS_2 part is removed.
	/// </summary>
	public void RemoveFX(GameStatusEffectType type)
	{
		if (type == GameStatusEffectType.Reverse)
		{
			FXControl.RemoveFX(UnitFXControl.UnitFXType.FX_REVERS_2);
		}
	}

	/// <summary>
	/// Coroutine that shows FX for buffs whose owner is an ability, mob-ability or cube skill,
	/// waiting 0.5 s after each one. AddBuff suppresses FX for those owners, so this method shows
	/// them instead. buffList.Count is re-read on every pass, so changes during a wait shift which
	/// entries are visited.
	/// </summary>
	public IEnumerator ShowAbilitySkillFX()
	{
		int i = 0;
		while (i < buffList.Count)
		{
			GameBuff buff = buffList[i];
			if (buff.OwnerSkill != null && (buff.OwnerSkill is AbilitySkill || buff.OwnerSkill is MobAbilitySkill || buff.OwnerSkill is CubeSkill))
			{
				ShowFX(buff.Type);
				yield return new WaitForSeconds(0.5f);
			}
			i++;
		}
	}

	/// <summary>
	/// Shows the knockback-immune FX only when ignoreKnockback is set. Impulse calls this when an
	/// enemy's push is blocked.
	/// </summary>
	public void OnIgnoreNockback()
	{
		if (ignoreKnockback)
		{
			FXControl.ShowFX(UnitFXControl.UnitFXType.FX_IGNORE_KNOCKBACK);
		}
	}

	public void OnSeige()
	{
		if (isSeige)
		{
			FXControl.ShowFX(UnitFXControl.UnitFXType.FX_SEIGE);
		}
	}

	public Unit.Type UnitType
	{
		get
		{
			return unitType;
		}
		set
		{
			unitType = value;
		}
	}

	public bool IsUser
	{
		get
		{
			return UnitType == Unit.Type.User;
		}
	}

	public bool IsMob
	{
		get
		{
			return UnitType == Unit.Type.Mob;
		}
	}

	public long Uid
	{
		get
		{
			return uid;
		}
		set
		{
			uid = value;
			// Also renames the GameObject after the uid, so the id is visible in the scene
			// hierarchy.
			base.gameObject.name = "Unit " + uid;
		}
	}

	public long UserOid
	{
		get;
		set;
	}

	public long OwnerUserOid
	{
		get;
		set;
	}

	public int Id
	{
		get
		{
			return id;
		}
		set
		{
			id = value;
		}
	}

	public int PersonId
	{
		get
		{
			return personId;
		}
		set
		{
			personId = value;
		}
	}

	public int TeamId
	{
		get
		{
			return teamId;
		}
		set
		{
			teamId = value;
		}
	}

	public CharacterGrade Grade
	{
		get
		{
			return grade;
		}
		set
		{
			grade = value;
		}
	}

	public CharacterJob Job
	{
		get
		{
			return job;
		}
		set
		{
			job = value;
		}
	}

	public CharacterElement Element
	{
		get
		{
			return element;
		}
		set
		{
			element = value;
		}
	}

	public CharacterSex Sex
	{
		get
		{
			return sex;
		}
		set
		{
			sex = value;
		}
	}

	public int Level
	{
		get
		{
			return level;
		}
		set
		{
			level = value;
		}
	}

	public string UnitName
	{
		get
		{
			return unitName;
		}
		set
		{
			unitName = value;
		}
	}

	public int MultiHitNum
	{
		get
		{
			return multiHitNum;
		}
		set
		{
			multiHitNum = value;
		}
	}

	public float MultiHitTime
	{
		get
		{
			return multiHitTime;
		}
		set
		{
			multiHitTime = value;
		}
	}

	/// <summary>
	/// User units return the shared static pool; mobs return their own hp.
	/// </summary>
	public int HP
	{
		get
		{
			return IsUser ? userHP : hp;
		}
	}

	/// <summary>
	/// Compares only the static user values, whatever this unit's type is.
	/// </summary>
	public bool IsFullHP
	{
		get
		{
			return userHP >= userMaxHp;
		}
	}

	public static int UserHP
	{
		get
		{
			return userHP;
		}
		// Broadcasts OnChangeHP to IUserStatusEventHandler listeners only when the value actually
		// changes, so assigning the current value sends nothing.
		set
		{
			int oldValue = userHP;
			userHP = value;
			if (oldValue != userHP)
			{
				BroadcastSystem.Execute(null, delegate(IUserStatusEventHandler x, BaseEventData y)
				{
					x.OnChangeHP(userHP);
				});
			}
		}
	}

	public static int UserMaxHP
	{
		get
		{
			return userMaxHp;
		}
		set
		{
			userMaxHp = value;
		}
	}

	/// <summary>
	/// For users, only the lower bound is clamped (0..int.MaxValue), so this can set HP above
	/// UserMaxHP, unlike PlusHP and MinusHP. For mobs it clamps to HPMax, mirrors the value to Mob,
	/// and sets Sleep at zero. Sleep's setter switches the dead animation, and a boss broadcasts
	/// the new HP when it changes.
	/// </summary>
	public void SetHP(int value)
	{
		if (IsUser)
		{
			UserHP = Mathf.Clamp(value, 0, int.MaxValue);
		}
		if (IsMob)
		{
			int oldValue = hp;
			hp = Mathf.Clamp(value, 0, HPMax);
			Mob.SetHP(hp);
			Sleep = ((hp > 0) ? false : true);
			if (Mob.IsBoss && oldValue != hp)
			{
				BroadcastSystem.Execute(null, delegate(IGameEventHandler x2, BaseEventData y)
				{
					x2.OnChangeBossUnitHP(this, hp);
				});
			}
		}
	}

	/// <summary>
	/// Same as SetHP, but adds the value and clamps users to UserMaxHP. For example, a mob with 80
	/// hp and HPMax 100 given +50 ends at 100.
	/// </summary>
	public void PlusHP(int value)
	{
		if (IsUser)
		{
			UserHP = Mathf.Clamp(UserHP + value, 0, UserMaxHP);
		}
		if (IsMob)
		{
			int oldValue = hp;
			hp = Mathf.Clamp(hp + value, 0, HPMax);
			Mob.SetHP(hp);
			Sleep = ((hp > 0) ? false : true);
			if (Mob.IsBoss && oldValue != hp)
			{
				BroadcastSystem.Execute(null, delegate(IGameEventHandler x2, BaseEventData y)
				{
					x2.OnChangeBossUnitHP(this, hp);
				});
			}
		}
	}

	/// <summary>
	/// For example, a mob with 30 hp losing 50 clamps to 0, which sets Sleep to true. A negative
	/// value heals, still capped at the maximum.
	/// </summary>
	public void MinusHP(int value)
	{
		if (IsUser)
		{
			UserHP = Mathf.Clamp(UserHP - value, 0, UserMaxHP);
		}
		if (IsMob)
		{
			int oldValue = hp;
			hp = Mathf.Clamp(hp - value, 0, HPMax);
			Mob.SetHP(hp);
			Sleep = ((hp > 0) ? false : true);
			if (Mob.IsBoss && oldValue != hp)
			{
				BroadcastSystem.Execute(null, delegate(IGameEventHandler x2, BaseEventData y)
				{
					x2.OnChangeBossUnitHP(this, hp);
				});
			}
		}
	}

	/// <summary>
	/// Also seeds state1.hpMax, but HPMax reads state3, so the new maximum takes effect only after
	/// ComputeFianlState runs.
	/// </summary>
	public int DefaultHPMax
	{
		get
		{
			return defaultHPMax;
		}
		set
		{
			defaultHPMax = value;
			state1.hpMax = value;
		}
	}

	/// <summary>
	/// Passes the value to the callback right away, then yields one frame.
	/// </summary>
	public IEnumerator GetAttackDamage(Action<int> callback)
	{
		callback(attackDamage);
		yield return null;
	}

	public bool EnableActiveSkill
	{
		get;
		set;
	}

	public bool IsUltimateSkillOn
	{
		get;
		set;
	}

	public bool IsInsideShield
	{
		get
		{
			return isInsideShield;
		}
		set
		{
			isInsideShield = value;
		}
	}

	public bool IsChicken
	{
		get
		{
			return state3.GetCondition(UnitState.Condition.Chicken);
		}
	}

	/// <summary>
	/// Reading a missing key inserts it with 0, so every GetData call leaves an entry behind.
	/// </summary>
	public int GetData(string key)
	{
		if (!iDataDic.ContainsKey(key))
		{
			iDataDic.Add(key, 0);
		}
		return iDataDic[key];
	}

	/// <summary>
	/// Adds the key or overwrites its value.
	/// </summary>
	public void SetData(string key, int value, UnityEngine.Object context = null)
	{
		iDataDic[key] = value;
	}

	/// <summary>
	/// These write-only setters store the base value and copy it into state1. Like DefaultHPMax,
	/// they show up in effective stats only after ComputeFianlState.
	/// </summary>
	public float DefaultMovementDistanceUserMeter
	{
		set
		{
			defaultMovemnetDistanceUserMeter = value;
			state1.movementDistance.MeterUser = value;
		}
	}

	public float DefaultMovemnetSpeedUserMeter
	{
		set
		{
			defaultMovemnetSpeedUserMeter = value;
			state1.movementSpeed.MeterUser = value;
		}
	}

	public float DefaultKnockbackDistanceUserMeter
	{
		set
		{
			defaultKnockbackDistanceUserMeter = value;
			state1.KnockbackDistanceUserMeter = value;
		}
	}

	public float DefaultKnockbackSpeedUserMeter
	{
		set
		{
			defaultKnockbackSpeedUserMeter = value;
			state1.KnockbackSpeedUserMeter = value;
		}
	}

	/// <summary>
	/// These bonus getters all read state3, so they return buff-inclusive values as of the last
	/// ComputeFianlState.
	/// </summary>
	public float GetBackAttackBonus()
	{
		return state3.GetBackAttackBonus();
	}

	public float GetHitCountBonus()
	{
		return state3.GetHitCountBonus();
	}

	public float GetFullHPAttackBonus()
	{
		return state3.GetFullHPAttackBonus();
	}

	public float GetJobAttackBonus(CharacterJob job)
	{
		return state3.GetJobAttackBonus(job);
	}

	public float GetJobDefenceBonus(CharacterJob job)
	{
		return state3.GetJobDefenceBonus(job);
	}

	public float GetElementAttackBonus(CharacterElement element)
	{
		return state3.GetElementAttackBonus(element);
	}

	public float GetElementDefenceBonus(CharacterElement element)
	{
		return state3.GetElementDefenceBonus(element);
	}

	public float GetTeamAttackBonus(int teamId)
	{
		return state3.GetTeamAttackBonus(teamId);
	}

	public float GetAttackBonusWithSex(CharacterSex sex)
	{
		return state3.GetAttackBonusWithSex(sex);
	}

	public float GetTeamDefenceBonus(int teamId)
	{
		return state3.GetTeamDefenceBonus(teamId);
	}

	/// <summary>
	/// Base maximum scaled by a percentage, then rounded. For example, hpMax 1000 with hpMaxPercent
	/// 20 gives 1000 × 1.2 = 1200.
	/// </summary>
	public int HPMax
	{
		get
		{
			return Mathf.RoundToInt(state3.hpMax * (1f + state3.hpMaxPercent * 0.01f));
		}
	}

	public GameMeterData MovementDistance
	{
		get
		{
			return movementDistance;
		}
	}

	public GameMeterData MovementSpeed
	{
		get
		{
			return movementSpeed;
		}
	}

	public float KnockbackDistance
	{
		get
		{
			return state3.KnockbackDistance;
		}
	}

	public float KnockbackSpeed
	{
		get
		{
			return state3.KnockbackSpeed;
		}
	}

	/// <summary>
	/// StartCoroutine runs ComputeFianlState synchronously up to its first yield, so state3 and the
	/// derived values are already updated when this returns.
	/// </summary>
	public void ApplyState()
	{
		StartCoroutine(ComputeFianlState());
	}

	/// <summary>
	/// Rebuilds state2 from the buffs, then combines the layers into state3. Attack: attack 100
	/// with bonus 30 and penalty 10 gives 100 × 1.2 = 120, with the int cast truncating. Both
	/// movement values share one multiplier; a power bonus of 20 with no penalty scales speed and
	/// distance by 1.2.
	/// </summary>
	public IEnumerator ComputeFianlState()
	{
		state2.Reset();
		for (int i = 0; i < buffList.Count; i++)
		{
			GameBuff buff = buffList[i];
			buff.Apply(state2);
		}
		state3 = state1 + state2;
		attackDamage = (int)((float)state3.attack * (1f + (float)(state3.attackBonusPercent - state3.attackPenaltyPercent) * 0.01f));
		int damage = (int)((float)state3.attack * (1f + (float)(state3.attackBonusPercent - state3.attackPenaltyPercent) * 0.01f));
		SetData("IB_ATTACK_DAMAGE", damage);
		movementSpeed = state3.movementSpeed * (1f + (float)(state3.movementPowerBonus - state3.movementPowerPenalty) * 0.01f);
		movementDistance = state3.movementDistance * (1f + (float)(state3.movementPowerBonus - state3.movementPowerPenalty) * 0.01f);
		yield return null;
	}

	/// <summary>
	/// With overlay set, this kills existing buffs of the same type that have turn &gt; 0, while
	/// buffs with turn ≤ 0 stay. FindAll returns a separate list, so killing buffs does not disturb
	/// the loop. The new buff is added if absent, or always when isRefresh is true. Stats are then
	/// recomputed and the status icon goes to the user UI or to Mob.
	/// </summary>
	public IEnumerator AddBuff(GameBuff buff, bool overlay, bool showFX, bool isRefresh = true)
	{
		if (overlay)
		{
			List<GameBuff> sameTypeBuffs = buffList.FindAll((GameBuff b) => b.Type == buff.Type);
			int i = 0;
			while (i < sameTypeBuffs.Count)
			{
				if (sameTypeBuffs[i].turn > 0)
				{
					sameTypeBuffs[i].Kill();
				}
				i++;
			}
		}
		if (!buffList.Contains(buff) || isRefresh)
		{
			buffList.Add(buff);
		}
		StartCoroutine(ComputeFianlState());
		if (buff.Type == GameStatusEffectType.Chicken)
		{
			AnimationControl.SetChickenMode(true);
		}
		if (IsUser)
		{
			User.GetUIGameUserStatus().AddGameStatusEffect(buff.Type);
		}
		else
		{
			Mob.AddGameStatusEffect(buff.Type);
		}
		// FX is skipped for buffs owned by emblem, ability, mob-ability or cube skills;
		// ShowAbilitySkillFX covers all of those except emblem buffs.
		if (buff != null && (!(buff.OwnerSkill != null) || (!(buff.OwnerSkill is EmblemSkill) && !(buff.OwnerSkill is AbilitySkill) && !(buff.OwnerSkill is MobAbilitySkill) && !(buff.OwnerSkill is CubeSkill))))
		{
			if (showFX)
			{
				ShowFX(buff.Type);
			}
		}
		yield break;
	}

	/// <summary>
	/// List.Remove drops only the first occurrence, so a buff added twice through isRefresh keeps
	/// one copy in the list.
	/// </summary>
	public IEnumerator RemoveBuff(GameBuff buff)
	{
		buffList.Remove(buff);
		StartCoroutine(ComputeFianlState());
		if (buff.Type == GameStatusEffectType.Chicken)
		{
			AnimationControl.SetChickenMode(false);
		}
		if (IsUser)
		{
			User.GetUIGameUserStatus().RemoveGameStatusEffect(buff.Type);
		}
		else
		{
			Mob.RemoveGameStatusEffect(buff.Type);
		}
		RemoveFX(buff.Type);
		yield break;
	}

	/// <summary>
	/// Walks from the end so the index stays valid if a Kill shrinks the list, then clears whatever
	/// remains. It does not call ComputeFianlState itself.
	/// </summary>
	public IEnumerator ClearBuff()
	{
		int i = buffList.Count - 1;
		while (i >= 0)
		{
			GameBuff buff = buffList[i];
			buff.Kill();
			i--;
		}
		buffList.Clear();
		yield break;
	}

	/// <summary>
	/// Only buffs with turn &gt; 0 count down; turn ≤ 0 means the buff has no turn limit. For
	/// example, a buff with turn 1 drops to 0 and is killed on this call.
	/// </summary>
	public void CheckTurnBuff()
	{
		for (int i = buffList.Count - 1; i >= 0; i--)
		{
			GameBuff gameBuff = buffList[i];
			if (gameBuff.turn > 0)
			{
				gameBuff.turn--;
				if (gameBuff.turn == 0)
				{
					gameBuff.Kill();
				}
			}
		}
	}

	/// <summary>
	/// Applies damage-over-time from state3 with no owner, each amount as a separate DamageHP. For
	/// example, HPMax 1200 with hpDamagePercent 5 deals 60, plus one hit for each positive fixed
	/// entry.
	/// </summary>
	public void CheckBuffState()
	{
		if (state3.hpDamagePercent > 0)
		{
			DamageHPPercent(null, state3.hpDamagePercent);
		}
		for (int i = 0; i < state3.hpDamageFixed.Count; i++)
		{
			if (state3.hpDamageFixed[i] > 0)
			{
				DamageHP(null, state3.hpDamageFixed[i]);
			}
		}
	}

	public void CheckBuffStateRound()
	{
		if (IsUser && state3.spBonusRound > 0)
		{
			User.RecoverySP(state3.spBonusRound);
		}
	}

	public void CheckBuffStateMyTurnEnter()
	{
		if (IsUser && state3.spBonusTurn > 0)
		{
			User.RecoverySP(state3.spBonusTurn);
		}
	}

	/// <summary>
	/// For example, spBonusKill 2 with 3 kills gives 6, and spBonusThreeHit 5 with 7 accumulated
	/// hits gives 5 × (7 / 3) = 10 through integer division. That is 16 SP in total.
	/// </summary>
	public void CheckBuffStateMyTurnExit()
	{
		if (IsUser)
		{
			int bonusSP = 0;
			if (state3.spBonusKill > 0 && feedbackData.KillCount > 0)
			{
				bonusSP += state3.spBonusKill * feedbackData.KillCount;
			}
			if (state3.spBonusThreeHit > 0 && feedbackData.AccumulatedHitCount >= 3)
			{
				bonusSP += state3.spBonusThreeHit * (feedbackData.AccumulatedHitCount / 3);
			}
			if (bonusSP > 0)
			{
				User.RecoverySP(bonusSP);
			}
		}
	}

	public IEnumerator CheckBuffStateBoss()
	{
		yield break;
	}

	/// <summary>
	/// Kills only the listed negative types; any other buff stays active.
	/// </summary>
	public void RemoveDebuffs()
	{
		for (int i = buffList.Count - 1; i >= 0; i--)
		{
			GameBuff gameBuff = buffList[i];
			if (gameBuff.Type == GameStatusEffectType.AttackDown || gameBuff.Type == GameStatusEffectType.MoveDown || gameBuff.Type == GameStatusEffectType.Silence || gameBuff.Type == GameStatusEffectType.Chicken || gameBuff.Type == GameStatusEffectType.Wound || gameBuff.Type == GameStatusEffectType.Poison)
			{
				gameBuff.Kill();
			}
		}
	}

	/// <summary>
	/// User is used only on user units and Mob only on mob units, so each must be assigned for its
	/// side before those paths run.
	/// </summary>
	public UnitUser User
	{
		get;
		set;
	}

	public UnitMob Mob
	{
		get;
		set;
	}

	public UnitSound Sound
	{
		get;
		set;
	}

	public UnitAnimationControl AnimationControl
	{
		get;
		set;
	}

	public UnitFXControl FXControl
	{
		get;
		set;
	}

	public int OrderNo
	{
		get
		{
			return orderNo;
		}
		set
		{
			orderNo = value;
		}
	}

	public bool Attacker
	{
		get
		{
			return attacker;
		}
		set
		{
			attacker = value;
		}
	}

	public bool Alive
	{
		set
		{
			alive = value;
		}
	}

	public bool IsAlive
	{
		get
		{
			return alive;
		}
	}

	public bool IsDead
	{
		get
		{
			return !alive;
		}
	}

	/// <summary>
	/// The setter also drives AnimationControl.SetDead, so AnimationControl must be assigned before
	/// Sleep is set, including by SetHP and the HP methods.
	/// </summary>
	public bool Sleep
	{
		get
		{
			return sleep;
		}
		set
		{
			sleep = value;
			AnimationControl.SetDead(sleep);
		}
	}

	public bool IsMove
	{
		get
		{
			return move;
		}
		set
		{
			move = value;
		}
	}

	/// <summary>
	/// Setting it to true hides the booster FX; setting it to false changes only the flag.
	/// </summary>
	public bool Breaking
	{
		get
		{
			return breaking;
		}
		set
		{
			breaking = value;
			if (breaking)
			{
				FXControl.HideBoosterFX();
			}
		}
	}

	/// <summary>
	/// Negative values clamp to 0. Impulse writes the field directly and skips this clamp.
	/// </summary>
	public float CurrentMoveSpeed
	{
		get
		{
			return currentMoveSpeed;
		}
		set
		{
			currentMoveSpeed = Mathf.Max(0f, value);
		}
	}

	public AttackType attackType
	{
		get
		{
			return _attackType;
		}
		// Picks the user or mob bonus table by side. Types other than the three listed leave
		// hitCountBonus at its previous value.
		set
		{
			_attackType = value;
			AttakcTypeBonusSettings attakcTypeBonusSettings;
			if (IsUser)
			{
				attakcTypeBonusSettings = GameSettings.Get().attackTypeBonusSettings;
			}
			else
			{
				attakcTypeBonusSettings = GameSettings.Get().mobAttackTypeBonusSettings;
			}
			if (attackType == AttackType.REFLECTION)
			{
				hitCountBonus = attakcTypeBonusSettings.reflectionTypeBonus;
			}
			else if (attackType == AttackType.PUSH)
			{
				hitCountBonus = attakcTypeBonusSettings.pushTypeBonus;
			}
			else if (attackType == AttackType.PENETRATION)
			{
				hitCountBonus = attakcTypeBonusSettings.penetrationTypeBonus;
			}
		}
	}

	public Vector3 Direction
	{
		get
		{
			return direction;
		}
		set
		{
			// Stored normalized; a zero vector stays zero.
			direction = value.normalized;
		}
	}

	public Vector3 LookAtDirection
	{
		get
		{
			return lookAtDirection;
		}
		set
		{
			// Keeps the previous facing in preLookAtDirection and pushes the new one to the
			// animation.
			preLookAtDirection = lookAtDirection;
			lookAtDirection = value;
			AnimationControl.AnimationDirection = lookAtDirection;
		}
	}

	public List<Unit> ContactList
	{
		get
		{
			return contactList;
		}
	}

	/// <summary>
	/// Restores a reusable unit to a fresh, alive, idle state facing down. It clears buffs through
	/// ClearBuff and resets the mob side.
	/// </summary>
	protected override IEnumerator ResetCo()
	{
		Alive = true;
		Sleep = false;
		if (IsMob)
		{
			Mob.IsStandBy = false;
		}
		Direction = new Vector3(0f, -1f, 0f);
		AnimationControl.AnimationDirection = new Vector3(1f, -1f, 0f);
		beShotCount = 0;
		beShotCountCorner = 0;
		collisionWallCount = 0;
		CurrentMoveSpeed = 0f;
		StartCoroutine(ClearBuff());
		if (IsMob)
		{
			Mob.Reset();
		}
		yield break;
	}

	/// <summary>
	/// Registers the unit as an Entity with a circular collider, starting with a downward
	/// direction.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		entityType = Entity.EntityType.Unit;
		entityCollider = new Entity.EntityColliderCircle();
		Direction = new Vector3(0f, -1f, 0f);
		EnableSorting = true;
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		// Re-enabling a unit turns death FX back on, so turning EnableDeadFX off lasts only until
		// the next enable.
		EnableDeadFX = true;
	}

	/// <summary>
	/// User units get an area marker whose sprite depends on their element, attached to the body.
	/// </summary>
	private void Start()
	{
		if (IsUser)
		{
			fxAreaPosition = Singleton<FXManager>.Instance.ActivateFX(SpriteNameHelper.GetUnitAreaPositionName(Element), CenterPosition, true);
			fxAreaPosition.transform.parent = BodyTransform;
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	/// <summary>
	/// Feeds the current speed to the animator every frame.
	/// </summary>
	private void Update()
	{
		collisionIdList.Clear();
		AnimationControl.SetSpeed(currentMoveSpeed);
	}

	private void LateUpdate()
	{
		// Only the attacking unit re-checks its facing and back-attack icon each frame.
		if (Attacker)
		{
			AnimationControl.CheckAnimationDirection();
			FXControl.ResetBackattackIconPosition();
		}
	}

	protected override void OnBeforKill()
	{
		if (IsMob)
		{
			Mob.Kill();
		}
	}

	/// <summary>
	/// Plays the death animation and, for mobs with EnableDeadFX set, the boss or normal death FX.
	/// It then removes the target circle, boss area FX and shadow, and marks the unit asleep and
	/// not alive.
	/// </summary>
	protected override IEnumerator OnKilling()
	{
		AnimationControl.PlayKilling();
		if (EnableDeadFX && IsMob)
		{
			if (Mob.IsBoss)
			{
				FXControl.ShowFX(UnitFXControl.UnitFXType.FX_DEATH_BOSS);
			}
			else
			{
				FXControl.ShowFX(UnitFXControl.UnitFXType.FX_DEATH_NORMAL);
			}
		}
		HideFXTargetCircle();
		FXControl.HideFXBossArea();
		DeleteShadow();
		Sleep = true;
		Alive = false;
		yield break;
	}

	/// <summary>
	/// Removes the unit from EntityManager's active units.
	/// </summary>
	protected override void OnAfterKill()
	{
		EntityManager.RemoveActiveUnit(this);
	}

	/// <summary>
	/// Resets per-turn flags, counters and feedback data before a new turn, and returns to idle.
	/// </summary>
	public void Ready()
	{
		beShotCount = 0;
		beShotCountCorner = 0;
		collisionWallCount = 0;
		CurrentMoveSpeed = 0f;
		Attacker = false;
		EnableActiveSkill = true;
		IsUltimateSkillOn = false;
		feedbackData.Reset();
		AnimationControl.PlayIdle();
	}

	/// <summary>
	/// Steps by Time.fixedDeltaTime, so it is meant to be called once per fixed step. For example,
	/// at speed 10 with a step of 0.02, each call moves 0.2. Once the remaining distance is 2 or
	/// less, speed drops by 30 × 0.02 = 0.6 per call. When speed reaches 0.062 or below, the unit
	/// stops, and an attacker switches to Breaking with a dust FX the first time.
	/// </summary>
	public void UpdateUnit()
	{
		if (IsAlive && IsMove)
		{
			Direction.Normalize();
			Vector3 velocity = Direction * CurrentMoveSpeed;
			Vector3 step = velocity * Time.fixedDeltaTime;
			base.transform.Translate(step);
			currentMoveDistance -= step.magnitude;
			if (currentMoveDistance <= 2f)
			{
				if (Attacker)
				{
					AnimationControl.PlayIdle();
				}
				CurrentMoveSpeed += breakAcceleratoion * Time.fixedDeltaTime;
			}
			if (CurrentMoveSpeed <= 0.062f)
			{
				CurrentMoveSpeed = 0f;
				IsMove = false;
				if (Attacker)
				{
					AnimationControl.PlayIdle();
					if (!Breaking)
					{
						Breaking = true;
						Singleton<FXManager>.Instance.ActivateFX("ef_dust", BottomPosition, true);
					}
				}
			}
		}
	}

	/// <summary>
	/// Only zeroes the speed; the next UpdateUnit call sees it below the threshold and ends the
	/// move.
	/// </summary>
	public void Stop()
	{
		CurrentMoveSpeed = 0f;
	}

	public void ResetAttackType()
	{
		attackType = baseAttackType;
	}

	/// <summary>
	/// Launches with the effective MeterGame distance and speed from the last ComputeFianlState,
	/// drops Z so movement stays planar, and stores the launch point in PreCenterPosition.
	/// </summary>
	public void Shoot(Vector3 moveDirection)
	{
		AnimationControl.PlayRun();
		Breaking = false;
		Sound.PlaySound(UnitSound.UnitSoundEffectType.Shoot);
		IsMove = true;
		moveDirection.SetZ(0f);
		Direction = moveDirection;
		currentMoveDistance = MovementDistance.MeterGame;
		CurrentMoveSpeed = MovementSpeed.MeterGame;
		breakAcceleratoion = -(CurrentMoveSpeed * 3f);
		PreCenterPosition = CenterPosition;
		if (Attacker)
		{
			LookAtDirection = Direction;
		}
	}

	/// <summary>
	/// Same as the overload above, but with explicit distance and speed, and it does not start the
	/// run animation.
	/// </summary>
	public void Shoot(Vector3 moveDirection, float moveDistance, float moveSpeed)
	{
		Breaking = false;
		Sound.PlaySound(UnitSound.UnitSoundEffectType.Shoot);
		IsMove = true;
		moveDirection.SetZ(0f);
		Direction = moveDirection;
		currentMoveDistance = moveDistance;
		CurrentMoveSpeed = moveSpeed;
		breakAcceleratoion = -(CurrentMoveSpeed * 3f);
		PreCenterPosition = CenterPosition;
		if (Attacker)
		{
			LookAtDirection = Direction;
		}
	}

	/// <summary>
	/// Immune units take no push and show the immune FX only when the pusher is an enemy. A zero
	/// direction or a distance of 0 or less is ignored.
	/// </summary>
	public void Impulse(Vector3 impulseDir, float speed, float distance, Unit owner = null)
	{
		if (ignoreKnockback)
		{
			if (owner != null && IsRelation(this, owner, Relation.ENEMY))
			{
				OnIgnoreNockback();
			}
		}
		else if (!(impulseDir == Vector3.zero) && distance > 0f)
		{
			impulseDir.SetZ(0f);
			Direction = impulseDir;
			currentMoveSpeed = speed;
			breakAcceleratoion = -(CurrentMoveSpeed * 3f);
			currentMoveDistance = distance;
			IsMove = true;
		}
	}

	public IEnumerator SlingShotAttack(Unit targetUnit)
	{
		bool backAttack = false;
		if (IsUser)
		{
			// Vector3.Angle returns 0 to 180, so this is a back attack when the vector from this
			// unit to the target lies within 45° of the target's facing.
			Vector3 myDirection = targetUnit.CenterPosition - CenterPosition;
			float angle = Vector3.Angle(myDirection, targetUnit.AnimationControl.AnimationDirection);
			if (angle >= -45f && angle <= 45f)
			{
				backAttack = true;
			}
		}
		// Damage is computed asynchronously; the hits and the SP reward happen in its callback.
		// The per-hit reward is multiplied by multiHitNum, so for example 3 hits triple the
		// back-attack or collision reward.
		StartCoroutine(GameUtil.CalculateSlingShotAttackDamage(this, targetUnit, backAttack, delegate(int result, int luckDamage)
		{
			StartCoroutine(AttackContinuous(targetUnit, result, luckDamage, multiHitNum, MultiHitTime, true, backAttack));
			if (IsUser)
			{
				int spReward = 0;
				if (backAttack)
				{
					spReward += GameSettings.Get().skillPointSettings.WeakAttack;
				}
				else
				{
					spReward += GameSettings.Get().skillPointSettings.EnemyCollision;
				}
				spReward *= multiHitNum;
				User.SP += spReward;
			}
		}));
		yield return null;
	}

	/// <summary>
	/// Skill hits never count as slingshot or back attacks and carry no luck damage.
	/// </summary>
	public IEnumerator SkillAttack(Unit targetUnit, Skill skill)
	{
		StartCoroutine(GameUtil.CalculateSkillAttackDamage(this, targetUnit, skill.SkillValue, delegate(int result)
		{
			StartCoroutine(AttackContinuous(targetUnit, result, 0, skill.GetMultiHitCount(), skill.GetMultiHitTime(), false, false));
		}));
		yield break;
	}

	/// <summary>
	/// Hits are spread evenly, with no wait after the last one. For example, 3 hits over 0.6 s wait
	/// 0.3 s between hits. A user attacker only damages mobs, and a mob attacker only damages
	/// users.
	/// </summary>
	private IEnumerator AttackContinuous(Unit targetUnit, int damage, int luckDamage, int hitCount, float time, bool slingshotAttack, bool backAttack)
	{
		currentAttackCount++;
		for (int count = 0; count < hitCount; count++)
		{
			if (IsUser)
			{
				if (targetUnit.IsMob)
				{
					StartCoroutine(targetUnit.Hurt(this, damage, luckDamage, 0f, slingshotAttack, backAttack));
					Sound.PlaySound((!backAttack) ? UnitSound.UnitSoundEffectType.Attacked : UnitSound.UnitSoundEffectType.BackAttacked);
				}
			}
			else if (targetUnit.IsUser)
			{
				StartCoroutine(targetUnit.Hurt(this, damage, luckDamage, 0f, slingshotAttack, backAttack));
				Sound.PlaySound((!backAttack) ? UnitSound.UnitSoundEffectType.Attacked : UnitSound.UnitSoundEffectType.BackAttacked);
			}
			if (count + 1 < hitCount)
			{
				float delayTime = (hitCount <= 1) ? 0f : (Mathf.Max(0f, time) / (float)(hitCount - 1));
				yield return new WaitForSeconds(delayTime);
			}
		}
		// Called on the target with this unit as the attacker, so the check runs against the
		// target's state and buffs after the hits finish.
		targetUnit.CheckBerserk(this);
		currentAttackCount--;
	}

	/// <summary>
	/// Starts HurtWithDelay and returns after one frame, without waiting for the delayed hit.
	/// </summary>
	public IEnumerator Hurt(Unit attackUnit, int damage, int luckDamage, float delay, bool slingshotAttack, bool backAttack)
	{
		StartCoroutine(HurtWithDelay(attackUnit, damage, luckDamage, delay, slingshotAttack, backAttack));
		yield return null;
	}

	private IEnumerator HurtWithDelay(Unit attackUnit, int damage, int luckDamage, float delay, bool slingshotAttack, bool backAttack)
	{
		if (delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}
		// Killer flags are set when the attacker's element, job and team attack bonuses against
		// this unit sum above zero; the defence flag works the same way for this unit's defence
		// bonuses.
		bool isKillerAttack = attackUnit.GetElementAttackBonus(Element) + attackUnit.GetJobAttackBonus(Job) + attackUnit.GetTeamAttackBonus(TeamId) > 0f;
		bool isKillerDefence = GetElementDefenceBonus(attackUnit.Element) + GetJobDefenceBonus(attackUnit.Job) + GetTeamDefenceBonus(attackUnit.TeamId) > 0f;
		BroadcastSystem.Execute(null, delegate(IGameEventHandler x, BaseEventData y)
		{
			x.OnUnitHit(this, damage, slingshotAttack, luckDamage);
		});
		beShotCount++;
		if (slingshotAttack && attackUnit.Attacker && attackUnit.Breaking)
		{
			beShotCountCorner++;
		}
		AnimationControl.CheckAnimationDirection();
		AnimationControl.PlayHurt();
		// Checking Sleep from before the damage credits a kill only on the hit that first brings
		// the mob to 0. The credit goes to the attacker if it is the active attacker, and
		// otherwise to EntityManager.AttackUnit when that unit is a user.
		bool oldSleep = Sleep;
		MinusHP(damage);
		if (IsMob && !oldSleep && HP <= 0)
		{
			SetHP(0);
			AnimationControl.SetDead(true);
			if (attackUnit.Attacker)
			{
				attackUnit.feedbackData.RecordMultiKill(1);
				attackUnit.User.SP += GameSettings.Get().skillPointSettings.EnemyKill;
			}
			else
			{
				Unit currentAttackUnit = EntityManager.AttackUnit;
				if (currentAttackUnit != null && currentAttackUnit.IsUser)
				{
					currentAttackUnit.feedbackData.RecordMultiKill(1);
					currentAttackUnit.User.SP += GameSettings.Get().skillPointSettings.EnemyKill;
				}
			}
		}
		// Random offset in each axis within ±1, scaled by 10 for the label position and also used
		// as the label's direction.
		float xDir = UnityEngine.Random.Range(-1f, 1f);
		float yDir = UnityEngine.Random.Range(-1f, 1f);
		FXData fx;
		if (backAttack)
		{
			Singleton<FXManager>.Instance.ActivateFX("ef_normal_backattack_hit", CenterPosition, true);
			fx = Singleton<FXManager>.Instance.ActivateFX("FX@UILabel@DamageBackAttack", CenterPosition, false);
		}
		else
		{
			Singleton<FXManager>.Instance.ActivateFX("ef_normal_hit", CenterPosition, true);
			fx = Singleton<FXManager>.Instance.ActivateFX("FX@UILabel@Damage", CenterPosition, false);
		}
		if (isKillerAttack)
		{
			FXControl.ShowFX(UnitFXControl.UnitFXType.FX_KILLER);
		}
		if (isKillerDefence)
		{
			FXControl.ShowFX(UnitFXControl.UnitFXType.FX_DEFENCE);
		}
		fx.transform.localPosition += new Vector3(xDir, yDir, 0f) * 10f;
		UIDamage uiDamage = fx.GetComponent<UIDamage>();
		uiDamage.SetDamage(damage);
		uiDamage.SetDirection(new Vector3(xDir, yDir, 0f));
		uiDamage.Play();
		Sound.PlaySound(UnitSound.UnitSoundEffectType.Shot);
	}

	public void RecoveryHP(Unit owner, int recoveryHp, float delay = 0f)
	{
		StartCoroutine(RecoveryHPWithDelay(owner, recoveryHp, delay));
	}

	public void RecoveryHPPercent(Unit owner, float recoveryHpPercent, float delay = 0f)
	{
		// For example, HPMax 1200 at 10 percent heals 120, truncated to int.
		int recoveryHp = (int)((float)HPMax * recoveryHpPercent * 0.01f);
		StartCoroutine(RecoveryHPWithDelay(owner, recoveryHp, delay));
	}

	private IEnumerator RecoveryHPWithDelay(Unit owner, int recoveryHp, float delay)
	{
		yield return new WaitForSeconds(delay);
		if (IsUser)
		{
			// Sums the recovery-up cube skills across every user unit. For example, two units at
			// 20 give 0.4, so 120 becomes 120 + 48 = 168.
			List<Unit> users = EntityManager.UserUnitList;
			float skillValue = 0f;
			for (int i = 0; i < users.Count; i++)
			{
				Unit unit = users[i];
				if (unit != null && unit.User.MyCubeSkill != null)
				{
					ExCubeSkill exCube = unit.User.MyCubeSkill.SkillData;
					if (exCube.type == CubeSkillType.SK_RECOVERY_UP)
					{
						skillValue += exCube.SkillValue * 0.01f;
					}
				}
			}
			if (skillValue > 0f)
			{
				recoveryHp += (int)((float)recoveryHp * skillValue);
			}
		}
		PlusHP(recoveryHp);
		FXData fxUILabelRecoveryHP = Singleton<FXManager>.Instance.ActivateFX("FX@UILabel@RecoveryHP", HeadPosition + Vector3.up * 0.1f, false);
		UIRecovery uiRecovery = fxUILabelRecoveryHP.GetComponent<UIRecovery>();
		uiRecovery.SetText(recoveryHp.ToString());
		uiRecovery.Play();
		FXControl.ShowFX(UnitFXControl.UnitFXType.FX_HP_RECOVERY);
	}

	/// <summary>
	/// The damage is dropped entirely when state3 holds the given anti-skill.
	/// </summary>
	public void DamageHPWithCheckAntiSkill(Unit owner, int damageHp, int skillType)
	{
		if (!state3.HasAntiSkill(skillType))
		{
			DamageHP(owner, damageHp);
		}
	}

	public void DamageHP(Unit owner, int damageHp, float delay = 0f)
	{
		StartCoroutine(DamageHPWithDelay(owner, damageHp, delay));
	}

	public void DamageHPPercent(Unit owner, int damageHpPercent, float delay = 0f)
	{
		// For example, HPMax 1200 at 5 percent deals 60, truncated to int.
		int damageHp = (int)((float)HPMax * (float)damageHpPercent * 0.01f);
		StartCoroutine(DamageHPWithDelay(owner, damageHp, delay));
	}

	/// <summary>
	/// Unlike HurtWithDelay, there are no hit sparks, kill credit or sound; the broadcast reports a
	/// non-slingshot hit with no luck damage.
	/// </summary>
	private IEnumerator DamageHPWithDelay(Unit owner, int damageHp, float delay)
	{
		yield return new WaitForSeconds(delay);
		MinusHP(damageHp);
		float xDir = UnityEngine.Random.Range(-1f, 1f);
		float yDir = UnityEngine.Random.Range(-1f, 1f);
		FXData fx = Singleton<FXManager>.Instance.ActivateFX("FX@UILabel@Damage", CenterPosition, false);
		fx.transform.localPosition += new Vector3(xDir, yDir, 0f) * 10f;
		UIDamage uiDamage = fx.GetComponent<UIDamage>();
		uiDamage.SetDamage(damageHp);
		uiDamage.SetDirection(new Vector3(xDir, yDir, 0f));
		uiDamage.Play();
		AnimationControl.PlayHurt();
		BroadcastSystem.Execute(null, delegate(IGameEventHandler x, BaseEventData y)
		{
			x.OnUnitHit(this, damageHp, false, 0);
		});
	}

	/// <summary>
	/// Runs on the hit unit after a hit sequence. An attacker holding anti-skill 8026 clears the
	/// berserk status. Otherwise berserk triggers when the HP percent, taken from DefaultHPMax by
	/// integer math, falls below the buff's value. For example, 250 of 1000 gives 25, which is
	/// below 30, so berserk triggers. DefaultHPMax must be nonzero here.
	/// </summary>
	public void CheckBerserk(Unit attackUnit)
	{
		if (IsMob)
		{
			if (state3.GetCondition(UnitState.Condition.Berserk))
			{
				if (attackUnit.state3.HasAntiSkill(8026))
				{
					Mob.BerserkStatus = 0;
					HideFXBerserk();
				}
				else
				{
					GameBuff gameBuff = buffList.Find((GameBuff b) => b.Type == GameStatusEffectType.Berserk);
					if (gameBuff != null)
					{
						int hpPercent = HP * 100 / DefaultHPMax;
						if (hpPercent < gameBuff.statusValue)
						{
							Mob.BerserkStatus = 1;
							ShowFXBerserk();
						}
					}
				}
			}
		}
	}

	public void IncreaseCurrentDistance(Unit owner, float distance)
	{
		currentMoveDistance += distance;
	}

	public void DecreaseCurrentDistance(Unit owner, float distance)
	{
		// Floors the remaining distance at 0.
		currentMoveDistance = Mathf.Max(currentMoveDistance - distance, 0f);
	}

	/// <summary>
	/// Unless the unit holds anti-skill 8021, it loses half of its base launch distance (floored at
	/// 0) and half of its current speed.
	/// </summary>
	public void ReduceMovement()
	{
		if (state3.HasAntiSkill(8021))
		{
			FXControl.ShowFX(UnitFXControl.UnitFXType.FX_ANTI);
		}
		else
		{
			currentMoveDistance = Mathf.Max(currentMoveDistance - MovementDistance.MeterGame * 0.5f, 0f);
			CurrentMoveSpeed = CurrentMoveSpeed * 0.5f;
			FXControl.ShowFX(UnitFXControl.UnitFXType.FX_GRAVITY);
		}
	}

	/// <summary>
	/// The attacker strikes only units on the other side. A resting user hit by an attacking user
	/// gives that attacker collision SP, and may trigger a friendship combo. It can also spawn a
	/// damage line, but only when none exists, and it always attaches the friend buff.
	/// </summary>
	public IEnumerator OnUnitCollisionEnter(Unit unit)
	{
		if (Attacker)
		{
			if (IsUser && unit.IsMob || IsMob && unit.IsUser)
			{
				StartCoroutine(SlingShotAttack(unit));
			}
		}
		else if (IsUser && unit.IsUser && unit.Attacker)
		{
			unit.User.SP += GameSettings.Get().skillPointSettings.UserCollision;
			if (EnableActiveSkill)
			{
				User.UseFriendshipCombo();
				if (EntityManager.DamageLineList.Count == 0 && state3.GetCondition(UnitState.Condition.DamageLine))
				{
					DamageLine damageLine = EntityManager.Create<DamageLine>().GetComponent<DamageLine>();
					damageLine.SetUnits(this, unit);
					damageLine.SetDamage(state3.damageLinePower);
				}
			}
			StartCoroutine(User.AttachFriendBuff(unit));
		}
		yield break;
	}

	public IEnumerator OnUnitCollisionStay(Unit unit)
	{
		yield break;
	}

	public IEnumerator OnUnitCollisionExit(Unit unit)
	{
		yield break;
	}

	public IEnumerator OnWallCollision()
	{
		// Re-faces an attacker along its post-bounce direction, grants wall SP to users, and plays
		// the bound sound. Every unit counts the wall hit.
		if (Attacker)
		{
			LookAtDirection = Direction;
			AnimationControl.CheckAnimationDirection();
			if (IsUser)
			{
				User.SP += GameSettings.Get().skillPointSettings.WallCollision;
			}
			Sound.PlaySound(UnitSound.UnitSoundEffectType.SlingshotBound);
		}
		collisionWallCount++;
		yield return null;
	}

	/// <summary>
	/// The tween animates the CenterPosition property by name over 1.8 s. The callbacks are timed
	/// from the delay: run at +0.5 s, sound at +1 s, idle at +1.2 s, and the final facing at +2.4
	/// s.
	/// </summary>
	public void MoveTo(Vector3 to, float delay, Vector3 lookAtDir)
	{
		AnimationControl.PlayPull();
		Sequence sequence = new Sequence(new SequenceParms());
		sequence.AppendInterval(delay);
		sequence.Append(HOTween.To(this, 1.8f, new TweenParms().Delay(delay).Prop("CenterPosition", to).Ease(EaseType.EaseInOutExpo)));
		sequence.InsertCallback(delay + 2.4f, delegate
		{
			LookAtDirection = lookAtDir;
			AnimationControl.CheckAnimationDirection();
		});
		sequence.InsertCallback(delay + 1f, delegate
		{
			Sound.PlaySound(UnitSound.UnitSoundEffectType.NormalParticipation);
		});
		sequence.InsertCallback(delay + 0.5f, delegate
		{
			AnimationControl.PlayRun();
		});
		sequence.InsertCallback(delay + 1.2f, delegate
		{
			AnimationControl.PlayIdle();
		});
		sequence.Play();
	}

	/// <summary>
	/// The shadow grows from zero to Radius / 0.5 (twice Radius) while the body drops from 10 units
	/// above to rest. Both take 1 s; the sound plays at 0.7 s and the landing FX at 1 s.
	/// </summary>
	public void ShowJump()
	{
		Shadow.transform.localScale = Vector3.zero;
		HOTween.To(Shadow.transform, 1f, new TweenParms().Prop("localScale", new Vector3(Radius / 0.5f, Radius / 0.5f, 1f)).Ease(EaseType.EaseInQuint));
		Sequence sequence = new Sequence(new SequenceParms());
		BodyTransform.localPosition = new Vector3(0f, 10f, 0f);
		sequence.Append(HOTween.To(BodyTransform, 1f, new TweenParms().Prop("localPosition", Vector3.zero).Ease(EaseType.EaseInQuint)));
		sequence.InsertCallback(0.7f, delegate
		{
			Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.EFFECT_BOSSAPPEARANCE, 1f);
		});
		sequence.InsertCallback(1f, delegate
		{
			Singleton<FXManager>.Instance.ActivateFX("ef_boss_appearance", BottomPosition, true);
		});
		sequence.Play();
	}

	private void addCollisionId(int targetId)
	{
		collisionIdList.Add(targetId);
	}

	/// <summary>
	/// contactList accepts duplicates, and RemoveContactUnit drops only the first match.
	/// </summary>
	private void AddContactUnit(Unit contactUnit)
	{
		contactList.Add(contactUnit);
	}

	private void RemoveContactUnit(Unit contactUnit)
	{
		contactList.Remove(contactUnit);
	}

	private bool ContainsContactUnit(Unit unit)
	{
		return contactList.Contains(unit);
	}

	/// <summary>
	/// Bit flags for IsRelation: TEAM_ALL is 3 (self or teammates) and ENEMY_OR_TEAM is 6 (anyone
	/// except self).
	/// </summary>
	public enum Relation
	{
		ME = 1,
		TEAM = 2,
		ENEMY = 4,
		TEAM_ALL = ME | TEAM,
		ENEMY_OR_TEAM = ENEMY | TEAM
	}

	public enum Type
	{
		User,
		Mob
	}
}
