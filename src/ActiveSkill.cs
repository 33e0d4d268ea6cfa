/*
 * Base for skills that act in the field over time. Assigning SkillData copies the ids, the FX name
 * and the attack ratio into the skill, and OnBeforeExecute resets the per-run contact list and
 * timer. Subclasses drive their lifetime through UpdateTime and react to hits through
 * OnSkillCollision. The getters read size, ratio, multi-hit settings and scope straight from the
 * record's SkillInfo.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class ActiveSkill : Skill
{
	// FX NAME
	public string fxName;

	//  발동 여부
	private bool activated = false;
	//  경과 시간
	private float elapseTime = 0f;
#region PROPERTIES
	public bool Activated {
		get { return activated; }
		set { activated = value; }
	}
	protected float ElapseTime {
		get { return elapseTime; }
		set { elapseTime = value; }
	}
	[SerializeField] protected ExActiveSkill skillData;
	[SerializeField] protected List<Unit> contactList = new List<Unit>();
	public List<Unit> ContactList {
		get { return contactList; }
	}
	public ExActiveSkill SkillData
	{
		get { return skillData; }
		set
		{
			skillData = value;
			Uid = skillData.Uid;
			Id = skillData.Id;
			fxName				= skillData.SkillInfo.fx;
			// SkillValue holds the attack ratio, so the recovery skill uses this same number as
			// its heal percentage.
			SkillValue          = skillData.attackRatioValue;
		}
	}
#endregion

	//-----------------------------------------------------------//
	//	METHODS
	//-----------------------------------------------------------//
	public override void LoadFX()
	{
		if (SkillData != null)
		{
			FXManager.Instance.LoadFX(SkillData.SkillInfo.fx);
		}
	}

	public override void OnBeforeExecute()
	{
		// Resetting here makes every execution start at ElapseTime 0, which is the point the
		// subclasses' UpdateTime thresholds are measured from.
		ContactList.Clear();
		ElapseTime = 0f;
	}

	public virtual void UpdateTime()
	{
	}

	// 스킬 공격 범위에 Unit이 충돌 했을 때 호출
	public virtual IEnumerator OnSkillCollision(Unit unit)
	{
		yield break;
	}
	
	public override float GetSize()
	{
		return skillData.SkillInfo.size.MeterGame;
	}
	
	public override float GetAttackRatio()
	{
		return skillData.attackRatioValue;
	}
	
	public override int GetMultiHitCount()
	{
		return skillData.SkillInfo.multiHitNum;
	}
	
	public override float GetMultiHitTime()
	{
		return skillData.SkillInfo.multiHitTime;
	}
	
	public override SkillScopeType GetScopeType()
	{
		return skillData.SkillInfo.scopeType;
	}
}
