/*
 * Holds one user rank row: the next_exp, max_bc, max_friend, max_teamcost and level_reward values
 * for a level, each under the JSON key named in its attribute. ToString returns the row as JSON
 * via JsonHelper.
 */
using System;
using UnityEngine;


[Serializable]
public class ExportUserRank
{
    [Newtonsoft.Json.JsonProperty("no")]
    public int no;
    [Newtonsoft.Json.JsonProperty("level")]
    public int level;

    [Newtonsoft.Json.JsonProperty("next_exp")]
    public int next_exp;

    [Newtonsoft.Json.JsonProperty("max_bc")]
    public int max_bc;

    [Newtonsoft.Json.JsonProperty("max_friend")]
    public int max_friend;

    [Newtonsoft.Json.JsonProperty("max_teamcost")]
    public int max_teamcost;

    [Newtonsoft.Json.JsonProperty("level_reward")]
    public int level_reward;

    public override string ToString()
    {
        return JsonHelper.SerializeObject(this);
    }
}
