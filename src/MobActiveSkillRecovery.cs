/*
 * Registers with SkillManager for two UpdateTime calls. Collisions heal instead of harm: the owner
 * or a teammate recovers a percentage of HP equal to the skill's attack ratio.
 */
using UnityEngine;
using System.Collections;

public class MobActiveSkillRecovery : MobActiveSkill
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
		// The target flags are combined, so either the owner itself or a teammate qualifies and
		// enemies are ignored.
		if (IsTarget(Owner, unit, SkillTargetType.TARGET_ME | SkillTargetType.TARGET_TEAM))
		{
			unit.RecoveryHPPercent(Owner, SkillData.attackRatioValue, 0f);
		}
		yield break;
	}
}
