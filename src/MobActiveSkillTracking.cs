/*
 * Fires SkillInfo.quantity homing bullets, one per 0.1 seconds of ElapseTime, each aimed at an
 * active user unit picked nearest first in rotation. The skill stays registered until 1.6 seconds
 * plus 0.2 per shot has passed. The owner's element picks the hit effect, while bullets fly with
 * the skill's own fxName, and OnExecute plays no cast effect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MobActiveSkillTracking : MobActiveSkill
{
	List<SOTrackingBullet> bulletList = new List<SOTrackingBullet>();

	string bulletFXName;
	string hitFXName;

	public int fireCount;

	public override Unit Owner
	{
		get { return base.Owner; }
		set
		{
			// An element outside these five leaves both names at their previous values.
			base.Owner = value;
			if (Owner.Element == CharacterElement.FIRE)
			{
				bulletFXName = "ef_active_tracking_fire";
				hitFXName = "ef_active_diffusion_fire_hit";
			}
			else if (Owner.Element == CharacterElement.WATER)
			{
				bulletFXName = "ef_active_tracking_water";
				hitFXName = "ef_active_diffusion_water_hit";
			}
			else if (Owner.Element == CharacterElement.TREE)
			{
				bulletFXName = "ef_active_tracking_tree";
				hitFXName = "ef_active_diffusion_tree_hit";
			}
			else if (Owner.Element == CharacterElement.LIGHT)
			{
				bulletFXName = "ef_active_tracking_glow";
				hitFXName = "ef_active_diffusion_glow_hit";
			}
			else if (Owner.Element == CharacterElement.DARK)
			{
				bulletFXName = "ef_active_tracking_dark";
				hitFXName = "ef_active_diffusion_dark_hit";
			}
		}
	}

	public override void LoadFX()
	{
		if (SkillData != null)
		{
			Singleton<FXManager>.Instance.LoadFX(SkillData.SkillInfo.fx, true);
			// With quantity 3, this preloads 24 instances each of the bullet and hit effects.
			Singleton<FXManager>.Instance.LoadFXMax(bulletFXName, SkillData.SkillInfo.quantity * 8, true);
			Singleton<FXManager>.Instance.LoadFXMax(hitFXName, SkillData.SkillInfo.quantity * 8, true);
		}
	}

	public override IEnumerator OnExecute()
	{
		fireCount = 0;
		Activated = true;
		transform.position = new Vector3(Owner.CenterTransform.position.x, Owner.CenterTransform.position.y, 0);

		SkillManager.AddMobActiveSkill(this);
		yield break;
	}

	public override void UpdateTime()
	{
		if (Activated)
		{
			// At most one shot fires per call. With quantity 4, shots are due at 0, 0.1, 0.2 and
			// 0.3 seconds, and removal follows at 2.4 seconds.
			if (ElapseTime >= (fireCount * 0.1f))
			{
				Fire();
			}

			if (fireCount >= SkillData.SkillInfo.quantity)
			{
				Activated = false;
			}
		}
		else
		{
			float remains = 1.6f + SkillData.SkillInfo.quantity * 0.2f;

			if (ElapseTime >= remains)
			{
				bulletList.Clear();
				ContactList.Clear();
				SkillManager.RemoveMobActiveSkill(this);
			}
		}

		ElapseTime += Time.fixedDeltaTime;
	}

	public void Fire()
	{
		// A skipped shot still advances fireCount, so the quantity limit is reached and the skill
		// can finish. The guard also keeps the modulo below from dividing by zero.
		if (!EntityManager.ActiveUnitList.Exists(u => u.IsUser == true))
		{
			fireCount++;
			return;
		}

		var bullet = SOTrackingBullet.soTrackingBulletGameObjectPool.Get();

		// The launch direction turns 45° per shot, so successive bullets leave in different
		// directions; shot 2 leaves at 90° from up.
		Vector3 dir = Quaternion.AngleAxis(fireCount * 45.0f, Vector3.forward) * Vector3.up;

		bullet.transform.position = this.transform.position + dir.normalized * 0.5f;
		bullet.Direction = dir;

		List<Unit> aliveUnitList = EntityManager.ActiveUnitList;
		List<Unit> userUnitList = aliveUnitList.FindAll(u => u.IsUser == true);
		// Sorted by ascending squared distance from the owner, so index 0 is the nearest user
		// unit; List.Sort gives ties no defined order.
		userUnitList.Sort((a, b) =>
		{
			Vector3 distanceA = Owner.CenterPosition - a.CenterPosition;
			Vector3 distanceB = Owner.CenterPosition - b.CenterPosition;

			if (distanceA.sqrMagnitude > distanceB.sqrMagnitude)
				return 1;
			 
			if (distanceA.sqrMagnitude < distanceB.sqrMagnitude)
				return -1;

			return 0;
		});

		// Shots cycle through targets nearest first; e.g. with 3 user units shot 4 goes to the
		// second nearest. With no user units the shot is skipped above.
		int targetIndex = fireCount % userUnitList.Count;

		bullet.Speed = 1f;
		bullet.OwnerSkill = this;

		// The bullet effect comes from fxName, which is set from SkillInfo.fx; bulletFXName is
		// used only for preloading.
		bullet.bulletFXName = fxName;
		bullet.hitFXName = hitFXName;

		bullet.die = false;
		bullet.Target = userUnitList[targetIndex];
		bullet.Fire();

		bulletList.Add(bullet);

		fireCount++;
	}
}
