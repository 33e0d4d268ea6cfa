/*
 * Holds a skill's display name and description keyed by id.
 */
using UnityEngine;
using Newtonsoft.Json;
public class ExSkillText
{
    [JsonProperty("id")]
    public int id;
    [JsonProperty("name")]
    public string name;
    [JsonProperty("desc")]
    public string desc;
}
