/*
 * A unit's client-side state, built from a read-only exported table row (ExCharacterData) and,
 * when owned, a server record (ApiUserUnit). LoadCharacterData copies the base fields from the
 * export row. SetApiUserUnit then calls SetCurrentUnitStat, which resets the per-user values and
 * reloads the export row if the unit id differs. It derives level and exp bounds from DataManager
 * tables by total exp, then adds level stats and boosts to attack, hp and distance. Skill table
 * data is fetched from DataManager on demand. Two bitmasks record the battle teams and out-cell
 * teams that hold the unit.
 */
using Core;
using Newtonsoft.Json;
using Sample.Core;
using System;
using UnityEngine;

[Serializable]
public class UserCharacter
{
    public const int DefaultMaxLevel = 30;      //기본 레벨 최대치
    public const int UpgradeAddLevel = 20;      //진화당 증가 레벨
    public const int SSRAddLevel = 10;      //SSR 증가 레벨
    /// <summary>
    /// Compared against luck_point in IsDualAciveAble, not against level.
    /// </summary>
    public const int DualActiveUnlockLevel = 100;
    /// <summary>
    /// Used when the unit has no ultimate skill, that is, when skillUltimate is 0.
    /// </summary>
    public const int DefaultUltimateSkillMaxLevel = 5;

    public const int MaxUnitAttack = 120000;    //유닛 공격력 최대치
    public const int MaxUnitHp = 120000;        //유닛 체력 최대치 (연산용이지, 의미는 없다.)
    public const int MaxUnitDistance = 1000;    //유닛 사거리 최대치

    /// <summary>
    /// Equal to 1 &lt;&lt; 15; shifting it right by a team index gives that team its own bit, for
    /// example team 0 is 32768 and team 1 is 16384.
    /// </summary>
    public const int TeamIndexBitValue = 32768;


    /// <summary>
    /// 0 means not yet computed; the UltimateSkillMaxLevel getter recomputes it on demand.
    /// </summary>
    private int ultimateSkillMaxLevel;

    //*Origin : 읽기전용 SQL Table 데이터
    [SerializeField]
    private ExCharacterData origin;        //Export된 character 데이터
    [SerializeField]
    private ApiUserUnit userUnit;          //userUnit

    //*상속 데이터
    //Users
    public int index;         //배열 순번
    public long uid;           //유닛 원본 아이디(보유)
    public int char_id;        //유닛 아이디(보유)

    //Origin
    public int personId;       //유닛 인물 아이디
    public int teamId;       //진형 id

    public int collection_visible;     //가시여부

    //Name
    private string name;                //유닛 이름
    private string info;                //유닛 정보

    public CharacterGrade grade;
    public CharacterGradeEX gradeEX;
    public CharacterJob job;
    public CharacterType char_type;
    public CharacterElement property;
    public CharacterSex sex;

    public int level;
    public int ultimate_level;
    public int level_upgrade;
    public int luck_point;
    public int boost_attack;
    public int boost_distance;
    public int boost_hp;

    public int attack;
    public int hp;
    public int multiHitNum;
    public float multiHitTime;
    public int attackDistance;
    public int attackSpeed;
    public int knockbackDistance;
    public int knockbackSpeed;
    public AttackType attackType;
    public int ignoreKnockback;

    public int mutation_id;

    public int max_luck_point;

    //skill
    public int skillActive;   //액티브 스킬 ID
    public int skillAbility1;  //능력 스킬 ID 1
    public int skillAbility2;  //능력 스킬 ID 2
    public int skillAbility3;  //능력 스킬 ID 3
    public int skillUltimate;   //궁극기 ID

    public int skillCube; //큐브 아이템 스킬

    public int teamCost;

    public int matExp;

    public int ultimateExp;

    public int sellPrice;

    private string cv_name;

    public int dualActive;

    public int satkGroupId;
    public int satk_Value;

    public int timing_tick;


    public ExCharacterResourceData resourceData;
    public ExCharacterSoundData soundData;

    private ExActiveSkill activeSkillData;
    private ExActiveSkill dualActiveSkillData;

    /// <summary>
    /// Bitmask of battle teams built from TeamIndexBitValue; 0 means no team holds the unit.
    /// </summary>
    public int teamIndex;
    public int outCellIndex;

    public CollectionState CollectionUnitState = CollectionState.NULL;


    /// <summary>
    /// Three thresholds each, copied from numbered export fields by LoadCharacterData.
    /// </summary>
    public int[] timing_good = new int[3];
    public int[] timing_perfect = new int[3];

    /// <summary>
    /// With a null userUnit no export row is loaded, Origin stays null, and SetCurrentUnitStat
    /// returns early, so every field keeps its default.
    /// </summary>
    public UserCharacter(ApiUserUnit userUnit)
    {
        if (userUnit != null)
        {
            // The export row is looked up by unit_id; if none is found, LoadCharacterData throws.
            var exportCharacter = Singleton<DataManager>.Instance.GetExportCharacter(userUnit.unit_id);
            LoadCharacterData(exportCharacter);
        }
        SetApiUserUnit(userUnit);
    }

    public UserCharacter(ExCharacterData exportCharacter)
    {
        LoadCharacterData(exportCharacter);
    }

    /// <summary>
    /// Leaves every field at its default; unitSaveData is not read.
    /// </summary>
    public UserCharacter(UnitSaveData unitSaveData)
    {

    }

    public int UltimateSkillMaxLevel
    {
        get
        {
            // Computed lazily; if the table lookup yields level 0, it is looked up again on every
            // read.
            if (ultimateSkillMaxLevel == 0) 
            {
                SetUltimateSkillMaxLevel(); 
            }
            return ultimateSkillMaxLevel;
        }
    }
    private void SetUltimateSkillMaxLevel()
    {
        if (skillUltimate != 0)
        {
            // The cap comes from a table keyed by the current luck_point and grade, so it must be
            // recomputed whenever luck_point changes, as SetCurrentUnitStat does.
            var skillBaseData = Singleton<DataManager>.Instance.FindUnitUltimateLevelExpByUnlockLucky(luck_point, grade);
            ultimateSkillMaxLevel = skillBaseData.level;
        }
        else
        {
            ultimateSkillMaxLevel = DefaultUltimateSkillMaxLevel;
        }
    }



    #region get_data_property_변인명 : Users에 연결된 독립 컬럼데이터로서, 내용물이 조정될 수 있는 컬럼 데이터 설정
    [JsonIgnore]
    public string Name
    {
        get
        {
            return name;
        }
    }
    [JsonIgnore]
    public string Info
    {
        get
        {
            return info;
        }
    }
    [JsonIgnore]
    public string CVName
    {
        get
        {
            return cv_name;
        }
    }
    #endregion

    #region get_data_property_자원명(resourceData 연결)

    public GameMeterData size
    {
        get
        {
            // Reads through Origin, so this needs export data to be loaded.
            return Origin.size;
        }
    }

    public string resCharacter  //캐릭터 이름(모델 )
    {
        get
        {
            return resourceData.resCharacter;
        }
    }
    public string resImage      //캐릭터 그림
    {
        get
        {
            return resourceData.resImage;
        }
    }

    public string resIcon       //캐릭터 아이콘
    {
        get
        {
            return resourceData.resIcon;
        }
    }

    public string ResIconActiveSkill
    {
        get
        {
            // Yields an empty string instead of throwing when the skill or its info is missing.
            return ActiveSkillData != null && ActiveSkillData.SkillInfo != null ? ActiveSkillData.SkillInfo.IconName : string.Empty;
        }
    }
    public string ResIconDualActiveSkill
    {
        get
        {
            return DualActiveSkillData != null && DualActiveSkillData.SkillInfo != null ? DualActiveSkillData.SkillInfo.IconName : string.Empty;
        }
    }
    public string ResIconUltimateSkill
    {
        get
        {
            return UltimateSkillData != null && UltimateSkillData.SkillInfo != null ? UltimateSkillData.SkillInfo.IconName : string.Empty;
        }
    }
    #endregion

    #region get_data_property_테이블데이터
    public ExActiveSkill ActiveSkillData
    {
        get
        {
            // Cached after the first non-null lookup; LoadCharacterData resets the cache, so a new
            // export row fetches the skill again.
            if (activeSkillData == null)
            {
                activeSkillData = Singleton<DataManager>.Instance.GetExportActiveSkill(skillActive);
            }

            return activeSkillData;
        }
    }

    public ExActiveSkill DualActiveSkillData
    {
        get
        {
            if (dualActiveSkillData == null)
            {
                dualActiveSkillData = Singleton<DataManager>.Instance.GetExportActiveSkill(dualActive);
            }

            return dualActiveSkillData;
        }
    }

    public ExUltimateSkill UltimateSkillData
    {
        get
        {
            // Not cached; the level is clamped to the range 1 to max. For example, ultimate_level
            // 0 requests level 1, and 7 with a max of 5 requests 5.
            return Singleton<DataManager>.Instance.GetExportUltimateSkillData(skillUltimate, Mathf.Clamp(ultimate_level, 1, UltimateSkillMaxLevel));
        }
    }

    public ExCubeSkill CubeSkillData
    {
        get
        {
            return Singleton<DataManager>.Instance.GetExportCubeSkillByUid(skillCube);
        }
    }



    #endregion

    #region 캐릭터 클라이언트 연산 값


    public int expNow
    {
        get
        {
            // Exp earned within the current level. For example, total 150, min 100 and max 300
            // give expNow 50, expMax 200 and a ratio of 0.25.
            return exp_now_total - exp_min_total;
        }
    }
    public int expMax
    {
        get
        {
            return exp_max_total - exp_min_total;
        }
    }
    public float expRatio
    {
        get
        {
            // Float division, so when expMax is 0 the result is NaN or infinity rather than an
            // exception.
            return (float)expNow / (float)expMax;
        }
    }

    public int exp_now_total;
    public int exp_min_total;
    public int exp_max_total;


    public int expNow_Ultimate
    {
        get
        {
            return exp_now_total_ultimate - exp_min_total_ultimate;
        }
    }
    public int expMax_Ultimate
    {
        get
        {
            return exp_max_total_ultimate - exp_min_total_ultimate;
        }
    }
    public float expRatio_Ultimate
    {
        get
        {
            return (float)expNow_Ultimate / (float)expMax_Ultimate;
        }
    }

    public int exp_now_total_ultimate;
    public int exp_min_total_ultimate;
    public int exp_max_total_ultimate;

    #endregion

    #region 캐릭터 클라이언트 연산 값


    public int boostAttackValue
    {
        get
        {
            var value = 0;


            // Reports 0 unless a server record is attached.
            if (UserUnit != null)
            {
                value = boost_attack;
            }

            return value;
        }
    }

    public int boostHpValue
    {
        get
        {
            var value = 0;


            if (UserUnit != null)
            {
                value = boost_hp;
            }

            return value;
        }
    }

    public int boostDistanceValue
    {
        get
        {
            var value = 0;


            if (UserUnit != null)
            {
                value = boost_distance;
            }

            return value;
        }
    }
    #endregion

    /// <summary>
    /// Set by LoadCharacterData; a null value makes most table-driven members below throw.
    /// </summary>
    public ExCharacterData Origin
    {
        get
        {
            return origin;
        }
        set
        {
            origin = value;
        }
    }

    public ApiUserUnit UserUnit
    {
        get
        {
            return userUnit;
        }
        set
        {
            userUnit = value;
        }
    }

    public bool IsCubeAttachable
    {
        get
        {
            return Origin == null ? false : Origin.cube_attachable;
        }
    }

    public bool IsGetDualActive
    {
        get
        {
            return Origin == null ? false : Origin.dual_active != 0;
        }
    }
    public bool IsDualAciveAble
    {
        get
        {

            // True only when luck_point is exactly 100 and the export row defines a dual active
            // skill.
            if (luck_point == DualActiveUnlockLevel)
            {
                return Origin == null ? false : Origin.dual_active != 0;
            }
            return false;
        }
    }

    private void LoadCharacterData(ExCharacterData exportCharacter)
    {
        // Origin is assigned before the null check, so a null argument leaves Origin null when the
        // exception is thrown.
        Origin = exportCharacter;

        if (exportCharacter == null)
        {
            throw new System.NullReferenceException("Reference Null ChracterData");
        }
        index = exportCharacter.index;
        char_id = exportCharacter.char_id;
        personId = exportCharacter.personId;
        teamId = exportCharacter.teamId;

        collection_visible = exportCharacter.collection_visible;

        name = exportCharacter.Name;
        info = exportCharacter.Info;

        grade = exportCharacter.grade;
        gradeEX = exportCharacter.grade_ex;

        job = exportCharacter.job;
        property = exportCharacter.element;
        sex = exportCharacter.sex;

        char_type = exportCharacter.char_type;

        attack = exportCharacter.characterStat.attack;
        hp = exportCharacter.characterStat.hp;
        multiHitNum = exportCharacter.multiHitNum;
        multiHitTime = exportCharacter.multiHitTime;

        attackType = exportCharacter.characterStat.attackType;
        ignoreKnockback = exportCharacter.characterStat.ignoreKnockback;

        attackDistance = exportCharacter.characterStat.distance;
        attackSpeed = exportCharacter.characterStat.speed;

        knockbackDistance = exportCharacter.characterStat.knockbackDistance;
        knockbackSpeed = exportCharacter.characterStat.knockbackSpeed;

        max_luck_point = exportCharacter.max_luck_point;
        mutation_id = exportCharacter.mutation_id;


        skillActive = exportCharacter.skillActive;
        skillAbility1 = exportCharacter.skillAbility1;
        skillAbility2 = exportCharacter.skillAbility2;
        skillAbility3 = exportCharacter.skillAbility3;
        skillUltimate = exportCharacter.skillUltimate;

        // Boosts start at zero; the owned values come only from SetCurrentUnitStat.
        boost_attack = 0;
        boost_distance = 0;
        boost_hp = 0;


        teamCost = exportCharacter.teamCost;

        matExp = exportCharacter.matarialExp;

        ultimateExp = exportCharacter.ultimateExp;

        sellPrice = exportCharacter.sellPrice;

        cv_name = exportCharacter.CVName;

        resourceData = exportCharacter.resourceData;
        soundData = exportCharacter.soundData;


        dualActive = exportCharacter.dual_active;

        satkGroupId = exportCharacter.satk_group_id;



        // Clears the skill caches so the next read fetches the skill for the new skillActive and
        // dualActive ids.
        activeSkillData = null;
        dualActiveSkillData = null;

        timing_tick = exportCharacter.timing_tick;

        timing_good[0] = exportCharacter.timing_good1;
        timing_good[1] = exportCharacter.timing_good2;
        timing_good[2] = exportCharacter.timing_good3;

        timing_perfect[0] = exportCharacter.timing_perfect1;
        timing_perfect[1] = exportCharacter.timing_perfect2;
        timing_perfect[2] = exportCharacter.timing_perfect3;

        // Computed with the luck_point held at this moment; SetCurrentUnitStat recomputes it after
        // applying the owned luck_point.
        SetUltimateSkillMaxLevel();
    }

    /// <summary>
    /// An owned unit is rebuilt from a clone of its record, so its stats are recomputed. Otherwise
    /// a new object shares the same Origin row. Team masks and CollectionUnitState are not copied.
    /// </summary>
    public UserCharacter Clone()
    {
        if (UserUnit != null)
        {
            return new UserCharacter(UserUnit.Clone());
        }
        else
        {
            var newUserCharacter = new UserCharacter(Origin);
            newUserCharacter.SetApiUserUnit(null);
            return newUserCharacter;
        }
    }

    public override string ToString()
    {
        // Newtonsoft serializes public members, including getters such as UltimateSkillData that
        // query DataManager; Name, Info and CVName are excluded by JsonIgnore.
        return JsonConvert.SerializeObject(this);
    }

    /// <summary>
    /// The record is assigned first because SetCurrentUnitStat reads it.
    /// </summary>
    public void SetApiUserUnit(ApiUserUnit userUnit)
    {
        UserUnit = userUnit;
        SetCurrentUnitStat();
    }

    public void SetCurrentUnitStat()
    {
        var dataManager = Singleton<DataManager>.Instance;

        // With no export row or no record, nothing is reset, so earlier values remain.
        if (Origin == null || UserUnit == null)
        {
            return;
        }


        // Resets every per-user field, so switching to another record carries nothing over.
        uid = 0;
        level = 1;
        exp_now_total = 0;
        exp_min_total = 0;
        exp_max_total = 0;
        exp_now_total_ultimate = 0;
        exp_min_total_ultimate = 0;
        exp_max_total_ultimate = 0;
        ultimate_level = 0;
        luck_point = 0;

        boost_attack = 0;
        boost_distance = 0;
        boost_hp = 0;

        level_upgrade = 0;

        skillCube = UserUnit.unit_equip_cubeid;

        satk_Value = 0;

        // Zero forces the UltimateSkillMaxLevel getter to recompute.
        ultimateSkillMaxLevel = 0;



        // A record whose unit_id differs from the loaded char_id causes the matching export row to
        // be loaded first.
        if (char_id != userUnit.unit_id)
        {
            var exportCharacter = Singleton<DataManager>.Instance.GetExportCharacter(userUnit.unit_id);
            LoadCharacterData(exportCharacter);
        }

        // Base stats are restored from Origin before levels and boosts are added, so repeated
        // calls do not stack.
        attack = Origin.characterStat.attack;
        hp = Origin.characterStat.hp;
        attackDistance = Origin.characterStat.distance;

        uid = UserUnit.unit_oid;
        level = userUnit.unit_level;
        exp_now_total = userUnit.unit_total_exp;   //적정량 판단, 읽기 전용
        // This is a provisional value: ultimateskill_uid modulo SSRAddLevel, so 1023 gives 3. It
        // is replaced if the exp table lookup below finds a row.
        ultimate_level = userUnit.ultimateskill_uid % SSRAddLevel;
        exp_now_total_ultimate = userUnit.ultimateskill_exp;   //적정량 판단, 읽기 전용
        luck_point = userUnit.unit_luck_point;

        boost_attack = userUnit.boost_attack;
        boost_distance = userUnit.boost_distance;
        boost_hp = userUnit.boost_hp;

        level_upgrade = userUnit.level_upgrade;

        // The satk stat is applied only when both luck_point and satkGroupId are non-zero;
        // otherwise satk_Value stays 0.
        if (luck_point != 0 && satkGroupId != 0)
        {
            satk_Value = dataManager.GetSatkStat(satkGroupId, luck_point).satk;
        }


        SetUltimateSkillMaxLevel();

        // Level and the next threshold are derived from total exp; unit_level is used only when
        // the lookup returns null.
        var unitLevelExp = dataManager.FindUnitLevelExpByExp(exp_now_total, grade);
        
        if (unitLevelExp != null)
        {
            level = unitLevelExp.level;
            exp_max_total = unitLevelExp.next_exp;
        }

        // The lower bound is the previous level's next_exp; at level 1 this asks for level 0, and
        // if nothing is found exp_min_total stays 0.
        var unitPrevLevelExp = dataManager.GetUnitLevelExp(level - 1, grade);
        if (unitPrevLevelExp != null)
        {
            exp_min_total = unitPrevLevelExp.next_exp;
        }

        var ultimateLevelExp = dataManager.FindUnitUltimateLevelExpByExp(exp_now_total_ultimate, grade);
        
        if (ultimateLevelExp != null)
        {
            ultimate_level = ultimateLevelExp.level;
            exp_max_total_ultimate = ultimateLevelExp.next_exp;
        }

        var ultimatePrevlevelExp = dataManager.GetUnitUltimateLevelExp(ultimate_level - 1, grade);
        if (ultimatePrevlevelExp != null)
        {
            exp_min_total_ultimate = ultimatePrevlevelExp.next_exp;
        }

        // At the cap, current exp is pinned to the minimum, so expNow_Ultimate reads 0.
        if (ultimate_level == UltimateSkillMaxLevel)
        {
            exp_now_total_ultimate = exp_min_total_ultimate;
        }


        // Per-level gains depend on level, grade and job. For example, base attack 1000 plus a
        // level gain of 200 plus a boost of 50 gives 1250.
        var levelStat = dataManager.GetUnitLevelStat(level, grade, job);

        if (levelStat != null)
        {
            attack += levelStat.attack;
            hp += levelStat.hp;
            attackDistance += levelStat.distance;
        }


        attack += boost_attack;
        attackDistance += boost_distance;
        hp += boost_hp;
    }

    public bool IsLimitType(CharacterLimitType limitType)
    {
        // True only when every bit of limitType is set in Origin.limitType; an argument with no
        // bits set always returns true.
        return (Origin.limitType & limitType) == limitType;
    }

    public bool IsMaxUltimateLevel()
    {
        return ultimate_level == UltimateSkillMaxLevel;
    }


    public bool IsMaxLuckyPoint()
    {
        return luck_point == max_luck_point;
    }

    public bool isMaxLevel()
    {
        // Compares against the cap derived from grade, not a stored value.
        return level == GetMaxLevelFinal();
    }

    public void SetMaterialExp(int AddExp)
    {
        // This writes straight into the record without recomputing level; SetCurrentUnitStat must
        // be called to apply it.
        userUnit.unit_total_exp = userUnit.unit_total_exp + AddExp;

        var targetLevel = Singleton<DataManager>.Instance.GetUnitLevelExp(GetMaxLevelFinal() , grade);

        // Caps exp just below the max level's next_exp. For example, with a threshold of 5000,
        // 4900 plus 300 becomes 4999.
        if (userUnit.unit_total_exp >= targetLevel.next_exp)
        {
            userUnit.unit_total_exp = targetLevel.next_exp - 1;
        }
    }

    public void SetMaterialSkillExp(int AddExp)
    {
        userUnit.ultimateskill_exp = userUnit.ultimateskill_exp + AddExp;

        // The cap uses the row for UltimateSkillMaxLevel, mirroring SetMaterialExp.
        var targetLevel = Singleton<DataManager>.Instance.GetUnitUltimateLevelExp(UltimateSkillMaxLevel, grade);

        if (userUnit.ultimateskill_exp >= targetLevel.next_exp)
        {
            userUnit.ultimateskill_exp = targetLevel.next_exp - 1;
        }
    }

    public int GetMaxLevelFinal()
    {
        // For example, a grade value of 1 gives 30 and a value of 3 gives 30 + 40 = 70; SSR adds a
        // further 10.
        int maxLevel = DefaultMaxLevel + (((int)grade - 1) * UpgradeAddLevel);
        if (grade == CharacterGrade.SSR)  maxLevel += SSRAddLevel;
        return maxLevel;
    }

    /// <summary>
    /// 유닛 레벨 초과 업그레인드 최대 회수 반환
    /// </summary>
    public int GetUpgradeLevelCountMax()
    {
        var gradeData = Singleton<DataManager>.Instance.GetUnitGradeCost(grade);

        return gradeData.overlevel_count;
    }

    public bool IsTargetEvolution()
    {
        // Relies on enum order: evolution needs a grade below SSR, max level and a non-zero
        // evolution_id.
        if (grade < CharacterGrade.SSR && isMaxLevel() && Origin.evolution_id != 0)    //Unit이 진화 가능한 상태
        {
            return true;
        }
        return false;
    }

    public bool IsTargetMutation()
    {
        // Mutation is the SSR counterpart and needs a non-zero mutation_id.
        if (grade == CharacterGrade.SSR && isMaxLevel() && Origin.mutation_id != 0)    //Unit이 변이 가능한 상태
        {
            return true;
        }
        return false;
    }

    public int GetUpgradeMatExp(UserCharacter baseUnit)
    {
        // For example, level 10 with matExp 40 gives 400, or 600 when the elements match; the
        // fraction is truncated by the int cast.
        float value = level * matExp;

        if (baseUnit.property == property)
        {
            value = value * 1.5f;
        }


        return (int)value;
    }

    public int GetUpgradePrice(int matUnitCount)
    {
        ExportUnitGradeCost unitGrade = Singleton<DataManager>.Instance.GetUnitGradeCost(grade);
        int Price;
        // At max level the multiplier is 1 instead of level. For example, with price 100 and 3
        // materials, level 20 costs 6000 but max level costs 300.
        if (isMaxLevel()) //최대레벨
        {
            Price = unitGrade.upgrade_price * 1 * matUnitCount;
        }
        else  //최대레벨이 아닐때
        {
            Price = unitGrade.upgrade_price * level * matUnitCount;
        }

        return Price;
    }

    public int GetUpgradeUltimateExp()
    {
        ExportUnitGradeCost unitGrade = Singleton<DataManager>.Instance.GetUnitGradeCost(grade);

        var value = unitGrade.upgrade_ultimate_exp;

        return value;
    }



    public int GetSellPrice()
    {
        ExportUnitGradeCost unitGrade = Singleton<DataManager>.Instance.GetUnitGradeCost(grade);


        // A fixed base plus a per-grade amount for each level.
        var value = sellPrice + (level * unitGrade.sell_price);

        return value;

    }

    //행운 레벨 업
    public int GetLuckUpgradeLevel(UserCharacter[] matUnit)
    {
        //레벨을 합산해서 반환
        var addLevel = 0;
        // Only materials with the same personId count. For example, own luck 2 with same-person
        // materials at 1 and 3 returns 6; the result is not capped at max_luck_point.
        for (int i = 0; i < matUnit.Length; i++)
        {
            if (personId == matUnit[i].personId)
            {
                addLevel += matUnit[i].luck_point;
            }
        }
        return luck_point + addLevel;
    }


    public void AttachBattleTeamIndex(int team_index)
    {
        // Sets that team's bit; team indexes 16 to 31 shift the bit out to 0, so nothing is set.
        teamIndex = teamIndex | (TeamIndexBitValue >> team_index);
    }

    public void DettachBattleTeamIndex(int team_index)
    {
        // Clears only that team's bit and keeps the others.
        teamIndex = teamIndex & ~(TeamIndexBitValue >> team_index);
    }

    public bool hasBattleTeam()
    {
        return teamIndex != 0;
    }

    public bool IsBattleTeamIndex(int team_index)
    {
        // The >> operator binds tighter than &, so this tests the same bit that Attach sets.
        return (teamIndex & TeamIndexBitValue >> team_index) != 0;
    }

    public void AttachOutCellTeamIndex(int team_index)
    {
        // Same scheme as the battle team mask, kept separately in outCellIndex.
        outCellIndex = outCellIndex | (TeamIndexBitValue >> team_index);
    }

    public void DettachOutCellTeamIndex(int team_index)
    {
        outCellIndex = outCellIndex & ~(TeamIndexBitValue >> team_index);
    }

    public bool hasOutCellTeam()
    {
        return outCellIndex != 0;
    }

    public bool IsOutCellTeamIndex(int team_index)
    {
        return (outCellIndex & TeamIndexBitValue >> team_index) != 0;
    }

    public ExEmblemData GetEmblemData()
    {
        return Singleton<DataManager>.Instance.GetEmblemDataByTeamId(teamId, grade);
    }

    public string GetAttackTypeImgName()
    {
        string img_name;

        // Attack types without a mapping yield an empty image name.
        switch (attackType)
        {
            case global::AttackType.PENETRATION:
                img_name = "attack_b";
                break;
            case global::AttackType.PUSH:
                img_name = "attack_g";
                break;
            case global::AttackType.REFLECTION:
                img_name = "attack_r";
                break;
            default:
                img_name = string.Empty;
                break;
        }

        return img_name;
    }

    public bool IsNewUserCharacter() {
        // Keyed by uid, which is 0 when no server record is attached.
        bool isNew = Singleton<DataManager>.Instance.IsNewUnitData(uid);

        return isNew;
    }
}
