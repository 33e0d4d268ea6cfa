using System;
using Newtonsoft.Json;

/// <summary>
/// APIサーバから に報酬のセットを格納するクラス。
/// ゲームのボーナス報酬情報で使用する。
/// </summary>
[Serializable]
public class ApiBonusGameLootData {
	
    /// <summary>項目1</summary>
	[JsonProperty( "item1" )]
	public int	item1;

	/// <summary>項目2</summary>
	[JsonProperty( "item2" )]
	public int	item2;
}
