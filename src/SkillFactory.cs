/*
 * Builds skill objects from data records. Each Create overload makes a new GameObject carrying the
 * matching skill component, sets Owner and then SkillData, and returns the component, or null when
 * the record is null. Owner comes first because its setter parents the object under the unit,
 * while the data setters configure the skill. Active and mob active skills resolve their component
 * class at run time from the record's type value.
 */
using System;
using UnityEngine;

public static class SkillFactory
{
    public static ActiveSkill Create(Unit owner, ExActiveSkill exActiveSkillData)
    {
        ActiveSkill activeSkill = null;

        // A None type yields null without creating any object.
        if (exActiveSkillData != null && exActiveSkillData.SkillInfo.type != ActiveSkillType.None)
        {
            string typeName = StringValue.GetString(exActiveSkillData.SkillInfo.type);
            // The enum's string value must be a type name Type.GetType can resolve; if the created
            // component is not an ActiveSkill, GetComponent returns null and so does this method.
            Type type = Type.GetType(typeName);
            // Unity runs Awake on the new component here, before Owner and SkillData are assigned.
            GameObject skillObject = new GameObject("Active Skill", type);

            activeSkill = skillObject.GetComponent<ActiveSkill>();

            if (activeSkill != null)
            {
                // Owner before SkillData: the Owner setter moves the object under the unit, then
                // SkillData fills in ids and range data.
                activeSkill.Owner = owner;
                activeSkill.SkillData = exActiveSkillData;
            }
        }

        return activeSkill;
    }

    public static AbilitySkill Create(Unit owner, ExAbilitySkill exAbilitySkill)
    {
        AbilitySkill abilitySkill = null;

        if (exAbilitySkill != null)
        {
            // The component type is fixed, so unlike active skills there is no lookup by name.
            GameObject skillObject = new GameObject("Ability Skill", typeof(AbilitySkill));
            abilitySkill = skillObject.GetComponent<AbilitySkill>();

            if (abilitySkill != null)
            {
                abilitySkill.Owner = owner;
                abilitySkill.SkillData = exAbilitySkill;
            }
        }

        return abilitySkill;
    }

    public static UltimateSkill Create(Unit owner, ExUltimateSkill exUltimateSkillData)
    {
        UltimateSkill ultimateSkill = null;

        if (exUltimateSkillData != null)
        {
            GameObject skillObject = new GameObject("Ultimate Skill", typeof(UltimateSkill));
            ultimateSkill = skillObject.GetComponent<UltimateSkill>();

            if (ultimateSkill != null)
            {
                ultimateSkill.Owner = owner;
                ultimateSkill.SkillData = exUltimateSkillData;
            }
        }

        return ultimateSkill;
    }

    public static MobActiveSkill Create(Unit owner, ExMobActiveSkill exActiveSkillData)
    {
        MobActiveSkill mobActiveSkill = null;

        // Same name lookup as for active skills, driven by MobActiveSkillType.
        if (exActiveSkillData != null && exActiveSkillData.SkillInfo.type != MobActiveSkillType.None)
        {
            string typeName = StringValue.GetString(exActiveSkillData.SkillInfo.type);
            Type type = Type.GetType(typeName);
            GameObject mobSkillObject = new GameObject("Mob Active Skill", type);

            mobActiveSkill = mobSkillObject.GetComponent<MobActiveSkill>();

            if (mobActiveSkill != null)
            {
                mobActiveSkill.Owner = owner;
                mobActiveSkill.SkillData = exActiveSkillData;
            }
        }

        return mobActiveSkill;
    }

    public static MobUltimateSkill Create(Unit owner, ExMobUltimateSkill exUltimateSkillData)
    {
        MobUltimateSkill ultimateSkill = null;

        if (exUltimateSkillData != null)
        {
            // The returned skill is neither executed nor registered; MobUltimateSkill registers
            // with SkillManager only in its OnExecute.
            GameObject skillObject = new GameObject("Mob Ultimate Skill", typeof(MobUltimateSkill));
            ultimateSkill = skillObject.GetComponent<MobUltimateSkill>();

            if (ultimateSkill != null)
            {
                ultimateSkill.Owner = owner;
                ultimateSkill.SkillData = exUltimateSkillData;
            }
        }


        return ultimateSkill;
    }

    public static MobAbilitySkill Create(Unit owner, ExMobAbilitySkill exMobAbilitySkill)
    {
        MobAbilitySkill abilitySkill = null;

        if (exMobAbilitySkill != null)
        {
            GameObject skillObject = new GameObject("Mob Ability Skill", typeof(MobAbilitySkill));
            abilitySkill = skillObject.GetComponent<MobAbilitySkill>();

            if (abilitySkill != null)
            {
                abilitySkill.Owner = owner;
                abilitySkill.SkillData = exMobAbilitySkill;
            }
        }

        return abilitySkill;
    }

    public static EmblemSkill Create(Unit owner, ExEmblemData exEmblemSkillData)
    {
        EmblemSkill emblemSkill = null;

        if (exEmblemSkillData != null)
        {
            // Emblem skills are built from ExEmblemData rather than a skill record, in the same
            // order as the other overloads.
            GameObject emblemObject = new GameObject("Emblem Skill", typeof(EmblemSkill));
            emblemSkill = emblemObject.GetComponent<EmblemSkill>();

            if (emblemSkill != null)
            {
                emblemSkill.Owner = owner;
                emblemSkill.SkillData = exEmblemSkillData;
            }
        }


        return emblemSkill;
    }

    public static CubeSkill Create(Unit owner, ExCubeSkill exCubeSkill)
    {
        CubeSkill cubeSkill = null;

        if (exCubeSkill != null)
        {
            GameObject skillObject = new GameObject("Cube Skill", typeof(CubeSkill));
            cubeSkill = skillObject.GetComponent<CubeSkill>();

            if (cubeSkill != null)
            {
                cubeSkill.Owner = owner;
                cubeSkill.SkillData = exCubeSkill;
            }
        }

        return cubeSkill;
    }

}
