using System;
using Newtonsoft.Json;
using jp.wag.sampleClassLibrary;

/// <summary>
/// APIサーバから受け取る報酬データを格納するクラス。
/// ゲーム結果の報酬取得前の、回収可能報酬数取得リクエスト（API_REQUEST_TYPE_GAME_DETECT_MONSTER）で使用する。
/// 報酬取得後は、使用しない。データを差し替える必要があるときは、クラスをカスタマイズしてよい。
/// </summary>
[Serializable]
public class ApiLootData {

	/// <summary>モンスターID</summary>
	[JsonProperty( "mob_id" )]
	public int			mobId;

	/// <summary>ルートユニットID</summary>
	[JsonProperty( "loot_unit_id" )]
	public int			lootUnitId;
}
