/*
 * Links a stage-list entry to its stage and chapter, fetched lazily from DataManager and cached
 * once found, along with reward values and a gacha point count from JSON.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
[Serializable]
public class ExOutCellStage {

    [JsonProperty("index")]
    public int index;
    [JsonProperty("stage_id")]
    public int stage_id;
    [JsonProperty("no")]
    public int no;
    [JsonProperty("reward_once")]
    public int reward_once;
    [JsonProperty("reward_count")]
    public int reward_count;
    [JsonProperty("gacha_point")]
    public int gacha_point;

    private ExStageData stageData;
    private ExChapterData chapterData;

    public ExStageData StageData {
        get {
            if(stageData == null){
                stageData = DataManager.Instance.GetStageDataById(stage_id);
            }
            return stageData;
        }
    }
    /// <summary>
    /// Resolves through StageData, so the stage must exist for its chapterId to be read; a missing
    /// stage makes this throw.
    /// </summary>
    public ExChapterData ChapterData {
        get { 
            if(chapterData == null){
                chapterData = DataManager.Instance.GetChapterDataById(StageData.chapterId);
            }
            return chapterData;
        }
    }
}
