using UnityEngine;
using System.Collections.Generic;

public class ActiveSkillFocusPW : ActiveSkillTracking
{
	//-----------------------------------------------------------//
	//	METHODS
	//-----------------------------------------------------------//
	public override void Fire()
	{
		SOTrackingBullet bullet			= SOTrackingBullet.soTrackingBulletGameObjectPool.Get();
		Vector3 direction				= Quaternion.AngleAxis(fireCount * 45, Vector3.forward) * Vector3.up;
		bullet.transform.position		= transform.position + direction.normalized * 0.5f;
		bullet.Direction				= direction;
		List<Unit> unitList				= EntityManager.ActiveUnitList;
		List<Unit> mobList				= unitList.FindAll(u=>u.IsMob);
		// Ascending sort on IB_ATTACK_DAMAGE, so mobList[0] is the mob with the lowest value.
		// UpdateTime skips a shot with no active mob. The target is chosen once, at fire time.
		mobList.Sort(delegate (Unit a, Unit b)
		{
			float aAttack = a.GetData(InGameData.Param.IB_ATTACK_DAMAGE.ToString());
			float bAttack = b.GetData(InGameData.Param.IB_ATTACK_DAMAGE.ToString());
			
			if (aAttack > bAttack) return 1;
			if (aAttack < bAttack) return -1;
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
