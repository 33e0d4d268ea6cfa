/*
 * Holds another player's public profile together with one unit's stats, as returned by a user
 * search, in plain types. The userCharacter property builds a UserCharacter from those unit fields
 * on first access and caches it, while exp_min uses the rank table to find where the player's
 * current level starts.
 */
using UnityEngine;
using System;
using Newtonsoft.Json;

[Serializable]
public class ApiUserSearchInfo
{
	// ◆ユーザー情報
	[JsonProperty("user_oid")]	public long				user_oid;		// ユーザーOID
	[JsonProperty("publisher_id")]	public string	publisher_id;	// FaceBookがある場合それのID
	[JsonProperty("nickname")]	public string			nickname;		// プレイヤーニックネーム
	[JsonProperty("todaycomment")]	public string		todaycomment;	// プレイヤーコメント.
	[JsonProperty("friend_count_max")]	public int		friend_count_max;// フレンド数MAX
	[JsonProperty("total_exp")]	public int				total_exp;		// 	現在EXP
	[JsonProperty("user_level")] public int				user_level;	// ユーザーランク
	[JsonProperty("last_login_time")]	public DateTime	last_login_time;	// 最終ログイン時刻
	[JsonProperty("unit_oid")]	public long				unit_oid;		// ユニットのID（組み合わせたuqueなものではない）
	[JsonProperty("unit_table_index")]	public int		unit_table_index;	// マスターデータのIndex
	[JsonProperty("unit_total_exp")]	public int		unit_total_exp;	// ユニットランク
	[JsonProperty("unit_level")] public int				unit_level;	// 成長キャップ値
	[JsonProperty("unit_level_upgrade")]	public int	unit_level_upgrade;	// 現在の成長段階
	[JsonProperty("unit_luck_point")]	public int		unit_luck_point;	// ユニットLuxValue
	[JsonProperty("boost_attack")]	public int			boost_attack;	// パッシブ攻撃
	[JsonProperty("boost_distance")]	public int		boost_distance;	// パッシブ射程
	[JsonProperty("boost_hp")]	public int				boost_hp;		// パッシブHP
	[JsonProperty("abilityslot1")]	public bool			ability_slot1;	// 覚醒
	[JsonProperty("abilityskill1")]	public int			ability_skill1;	// 覚醒スキル
	[JsonProperty("abilityslot2")]	public bool			ability_slot2;	// 覚醒
	[JsonProperty("abilityskill2")]	public int			ability_skill2;	// 覚醒スキル
	[JsonProperty("abilityslot3")]	public bool			ability_slot3;	// 覚醒
	[JsonProperty("abilityskill3")]	public int			ability_skill3;	// 覚醒スキル
	[JsonProperty("unit_equip_cubeid")]	public int		unit_equip_cubeid;	// キューブのユニークID.

	/// <summary>
	/// Cache behind userCharacter; it is not serialized, so each parsed or cloned object starts
	/// with it null.
	/// </summary>
	[NonSerialized] UserCharacter		userCharacterData;

	// キャラクター情報
	public UserCharacter		userCharacter {
		get {
			// Built once from the fields as they stand at first access; later edits to the unit
			// fields do not update the cached object.
			if( userCharacterData == null ) {
				userCharacterData	= new UserCharacter( new ApiUserUnit(this) );
			}
			return userCharacterData;
		}
	}

	/// <summary>次のランクまでの経験値制限</summary>
	public int	exp_min {
		get {
			// The previous level's next_exp marks the experience total where the current level
			// begins; at level 1 it asks for level 0 and returns 0 when no record exists.
			ExportUserRank rd = Singleton<DataManager>.Instance.GetUserRankLevel(this.user_level - 1);
			if( rd != null ) return rd.next_exp;
			return 0;
		}
	}

	/// <summary>Clientだけで初期化をする時に使用。使わないかも！！</summary>
	public void Init()
	{
		// Client-side defaults; unlike ApiUserInfo.Init this sets friend_count_max to 30 and
		// leaves all unit fields at zero.
		user_oid					= 0;
		user_level					= 1;
		nickname					= "InoBane";
		todaycomment				= Singleton<AppManager>.Instance.GetSystemText("comment_default");
		friend_count_max			= 30;
	}

	/// <summary>ユーザー情報のクローン化</summary>
	public ApiUserSearchInfo Clone()
	{
		// Copies every serialized field but not userCharacterData, so the copy builds its own
		// UserCharacter on first access.
		return new ApiUserSearchInfo() {
			user_oid					= this.user_oid,
			publisher_id				= this.publisher_id,
			nickname					= this.nickname,
			todaycomment				= this.todaycomment,
			friend_count_max			= this.friend_count_max,
			total_exp					= this.total_exp,
			user_level					= this.user_level,
			last_login_time				= this.last_login_time,
			unit_oid					= this.unit_oid,
			unit_table_index			= this.unit_table_index,
			unit_total_exp				= this.unit_total_exp,
			unit_level					= this.unit_level,
			unit_level_upgrade			= this.unit_level_upgrade,
			unit_luck_point				= this.unit_luck_point,
			boost_attack				= this.boost_attack,
			boost_distance				= this.boost_distance,
			boost_hp					= this.boost_hp,
			ability_slot1				= this.ability_slot1,
			ability_skill1				= this.ability_skill1,
			ability_slot2				= this.ability_slot2,
			ability_skill2				= this.ability_skill2,
			ability_slot3				= this.ability_slot3,
			ability_skill3				= this.ability_skill3,
			unit_equip_cubeid			= this.unit_equip_cubeid,
		};
	}
}
