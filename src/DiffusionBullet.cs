/*
 * Pooled projectile that flies in a straight line and hits the first enemy it touches.
 * InitGameObjectPool must run before any bullet is released. Awake sets a circle collider and
 * takes the bullet out of the skill-object registry. Fire spawns the flight effect and registers
 * it again, so only fired bullets take part in collisions. On a hit it starts the owner's skill
 * attack, sets die and plays the hit effect. OnAfterKill unregisters the bullet and returns it to
 * the pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DiffusionBullet : SkillObject, IMovableSkillObject
{
    private FXData fx;

    public string bulletFXName;
    public string hitFXName;

    public static GameObjectPool<DiffusionBullet> diffusionBulletGameObjectPool;

    private Vector3 _direction;
    private float _speed;

    public Vector3 Direction
    {
        get
        {
            return _direction;
        }
        set
        {
            _direction = value;
        }
    }

    public float Speed
    {
        get
        {
            return _speed;
        }
        set
        {
            _speed = value;
        }
    }

    public static void InitGameObjectPool()
    {
        // The create delegate builds a bare GameObject carrying this component. The release
        // delegate is empty, so Direction, Speed and the effect names stay from the last use until
        // the caller sets them again.
        diffusionBulletGameObjectPool = new GameObjectPool<DiffusionBullet>((GameObjectPool<DiffusionBullet>.CreateDelegate)delegate() {
            GameObject go = new GameObject("DiffusionBullet", new System.Type[] { typeof(DiffusionBullet) });
            return go.GetComponent<DiffusionBullet>();
        }, delegate(DiffusionBullet obj) {
        }, 64, 8
        );
    }

    protected override void Awake()
    {
        base.Awake();

        colliderType = ColliderType.Circle;
        skillObjectType = SkillObjectType.Active;
        defaultSize.MeterUser = 2.5f;
        // The radius starts as the 2.5 user-meter default converted to game meters, and SetSize
        // can replace it.
        Radius = defaultSize.MeterGame;
        // base.Awake registered the object, and it stays out of the registry until Fire.
        EntityManager.RemoveSkillObject(this);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    protected override void OnAfterKill()
    {
        EntityManager.RemoveSkillObject(this);
        // The bullet is unregistered before it goes back to the pool, so an idle pooled bullet is
        // never checked for collisions.
        diffusionBulletGameObjectPool.Release(this);
    }

    public void SetSize(float size)
    {
        Radius = size;
    }

    public void UpdateMove(float deltaTime)
    {
        // Direction is not normalized here, so its length scales the step: Direction (0,2,0),
        // Speed 3 and deltaTime 0.5 move it by (0,3,0).
        CenterPosition += Direction * Speed * deltaTime;
    }

    public override IEnumerator OnUnitCollisionEnter(Unit unit)
    {
        if (OwnerSkill.IsTarget(unit, Owner, SkillTargetType.TARGET_ENEMY))
        {
            StartCoroutine(Owner.SkillAttack(unit, OwnerSkill));
            // Marks the bullet as spent; this method does not kill it itself.
            die = true;

            FXBomb();
        }
        yield break;
    }

    public void FXBomb()
    {
        Singleton<FXManager>.Instance.ActivateFX(hitFXName, CenterPosition, true);
    }

    public override void Fire()
    {
        die = false;
        fx = Singleton<FXManager>.Instance.ActivateFX(bulletFXName, CenterPosition, true);
        // The flight effect is parented to TempTransform.
        fx.transform.parent = TempTransform;

        EntityManager.AddSkillObject(this);
    }
}
