/*
 * Handles multiplayer room and 1:1 battle requests. Room creation and joining store the whole
 * reply as dataManager.multiRoomKey; the multi game start and end read room and team data from
 * DataManager. The 1:1 requests form a chain that must run in order: AnteRoomJoin stores
 * battleAnteKey, GameJoin sends that key and stores battleRoomKey, and GameStart and GameEnd send
 * both keys. The multi game end merges reward units back into the character list and updates the
 * multi team's four characters.
 */
using System;
using System.Collections;
using Newtonsoft.Json.Linq;
using UnityEngine;
using SocketCommon;
using System.Collections.Generic;

public partial class ApiManager : Singleton<ApiManager>
{
    /// <summary>
    /// 배틀: 방만들기
    /// </summary>
    public IEnumerator ApiMultiRoomCreate(int password, Action<ApiHttpResult> action)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_ROOM_CREATE");

        {
            // The deck comes from the current battle team in DataManager, so a team must be
            // selected before a room is created.
            BattleTeam battleTeam = dataManager.GetCurrentBattleTeam();
            api_param.Add("deck_oid", battleTeam.DeckOid);
        }

        api_param.Add("stage_id", dataManager.SelectedStageId);
        api_param.Add("channel_id", dataManager.multiChannelID);
        api_param.Add("roompasswd", password);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                // The whole reply object, not a sub-table, is mapped onto ApiMultiRoomKey.
                dataManager.multiRoomKey = result.json.ToObject<ApiMultiRoomKey>();
            }

            if (action != null)
            {
                action(result);
            }
        }));
    }

    /// <summary>
    /// 배틀: 방 정보 보기
    /// </summary>
    public IEnumerator ApiMultiRoomList(int password, Action<ApiHttpResult, List<ApiMultiRoomListInfo>> action)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_ROOMLIST");
        api_param.Add("channel_id", dataManager.multiChannelID);
        api_param.Add("roompasswd", password);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            List<ApiMultiRoomListInfo> roomlistData = null;

            if (result.isSuccess == true)
            {
                // room_tbl is read only when room_count is above 0. Otherwise, and on failure, the
                // callback gets a null list.
                int roomListCount = result.json["room_count"].Value<int>();

                if (roomListCount > 0)
                {
                    roomlistData = (List<ApiMultiRoomListInfo>)result.json["room_tbl"].ToObject<List<ApiMultiRoomListInfo>>();
                }
            }

            if (action != null)
            {
                action(result, roomlistData);
            }
        }));
    }

    /// <summary>
    /// 배틀: 방 조인
    /// </summary>
    public IEnumerator ApiMultiRoomJoin(string join_room_key, int password, Action<ApiHttpResult> action)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_ROOMJOIN");

        {
            // Join sends the chosen room key with the current deck, channel and password. Like
            // room creation, it stores the whole reply as the room key object.
            BattleTeam battleTeam = dataManager.GetCurrentBattleTeam();
            api_param.Add("deck_oid", battleTeam.DeckOid);
        }

        api_param.Add("channel_id", dataManager.multiChannelID);
        api_param.Add("roompasswd", password);
        api_param.Add("roomkey", join_room_key);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                dataManager.multiRoomKey = result.json.ToObject<ApiMultiRoomKey>();
            }

            if (action != null)
            {
                action(result);
            }
        }));
    }

    /// <summary>
    /// 배틀: 게임 시작
    /// </summary>
    public IEnumerator ApiMultiGameStart(Action<ApiHttpResult> action)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_MULTI_GAME_START");

        MultiGameRoomStruct room_info = dataManager.GetMultiGameRoomInfo();
        BattleTeam user_deck = dataManager.GetCurrentBattleTeam();

        // Only two units are sent: the deck leader as unit_oid1 and DeckUnitOid1 as unit_oid2. The
        // stage comes from the room info, not from SelectedStageId.
        api_param.Add("roomkey", room_info.RoomKey);

        api_param.Add("unit_oid1", user_deck.DeckLeaderOid);
        api_param.Add("unit_oid2", user_deck.DeckUnitOid1);
        api_param.Add("stage_id", room_info.GameStageId);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                ApiUserInfo prevUserInfo = appManager.userInfo.Clone();
                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();
                dataManager.GameDataList = (List<ApiGameData>)result.json["gamedata_tbl"].ToObject<List<ApiGameData>>();
                dataManager.LootDataList = (List<List<ApiLootData>>)result.json["gameloot_tbl"].ToObject<List<List<ApiLootData>>>();
                dataManager.ClearLootData = (ApiClearGameLootData)result.json["clear_gameloot_tbl"].ToObject<ApiClearGameLootData>();
                // Multiplayer bonus loot arrives as a list and is stored in BonusGameLootDataList,
                // not in the single BonusGameLootData used by single play. GameDataIndex is not
                // set here.
                dataManager.BonusGameLootDataList = (List<ApiBonusGameLootData>)result.json["bonus_gameloot_tbl"].ToObject<List<ApiBonusGameLootData>>();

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
    /// 배틀: 게임 종료
    /// </summary>
    public IEnumerator ApiMultiGameEnd(long mvp_unit_oid, int clear_turn_count, long[] users, ApiFeedback feedBack, Action<ApiHttpResult> action)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_MULTI_GAME_END");
        api_param.Add("mvp_unitoid", mvp_unit_oid);
        api_param.Add("clear_turn_count", clear_turn_count);
        // multi_players carries the given user oid array. Unlike ApiGameEnd, no gamedata_index is
        // sent.
        api_param.Add("multi_players", users);
        api_param.Add("feedback", JsonHelper.SerializeObject(feedBack));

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

                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();
                dataManager.LastClearResult = result.json["clear_result_tbl"].ToObject<ApiGameClearResult>();
                dataManager.ChapterReward = result.json["chapt_reward_tbl"].ToObject<ApiChapterReward>();
                dataManager.RelationshipReward = result.json["relationship_tbl"].ToObject<ApiRelationshipReward>();

                // Returned units are merged with the achieved chapter reward's units and any
                // relationship reward units before the single UpdateUserCharacterList call.
                List<ApiUserUnit> unitList = result.json["unit_tbl"].ToObject<List<ApiUserUnit>>();

                if (dataManager.ChapterReward.is_achieve == true && dataManager.ChapterReward.li_unit != null && dataManager.ChapterReward.li_unit.Length > 0)
                {
                    unitList.AddRange(dataManager.ChapterReward.li_unit);
                }
                if (dataManager.RelationshipReward.li_unit != null)
                {
                    unitList.AddRange(dataManager.RelationshipReward.li_unit);
                }

                dataManager.UpdateUserCharacterList(unitList);

                var multiTeamList = dataManager.GetMultiBattleTeam();
                // Exactly four slots of the multi team are visited, so all four must hold a
                // character. Each slot takes the returned unit that matches both its user_oid and
                // unit_oid, and is left as it is when none matches.
                for (var i = 0; i < 4; i++)
                {
                    UserCharacter userCharacter = multiTeamList.GetUserCharacter(i);
                    ApiUserUnit userUnit = unitList.Find(u => u.user_oid == userCharacter.UserUnit.user_oid &&
                                                              u.unit_oid == userCharacter.UserUnit.unit_oid);
                    if (userUnit != null)
                        userCharacter.SetApiUserUnit(userUnit);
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
    public IEnumerator ApiMultiFailedStage(int failCode, Action<ApiHttpResult> action)
    {
        // Same as ApiFailedStage but with the multiplayer command.
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_SET_FAILED_STAGE_MULTI");
        api_param.Add("quest_judge", failCode);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
            }

            if (action != null)
            {
                action(result);
            }
        }));
    }

    /// <summary>
    /// 1:1 배틀: 대기실 입장
    /// </summary>
    public IEnumerator ApiBattleSoloAnteRoomJoin(Action<ApiHttpResult> action)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_OVSO_ANTEROOM_JOIN");

        // The current team must have a friend character, because its user and unit oids are read
        // directly.
        BattleTeam battleTeam = dataManager.GetCurrentBattleTeam();
        UserCharacter friendCharacter = battleTeam.GetFriendCharacter();

        // Stage, channel and password are fixed at 0 for the 1:1 ante room.
        api_param.Add("stage_id", 0);
        api_param.Add("assistant_oid", friendCharacter.UserUnit.user_oid);
        api_param.Add("assistunit_oid", friendCharacter.UserUnit.unit_oid);
        api_param.Add("deck_oid", battleTeam.DeckOid);
        api_param.Add("channel_id", "0");
        api_param.Add("anteroompasswd", 0);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                // The ante key stored here supplies anteroomkey for the join, start and end
                // requests.
                dataManager.battleAnteKey = result.json.ToObject<ApiBattleAnteKey>();
            }

            if (action != null)
            {
                action(result);
            }
        }));
    }

    /// <summary>
    /// 1:1 배틀: 게임 입장
    /// </summary>
    public IEnumerator ApiBattleSoloGameJoin(Action<ApiHttpResult> action)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_OVSO_GAME_JOIN");

        BattleTeam battleTeam = dataManager.GetCurrentBattleTeam();
        UserCharacter friendCharacter = battleTeam.GetFriendCharacter();

        api_param.Add("deck_oid", battleTeam.DeckOid);
        api_param.Add("assistant_oid", friendCharacter.UserUnit.user_oid);
        api_param.Add("assistunit_oid", friendCharacter.UserUnit.unit_oid);
        api_param.Add("stage_id", 0);
        api_param.Add("channel_id", "0");
        api_param.Add("roompasswd", 0);
        // Needs a prior successful ApiBattleSoloAnteRoomJoin. The battle room key stored on
        // success is sent by the start and end requests.
        api_param.Add("anteroomkey", dataManager.battleAnteKey.room_key);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                dataManager.battleRoomKey = result.json.ToObject<ApiBattleRoomKey>();
            }

            if (action != null)
            {
                action(result);
            }
        }));
    }

    /// <summary>
    /// 1:1 배틀: 게임 시작
    /// </summary>
    public IEnumerator ApiBattleSoloGameStart(Action<ApiHttpResult> action)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_OVSO_GAME_START");

        BattleTeam battleTeam = dataManager.GetCurrentBattleTeam();
        UserCharacter friendCharacter = battleTeam.GetFriendCharacter();

        api_param.Add("deck_oid", battleTeam.DeckOid);
        api_param.Add("stage_id", 0);
        api_param.Add("assistant_oid", friendCharacter.UserUnit.user_oid);
        // The start sends the assist unit's unit_id, while the ante room and join requests sent
        // its unit_oid.
        api_param.Add("assistunit_table_index", friendCharacter.UserUnit.unit_id);
        api_param.Add("anteroomkey", dataManager.battleAnteKey.room_key);
        api_param.Add("ovsobattleroomkey", dataManager.battleRoomKey.room_key);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                ApiUserInfo prevUserInfo = appManager.userInfo.Clone();
                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();

                // As in single-player start, GameDataIndex, game data and loot are stored, and the
                // selected stage's play count is raised and saved.
                dataManager.GameDataIndex = result.json["gamedata_index"].Value<long>();
                dataManager.GameDataList = result.json["gamedata_tbl"].ToObject<List<ApiGameData>>();
                dataManager.LootDataList = result.json["gameloot_tbl"].ToObject<List<List<ApiLootData>>>();
                dataManager.ClearLootData = result.json["clear_gameloot_tbl"].ToObject<ApiClearGameLootData>();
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
    /// 1:1 배틀: 게임 종료
    /// </summary>
    public IEnumerator ApiBattleSoloGameEnd(long winner_user_oid, int clear_turn_count, Action<ApiHttpResult> action)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_OVSO_GAME_END");
        api_param.Add("winner_user_oid", winner_user_oid);
        api_param.Add("clear_turn_count", clear_turn_count);
        // Both keys from the earlier steps are sent with the winner's user oid and the turn count.
        api_param.Add("anteroomkey", dataManager.battleAnteKey.room_key);
        api_param.Add("ovsobattleroomkey", dataManager.battleRoomKey.room_key);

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

                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();
                // Chapter reward, episode reward and episode data are set to null, so no values
                // from an earlier game remain. Only userInfo and the clear result come from this
                // reply.
                dataManager.ChapterReward = null;
                dataManager.EpisodePointReward = null;
                dataManager.EpisodeData = null;
                dataManager.LastClearResult = result.json["clear_result_tbl"].ToObject<ApiGameClearResult>();
            }

            if (action != null)
            {
                action(result);
            }
        }));
    }
}
