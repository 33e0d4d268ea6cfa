/*
 * Holds the stat modifiers and status flags for a unit state change, with numeric bonuses,
 * per-element, per-job and per-team tables, an anti-skill list and a bit set of conditions. Reset
 * zeroes an instance in place and keeps its collections. Operator + builds a new state from two:
 * it sums the numbers, merges the team dictionaries by key, unions the anti-skill lists and ORs
 * the condition bits. The knockback properties keep the game-meter and user-meter fields in step,
 * and the element and job arrays are indexed by enum value minus one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

// 유닛 상태 변경(UnitStateManager)시 사용되는 클래스
[System.Serializable]
public class UnitState
{
    /// <summary>
    /// Each value is a bit index into bitArray, so Counter is bit 5 and Chicken is bit 15; bits 6
    /// to 14 match no named condition.
    /// </summary>
    public enum Condition
    {
        None = 0, // 비트 시작 번호
        Slience, // 침묵
        SuperArmour, // 슈퍼아머
        SkillShield, // 스킬 보호 실드
        Barrier, // 주는 피해, 받는 피해 증가
        Counter, // 피해받을 때 반격

        Chicken = 15,// 치킨으로 만들기
        InsideShield = 16,//안쪽 보호
        Berserk = 17,//광전사
        DamageLine = 18,//피해선
    }

    public ObscuredInt attack;
    public ObscuredInt attackBonusPercent;
    public ObscuredInt attackPenaltyPercent;
    public ObscuredFloat backAttackBonus;
    public ObscuredFloat hitcountBonus;
    public ObscuredFloat fullhpAttackBonus;
    public ObscuredFloat attackBonusWithMale;
    public ObscuredFloat attackBonusWithFemale;
    public ObscuredFloat attackBonusWithNoSex;
    public ObscuredFloat barrierPercent;
    public ObscuredFloat barrierShotPercent;
    public ObscuredFloat barrierSkillPercent;

    public ObscuredInt hpMax;
    public ObscuredInt hpMaxPercent;
    public ObscuredInt hpDamagePercent;

    [SerializeField]
    private float knockbackDistance;
    [SerializeField]
    private float knockbackDistanceUserMeter;
    [SerializeField]
    private float knockbackSpeed;
    [SerializeField]
    private float knockbackSpeedUserMeter;

    public int spBonusKill;
    public int spBonusRound;
    public int spBonusTurn;
    public int spBonusThreeHit;

    /// <summary>
    /// Starts with exactly two zero entries. Reset walks whatever Count it has, and operator +
    /// indexes both operands by the result's count of two, so each operand needs at least two
    /// entries.
    /// </summary>
    public List<ObscuredInt> hpDamageFixed = new List<ObscuredInt>(2)
    {
        default(ObscuredInt), default(ObscuredInt)
    };
    public GameMeterData movementSpeed; // 이동 속도
    public GameMeterData movementSpeedFixed; // 이동 속도 패널티 고정
    public ObscuredFloat movementSpeedPercent;
    public GameMeterData movementDistance; // 이동 거리

    /// <summary>
    /// Five slots, one per CharacterElement value 1 to 5, stored at index value minus one.
    /// </summary>
    [SerializeField]
    private float[] elementAttackBonus = new float[5]; // 공격 속성 증가 보너스
    [SerializeField]
    private float[] elementDefenseBonus = new float[5]; // 방어 속성 증가 보너스

    /// <summary>
    /// Six slots, one per CharacterJob value 1 to 6, stored at index value minus one.
    /// </summary>
    [SerializeField]
    private float[] jobAttackBonus = new float[6]; // 공격 직업 증가 보너스
    [SerializeField]
    private float[] jobDefenseBonus = new float[6]; // 방어 직업 증가 보너스

    /// <summary>
    /// Keyed by team id; a team with no entry reads as 0 through GetTeamAttackBonus and
    /// GetTeamDefenceBonus.
    /// </summary>
    [SerializeField]
    private Dictionary<int, float> teamAttackBonus = new Dictionary<int, float>();
    [SerializeField]
    private Dictionary<int, float> teamDefenseBonus = new Dictionary<int, float>();

    /// <summary>
    /// Operator + keeps this list free of duplicates, and HasAntiSkill searches it in order.
    /// </summary>
    [SerializeField]
    private List<int> antiSkillList = new List<int>(); // 지원중인 안티스킬 리스트
    public ObscuredFloat boss;

    public ObscuredFloat movementPowerBonus;
    public ObscuredFloat movementPowerPenalty;
    public ObscuredFloat damageLinePower;

    // 상태 변경 가능한 부울 변수들
    public System.Collections.BitArray bitArray = new System.Collections.BitArray((int)Condition.DamageLine + 1, false);

    // 반사체이므로 방향이 거꾸로 나가는지 체크
    public bool reverse;

    // 넉백 거리
    public float KnockbackDistance
    {
        get
        {
            return knockbackDistance;
        }
        // Setting the game-meter value also recomputes the user-meter field, so the two never
        // disagree; the UserMeter property below works the other way round.
        set
        {
            knockbackDistance = value;
            knockbackDistanceUserMeter = GameMeterData.GameMeterToUserMeter(value);
        }
    }

    // 넉백 거리
    public float KnockbackDistanceUserMeter
    {
        get
        {
            return knockbackDistanceUserMeter;
        }
        set
        {
            knockbackDistanceUserMeter = value;
            knockbackDistance = GameMeterData.UserMeterToGameMeter(value);
        }
    }

    // 넉백 속도
    public float KnockbackSpeed
    {
        get
        {
            return knockbackSpeed;
        }
        set
        {
            knockbackSpeed = value;
            knockbackSpeedUserMeter = GameMeterData.GameMeterToUserMeter(value);
        }
    }

    // 넉백 속도
    public float KnockbackSpeedUserMeter
    {
        get
        {
            return knockbackSpeedUserMeter;
        }
        set
        {
            knockbackSpeedUserMeter = value;
            knockbackSpeed = GameMeterData.UserMeterToGameMeter(value);
        }
    }

    /// <summary>
    /// Returns the live array rather than a copy, so callers can write bonuses into it directly.
    /// </summary>
    public float[] ElementAttackBonus
    {
        get
        {
            return elementAttackBonus;
        }
    }

    public float[] ElementDefenseBonus
    {
        get
        {
            return elementDefenseBonus;
        }
    }

    public float[] JobAttackBonus
    {
        get
        {
            return jobAttackBonus;
        }
    }

    public float[] JobDefenseBonus
    {
        get
        {
            return jobDefenseBonus;
        }
    }
    public Dictionary<int, float> TeamAttackBonus
    {
        get
        {
            return teamAttackBonus;
        }
    }

    public Dictionary<int, float> TeamDefenseBonus
    {
        get
        {
            return teamDefenseBonus;
        }
    }

    public List<int> AntiSkillList
    {
        get
        {
            return antiSkillList;
        }
    }

    /// <summary>
    /// Zeroes values in place, clearing the existing lists, dictionaries and bits instead of
    /// replacing them, so references handed out by the getters stay valid.
    /// </summary>
    public void Reset()
    {
        attack = 0;
        attackBonusPercent = 0;
        attackPenaltyPercent = 0;
        backAttackBonus = 0;
        hitcountBonus = 0;
        fullhpAttackBonus = 0;
        attackBonusWithMale = 0;
        attackBonusWithFemale = 0;
        attackBonusWithNoSex = 0;
        hpMax = 0;
        hpMaxPercent = 0;
        hpDamagePercent = 0;

        for (int i = 0; i < hpDamageFixed.Count; ++i)
        {
            hpDamageFixed[i] = 0;
        }

        movementSpeed.MeterGame = 0;
        movementSpeedFixed.MeterGame = 0;
        movementSpeedPercent = 0;
        movementDistance.MeterGame = 0;
        // Going through the properties zeroes the matching user-meter fields as well.
        KnockbackDistance = 0;
        KnockbackSpeed = 0;

        // The loop bounds 5 and 6 match the array lengths set in the field initializers.
        for (int i = 0; i < 5; ++i)
        {
            elementAttackBonus[i] = 0;
            elementDefenseBonus[i] = 0;
        }

        for (int i = 0; i < 6; ++i)
        {
            jobAttackBonus[i] = 0;
            jobDefenseBonus[i] = 0;
        }

        TeamAttackBonus.Clear();
        TeamDefenseBonus.Clear();
        spBonusKill = 0;
        spBonusRound = 0;
        spBonusTurn = 0;
        spBonusThreeHit = 0;

        AntiSkillList.Clear();
        reverse = false;
        bitArray.SetAll(false);
        barrierPercent = 0;
        barrierShotPercent = 0;
        barrierSkillPercent = 0;
        boss = 0.0f;
        movementPowerBonus = 0;
        movementPowerPenalty = 0;
        damageLinePower = 0;
    }

    public float GetBackAttackBonus()
    {
        return backAttackBonus;
    }

    public float GetHitCountBonus()
    {
        return hitcountBonus;
    }

    public float GetFullHPAttackBonus()
    {
        return fullhpAttackBonus;
    }

    public float GetElementAttackBonus(CharacterElement element)
    {
        // Element 1 reads index 0; a value of 0 or above 5 falls outside the array and throws.
        return ElementAttackBonus[(int)element - 1];
    }

    public float GetJobAttackBonus(CharacterJob job)
    {
        return JobAttackBonus[(int)job - 1];
    }

    public float GetTeamAttackBonus(int teamId)
    {
        // Returns 0 for a team with no entry, so the caller can always add the result.
        if (TeamAttackBonus.ContainsKey(teamId))
        {
            return TeamAttackBonus[teamId];
        }
        else
        {
            return 0.0f;
        }
    }

    public float GetAttackBonusWithSex(CharacterSex sex)
    {
        // A sex value other than the three listed gives no bonus.
        switch(sex)
        {
            case CharacterSex.Male:
                return attackBonusWithMale;
            case CharacterSex.Female:
                return attackBonusWithFemale;
            case CharacterSex.None:
                return attackBonusWithNoSex;
            default:
                return 0.0f;
        }
    }

    public float GetElementDefenceBonus(CharacterElement element)
    {
        return ElementDefenseBonus[(int)element - 1];
    }

    public float GetJobDefenceBonus(CharacterJob job)
    {
        return JobDefenseBonus[(int)job - 1];
    }

    public float GetTeamDefenceBonus(int teamId)
    {
        if (TeamDefenseBonus.ContainsKey(teamId))
        {
            return TeamDefenseBonus[teamId];
        }
        else
        {
            return 0.0f;
        }
    }

    /// <summary>
    /// Linear scan, which is enough for the short, duplicate-free list that operator + builds.
    /// </summary>
    public bool HasAntiSkill(int skillType)
    {
        for (int i = 0; i < AntiSkillList.Count; ++i)
        {
            if(AntiSkillList[i] == skillType)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The array has DamageLine + 1 = 19 bits, so every declared condition is in range.
    /// </summary>
    public bool GetCondition(Condition condition)
    {
        return bitArray.Get((int)condition);
    }
    public void SetCondition(Condition condition, bool value)
    {
        bitArray.Set((int)condition, value);
    }

    /// <summary>
    /// Both operands stay unchanged; every field in the result is newly computed or copied.
    /// </summary>
    static public UnitState operator +(UnitState lhs, UnitState rhs)
    {
        UnitState result = new UnitState();

        result.attack = lhs.attack + rhs.attack;
        result.attackBonusPercent = lhs.attackBonusPercent + rhs.attackBonusPercent;
        result.attackPenaltyPercent = lhs.attackPenaltyPercent + rhs.attackPenaltyPercent;
        result.backAttackBonus = lhs.backAttackBonus + rhs.backAttackBonus;
        result.hitcountBonus = lhs.hitcountBonus + rhs.hitcountBonus;
        result.fullhpAttackBonus = lhs.fullhpAttackBonus + rhs.fullhpAttackBonus;
        result.attackBonusWithMale = lhs.attackBonusWithMale + rhs.attackBonusWithMale;
        result.attackBonusWithFemale = lhs.attackBonusWithFemale + rhs.attackBonusWithFemale;
        result.attackBonusWithNoSex = lhs.attackBonusWithNoSex + rhs.attackBonusWithNoSex;
        result.hpMax = lhs.hpMax + rhs.hpMax;
        result.hpMaxPercent = lhs.hpMaxPercent + rhs.hpMaxPercent;
        result.hpDamagePercent = lhs.hpDamagePercent + rhs.hpDamagePercent;

        for (int i = 0; i < result.hpDamageFixed.Count; ++i)
        {
            result.hpDamageFixed[i] = lhs.hpDamageFixed[i] + rhs.hpDamageFixed[i];
        }

        result.movementDistance = lhs.movementDistance + rhs.movementDistance;
        result.movementSpeed = lhs.movementSpeed + rhs.movementSpeed;
        // Goes through the properties, so the result's user-meter values are converted from the
        // summed game meters.
        result.KnockbackDistance = lhs.KnockbackDistance + rhs.KnockbackDistance;
        result.KnockbackSpeed = lhs.KnockbackSpeed + rhs.KnockbackSpeed;

        for (int i = 0; i < 5; ++i)
        {
            result.elementAttackBonus[i] = lhs.elementAttackBonus[i] + rhs.elementAttackBonus[i];
            result.elementDefenseBonus[i] = lhs.elementDefenseBonus[i] + rhs.elementDefenseBonus[i];
        }

        for (int i = 0; i < 6; ++i)
        {
            result.jobAttackBonus[i] = lhs.jobAttackBonus[i] + rhs.jobAttackBonus[i];
            result.jobDefenseBonus[i] = lhs.jobDefenseBonus[i] + rhs.jobDefenseBonus[i];
        }

        // The result starts empty and lhs keys are unique, so these Add calls cannot hit a
        // duplicate key.
        foreach(var a in lhs.teamAttackBonus)
        {
            result.teamAttackBonus.Add(a.Key, a.Value);
        }

        // Matching keys are added together. For example, lhs {1: 0.1} plus rhs {1: 0.2, 2: 0.5}
        // gives {1: 0.3, 2: 0.5}.
        foreach (var a in rhs.teamAttackBonus)
        {
            if (result.teamAttackBonus.ContainsKey(a.Key) == true)
            {
                result.teamAttackBonus[a.Key] += a.Value;
            }
            else
            {
                result.teamAttackBonus.Add(a.Key, a.Value);
            }
        }

        foreach (var d in lhs.teamDefenseBonus)
        {
            result.teamDefenseBonus.Add(d.Key, d.Value);
        }

        foreach(var d in rhs.teamDefenseBonus)
        {
            if(result.teamDefenseBonus.ContainsKey(d.Key) == true)
            {
                result.teamDefenseBonus[d.Key] += d.Value;
            }
            else
            {
                result.teamDefenseBonus.Add(d.Key, d.Value);
            }
        }

        result.spBonusKill = lhs.spBonusKill + rhs.spBonusKill;
        result.spBonusRound = lhs.spBonusRound + rhs.spBonusRound;
        result.spBonusTurn = lhs.spBonusTurn + rhs.spBonusTurn;
        result.spBonusThreeHit = lhs.spBonusThreeHit + rhs.spBonusThreeHit;

        // Builds an ordered union with lhs entries first. For example, lhs [3, 3, 7] and rhs [7,
        // 9] give [3, 7, 9], so repeats within one list are dropped too.
        for (int i = 0; i < lhs.AntiSkillList.Count; ++i)
        {
            if(result.AntiSkillList.Contains(lhs.AntiSkillList[i]) == false)
            {
                result.AntiSkillList.Add(lhs.AntiSkillList[i]);
            }
        }

        for (int i = 0; i < rhs.AntiSkillList.Count; ++i)
        {
            if (result.AntiSkillList.Contains(rhs.AntiSkillList[i]) == false)
            {
                result.AntiSkillList.Add(rhs.AntiSkillList[i]);
            }
        }

        // The result is reversed if either operand is.
        result.reverse = lhs.reverse || rhs.reverse;
        // Copies lhs first, so the in-place Or changes only the result. Or needs arrays of equal
        // length, which holds while both come from the field initializer.
        result.bitArray = new System.Collections.BitArray(lhs.bitArray);
        result.bitArray.Or(rhs.bitArray);
        result.barrierPercent = lhs.barrierPercent + rhs.barrierPercent;
        result.barrierShotPercent = lhs.barrierShotPercent + rhs.barrierShotPercent;
        result.barrierSkillPercent = lhs.barrierSkillPercent + rhs.barrierSkillPercent;
        result.boss = lhs.boss + rhs.boss;
        result.movementPowerBonus = lhs.movementPowerBonus + rhs.movementPowerBonus;
        result.movementPowerPenalty = lhs.movementPowerPenalty + rhs.movementPowerPenalty;
        result.damageLinePower = lhs.damageLinePower + rhs.damageLinePower;
        return result;
    }
}
