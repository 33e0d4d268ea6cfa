/*
 * A self-destruct skill. OnExecute always plays the self-bomb effect in place of the configured
 * one and registers with SkillManager. Enemies reported to OnSkillCollision take the owner's skill
 * attack and a knockback, and when UpdateTime unregisters the skill on its second call, it also
 * kills the owner.
 */
using UnityEngine;
using System.Collections;
using FrigLib;

public class MobActiveSkillSuicideAttack : MobActiveSkill
{
	public override IEnumerator OnExecute()
	{
		Activated = true;
		transform.position = new Vector3(Owner.CenterTransform.position.x, Owner.CenterTransform.position.y, 0);

		fxName = "ef_gimmick_selfbomb";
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

				// The owner's death effect is suppressed, its HP is set to zero and Kill runs with
				// no delay. The callback broadcasts OnGetUnitCard for the killed unit to
				// IGameEventHandler receivers.
				Owner.EnableDeadFX = false;
				Owner.SetHP(0);
				Owner.Kill(0f, (target) =>
				{
					BroadcastSystem.Execute<IGameEventHandler>(null, (x, y) =>
					{
						x.OnGetUnitCard(target as Unit);
					});
				});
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
			unit.Impulse(direction, GameMeterData.UserMeterToGameMeter(skillData.SkillInfo.knockbackSpeed), GameMeterData.UserMeterToGameMeter(skillData.SkillInfo.knockbackDistance), Owner);
		}
		yield break;
	}
}
