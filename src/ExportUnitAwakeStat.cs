/*
 * Holds one awake stat row that pairs a no, level, job and grade with attack, hp, distance and
 * skill_level values under the JSON keys in its attributes; ToString returns the row serialized by
 * JsonHelper.
 */
using System;
using UnityEngine;

[Serializable]
public class ExportUnitAwakeStat
{
	[Newtonsoft.Json.JsonProperty("no")] public int no;
	[Newtonsoft.Json.JsonProperty("level")] public int level;
	[Newtonsoft.Json.JsonProperty("job")] public CharacterJob job;
	[Newtonsoft.Json.JsonProperty("grade")] public CharacterGrade grade;
	[Newtonsoft.Json.JsonProperty("attack")] public int attack;
	[Newtonsoft.Json.JsonProperty("hp")] public int hp;
	[Newtonsoft.Json.JsonProperty("distance")] public int distance;
	[Newtonsoft.Json.JsonProperty("skill_level")] public int skill_level;

	public override string ToString()
	{
		return JsonHelper.SerializeObject(this);
	}
}
