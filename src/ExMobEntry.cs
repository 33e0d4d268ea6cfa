/*
 * JSON-mapped record pairing an id and a boss number with arrays of mob ids and pattern ids.
 */
using UnityEngine;
using System;

[Serializable]
public class ExMobEntry
{
	[Newtonsoft.Json.JsonProperty("id")]
	public int id;

	[Newtonsoft.Json.JsonProperty("boss_no")]
	public int bossNo;

	[Newtonsoft.Json.JsonProperty("mob_id")]
	public int[] mobIdList;

	[Newtonsoft.Json.JsonProperty("patt_id")]
	public int[] patternIdList;
}
