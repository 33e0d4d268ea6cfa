/*
 * Handles tower requests: event info, cleared floors, tower decks, rankings, game start and end,
 * floor gacha, brags and banners. Deck data flows both ways: ApiOutCellTeamListLoad stores the
 * server decks and calls LoadOutCellTeam, and ApiOutCellTeamSettingAll serializes every local team
 * plus the current one back. Game start and end follow the single-player pattern, sharing
 * GameDataIndex and the selected stage's play count, with tower tables added on the end request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

public partial class ApiManager : Singleton<ApiManager>
{

    /// <summary>
    /// 아웃셀 배너 / 가챠 | 순위 정보
    /// </summary>
    public IEnumerator ApiOutCellEventInfo(Action<ApiHttpResult> callback)
    {
        // Stores the tower info list, gacha info and reward list on AppManager.
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GET_TOWER_INFO");

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                appManager.OutCellTowerInfo = result.json["tower_info_tbl"].ToObject<List<ApiOutCellTowerInfo>>();
                appManager.OutCellGachaInfo = result.json["tower_gacha_tbl"].ToObject<ApiOutCellGachaInfo>();
                appManager.OutCellRewardInfo = result.json["tower_calc_reward_tbl"].ToObject<List<ApiOutCellRewardInfo>>();
            }

            if (callback != null)
            {
                callback(result);
            }
        }));
    }

    /// <summary>
    /// 아웃셀 클리어 층 리스트
    /// </summary>
    public IEnumerator ApiOutCellClearList(Action<ApiHttpResult> callback)
    {
        // Replaces dataManager.OutCellClearList with the returned floor list.
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GET_TOWER_CLEAR_LIST");

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                dataManager.OutCellClearList = result.json["tower_dungeon_tbl"].ToObject<List<ApiClearOutCell>>();
            }

            if (callback != null)
            {
                callback(result);
            }
        }));
    }

    /// <summary>
    /// 아웃셀 팀 관련
    /// </summary>
    public IEnumerator ApiOutCellTeamListLoad(Action<ApiHttpResult> callback)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GET_TOWER_DECK_LIST");

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                // The server decks are stored first, and LoadOutCellTeam is called after them, in
                // that order.
                dataManager.outCellUnitTeamList = result.json["tower_deck_tbl"].ToObject<List<ApiOutCellTeam>>();
                dataManager.LoadOutCellTeam();
            }

            if (callback != null)
            {
                callback(result);
            }
        }));
    }

    /// <summary>
    /// 아웃셀 팀 관련
    /// </summary>
    public IEnumerator ApiOutCellTeamSettingAll(VoidHttpResult callback)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_SET_TOWER_DECK");

        // Every local team's OutCellTeamInfo is serialized into tower_deck_tbl. The current team's
        // deck oid and slot go into a separate tower_deck_use_tbl object, so all decks and the
        // active choice are saved in one request.
        OutCellTeam[] teamList = dataManager.GetOutCellTeamList();
        ApiOutCellTeam[] apiAllTeam = System.Array.ConvertAll(teamList, a => a.OutCellTeamInfo);
        api_param.AddAndSerialize("tower_deck_tbl", apiAllTeam);

        OutCellTeam curOutCellTeam = dataManager.GetCurrentOutCellTeam();
        FGJsonObject useDeck = new FGJsonObject();
        useDeck.Add("tower_deck_oid", curOutCellTeam.DeckOid);
        useDeck.Add("slotnum", curOutCellTeam.DeckSlotNumber);
        api_param.Add("tower_deck_use_tbl", useDeck);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
            }

            // The callback is called without a null check, so it must be supplied.
            callback(result);
        }));
    }

    /// <summary>
    /// 아웃셀 랭킹 정보
    /// </summary>
    public IEnumerator ApiOutCellRanking(Action<ApiHttpResult> action)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_TOWER_RANKING");

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                // Own ranking and the full ranking list are read from two tables of the same
                // reply.
                dataManager.OutCellMyRanking = result.json["tower_ranking_tbl"].ToObject<ApiOutCellRankingInfo>();

                List<ApiOutCellRankingInfo> rankList = result.json["tower_user_ranking_tbl"].ToObject<List<ApiOutCellRankingInfo>>();
                dataManager.OutCellRankingList = rankList;
            }

            if (action != null)
            {
                action(result);
            }
        }));
    }

    /// <summary>
    /// 아웃셀 랭킹 정보(지난주)
    /// </summary>
    public IEnumerator ApiOutCellRankingLastWeek(Action<ApiHttpResult> action)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_TOWER_RANKING_LASTWEEK");

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                // Last week's list and own entry go into their own fields, apart from the current
                // week's.
                List<ApiOutCellRankingInfo> rankList = result.json["tower_user_ranking_tbl"].ToObject<List<ApiOutCellRankingInfo>>();
                dataManager.OutCellRankingListLastWeek = rankList;

                dataManager.OutCellMyRankingLastWeek = result.json["tower_ranking_tbl"].ToObject<ApiOutCellRankingInfo>();
            }

            if (action != null)
            {
                action(result);
            }
        }));
    }

    /// <summary>
    /// 아웃셀 랭킹 정보(라인전용)
    /// </summary>
    public IEnumerator ApiOutCellRankingWithLine(Action<ApiHttpResult> action)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_TOWER_RANKING_FOR_LINE");

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                // Here tower_ranking_tbl holds a list, while in the plain ranking reply the same
                // key holds a single entry.
                List<ApiOutCellRankingLineInfo> rankLineList = result.json["tower_ranking_tbl"].ToObject<List<ApiOutCellRankingLineInfo>>();
                dataManager.OutCellRankingLineList = rankLineList;
            }

            if (action != null)
            {
                action(result);
            }
        }));
    }

    /// <summary>
    /// 아웃셀 랭킹 정보(지난주)(라인전용)
    /// </summary>
    public IEnumerator ApiOutCellRankingWithLineLastWeek(Action<ApiHttpResult> action)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_TOWER_RANKING_FOR_LINE_LASTWEEK");

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                // Last week's line ranking is stored in its own field.
                List<ApiOutCellRankingLineInfo> rankLineList = result.json["tower_ranking_tbl"].ToObject<List<ApiOutCellRankingLineInfo>>();
                dataManager.OutCellRankingLineListLastWeek = rankLineList;
            }

            if (action != null)
            {
                action(result);
            }
        }));
    }

    /// <summary>
    /// 아웃셀 게임 시작
    /// </summary>
    public IEnumerator ApiOutCellGameStart(int stageid, OutCellTeam team, Action<ApiHttpResult> action)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_TOWER_GAME_START");
        api_param.Add("stage_id", stageid);

        // The tower deck oid is optional. The play count is raised for SelectedStageId, so the
        // stage must be selected first.
        if (team != null)
        {
            api_param.Add("tower_deck_oid", team.DeckOid);
        }

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                ApiUserInfo prevUserInfo = appManager.userInfo.Clone();
                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();

                dataManager.GameDataIndex = result.json["gamedata_index"].Value<long>();
                dataManager.GameDataList = (List<ApiGameData>)result.json["gamedata_tbl"].ToObject<List<ApiGameData>>();
                dataManager.LootDataList = (List<List<ApiLootData>>)result.json["gameloot_tbl"].ToObject<List<List<ApiLootData>>>();
                dataManager.ClearLootData = (ApiClearGameLootData)result.json["clear_gameloot_tbl"].ToObject<ApiClearGameLootData>();
                dataManager.BonusGameLootData = result.json["bonus_gameloot_tbl"].ToObject<ApiBonusGameLootData>();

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
    /// 아웃셀 게임 종료
    /// </summary>
    public IEnumerator ApiOutCellGameEnd(long mvp_unit_oid, int clear_turn_count, int clear_time, ApiFeedback feedBack, Action<ApiHttpResult> action)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_TOWER_GAME_END");
        api_param.Add("mvp_unitoid", mvp_unit_oid);
        api_param.Add("clear_turn_count", clear_turn_count);
        api_param.Add("clear_time", clear_time);
        api_param.Add("feedback", JsonHelper.SerializeObject(feedBack));
        // Adds clear_time to the usual end fields and sends back the GameDataIndex from the start
        // request.
        api_param.Add("gamedata_index", (long)dataManager.GameDataIndex);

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

                OutCellTeam savedTeam = dataManager.GetOutCellTeamBackupData();
                if (savedTeam == null)
                {
                    savedTeam = new OutCellTeam(dataManager.GetCurrentOutCellTeam());
                }

                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();

                List<ApiUserUnit> unitList = result.json["unit_tbl"].ToObject<List<ApiUserUnit>>();

                // The cleared floor updates the clear list through UpdateOutCellClearData. Tower
                // rewards go into ChapterReward, and own line rank goes into MyOutCellLineRank.
                dataManager.UpdateOutCellClearData(result.json["tower_dungeon_tbl"].ToObject<ApiClearOutCell>());
                dataManager.ChapterReward = result.json["tower_reward_tbl"].ToObject<ApiChapterReward>();
                dataManager.LastClearResult = result.json["clear_result_tbl"].ToObject<ApiGameClearResult>();
                dataManager.MyOutCellLineRank = result.json["tower_ranking_tbl"].ToObject<ApiOutCellRankingLineInfo>();

                // Achieved tower reward units are appended before the single
                // UpdateUserCharacterList call.
                if (dataManager.ChapterReward.is_achieve == true && dataManager.ChapterReward.li_unit != null && dataManager.ChapterReward.li_unit.Length > 0)
                {
                    unitList.AddRange(dataManager.ChapterReward.li_unit);
                }

                dataManager.UpdateUserCharacterList(unitList);

                Singleton<NativeManager>.Instance.PTSendEventType(PartyTrackEvent.Mode_Outcell, dataManager.SelectedStageId);
            }

            if (action != null)
            {
                action(result);
            }
        }));
    }

    /// <summary>
    /// 아웃셀 : 층별 보상 가챠
    /// </summary>
    public IEnumerator ApiOutCellGacha(int level, FGApiGachaUnit action)
    {
        // Each returned unit is added through AddUserCharacter, and the created characters are
        // passed on in order. The list is empty, not null, on failure.
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_TOWER_REWARD_GACHA");
        api_param.Add("tower_gacha_level", level);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            List<UserCharacter> userList = new List<UserCharacter>();

            if (result.isSuccess == true)
            {
                ApiUserInfo prevUserInfo = appManager.userInfo.Clone();
                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();

                List<ApiUserUnit> unitList = result.json["unit_tbl"].ToObject<List<ApiUserUnit>>();
                if (unitList != null)
                {
                    for (int i = 0; i < unitList.Count; i++)
                    {
                        userList.Add(dataManager.AddUserCharacter(unitList[i]));
                    }
                }
            }

            if (action != null)
            {
                action(userList, result);
            }
        }));
    }

    /// <summary>
    /// 아웃셀 타워 우수 유저 조회
    /// </summary>
    public IEnumerator ApiOutCellTowerBrags(Action<ApiHttpResult> callback)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_TOWER_RANKING_BRAGS");

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                // Only userInfo is refreshed from this reply.
                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();
            }

            if (callback != null)
            {
                callback(result);
            }
        }));
    }

    /// <summary>
    /// 아웃셀 타워 배너 이벤트
    /// </summary>
    public IEnumerator ApiOutCellTowerBanner(Action<ApiHttpResult> action)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_TOWER_BANNER");

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                // Replaces appManager.bannerOutcellList with the returned banners.
                appManager.bannerOutcellList = result.json["banner_tbl"].ToObject<List<ApiOutCellBannerInfo>>();
            }

            if (action != null)
            {
                action(result);
            }
        }));
    }

}
