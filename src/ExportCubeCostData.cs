/*
 * Holds one cube cost row whose public fields are bound to explicit JSON keys, including the
 * capitalized "Usedby" key for the usedby flag; ToString returns the row's JSON form produced by
 * JsonHelper.
 */
using System;
using UnityEngine;

[Serializable]
public class ExportCubeCostData
{
    [Newtonsoft.Json.JsonProperty("cRRindex")] public int cRRindex;
    [Newtonsoft.Json.JsonProperty("met_element")] public int met_element;
    [Newtonsoft.Json.JsonProperty("met_luckvalue")] public int met_luckvalue;
    [Newtonsoft.Json.JsonProperty("price")] public int price;
    [Newtonsoft.Json.JsonProperty("Usedby")] public bool usedby; 
    public override string ToString()
    {
        return JsonHelper.SerializeObject(this);
    }
}
