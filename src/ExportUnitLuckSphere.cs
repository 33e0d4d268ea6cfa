/*
 * Holds one luck sphere row with its sphere id, need_luck, price and luck id under explicit JSON
 * keys; ToString returns the row serialized by JsonHelper.
 */
using System;
using UnityEngine;

[Serializable]
public class ExportUnitLuckSphere
{
    [Newtonsoft.Json.JsonProperty("no")] public int no;
    [Newtonsoft.Json.JsonProperty("sphere_id")] public int sphere_id;
    [Newtonsoft.Json.JsonProperty("need_luck")] public int need_luck;
    [Newtonsoft.Json.JsonProperty("price")] public int price;
    [Newtonsoft.Json.JsonProperty("luck_id")] public int luck_id;

	public override string ToString()
	{
        return JsonHelper.SerializeObject(this);
	}
}
