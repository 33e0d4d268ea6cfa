/*
 * Two serializable records read by Newtonsoft from server JSON: ApiAchieveData describes an
 * achievement with an array of rewards, and ApiAchieveWeeklyData describes a weekly or monthly
 * goal with a single reward. Both hold the subject text, location type and value, date strings,
 * achieve_value, achieve_goal and the is_achieve flag.
 */
using UnityEngine;
using System;
using SimpleJSON;
using Newtonsoft.Json;

[System.Serializable]
public class ApiAchieveData
{
	[JsonProperty("achievement_oid")] 
	public int achievement_oid;
	
	[JsonProperty("reward")]
	public RewardData[] reward;
	
	[JsonProperty("subject")]
	public string subject;
	
	[JsonProperty("content")]
	public string content;
	
	[JsonProperty("location_type")]
	public BannerAction location_type;
	
	[JsonProperty("location_value")]
	public string location_value;
	
	/// <summary>
	/// The field is named begin_data but binds to the JSON key begin_date; both dates stay as raw
	/// strings and are not parsed here.
	/// </summary>
	[JsonProperty("begin_date")]
	public string begin_data;
	
	[JsonProperty("end_date")]
	public string end_date;
	
	[JsonProperty("achieve_value")]
	public int achieve_value;
	
	[JsonProperty("achieve_goal")]
	public int achieve_goal;
	
	[JsonProperty("is_achieve")]
	public bool is_achieve;
	//보상타입 (1=꿀, 2=크리스탈, 3=유닛선택권)
	//보상값 (예 reward_type=1 일때 값 = 100, 꿀 100개)

	[Serializable]
	public class RewardData
	{
		/// <summary>
		/// These fields have no JsonProperty attributes, so Newtonsoft binds them by field name,
		/// for example a JSON key Reward_type fills Reward_type.
		/// </summary>
		public int Reward_type;
		public int Reward;
		public int Count;
	}
	
}

//주간-월간 목표
[System.Serializable]
public class ApiAchieveWeeklyData
{
	[JsonProperty("achievement_oid")]
	public int achievement_oid;
	
	[JsonProperty("achv_weekly_idx")]
	public int achv_weekly_idx;
	
	/// <summary>
	/// Unlike ApiAchieveData, the reward here is a single int with reward_value beside it, not an
	/// array of RewardData.
	/// </summary>
	[JsonProperty("reward")]
	public int reward;
	
	[JsonProperty("reward_value")]
	public int reward_value;
	
	[JsonProperty("subject")]
	public string subject;
	
	[JsonProperty("content")]
	public string content;
	
	[JsonProperty("location_type")]
	public BannerAction location_type;
	
	[JsonProperty("location_value")]
	public string location_value;
	
	[JsonProperty("begin_date")]
	public string begin_date;
	
	[JsonProperty("end_date")]
	public string end_date;
	
	[JsonProperty("achieve_value")]
	public int achieve_value;
	
	[JsonProperty("achieve_goal")]
	public int achieve_goal;
	
	[JsonProperty("is_achieve")]
	public bool is_achieve;
}
