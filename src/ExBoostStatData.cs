/*
 * Json.NET model for a character's boost stats keyed by char_id, plus one shared all-zero instance
 * that the static constructor builds once.
 */
using UnityEngine;
using Newtonsoft.Json;

[System.Serializable]
public class ExBoostStatData
{
    [JsonProperty("char_id")]
    public int characterId;
    [JsonProperty("attack")]
    public int attack;
    [JsonProperty("hp")]
    public int hp;
    [JsonProperty("distance")]
    public int distance;

    [JsonIgnore]
    static ExBoostStatData _defaultData;

    public ExBoostStatData()
    {

    }

    static ExBoostStatData()
    {
        _defaultData = new ExBoostStatData();
        _defaultData.characterId = 0;
        _defaultData.attack = 0;
        _defaultData.hp = 0;
        _defaultData.distance = 0;
    }

    /// <summary>
    /// Returns the same instance on every call, so changing its fields changes the default for
    /// every caller.
    /// </summary>
    public static ExBoostStatData defaultData
    {
        get { return _defaultData; }
    }
}
