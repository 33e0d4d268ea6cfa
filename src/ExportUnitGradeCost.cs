/*
 * Holds the cost values for one CharacterGrade: the overlevel count, the ultimate upgrade exp, and
 * the upgrade, awake and sell prices, each bound to its JSON key; ToString returns the row as JSON
 * via JsonHelper.
 */
using System;
using UnityEngine;

[Serializable]
public class ExportUnitGradeCost
{
	[Newtonsoft.Json.JsonProperty("grade")] public CharacterGrade grade;
	[Newtonsoft.Json.JsonProperty("overlevel_count")] public int overlevel_count;
	[Newtonsoft.Json.JsonProperty("upgrade_ultimate_exp")] public int upgrade_ultimate_exp;
	[Newtonsoft.Json.JsonProperty("upgrade_price")] public int upgrade_price;
	[Newtonsoft.Json.JsonProperty("awake_price")] public int awake_price;
	[Newtonsoft.Json.JsonProperty("sell_price")] public int sell_price;

	public override string ToString()
	{
		return JsonHelper.SerializeObject(this);
	}

}
