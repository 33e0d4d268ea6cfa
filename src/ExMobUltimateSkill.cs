/*
 * A mob ultimate skill that keeps its own name and description from JSON and forwards its effect
 * parameters to an ExMobUltimateSkillInfo fetched by sk_ult_info_id. Every forwarding property
 * triggers the lazy fetch through SkillInfo on first read, so all of them depend on DataManager
 * having a record for that id. attackRatioValue is read from JSON and not used inside this class.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;

[System.Serializable]
public class ExMobUltimateSkill : ExSkillData
{

    [JsonIgnore]
    public override string SkillName
    {
        get
        {
            return name;
        }
    }
    [JsonIgnore]
    public override string SkillDescription
    {
        get
        {
            return description;
        }
    }
    [JsonProperty("name")]
    [SerializeField]
    protected string name;
    [SerializeField]
    [JsonProperty("desc")]
    protected string description;
    [JsonProperty("sk_ult_info_id")]
    public int mobUltimateSkillInfoId;
    [JsonProperty("sk_atk_ratio_val")]
    public int attackRatioValue;
    [JsonIgnore]
    [SerializeField]
    private ExMobUltimateSkillInfo _skillInfo;
    /// <summary>
    /// Stores only a non-null record; while the lookup returns null, every forwarding property
    /// below throws NullReferenceException.
    /// </summary>
    [JsonIgnore]
    public ExMobUltimateSkillInfo SkillInfo
    {
        get
        {
            if (_skillInfo == null)
            {
                _skillInfo = DataManager.Instance.GetMobUltimateSkillInfo(mobUltimateSkillInfoId);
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
    /// Turns the info's GameMeterData into a float by reading its MeterGame value.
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
    /// <summary>
    /// attackTime and totalTime come from the info's sk_attack_time and sk_total_time columns.
    /// </summary>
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
    /// Reads index 0 of the info's secondary effect array, so that array must be non-empty.
    /// </summary>
    [JsonIgnore]
    public int SecondaryEffectValue
    {
        get
        {
            return SkillInfo.SecondaryEffectValue;
        }
    }
}
