/*
 * Radial burst skill. OnExecute resets the volley counter and registers the skill. Each UpdateTime
 * call then fires at most one volley of eight pooled bullets until SkillInfo.quantity volleys are
 * out. After a fixed wait it marks every bullet dead and unregisters. The fly and hit FX names
 * come from the owner's element when Owner is assigned.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ActiveSkillDiffusion : ActiveSkill
{
	private string bulletFXName;
	private string hitFXName;
	public int fireCount;
	private List<DiffusionBullet> bulletList = new List<DiffusionBullet>();

	#region PROPERTIES
	public override Unit Owner
	{
		get { return base.Owner; }
		set
		{
			base.Owner = value;
			
			// Owner is read back after base.Owner is assigned; an element outside the five listed
			// leaves both FX names unchanged.
			if(Owner.Element == CharacterElement.FIRE)
			{
				bulletFXName = "ef_active_diffusion_fire_fly";
				hitFXName = "ef_active_diffusion_fire_hit";
			}
			else if(Owner.Element == CharacterElement.WATER)
			{
				bulletFXName = "ef_active_diffusion_water_fly";
				hitFXName = "ef_active_diffusion_water_hit";
			}
			else if(Owner.Element == CharacterElement.TREE)
			{
				bulletFXName = "ef_active_diffusion_tree_fly";
				hitFXName = "ef_active_diffusion_tree_hit";
			}
			else if(Owner.Element == CharacterElement.LIGHT)
			{
				bulletFXName = "ef_active_diffusion_glow_fly";
				hitFXName = "ef_active_diffusion_glow_hit";
			}
			else if(Owner.Element == CharacterElement.DARK)
			{
				bulletFXName = "ef_active_diffusion_dark_fly";
				hitFXName = "ef_active_diffusion_dark_hit";
			}
			else
			{
			}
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
			// Each volley has eight bullets, so quantity * 8 instances are preloaded for both the
			// fly FX and the hit FX.
			FXManager.Instance.LoadFXMax(bulletFXName, SkillData.SkillInfo.quantity * 8);
			FXManager.Instance.LoadFXMax(hitFXName, SkillData.SkillInfo.quantity * 8);
		}
	}

	public override IEnumerator OnExecute()
	{
		fireCount = 0;
		Activated = true;
		transform.position = new Vector3(Owner.CenterTransform.position.x, Owner.CenterTransform.position.y, 0f);
		FXManager.Instance.ActivateFX(fxName, new Vector3(Owner.CenterPosition.x, Owner.CenterPosition.y, 0), true);

		SkillManager.AddActiveSkill(this);

		yield break; 
	}
	
	public override void UpdateTime()
	{
		if(Activated)
		{
			// Volley n is due at n * 0.1 seconds, but one call fires at most once, so quantity 3
			// fires at 0, 0.1 and 0.2 s. Even with quantity 0 the first call fires, because 0 >= 0
			// passes before the quantity check.
			if(ElapseTime >= fireCount * 0.1f)
			{
				Fire();
			}
			
			if(fireCount >= SkillData.SkillInfo.quantity)
			{
				Activated = false;
			}
		}
		else
		{
			// This is measured from the start of execution, not from the last volley: quantity 3
			// waits 1.6 + 0.6 = 2.2 seconds before cleanup.
			if(ElapseTime >= 1.6f + SkillData.SkillInfo.quantity * 0.2f)
			{
				for(int i = bulletList.Count - 1; i >= 0; i--)
				{
					bulletList[i].die = true;
				}
				
				bulletList.Clear();
				
				ContactList.Clear();
				SkillManager.RemoveActiveSkill(this);
			}
		}
		ElapseTime += Time.fixedDeltaTime;
	}
	
	public void Fire()
	{
		for(int i = 0; i < 8; i++)
		{
			DiffusionBullet bullet = DiffusionBullet.diffusionBulletGameObjectPool.Get();
			// Rotating up about the z axis by i * 45 degrees spreads the eight bullets evenly
			// around a full circle, each starting 0.5 units from the skill's position.
			Vector3 direction = Quaternion.AngleAxis(i * 45, Vector3.forward) * Vector3.up;
			bullet.transform.position = transform.position + direction.normalized * 0.5f;
			bullet.Direction = direction;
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
