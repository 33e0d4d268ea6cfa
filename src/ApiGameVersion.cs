/*
 * Holds the server's version answer and one asset bundle entry per platform. IsDataCheckError
 * returns true if appVersion or resVersion is null or empty, or if resourceList is null; an empty
 * list passes the check. ApiResourceVersion turns its dotted version string into one integer once
 * deserialization is done.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;


[Serializable]
public class ApiGameVersion
{
	[JsonProperty("appVersion")]
	public string appVersion;
	
	[JsonProperty("resVersion")]
	public string resVersion;	// 최신 버전 정보
	
	[JsonProperty("termsVersion")]
	public string termsVersion;
	
	[JsonProperty("resource")]
	public List<ApiResourceVersion> resourceList;   //android, ios, window, mac 각각의 에셋번들 정보
	
	[JsonProperty("force_update_url")]
	public string force_update_url;                 //스토어 URL
	
	[JsonProperty("help_page_url")]
	public string help_page_url;
	
	[JsonProperty("isNecessariness")]
	public bool isNecessariness;
	
	
	
	public bool IsDataCheckError()
	{
		if (String.IsNullOrEmpty(appVersion) || String.IsNullOrEmpty(resVersion) || resourceList == null)
		{
			return true;
		}
		return false;
	}	
}



[Serializable]
public class ApiResourceVersion {
	[JsonProperty("url")]
	public string url;
	
	[JsonProperty("version")]
	public string version;
	
	
	[JsonIgnore]
	private int verInt;
	public int VersionInt { get {return this.verInt;} }
	
	[OnDeserialized]
	internal void OnDeserializedMethod(StreamingContext context)
	{
		// Packs major, minor and build into a single number for comparison, e.g. "1.2.3" gives
		// 1*1000000 + 2*1000 + 3 = 1002003; a string that Version cannot parse throws during
		// deserialization.
		var ver = new Version(this.version);
		this.verInt = ver.Major * 1000000 ;
		this.verInt += ver.Minor * 1000 ;
		this.verInt += ver.Build;

		// 버전을 파싱으로 숫자화
	}
}
