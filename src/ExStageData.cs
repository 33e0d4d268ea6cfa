/*
 * Defines a stage read from JSON together with its progress state of unlock, clear and rank. A
 * stage is unlocked when its flag is set, when it has no unlockTarget, or when that target reports
 * cleared, and either derived case latches the flag. unlockTarget, isClear and clearRank are not
 * JSON members and are set from outside. BGM names are picked from bgmList by fixed index, and the
 * area id is derived from the chapter id.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
[Serializable]
public class ExStageData
{   
    /// <summary>
    /// Positions in bgmList: 0 battle, 1 boss, 2 climax.
    /// </summary>
    [JsonIgnore]
    private const int IDX_BGM_BATTLE = 0;
    [JsonIgnore]
    private const int IDX_BGM_BOSS = 1;
    [JsonIgnore]
    private const int IDX_BGM_CLIMAX = 2;
    [JsonProperty("id")]
    public int id;
    [JsonProperty("chapter_id")]
    public int chapterId;
    [JsonProperty("no")]
    public int no;
    [JsonProperty("text_id")]
    public int text_id; // 表示名
    [JsonProperty("bc_cost")]
    public int bc_cost;	//スタミナ
    [JsonProperty("s_rank_clear_turn")]
    public int sRankClearTurn;//Sランクを取る為のクリアターン
    [JsonProperty("unit_exp")]
    public int unitExp;	//ステージクリアでもらう経験値
    [JsonProperty("user_exp")]
    public int userExp;	//ステージクリアでもらうユーザ経験値
    [JsonProperty("reward_id")]
    public int rewardId;	//初回報酬ID
    [JsonProperty("game_item_info_id")]
    public int gameItemInfoId;	//ゲームアイテム情報ID
    [JsonProperty("unlock_stage_id")]
    public int unlockStageId;	//開放条件ステージID
    [JsonProperty("boss_unit_id")]
    public int boss_unit_id;	//表示用ボスキャラクタID
    [JsonProperty("res_bg_id")]
    public int resBgId;    //バトル時背景リソースID
    [JsonProperty("res_bgm")]
    public string[] bgmList;    //BGMリソースID [0]:バトルBGM [1]:ボスBGM
    [JsonProperty("no_continue")]
    public bool noContinue; // コンティニュー不可フラグ。true:コンティニュー不可
    [JsonIgnore]
    private ExportTextData stageText;
    [JsonIgnore]
    public ExStageData unlockTarget;
    /// <summary>
    /// Cached on first read with no null check, so the text record for text_id must exist.
    /// </summary>
    [JsonIgnore]
    public string Name{
        get { 
            if(stageText == null){
                stageText = DataManager.Instance.GetStageTextById(text_id);
            }
            return stageText.name;
        }
    }
    [JsonIgnore]
    public string BGMBattle {
        get {
            return bgmList[IDX_BGM_BATTLE];
        }
    }
    [JsonIgnore]
    public string BGMBoss {
        get {
            return bgmList[IDX_BGM_BOSS];
        }
    }
    /// <summary>
    /// Reads index 2, so this getter needs a third entry in bgmList; with fewer it throws
    /// IndexOutOfRangeException.
    /// </summary>
    [JsonIgnore]
    public string BGMClimax {
        get {
            return bgmList[IDX_BGM_CLIMAX];
        }
    }

    [SerializeField]
    private bool isUnlock;
    /// <summary>
    /// Example: a stage whose unlockTarget is null is unlocked on first read; one whose target has
    /// IsClear false stays locked and is checked again on every read. Setting false only clears the
    /// stored flag.
    /// </summary>
    public bool IsUnlock {
        get {
            if(isUnlock){
                return true;
            }
            if(unlockTarget == null){
                isUnlock = true;
                return true;
            }
            if(unlockTarget.IsClear){
                isUnlock = true;
                return true;
            }
            return false;
        }
        set {
            isUnlock = value;
        }
    }

    [SerializeField]
    private bool isClear;
    public bool IsClear {
        get {
            return isClear;
        }
        set {
            isClear = value;
        }
    }
    [SerializeField]
    private StageRank clearRank;
    public StageRank ClearRank {
        get {
            return clearRank;
        }
        set {
            clearRank = value;
        }
    }

    /// <summary>
    /// Integer division by 100: chapterId 305 gives area 3, and 99 gives 0.
    /// </summary>
    public int AreaID {
        get {
            return chapterId / 100;
        }
    }
}
