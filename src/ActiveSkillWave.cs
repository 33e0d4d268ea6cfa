using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Miririo;

/// <summary>
/// 웨이브 스킬(Active Skill) 실행을 정의한다.
/// </summary>
public class ActiveSkillWave : ActiveSkill
{
	/// <summary>
	/// 웨이브 스킬(Active Skill)의 발사 방향을 반환한다.
	/// </summary>
	public Vector3 FireDirection
	{
		get
		{ 
			return fireDirection;
		}
	}
	
	
	/// <summary>
	/// 웨이브 스킬(Active Skill)을 실행한다.
	/// </summary>
	public override IEnumerator OnExecute()
	{
		Activated = true;
		transform.position = new Vector3(Owner.CenterTransform.position.x, Owner.CenterTransform.position.y, 0.0f);
		firePosition = Owner.CenterPosition;

		List<Unit> unitList = EntityManager.ActiveUnitList;
		// The nearest living mob fixes the direction for the whole wave; with no living mob this
		// is null and the skill does not run.
		Unit targetUnit = unitList.Where(u => u.IsMob && u.IsAlive).OrderBy(u => Vector3.Distance( u.CenterPosition, Owner.CenterPosition )).FirstOrDefault();
		if(targetUnit == null)
		{
			Activated = false;
			yield break;
		}

		fireDirection = targetUnit.CenterPosition - Owner.CenterPosition;
		fireDirection.Normalize();
		fireCount = 0;

		SkillManager.AddActiveSkill(this);
		yield break;
	}

	/// <summary>
	/// 웨이브 스킬(Active Skill)의 지속할 시간을 설정한다.
	/// </summary>
	public override void UpdateTime()
	{
		// Existing waves are updated before new ones fire, so a wave fired this step first updates
		// on the next step.
		for(int i = 0; i < soWaveList.Count; ++i)
		{
			soWaveList[i].UpdateState();
		}

		if(Activated)
		{
			// Five waves fire 0.15 seconds apart, the last at 0.6 seconds; the skill ends at 1.3
			// seconds.
			if(ElapseTime >= fireCount * 0.15f) {
				Fire();
			}

			if(fireCount >= 5) {
				Activated = false;
			}
		}
		else
		{
			if (ElapseTime >= 1.3f)
			{
				for(int i = soWaveList.Count - 1; i >= 0; --i) {
					soWaveList[i].die = true;
				}
				soWaveList.Clear();
				ContactList.Clear();
				SkillManager.RemoveActiveSkill(this);
			}
		}

		ElapseTime += Time.fixedDeltaTime;
	}

	/// <summary>
	/// 웨이브 스킬(Active Skill)의 발사를 제어한다.
	/// </summary>
	private void Fire()
	{
		// Clearing contacts per wave lets each new wave hit units an earlier wave already hit.
		ContactList.Clear ();

		SOWave soWave = SOWave.soWaveGameObjectPool.Get();

		soWave.OwnerSkill = this;
		soWave.bulletFXName = fxName;
		soWave.BottomTransform.localPosition = Owner.BottomTransform.localPosition;
		// Waves step forward 1.24 units each (0.062 * 20), so the fifth sits 4.96 units from the
		// fire position.
		soWave.transform.position = firePosition + fireDirection * (fireCount * 0.062f * 20.0f);
		soWave.Fire ();
		soWaveList.Add (soWave);
		fireCount++;
	}

	private Vector3 firePosition;
	private Vector3 fireDirection;

	private List<SOWave> soWaveList = new List<SOWave>();
	private int fireCount = 0;
}
