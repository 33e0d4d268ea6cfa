/*
 * Holds a player ultimate skill's effect data from JSON, namely scope, size, hit count and timing,
 * attack and total time, knockback, and a secondary effect type with a value pair, and resolves
 * its display text lazily by text_id. The value pair sits in a private array filled by Json.NET
 * and marked SerializeField for Unity, and is read by position. IconName maps the icon number to a
 * name through DataManager on each read.
 */
using UnityEngine;
using Newtonsoft.Json;
[System.Serializable]
public class ExUltimateSkillInfo
{
    [JsonProperty("sk_ult_info_id")]
    public int id;
    [JsonProperty("text_id")]
    public int textId;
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
    [SerializeField]
    private int[] secondaryEffectValueList;

    /// <summary>
    /// s_ef_val[0]; throws if the array is null or empty.
    /// </summary>
    [JsonIgnore]
    public int SecondaryEffectValue {
        get { 
            return secondaryEffectValueList[0];
        }
    }
    /// <summary>
    /// s_ef_val[1]; needs two entries.
    /// </summary>
    [JsonIgnore]
    public int SecondaryEffectTurn {
        get { 
            return secondaryEffectValueList[1];
        }
    }

    [JsonIgnore]
    private ExSkillText skillText;
    /// <summary>
    /// A null lookup is not cached, so missing text is requested again each time.
    /// </summary>
    [JsonIgnore]
    private ExSkillText SkillText {
        get { 
            if(skillText == null){
                skillText = DataManager.Instance.GetUltimateSkillText(textId);
            }
            return skillText;
        }
    }
    /// <summary>
    /// Empty string when no text record exists; ExUltimateSkill.SkillName returns this value
    /// through its info.
    /// </summary>
    [JsonIgnore]
    public string Name {
        get { 
            if(SkillText != null){
                return SkillText.name;
            }
            return string.Empty;
        }
    }
    [JsonIgnore]
    public string Description {
        get { 
            if(SkillText != null){
                return SkillText.desc;
            }
            return string.Empty;
        }
    }

    [JsonIgnore]
    public string IconName {
        get { 
            return DataManager.Instance.GetIconSkillName(icon);
        }
    }
}
