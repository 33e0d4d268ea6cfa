/*
 * Holds the effect parameters of a mob active skill loaded from JSON, such as scope, quantity,
 * size, hit count and timing, and knockback, and turns its icon number into a name. It has no text
 * lookup of its own and carries an integer kind.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;

[System.Serializable]
public class ExMobActiveSkillInfo
{
    [JsonProperty("sk_act_info_id")]
    public int id;
    [JsonProperty("fx")]
    public string fx;
    [JsonProperty("icon")]
    public int icon;
    [JsonProperty("type")]
    public MobActiveSkillType type;
    [JsonProperty("kind")]
    public int kind;
    [JsonProperty("scope")]
    public SkillScopeType scopeType;
    [JsonProperty("qnty")]
    public int quantity;
    [JsonProperty("size")]
    public GameMeterData size;
    [JsonProperty("hit_n")]
    public int multiHitNum;
    [JsonProperty("hit_t")]
    public float multiHitTime;
    [JsonProperty("dir")]
    public SkillKnockbackDirectionType knockbackDirectionType;
    [JsonProperty("dist")]
    public int knockbackDistance;
    [JsonProperty("speed")]
    public int knockbackSpeed;

    /// <summary>
    /// Calls DataManager on every read; the result is not cached.
    /// </summary>
    [JsonIgnore]
    public string IconName
    {
        get
        {
            return DataManager.Instance.GetIconSkillName(icon);
        }
    }
}
