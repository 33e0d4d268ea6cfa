/*
 * Describes one round of a stage, with a background position count and arrays of position ids and
 * mob entry ids as read from JSON.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;

[Serializable]
public class ExRoundData {
    [JsonProperty("id")]
    public int id;
    [JsonProperty("stage_id")]
    public int stageId;
    [JsonProperty("round")]
    public int round;
    [JsonProperty("bg_position_num")]
    public int bgPositionNum;
    [JsonProperty("position_id")]
    public int[] positionIdList;
    [JsonProperty("mob_entry_id")]
    public int[] mobEntryIdList;
}
