/*
 * Holds the signed-in player's profile as parsed from the server, with most values in anti-cheat
 * obscured types so they are not kept as plain numbers in memory. Timestamps are stored privately
 * as tick counts and exposed through DateTime properties that JSON maps. After loading, ApplyData
 * looks up the rank record for user_level and then advances AP and battle pass recovery to the
 * current TimeManager time. Derived values such as bc_max, exp_max and max_teamcost read that rank
 * record, so they return fixed defaults until ApplyData has run.
 */
using UnityEngine;
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;

[Serializable]
[JsonConverter(typeof(ApiUserInfoConverter))]
public class ApiUserInfo
{
	// ◆userOid
	[JsonProperty("user_oid")]	public ObscuredLong user_oid;
	[JsonProperty("publisher_id")]	public ObscuredString	publisher_id;
	[JsonProperty("nickname")]		public ObscuredString		nickname;
	[JsonProperty("today_comment")]	public ObscuredString	todaycomment;
	[JsonProperty("unit_inventory_max")]	public ObscuredInt	unit_inventory_max;
	[JsonProperty("friend_count_max")]	public ObscuredInt		friend_count_max;
	[JsonProperty("last_energy")]	public ObscuredInt	last_energy;
	/// <summary>
	/// Tick count behind last_energy_check_time; after ApPointTimeCommit it holds the moment the
	/// next AP point is due, not the moment one was last granted.
	/// </summary>
	[JsonIgnore]	ObscuredLong	_last_energy_check_time;
	[JsonProperty("game_money")]	public ObscuredLong	game_money;
	[JsonProperty("cash")]	public ObscuredInt	cash;
	[JsonProperty("vip_point")]	public ObscuredInt	vip_point;
	[JsonProperty("friendship_point")]	public ObscuredInt	friendship_point;
	[JsonProperty("total_exp")]	public ObscuredInt	total_exp;
	[JsonProperty("user_level")] public ObscuredInt	user_level;	//< ユーザーランク
	[JsonIgnore]	ObscuredLong	_create_time;
	[JsonIgnore]	ObscuredLong	_last_login_time;
	[JsonProperty("tutorial_level")]			public ObscuredInt	tutorial_level;
	[JsonProperty("battle_pass")]				public ObscuredInt	battle_pass;	// 残りバトルパス
	[JsonIgnore]	ObscuredLong	_last_battlepass_time;
	[JsonIgnore]	ObscuredLong	_server_time;
	// ユーザーランクデータ
	[System.NonSerialized]	[JsonIgnore] public ExportUserRank		exportUserRank;
	[JsonProperty("battle_money")] public ObscuredInt battle_money;
	[JsonProperty("ovsobattlescore")] public ObscuredInt ovsobattlescore;
	[JsonProperty("ovsobattlescoregrade")] public BattleTierGrade ovsobattlescoregrade;
	[JsonProperty("remain_goods")] public ObscuredInt remain_goods;
	[JsonProperty("remain_free_goods")] public ObscuredInt remain_free_goods;
	[JsonProperty("tower_point")]	public ObscuredInt tower_point;
	[JsonProperty("free_gacha")] public ObscuredInt free_gacha;
	[JsonProperty("last_freegacha_checktime")] public DateTime last_freegacha_checktime;
	[JsonProperty("rankPkg_rank")] public ObscuredInt rankPkg_rank;

	/// <summary>プロパティ：最終APポイント済み時間</summary>
	[JsonProperty("last_energy_check_time")]
	public DateTime	last_energy_check_time {
		// The getter rebuilds a DateTime from ticks alone, so the DateTimeKind passed to the
		// setter is lost and the value comes back as Unspecified.
		get { return new DateTime( _last_energy_check_time ); }
		set { _last_energy_check_time = value.Ticks; }
	}
	/// <summary>アカウント作成時間</summary>
	[JsonProperty("created_time")]
	public System.DateTime	create_time {
		get { return new DateTime( _create_time ); }
		set { _create_time = value.Ticks; }
	}
	/// <summary>最終ログイン時間</summary>
	[JsonProperty("last_login_time")]
	public System.DateTime	last_login_time {
		get { return new DateTime( _last_login_time ); }
		set { _last_login_time = value.Ticks; }
	}
	/// <summary>最終バトルパス回復チェック時間</summary>
	[JsonProperty("last_battlepass_check_time")]
	public System.DateTime last_battlepass_check_time {
		get { return new DateTime( _last_battlepass_time ); }
		set { _last_battlepass_time = value.Ticks; }
	}
	/// <summary>サーバー時間</summary>
	[JsonProperty("server_time")]
	public System.DateTime	server_time {
		get { return new System.DateTime( _server_time ); }
		set { _server_time = value.Ticks; }
	}

	/// <summary>Apカウント計算用</summary>
	[JsonIgnore]	public int bc_max {
		get {
			if( exportUserRank != null ) return exportUserRank.max_bc;
			return 1;
		}
	}
	/// <summary>次のランクまでの経験値制限</summary>
	[JsonIgnore]	public int exp_min {
		get {
			// The previous level's record gives the start of this level's range: its next_exp is
			// the total already needed to reach user_level. At level 1 this asks for level 0 and
			// yields 0 if no record exists.
			ExportUserRank rd = Singleton<DataManager>.Instance.GetUserRankLevel(user_level - 1);
			if( rd != null ) return rd.next_exp;
			return 0;
		}
	}
	/// <summary>次のランクまでの経験値制限</summary>
	[JsonIgnore]	public int exp_max {
		get {
			if( exportUserRank != null ) return exportUserRank.next_exp;
			return 1;
		}
	}
	/// <summary>プログレスパーセント計算用</summary>
	[JsonIgnore]	public float exp_progress {
		get {
			// Example: exp_min 100, exp_max 300, total_exp 200 gives 100 / 200 = 0.5. If both
			// bounds are equal, the float division gives infinity or NaN rather than throwing.
			float diff = this.exp_max - this.exp_min;
			float val = this.total_exp - this.exp_min;

			return val / diff;
		}
	}
	/// <summary>最大input_units以下のコストの扱いを参照する（ex.出撃コストの最大値にこの値が使われる)</summary>
	[JsonIgnore]	public int max_teamcost {
		get {
			if( exportUserRank == null ) return 0;
			return exportUserRank.max_teamcost;
		}
	}

	/// <summary>Clientだけで初期化をする時に使用。使わないかも！！</summary>
	public void Init()
	{
		user_oid					= 0;
		user_level					= 1;
		nickname					= "InoBane";
		todaycomment				= Singleton<AppManager>.Instance.GetSystemText("comment_default");
		unit_inventory_max			= 10;
		friend_count_max			= 10;
		game_money					= 10000;
		cash						= 10;
		friendship_point			= 100;
		last_energy					= 10;
		last_energy_check_time		= Singleton<TimeManager>.Instance.Now;
	}

	/// <summary>ユーザー情報のクローン化</summary>
	public ApiUserInfo Clone()
	{
		// Copies values field by field; exportUserRank is the same reference in both objects, and
		// fields not listed here, such as server_time, tower_point, free_gacha and rankPkg_rank,
		// keep their defaults in the copy.
		return new ApiUserInfo() {
			user_oid					= this.user_oid,
			publisher_id				= this.publisher_id,
			nickname					= this.nickname,
			todaycomment				= this.todaycomment,
			unit_inventory_max			= this.unit_inventory_max,
			friend_count_max			= this.friend_count_max,
			last_energy					= this.last_energy,
			last_energy_check_time		= this.last_energy_check_time,
			game_money					= this.game_money,
			cash						= this.cash,
			vip_point					= this.vip_point,
			friendship_point			= this.friendship_point,
			total_exp					= this.total_exp,
			user_level					= this.user_level,
			create_time					= this.create_time,
			last_login_time				= this.last_login_time,
			tutorial_level				= this.tutorial_level,
			battle_pass					= this.battle_pass,
			last_battlepass_check_time	= this.last_battlepass_check_time,
			exportUserRank				= this.exportUserRank,
			battle_money				= this.battle_money,
			ovsobattlescore				= this.ovsobattlescore,
			ovsobattlescoregrade		= this.ovsobattlescoregrade,
			remain_goods				= this.remain_goods,
			remain_free_goods			= this.remain_free_goods,
		};
	}

	public void ApplyData()
	{
		// The rank lookup must come first, because ApPointTimeCommit returns early without it and
		// the AP cap and experience bounds read it.
		this.exportUserRank	= Singleton<DataManager>.Instance.GetUserRankLevel(this.user_level);
		this.ApPointTimeCommit();
		this.BattlePassTimeCommit();
	}

	/// <summary>APポイント回復チェック</summary>
	public void ApPointTimeCommit()
	{
		// Recovery is skipped until ApplyData has loaded the rank, since the AP cap comes from it.
		if( this.exportUserRank == null ) return;

		var max_ap = this.exportUserRank.max_bc;
		if( this.last_energy < max_ap ) {
			var diff = Singleton<TimeManager>.Instance.Now.Subtract(this.last_energy_check_time);
			if( diff.TotalSeconds > 0 ) {
				// 回復分計算
				int interval	= Singleton<AppManager>.Instance.appConfig.ap_recharge_time;
				// The +1 grants a point for any positive elapsed time, because the stored check
				// time marks when the next point is due. Example: energy 3, cap 10, interval 300,
				// 650 s elapsed: total_add = 2 + 1 = 3, energy becomes 6, and the check time moves
				// 900 s forward, to 250 s from now.
				int total_add	= (int)(diff.TotalSeconds / interval) + 1;

				this.last_energy	+= total_add;
				if( this.last_energy > max_ap ) {
					// When the cap is reached, only the points actually kept move the clock.
					// Example: energy 9, cap 10, total_add 3 gives 12, total_add drops to 1,
					// energy is set to 10 and the check time moves one interval.
					total_add -= this.last_energy - max_ap;
					this.last_energy	= max_ap;
				}
				this.last_energy_check_time	= this.last_energy_check_time.AddSeconds(interval * total_add);
			}
		}
	}

	/// <summary>バトルパス回復チェック</summary>
	public void BattlePassTimeCommit()
	{
		// Uses the same scheme as ApPointTimeCommit, but the cap and interval come from appConfig
		// instead of the rank record, so it runs even before a rank is loaded.
		AppManager appMgr = Singleton<AppManager>.Instance;

		var max_battlepass = appMgr.appConfig.battle_pass_max;
		if( this.battle_pass < max_battlepass ) {
			var diff = Singleton<TimeManager>.Instance.Now.Subtract(this.last_battlepass_check_time);
			if( diff.TotalSeconds > 0 ) {
				// 回復分計算
				int interval	= appMgr.appConfig.battle_pass_recharge_time;
				int total_add	= (int)(diff.TotalSeconds / interval) + 1;
				if( 0 < total_add ) {
					this.battle_pass	+= total_add;
					if( this.battle_pass > max_battlepass ) {
						total_add -= (int)(this.battle_pass - max_battlepass);
						this.battle_pass	= max_battlepass;
					}
					this.last_battlepass_check_time	= this.last_battlepass_check_time.AddSeconds(interval * total_add);
				}
			}
		}
	}

	/// <summary>チュートリアル完了済みかどうか</summary>
	public bool		IsTutorialComplete()	{ return (7 <= this.tutorial_level); }

	/// <summary>
	/// 次のAP回復時刻を取得
	/// 戻り値を時刻計算の起点としてください
	/// </summary>
	public System.DateTime GetNextBattleCostTime()
	{
		// Recovery moves this time past each granted point, so after ApPointTimeCommit it is the
		// moment the next AP point arrives.
		return this.last_energy_check_time;
	}

	/// <summary>全開する時刻を取得（サーバー基準）</summary>
	public System.DateTime GetApMaxServerTime()
	{
		// 通常はメンテナンス前に全開しきる仕様と思うので気にしない
		// 当面はAP最大値固定	for_version_upなら拡張可
		if( this.last_energy < this.exportUserRank.max_bc ) {
			// Reads exportUserRank without a null check, so ApplyData must have run. Example:
			// energy 7, cap 10, interval 300, check time 120 s after now: v = 2 because the next
			// point arrives at the check time itself, total_sec = 600 + 120 = 720, so AP is full
			// at now + 720 s.
			System.DateTime now	= Singleton<TimeManager>.Instance.Now;
			var diff = this.last_energy_check_time.Subtract(now);
			int v = this.exportUserRank.max_bc - this.last_energy - 1;
			int total_sec = (v * Singleton<AppManager>.Instance.appConfig.ap_recharge_time) + (int)diff.TotalSeconds;
			return now.AddSeconds( total_sec );
		}
		return this.last_energy_check_time;
	}
}
