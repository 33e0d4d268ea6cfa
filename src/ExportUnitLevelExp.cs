/*
 * Holds the next_exp value for one level and grade pair under fixed JSON keys; ToString returns
 * its JSON form.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;

[Serializable]
public class ExportUnitLevelExp
{
	[JsonProperty("no")] public int no;
	[JsonProperty("level")] public int level;
	[JsonProperty("grade")] public CharacterGrade grade;
	[JsonProperty("next_exp")] public int next_exp;

	public override string ToString()
	{
		return JsonHelper.SerializeObject(this);
	}
}
