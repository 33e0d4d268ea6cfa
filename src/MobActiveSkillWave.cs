/*
 * Sends five waves from the cast position along a direction fixed at cast time, one every 0.15
 * seconds, each placed further along the line. The skill's own UpdateTime drives every live wave's
 * UpdateState. After 1.3 seconds, every wave is flagged to die and the skill unregisters.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class MobActiveSkillWave : MobActiveSkill
{
	List<SOWave> soWaveList = new List<SOWave>();

	Vector3 firePosition;
	Vector3 fireDirection;

	int fireCount;

	public Vector3 FireDirection { get { return fireDirection; } }

	/// <summary>
	/// Direction is fixed once at cast time toward the nearest living user unit; with none,
	/// targetUnit is null and the skill does not run.
	/// </summary>
	public override IEnumerator OnExecute()
	{
		Activated = true;
		transform.position = new Vector3(Owner.CenterTransform.position.x, Owner.CenterTransform.position.y, 0);

		firePosition = Owner.CenterPosition;

		List<Unit> units = EntityManager.ActiveUnitList;
		Unit targetUnit = units.Where(u => u.IsUser && u.IsAlive).OrderBy(u => Vector3.Distance(u.CenterPosition, Owner.CenterPosition)).FirstOrDefault();
		if(targetUnit == null)
		{
			Activated = false;
			yield break;
		}
		fireDirection = (targetUnit.CenterPosition - Owner.CenterPosition);
		fireDirection.Normalize();
		fireCount = 0;

		SkillManager.AddMobActiveSkill(this);
		yield break;
	}

	public override void UpdateTime()
	{
		// Existing waves are updated before a new one fires, so a wave spawned in this call gets
		// its first update on the next call.
		for (int crtIdx = 0; crtIdx < soWaveList.Count; crtIdx++)
		{
			soWaveList[crtIdx].UpdateState();
		}

		if (Activated)
		{
			if (ElapseTime >= (fireCount * 0.15f))
			{
				Fire();
			}

			if (fireCount >= 5)
			{
				Activated = false;
			}
		}
		else
		{
			float remains = 1.3f;
			if (ElapseTime >= remains)
			{
				for (int crtIdx = soWaveList.Count - 1; crtIdx >= 0; crtIdx--)
				{
					soWaveList[crtIdx].die = true;
				}

				soWaveList.Clear();
				ContactList.Clear();
				SkillManager.RemoveMobActiveSkill(this);
			}
		}

		ElapseTime += Time.fixedDeltaTime;
	}

	void Fire()
	{
		// Contacts are emptied at every wave, so entries from an earlier wave do not carry into
		// the next one.
		ContactList.Clear();

		var wave = SOWave.soWaveGameObjectPool.Get();
		wave.OwnerSkill = this;
		wave.bulletFXName = fxName;
		wave.BottomTransform.localPosition = Owner.BottomTransform.localPosition;
		// Each wave sits fireCount times 1.24 units along fireDirection; the third wave (fireCount
		// 2) is 2.48 units from firePosition.
		wave.transform.position = firePosition + fireDirection * (fireCount * 0.062f * 20.0f);
		wave.Fire();
		soWaveList.Add(wave);

		fireCount++;
	}
}
