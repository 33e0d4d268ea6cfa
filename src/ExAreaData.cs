/*
 * Represents an area within a mode, with its name looked up from text data and an unlock state
 * that can be set directly or derived from its chapters. chapterDataList is filled outside JSON
 * loading, and once any chapter reports unlocked the area latches its own flag.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
[Serializable]
public class ExAreaData
{
    [JsonProperty("id")]
    public int id;
    [JsonProperty("mode")]
    public SingleModeType mode;
    [JsonProperty("no")]
    public int no;
    [JsonProperty("text_id")]
    public int text_id;
    [JsonProperty("image")]
    public string image;

    [JsonIgnore]
    private ExportTextData areaText;
    [JsonIgnore]
    public List<ExChapterData> chapterDataList;

    /// <summary>
    /// There is no null check here: the text record for text_id must exist, or reading name throws
    /// NullReferenceException.
    /// </summary>
    [JsonIgnore]
    public string Name{
        get { 
            if(areaText == null){
                areaText = DataManager.Instance.GetAreaTextById(text_id);
            }
            return areaText.name;
        }
    }

    [SerializeField]
    private bool isUnlock;
    /// <summary>
    /// A stored true wins; otherwise the first unlocked chapter sets the flag and returns true.
    /// Example: chapters locked, unlocked gives true, and later reads skip the scan. Setting false
    /// only clears the stored flag; the next read scans the chapters again.
    /// </summary>
    public bool IsUnlock {
        get {
            if(isUnlock){
                return true;
            }
            if(chapterDataList != null){
                for(int i = 0; i < chapterDataList.Count; i++){
                    if(chapterDataList[i].IsUnlock){
                        isUnlock = true;
                        return true;
                    }
                }
            }
            return false;
        }
        set {
            isUnlock = value;
        }
    }

    /// <summary>
    /// Kept apart from isUnlock and never derived; only the setter changes it.
    /// </summary>
    private bool isNewUnlock;
    public bool IsNewUnlock {
        get {
            return isNewUnlock;
        }
        set {
            isNewUnlock = value;
        }
    }
}
