/*
 * Registers with SkillManager for two UpdateTime calls. Each enemy reported to OnSkillCollision
 * gets a Wound status effect whose value is the skill's attack ratio.
 */
using UnityEngine;
using System.Collections;

public class MobActiveSkillMortalWound : MobActiveSkill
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
			// With zero thresholds, Activated clears on the first UpdateTime call and the skill
			// unregisters on the second.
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
			GameBuff.Create(GameStatusEffectType.Wound, SkillData.attackRatioValue, 0, Owner, unit, this, 4, false, true, true);
		}
		yield break;
	}
}
