/*
 * Holds one ability skill row read from JSON and resolves its display name and description lazily
 * through DataManager by text_id, falling back to empty strings when no text record is found. The
 * sk_val array is read by position as a value and a target.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;


[Serializable]
public class ExAbilitySkill : ExSkillData
{
    [JsonProperty("text_id")]
    public int textId;
    [JsonProperty("type")]
    public AbilitySkillType type;
    [JsonProperty("sk_val")]
    public int[] value;

    /// <summary>
    /// Index 0 of sk_val; reading it needs at least one element, otherwise indexing throws.
    /// </summary>
    [JsonIgnore]
    public int SkillValue {
        get { 
            return value[0]; 
        }
    }
    /// <summary>
    /// Index 1 of sk_val; needs at least two elements.
    /// </summary>
    [JsonIgnore]
    public int SkillTarget {
        get { 
            return value[1]; 
        }
    }

    [JsonIgnore]
    private ExSkillText skillText;
    /// <summary>
    /// Cached only once a lookup succeeds; a null result is not stored, so the lookup repeats on
    /// every read until a record is returned.
    /// </summary>
    [JsonIgnore]
    private ExSkillText SkillText {
        get { 
            if(skillText == null){
                skillText = DataManager.Instance.GetAbilitySkillText(textId);
            }
            return skillText;
        }
    }
    [JsonIgnore]
    public override string SkillName {
        get { 
            if(SkillText != null){
                return SkillText.name;
            }
            return string.Empty;
        }
    }

    [JsonIgnore]
    public override string SkillDescription {
        get { 
            if(SkillText != null){
                return SkillText.desc;
            }
            return string.Empty;
        }
    }
}
