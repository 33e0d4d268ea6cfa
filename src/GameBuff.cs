/*
 * Represents one status effect as its own GameObject, parented under the unit it affects. Create
 * builds the object, names it from nameDic, copies the values and attaches it, which hands it to
 * the target's AddBuff coroutine. Apply folds the buff's values into a UnitState, and Kill asks
 * the target to remove the buff before destroying it. CreateBuffSkill builds the same object
 * without attaching it and stores it in the owner's buffSkills. A second Create overload rebuilds
 * a buff from GameBuffSaveData.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;

/// <summary>
/// 버프(Buff) 특성을 정의한다.
/// </summary>
[System.Serializable]
public class GameBuff : MonoBehaviour
{
	/// <summary>
	/// turn, statusValue and targetValue are copied from Create's arguments. Apply adds statusValue
	/// to a bonus field and, for typed effects, uses targetValue to choose the slot or key.
	/// </summary>
	public int turn = 0;
	public int statusValue;		// 버프 ( 상태 변경값 )
	public int targetValue;		// 버프 ( 속성 및 전투 방식 )

	public GameStatusEffectType Type
	{
		get{ return type; }
		set{ type = value; }
	}

	public Unit Owner
	{
		get{ return owner; }
		set{ owner = value; }
	}

	public Unit Target
	{
		get{ return target; }
		set{ target = value; }
	}

	public Skill OwnerSkill
	{
		get{ return ownerSkill; }
		set{ ownerSkill = value; }
	}

	/// <summary>
	/// This is read-only from outside; only Create sets it, and the save-data overload always
	/// passes true.
	/// </summary>
	public bool IsSave
	{
		get{ return save; }
	}

	[SerializeField]
	private GameStatusEffectType type;
	[SerializeField]
	private Unit owner;
	[SerializeField]
	private Unit target;
	[SerializeField]
	private Skill ownerSkill;
	[SerializeField]
	private bool save;

	/// <summary>
	/// This is public and not set anywhere here.
	/// </summary>
	public FXData myFXData;

	/// <summary>
	/// 버프(Buff)의 표시할 타입에 대한 문자열들을 정의한다.
	/// </summary>
	public static Dictionary<GameStatusEffectType, string> nameDic = new Dictionary<GameStatusEffectType, string>()
	{
		{GameStatusEffectType.None, "Buff None"}
		// 단일 스탯
		,{GameStatusEffectType.AttackUp, "Buff Attack ({0}), ({1})" }
		,{GameStatusEffectType.AttackDown, "Debuff Attack ({0}), ({1})" }
		,{GameStatusEffectType.HpUp, "Buff HP ({0}), ({1})" }
		,{GameStatusEffectType.HpDown, "Debuff HP ({0}), ({1})" }
		,{GameStatusEffectType.MoveUp, "Buff Move ({0}), ({1})" }
		,{GameStatusEffectType.MoveDown, "Debuff Move ({0}), ({1})" }
		
		// 타입
		,{GameStatusEffectType.BackAttackUp, "Buff Back Attack ({0}), ({1})" }
		,{GameStatusEffectType.ElementAttackUp, "Buff Element Attack ({0}), ({1})" }
		,{GameStatusEffectType.ElementDefenseUp, "Buff Element Defense ({0}), ({1})" }
		,{GameStatusEffectType.JobAttackUp, "Buff Job Attack ({0}), ({1})" }
		,{GameStatusEffectType.JobDefenseUp, "Buff Job Defense ({0}), ({1})" }
		,{GameStatusEffectType.TeamAttackUp, "Buff Team Attack ({0}), ({1})" }
		,{GameStatusEffectType.TeamDefenseUp, "Buff Defense ({0}), ({1})" }
		
		// SP
		,{GameStatusEffectType.SpBonusHit, "Buff SP Bonus Hit ({0}), ({1})" }
		,{GameStatusEffectType.SpBonusKill, "Buff SP Bonus Kill ({0}), ({1})" }
		,{GameStatusEffectType.SpBonusRound, "Buff SP Bonus Round ({0}), ({1})" }
		,{GameStatusEffectType.SpBonusTurn, "Buff SP Bonus Turn ({0}), ({1})" }
	
		// 안티스킬
		,{GameStatusEffectType.AntiSkill, "Buff Anti Skill ({0}), ({1})" }
		
		// 지속 타입 이상 효과
		,{GameStatusEffectType.Wound, "Debuff Damage ({0}), ({1})" }
		,{GameStatusEffectType.Poison, "Debuff Poison ({0}), ({1})" }
		,{GameStatusEffectType.Silence, "Debuff Silence ({0}), ({1})" }
		
		// 상태 타입 이상 효과
		,{GameStatusEffectType.SuperArmour, "Buff Super Armour ({0}), ({1})" }
		,{GameStatusEffectType.SkillShield, "Buff Skill Shield ({0}), ({1})" }
		,{GameStatusEffectType.Barrier, "Buff Barrier ({0}), ({1})" }

		// 보스 타입
		,{GameStatusEffectType.Boss, "Buff Boss({0}), ({1})"}

		// 반전 효과
		,{GameStatusEffectType.Reverse, "Debuff Reverse({0}), ({1})"}
	};

	/// <summary>
	/// 버프(Buff) 생성을 정의한다.
	/// </summary>
	public void Attach(Unit owner, Unit target, Skill ownerSkill = null, bool overlay = false, bool showFX = true)
	{
		// These must be set before AddBuff runs, because the coroutine receives this buff and can
		// read its owner, target and skill.
		Owner = owner;
		Target = target;
		OwnerSkill = ownerSkill;
		// Parenting under the target makes the buff's object move and get destroyed with the
		// target's object, so Target must not be null.
		this.transform.parent = Target.transform;
		// The coroutine is started on this buff, so Unity runs it only while this buff's
		// GameObject stays active and alive.
		StartCoroutine(target.AddBuff(this, overlay, showFX));
	}

	/// <summary>
	/// 버프(Buff) 제거를 정의한다.
	/// </summary>
	public void Dettach(Unit target)
	{
		// Removal is delegated to the target's RemoveBuff coroutine; Apply's accumulation is not
		// reversed here.
		StartCoroutine(target.RemoveBuff(this));
	}
	
	/// <summary>
	/// 버프(Buff) 축적을 정의한다.
	/// </summary>
	public void Apply(UnitState bonusState)
	{
		// 유저/몬스터 공통
		if(Type == GameStatusEffectType.AttackUp)
		{
			// Most effects add, so several buffs of one type stack. For example, two AttackUp
			// buffs of 10 give attackBonusPercent 20.
			bonusState.attackBonusPercent += statusValue;
		}
		
		if(Type == GameStatusEffectType.AttackDown)
		{
			bonusState.attackPenaltyPercent += statusValue;
		}
		
		if(Type == GameStatusEffectType.BackAttackUp )
		{
			bonusState.backAttackBonus += statusValue;
		}

		if(Type == GameStatusEffectType.HitAndAttackUp )
		{
			bonusState.hitcountBonus += statusValue;
		}

		if(Type == GameStatusEffectType.FullHPAttackUp )
		{
			bonusState.fullhpAttackBonus += statusValue;
		}

		// The three sex-specific attack types are mutually exclusive, so this else-if chain picks
		// at most one field.
		if(Type == GameStatusEffectType.AttackUpWithMale) {
			bonusState.attackBonusWithMale += statusValue;
		}
		else if(Type == GameStatusEffectType.AttackUpWithFemale) {
			bonusState.attackBonusWithFemale += statusValue;
		}
		else if(Type == GameStatusEffectType.AttackUpWithNoSex) {
			bonusState.attackBonusWithNoSex += statusValue;
		}
		
		if(Type == GameStatusEffectType.HpUp )
		{
			bonusState.hpMaxPercent += statusValue;
		}
		
		// Wound adds to slot 0 and Poison to slot 1 of hpDamageFixed, keeping the two kinds of
		// damage separate.
		if(Type == GameStatusEffectType.Wound )
		{
			bonusState.hpDamageFixed[0] += statusValue;
		}
		
		if(Type == GameStatusEffectType.Poison )
		{
			bonusState.hpDamageFixed[1] += statusValue;
		}
		
		if(Type == GameStatusEffectType.MoveUp)
		{
			bonusState.movementPowerBonus += statusValue;
		}
		
		if(Type == GameStatusEffectType.MoveDown)
		{
			bonusState.movementPowerPenalty += statusValue;
		}
		
		// 캐릭터 전용
		if(Type == GameStatusEffectType.ElementAttackUp )
		{
			// targetValue is 1-based here: a targetValue of 3 adds statusValue to index 2. The
			// element and job effects must therefore carry a targetValue of at least 1, and no
			// higher than the array length.
			bonusState.ElementAttackBonus[targetValue - 1] += statusValue;
		}
		
		if(Type == GameStatusEffectType.ElementDefenseUp )
		{
			bonusState.ElementDefenseBonus[targetValue - 1] += statusValue;
		}
		
		if(Type == GameStatusEffectType.JobAttackUp )
		{
			bonusState.JobAttackBonus[targetValue - 1] += statusValue;
		}
		
		if(Type == GameStatusEffectType.JobDefenseUp )
		{
			bonusState.JobDefenseBonus[targetValue - 1] += statusValue;
		}
		
		if(Type == GameStatusEffectType.TeamAttackUp )
		{
			// Team bonuses are keyed by targetValue itself rather than an index, so the first buff
			// for a team creates the entry and later ones add to it.
			if(bonusState.TeamAttackBonus.ContainsKey(targetValue)) {
				bonusState.TeamAttackBonus[targetValue] += statusValue;
			}
			else {
				bonusState.TeamAttackBonus[targetValue] = statusValue;
			}
		}
		
		if(Type == GameStatusEffectType.TeamDefenseUp )
		{
			if(bonusState.TeamDefenseBonus.ContainsKey(targetValue)) {
				bonusState.TeamDefenseBonus[targetValue] += statusValue;
			}
			else {
				bonusState.TeamDefenseBonus[targetValue] = statusValue;
			}
		}
		
		if(Type == GameStatusEffectType.SpBonusKill)
		{
			bonusState.spBonusKill += statusValue;
		}
		
		if(Type == GameStatusEffectType.SpBonusRound)
		{
			bonusState.spBonusRound += statusValue;
		}
		
		if(Type == GameStatusEffectType.SpBonusTurn)
		{
			bonusState.spBonusTurn += statusValue;
		}

		if(Type == GameStatusEffectType.SpBonusHit)
		{
			bonusState.spBonusThreeHit += statusValue;
		}
		
		// 몬스터 전용
		if(Type == GameStatusEffectType.AntiSkill && !bonusState.AntiSkillList.Contains(targetValue))
		{
			// Each anti-skill id is kept once, however many AntiSkill buffs carry it.
			bonusState.AntiSkillList.Add(targetValue);
		}
		
		if(Type == GameStatusEffectType.Silence)
		{
			// Conditions are only switched on here; nothing in Apply turns them off.
			bonusState.SetCondition(UnitState.Condition.Slience, true);
		}
		
		if(Type == GameStatusEffectType.Chicken)
		{
			bonusState.SetCondition(UnitState.Condition.Chicken, true);
		}
		
		if(Type == GameStatusEffectType.SuperArmour)
		{
			bonusState.SetCondition(UnitState.Condition.SuperArmour, true);
		}
		
		if(Type == GameStatusEffectType.SkillShield)
		{
			bonusState.SetCondition(UnitState.Condition.SkillShield, true);
		}

		if(Type == GameStatusEffectType.Counter)
		{
			bonusState.SetCondition(UnitState.Condition.Counter, true);
		}

		if(Type == GameStatusEffectType.Berserk)
		{
			bonusState.SetCondition(UnitState.Condition.Berserk, true);
		}

		if(Type == GameStatusEffectType.DamageLine)
		{
			bonusState.SetCondition(UnitState.Condition.DamageLine, true);
			// The power is assigned, not added, so with several DamageLine buffs the last one
			// applied decides it.
			bonusState.damageLinePower = statusValue;
		}

		// 배리어 
		if(Type == GameStatusEffectType.Barrier)
		{
			// Barrier, BarrierShot and BarrierSkill assign rather than add, so the last applied
			// buff of each wins. BarrierShot also overwrites anything SlingShotDefenceUp has
			// already added to the same field.
			bonusState.barrierPercent = statusValue;
		}

		if(Type == GameStatusEffectType.BarrierShot)
		{
			bonusState.barrierShotPercent = statusValue;
		}

		if(Type == GameStatusEffectType.SlingShotDefenceUp)
		{
			// This adds to barrierShotPercent: a BarrierShot of 30 followed by SlingShotDefenceUp
			// of 10 gives 40, but the reverse order leaves 30.
			bonusState.barrierShotPercent += statusValue;
		}

		if(Type == GameStatusEffectType.BarrierSkill)
		{
			bonusState.barrierSkillPercent = statusValue;
		}

		if(Type == GameStatusEffectType.Boss)
		{
			bonusState.boss += statusValue;
		}

		if(Type == GameStatusEffectType.BuffAttack)
		{
			bonusState.attack += statusValue;
		}

		if(Type == GameStatusEffectType.BuffMove)
		{
			// BuffMove and MoveUp both feed movementPowerBonus, so their values sum.
			bonusState.movementPowerBonus += statusValue;
		}
	}

	/// <summary>
	/// 버프(Buff) 생성(갱신)을 정의한다
	/// </summary>
	public static GameBuff Create(GameStatusEffectType effectType, int statusValue, int targetValue, 
	                              Unit owner, Unit target, Skill skill, int turn = 0, bool overlay = false, bool showFX = true, bool save = false)
	{
		// 버프(Buff) 생성하거나(없을 시)
		// 기존의 것에 포개서 효과 갱신 한다 (있을 시).
		string name = "";
		
		// Placeholder {0} takes targetValue and {1} takes statusValue; AttackUp with target 0 and
		// value 10 gives "Buff Attack (0), (10)". The None entry has no placeholders and stays
		// unchanged. Effects missing from nameDic, such as Chicken or Counter, are named "None".
		if(nameDic.TryGetValue(effectType, out name))
		{
			name = string.Format(name, targetValue, statusValue);
		}
		else
		{
			name = "None";
		}
		
		GameObject obj = new GameObject(name, typeof(GameBuff));

		GameBuff comp = obj.GetComponent<GameBuff>();
		// If the component is missing, null is returned and nothing is attached.
		if(comp)
		{
			comp.Type = effectType;
			comp.statusValue = statusValue;
			comp.targetValue = targetValue;
			comp.turn = turn;
			comp.save = save;
			// Attach runs last, so the target's AddBuff receives a buff whose type, values, turn
			// and save flag are already set.
			comp.Attach(owner, target, skill, overlay, showFX);
		}
		return comp;
	}

	/// <summary>
	/// 버프(Buff) 스킬(Skill) 생성을 정의한다.
	/// </summary>
	public static GameBuff CreateBuffSkill(GameStatusEffectType effectType, int statusValue, int targetValue, 
	                              Unit owner, Skill skill, int turn)
	{
		// 버프(Buff) 생성하거나(없을 시)
		// 기존의 것에 포개서 효과 갱신 한다 (있을 시).
		string name = "";
		
		if(nameDic.TryGetValue(effectType, out name))
		{
			name = string.Format(name, targetValue, statusValue);
		}
		else
		{
			name = "None";
		}
		
		GameObject obj = new GameObject(name, typeof(GameBuff));
		
		GameBuff comp = obj.GetComponent<GameBuff>();
		if(comp)
		{
			comp.Type = effectType;
			comp.statusValue = statusValue;
			comp.targetValue = targetValue;
			comp.turn = turn;
		}

		// This buff is never attached: it gets no owner, target, parent or save flag and is only
		// stored in the owner's buffSkills. The owner must not be null.
		owner.buffSkills.Add(comp);

		return comp;
	}


	public static GameBuff Create(GameBuffSaveData saveData) {
		Unit owner = EntityManager.GetUnitByUid(saveData.ownerId);
		Unit target = EntityManager.GetUnitByUid(saveData.targetId);
		Skill skill = null;
		// A saved buff's skill is resolved from its owner: a user always gets its ultimate skill,
		// and a mob looks its skill up by the saved id. With no owner found, the skill stays null.
		if(owner != null) {
			if(owner.IsUser) {
				skill = owner.User.MyUltimateSkill;
			}
			else {
				skill = owner.Mob.GetMobUltimateSkillById(saveData.skillId);
			}
		}
		
		// Restored buffs pass overlay false and showFX false, so no effect is shown, and save
		// true, so IsSave reports them as restored.
		return Create(saveData.type, saveData.statusValue, saveData.targetValue, owner, target, skill, saveData.turn, false, false, true);
	}

	/// <summary>
	/// 버프(Buff)를 destroy 하기전 원래대로 돌아 가도록 수치를 전부 빼준다.
	/// </summary>
	public void Kill()
	{
		// Removal is requested from the current Target before the GameObject is destroyed.
		Dettach(Target);
		Destroy(gameObject);
	}

}
