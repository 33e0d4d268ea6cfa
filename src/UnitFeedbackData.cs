using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using System;
using UnityEngine;

/// <summary>
/// Per-unit combat tallies for upload to the web server, in three tiers: "Total" counts run the
/// whole game, plain counts cover the current round, and "Max" keeps the best round value seen so
/// far.
/// </summary>
[Serializable]
public class UnitFeedbackData
{
    /// <summary>
    /// Obscured types hold the values in memory in a masked form; the properties below read and
    /// write plain long and int values.
    /// </summary>
    [SerializeField]
    private ObscuredLong totalAccumulatedDamage = 0;
    [SerializeField]
    private ObscuredLong accumulatedDamage = 0;
    [SerializeField]
    private ObscuredLong maxAccumulatedDamage = 0;
    [SerializeField]
    private ObscuredLong luckPointDamage = 0;

    [SerializeField]
    private ObscuredInt totalAcculatedHitCount = 0;    // 누적된 공격 횟수
    [SerializeField]
    private ObscuredInt acculatedHitCount = 0;    // 누적된 공격 횟수
    [SerializeField]
    private ObscuredInt maxAcculatedHitCount = 0;    // 누적된 공격 횟수
    [SerializeField]
    private ObscuredInt acculatedSlingShotHitCount = 0;    // 누적된 슬링샷 공격 횟수

    [SerializeField]
    private ObscuredInt totalKillCount = 0;    // 연속처치 횟수
    [SerializeField]
    private ObscuredInt killCount = 0;    // 연속처치 횟수
    [SerializeField]
    private ObscuredInt maxKillCount = 0;    // 연속처치 횟수

    [SerializeField]
    private ObscuredInt ultimateCount = 0;

    public UnitFeedbackData()
    {
        Initialize();
    }

    #region 대미지 관련 프로퍼티
    /// <summary> 누적된 총 대미지(웹서버 전송할 데이터 정보) </summary>
    [JsonProperty("00")]
    public long TotalAccumulatedDamage
    {
        get { return totalAccumulatedDamage; }
        // Negative values are stored as zero, so each counter never goes below zero. For example,
        // setting -5 stores 0.
        set { totalAccumulatedDamage = value > 0 ? value : 0; }
    }

    /// <summary> 누적된 총 대미지(웹서버에 전달할 데이터) </summary>
    [JsonProperty("01")]
    public long AccumulatedDamage
    {
        get { return accumulatedDamage; }
        set { accumulatedDamage = value > 0 ? value : 0; }
    }
    
    /// <summary> 한 게임 누적된 최고 대미지(웹서버에 전달할 데이터) </summary>
    [JsonProperty("02")]
    public long MaxAccumulatedDamage
    {
        get { return maxAccumulatedDamage; }
        set { maxAccumulatedDamage = value > 0 ? value : 0; }
    }

    /// <summary> 누적된 행운포인트 회득 대미지(웹서버에 전달할 데이터) </summary>
    [JsonProperty("03")]
    public long LuckPointDamage
    {
        get { return luckPointDamage; }
        set { luckPointDamage = value > 0 ? value : 0; }
    }
    #endregion

    #region 히트 수 관련 프로퍼티
    /// <summary> 전체 누적된 히트 수(웹서버에 전달할 데이터) </summary>
    [JsonProperty("10")]
    public int TotalAccumulatedHitCount
    {
        get { return totalAcculatedHitCount; }
        set { totalAcculatedHitCount = value > 0 ? value : 0; }
    }

    /// <summary> 라운드 누적된 히트 수(웹서버에 전달할 데이터) </summary>
    [JsonProperty("11")]
    public int AccumulatedHitCount
    {
        get { return acculatedHitCount; }
        set { acculatedHitCount = value > 0 ? value : 0; }
    }

    /// <summary> 게임 전체 최고 히트 수(웹서버에 전달할 데이터) </summary>
    [JsonProperty("12")]
    public int MaxAccumulatedHitCount
    {
        get { return maxAcculatedHitCount; }
        set { maxAcculatedHitCount = value > 0 ? value : 0; }
    }

    /// <summary> 라운드 슬링샷 공격으로 누적된 히트 수(웹서버에 전달할 데이터) </summary>
    [JsonProperty("13")]
    public int AccumulatedSlingShotHitCount
    {
        get { return acculatedSlingShotHitCount; }
        set { acculatedSlingShotHitCount = value > 0 ? value : 0; }
    }
    #endregion

    #region 미니언 처치 관련 프로퍼티
    /// <summary> 미니언 전체 누적 처치 수(웹서버에 전달할 데이터) </summary>
    [JsonProperty("20")]
    public int TotalKillCount
    {
        get { return totalKillCount; }
        set { totalKillCount = value > 0 ? value : 0; }
    }

    /// <summary> 미니언 라운드 누적 처치 수(웹서버에 전달할 데이터) </summary>
    [JsonProperty("21")]
    public int KillCount
    {
        get { return killCount; }
        set { killCount = value > 0 ? value : 0; }
    }

    /// <summary> 미니언 라운드 최고 처치 수(웹서버에 전달할 데이터) </summary>
    [JsonProperty("22")]
    public int MaxKillCount
    {
        get { return maxKillCount; }
        set { maxKillCount = value > 0 ? value : 0; }
    }
    #endregion

    #region 필살기 관련 프로퍼티
    /// <summary> 전체 누적된 필살기 사용 수(웹서버에 전달할 데이터) </summary>
    [JsonProperty("30")]
    public int UltimateCount
    {
        get { return ultimateCount; }
        set { ultimateCount = value > 0 ? value : 0; }
    }
    #endregion

    /// <summary>
    /// Zeroes the game-wide and per-round counters, but leaves MaxAccumulatedDamage,
    /// MaxAccumulatedHitCount, MaxKillCount, LuckPointDamage and UltimateCount untouched.
    /// </summary>
    public void Initialize()
    {
        TotalAccumulatedDamage = 0;
        AccumulatedDamage = 0;
        MaxAccumulatedDamage = 0;
        TotalAccumulatedHitCount = 0;
        AccumulatedHitCount = 0;
        AccumulatedSlingShotHitCount = 0;
        TotalKillCount = 0;
        KillCount = 0;
    }

    /// <summary>
    /// Starts a new round: clears only the per-round counters and LuckPointDamage, so the Total and
    /// Max values carry over.
    /// </summary>
    public void Reset()
    {
        AccumulatedDamage = 0;
        AccumulatedHitCount = 0;
        AccumulatedSlingShotHitCount = 0;
        KillCount = 0;
        LuckPointDamage = 0;
    }

    /// <summary>
    /// Adds to the total and the round sum, then raises the max only when the round sum passes it.
    /// For example, rounds summing 300 and then 200 leave the max at 300.
    /// </summary>
    public void RecordDamage(int damage, int luckDamage)
    {
        TotalAccumulatedDamage += damage;
        AccumulatedDamage += damage;
        LuckPointDamage += luckDamage;
        MaxAccumulatedDamage = AccumulatedDamage > MaxAccumulatedDamage ? AccumulatedDamage : MaxAccumulatedDamage;
    }

    public void RecordHitCount(int hitCount, bool slingshot)
    {
        TotalAccumulatedHitCount += hitCount;
        AccumulatedHitCount += hitCount;
        MaxAccumulatedHitCount = Mathf.Max(AccumulatedHitCount, MaxAccumulatedHitCount);

        if (slingshot)
        {
            AccumulatedSlingShotHitCount += hitCount;
        }
    }

    public void RecordMultiKill(int value)
    {
        TotalKillCount += value;
        // Writes the backing field directly, so the non-negative clamp in the KillCount setter is
        // bypassed here.
        killCount += value;
        MaxKillCount = Mathf.Max(killCount, MaxKillCount);
    }
}
