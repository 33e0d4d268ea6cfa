/*
 * A player ultimate skill that holds only an info id and an attack ratio from JSON, and takes
 * everything else, including its name and description, from an ExUltimateSkillInfo fetched once by
 * sk_ult_info_id. Name and description therefore pass through two lazy lookups: the info record,
 * then that record's own text.
 */
using UnityEngine;
using Newtonsoft.Json;
[System.Serializable]
public class ExUltimateSkill : ExSkillData
{
    /// <summary>
    /// Throws if no info record exists for ultimateSkillInfoId; returns an empty string if the info
    /// exists but its text does not.
    /// </summary>
    [JsonIgnore]
    public override string SkillName
    {
        get
        {
            return SkillInfo.Name;
        }
    }

    [JsonIgnore]
    public override string SkillDescription
    {
        get
        {
            return SkillInfo.Description;
        }
    }
    [JsonProperty("sk_ult_info_id")]
    public int ultimateSkillInfoId;
    [JsonProperty("sk_atk_ratio_val")]
    public int attackRatioValue;
    [JsonIgnore]
    [SerializeField]
    private ExUltimateSkillInfo _skillInfo;
    /// <summary>
    /// Stays null and is requested again while DataManager has no record; the forwarding properties
    /// below all dereference it.
    /// </summary>
    [JsonIgnore]
    public ExUltimateSkillInfo SkillInfo
    {
        get
        {
            if (_skillInfo == null)
            {
                _skillInfo = DataManager.Instance.GetUltimateSkillInfo(ultimateSkillInfoId);
            }
            return _skillInfo;
        }
    }
    [JsonIgnore]
    public string fx
    {
        get
        {
            return SkillInfo.fx;
        }
    }
    [JsonIgnore]
    public SkillScopeType scopeType
    {
        get
        {
            return SkillInfo.scopeType;
        }
    }
    /// <summary>
    /// Reads MeterGame from the info's GameMeterData size.
    /// </summary>
    [JsonIgnore]
    public float size
    {
        get
        {
            return SkillInfo.size.MeterGame;
        }
    }
    [JsonIgnore]
    public int multiHitNum
    {
        get
        {
            return SkillInfo.multiHitNum;
        }
    }
    [JsonIgnore]
    public float multiHitTime
    {
        get
        {
            return SkillInfo.multiHitTime;
        }
    }
    [JsonIgnore]
    public float attackTime
    {
        get
        {
            return SkillInfo.attackTime;
        }
    }
    [JsonIgnore]
    public float totalTime
    {
        get
        {
            return SkillInfo.totalTime;
        }
    }
    [JsonIgnore]
    public SkillKnockbackDirectionType knockbackDirectionType
    {
        get
        {
            return SkillInfo.knockbackDirectionType;
        }
    }
    /// <summary>
    /// Index 0 of the info's s_ef_val array; the turn value at index 1 is not forwarded here.
    /// </summary>
    [JsonIgnore]
    public int SecondaryEffectValue{
        get {
            return SkillInfo.SecondaryEffectValue;
        }
    }
}
