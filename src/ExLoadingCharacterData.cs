/*
 * Json.NET model holding only a character id read from the char_id key.
 */
using UnityEngine;
using Newtonsoft.Json;

[System.Serializable]
public class ExLoadingCharacterData
{
    [JsonProperty("char_id")]
    public int char_id;
}
