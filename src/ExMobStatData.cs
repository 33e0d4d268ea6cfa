/*
 * Json.NET model for monster stats. It inherits every base stat key from ExCharacterStatData and
 * adds the mob id, scale, skill id arrays and attack ratio value.
 */
using UnityEngine;
using Newtonsoft.Json;

[System.Serializable]
public class ExMobStatData : ExCharacterStatData
{
    [JsonProperty("mob_id")]
    public int id;
    [JsonProperty("scale")]
    public float scale;
    [JsonProperty("sk_abl")]
    public int[] mobAbilitySkillIdList;
    [JsonProperty("sk_act")]
    public int[] mobActiveSkillIdList;
    [JsonProperty("sk_ult")]
    public int[] mobUltimateSkillIdList;
    [JsonProperty("sk_atk_ratio_val")]
    public int attackRatioValue;

    public ExMobStatData()
    {
    }
}
