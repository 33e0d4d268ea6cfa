/*
 * Pooled rectangular hit box for a wave skill. Awake gives it a 0.62 by 0.62 box collider and
 * takes it out of the registry. Fire turns the box to the skill's fire direction, plays the effect
 * at BottomPosition and registers it. Every enemy that enters is attacked, and the wave is not
 * spent by a hit. UpdateState sets die on every call. OnAfterKill unregisters the wave and returns
 * it to the pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SOWave : SkillObject
{
    public string bulletFXName;
    public string hitFXName;
    public static GameObjectPool<SOWave> soWaveGameObjectPool;

    public static void InitGameObjectPool()
    {
        soWaveGameObjectPool = new GameObjectPool<SOWave>((GameObjectPool<SOWave>.CreateDelegate)delegate() {
            GameObject go = new GameObject("SOWave", new System.Type[] { typeof(SOWave) });
            return go.GetComponent<SOWave>();
        }, delegate(SOWave obj) {
            // Releasing a wave calls its Reset.
            obj.Reset();
        }, 8, 8
        );
    }

    protected override void Awake()
    {
        base.Awake();

        colliderType = ColliderType.Rect;
        skillObjectType = SkillObjectType.Active;

        entityCollider = new EntityColliderBox();

        EntityColliderBox entityColliderBox = (EntityColliderBox)entityCollider;
        entityColliderBox.size = new Vector2(0.62f, 0.62f);

        EntityManager.RemoveSkillObject(this);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    protected override void OnAfterKill()
    {
        EntityManager.RemoveSkillObject(this);
        soWaveGameObjectPool.Release(this);
    }

    public void FromActiveSkillData(ExMobActiveSkill mobActiveSkillData)
    {
    }

    public override void UpdateState()
    {
        die = true;
    }

    public override IEnumerator OnUnitCollisionEnter(Unit unit)
    {
        // Does not set die, so one wave can hit several enemies.
        if (OwnerSkill.IsTarget(unit, Owner, SkillTargetType.TARGET_ENEMY) == true)
        {
            StartCoroutine(Owner.SkillAttack(unit, OwnerSkill));
        }
        yield break;
    }

    public override void Fire()
    {
        die = false;

        EntityColliderBox entityColliderBox = (EntityColliderBox)entityCollider;

        // The owner's side picks the skill type: ActiveSkillWave for the user, MobActiveSkillWave
        // otherwise. OwnerSkill must be of that type.
        if (Owner.IsUser == true)
        {
            ActiveSkillWave activeSkillWave = OwnerSkill as ActiveSkillWave;
            // Signed angle from up, negative when the direction points right: (1,0) gives -90,
            // (-1,0) gives 90 and (0,1) gives 0.
            entityColliderBox.angle = ((activeSkillWave.FireDirection.x >= 0) ? (-Vector3.Angle(Vector3.up, activeSkillWave.FireDirection)) : (Vector3.Angle(Vector3.up, activeSkillWave.FireDirection)));
        }
        else
        {
            MobActiveSkillWave mobActiveSkillWave = OwnerSkill as MobActiveSkillWave;
            entityColliderBox.angle = ((mobActiveSkillWave.FireDirection.x >= 0) ? (-Vector3.Angle(Vector3.up, mobActiveSkillWave.FireDirection)) : (Vector3.Angle(Vector3.up, mobActiveSkillWave.FireDirection)));
        }

        Singleton<FXManager>.Instance.ActivateFX(bulletFXName, BottomPosition, true);
        EntityManager.AddSkillObject(this);
    }
}
