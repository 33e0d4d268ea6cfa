/*
 * Base for the owner's active skills. Assigning SkillData copies the skill's type, effect name and
 * attack ratio into fields, and OnBeforeExecute resets per-cast state and starts the owner's skill
 * animation. Subclasses supply OnExecute, UpdateTime and OnSkillCollision; the versions here do
 * nothing. ElapseTime and the contact list are state shared with subclasses, and each cast starts
 * them from empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary> 몬스터 전용 액티브 스킬 </summary>
public abstract class MobActiveSkill : Skill
{
	public MobActiveSkillType type;
	public string fxName;

	bool activated;
	float elapseTime;

	[SerializeField]
	protected ExMobActiveSkill skillData;	// 스킬 Data

	[SerializeField]
	protected List<Unit> contactList = new List<Unit>();

	public List<int> exDataList = new List<int>();

	public bool Activated
	{
		get { return activated; }
		set { activated = value; }
	}

	protected float ElapseTime
	{
		get { return elapseTime; }
		set { elapseTime = value; }
	}

	public List<Unit> ContactList
	{
		get { return contactList; }
	}

	public virtual ExMobActiveSkill SkillData
	{
		get { return skillData; }
		set
		{
			// Assigning null throws, because SkillInfo is read from the new value.
			skillData = value;
			Uid = skillData.Uid;
			Id = skillData.Id;
			type = skillData.SkillInfo.type;
			fxName = skillData.SkillInfo.fx;
			SkillValue = skillData.attackRatioValue;
		}
	}

	public override void LoadFX()
	{
		if (SkillData != null) Singleton<FXManager>.Instance.LoadFXSingle(SkillData.SkillInfo.fx);
	}

	public override void OnBeforeExecute()
	{
		// Must run before a cast, because subclass UpdateTime timers measure ElapseTime from zero,
		// and contacts left over from a previous cast must be dropped.
		ContactList.Clear();
		ElapseTime = 0f;

		if (Owner != null)
		{
			StartCoroutine(Owner.AnimationControl.PlayActiveSkillAnimation());
		}
	}

	public virtual void UpdateTime() { }

	public virtual IEnumerator OnSkillCollision(Unit unit)
	{
		yield break;
	}

	public virtual void SetExDataList(List<int> list)
	{
		// Clears and refills this skill's own list, so later changes to the caller's list do not
		// reach this skill.
		exDataList.Clear();
		exDataList.AddRange(list);
	}

	public virtual void RenewExDataList()
	{
		
	}

	public override float GetSize() { return skillData.SkillInfo.size.MeterGame; }
	public override float GetAttackRatio() { return skillData.attackRatioValue; }
	public override int GetMultiHitCount() { return skillData.SkillInfo.multiHitNum; }
	public override float GetMultiHitTime() { return skillData.SkillInfo.multiHitTime; }
	public override SkillScopeType GetScopeType() { return skillData.SkillInfo.scopeType; }
}
