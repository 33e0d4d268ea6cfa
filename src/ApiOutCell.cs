/*
 * Plain data classes that Newtonsoft.Json fills from, or writes to, server API JSON: shop goods,
 * tower schedule, gacha level lists, reward tiers, stage clear records, two ranking row shapes and
 * banner entries. Each [JsonProperty] attribute ties a field to its JSON key, so renaming a C#
 * field is safe but changing a key string changes the wire format. The classes hold no logic and
 * share no state.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

//出力用
public class ApiBattleShopGoods
{
	[JsonProperty("no")]
	public int no;
	[JsonProperty("item_kind")]
	public int item_kind;
	[JsonProperty("item_value")]
	public int item_value;
	[JsonProperty("item_price")]
	public int item_price;
	[JsonProperty("is_event")]
	public bool is_event;
	/// <summary>
	/// Newtonsoft turns the JSON date value into a DateTime; the begintime and endtime pair bound
	/// the period this goods entry covers.
	/// </summary>
	[JsonProperty("begintime")]
	public DateTime begintime;
	[JsonProperty("endtime")]
	public DateTime endtime;
}

public class ApiOutCellTowerInfo{
	[JsonProperty("tower_id")]
	public int tower_id;
	[JsonProperty("begintime")]
	public DateTime begintime;
	[JsonProperty("endtime")]
	public DateTime endtime;
	/// <summary>
	/// Besides the current begintime/endtime window, the tower info carries the start of the next
	/// period and when rankings are calculated.
	/// </summary>
	[JsonProperty("next_begintime")]
	public DateTime next_begintime;
	[JsonProperty("ranking_calc_date")]
	public DateTime ranking_calc_date;
}

public class ApiOutCellGachaInfo{
	/// <summary>
	/// Each of the three gacha levels comes as an int list plus a separate count under the matching
	/// lvN_max key.
	/// </summary>
	[JsonProperty("gacha_lv1")]
	public List<int> gacha_lv1;
	[JsonProperty("gacha_lv2")]
	public List<int> gacha_lv2;
	[JsonProperty("gacha_lv3")]
	public List<int> gacha_lv3;
	[JsonProperty("lv1_max")]
	public int lv1_max;
	[JsonProperty("lv2_max")]
	public int lv2_max;
	[JsonProperty("lv3_max")]
	public int lv3_max;
}

public class ApiOutCellRewardInfo{
	[JsonProperty("range")]
	public int range;
	[JsonProperty("reward_item_type")]
	public int reward_item_type;
	[JsonProperty("reward_item_value")]
	public int reward_item_value;
}

/// <summary>
/// Only this class also carries [System.Serializable], so Unity's own serialization can handle it
/// as well as Newtonsoft.
/// </summary>
[System.Serializable]
public class ApiClearOutCell{
	[JsonProperty("tower_id")]
	public int tower_id;
	[JsonProperty("user_id")]
	public long user_id;
	[JsonProperty("stage_id")]
	public int stage_id;
	[JsonProperty("stage_no")]
	public int stage_no;
	[JsonProperty("score")]
	public int score;
	[JsonProperty("clear_turn")]
	public int clear_turn;
	[JsonProperty("clear_time")]
	public int clear_time;
	[JsonProperty("edit_date")]
	public DateTime edit_date;
	[JsonProperty("reg_date")]
	public DateTime reg_date;
}

public class ApiOutCellRankingInfo{
	[JsonProperty("rank")]
	public int rank;
	[JsonProperty("prev_rank")]
	public int prev_rank;
	[JsonProperty("tower_id")]
	public int tower_id;
	[JsonProperty("user_id")]
	public long user_id;
	[JsonProperty("nickname")]
	public string nickname;
	/// <summary>
	/// The C# name leader_id differs from the JSON key leader_table_index, so code reading this
	/// value must use leader_id.
	/// </summary>
	[JsonProperty("leader_table_index")]
	public int leader_id;
	[JsonProperty("high_stage_no")]
	public int high_stage_no;
	[JsonProperty("total_turn")]
	public int total_turn;
	[JsonProperty("total_time")]
	public int total_time;
}

public class ApiOutCellRankingLineInfo{
	/// <summary>
	/// Profile fields with camelCase keys come before the same snake_case ranking fields as in
	/// ApiOutCellRankingInfo.
	/// </summary>
	[JsonProperty("userKey")]
	public string userKey;
	[JsonProperty("displayName")]
	public string displayName;
	[JsonProperty("pictureUrl")]
	public string pictureUrl;

	[JsonProperty("rank")]
	public int rank;
	[JsonProperty("prev_rank")]
	public int prev_rank;
	[JsonProperty("tower_id")]
	public int tower_id;
	[JsonProperty("user_id")]
	public int user_id;
	[JsonProperty("nickname")]
	public string nickname;
	[JsonProperty("leader_table_index")]
	public int leader_id;
	[JsonProperty("high_stage_no")]
	public int high_stage_no;
	[JsonProperty("total_turn")]
	public int total_turn;
	[JsonProperty("total_time")]
	public int total_time;
}

public class ApiOutCellBannerInfo{
	[JsonProperty("gachaKind")]
	public string gachaKind;
	/// <summary>
	/// Server location and file name arrive as separate strings.
	/// </summary>
	[JsonProperty("fileServerUrl")]
	public string fileServerUrl;
	[JsonProperty("fileName")]
	public string fileName;
}
