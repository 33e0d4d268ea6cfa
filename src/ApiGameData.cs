/*
 * Takes a round ID, a position ID and a mob entry ID from the server JSON. Once deserialization
 * completes, it resolves each ID through the DataManager singleton into the matching master data
 * object, and those objects are kept out of the JSON.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using jp.wag.sampleClassLibrary;


/// <summary>
/// APIサーバから受け取るゲームデータを格納するクラス。
/// </summary>
[Serializable]
public class ApiGameData
{
	/// <summary>ラウンドID</summary>
	[JsonProperty( "round_id" )]
	public int		roundId;
	/// <summary>ポジションID</summary>
	[JsonProperty( "position_id" )]
	public int		positionId;
	/// <summary>モブ出現テーブルID</summary>
	[JsonProperty( "mob_entry_id" )]
	public int		mobEntryId;
	/// <summary>変換元データ：ラウンドデータ</summary>
	[JsonIgnore]
	public ExRoundData		roundData;
	/// <summary>変換元データ：ポジションデータ</summary>
	[JsonIgnore]
	public ExPosition		positionData;
	/// <summary>変換元データ：モブ出現テーブルデータ</summary>
	[JsonIgnore]
	public ExMobEntry		mobEntryData;

	/// <summary>
	/// Json.NET calls this after every JSON field has been set, so the three IDs are final here;
	/// the lookups read DataManager at that moment, so its data must already be loaded for the
	/// references to resolve.
	/// </summary>
	[OnDeserialized]
	internal void OnDeserializedMethod( StreamingContext context )
	{
		var	dataManager = Singleton<DataManager>.Instance;

		this.roundData = dataManager.GetRoundDataById( this.roundId );
		this.positionData = dataManager.GetExportPosition( this.positionId );
		this.mobEntryData = dataManager.GetExportMobEntry( this.mobEntryId );
	}
}
