/*
 * Holds the effect data of a mob ultimate skill from JSON: scope, size, hits, attack and total
 * timing, knockback, and a secondary effect given as a type plus a value pair. The pair sits in a
 * private array filled by Json.NET through its JsonProperty attribute and read by position. No
 * text lookup happens here; the name lives on the skill itself.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;

[System.Serializable]
public class ExMobUltimateSkillInfo
{
    [JsonProperty("sk_ult_info_id")]
    public int id;
    [JsonProperty("fx")]
    public string fx;
    [JsonProperty("icon")]
    public int icon;
    [JsonProperty("scope")]
    public SkillScopeType scopeType;
    [JsonProperty("size")]
    public GameMeterData size;
    [JsonProperty("hit_n")]
    public int multiHitNum;
    [JsonProperty("hit_t")]
    public float multiHitTime;
    [JsonProperty("sk_attack_time")]
    public float attackTime;
    [JsonProperty("sk_total_time")]
    public float totalTime;
    [JsonProperty("dir")]
    public SkillKnockbackDirectionType knockbackDirectionType;
    [JsonProperty("dist")]
    public int knockbackDistance;
    [JsonProperty("speed")]
    public int knockbackSpeed;
    [JsonProperty("s_ef_type")]
    public SkillSecondaryEffect secondaryEffectType;
    [JsonProperty("s_ef_val")]
    private int[] secondaryEffectValueList;

    /// <summary>
    /// Index 0 of s_ef_val; throws if the array is empty or was absent from the JSON and left null.
    /// </summary>
    [JsonIgnore]
    public int SecondaryEffectValue
    {
        get
        {
            return secondaryEffectValueList[0];
        }
    }
    /// <summary>
    /// Index 1 of s_ef_val; needs two elements.
    /// </summary>
    [JsonIgnore]
    public int SecondaryEffectTurn
    {
        get
        {
            return secondaryEffectValueList[1];
        }
    }

    [JsonIgnore]
    public string IconName
    {
        get
        {
            return DataManager.Instance.GetIconSkillName(icon);
        }
    }
}
