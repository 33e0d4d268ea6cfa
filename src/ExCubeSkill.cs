/*
 * Holds a cube skill row from JSON, including its grade and element, and resolves its display text
 * lazily through DataManager by text_id. Grade and element are protected but still filled by
 * Json.NET through their JsonProperty attributes, and are exposed read-only. sk_val is read by
 * position as a value and a target.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;


[Serializable]
public class ExCubeSkill : ExSkillData
{
    [JsonProperty("text_id")]
    public int textId;
    [JsonProperty("grade")]
    protected CharacterGrade grade;
    [JsonProperty("element")]
    protected CubeElement element;
    [JsonProperty("type")]
    public CubeSkillType type;
    [JsonProperty("sk_val")]
    public int[] value;
    [JsonIgnore]
    public CharacterGrade CubeGrade
    {
        get
        {
            return grade;
        }
    }
    [JsonIgnore]
    public CubeElement CubeElement
    {
        get
        {
            return element;
        }
    }

    /// <summary>
    /// Needs sk_val to have at least one element.
    /// </summary>
    [JsonIgnore]
    public int SkillValue {
        get { 
            return value[0]; 
        }
    }
    /// <summary>
    /// Needs sk_val to have at least two elements.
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
    /// Null lookups are not cached, so a missing text record is requested again on each access.
    /// </summary>
    [JsonIgnore]
    private ExSkillText SkillText {
        get { 
            if(skillText == null){
                skillText = DataManager.Instance.GetCubeSkillText(textId);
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
