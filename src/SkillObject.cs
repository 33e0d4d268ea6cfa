/*
 * Abstract base for entities spawned by skills. Awake tags the entity as a skill object and
 * registers it with EntityManager, and OnDestroy unregisters it. Setting OwnerSkill also takes the
 * owner from that skill and then calls the OnChangeOwnerSkill hook. Subclasses override the
 * collision, update, explode and fire hooks and set die when spent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class SkillObject : Entity
{
    [SerializeField]
    private Unit owner;//skill object owner

    [SerializeField]
    private Skill ownerSkill; //skill object owner skill

    public enum SkillObjectType
    {
        Active = 0x01,
        Ability = 0x02
    }

    public SkillObjectType skillObjectType;
    public int skillType;
    public int skillKind;

    /// <summary>
    /// Subclasses set this when the object is spent and clear it in Fire.
    /// </summary>
    public bool die;

    public GameMeterData defaultSize;

    /// <summary>
    /// Emptied by ResetCo.
    /// </summary>
    public List<Unit> contactUnitList = new List<Unit>();

    public virtual Unit Owner
    {
        get
        {
            return owner;
        }
    }

    public virtual Skill OwnerSkill
    {
        get
        {
            return ownerSkill;
        }
        set
        {
            ownerSkill = value;
            // Owner has no setter and always follows the assigned skill's owner. Assigning null
            // throws here.
            owner = ownerSkill.Owner;

            // Runs after both fields are set, so overrides can read Owner and OwnerSkill.
            OnChangeOwnerSkill();
        }
    }

    public Unit Target
    {
        get;
        set;
    }
    
    protected override void Awake()
    {
        base.Awake();

        entityType = EntityType.SkillObject;
        // Every skill object is registered on Awake. Pooled subclasses remove themselves and add
        // themselves back in Fire.
        EntityManager.AddSkillObject(this);
    }

    protected override void OnDestroy()
    {
        EntityManager.RemoveSkillObject(this);
        base.OnDestroy();
    }

    protected override IEnumerator ResetCo()
    {
        contactUnitList.Clear();
        yield break;
    }

    public virtual void OnChangeOwnerSkill()
    {
    }

    public virtual void UpdateState()
    {

    }

    public virtual IEnumerator OnUnitCollisionEnter(Unit unit)
    {
        yield break;
    }

    public virtual IEnumerator OnUnitCollisionStay(Unit unit)
    {
        yield break;
    }

    public virtual IEnumerator OnUnitCollisionExit(Unit unit)
    {
        yield break;
    }

    /// <summary>
    /// Returns whether the object exploded; the default never does.
    /// </summary>
    public virtual bool Explode()
    {
        return false;
    }

    public virtual void Fire()
    {
       
    }
}
