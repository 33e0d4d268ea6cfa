/*
 * Models a chapter within an area and summarises its stages: whether it is unlocked, whether every
 * stage is cleared or ranked S, and the lowest rank reached. Unlock latches true once any stage is
 * unlocked. The three summary properties read the stored isUnlock field directly, so they see the
 * chapter as unlocked only after the flag was set or latched by an IsUnlock read.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
[Serializable]
public class ExChapterData {
	
    [JsonProperty("id")]
    public int id;
    [JsonProperty("area_id")]
    public int areaId;
    [JsonProperty("no")]
    public int no;
    [JsonProperty("text_id")]
    public int text_id;
    [JsonProperty("boss_unit_id")]
    public int boss_unit_id;
    [JsonProperty("reward_id")]
    public int reward_id;
    [JsonProperty("reward_value")]
    public int reward_value;

    [JsonIgnore]
    private ExportTextData chapterText;
    /// <summary>
    /// Carries no JsonIgnore, so Json.NET reads and writes it under the name stageDataList.
    /// </summary>
    public List<ExStageData> stageDataList;

    /// <summary>
    /// Needs the text record for text_id to exist; a null lookup makes the name access throw.
    /// </summary>
    [JsonIgnore]
    public string Name{
        get { 
            if(chapterText == null){
                chapterText = DataManager.Instance.GetChapterTextById(text_id);
            }
            return chapterText.name;
        }
    }
    [SerializeField]
    private bool isUnlock;
    /// <summary>
    /// Same latching rule as the area: the first unlocked stage stores true and ends the scan.
    /// </summary>
    public bool IsUnlock {
        get {
            if(isUnlock){
                return true;
            }
            if(stageDataList != null){
                for(int i = 0; i < stageDataList.Count; i++){
                    if(stageDataList[i].IsUnlock){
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
    /// An empty stage list counts as all cleared and returns true; a null list returns false.
    /// </summary>
    public bool IsStageAllClear {
        get {
            if(!isUnlock){
                return false;
            }
            if(stageDataList != null){
                for(int i = 0; i < stageDataList.Count; i++){
                    if(!stageDataList[i].IsClear){
                        return false;
                    }
                }
                return true;
            }
            return false;

        }
    }
    /// <summary>
    /// Every stage must have rank S; an empty list also gives true.
    /// </summary>
    public bool IsStageAllPerfect {
        get {
            if(!isUnlock){
                return false;
            }
            if(stageDataList != null){
                for(int i = 0; i < stageDataList.Count; i++){
                    if(stageDataList[i].ClearRank != StageRank.S){
                        return false;
                    }
                }
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Starts at S and keeps the smallest rank by enum order, and a C returns at once without
    /// scanning further. Example: ranks S, S give S; ranks S, C, S return C at the second stage. An
    /// empty list yields S; a locked chapter or a null list yields None.
    /// </summary>
    public StageRank GetMinClearRank {
        get {
            if(!isUnlock){
                return StageRank.None;
            }
            if(stageDataList != null){
                StageRank minRank = StageRank.S;
                for(int i = 0; i < stageDataList.Count; i++){
                    if(stageDataList[i].ClearRank == StageRank.C){
                        return StageRank.C;
                    }
                    if(stageDataList[i].ClearRank < minRank){
                        minRank = stageDataList[i].ClearRank;
                    }
                }
                return minRank;
            }
            return StageRank.None;
        }
    }
}
