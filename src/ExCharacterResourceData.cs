/*
 * Json.NET model linking a char_id to the resource names for the character's prefab, image and
 * icon; ExCharacterData looks it up by char_id.
 */
using UnityEngine;
using Newtonsoft.Json;

[System.Serializable]
public class ExCharacterResourceData
{
    [JsonProperty("char_id")]
    public int char_id;
    [JsonProperty("res_prefab")]
    public string resCharacter;
    [JsonProperty("res_image")]
    public string resImage;
    [JsonProperty("res_icon")]
    public string resIcon;

    public ExCharacterResourceData()
    {

    }
}
