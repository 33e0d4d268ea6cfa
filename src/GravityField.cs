/*
 * A gravity field skill object that slows enemies who enter it. Awake sets it up as a circular
 * ability with a default size of 21.21 user meters. OnChangeOwnerSkill centers it on its owner and
 * attaches a gravity effect. SetSize scales the field and effect to a chosen radius. Any attacking
 * unit hostile to the owner gets ReduceMovement on entering. OnAfterKill kills the effect and
 * destroys the object.
 */
using UnityEngine;
using System.Collections;
using Utils;
using MovementEffect;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using CodeStage.AntiCheat.ObscuredTypes;

public class GravityField : SkillObject
{
    public GameObject prefab = null;
    public GameObject targetObject = null;
    public float defaultParticleScale;
    public GameObject fx;

    public FXData fxA;

    public GravityField()
    {
        
    }

    protected override void Awake()
    {
        base.Awake();

        skillObjectType = SkillObjectType.Ability;
        colliderType = ColliderType.Circle;
        // This default size is the reference that SetSize divides by when working out the scale.
        defaultSize.MeterUser = 21.21f;
    }

    public override void OnChangeOwnerSkill()
    {
        transform.position = Owner.CenterPosition; 
        fxA = Singleton<FXManager>.Instance.ActivateFX("ef_active_gravity", Owner.CenterPosition, true);
        fxA.transform.parent = BodyTransform;
        // The effect is attached to the body at its local origin, so it follows the field; its
        // starting particle size is stored right after.
        fxA.transform.Reset();

        ParticleSystem ps = fxA.GetComponentInChildren<ParticleSystem>();
        defaultParticleScale = ps.startSize;
    }

    protected override void OnAfterKill()
    {
        // Detaches from its parent before the effect is killed and the object destroyed.
        transform.parent = null;

        fxA.Kill();
        fxA = null;

        Destroy(gameObject);
    }

    public override IEnumerator OnUnitCollisionEnter(Unit unit)
    {
        // Only attacking units that are enemies of the owner are slowed; the owner's allies are
        // not affected.
        if (unit.Attacker && Unit.IsEnemyRelationship(Owner, unit))
            unit.ReduceMovement();
        yield break;
    }

    public void SetSize(float size, float parentScale)
    {
        Radius = GameMeterData.UserMeterToGameMeter(size);

        // Radius over the default game size, divided by the parent's scale so the parent's scale
        // cancels out; a radius half the default with parentScale 2 gives 0.5 / 2 = 0.25.
        float scale = (Radius / defaultSize.MeterGame) / parentScale;
        transform.localScale = new Vector3(scale, scale, 1.0f);

        // Needs fxA, so OnChangeOwnerSkill must have run first.
        fxA.SetParticleScale(scale);
    }
}
