using UnityEngine;
using Miririo;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// 버프(방벽) 스킬(Active Skill) 실행을 정의한다.
/// </summary>
public class ActiveSkillShield : ActiveSkill
{
	/// <summary>
	/// 버프(방벽) 스킬(Active Skill)의 소유자(Unit)를 반환한다.
	/// </summary>
	public override Unit Owner
	{
		get
		{
			return base.Owner;
		}
		
		set
		{
			base.Owner = value; 
		}
	}


	/// <summary>
	/// 버프(방벽) 스킬(Active Skill)을 실행한다.
	/// </summary>
	public override IEnumerator OnExecute()
	{
		// The shield object is spawned through EntityManager and placed at the caster's position
		// once; it does not follow the owner afterwards from here.
		SOShield soShield = EntityManager.Create<SOShield>().GetComponent<SOShield>();
		soShield.OwnerSkill = this;
		soShield.transform.position = Owner.transform.position;
		yield break;
	}

}
