/*
 * Represents an emblem tied to a team, with a resource name, an effect type and positional effect
 * values, and takes its name and description from emblem skill text looked up once by text_id.
 * When no text exists both are empty strings.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;


[Serializable]
public class ExEmblemData : ExSkillData
{
    [JsonProperty("text_id")]
    public int textId;
    [JsonProperty("team_id")]
    public int teamId;
    [JsonProperty("res")]
    public string resource;
    [JsonProperty("type")]
    public EmblemEffectType type;
    [JsonProperty("sk_val")]
    public int[] value;

    /// <summary>
    /// sk_val[0]; throws if the array is empty.
    /// </summary>
    [JsonIgnore]
    public int SkillValue {
        get { 
            return value[0]; 
        }
    }
    /// <summary>
    /// sk_val[1]; needs a second element.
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
    /// Stores only a non-null record, so a missing one is looked up again on each read.
    /// </summary>
    [JsonIgnore]
    private ExSkillText SkillText {
        get { 
            if(skillText == null){
                skillText = DataManager.Instance.GetEmblemSkillText(textId);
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
