/*
 * An ability skill for mobs whose name and description come straight from the JSON row rather than
 * from a text lookup, with effect values read by position from sk_val.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;


[Serializable]
public class ExMobAbilitySkill : ExSkillData
{
    [SerializeField]
    [JsonProperty("name")]
    protected string name;
    [SerializeField]
    [JsonProperty("desc")]
    protected string description;
    [JsonProperty("type")]
    public MobAbilitySkillType type;
    [JsonProperty("sk_val")]
    public int[] value;

    [JsonIgnore]
    public override string SkillName
    {
        get {
            return name;
        }
    }

    [JsonIgnore]
    public override string SkillDescription
    {
        get {
            return description;
        }
    }

    /// <summary>
    /// Index 0 of sk_val; needs a non-empty array.
    /// </summary>
    [JsonIgnore]
    public int SkillValue {
        get { 
            return value[0]; 
        }
    }
    /// <summary>
    /// Index 1 of sk_val; needs two elements.
    /// </summary>
    [JsonIgnore]
    public int SkillTarget {
        get { 
            return value[1]; 
        }
    }
}
