/*
 * Defines the string keys for saved settings and the Json.NET models stored under them: stage
 * position per play mode, user options, per-unit story progress and a set of achievement ids.
 * PrefsGoogleUserData tracks which achievement ids have been recorded and raises achieve_modify
 * whenever a new one is added.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// Each value equals its constant's name, so changing a value means data saved under the old key is
/// no longer reached through that constant.
/// </summary>
public class PrefsDefine
{
	public const string GameVersion = "GameVersion";			//마지막 게임 버전
	public const string GameAgree = "GameAgree";				//동의서 서명여부
	public const string GameUserID = "GameUserID";				//서버에서 받아오는 유저 아이디
	public const string DeviceID = "DeviceID";					//디바이스 아이디
	public const string UserOption = "UserOption";				//유저 옵션
	public const string NewChracterInfo = "NewChracterInfo";   //새로운 캐릭터 등장
    public const string NewFriendInfo = "NewFriendInfo";
    public const string NewFriendRequestInfo = "NewFriendRequestInfo";
    public const string AchievementList = "AchievementList";
    public const string AchievementWeeklyList = "AchievementWeeklyList";
    public const string NovelUserInfo = "NovelUserInfo";       //유닛 스토리 기록
    public const string AttendanceInfo = "AttendanceInfo";       //출석 이벤트 정보
    public const string UserStageInfo = "UserStageInfo";       //유저 스테이지 정보
    public const string AgeCheck = "AgeCheck";       //청소년 이용 불가 유무
    public const string NewNovelCheck = "NewNovelCheck";       //유저 스토리 체크

    public const string GoogleAchieve = "GoogleAchieve";               //구글 업적 완료 리스트

    public const string StagePlayInfo = "StagePlayInfo";       //유저 스테이지 정보
}

/// <summary>
/// Same fields and JSON keys as PrefsStageData, so JSON written by one type reads into the other.
/// </summary>
[System.Serializable]
public class PrefsStageData1
{
    [JsonProperty("act")]
    public int act_id;
    [JsonProperty("chapter")]
    public int chapter_id;
    [JsonProperty("stage")]
    public int stage_id;
}

[System.Serializable]
public class PrefsStageData
{
    [JsonProperty("act")]
    public int act_id;
    [JsonProperty("chapter")]
    public int chapter_id;
    [JsonProperty("stage")]
    public int stage_id;
}

/// <summary>
/// stage_mode records which mode is current, while stage_data holds one saved act/chapter/stage
/// entry per mode. The dictionary starts empty, so a new instance needs no null check before
/// adding.
/// </summary>
[System.Serializable]
public class PrefsStageInfo
{
    [JsonProperty("mode_type")]
    public SingleModeType stage_mode;
    [JsonProperty("mode_data")]
    public Dictionary<SingleModeType, PrefsStageData> stage_data = new Dictionary<SingleModeType, PrefsStageData>();
}

[System.Serializable]
public class PrefsUserOption
{
	[JsonProperty("language")]
	public int language;                          //언어 설정 (기본 시스템언어) 0 : 시스템. 1+ : 언어별 고정

    [JsonProperty("upgrade_skip")]
    public bool upgrade_skip = false;                 //육성,승급 스킵 유무
    [JsonProperty("overLevel_skip")]
    public bool overLevel_skip = false;
    [JsonProperty("evolution_skip")]
    public bool evolution_skip = false;
	[JsonProperty("mutation_skip")]
	public bool mutation_skip = false;

    [JsonProperty("game_option")]
    public bool game_option = true;        //스페셜 옵션 사용 스위치

	[JsonProperty("line_friend_nickname")]
	public bool line_friend_nickname = true;       //라인친구 닉네임 가져오기 스위치
}

/// <summary>
/// history and dic_user start as empty collections; dic_user maps an int key to that unit's page
/// and new flag.
/// </summary>
[System.Serializable]
public class PrefsNovelUserInfo
{
    [JsonProperty("version")]
    public int version;
    [JsonProperty("history")]
	public List<int> history = new List<int>();
    [JsonProperty("dic_user")]
	public Dictionary<int, PrefsNovelUserParam> dic_user = new Dictionary<int, PrefsNovelUserParam>();
}

[System.Serializable]
public class PrefsNovelUserParam
{
    [JsonProperty("pidx")]
    public int pidx;
    [JsonProperty("new")]
    public bool is_new;
    [JsonProperty("page")]
    public int page;
}

[System.Serializable]
public class PrefsGoogleUserData
{
    public const string SAVE_VERSION = "2";

    [JsonProperty("sv")]
    public string sv;
    [JsonProperty("uid")]
    public string uid;

    [JsonProperty("achieve_modify")]
    public bool achieve_modify;
    [JsonProperty("achieve_dic")]
    public Dictionary<string, bool> achieve_dic = new Dictionary<string, bool>();

    /// <summary>
    /// Empties the dictionary but leaves achieve_modify unchanged.
    /// </summary>
    public void ClearAchieve()
    {
        achieve_dic.Clear();
    }

    /// <summary>
    /// Checks only that the id is present; the stored bool value is ignored.
    /// </summary>
    public bool HasAchieveItem(string achieve_id)
    {
        return achieve_dic.ContainsKey(achieve_id);
    }

    /// <summary>
    /// Adds a new id with value false and sets achieve_modify. A duplicate id returns false and
    /// changes nothing. A null id makes the Dictionary calls throw ArgumentNullException.
    /// </summary>
    public bool SetAchieveItem(string achieve_id)
    {
        if (!achieve_dic.ContainsKey(achieve_id))
        {
            achieve_modify = true;
            achieve_dic.Add(achieve_id, false);
            return true;
        }
        

        return false;
    }
}
