using System;
using Newtonsoft.Json;



/// <summary>
/// 角色文本表
/// </summary>
[Serializable]
public class ExCharacterText : ExportTextData
{

	/// <summary>
	/// 角色信息
	/// </summary>
	[JsonProperty("info")]
	public string info;

	/// <summary>
	/// 声优
	/// </summary>
	[JsonProperty("cv_name")]
	public string cv_name;

	/// <summary>
	/// A public parameterless constructor lets Json.NET create rows.
	/// </summary>
	public ExCharacterText()
		:base()
	{



	}


}
