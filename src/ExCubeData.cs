/*
 * Json.NET models for three cube tables: cube pieces with element and grade, upgrade costs by
 * grade and upgrade value, and cube stages keyed by index.
 */
using UnityEngine;
using Newtonsoft.Json;

[System.Serializable]
public class ExCubePiece
{
    [JsonProperty("id")]
    public int id;
    [JsonProperty("name")]
    public string name;
    [JsonProperty("element")]
    public CubeElement element;
    [JsonProperty("grade")]
    public CharacterGrade grade;
    [JsonProperty("change_count")]
    public int change_count;
}

[System.Serializable]
public class ExCubeUpgradeCost
{
    /// <summary>
    /// A plain int here, whereas ExCubePiece.grade uses the CharacterGrade enum, so comparing the
    /// two needs a cast.
    /// </summary>
    [JsonProperty("grade")]
    public int grade;
    [JsonProperty("upgrade_value")]
    public int upgrade_value;
    [JsonProperty("cost")]
    public int cost;
}

[System.Serializable]
public class ExCubeStage
{
    [JsonProperty("index")]
    public int index;
    [JsonProperty("element")]
    public int element;
    [JsonProperty("stage_id")]
    public int stage_id;
    [JsonProperty("no")]
    public int no;
    [JsonProperty("reward")]
    public int reward;
}
