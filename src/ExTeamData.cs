/*
 * Holds one team record read from JSON. The id, name and desc keys fill the fields, and Name and
 * Description expose the private name and desc as read-only.
 */
using System;
using Newtonsoft.Json;

[System.Serializable]
/// <summary>
/// 角色文本表
/// </summary>
public class ExTeamData
{

    /// <summary>
    /// 1	
    /// </summary>
    [JsonProperty("id")]
    public int id;


    /// <summary>
    /// 薇尔希
    /// </summary>
    [JsonProperty("name")]
    private string name;
    /// <summary>
    /// JsonIgnore keeps the property from being written as a second copy of the field.
    /// </summary>
    [JsonIgnore]
    public string Name{
        get{
            return name;
        }
    }

    /// <summary>
    /// 描述
    /// </summary>
    [JsonProperty("desc")]
    private string desc;
    [JsonIgnore]
    public string Description{
        get{
            return desc;
        }
    }

}
