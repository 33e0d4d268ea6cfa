using System;
using Newtonsoft.Json;

/// <summary>
/// APIサーバから に報酬のセットを格納するクラス。
/// ゲームのクリアのゲーム情報で使用する。
/// </summary>
[Serializable]
public class ApiClearGameLootData{
	
    /// <summary>通常報酬</summary>
	[JsonProperty( "general_loot" )]
	public int general_loot;

	/// <summary>ランク報酬</summary>
	[JsonProperty( "rank_loot" )]
	public int rank_loot;

	/// <summary>イベント報酬</summary>
	[JsonProperty( "event_loot" )]
	public int event_loot;
}
