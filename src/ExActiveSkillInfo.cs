/*
 * Describes an active skill's effect parameters as loaded from JSON: effect name, icon number,
 * scope, quantity, size, hit count and timing, and knockback settings. Name and description come
 * from a text record fetched once by text_id, while IconName maps the icon number to a name on
 * each read without caching.
 */
using UnityEngine;
using Newtonsoft.Json;
[System.Serializable]
public class ExActiveSkillInfo
{
    [JsonProperty("sk_act_info_id")]
    public int id;
    [JsonProperty("text_id")]
    public int textId;
    [JsonProperty("fx")]
    public string fx;
    [JsonProperty("icon")]
    public int icon;
    [JsonProperty("type")]
    public ActiveSkillType type;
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

    [JsonIgnore]
    private ExSkillText skillText;
    /// <summary>
    /// Fetched lazily; stays null and is requested again on each access while DataManager has no
    /// entry for textId.
    /// </summary>
    [JsonIgnore]
    private ExSkillText SkillText {
        get { 
            if(skillText == null){
                skillText = DataManager.Instance.GetActiveSkillText(textId);
            }
            return skillText;
        }
    }
    /// <summary>
    /// Returns string.Empty rather than null when no text record exists, and the same holds for
    /// Description.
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

    /// <summary>
    /// Not cached: every read calls DataManager again.
    /// </summary>
    [JsonIgnore]
    public string IconName {
        get { 
            return DataManager.Instance.GetIconSkillName(icon);
        }
    }
}
