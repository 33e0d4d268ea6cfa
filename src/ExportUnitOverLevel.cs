/*
 * Holds one overlevel row with its level_upgrade amount, price, and material id and count arrays
 * under fixed JSON keys; ToString returns the row serialized through JsonHelper.
 */
using System;
using UnityEngine;

[Serializable]
public class ExportUnitOverLevel
{
	[Newtonsoft.Json.JsonProperty("no")] public int no;
	[Newtonsoft.Json.JsonProperty("overlevel_id")] public int overlevel_id;
	[Newtonsoft.Json.JsonProperty("level_upgrade")] public int level_upgrade;
	[Newtonsoft.Json.JsonProperty("price")] public int price;
	[Newtonsoft.Json.JsonProperty("mat_unit_id")] public int[] mat_unit_id;
	[Newtonsoft.Json.JsonProperty("mat_unit_count")] public int[] mat_unit_count;

	public override string ToString()
	{
		return JsonHelper.SerializeObject(this);
	}
}
