/*
 * Holds one banner record; the JSON key value fills action_uri beside type_id, and the three dates
 * are parsed to DateTime.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;

[System.Serializable]
public class ApiBannerData
{
	[JsonProperty("no")]
	public int no;
    
	[JsonProperty("resource_url")]
	public string resource_url;
	
	[JsonProperty("type_id")]
	public BannerAction type_id;
	
	[JsonProperty("value")]
	public string action_uri;
	
	[JsonProperty("startdate")]
	public DateTime startdate;
	
	[JsonProperty("enddate")]
	public DateTime enddate;

	[JsonProperty("regdate")]
	public DateTime regdate;
}
