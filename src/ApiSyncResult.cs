/*
 * Records which client data areas need to be synced again after server calls, along with the IDs
 * of completed achievements. Additive merges another result into this one, and ResetAll sets every
 * flag at once.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

//동기화 필요 결과값
[System.Serializable]
public class ApiSyncResult
{
	[JsonProperty("is_sync_achieve")]
	public bool is_sync_achieve;
	
	[JsonProperty("is_sync_postbox")]
	public bool is_sync_postbox;
	
	[JsonProperty("is_sync_friend")]
	public bool is_sync_friend;

	[JsonProperty("is_sync_collection")]
	public bool is_sync_collection;
	
	[JsonProperty("is_sync_emblem")]
	public bool is_sync_emblem;
	
	[JsonProperty("is_sync_attendance")]
	public bool is_sync_attendance;
	
	[JsonProperty("is_sync_achievement_fixed_unit")]
	public bool is_sync_achievement_fixed_unit;

	[JsonProperty("li_complete_achievement")]
	public List<long> li_complete_achievement = new List<long>();
	
	
	
	
	/// <summary>
	/// Each flag is ORed in, so a flag set by any merged result stays set; IDs are appended with
	/// duplicates kept, and a null argument throws.
	/// </summary>
	public void Additive(ApiSyncResult syncResult)
	{
		this.is_sync_achieve |= syncResult.is_sync_achieve;
		this.is_sync_postbox |= syncResult.is_sync_postbox;
		this.is_sync_friend |= syncResult.is_sync_friend;
		this.is_sync_collection |= syncResult.is_sync_collection;
		this.is_sync_emblem |= syncResult.is_sync_emblem;
		this.is_sync_attendance |= syncResult.is_sync_attendance;
		this.is_sync_achievement_fixed_unit |= syncResult.is_sync_achievement_fixed_unit;
		this.li_complete_achievement.AddRange(syncResult.li_complete_achievement);
	}
	
	
	/// <summary>
	/// Sets all seven flags to all_sync, so the default false clears them; li_complete_achievement
	/// is not changed.
	/// </summary>
	public void ResetAll( bool all_sync = false )
	{
		this.is_sync_achieve = all_sync;
		this.is_sync_postbox = all_sync;
		this.is_sync_friend = all_sync;
		this.is_sync_collection = all_sync;
		this.is_sync_emblem = all_sync;
		this.is_sync_attendance = all_sync;
		this.is_sync_achievement_fixed_unit = all_sync;
	}
}
