/*
 * Holds attack, hp and distance for one level, job and grade combination, plus a separate satk row
 * per group and level. Both classes bind their public fields to explicit JSON keys.
 */
using System;
using UnityEngine;

[Serializable]
public class ExportUnitLevelStat
{
	[Newtonsoft.Json.JsonProperty("no")] public int no;
	[Newtonsoft.Json.JsonProperty("level")] public int level;
	[Newtonsoft.Json.JsonProperty("job")] public CharacterJob job;
	[Newtonsoft.Json.JsonProperty("grade")] public CharacterGrade grade;
	[Newtonsoft.Json.JsonProperty("attack")] public int attack;
	[Newtonsoft.Json.JsonProperty("hp")] public int hp;
	[Newtonsoft.Json.JsonProperty("distance")] public int distance;

	public override string ToString()
	{
		return JsonHelper.SerializeObject(this);
	}
}

/// <summary>
/// Unlike the other rows, this one has no ToString override, so printing it gives the default type
/// name rather than JSON.
/// </summary>
[Serializable]
public class ExportSatkStat
{
	[Newtonsoft.Json.JsonProperty("no")] public int no;
	[Newtonsoft.Json.JsonProperty("satk_group_id")] public int satk_group_id;
	[Newtonsoft.Json.JsonProperty("lv")] public int lv;
	[Newtonsoft.Json.JsonProperty("satk")] public int satk;
}
