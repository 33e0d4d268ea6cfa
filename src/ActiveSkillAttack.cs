/*
 * Instant area attack. OnExecute places the skill at the owner's center, plays its FX and
 * registers it with SkillManager. Each collision with an enemy then starts the owner's skill
 * attack and knocks that unit back.
 */
using UnityEngine;
using System.Collections;

public class ActiveSkillAttack : ActiveSkill
{
	//-----------------------------------------------------------//
	//	METHODS
	//-----------------------------------------------------------//
	public override IEnumerator OnExecute()
	{
		Activated = true;
		transform.position = new Vector3(Owner.CenterTransform.position.x, Owner.CenterTransform.position.y, 0f);

		// FX
		FXData fx = FXManager.Instance.ActivateFX(fxName, new Vector3(Owner.CenterPosition.x, Owner.CenterPosition.y, 0), true);
		// Only a sector-shaped scope turns the FX to face the owner's look direction; other scopes
		// keep the default rotation.
		if (GetScopeType() == SkillScopeType.CIRCULAR_SECTOR)
		{
			Quaternion rot = Quaternion.LookRotation(Owner.LookAtDirection);
			fx.transform.rotation = rot;
		}

		SkillManager.AddActiveSkill(this);

		yield break; 
	}

	public override void UpdateTime()
	{
		if(Activated)
		{			
			// ElapseTime starts at 0 and only grows, so this test always passes. The first call
			// clears Activated, and the second clears contacts and unregisters the skill: a
			// two-call lifetime.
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
		if (IsTarget(Owner, unit, SkillTargetType.TARGET_ENEMY))
		{
			StartCoroutine(Owner.SkillAttack(unit, this));

			Vector3 direction = Skill.GetKnockbackDirection(Owner, unit, skillData.SkillInfo.knockbackDirectionType);
			// Knockback speed and distance are stored in user meters and are converted to game
			// meters here.
			unit.Impulse(direction, GameMeterData.UserMeterToGameMeter(skillData.SkillInfo.knockbackSpeed),
			                           GameMeterData.UserMeterToGameMeter(skillData.SkillInfo.knockbackDistance), Owner);
		}

		yield break;
	}
}
