/*
 * Skill records that read the JSON keys "uid", "sk_id" and "lv" through public properties, while
 * Unity serializes the private backing fields. The active-skill subclass gets its display name and
 * description from an info object. It fetches that object once from DataManager by
 * activeSkillInfoId and caches it.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json;
using UnityEngine;


[Serializable]
public abstract class ExSkillData
{
    [SerializeField, JsonIgnore]
    private int _uid;
    [SerializeField, JsonIgnore]
    private int _id;
    [SerializeField, JsonIgnore]
    private int _level;


    [JsonProperty("uid")]
    public int Uid { get { return _uid; } set { _uid = value; } }
    [JsonProperty("sk_id")]
    public int Id { get { return _id; } set { _id = value; } }

    /// <summary>
    /// When "lv" is missing from the JSON, Populate sets Level to the DefaultValue of 1 instead of
    /// leaving it at 0.
    /// </summary>
    [JsonProperty("lv", DefaultValueHandling = DefaultValueHandling.Populate), DefaultValue(1)]
    public int Level { get { return _level; } set { _level = value; } }



    [JsonIgnore]
    public abstract string SkillName { get; }
    [JsonIgnore]
    public abstract string SkillDescription { get; }
}


[Serializable]
public class ExActiveSkill : ExSkillData
{
    [JsonProperty("sk_act_info_id")]
    public int activeSkillInfoId;
    [JsonProperty("sk_atk_ratio_val")]
    public int attackRatioValue;
   
    [SerializeField, JsonIgnore]
    private ExActiveSkillInfo _skillInfo;


    [JsonIgnore]
    public override string SkillName { get { return SkillInfo.Name; } }
    [JsonIgnore]
    public override string SkillDescription { get { return SkillInfo.Description; } }

    [JsonIgnore]
    public ExActiveSkillInfo SkillInfo
    {
        get
        {
            // Only a non-null lookup is cached, so a null result is looked up again on each
            // access. Changing activeSkillInfoId after a successful lookup does not refresh the
            // cache.
            if (_skillInfo == null)
            {
                _skillInfo = Singleton<DataManager>.Instance.GetActiveSkillInfo(activeSkillInfoId);
            }

            return _skillInfo;
        }
    }
}
