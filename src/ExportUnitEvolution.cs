/*
 * Holds one evolution row with the resulting unit id, a price and two int arrays, mat_unit_id and
 * mat_unit_count, whose lengths this class does not tie together; ToString returns the row as
 * JSON.
 */
using System;
using UnityEngine;

[Serializable]
public class ExportUnitEvolution
{
	[Newtonsoft.Json.JsonProperty("no")] public int no;
	[Newtonsoft.Json.JsonProperty("evolution_id")] public int evolution_id;
	[Newtonsoft.Json.JsonProperty("evo_unit_id")] public int evo_unit_id;
	[Newtonsoft.Json.JsonProperty("price")] public int price;
	[Newtonsoft.Json.JsonProperty("mat_unit_id")] public int[] mat_unit_id;
	[Newtonsoft.Json.JsonProperty("mat_unit_count")] public int[] mat_unit_count;

	public override string ToString()
	{
		return JsonHelper.SerializeObject(this);
	}
}
