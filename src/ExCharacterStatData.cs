/*
 * Json.NET model for a character's base combat stats keyed by char_id. ExMobStatData extends it,
 * so a change here also changes the mob record layout.
 */
using UnityEngine;
using Newtonsoft.Json;

[System.Serializable]
public class ExCharacterStatData
{
    [JsonProperty("char_id")]
    public int characterId;
    [JsonProperty("attack")]
    public int attack;
    [JsonProperty("hp")]
    public int hp;
    [JsonProperty("distance")]
    public int distance;
    [JsonProperty("speed")]
    public int speed;
    [JsonProperty("knockback_distance")]
    public int knockbackDistance;
    [JsonProperty("knockback_speed")]
    public int knockbackSpeed;
    [JsonProperty("attack_type")]
    public AttackType attackType;
    [JsonProperty("ignore_knockback")]
    public int ignoreKnockback;

    public ExCharacterStatData()
    {

    }
}
