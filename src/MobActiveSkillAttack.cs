/*
 * An attack that lives for two UpdateTime calls. OnExecute moves the skill to the owner's center,
 * plays the cast effect and registers with SkillManager. Each enemy reported to OnSkillCollision
 * takes the owner's skill attack plus a knockback.
 */
using UnityEngine;
using System.Collections;

public class MobActiveSkillAttack : MobActiveSkill
{
	public override IEnumerator OnExecute()
	{
		Activated = true;
		transform.position = new Vector3(Owner.CenterTransform.position.x, Owner.CenterTransform.position.y, 0);

		Singleton<FXManager>.Instance.ActivateFX(fxName, new Vector3(Owner.CenterPosition.x, Owner.CenterPosition.y, 0), true);
		SkillManager.AddMobActiveSkill(this);
		yield break;
	}

	public override void UpdateTime()
	{
		if (Activated)
		{
			// Both thresholds are zero and ElapseTime is never negative, so the first call clears
			// Activated and the second clears contacts and unregisters.
			float cycle = 0;
			if (ElapseTime >= cycle)
			{
				Activated = false;
			}
		}
		else
		{
			float remains = 0;
			if (ElapseTime >= remains)
			{
				contactList.Clear();
				SkillManager.RemoveMobActiveSkill(this);
			}
		}

		ElapseTime += Time.fixedDeltaTime;
	}

	public override IEnumerator OnSkillCollision(Unit unit)
	{
		if (IsTarget(Owner, unit, SkillTargetType.TARGET_ENEMY))
		{
			StartCoroutine(Owner.SkillAttack(unit, this));
			Vector3 direction = GetKnockbackDirection(Owner, unit, skillData.SkillInfo.knockbackDirectionType);
			// Knockback speed and distance are converted from user meters to game meters here.
			unit.Impulse(direction, GameMeterData.UserMeterToGameMeter(skillData.SkillInfo.knockbackSpeed), GameMeterData.UserMeterToGameMeter(skillData.SkillInfo.knockbackDistance), Owner);
		}
		yield break;
	}
}
