/*
 * Instant heal burst around the owner, with the same two-call lifetime as the attack skill. Each
 * collision with the owner or a teammate restores HP by SkillValue percent, which the base
 * SkillData setter takes from the attack ratio.
 */
using UnityEngine;
using System.Collections;

public class ActiveSkillRecovery : ActiveSkill
{
	//-----------------------------------------------------------//
	//	METHODS
	//-----------------------------------------------------------//
	public override IEnumerator OnExecute()
	{
		Activated = true;
		transform.position = new Vector3(Owner.CenterTransform.position.x, Owner.CenterTransform.position.y, 0f);
		// FXを起動させる
		FXManager.Instance.ActivateFX(fxName, new Vector3(Owner.CenterPosition.x, Owner.CenterPosition.y, 0), true);
		SkillManager.AddActiveSkill(this);
		
		yield break; 
	}
	
	public override void UpdateTime()
	{
		if(Activated)
		{			
			if(ElapseTime >= 0)
			{
				Activated = false;
			}
		}
		else
		{
			if(ElapseTime >= 0)
			{
				ContactList.Clear();
				SkillManager.RemoveActiveSkill(this);
			}
		}
		ElapseTime += Time.fixedDeltaTime;
	}
	
	public override IEnumerator OnSkillCollision(Unit unit)
	{
		// The target flags are OR-ed together so that either self or team qualifies.
		if (IsTarget(Owner, unit, SkillTargetType.TARGET_ME | SkillTargetType.TARGET_TEAM))
		{
			unit.RecoveryHPPercent(Owner, SkillValue, 0);
		}
		
		yield break;
	}
}
