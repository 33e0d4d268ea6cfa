using UnityEngine;
using System;
using System.Collections.Generic;
using SampleClassLibrary.ProtoModel;

[Serializable]
public class ApiUnitTeam
{
	/// <summary>
	/// ユニットチームID
	/// </summary>
	[Newtonsoft.Json.JsonProperty("deck_oid")]
	public long deck_oid;

	/// <summary>
	/// スロット番号
	/// </summary>
	[Newtonsoft.Json.JsonProperty("slotnum")]
	public int slotnum;

	/// <summary>
	/// リーダー
	/// </summary>
	[Newtonsoft.Json.JsonProperty("leader")]
	public long leader;

	/// <summary>
	/// ユニット１
	/// </summary>
	[Newtonsoft.Json.JsonProperty("unit1")]
	public long unit1;

	/// <summary>
	/// ユニット２
	/// </summary>
	[Newtonsoft.Json.JsonProperty("unit2")]
	public long unit2;


	/// <summary>
	/// 使用しているか
	/// </summary>
	[Newtonsoft.Json.JsonProperty("is_use")]
	public bool is_use;
}

[Serializable]
public class ApiOutCellTeam
{
	/// <summary>
	/// チームID
	/// </summary>
	[Newtonsoft.Json.JsonProperty("deck_oid")]
	public long deck_oid;

	/// <summary>
	/// スロット番号
	/// </summary>
	[Newtonsoft.Json.JsonProperty("slotnum")]
	public int slotnum;

	/// <summary>
	/// リーダー
	/// </summary>
	[Newtonsoft.Json.JsonProperty("leader")]
	public long leader;

	/// <summary>
	/// ユニット１
	/// </summary>
	[Newtonsoft.Json.JsonProperty("unit1")]
	public long unit1;

	/// <summary>
	/// ユニット２
	/// </summary>
	[Newtonsoft.Json.JsonProperty("unit2")]
	public long unit2;

	/// <summary>
	/// ユニット３
	/// </summary>
	[Newtonsoft.Json.JsonProperty("unit3")]
	public long unit3;

	/// <summary>
	/// 使用しているか
	/// </summary>
	[Newtonsoft.Json.JsonProperty("is_use")]
	public bool is_use;
}

[Serializable]
public class ApiUserFriend
{
	/// <summary>
	/// Parameterless constructor used when the record is built by deserialization.
	/// </summary>
	public ApiUserFriend()
	{
	}

	/// <summary>
	/// Fills only the friend id, level, status and nickname from the save data. user_oid, the lead
	/// unit fields and the relationship fields keep their defaults of zero, false or null.
	/// </summary>
	public ApiUserFriend(UserSaveData userSaveData)
	{
		this.friend_oid = userSaveData.userOid;
		this.user_level = userSaveData.level;
		this.status		= userSaveData.status;
		this.nickname = userSaveData.nickname;
	}

	/// <summary>
	/// ユーザー:OID
	/// </summary>
	[Newtonsoft.Json.JsonProperty("user_oid")]
	public long user_oid;

	/// <summary>
	/// 友達ユーザー:OID
	/// </summary>
	[Newtonsoft.Json.JsonProperty("friend_oid")]
	public long friend_oid;

	/// <summary>
	/// 操作ユニットOID
	/// </summary>
	[Newtonsoft.Json.JsonProperty("lastused_leaderoid")]
	public long lastused_leaderoid;

	/// <summary>
	/// 状態
	/// 0  = 申請中
	/// 1  = 未完了
	/// 10 = 友達
	/// 99 = 拒否
	/// </summary>
	[Newtonsoft.Json.JsonProperty("status")]
	[Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
	public FriendStatus status;

	/// <summary>
	/// プレイヤーランク
	/// </summary>
	[Newtonsoft.Json.JsonProperty("user_level")]
	public int user_level;

	/// <summary>
	/// ユーザーニックネーム
	/// </summary>
	[Newtonsoft.Json.JsonProperty("nickname")]
	public string nickname;

	/// <summary>
	/// ひとこと
	/// </summary>
	[Newtonsoft.Json.JsonProperty("today_comment")]
	public string today_comment;

	/// <summary>
	/// 最終ログイン日
	/// </summary>
	[Newtonsoft.Json.JsonProperty("last_login_time")]
	public DateTime last_login_time;
	
	/// <summary>
	/// ユニット:INDEX
	/// </summary>
	[Newtonsoft.Json.JsonProperty("unit_table_index")]
	public int unit_table_index;

	/// <summary>
	/// 累計経験値
	/// </summary>
	[Newtonsoft.Json.JsonProperty("unit_total_exp")]
	public int unit_total_exp;

	/// <summary>
	/// ユニットLv.
	/// </summary>
	[Newtonsoft.Json.JsonProperty("unit_level")]
	public int unit_level;

	/// <summary>
	/// ユニット交友Lv.
	/// </summary>
	[Newtonsoft.Json.JsonProperty("unit_luck_point")]
	public int unit_luck_point;

	/// <summary>
	/// 攻撃力強化値
	/// </summary>
	[Newtonsoft.Json.JsonProperty("boost_attack")]
	public int boost_attack;

	/// <summary>
	/// 射程強化値
	/// </summary>
	[Newtonsoft.Json.JsonProperty("boost_distance")]
	public int boost_distance;

	/// <summary>
	/// HP強化値
	/// </summary>
	[Newtonsoft.Json.JsonProperty("boost_hp")]
	public int boost_hp;

	/// <summary>
	/// 必殺技ユニット:INDEX
	/// </summary>
	[Newtonsoft.Json.JsonProperty("ultimateskill")]
	public int ultimateskill;

	/// <summary>
	/// 必殺技強化値
	/// </summary>
	[Newtonsoft.Json.JsonProperty("ultimateskill_exp")]
	public int ultimateskill_exp;

	/// <summary>
	/// 特殊スキル強化レベル　2なら最大
	/// </summary>
	[Newtonsoft.Json.JsonProperty("unit_level_upgrade")]
	public int unit_level_upgrade;

	/// <summary>
	/// 取得日付
	/// </summary>
	[Newtonsoft.Json.JsonProperty("rspoint_cycle")]
	public int rspoint_cycle;

	/// <summary>
	/// ユニットと会った回数
	/// </summary>
	[Newtonsoft.Json.JsonProperty("rspoint")]
	public int rspoint;

	/// <summary>
	/// 関係性報酬ID
	/// </summary>
	[Newtonsoft.Json.JsonProperty("rspoint_reward_oid")]
	public int rspoint_reward_oid;

	/// <summary>
	/// 関係性報酬数値
	/// </summary>
	[Newtonsoft.Json.JsonProperty("rspoint_reward_value")]
	public int rspoint_reward_value;

	/// <summary>
	/// 関係性報酬獲得
	/// </summary>
	[Newtonsoft.Json.JsonProperty("is_rspoint_achieve")]
	public bool is_rspoint_achieve;
	
	/// <summary>
	/// Marks a friend linked through LINE, as opposed to an in-game friend.
	/// </summary>
	[Newtonsoft.Json.JsonProperty("is_line_friend")]
	public bool is_line_friend;
	
	/// <summary>
	/// ユニットに装着しているブロック
	/// </summary>
	[Newtonsoft.Json.JsonProperty("unit_equip_cubeid")]
	public int unit_equip_cubeid;

	/// <summary>
	/// NonSerialized keeps the cached character out of Unity and BinaryFormatter serialization.
	/// Json.NET ignores private fields without JsonProperty, so it is absent from the JSON exchange
	/// as well.
	/// </summary>
	[NonSerialized]
	private UserCharacter userCharacterData;

	/// <summary>
	/// Has no JsonProperty, so Json.NET still maps it as a public field under the name "favorite".
	/// </summary>
	public bool favorite;

	/// <summary>
	/// Built once on first read from a new ApiUserUnit made from this friend record, then cached.
	/// Later changes to the friend fields are not reflected until the cached object is dropped, and
	/// the cache is NonSerialized, so it is rebuilt after a round trip.
	/// </summary>
	public UserCharacter userCharacter {
		get {
			if (userCharacterData == null) {
				userCharacterData = new UserCharacter( new ApiUserUnit(this) );
			}
			return userCharacterData;
		}
	}

	/// <summary>
	/// Json.NET calls this after populating the object. It does nothing at present.
	/// </summary>
	[System.Runtime.Serialization.OnDeserialized]
	internal void OnDeserializedMethod(System.Runtime.Serialization.StreamingContext context)
	{
	}
	
}
	
[Serializable]
public class ApiEnchant
{
	/// <summary>
	/// エンチャントレベル
	/// </summary>
	[Newtonsoft.Json.JsonProperty("level")]
	public int level;
	
	/// <summary>
	/// エンチャントしたときの経験値
	/// </summary>
	[Newtonsoft.Json.JsonProperty("exp")]
	public int exp;

	/// <summary>
	/// エンチャントレベルダウン判定
	/// </summary>
	[Newtonsoft.Json.JsonProperty("result")]
	public string result;
}
	
public class ApiUnitResult
{
	/// <summary>
	/// Values start at 2, and the field below has no StringEnumConverter, so these numbers are what
	/// travels on the wire. Renumbering any member changes how existing payloads are read.
	/// </summary>
	public enum UnitResultStatus
	{
		Awake		= 2, 
		OverLevel	= 3, 
		Evolution	= 4, 
		Mutation	= 5, 
		Enchant		= 6, 
		Material	= 7
	}

	/// <summary>
	/// ユニット:ID
	/// </summary>
	[Newtonsoft.Json.JsonProperty("unit_oid")]
	public long unit_oid;

	/// <summary>
	/// 何の影響でステータスが変わったのか
	/// </summary>
	[Newtonsoft.Json.JsonProperty("unit_status")]
	public UnitResultStatus unit_status;
}

[Serializable]
public class ApiClearStage
{
	/// <summary>
	/// ステージ:ID
	/// </summary>
	[Newtonsoft.Json.JsonProperty("stage_id")]
	public int stage_id;
	
	/// <summary>
	/// ステージクリア:ランク
	/// 0 D
	/// 1 C
	/// 2 B
	/// 3 A
	/// 4 S
	/// </summary>
	[Newtonsoft.Json.JsonProperty("cleargrade")]
	[Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
	public StageRank stage_rank;
}
	
[Serializable]
public class ApiGameClearResult
{
	/// <summary>
	/// ステージ:ID
	/// </summary>
	[Newtonsoft.Json.JsonProperty("stage_id")]
	public int            stage_id;
	
	/// <summary>
	/// ステージクリア:ランク
	/// </summary>
	[Newtonsoft.Json.JsonProperty("stage_clear_rank")]
	[Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
	public StageRank stage_clear_rank;
	
	/// <summary>
	/// MVPユニット
	/// </summary>
	[Newtonsoft.Json.JsonProperty("mvp_unit")]
	public long mvp_unit;
}
	
public class ApiChapterReward
{
	/// <summary>
	/// 報酬のID
	/// </summary>
	[Newtonsoft.Json.JsonProperty("reward_oid")]
	public int reward_oid;

	/// <summary>
	/// 報酬の数値
	/// </summary>
	[Newtonsoft.Json.JsonProperty("reward_value")]
	public int reward_value;

	/// <summary>
	/// 報酬が取得可能かどうか
	/// </summary>
	[Newtonsoft.Json.JsonProperty("is_achieve")]
	public bool is_achieve;

	/// <summary>
	/// ユニット:情報_リスト
	/// </summary>
	[Newtonsoft.Json.JsonProperty("li_unit")]
	public ApiUserUnit[] li_unit;
}
	
public class ApiRelationshipReward
{
	/// <summary>
	/// 関係性の情報リスト
	/// </summary>
	[Newtonsoft.Json.JsonProperty("li_relationship")]
	public ApiUserFriend[] li_relationship;

	/// <summary>
	/// ユニット:情報_リスト
	/// </summary>
	[Newtonsoft.Json.JsonProperty("li_unit")]
	public ApiUserUnit[] li_unit;
}

/// <summary>
/// 特殊チャプター情報
/// </summary>
[Serializable]
public class ApiSpecialDungeon
{
	/// <summary>
	/// No explicit values and no StringEnumConverter on icon_type, so the wire carries 0 and 1.
	/// Adding members anywhere but the end shifts what the server's numbers mean.
	/// </summary>
	public enum IconType
	{
		None,
		Event,
	};
	
	/// <summary>
	/// チャプターID
	/// </summary>
	[Newtonsoft.Json.JsonProperty("chapter_id")]
	public int          chapter_id;
	
	/// <summary>
	/// リソースURL
	/// </summary>
	[Newtonsoft.Json.JsonProperty("resource_url")]
	public string       resource_url;
	
	/// <summary>
	/// Parsed by Json.NET into DateTime. The DateTimeKind depends on the offset in the payload and
	/// the serializer settings.
	/// </summary>
	[Newtonsoft.Json.JsonProperty("start_date")]
	public DateTime     start_date;
	
	[Newtonsoft.Json.JsonProperty("close_date")]
	public DateTime     close_date;
	
	/// <summary>
	/// イベントダンジョンならEventを使う
	/// </summary>
	[Newtonsoft.Json.JsonProperty("is_event")]
	public int          is_event;
	
	/// <summary>
	/// チャプターの右側に表示するアイコンの指定
	/// </summary>
	[Newtonsoft.Json.JsonProperty("icon_type")]
	public IconType icon_type;
	
	/// <summary>
	/// スタミナ半分のステージ
	/// </summary>
	[Newtonsoft.Json.JsonProperty("is_half_stamina")]
	public bool         is_half_stamina;
	
	/// <summary>
	/// 特殊チャプターの並び順
	/// </summary>
	[Newtonsoft.Json.JsonProperty("sort_idx")]
	public int          sort_idx;
	
	/// <summary>
	/// ステージドロップアイテムIDリスト
	/// </summary>
	[Newtonsoft.Json.JsonProperty("stage_loot_list")]
	public List<int>    stage_loot_list;

	/// <summary>
	/// チャプターの情報
	/// </summary>
	[Newtonsoft.Json.JsonIgnore]
	public ExChapterData targetChapter;
}

[Serializable]
public class ApiEquipEmblem
{
	/// <summary>
	/// Together with emblem_grade, identifies the equipped emblem. The grade travels as its enum
	/// name through StringEnumConverter.
	/// </summary>
	[Newtonsoft.Json.JsonProperty("emblem_group")]
	public int emblem_group;

	[Newtonsoft.Json.JsonProperty("emblem_grade")]
	[Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
	public CharacterGrade emblem_grade;
}

[Serializable]
public class ApiCollectionData
{
	/// <summary>
	/// ユニット:INDEX
	/// </summary>
	[Newtonsoft.Json.JsonProperty("unit_table_index")]
	public int unit_table_index;

	/// <summary>
	/// 図鑑登録
	/// </summary>
	[Newtonsoft.Json.JsonProperty("unit_state")]
	public CollectionState unit_state;
}

[Serializable]
public class ApiMultiRoomKey
{
	/// <summary>
	/// ルームキー
	/// </summary>
	[Newtonsoft.Json.JsonProperty("roomkey")]
	public string room_key;
	
	/// <summary>
	/// Multi用-ゲームサーバのアドレス
	/// </summary>
	[Newtonsoft.Json.JsonProperty("gameserveraddr")]
	public string gameserver_addr;
	
	/// <summary>
	/// Multi用-ゲームサーバのポート
	/// </summary>
	[Newtonsoft.Json.JsonProperty("gameserverport")]
	public int gameserver_port;
}

[Serializable]
public class ApiBattleAnteKey
{
	/// <summary>
	/// 事前打ち合わせのルームキー
	/// </summary>
	[Newtonsoft.Json.JsonProperty("anteroomkey")]
	public string room_key;
	
	/// <summary>
	/// ゲームサーバのアドレス
	/// </summary>
	[Newtonsoft.Json.JsonProperty("corserveraddr")]
	public string gameserver_addr;
	
	/// <summary>
	/// ゲームサーバのポート
	/// </summary>
	[Newtonsoft.Json.JsonProperty("corserverport")]
	public int gameserver_port;
}

[Serializable]
public class ApiBattleRoomKey
{
	/// <summary>
	/// ルームキー
	/// </summary>
	[Newtonsoft.Json.JsonProperty("ovsobattleroomkey")]
	public string room_key;
	
	/// <summary>
	/// ゲームサーバのアドレス
	/// </summary>
	[Newtonsoft.Json.JsonProperty("ovsobattleserveraddr")]
	public string gameserver_addr;
	
	/// <summary>
	/// ゲームサーバのポート
	/// </summary>
	[Newtonsoft.Json.JsonProperty("ovsobattleserverport")]
	public int gameserver_port;
}

[Serializable]
public class ApiMultiRoomListInfo
{
	/// <summary>
	/// ルームオーナー:ID
	/// </summary>
	[Newtonsoft.Json.JsonProperty("roomowner_oid")]
	public long roomowner_oid;
	
	/// <summary>
	/// ルームオーナー:ニックネーム
	/// </summary>
	[Newtonsoft.Json.JsonProperty("owner_nickname")]
	public string owner_nickname;
	
	/// <summary>
	/// ルームオーナー:ユニットINDEX
	/// </summary>
	[Newtonsoft.Json.JsonProperty("owner_unit_table_index")]
	public int owner_unit_table_index;
	
	/// <summary>
	/// ルームオーナー:エンブレム
	/// </summary>
	[Newtonsoft.Json.JsonProperty("owner_teamemblem")]
	public int owner_teamemblem;
	
	/// <summary>
	/// ルーム:情報
	/// </summary>
	[Newtonsoft.Json.JsonProperty("channel_info")]
	public string channel_info;
	
	/// <summary>
	/// ルーム:パスワード
	/// </summary>
	[Newtonsoft.Json.JsonProperty("roompasswd")]
	public int roompasswd;

	/// <summary>
	/// ルーム:キー
	/// </summary>
	[Newtonsoft.Json.JsonProperty("room_keyid")]
	public string room_keyid;
	
	/// <summary>
	/// ステージ:ID
	/// </summary>
	[Newtonsoft.Json.JsonProperty("stage_id")]
	public int stage_id;
	
	/// <summary>
	/// Fixed-length seat list in which empty seats can appear as entries with player_oid 0, so use
	/// GetPlayerCount rather than Length for the number of players.
	/// </summary>
	[Newtonsoft.Json.JsonProperty("player_list")]
	public ApiMultiRoomPlayer[] player_list;
	
	/// <summary>
	/// Counts only entries with a non-zero player_oid, so zero marks an empty seat in the list. A
	/// null list counts as 0. A null element inside the list throws NullReferenceException.
	/// </summary>
	public int GetPlayerCount()
	{
		int cnt = 0;

		if(player_list != null)
		{
			for(int i=0; i<player_list.Length; i++)
			{
				if(player_list[i].player_oid != 0)
				{
					cnt++;
				}
			}
		}

		return cnt;
	}
}

[Serializable]
public class ApiMultiRoomPlayer
{
	/// <summary>
	/// プレイヤーID
	/// </summary>
	[Newtonsoft.Json.JsonProperty("player_oid")]
	public long player_oid;
	
	/// <summary>
	/// プレイヤーニックネーム
	/// </summary>
	[Newtonsoft.Json.JsonProperty("player_nickname")]
	public string player_nickname;
	
	/// <summary>
	/// ユニットINDEX
	/// </summary>
	[Newtonsoft.Json.JsonProperty("unit_table_index1")]
	public int unit_table_index1;
	
	/// <summary>
	/// ユニットINDEX
	/// </summary>
	[Newtonsoft.Json.JsonProperty("unit_table_index2")]
	public int unit_table_index2;
	
	/// <summary>
	/// エンブレム
	/// </summary>
	[Newtonsoft.Json.JsonProperty("teamemblem")]
	public int team_emblem;
}

[Serializable]
public class ApiRecordLog
{
	/// <summary>
	/// プレイヤーランク
	/// </summary>
	[Newtonsoft.Json.JsonProperty("user_rank")]
	public int user_rank;
	
	/// <summary>
	/// プレイヤー経験値:累積
	/// </summary>
	[Newtonsoft.Json.JsonProperty("user_exp")]
	public long user_exp;
	
	/// <summary>
	/// 連続ログイン日数
	/// </summary>
	[Newtonsoft.Json.JsonProperty("nonstop_login_count")]
	public int nonstop_login_count;
	
	/// <summary>
	/// 累積ログイン日数
	/// </summary>
	[Newtonsoft.Json.JsonProperty("total_login_count")]
	public int total_login_count;
	
	/// <summary>
	/// 使用したジェム:累積
	/// </summary>
	[Newtonsoft.Json.JsonProperty("total_fspoint_amount")]
	public long total_fspoint_amount;
	
	/// <summary>
	/// 使用したゴールド:累積
	/// </summary>
	[Newtonsoft.Json.JsonProperty("total_gold_amount")]
	public long total_gold_amount;
	
	/// <summary>
	/// ovoバトル:1位獲得
	/// </summary>
	[Newtonsoft.Json.JsonProperty("ovobattle_rank1_count")]
	public int ovobattle_rank1_count;
	
	/// <summary>
	/// ovoバトル:2位獲得
	/// </summary>
	[Newtonsoft.Json.JsonProperty("ovobattle_rank2_count")]
	public int ovobattle_rank2_count;
	
	/// <summary>
	/// ovoバトル:3位獲得
	/// </summary>
	[Newtonsoft.Json.JsonProperty("ovobattle_rank3_count")]
	public int ovobattle_rank3_count;
	
	/// <summary>
	/// ovoバトル:4位獲得
	/// </summary>
	[Newtonsoft.Json.JsonProperty("ovobattle_rank4_count")]
	public int ovobattle_rank4_count;
	
	/// <summary>
	/// ovoバトル:5位獲得
	/// </summary>
	[Newtonsoft.Json.JsonProperty("ovobattle_rank5_count")]
	public int ovobattle_rank5_count;
}

/// <summary>
/// クリスタルのログ
/// </summary>
[Serializable]
public class ApiCrystalLog
{
	/// <summary>
	/// 一般クリスタルのトータルの数
	/// </summary>
	[Newtonsoft.Json.JsonProperty("RemainGoods")]
	public int RemainGoods    = 0;
	
	/// <summary>
	/// 無料クリスタルのトータルの数
	/// </summary>
	[Newtonsoft.Json.JsonProperty("RemainFreeGoods")]
	public int RemainFreeGoods = 0;
}

/// <summary>
/// ガチャイベント情報
/// </summary>
[Serializable]
public class ApiGachaEvent
{
	/// <summary>
	/// Flags whether this gacha entry is an event gacha.
	/// </summary>
	[Newtonsoft.Json.JsonProperty("is_event")]
	public bool is_event;
	
	[Newtonsoft.Json.JsonProperty("gacha_kind")]
	public string gacha_kind;
	
	/// <summary>
	/// May be null when the server omits it; no default array is set.
	/// </summary>
	[Newtonsoft.Json.JsonProperty("event_banner_img_array")]
	public string[] event_banner_img_array;
	
	/// <summary>
	/// 開始日
	/// </summary>
	[Newtonsoft.Json.JsonProperty("begin_date")]
	public DateTime begin_date;
	
	/// <summary>
	/// 終了日
	/// </summary>
	[Newtonsoft.Json.JsonProperty("end_date")]
	public DateTime end_date;
	
	/// <summary>
	/// 並び順
	/// </summary>
	[Newtonsoft.Json.JsonProperty("sortpriority")]
	public int sortpriority;
}

/// <summary>
/// 強化祭イベント
/// </summary>
[Serializable]
public class ApiEnchantEvent
{
	/// <summary>
	/// イベント有効か
	/// </summary>
	[Newtonsoft.Json.JsonProperty("is_event")]
	public bool is_event;
	
	/// <summary>
	/// イベント開始日時
	/// </summary>
	[Newtonsoft.Json.JsonProperty("begin_date")]
	public DateTime begin_date;
	
	/// <summary>
	/// イベント終了日時
	/// </summary>
	[Newtonsoft.Json.JsonProperty("end_date")]
	public DateTime end_date;
}

/// <summary>
/// battletierInfo
/// </summary>
[Serializable]
public class ApiBattleTierInfo
{
	/// <summary>
	/// 報酬AP
	/// </summary>
	[Newtonsoft.Json.JsonProperty("battle_reward_ap")]
	public int battle_reward_ap;
	
	/// <summary>
	/// 1位報酬
	/// </summary>
	[Newtonsoft.Json.JsonProperty("ovso_battle_rank1")]
	public int ovso_battle_rank1;
	
	/// <summary>
	/// 2位報酬
	/// </summary>
	[Newtonsoft.Json.JsonProperty("ovso_battle_rank2")]
	public int ovso_battle_rank2;
	
	/// <summary>
	/// 3位報酬
	/// </summary>
	[Newtonsoft.Json.JsonProperty("ovso_battle_rank3")]
	public int ovso_battle_rank3;
	
	/// <summary>
	/// 4位報酬
	/// </summary>
	[Newtonsoft.Json.JsonProperty("ovso_battle_rank4")]
	public int ovso_battle_rank4;
	
	/// <summary>
	/// バトル勝利時のポイント
	/// </summary>
	[Newtonsoft.Json.JsonProperty("battle_win_point")]
	public int battle_win_point;
	
	/// <summary>
	/// バトル敗北時のポイント
	/// </summary>
	[Newtonsoft.Json.JsonProperty("battle_lose_point")]
	public int battle_lose_point;
}

/// <summary>
/// 復刻メモリアルログイン
/// </summary>
[Serializable]
public class ApiAttendanceEvent
{
	[Newtonsoft.Json.JsonProperty("attendance")]
	public ApiAttendance attendance;
	
	[Newtonsoft.Json.JsonProperty("reward")]
	public ApiAttendanceReward[] reward;
	
	/// <summary>
	/// 総ログイン日数
	/// </summary>
	[Newtonsoft.Json.JsonProperty("complete_count")]
	public int complete_count;
	
	/// <summary>
	/// 参加した日時
	/// </summary>
	[Newtonsoft.Json.JsonIgnore]
	public DateTime regdate;
}

[Serializable]
public class ApiAttendance
{
	/// <summary>
	/// イベントのタイトル
	/// </summary>
	[Newtonsoft.Json.JsonProperty("title")]
	public string title;
}

[Serializable]
public class ApiAttendanceReward
{
	/// <summary>
	/// ログインボーナスのID
	/// </summary>
	[Newtonsoft.Json.JsonProperty("attendance_reward_no")]
	public int attendance_reward_no;
	
	/// <summary>
	/// 日数
	/// </summary>
	[Newtonsoft.Json.JsonProperty("days_count")]
	public int days_count;
	
	/// <summary>
	/// コメント
	/// </summary>
	[Newtonsoft.Json.JsonProperty("days_comment")]
	public string days_comment;
	
	/// <summary>
	/// 種類
	/// </summary>
	[Newtonsoft.Json.JsonProperty("days_reward_type")]
	public int days_reward_type;
	
	/// <summary>
	/// 報酬の値
	/// </summary>
	[Newtonsoft.Json.JsonProperty("days_reward_value")]
	public int days_reward_value;
}


/// <summary>
/// ストーリー情報
/// </summary>
[Serializable]
public class ApiEpisodeData
{
	/// <summary>
	/// エピソード:ステージ:ID(MASTER/episodestagedata)
	/// </summary>
	[Newtonsoft.Json.JsonProperty("stage_id")]
	public int stage_id;

	/// <summary>
	/// ユニット:INDEX
	/// </summary>
	[Newtonsoft.Json.JsonProperty("person_id")]
	public int person_id;
	
	/// <summary>
	/// Float on the wire; no range is enforced here.
	/// </summary>
	[Newtonsoft.Json.JsonProperty("clear_point")]
	public float clear_point;
	
	/// <summary>
	/// ノーベル接続しているかいないか
	/// </summary>
	[Newtonsoft.Json.JsonProperty("is_open_nobel")]
	public bool is_open_nobel;

	[Newtonsoft.Json.JsonIgnore]
	private ExEpisodeStage episodeStage;
	public ExEpisodeStage EpisodeStage
	{
		// Looked up lazily by person_id with the fixed second argument 1 and cached. A null result
		// is not cached, so the lookup repeats on every read while it stays null.
		get {
			if(episodeStage == null)
				episodeStage = Singleton<DataManager>.Instance.GetExportEpisodeStageData(person_id, 1);
			return episodeStage;
		}
	}

	/// <summary>
	/// Goes through EpisodeStage, so it throws NullReferenceException when the episode stage lookup
	/// returns null.
	/// </summary>
	public ExChapterData ChapterData {
		get {
			return EpisodeStage.ChapterData;
		}
	}

	[SerializeField,Newtonsoft.Json.JsonIgnore]
	private int team_id;
	public int Team_ID
	{
		// Zero doubles as "not yet looked up", so the SSR character lookup runs on first read and
		// is cached after that. If the looked-up teamId is itself zero, the lookup repeats on
		// every read. The field is excluded from JSON but kept by Unity serialization, so a stored
		// non-zero value skips the lookup.
		get {
			if(team_id == 0)
				team_id = Singleton<DataManager>.Instance.GetExportCharacter(person_id, CharacterGrade.SSR).teamId;
			return team_id;
		}
	}
}

[Serializable]
public class ApiInviteEventGroup
{
	/// <summary>
	/// 友達招待数
	/// </summary>
	[Newtonsoft.Json.JsonProperty("achieve_count")]
	public int achieve_count;

	/// <summary>
	/// Serialized as the enum's number, since no StringEnumConverter is applied.
	/// </summary>
	[Newtonsoft.Json.JsonProperty("reward_type")]
	public RewardType reward_type;

	[Newtonsoft.Json.JsonProperty("reward_count")]
	public int reward_count;
}

/// <summary>
/// LINE招待情報
/// </summary>
[Serializable]
public class ApiLineInviteEventData
{
	/// <summary>
	/// 招待できるユーザーの1日上限
	/// </summary>
	[Newtonsoft.Json.JsonProperty("oneday_limit")]
	public int oneday_limit;

	/// <summary>
	/// Sent by the server with no unit stated here; it is only carried along with the other
	/// campaign limits.
	/// </summary>
	[Newtonsoft.Json.JsonProperty("duplication_period")]
	public int duplication_period;

	/// <summary>
	/// 報酬
	/// </summary>
	[Newtonsoft.Json.JsonProperty("reward_fpoint")]
	public int reward_fpoint;

	/// <summary>
	/// Four fixed tiers rather than an array, so each tier arrives as its own JSON property and may
	/// be null when the server omits it.
	/// </summary>
	[Newtonsoft.Json.JsonProperty("group1")]
	public ApiInviteEventGroup group1;

	[Newtonsoft.Json.JsonProperty("group2")]
	public ApiInviteEventGroup group2;

	[Newtonsoft.Json.JsonProperty("group3")]
	public ApiInviteEventGroup group3;

	[Newtonsoft.Json.JsonProperty("group4")]
	public ApiInviteEventGroup group4;
}

[Serializable]
public class ApiLineFriendInvite
{
	//ライン氏のシリアルナンバー
	[Newtonsoft.Json.JsonProperty("providerKey")]
	public string providerKey;
	
	/// <summary>
	/// ライン氏の名前
	/// </summary>
	[Newtonsoft.Json.JsonProperty("displayName")]
	public string lineName;
	
	/// <summary>
	/// ライン氏のプロフィール写真
	/// クライアントで色々足す
	/// </summary>
	[Newtonsoft.Json.JsonProperty("pictureUrl")]
	public string pictureUrl;

	/// <summary>
	/// 行われた時にもらえるジェム
	/// </summary>
	[Newtonsoft.Json.JsonProperty("reward_fpoint")]
	public int reward_fpoint;
	
	/// <summary>
	/// 招待の日付
	/// </summary>
	[Newtonsoft.Json.JsonProperty("invitedate")]
	public DateTime invitedate;
	
	/// <summary>
	/// 招待可能かどうか
	/// falseだと友達のまま招待できなくなる
	/// </summary>
	[Newtonsoft.Json.JsonProperty("is_possible")]
	public bool is_possible;
	
	/// <summary>
	/// Appends "/large" to the stored link, e.g. "p" becomes "p/large"; a null or empty pictureUrl
	/// is returned unchanged, so callers must still handle a missing picture. JsonIgnore keeps this
	/// derived value out of the serialized payload.
	/// </summary>
	[Newtonsoft.Json.JsonIgnore]
	public string pictureUrlLarge
	{
		get
		{
			if(!string.IsNullOrEmpty(pictureUrl))
				return string.Format(@"{0}/large", pictureUrl);
			return pictureUrl;
		}
	}
	/// <summary>
	/// Same rule as pictureUrlLarge with the "/small" suffix; null or empty pictureUrl passes
	/// through as is.
	/// </summary>
	[Newtonsoft.Json.JsonIgnore]
	public string pictureUrlSmall
	{
		get
		{
			if(!string.IsNullOrEmpty(pictureUrl))
				return string.Format(@"{0}/small", pictureUrl);
			return pictureUrl;
		}
	}

}
