using UnityEngine;
using System;

/// <summary>
/// Background resource name keyed by res_bg_id.
/// </summary>
[Serializable]
public class ExResBg
{
	[Newtonsoft.Json.JsonProperty("res_bg_id")]
	public int id;

	[Newtonsoft.Json.JsonProperty("bg_back")]
	public string bgBack;
}
