/*
 * Turns a mob's active skill into a rectangular damage field. The field hurts user attackers that
 * touch it and lasts for a set number of turns. OnChangeOwnerSkill copies the skill's type, kind,
 * damage, turn count and size from the owner's MobActiveSkill. ComputeEffectPosition then places
 * and rotates the field and its collider according to the kind. UpdateTurn counts the turns down,
 * and Explode kills the field once the count is zero or less. ToJson and FromJson save and restore
 * the owner, owner skill, center and remaining turns, and FromJson reruns the placement.
 */
using UnityEngine;
using Utils;
using System.Collections;
using Unit_DamageReceivedType;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using CodeStage.AntiCheat.ObscuredTypes;

public class DamageField : SkillObject, ITurnableSkillObject, IGameSave
{
    /// <summary>
    /// Holds the six looping effect pieces made in Awake; OnKilling plays their end animation and
    /// OnDestroy kills them.
    /// </summary>
    List<FXData> fxList = new List<FXData>();

    public int damage = 1000;

    int _currentTurn;
    public int CurrentTurn
    {
        get
        {
            return _currentTurn;
        }
        set
        {
            _currentTurn = value;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        colliderType = ColliderType.Rect;
        skillObjectType = SkillObjectType.Active;

        // Lays six effect pieces along the local x axis at -5, -3, -1, 1, 3 and 5, two units
        // apart, so together they span the 10-wide box collider set in OnChangeOwnerSkill.
        for (int i = 0; i < 6; ++i)
        {
            FXData fx = Singleton<FXManager>.Instance.ActivateFX("ef_gimmick_damage_field", true);
            fx.transform.parent = CenterTransform;
            fx.transform.localScale = Vector3.one;
            fx.transform.localRotation = Quaternion.identity;
            fx.transform.localPosition = new Vector3(-5f + (i * 2f), 0, 0);

            Animator animator = fx.GetComponent<Animator>();
            animator.SetBool("end", false);

            fxList.Add(fx);
        }

        // The collider is only sized later, in OnChangeOwnerSkill, and ComputeEffectPosition casts
        // it back to EntityColliderBox to set its angle.
        entityCollider = new EntityColliderBox();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // While the application is quitting, the effects are left alone instead of being killed
        // one by one.
        if (!Singleton<AppManager>.IsApplicationQuitting)
        {
            for (int i = 0; i < fxList.Count; ++i)
            {
                fxList[i].Kill();
            }
        }
    }

    public override void OnChangeOwnerSkill()
    {
        // Only a MobActiveSkill owner configures the field; any other owner type leaves damage at
        // its default of 1000 and the turn count unchanged.
        MobActiveSkill mobSkill = OwnerSkill as MobActiveSkill;
        if (mobSkill != null)
        {
            skillType = (int)mobSkill.SkillData.SkillInfo.type;
            skillKind = mobSkill.SkillData.SkillInfo.kind;
            SetDamage(mobSkill.SkillData.attackRatioValue);
            // A skill turn value of 0 falls back to a 3-turn lifetime.
            if (mobSkill.SkillData.turn == 0)
                SetTurn(3);
            else
                SetTurn(mobSkill.SkillData.turn);
            Radius = mobSkill.SkillData.SkillInfo.size.MeterGame;
            EntityColliderBox entColli = (EntityColliderBox)entityCollider;
            // A thin 10 by 0.15 strip; its angle is set afterwards by ComputeEffectPosition.
            entColli.size = new Vector2(10f, 0.15f);
        }
    }

    protected override IEnumerator OnKilling() //스킬 사라지는 모션 처리를 위해 죽이기 재정의
    {

        for (int i = 0; i < fxList.Count; i++)
        {
            Animator animator = fxList[i].GetComponent<Animator>();
            // Setting "end" on every piece starts their disappearing animation, and the two-second
            // wait below gives it time to play before OnAfterKill destroys the object.
            animator.SetBool("end", true);
        }


        yield return new WaitForSeconds(2f);
    }

    //스킬 사라지고 실제 딥하게 지워진다.
    protected override void OnAfterKill()
    {
        Destroy(gameObject);
    }

    //===============================================
    // IGameSave
    //===============================================

    [System.Serializable]
    private class Data
    {
        /// <summary>
        /// These fields match the keys ToJson writes: Z00 owner unit uid, Z01 owner skill uid, A01
        /// center position, A02 remaining turns.
        /// </summary>
        public long Z00;
        public long Z01;
        public Vector2Serialize A01;
        public int A02;
    }

    public void FromJson(string json)
    {
        var data = JsonConvert.DeserializeObject<Data>(json);

        Unit owner = EntityManager.GetUnitByUid(data.Z00);
        // When no unit has the saved uid, for example because 0 was saved for a missing owner,
        // OwnerSkill is not assigned.
        if (owner != null)
            OwnerSkill = owner.Mob.GetMobActiveSkillByUid(data.Z01);

        CenterPosition = data.A01;
        SetTurn(data.A02);

        ComputeEffectPosition();
    }

    public string ToJson()
    {
        JObject jobject = new JObject();

        // Writes 0 when there is no owner or owner skill, so FromJson can still read the record.
        jobject["Z00"] = Owner ? Owner.Uid : 0L;
        jobject["Z01"] = OwnerSkill ? OwnerSkill.Uid : 0;
        jobject["A01"] =  JObject.FromObject(new Vector2Serialize(CenterPosition));
        jobject["A02"] = CurrentTurn;

        return JsonConvert.SerializeObject(jobject);
    }

    public void ComputeEffectPosition()
    {
        EntityColliderBox ecBox = (EntityColliderBox)entityCollider;

        // Kind 1 lies flat at x 0, kind 2 stands upright at y -2, and kinds 3 and 4 are tilted to
        // 45 and -45 degrees; any other kind leaves the transform and collider angle untouched.
        if(skillKind == 1)
        {
            transform.position = new Vector3(0,transform.position.y,0);
            ecBox.angle = 0;
        }

        if (skillKind == 2)
        {
            transform.localRotation = Quaternion.Euler(0f, 0f, 90f);
            transform.position = new Vector3(transform.position.x, -2f,0);
            ecBox.angle = 90;
        }
        if (skillKind == 3)
        {
            transform.localRotation = Quaternion.Euler(0f, 0f, 45f);
            // Shifting both axes by -(y + 0.25) always ends at y -0.25; for example, at (2, 1) the
            // shift is (-1.25, -1.25), which gives (0.75, -0.25).
            transform.position += new Vector3(-(transform.position.y + 0.25f), -(transform.position.y + 0.25f), 0f);
            ecBox.angle = 45;
        }
        if (skillKind == 4)
        {
            transform.localRotation = Quaternion.Euler(0f, 0f, -45f);
            // The mirror of kind 3: x moves by +(y + 0.25), so (2, 1) becomes (3.25, -0.25).
            transform.position += new Vector3((transform.position.y + 0.25f), -(transform.position.y + 0.25f), 0f);
            ecBox.angle = -45;
        }
    }

    public void SetDamage(int damage)
    {
        this.damage = damage;
    }

    public void SetTurn(int turn)
    {
        CurrentTurn = turn;
    }

    public void UpdateTurn()
    {
        // Each call removes one turn; from 3, three calls reach 0, and the next Explode kills the
        // field.
        CurrentTurn--;
        SetTurn(CurrentTurn);
    }

    //===============================================
    // Event Handler
    //===============================================

    public override IEnumerator OnUnitCollisionEnter(Unit unit)
    {
        // Only user units that are attacking take damage; mobs and idle user units pass through.
        if (unit.Attacker && unit.IsUser)
        {
            // A unit holding this anti skill sees the anti effect and takes no damage.
            if(unit.state3.HasAntiSkill(6008))
            {
                unit.FXControl.ShowFX(UnitFXControl.UnitFXType.FX_ANTI);
                yield break;
            }

            unit.DamageHPWithCheckAntiSkill(Owner, damage, skillType);
            Singleton<FXManager>.Instance.ActivateFX("ef_gimmick_damage_field_Hit", unit.CenterPosition, true);
        }
        yield break;
    }

    public override bool Explode()
    {
        // At zero or fewer turns the field marks itself dead and starts Kill, which runs OnKilling
        // and then OnAfterKill; otherwise it stays.
        if (CurrentTurn <= 0)
        {
            die = true;
            Kill();
            return true;
        }

        return false;
    }
}
