using System;

/// <summary>
/// Prices, limits and links the server side may change without an app update. The field names are
/// the keys of the appConfig object in the ExportAppConfigs table.
/// </summary>
[Serializable]
public class AppConfig
{
	public int ap_buy_crystal;				// crystals for a full AP refill
	public int ap_recharge_time;			// seconds per AP point
	public int battle_pass_buy_crystal;		// crystals for a battle pass refill
	public int battle_pass_max;
	public int battle_pass_recharge_time;	// seconds per battle pass
	public int battle_rank_limit;			// user level that opens 1v1 battle
	public int game_revive_crystal;			// crystals to revive in a stage
	public int help_friend_point;			// friend points for a friend's helper
	public int help_recommend_point;		// friend points for a recommended helper
	public int inventory_buy_crystal;		// crystals for one inventory expansion
	public int inventory_max;				// highest unit_inventory_max an expansion reaches
	public long max_cache_size;				// bytes of asset bundle cache
	public string banner_shop_crystal;		// UI image of the crystal shop banner
	public string fb_page_url;				// fan page on the web
	public string fb_scheme_aos;			// fan page in the Facebook app on Android

	/// <summary>
	/// The Korean service's defaults, used until the ExportAppConfigs table is loaded.
	/// </summary>
	public void InitConfigKorea()
	{
		ap_buy_crystal = 10;
		ap_recharge_time = 300;
		battle_pass_buy_crystal = 10;
		battle_pass_max = 5;
		battle_pass_recharge_time = 1800;
		battle_rank_limit = 10;
		game_revive_crystal = 5;
		help_friend_point = 10;
		help_recommend_point = 5;
		inventory_buy_crystal = 10;
		inventory_max = 200;
		max_cache_size = 828000000L;
		banner_shop_crystal = "banner_shop_crystal";
		fb_page_url = "http://www.facebook.example/game";
		fb_scheme_aos = "fb://page/game";
	}
}
