/*
 * Holds one mutation row with the resulting unit id, a price and three material arrays for ids,
 * counts and luck values, whose lengths this class leaves unchecked; ToString returns the row as
 * JSON.
 */
using System;
using UnityEngine;

[Serializable]
public class ExportUnitMutation
{
	[Newtonsoft.Json.JsonProperty("no")] public int no;
	[Newtonsoft.Json.JsonProperty("mutation_id")] public int mutation_id;
	[Newtonsoft.Json.JsonProperty("mut_unit_id")] public int mut_unit_id;
	[Newtonsoft.Json.JsonProperty("price")] public int price;
	[Newtonsoft.Json.JsonProperty("mat_unit_id")] public int[] mat_unit_id;
	[Newtonsoft.Json.JsonProperty("mat_unit_count")] public int[] mat_unit_count;
	[Newtonsoft.Json.JsonProperty("mat_unit_luck")] public int[] mat_unit_luck;

	public override string ToString()
	{
		return JsonHelper.SerializeObject(this);
	}
}
