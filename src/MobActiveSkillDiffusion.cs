/*
 * Fires rings of eight bullets from the skill's position, one ring per 0.1 seconds of ElapseTime,
 * until SkillInfo.quantity rings are out. The skill then stays registered with SkillManager until
 * the full duration has passed, and at that point it flags the bullets to die. The owner's element
 * picks the bullet and hit effects, and LoadFX preloads eight bullet effects per ring.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MobActiveSkillDiffusion : MobActiveSkill
{
	List<DiffusionBullet> bulletList = new List<DiffusionBullet>();

	string bulletFXName;
	string hitFXName;

	public int fireCount;

	public override Unit Owner
	{
		get { return base.Owner; }
		set
		{
			// An element outside these five leaves both effect names unchanged, which is null if
			// they were never set.
			base.Owner = value;
			if (Owner.Element == CharacterElement.FIRE)
			{
				bulletFXName = "ef_active_diffusion_fire_fly";
				hitFXName = "ef_active_diffusion_fire_hit";
			}
			else if (Owner.Element == CharacterElement.WATER)
			{
				bulletFXName = "ef_active_diffusion_water_fly";
				hitFXName = "ef_active_diffusion_water_hit";
			}
			else if (Owner.Element == CharacterElement.TREE)
			{
				bulletFXName = "ef_active_diffusion_tree_fly";
				hitFXName = "ef_active_diffusion_tree_hit";
			}
			else if (Owner.Element == CharacterElement.LIGHT)
			{
				bulletFXName = "ef_active_diffusion_glow_fly";
				hitFXName = "ef_active_diffusion_glow_hit";
			}
			else if (Owner.Element == CharacterElement.DARK)
			{
				bulletFXName = "ef_active_diffusion_dark_fly";
				hitFXName = "ef_active_diffusion_dark_hit";
			}
		}
	}

	public override void LoadFX()
	{
		if (SkillData != null)
		{
			Singleton<FXManager>.Instance.LoadFXSingle(SkillData.SkillInfo.fx);
			Singleton<FXManager>.Instance.LoadFXMax(bulletFXName, SkillData.SkillInfo.quantity * 8, true);
		}
	}

	public override IEnumerator OnExecute()
	{
		fireCount = 0;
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
			// At most one ring fires per call. With quantity 3, rings leave at ElapseTime 0, 0.1
			// and 0.2, and Activated drops in the same call that fires the third.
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
			// Measured from the start of the cast, not from the last ring; quantity 3 gives 2.2
			// seconds.
			float remains = 1.6f + SkillData.SkillInfo.quantity * 0.2f;

			if (ElapseTime >= remains)
			{
				for (int crtIdx = bulletList.Count - 1; crtIdx >= 0; crtIdx--)
				{
					bulletList[crtIdx].die = true;
				}

				bulletList.Clear();
				contactList.Clear();
				SkillManager.RemoveMobActiveSkill(this);
			}
		}

		ElapseTime += Time.fixedDeltaTime;
	}

	public void Fire()
	{
		for (int crtBullet = 0; crtBullet < 8; crtBullet++)
		{
			var bullet = DiffusionBullet.diffusionBulletGameObjectPool.Get();

			// Rotating up about the z axis in 45° steps gives eight evenly spaced directions. Each
			// bullet starts 0.5 units out along its direction and moves at speed 5.
			Vector3 dir = Quaternion.AngleAxis(crtBullet * 45.0f, Vector3.forward) * Vector3.up;

			bullet.transform.position = this.transform.position + dir.normalized * 0.5f;
			bullet.Direction = dir;
			bullet.Speed = 5;
			bullet.OwnerSkill = this;

			bullet.bulletFXName = bulletFXName;
			bullet.hitFXName = hitFXName;

			bullet.die = false;
			bullet.Fire();

			bulletList.Add(bullet);
		}

		fireCount++;
	}
}
