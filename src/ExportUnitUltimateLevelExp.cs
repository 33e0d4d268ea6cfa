/*
 * Holds next_exp and unlock_lucky for one level and grade pair, each bound to its JSON key;
 * ToString returns the row as JSON text from JsonHelper.
 */
using System;
using UnityEngine;

[Serializable]
public class ExportUnitUltimateLevelExp
{
    [Newtonsoft.Json.JsonProperty("no")]
    public int no;
    [Newtonsoft.Json.JsonProperty("level")]
    public int level;
    [Newtonsoft.Json.JsonProperty("grade")]
    public CharacterGrade grade;
    [Newtonsoft.Json.JsonProperty("next_exp")]
    public int next_exp;
    [Newtonsoft.Json.JsonProperty("unlock_lucky")]
    public int unlock_lucky;

	public override string ToString()
	{
		return JsonHelper.SerializeObject(this);
	}
}
