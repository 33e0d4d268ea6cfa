using UnityEngine;
using System.Collections.Generic;

public class ActiveSkillFocusHP : ActiveSkillTracking
{
	//-----------------------------------------------------------//
	//	METHODS
	//-----------------------------------------------------------//
	public override void Fire()
	{
		SOTrackingBullet bullet			= SOTrackingBullet.soTrackingBulletGameObjectPool.Get();
		// The launch angle advances 45° with each bullet fired, wrapping after 8 shots.
		Vector3 direction				= Quaternion.AngleAxis(fireCount * 45, Vector3.forward) * Vector3.up;
		bullet.transform.position		= transform.position + direction.normalized * 0.5f;
		bullet.Direction				= direction;
		List<Unit> unitList				= EntityManager.ActiveUnitList;
		List<Unit> mobList				= unitList.FindAll(u=>u.IsMob);
		// Ascending HP sort, so mobList[0] is the mob with the lowest HP. UpdateTime skips a shot
		// with no active mob. The target is fixed at fire time.
		mobList.Sort(delegate (Unit a, Unit b)
		{
			if (a.HP > b.HP) return 1;
			if (a.HP < b.HP) return -1;
			return 0;
		});
		bullet.Speed					= 1;
		bullet.OwnerSkill				= this;
		bullet.bulletFXName				= fxName;
		bullet.hitFXName				= hitFXName;
		bullet.die						= false;
		bullet.Target					= mobList[0];
		bullet.Fire();
		bulletList.Add(bullet);
		fireCount++;
	}
}
