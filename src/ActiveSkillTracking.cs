using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Miririo;

/// <summary>
/// 추적 탄 스킬(Active Skill) 실행을 정의한다.
/// </summary>
public class ActiveSkillTracking : ActiveSkill
{
	/// <summary>
	/// 추적 탄 스킬(Active Skill)의 소유자(Unit)를 반환한다.
	/// </summary>
	public override Unit Owner
	{
		get
		{
			return base.Owner;
		}

		set
		{
			base.Owner = value;

			// Elements other than the five listed leave both FX names unset, so LoadFX would then
			// be asked to load null names.
			if(Owner.Element == CharacterElement.FIRE) {
				bulletFXName = "ef_active_tracking_fire";
				hitFXName = "ef_active_diffusion_fire_hit";
			}
			else if(Owner.Element == CharacterElement.WATER) {
				bulletFXName = "ef_active_tracking_water";
				hitFXName = "ef_active_diffusion_water_hit";
			}
			else if(Owner.Element == CharacterElement.TREE) {
				bulletFXName = "ef_active_tracking_tree";
				hitFXName = "ef_active_diffusion_tree_hit";
			}
			else if(Owner.Element == CharacterElement.LIGHT) {
				bulletFXName = "ef_active_tracking_glow";
				hitFXName = "ef_active_diffusion_glow_hit";
			}
			else if(Owner.Element == CharacterElement.DARK) {
				bulletFXName = "ef_active_tracking_dark";
				hitFXName = "ef_active_diffusion_dark_hit";
			}
			else {
			}
		}
	}

	/// <summary>
	/// 추적 탄 스킬(Active Skill)이 필요로 하는 FX파일을 로딩한다.
	/// </summary>
	public override void LoadFX ()
	{
		if(SkillData != null) {
			Singleton<FXManager>.Instance.LoadFX(SkillData.SkillInfo.fx, true);
			// Eight instances per shot are preloaded for the bullet and hit FX, e.g. quantity 3
			// reserves 24 of each.
			Singleton<FXManager>.Instance.LoadFXMax(bulletFXName, SkillData.SkillInfo.quantity * 8, true);
			Singleton<FXManager>.Instance.LoadFXMax(hitFXName, SkillData.SkillInfo.quantity * 8, true);
		}
	}

	/// <summary>
	/// 추적 탄 스킬(Active Skill)을 실행한다.
	/// </summary>
	public override IEnumerator OnExecute()
	{
		fireCount = 0;

		Activated = true;
		transform.position = new Vector3(Owner.CenterTransform.position.x, Owner.CenterTransform.position.y, 0.0f);

		SkillManager.AddActiveSkill(this);
		yield break;
	}

	/// <summary>
	/// 추적 탄 스킬(Active Skill)의 지속할 시간을 설정한다.
	/// </summary>
	public override void UpdateTime()
	{
		if(Activated)
		{
			// Shots are spaced 0.1 seconds apart: shot n fires once ElapseTime reaches n * 0.1, so
			// at most one shot fires per fixed step.
			if(ElapseTime >= fireCount * 0.1f) {
				// A shot with no active mob is skipped, so Fire always finds a target.
				if(EntityManager.ActiveUnitList.Exists((u) => { return u.IsMob; }))
					Fire();
				else
					fireCount++;
			}

			if(fireCount >= SkillData.SkillInfo.quantity) {
				Activated = false;
			}
		}
		else {
			// Cleanup waits 1.6 seconds plus 0.2 per shot after start, e.g. quantity 5 gives 2.6
			// seconds, leaving time for bullets in flight.
			if (ElapseTime >= 1.6f + (SkillData.SkillInfo.quantity * 0.20f)){
				bulletList.Clear();
				ContactList.Clear();
				SkillManager.RemoveActiveSkill(this);
			}
		}

		// Time advances by the fixed step, so this is expected to run once per FixedUpdate.
		ElapseTime += Time.fixedDeltaTime;
	}

	/// <summary>
	/// 추적 탄 스킬(Active Skill)의 발사를 제어한다.
	/// </summary>
	public virtual void Fire()
	{
		SOTrackingBullet soTrackingBullet = SOTrackingBullet.soTrackingBulletGameObjectPool.Get();

		// Each shot leaves at a 45 degree step around the caster, starting straight up, so eight
		// shots complete a full circle.
		Vector3 dir = Quaternion.AngleAxis((fireCount) * (45.0f), Vector3.forward) * Vector3.up;
		soTrackingBullet.transform.position = transform.position + dir.normalized * 0.5f;
		soTrackingBullet.Direction = dir;

		List<Unit> unitList = EntityManager.ActiveUnitList;
		List<Unit> mobUnitList = unitList.FindAll((u) => { return u.IsMob; });

		// Mobs are sorted nearest first by squared distance, which keeps the order of plain
		// distance without a square root.
		mobUnitList.Sort((Unit a, Unit b) =>
		{
			Vector3 c1 = Owner.CenterPosition - a.CenterPosition;
			Vector3 c2 = Owner.CenterPosition - b.CenterPosition;
			
			if(c1.sqrMagnitude > c2.sqrMagnitude) {
				return 1;
			}
			
			if(c1.sqrMagnitude < c2.sqrMagnitude) {
				return -1;
			}
			
			return 0;
		});

		// Shots cycle through mobs from nearest to farthest; with 3 mobs, shots 0..4 go to mobs
		// 0,1,2,0,1. UpdateTime skips a shot with no active mob, so the list is never empty here.
		int index = fireCount % mobUnitList.Count;
		soTrackingBullet.Speed = 1.0f;
		soTrackingBullet.OwnerSkill = this;
		// The bullet receives fxName rather than bulletFXName.
		soTrackingBullet.bulletFXName = fxName;
		soTrackingBullet.hitFXName = hitFXName;
		soTrackingBullet.die = false;
		soTrackingBullet.Target = mobUnitList[index];
		soTrackingBullet.Fire ();
		bulletList.Add(soTrackingBullet);
		fireCount++;
	}

	protected string bulletFXName;
	protected string hitFXName;

	public int fireCount = 0;
	protected List<SOTrackingBullet> bulletList = new List<SOTrackingBullet> ();
}
