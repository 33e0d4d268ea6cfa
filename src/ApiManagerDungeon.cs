/*
 * Handles the single-player stage flow and event data. ApiGameStart stores a game data index and
 * the game and loot tables. ApiGameEnd sends that index back, folds the reward units into the
 * character list and sends tracking events. ApiGetGameStartData reloads the same tables for a
 * given index without counting a new play. ApiSubScenarioGameEnd starts itself again after a
 * failure. ApiEventInfomation refreshes gacha, dungeon, enchant, share and battle tier data,
 * starts banner downloads and then raises the EventData change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;

public partial class ApiManager : Singleton<ApiManager>
{
    /// <summary>
    /// 게임 시작시, 요청하는 API입니다.
    /// </summary>
    public IEnumerator ApiGameStart(int stageid, BattleTeam battleTeam, Action<ApiHttpResult> action)
    {
        // The deck oid is added only when a team is given. The assistant pair is added only when
        // that team also has a friend character.
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GAME_START");
        api_param.Add("stage_id", stageid);

        if (battleTeam != null)
        {
            api_param.Add("deck_oid", battleTeam.DeckOid);

            UserCharacter friendUnit = battleTeam.GetFriendCharacter();
            if (friendUnit != null)
            {
                api_param.Add("assistant_oid", friendUnit.UserUnit.user_oid);
                api_param.Add("assistunit_table_index", friendUnit.UserUnit.unit_id);
            }
        }

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                ApiUserInfo prevUserInfo = appManager.userInfo.Clone();
                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();

                // The game data index is kept for ApiGameEnd, which must send the same value back.
                dataManager.GameDataIndex = result.json["gamedata_index"].Value<long>();
                dataManager.GameDataList = (List<ApiGameData>) result.json["gamedata_tbl"].ToObject<List<ApiGameData>>();
                dataManager.LootDataList = (List<List<ApiLootData>>) result.json["gameloot_tbl"].ToObject<List<List<ApiLootData>>>();
                dataManager.ClearLootData = (ApiClearGameLootData) result.json["clear_gameloot_tbl"].ToObject<ApiClearGameLootData>();
                dataManager.BonusGameLootData = result.json["bonus_gameloot_tbl"].ToObject<ApiBonusGameLootData>();

                // The play count is raised and saved for dataManager.SelectedStageId, not for
                // stageid, so the caller must select the stage before starting.
                dataManager.StagePlayCountIncrease(dataManager.SelectedStageId);
                dataManager.StagePlayCountSave();
            }

            if (action != null)
            {
                action(result);
            }
        }));
    }

    /// <summary>
    /// 게임 종료시, 요청하는 API입니다.
    /// </summary>
    public IEnumerator ApiGameEnd(long mvp_unit_oid, int clear_turn_count, ApiFeedback feedBack, Action<ApiHttpResult> action)
    {
        // gamedata_index is the value stored by the last successful start request. feedback is
        // first serialized into a JSON string, which then goes in as a single field.
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GAME_END");
        api_param.Add("mvp_unitoid", mvp_unit_oid);
        api_param.Add("clear_turn_count", clear_turn_count);
        api_param.Add("feedback", JsonHelper.SerializeObject(feedBack));
        api_param.Add("gamedata_index", (long) dataManager.GameDataIndex);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                ApiUserInfo prevUserInfo = appManager.userInfo.Clone();
                bool firstClear = false;
                ExStageData exData = dataManager.GetStageDataById(dataManager.SelectedStageId);
                int playCount = dataManager.GetStagePlayCount(dataManager.SelectedStageId);
                if (exData.IsClear == false && playCount == 1)
                {
                    firstClear = true;
                }

                BattleTeam savedTeam = dataManager.GetBattleTeamBackupData();
                if (savedTeam == null)
                {
                    savedTeam = new BattleTeam(dataManager.GetBattleTeam());
                }

                // The reply replaces userInfo and the clear, chapter reward, episode and episode
                // reward data before the units are merged.
                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();
                dataManager.LastClearResult = result.json["clear_result_tbl"].ToObject<ApiGameClearResult>();
                dataManager.ChapterReward = result.json["chapt_reward_tbl"].ToObject<ApiChapterReward>();
                dataManager.EpisodeData = result.json["episode_dungeon_tbl"].ToObject<ApiEpisodeData>();
                dataManager.EpisodePointReward = result.json["episode_reward_tbl"].ToObject<ApiChapterReward>();

                // Returned units are merged with the chapter reward's units, when that reward is
                // achieved and has units, and with any episode reward units. The combined list
                // goes to UpdateUserCharacterList in a single call.
                List<ApiUserUnit> unitList = result.json["unit_tbl"].ToObject<List<ApiUserUnit>>();
                if(dataManager.ChapterReward.is_achieve == true && dataManager.ChapterReward.li_unit != null && dataManager.ChapterReward.li_unit.Length > 0)
                {
                    unitList.AddRange(dataManager.ChapterReward.li_unit);
                }
                if(dataManager.EpisodePointReward.li_unit != null)
                {
                    unitList.AddRange(dataManager.EpisodePointReward.li_unit);
                }

                dataManager.UpdateUserCharacterList(unitList);

                // Only Standard and Special modes send a mode event, tagged with the selected
                // stage id.
                if (dataManager.SelectedMode == SingleModeType.Standard)
                {
                    Singleton<NativeManager>.Instance.PTSendEventType(PartyTrackEvent.Mode_Standard, dataManager.SelectedStageId);
                }
                else if (dataManager.SelectedMode == SingleModeType.Special)
                {
                    Singleton<NativeManager>.Instance.PTSendEventType(PartyTrackEvent.Mode_Special, dataManager.SelectedStageId);
                }

                // 1장1막 첫스테이지 클리어 하면 체험 추가
                ExAreaData exAreaData = dataManager.GetAreaDataById(dataManager.SelectedAreaId);
                // A clear in area number 1 of Standard mode sends a first-time event. Its name is
                // the stage's act, chapter and stage number from GetActChapterStageNoByStageID,
                // followed by _clear.
                if (exAreaData.mode == SingleModeType.Standard && exAreaData.no == 1)
                {
                    string control_routeName = string.Format("{0}_clear", dataManager.GetActChapterStageNoByStageID(dataManager.SelectedStageId));
                    Singleton<NativeManager>.Instance.ADBrixFirstTimeExperience(control_routeName);
                }


                // 랭업시 ADBRix 추가
                if ((int)prevUserInfo.user_level != (int)appManager.userInfo.user_level)
                {
                    // This block runs only when the level changed during the game. A new level of
                    // 15 or lower sends first-time event rank_N, and level 2 also sends a
                    // retention event; any multiple of 5 sends a retention event. For example, 3
                    // to 5 sends both events for rank_5 only, 14 to 16 sends nothing, and reaching
                    // 20 sends only the retention event.
                    if ((int)appManager.userInfo.user_level <= 15)
                    {
                        Singleton<NativeManager>.Instance.ADBrixFirstTimeExperience(
                            string.Format("rank_{0}", appManager.userInfo.user_level));

                        if ((int)appManager.userInfo.user_level == 2)
                        {
                            Singleton<NativeManager>.Instance.ADBrixRetention(
                            string.Format("rank_{0}", appManager.userInfo.user_level));
                        }
                    }

                    if ((int)appManager.userInfo.user_level % 5 == 0)
                    {
                        Singleton<NativeManager>.Instance.ADBrixRetention(
                            string.Format("rank_{0}", appManager.userInfo.user_level));
                    }
                }
            }

            if (action != null)
            {
                action(result);
            }
        }));
    }


    /// <summary>
    /// 미션을 완수하지 못하고 Fail 메뉴를 통해 Ready 화면으로 되돌아 갈 때
    /// </summary>
    public IEnumerator ApiFailedStage(int failCode, Action<ApiHttpResult> action)
    {
        // quest_judge carries the caller's fail code. The result is only passed on.
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_SET_FAILED_STAGE");
        api_param.Add("quest_judge", failCode);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if(result.isSuccess == true)
            {
            }

            if(action != null)
            {
                action(result);
            }

        }));
    }

    /// <summary>
    /// 클리어한 스테이지 목록
    /// </summary>
    public IEnumerator ApiClearStageList(Action<ApiHttpResult> action)
    {
        // Hands the returned clear-stage list to dataManager.SetClearStageList.
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GET_CLEAR_STAGE");

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                List<ApiClearStage> angleLingList = result.json["clearstage_tbl"].ToObject<List<ApiClearStage>>();
                dataManager.SetClearStageList(angleLingList);
            }

            if (action != null)
            {
                action(result);
            }
        }));
    }

    /// <summary>
    /// 이벤트 정보 / 가챠 | 현재 배너 목록
    /// </summary>
    public IEnumerator ApiEventInfomation(Action<ApiHttpResult> action)
    {
        // Every field is read on success. AppManager.OnChangeExecute(EventData) fires only after
        // all of them are stored, so listeners see the complete set.
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GET_EVENT_INFORMATION2");

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                appManager.GachaEvent = result.json["gacha_event_new_tbl"].ToObject<List<ApiGachaEvent>>();
                List<ApiSpecialDungeon> specialList = result.json["special_dungeon_tbl"].ToObject<List<ApiSpecialDungeon>>();
                dataManager.SetSpecialDungeonList(specialList);
                // Banner downloads start here and are not awaited, so the callback can run before
                // they finish.
                SetSpecialDungeonTexture(specialList);

                List<ApiSpecialDungeon> standardList = result.json["event_standard_dungeon_tbl"].ToObject<List<ApiSpecialDungeon>>();
                dataManager.SetStandardDungeonList(standardList);

                appManager.EnchantEvent = result.json["enchant_event_tbl"].ToObject<ApiEnchantEvent>();

                // Share counters from this reply. ApiShareTimeLine later refreshes ToDayShareCount
                // on its own.
                appManager.ToDayShareCount = result.json["today_share_count"].ToObject<int>();
                appManager.ShareRewardCount = result.json["share_reward_count"].ToObject<int>();

                // 배틀시 추가
                appManager.BattleTierInfo = result.json["battlemode_info_tbl"].ToObject<ApiBattleTierInfo>();

                AppManager.OnChangeExecute(ApiChangeEventType.EventData);
            }

            if (action != null)
            {
                action(result);
            }

        }));
    }

    /// <summary>
    /// 배틀 모드 배너 정보
    /// </summary>
    public IEnumerator ApiBattleModeBanner(Action<ApiHttpResult, ApiSpecialDungeon> callback)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GET_OVOBATTLESTAGE_BANNER");
        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (ApiHttpResult result) =>
        {
            // A new object is always passed, and it is filled only on success. The callback never
            // receives null and must check the result before trusting the fields.
            ApiSpecialDungeon battleModeDungeon = new ApiSpecialDungeon();
            if (result.isSuccess == true)
            {
                battleModeDungeon.chapter_id = result.json["chapter_id"].ToObject<int>();
                battleModeDungeon.start_date = result.json["start_date"].ToObject<DateTime>();
                battleModeDungeon.close_date = result.json["close_date"].ToObject<DateTime>();
                battleModeDungeon.resource_url = result.json["ovobattlestage_banner_url"].ToObject<string>();
            }

            if (callback != null)
            {
                callback(result, battleModeDungeon);
            }
        }));
    }

    /// <summary>
    /// 출석
    /// </summary>
    public IEnumerator ApiAttendance(Action<ApiHttpResult> action)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GET_EVENT_ATTENDANCE");

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                // The attendance sync flag is cleared once the data is reloaded. regdate is then
                // overwritten with the local TimeManager time rather than a value from the reply.
                SyncResult.is_sync_attendance = false;
                appManager.AttendanceEvent = result.json["attendance_event_tbl"].ToObject<ApiAttendanceEvent>();
                appManager.AttendanceEvent.regdate = Singleton<TimeManager>.Instance.Now;
            }

            if (action != null)
            {
                action(result);
            }
        }));
    }


    /// <summary>
    /// 이벤트 배너(스페셜) 상단 네비게이션을 가져옴
    /// </summary>
    private void SetSpecialDungeonTexture(List<ApiSpecialDungeon> specialList)
    {
        // Starts one download coroutine for each entry with a non-empty resource_url and skips the
        // others.
        for (int i = 0; i < specialList.Count; i++)
        {
            if (specialList[i].resource_url != null && specialList[i].resource_url != string.Empty)
            {
                StartCoroutine(SetBannerTexture(specialList[i]));
            }
        }
    }

    /// <summary>
    /// 배너 리소스를 캐시에 받아둠
    /// </summary>
    private IEnumerator SetBannerTexture(ApiSpecialDungeon specialData)
    {
        // Waits for LoadFromCacheOrDownload to finish and then disposes the request. Nothing from
        // the response is kept by this method.
        WWW www = appManager.LoadFromCacheOrDownload(specialData.resource_url, null);
        yield return www;

        www.Dispose();
        www = null;
    }

    /// <summary>
    /// 게임 도중에 나가졌다 들어왔을때, 진행중인 게임의 남은 데이터를 받아옴
    /// </summary>
    public IEnumerator ApiGetGameStartData(long gameIndex, int stageid, Action<ApiHttpResult> action)
    {
        // Reloads the game data and loot tables for the given index. Unlike ApiGameStart, it
        // neither changes GameDataIndex nor raises the play count.
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GET_GAME_START_DATA");
        api_param.Add("gamedata_index", gameIndex);
        api_param.Add("stage_id", stageid);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                dataManager.GameDataList = (List<ApiGameData>)result.json["gamedata_tbl"].ToObject<List<ApiGameData>>();
                dataManager.LootDataList = (List<List<ApiLootData>>)result.json["gameloot_tbl"].ToObject<List<List<ApiLootData>>>();
                dataManager.ClearLootData = (ApiClearGameLootData)result.json["clear_gameloot_tbl"].ToObject<ApiClearGameLootData>();
                dataManager.BonusGameLootData = result.json["bonus_gameloot_tbl"].ToObject<ApiBonusGameLootData>();
            }

            if (action != null)
            {
                action(result);
            }
        }));
    }

    /// <summary>
    /// action runs at most once per call chain, for the attempt that gets past both error checks
    /// below. Any earlier attempt returns without calling it.
    /// </summary>
    public IEnumerator ApiSubScenarioGameEnd(int stage_id, Action<ApiHttpResult> action)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_SUBSCENARIO_GAME_END");
        api_param.Add("stage_id", stage_id);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            // A transport failure starts the same request again at once with the same arguments.
            if (result.isHttpStatusError == true)
            {
                StartCoroutine(ApiSubScenarioGameEnd(stage_id, action));
                return;
            }
            else if (result.isApiError == true)
            {
                // An API error first shows the error popup, and the request starts again once the
                // popup's handler runs it. Codes 9000 outside Intro, 1009 and 9004 take the
                // popup's own path and never restart.
                ShowApiErrorPopup(result, popup =>
                {
                    StartCoroutine(ApiSubScenarioGameEnd(stage_id, action));
                });
                return;
            }
            else if (result.isSuccess == true)
            {
                ApiUserInfo prevUserInfo = appManager.userInfo.Clone();
                bool firstClear = false;
                ExStageData exData = dataManager.GetStageDataById(dataManager.SelectedStageId);
                int playCount = dataManager.GetStagePlayCount(dataManager.SelectedStageId);
                if (exData.IsClear == false && playCount == 1)
                {
                    firstClear = true;
                }

                ApiUserInfo userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();

                appManager.userInfo.cash = userInfo.cash;
                appManager.userInfo = userInfo;
                dataManager.EpisodeData = result.json["episode_dungeon_tbl"].ToObject<ApiEpisodeData>();
                dataManager.EpisodePointReward = result.json["episode_reward_tbl"].ToObject<ApiChapterReward>();
                dataManager.LastClearResult = result.json["clear_result_tbl"].ToObject<ApiGameClearResult>();

                // The story-mode event uses the stage_id argument, while the clear check above
                // uses the selected stage.
                Singleton<NativeManager>.Instance.PTSendEventType(PartyTrackEvent.Mode_Story, stage_id);
            }

            if (action != null)
            {
                action(result);
            }
        }));
    }
}
