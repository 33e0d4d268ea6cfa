/*
 * Pooled homing projectile that steers toward Target, speeds up and turns more sharply over time.
 * InitGameObjectPool must run before any release. Fire resets speed and steering, spawns the
 * flight effect and registers the bullet. UpdateMove needs Target to be set. On contact it attacks
 * only if the unit is its Target and an enemy, then sets die and plays the hit effect. OnAfterKill
 * unregisters the bullet and returns it to the pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SOTrackingBullet : SkillObject, IMovableSkillObject
{
    private FXData fx;

    public string bulletFXName;
    public string hitFXName;

    public static GameObjectPool<SOTrackingBullet> soTrackingBulletGameObjectPool;
    
    [SerializeField]
    private Vector3 _direction;

    [SerializeField]
    private float _speed;

    /// <summary>
    /// How strongly each step turns toward the target. Fire starts it at 0.01 and UpdateMove raises
    /// it.
    /// </summary>
    public float lerpT;

    public Vector3 Direction
    {
        get
        {
            return _direction;
        }
        set
        {
            // Stored normalized, so Speed alone sets units per second.
            _direction = value.normalized;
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
        soTrackingBulletGameObjectPool = new GameObjectPool<SOTrackingBullet>((GameObjectPool<SOTrackingBullet>.CreateDelegate)delegate() {
            GameObject go = new GameObject("SOTrackingBullet", new System.Type[] { typeof(SOTrackingBullet) });
            return go.GetComponent<SOTrackingBullet>();
        }, delegate(SOTrackingBullet obj) {
        }, 64, 8
        );
    }

    protected override void Awake()
    {
        base.Awake();

        colliderType = ColliderType.Circle;
        skillObjectType = SkillObjectType.Active;
        defaultSize.MeterUser = 2.5f;
        
        Radius = defaultSize.MeterGame;
        EntityManager.RemoveSkillObject(this);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    protected override void OnAfterKill()
    {
        EntityManager.RemoveSkillObject(this);
        soTrackingBulletGameObjectPool.Release(this);
    }

    public void SetSize(float size)
    {
        Radius = size;
    }

    public void UpdateMove(float deltaTime)
    {
        CenterPosition += Direction * Speed * deltaTime;
        // Blends the heading toward the target offset, and the setter normalizes the result.
        // Vector3.Lerp clamps t to [0,1], so any lerpT of 1 or more aims straight at the target.
        Direction = Vector3.Lerp(Direction, Target.CenterPosition - CenterPosition, lerpT);
        // Speeds up by 8 per second up to 11. Starting from 1, it reaches the cap after 1.25
        // seconds.
        Speed += 8 * deltaTime;
        Speed = Mathf.Clamp(Speed, 0, 11);
        // Starting from 0.01, lerpT reaches 1 after about 3.96 seconds.
        lerpT += 0.25f * deltaTime;
        lerpT = Mathf.Clamp(lerpT, 0, 1.1f);
    }

    public override IEnumerator OnUnitCollisionEnter(Unit unit)
    {
        // Other enemies in the way are passed through.
        if (OwnerSkill.IsTarget(unit, Owner, SkillTargetType.TARGET_ENEMY) && unit == Target)
        {
            StartCoroutine(Owner.SkillAttack(unit, OwnerSkill));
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
        fx.transform.parent = TempTransform;
       
        Speed = 1;
        lerpT = 0.01f; 
      
        EntityManager.AddSkillObject(this);
    }
}
