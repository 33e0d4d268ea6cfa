/*
 * Describes the crystal shop response: ApiCrystalProduct carries an event flag, a close date, two
 * minors values, a server URL and the lists of crystal items and packages. ApiCrystalItem is read
 * through ApiCrystalItemConverter instead of default binding, and keeps its numbers and strings in
 * ObscuredInt and ObscuredString from the anti-cheat library. Package items use plain int and
 * string fields.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

using Newtonsoft.Json.Converters;
using CodeStage.AntiCheat.ObscuredTypes;



//크리스탈 아이템
[System.Serializable]
public class ApiCrystalProduct
{
	[JsonProperty("is_event")]
	public bool is_event;
	
	[JsonProperty("close_date")]
	public DateTime close_date;

	[JsonProperty("minors16")]
	public int minors16;
	
	[JsonProperty("minors19")]
	public int minors19;

	[JsonProperty("server_url")]
	public string server_url;
	
	[JsonProperty("crystal_info")]
	public List<ApiCrystalItem> crystal_info;
	
	[JsonProperty("package_info")]
	public List<ApiCrystalPackageItem> package_info;
}




[System.Serializable]
[JsonConverter(typeof(ApiCrystalItemConverter))]
public class ApiCrystalItem
{
	/// <summary>
	/// The JSON event_type number maps to this enum, so 0 reads as None and 1 as Limit.
	/// </summary>
	public enum CrystalType
	{
		None	= 0,
		Limit	= 1,
	}
	
	
	[JsonProperty("event_type")]
	public CrystalType event_type;

	[JsonProperty("no")]
	public ObscuredInt no;

	[JsonProperty("item_code")]
	public ObscuredString item_code;
	
	[JsonProperty("volume")]
	public ObscuredInt volume;

	[JsonProperty("bonus")]
	public ObscuredInt bonus;
	
	[JsonProperty("special_bonus")]
	public ObscuredInt special_bonus;

	[JsonProperty("price")]
	public ObscuredString price;
}



[System.Serializable]
public class ApiCrystalPackageItem
{
	public enum PackageType
	{
		None	= 0,
		Cash	= 1,
		Crystal	= 2,
	}
	

	[JsonProperty("no")]
	public int no;
	
	[JsonProperty("item_code")]
	public string item_code;
	
	[JsonProperty("price")]
	public string price;
	
	[JsonProperty("pkg_banner_id")]
	public int pkg_banner_id;
	
	[JsonProperty("image")]
	public string image;
	
	[JsonProperty("image_main")]
	public string image_main;
	
	[JsonProperty("image_sub")]
	public string image_sub;
	
	[JsonProperty("desc")]
	public string desc;
	
	[JsonProperty("sdate")]
	public DateTime sdate;
	
	[JsonProperty("edate")]
	public DateTime edate;
	
	/// <summary>
	/// The JSON key is_crystal_package is read as a number into this enum, so 0 gives None, 1 gives
	/// Cash and 2 gives Crystal.
	/// </summary>
	[JsonProperty("is_crystal_package")]
	public PackageType ptype;
	
}
