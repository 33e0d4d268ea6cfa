/*
 * Gathers device and account details that are sent to the server as JSON. Init fills every field
 * except push_id from the NativeManager singleton and maps Unity's system language to a
 * LanguageDevice code. SetPushID sets the push token separately, so calling Init again leaves an
 * earlier token in place.
 */
using UnityEngine;
using System;

using SimpleJSON;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json.Converters;


[System.Serializable]
public class ApiAccountDevice
{	
	/// <summary>
	/// StringEnumConverter writes the enum as its name rather than its number; lang_code has no
	/// converter, so Newtonsoft writes it as a number by default.
	/// </summary>
	[Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
	[JsonProperty("account_platform")]
	public PlatformType account_platform;
	
	[JsonProperty("account_platform_Id")]
	public string account_platform_Id;
	
	[JsonProperty("push_id")]
	public string push_id;	
		
	[Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
	[JsonProperty("push_platform_type")]
	public PushPlatformType push_platform_type;
	
	[JsonProperty("device_model")]
	public string device_model;
	
	[JsonProperty("display_size")]
	public string display_size;
	
	[JsonProperty("lang_code")]
	public LanguageDevice lang_code;
		
	[JsonProperty("device_id")]
	public string device_id;	
	
	
	
	public void Init()
	{
		var nm = Singleton<NativeManager>.Instance;
		this.account_platform = nm.GetPlatformType();
		this.account_platform_Id = nm.GetPlatformID();
		this.push_platform_type = nm.GetPushPlatform();
		this.device_model = nm.GetDeviceModel();
		this.display_size = nm.GetDisplaySize();
		this.device_id = nm.GetDeviceID();
		
		// Only a few system languages get their own code; the rest share one fallback.
		switch ( Application.systemLanguage ) 
		{
			case SystemLanguage.Korean: {
				this.lang_code = LanguageDevice.lang_kr;
				break;
			}
			case SystemLanguage.Japanese: {
				this.lang_code = LanguageDevice.lang_jp;
				break;
			}
			// Both the generic Chinese value and ChineseSimplified map to lang_zh, while
			// ChineseTraditional gets lang_tw.
			case SystemLanguage.Chinese:
			case SystemLanguage.ChineseSimplified: {
				this.lang_code = LanguageDevice.lang_zh;
				break;
			}
			case SystemLanguage.ChineseTraditional: {
				this.lang_code = LanguageDevice.lang_tw;
				break;
			}
			case SystemLanguage.Thai: {
				this.lang_code = LanguageDevice.lang_th;
				break;
			}
			// Every other language, including an unknown one, falls back to lang_en.
			default: {
				this.lang_code = LanguageDevice.lang_en;
				break;
			}
		}	
	}
	
	public void SetPushID( string push_token )
	{
		this.push_id = push_token;
	}
}
