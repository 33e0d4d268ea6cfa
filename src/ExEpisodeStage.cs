/*
 * Links a stage-list entry to its stage and chapter records, loaded lazily from DataManager on
 * first access, alongside the unlock unit, stage type, reward and clear-point values read from
 * JSON.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;

[Serializable]
public class ExEpisodeStage {

    [JsonProperty("index")]
    public int index;
    [JsonProperty("stage_id")]
    public int stage_id;
    [JsonProperty("no")]
    public int no;
    [JsonProperty("unlock_unit_id")]
    public int unlock_unit_id;
    [JsonProperty("stage_type")]
    public StageType stage_type;
    [JsonProperty("reward_once")]
    public int reward_once;
    [JsonProperty("reward_count")]
    public int reward_count;
    [JsonProperty("stage_clear_point")]
    public int stage_clear_point;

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
    /// Goes through StageData first, so the stage lookup must succeed; a null stage makes the
    /// chapterId access throw. Each record is cached only once it is non-null.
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
