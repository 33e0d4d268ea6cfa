using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

public class SOShield : SkillObject, ITurnableSkillObject, IGameSave
{
    private GameObject numberTurnLabel;
    private int _turn;

    public int CurrentTurn
    {
        get
        {
            return _turn;
        }
        set
        {
            _turn = value;
        }
    }

    protected override void Awake()
    {
        base.Awake();
    }
    
    /// <summary>
    /// Needs Owner, so it can run only after OwnerSkill is assigned.
    /// </summary>
    public void initShield()
    {
        colliderType = ColliderType.Circle;
        skillObjectType = SkillObjectType.Active;

        defaultSize.MeterUser = 2.5f;

        // The zone prefab is chosen by the owner's side, team or enemy.
        GameObject eS = GameObject.Instantiate(ResourceHelper.LoadPrefab(Owner.IsUser?"Game/ef_active_protectzone_team":"Game/ef_active_protectzone_enemy"));
        eS.name = "Entity Shield";
        eS.transform.parent = BodyTransform;
        eS.transform.Reset();
        eS.transform.localScale = new Vector3(0.6f, 0.6f, 1f);
        GameObject numberTurn = ResourceHelper.LoadPrefab("Game/NumberTarget");
        numberTurnLabel = GameObject.Instantiate(numberTurn);
        // The label is a separate object that follows the shield, and OnDestroy destroys it
        // separately.
        FollowObject fo = numberTurnLabel.GetComponent<FollowObject>();
        fo.targetObject = gameObject;
        fo.offset = new Vector3(0.25f, -0.25f, 0);

        BottomTransform.localPosition = new Vector3(0, -0.14f, 0);

        CenterTransform.localPosition = new Vector3(0, 0.21f, 0);

        CreateShadow();
    }

    protected override void OnDestroy()
    {
        NGUITools.Destroy(numberTurnLabel);

        base.OnDestroy();
    }

    protected override void OnBeforKill()
    {
        DeleteShadow();
    }

    protected override void OnAfterKill()
    {
        Destroy(gameObject);
    }

    public override void OnChangeOwnerSkill()
    {
        // Runs first so that the shadow and label exist before SetSize and SetTurn use them.
        initShield();

        ActiveSkillShield activeSkillShield = OwnerSkill as ActiveSkillShield;

        if (activeSkillShield != null)
        {
            skillType = (int)activeSkillShield.SkillData.SkillInfo.type;
            SetSize(activeSkillShield.SkillData.SkillInfo.size.MeterGame);
           
    
            // The skill's quantity sets how many turns the shield lasts.
            SetTurn(activeSkillShield.SkillData.SkillInfo.quantity);
        }
    }

    public void FromJson(string json)
    {
        var anonymousType = new { Z00 = 0L, Z01 = 0L, A01 = new Vector2Serialize(0, 0), A02 = 0 };
        var obj = JsonConvert.DeserializeAnonymousType(json, anonymousType);

        Unit unit = EntityManager.GetUnitByUid(obj.Z00);

        // Size and turns are set by OnChangeOwnerSkill only when the skill is an
        // ActiveSkillShield. The saved turn count is applied by SetTurn below either way.
        if (unit != null)
            OwnerSkill = unit.Mob.GetMobActiveSkillByUid(obj.Z01);

        CenterPosition = obj.A01;
        SetTurn(obj.A02);
    }

    public string ToJson()
    {
        JObject jsonObj = new JObject();
        jsonObj["Z00"] = Owner ? Owner.Uid : 0;

        jsonObj["Z01"] = OwnerSkill ? OwnerSkill.Uid : 0;
        jsonObj["A01"] = JObject.FromObject(new Vector2Serialize(CenterPosition));
        jsonObj["A02"] = CurrentTurn;

        return JsonConvert.SerializeObject(jsonObj);
    }

    public void SetSize(float size)
    {
        Radius = size;
        
        float radiusRatio = Radius / defaultSize.MeterGame;
        //set shadow size
        Shadow.transform.localScale = new Vector3(Radius / 0.5f, Radius / 0.5f, 1.0f);

        transform.localScale = new Vector3(radiusRatio, radiusRatio, 1f);
    }

    public void SetTurn(int turn)
    {
        CurrentTurn = turn;

        // The count is always stored, but the label changes only for values of 0 or more and only
        // once initShield has made it. At -1 the label keeps its old text.
        if (turn >= 0 && numberTurnLabel != null)
            numberTurnLabel.GetComponent<UILabel>().text = turn.ToString();
    }

    public void UpdateTurn()
    {
        _turn--;

        SetTurn(_turn);
    }

    public override bool Explode()
    {
        if (CurrentTurn <= 0)
        {
            List<Unit> activeUnitList = EntityManager.ActiveUnitList;

            for (int i = 0; i < activeUnitList.Count; ++i)
            {
                Unit unit = activeUnitList[i];

                // Only units of the owner's type are affected.
                if (unit.UnitType == Owner.UnitType)
                {
                    // Overlapping units lose the flag because the shield is ending.
                    if (Entity.IsCollision(unit, this))
                        unit.IsInsideShield = false;
                }
            }

            die = true;

            FXBomb();

            Kill();

            return true;
        }

        return false;
    }

    public void FXBomb()
    {
    }

    public override IEnumerator OnUnitCollisionEnter(Unit unit)
    {
        if (unit.UnitType == Owner.UnitType)
            unit.IsInsideShield = true;

        yield break;
    }

    public override IEnumerator OnUnitCollisionStay(Unit unit)
    {
        // Sets the flag again on every contact while the unit stays inside.
        if (unit.UnitType == Owner.UnitType)
            unit.IsInsideShield = true;

        yield break;
    }

    public override IEnumerator OnUnitCollisionExit(Unit unit)
    {
        // Units of the owner's type lose the flag when they leave.
        if (unit.UnitType == Owner.UnitType)
            unit.IsInsideShield = false;

        yield break;
    }
}
