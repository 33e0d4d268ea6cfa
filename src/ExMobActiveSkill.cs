/*
 * A mob active skill whose name and description are stored in its own JSON row, while its effect
 * parameters live in a separate info record fetched by sk_act_info_id on first use and then
 * cached.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;

[System.Serializable]
public class ExMobActiveSkill : ExSkillData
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

    [JsonProperty("desc")]
    [SerializeField]
    protected string description;
    /// <summary>
    /// Key that SkillInfo passes to DataManager to fetch the ExMobActiveSkillInfo record.
    /// </summary>
    [JsonProperty("sk_act_info_id")]
    public int mobActiveSkillInfoId;
    [JsonProperty("sk_atk_ratio_val")]
    public int attackRatioValue;
    [JsonProperty("turn")]
    public int turn;
    [JsonIgnore]
    [SerializeField]
    private ExMobActiveSkillInfo _skillInfo;
    /// <summary>
    /// A null result is not cached, so each access repeats the lookup until DataManager returns a
    /// record.
    /// </summary>
    [JsonIgnore]
    public ExMobActiveSkillInfo SkillInfo
    {
        get
        {
            if (_skillInfo == null)
            {
                _skillInfo = DataManager.Instance.GetMobActiveSkillInfo(mobActiveSkillInfoId);
            }
            return _skillInfo;
        }
    }
}
