/*
 * Maps an icon number to its name as read from JSON.
 */
using UnityEngine;
using Newtonsoft.Json;
[System.Serializable]
public class ExIconSkill
{
    [JsonProperty("id")]
    public int id;
    [JsonProperty("name")]
    public string name;
}
