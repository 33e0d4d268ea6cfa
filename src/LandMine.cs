using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class LandMine : SkillObject, ITurnableSkillObject, IGameSave
{
    public int CurrentTurn
    {
        // Timed mine that counts down turns. Awake builds the sprite, a turn-number label in its
        // own object that follows the mine, and a shadow. Setting OwnerSkill to a MobActiveSkill
        // calls OnChangeOwnerSkill, which takes type, size, damage and turn count from the skill
        // data. UpdateTurn counts down and updates the label. Explode then damages user units
        // inside bombSize once the count reaches zero and kills the mine. A user unit that is also
        // an attacker touching the mine takes damage at once. ToJson and FromJson save and restore
        // the owner, skill, position and turn count.
        get
        {
            return _currentTurn;
        }
        set
        {
            _currentTurn = value;
        }
    }

    private GameObject numberTurnLabel;
    /// <summary>
    /// Blast radius used by Explode, separate from the collider Radius; Awake sets it to 10 user
    /// meters.
    /// </summary>
    public GameMeterData bombSize;

    private int _currentTurn;
    
    public int damage = 1000;

    protected override void Awake()
    {
        base.Awake();

        colliderType = ColliderType.Circle;
        skillObjectType = SkillObjectType.Active;
        
        defaultSize.MeterUser = 2.5f;

        bombSize.MeterUser = 10.0f;

        GameObject eS = GameObject.Instantiate(ResourceHelper.LoadPrefab("Game/LandMine"));
        eS.name = "Entity Sprite";
        // Parented under BodyTransform so the sprite moves with the body. Enter finds it again by
        // the name "Entity Sprite".
        eS.transform.parent = BodyTransform;
        eS.transform.Reset();

        GameObject numberTurn = ResourceHelper.LoadPrefab("Game/NumberTarget");
        numberTurnLabel = GameObject.Instantiate(numberTurn);
        // The label is not a child of the mine. FollowObject keeps it at the given offset from
        // this object, and OnDestroy destroys it separately.
        FollowObject fo = numberTurnLabel.GetComponent<FollowObject>();
        fo.targetObject = gameObject;
        fo.offset = new Vector3(0.25f, -0.25f, 0);

        BottomTransform.localPosition = new Vector3(0, -0.14f, 0);

        CreateShadow();
    }

    protected override void OnDestroy()
    {
        NGUITools.Destroy(numberTurnLabel);
        base.OnDestroy();
    }

    public override void OnChangeOwnerSkill()
    {
        MobActiveSkill mobActiveSkill = OwnerSkill as MobActiveSkill;

        if (mobActiveSkill != null)
        {
            skillType = (int)mobActiveSkill.SkillData.SkillInfo.type;
            SetSize(mobActiveSkill.SkillData.SkillInfo.size.MeterGame);
            SetDamage(mobActiveSkill.SkillData.attackRatioValue);

            // A turn count of 0 in the skill data means the default of 3 turns.
            if (mobActiveSkill.SkillData.turn == 0)
                SetTurn(3);
            else
                SetTurn(mobActiveSkill.SkillData.turn);
        }
    }

    protected override void OnBeforKill()
    {
        DeleteShadow();
    }

    protected override void OnAfterKill()
    {
        Destroy(gameObject);
    }

    public void FromJson(string json)
    {
        // Template for the saved fields, matching the keys ToJson writes: owner uid and skill uid
        // as longs, then position and turn count.
        var anonymousType = new { Z00 = 0L, Z01 = 0L, A01 = new Vector2Serialize(0, 0), A02 = 0 };
        var obj = JsonConvert.DeserializeAnonymousType(json, anonymousType);
        
        Unit unit = EntityManager.GetUnitByUid(obj.Z00);
        
        // Setting OwnerSkill runs OnChangeOwnerSkill, which resets size, damage and turns. The
        // saved turn count is applied after it. If no unit has the saved uid, the skill stays as
        // it was.
        if (unit != null)
            OwnerSkill = unit.Mob.GetMobActiveSkillByUid(obj.Z01);

        CenterPosition = obj.A01;
        SetTurn(obj.A02);
    }

    public string ToJson()
    {
        JObject jsonObj = new JObject();
        // Writes 0 when there is no owner or skill.
        jsonObj["Z00"] = Owner ? Owner.Uid : 0;

        jsonObj["Z01"] = OwnerSkill ? OwnerSkill.Uid : 0;
        jsonObj["A01"] = JObject.FromObject(new Vector2Serialize(CenterPosition));
        jsonObj["A02"] = CurrentTurn;

        return JsonConvert.SerializeObject(jsonObj);
    }

    public void SetDamage(int damage)
    {
        this.damage = damage;
    }

    public void SetSize(float size)
    {
        Radius = size;

        // Visual scale is the radius relative to the default size, so twice the default radius
        // gives scale 2. The shadow scales at one unit per 0.3 of radius: radius 0.6 gives 2.
        // Shadow is made by CreateShadow in Awake, so this needs Awake to have run.
        float radiusRatio = Radius / defaultSize.MeterGame;

        //shadow
        Shadow.transform.localScale = new Vector3(Radius / 0.3f, Radius / 0.3f, 1.0f);
        
        transform.localScale = new Vector3(radiusRatio, radiusRatio, 1.0f);
    }

    public void SetTurn(int turn)
    {
        CurrentTurn = turn;

        // The label shows any value, including zero or negatives.
        numberTurnLabel.GetComponent<UILabel>().text = turn.ToString();
    }

    public void UpdateTurn()
    {
        CurrentTurn--;

        // One countdown step, for example 3 becomes 2 and the label shows 2.
        SetTurn(CurrentTurn);
    }

    public override IEnumerator OnUnitCollisionEnter(Unit unit)
    {
        
        // Only a unit that is both an attacker and on the user side sets off the mine on contact.
        // The damage goes through the anti-skill check with the owner and skill type.
        if ((unit.Attacker == true) && (unit.IsUser == true))
        {
            unit.DamageHPWithCheckAntiSkill(Owner,damage, skillType);
            die = true;

            FXBomb();
        }
    
        yield break;
    }



    public override bool Explode()
    {
        // While turns remain, nothing happens and false is returned.
        if (CurrentTurn <= 0)
        {
            List<Unit> unitList = EntityManager.UserUnitList;
            
            for (int i = 0; i < unitList.Count; i++)
            {
                // Each user unit whose circle overlaps the bombSize circle is hit. This damage is
                // applied with no attacker and type 0.
                if (Entity.IsCollision(unitList[i].CenterPosition, unitList[i].Radius, CenterPosition, bombSize.MeterGame))
                {
                    unitList[i].DamageHP(null, damage, 0);
                    
                }
            }


            die = true;

            FXBomb();

            Kill();

            // True tells the caller the mine has exploded and been killed.
            return true;
        }

        return false;
    }

    public void FXBomb()
    {
        Singleton<FXManager>.Instance.ActivateFX("ef_boom", CenterPosition, true);
    }

    public void Enter(Vector3 to, float delay)
    {
        Animator animatorLandMine = BodyTransform.FindChild("Entity Sprite").GetComponent<Animator>();
        animatorLandMine.SetBool("move", true);
        // Waits for the delay, moves to the target over 1 second, then turns off the "move"
        // animation.
        Sequence s = new Sequence();
        s.AppendInterval(delay);
        s.Append(HOTween.To(transform, 1f, new TweenParms().Prop("position", to)));
        s.AppendCallback(delegate() {

            animatorLandMine.SetBool("move", false);
        });

        s.Play();
    }
}
