/*
 * Keeps four static registries of skill objects: player active, player ultimate, mob active and
 * mob ultimate. Skills are added without duplicates and removed on request, and Reset empties
 * every list. Each CheckForCollision method is called with the candidate units and walks its list,
 * sends hits to the skill for each live colliding unit, then advances that skill's timer. A set of
 * helper methods builds numeric skill ids by adding a category base to scaled id, level and grade
 * values.
 */
using UnityEngine;
using System.Collections.Generic;

public static class SkillManager
{
    [SerializeField]
    static List<ActiveSkill> activeSkillList;

    [SerializeField]
    static List<UltimateSkill> ultimateSkillList;

    [SerializeField]
    static List<MobActiveSkill> mobActiveSkillList;

    [SerializeField]
    static List<MobUltimateSkill> mobUltimateSkillList;

    /// <summary>
    /// The static constructor runs before any member is first used, so every method can assume all
    /// four lists exist.
    /// </summary>
    static SkillManager()
    {
        activeSkillList = new List<ActiveSkill>();
        ultimateSkillList = new List<UltimateSkill>();
        mobActiveSkillList = new List<MobActiveSkill>();
        mobUltimateSkillList = new List<MobUltimateSkill>();
    }

    /// <summary>
    /// Clears the contents but keeps the same list instances, so any code holding ContactList-style
    /// references to these lists is unaffected.
    /// </summary>
    public static void Reset()
    {
        activeSkillList.Clear();
        ultimateSkillList.Clear();
        mobActiveSkillList.Clear();
        mobUltimateSkillList.Clear();
    }

    public static int GetActiveSkillCount()
    {
        return activeSkillList.Count;
    }

    public static int GetUltimateSkillCount()
    {
        return ultimateSkillList.Count;
    }

    public static int GetMobActiveSkillCount()
    {
        return mobActiveSkillList.Count;
    }

    public static int GetMobUltimateSkillCount()
    {
        return mobUltimateSkillList.Count;
    }

    /// <summary>
    /// The Contains check keeps each skill at most once, so a skill registered twice is still
    /// processed only once per collision pass; the check is a linear scan.
    /// </summary>
    public static void AddActiveSkill(ActiveSkill activeSkill)
    {
        if (activeSkillList.Contains(activeSkill) == false)
        {
            activeSkillList.Add(activeSkill);
        }
    }

    /// <summary>
    /// List.Remove does nothing when the skill is not present, so removing twice is harmless.
    /// </summary>
    public static void RemoveActiveSkill(ActiveSkill activeSkill)
    {
        activeSkillList.Remove(activeSkill);
    }

    public static void AddUltimateSkill(UltimateSkill ultimateSkill)
    {
        if (ultimateSkillList.Contains(ultimateSkill) == false)
        {
            ultimateSkillList.Add(ultimateSkill);
        }
    }

    public static void RemoveUltimateSkill(UltimateSkill ultimateSkill)
    {
        ultimateSkillList.Remove(ultimateSkill);
    }

    public static void AddMobActiveSkill(MobActiveSkill mobActiveSkill)
    {
        if (mobActiveSkillList.Contains(mobActiveSkill) == false)
        {
            mobActiveSkillList.Add(mobActiveSkill);
        }
    }

    public static void RemoveMobActiveSkill(MobActiveSkill mobActiveSkill)
    {
        mobActiveSkillList.Remove(mobActiveSkill);
    }

    public static void AddMobUltimateSkill(MobUltimateSkill mobUltimateSkill)
    {
        if (mobUltimateSkillList.Contains(mobUltimateSkill) == false)
        {
            mobUltimateSkillList.Add(mobUltimateSkill);
        }
    }

    public static void RemoveMobUltimateSkill(MobUltimateSkill mobUltimateSkill)
    {
        mobUltimateSkillList.Remove(mobUltimateSkill);
    }

    /// <summary>
    /// Returns true if at least one activated skill touched at least one new unit in this pass, and
    /// false when the list or unitList is empty.
    /// </summary>
    public static bool CheckForCollisionActiveSkill(List<Unit> unitList)
    {
        bool hasContact = false;
        Unit targetUnit = null;
        ActiveSkill activeSkill = null;
        List<Unit> contactList = null;

        // Iterating from the end keeps the remaining indices valid if a skill is removed from the
        // list during the pass.
        for (int i = activeSkillList.Count - 1; i >= 0; i--)
        {
            activeSkill = activeSkillList[i];
            contactList = activeSkill.ContactList;

            if (activeSkill.Activated == true)
            {
                for (int j = 0; j < unitList.Count; j++)
                {
                    targetUnit = unitList[j];

                    // A unit already in the skill's ContactList is skipped, so each unit is hit at
                    // most once by a skill while it stays in that list.
                    if (targetUnit.IsAlive == true && activeSkill.IsCollision(targetUnit) == true && contactList.Contains(targetUnit) == false)
                    {
                        // The unit is recorded before the hit is dispatched, so a second check in
                        // the same pass will not hit it again.
                        contactList.Add(targetUnit);

                        // The hit is handed to CoroutineHelper.DoCoroutine instead of running
                        // inline in this loop.
                        CoroutineHelper.DoCoroutine(activeSkill.OnSkillCollision(targetUnit));

                        hasContact = true;
                    }
                }
            }

            // UpdateTime runs for every registered skill, including ones that are not activated.
            activeSkill.UpdateTime();
        }

        return hasContact;
    }

    /// <summary>
    /// Gates on onActiveSkill rather than Activated and calls OnSkillCollision directly, without
    /// recording the unit in ContactList here.
    /// </summary>
    public static bool CheckForCollisionUltimateSkill(List<Unit> unitList)
    {
        bool hasContact = false;
        Unit targetUnit = null;
        UltimateSkill ultimateSkill = null;
        List<Unit> contactList = null;

        for (int i = ultimateSkillList.Count - 1; i >= 0; i--)
        {
            ultimateSkill = ultimateSkillList[i];
            contactList = ultimateSkill.ContactList;

            if (ultimateSkill.onActiveSkill == true)
            {
                for (int j = 0; j < unitList.Count; j++)
                {
                    targetUnit = unitList[j];

                    if (targetUnit.IsAlive == true && ultimateSkill.IsCollision(targetUnit) == true && contactList.Contains(targetUnit) == false)
                    {
                        ultimateSkill.OnSkillCollision(targetUnit);
                    }
                }
            }

            ultimateSkill.UpdateTime();
        }

        return hasContact;
    }

    /// <summary>
    /// Same flow as CheckForCollisionActiveSkill, applied to the mob active list.
    /// </summary>
    public static bool CheckForCollisionMobActiveSkill(List<Unit> unitList)
    {
        bool hasContact = false;
        Unit targetUnit = null;
        MobActiveSkill activeSkill = null;
        List<Unit> contactList = null;

        for (int i = mobActiveSkillList.Count - 1; i >= 0; i--)
        {
            activeSkill = mobActiveSkillList[i];
            contactList = activeSkill.ContactList;

            if (activeSkill.Activated == true)
            {
                for (int j = 0; j < unitList.Count; j++)
                {
                    targetUnit = unitList[j];

                    if (targetUnit.IsAlive == true && activeSkill.IsCollision(targetUnit) == true && contactList.Contains(targetUnit) == false)
                    {
                        contactList.Add(targetUnit);

                        CoroutineHelper.DoCoroutine(activeSkill.OnSkillCollision(targetUnit));

                        hasContact = true;
                    }
                }
            }

            activeSkill.UpdateTime();
        }

        return hasContact;
    }

    /// <summary>
    /// Same flow as CheckForCollisionUltimateSkill, applied to the mob ultimate list.
    /// </summary>
    public static bool CheckForCollisionMobUltimateSkill(List<Unit> unitList)
    {
        bool hasContact = false;
        Unit targetUnit = null;
        MobUltimateSkill ultimateSkill = null;
        List<Unit> contactList = null;

        for (int i = mobUltimateSkillList.Count - 1; i >= 0; i--)
        {
            ultimateSkill = mobUltimateSkillList[i];
            contactList = ultimateSkill.ContactList;

            if (ultimateSkill.onActiveSkill == true)
            {
                for (int j = 0; j < unitList.Count; j++)
                {
                    targetUnit = unitList[j];

                    if (targetUnit.IsAlive == true && ultimateSkill.IsCollision(targetUnit) == true && contactList.Contains(targetUnit) == false)
                    {
                        ultimateSkill.OnSkillCollision(targetUnit);
                    }
                }
            }

            ultimateSkill.UpdateTime();
        }

        return hasContact;
    }

    /// <summary>
    /// Category base plus id times 100 plus a fixed 1, for example id 5 gives 10000000 + 500 + 1 =
    /// 10000501.
    /// </summary>
    public static int GetActiveSkillUid(int id)
    {
        return 10000000 + (id * 100) + 1;
    }

    /// <summary>
    /// The level takes the last two digits, for example id 3 at level 2 gives 20000302; ids stay
    /// distinct only while level is below 100.
    /// </summary>
    public static int GetUltimateSkillUid(int id, int level)
    {
        return 20000000 + (id * 100) + level;
    }

    public static int GetAbilitySkillUid(int id)
    {
        return 40000000 + (id * 100) + 1;
    }

    /// <summary>
    /// Id times 1000, level times 10, then grade, for example id 12, level 3, grade 4 gives
    /// 50000000 + 12000 + 30 + 4 = 50012034; fields stay separate only while grade is below 10 and
    /// level below 100.
    /// </summary>
    public static int GetCubeSkillUid(int id, int level, int grade)
    {
        return 50000000 + (id * 1000) + (level * 10) + grade;
    }

    /// <summary>
    /// Mob skill ids use the 60000000, 70000000 and 80000000 bases with the same id times 100 plus
    /// 1 layout as the player helpers.
    /// </summary>
    public static int GetMobActiveSkillUid(int id)
    {
        return 60000000 + (id * 100) + 1;
    }

    public static int GetMobUltimateSkillUid(int id)
    {
        return 70000000 + (id * 100) + 1;
    }

    public static int GetMobAbilitySkillUid(int id)
    {
        return 80000000 + (id * 100) + 1;
    }
}
