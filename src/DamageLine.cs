/*
 * Draws a damage field stretched between two units. Awake moves the object from the skill-object
 * registry into the damage-line registry, uses a rectangle collider box, and spawns a field effect
 * parented to CenterTransform. Once SetUnits has given both ends, Update places, turns and
 * stretches the object each frame. Touching units does nothing in OnUnitCollisionEnter.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DamageLine : SkillObject
{
    private Unit unitA;
    private Unit unitB;
    private FXData fx;
    private float damage = 100;

    public void SetUnits(Unit a, Unit b)
    {
        unitA = a;
        unitB = b;
    }

    public void SetDamage(float damage)
    {
        this.damage = damage;
    }

    public void RemoveSelf()
    {
  
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // The effect is killed only while the application is not quitting.
        if (Singleton<AppManager>.IsApplicationQuitting == false)
            fx.Kill();
    }

    protected override void Awake()
    {
        base.Awake();

        // base.Awake has just added this object as a skill object, so this must come after it to
        // leave the object only in the damage-line list.
        EntityManager.RemoveSkillObject(this);
        EntityManager.AddDamageLineObject(this);

        colliderType = ColliderType.Rect;
        skillObjectType = SkillObjectType.Active;

        fx = Singleton<FXManager>.Instance.ActivateFX("ef_gimmick_damage_field", true);
        // With an identity local transform under CenterTransform, the effect follows the line's
        // position, rotation and stretch.
        fx.transform.parent = CenterTransform;
        fx.transform.localScale = Vector3.one;
        fx.transform.localRotation = Quaternion.identity;
               fx.transform.localPosition = Vector3.zero;

        Animator animator = fx.GetComponent<Animator>();
        animator.SetBool("end", false);

        entityCollider = new EntityColliderBox();
    }

    void Update()
    {
        // Until both units are set, the line keeps its last placement.
        if ((unitA != null) && (unitB != null))
        {
            Vector3 aPos = unitA.CenterTransform.position;
            Vector3 dir = (unitB.CenterTransform.position - aPos);
            dir = dir.normalized;
           
            float dis = Vector3.Distance(unitA.CenterTransform.position, unitB.CenterTransform.position);
            // Midpoint of the two centers: A at (0,0,0) and B at (4,0,0) give dir (1,0,0), dis 4
            // and position (2,0,0).
            aPos = aPos + (dir * dis * 0.5f);
            transform.position = aPos;

            // Turning dir 90 degrees about Z and mapping up onto it lays the local x axis along A
            // to B. For dir (1,0,0) this gives (0,1,0) and an identity rotation.
            dir = Quaternion.Euler(0, 0, 90) * dir;
            transform.rotation = Quaternion.FromToRotation(Vector3.up,dir);

            // Only x is stretched, at 2.4 units of distance per unit of scale, so a distance of 4
            // gives about 1.67. The y and z scales are kept.
            float scale = dis / 2.4f;
            Vector3 sc = transform.localScale;
            sc.x = scale;
            transform.localScale = sc;
        }
    }

    public override IEnumerator OnUnitCollisionEnter(Unit unit)
    {
        yield break;
    }


}
