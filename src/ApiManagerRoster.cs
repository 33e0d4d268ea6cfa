/*
 * Handles battle deck and collection requests. ApiTeamListLoad stores the server decks and then
 * calls LoadBattleTeam. The setting requests read teams back from DataManager, by index or as a
 * whole, and send them without changing local state. Every callback here is called without a null
 * check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class ApiManager : Singleton<ApiManager>
{
    /// <summary>
    /// 팀관리 팀 정보 갱신
    /// </summary>
    public IEnumerator ApiTeamListLoad(VoidHttpResult callback)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GET_DECK_LIST");

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                // The decks are stored before LoadBattleTeam is called.
                dataManager.unitTeamList = result.json["deck_tbl"].ToObject<List<ApiUnitTeam>>();
                dataManager.LoadBattleTeam();
            }

            callback(result);
        }));
    }

    /// <summary>
    /// 팀관리 팀셋팅
    /// </summary>
    public IEnumerator ApiTeamSetting(int teamIndex, VoidHttpResult callback)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_SET_DECK");

        // teamIndex selects the team in DataManager. Its leader, two unit oids and slot number are
        // sent with the deck oid.
        BattleTeam battleTeam = dataManager.GetBattleTeamIndex(teamIndex);
        api_param.Add("deck_oid", battleTeam.DeckOid);
        api_param.Add("leader", battleTeam.DeckLeaderOid);
        api_param.Add("unit1", battleTeam.DeckUnitOid1);
        api_param.Add("unit2", battleTeam.DeckUnitOid2);
        api_param.Add("slotnum", battleTeam.DeckSlotNumber);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
            }

            callback(result);
        }));
    }

    /// <summary>
    /// 팀관리 사용팀셋팅
    /// </summary>
    public IEnumerator ApiTeamUseSetting(int teamIndex, VoidHttpResult callback)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_USE_DECK");

        // Marks the indexed team as the one in use by sending its deck oid and slot.
        BattleTeam battleTeam = dataManager.GetBattleTeamIndex(teamIndex);
        api_param.Add("deck_oid", battleTeam.DeckOid);
        api_param.Add("slotnum", battleTeam.DeckSlotNumber);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
            }

            callback(result);
        }));
    }

    /// <summary>
    /// 팀관리 전체 팀 셋팅
    /// </summary>
    public IEnumerator ApiTeamSettingAll(VoidHttpResult callback)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_MAKE_TEAM");

        // Every team's UnitTeamInfo is serialized into deck_tbl, and the current team goes into
        // deck_use_tbl, so all decks and the active choice are saved in one request.
        BattleTeam[] teamList = dataManager.GetBattleTeamList();
        ApiUnitTeam[] apiAllTeam = System.Array.ConvertAll(teamList, a => a.UnitTeamInfo);
        api_param.AddAndSerialize("deck_tbl", apiAllTeam);

        BattleTeam curBattleTeam = dataManager.GetCurrentBattleTeam();
        FGJsonObject useDeck = new FGJsonObject();
        useDeck.Add("deck_oid", curBattleTeam.DeckOid);
        useDeck.Add("slotnum", curBattleTeam.DeckSlotNumber);
        api_param.Add("deck_use_tbl", useDeck);


        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
            }

            callback(result);
        }));
    }

    /// <summary>
    /// 도감 얻은 캐릭터 리스트
    /// </summary>
    public IEnumerator ApiCollection(Action<ApiHttpResult> action)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GET_COLLECTION");

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                // Clears the collection sync flag and replaces the collection list, which
                // ApiEpisodeList later filters.
                SyncResult.is_sync_collection = false;
                dataManager.collectionList = result.json["collection_tbl"].ToObject<List<ApiCollectionData>>();
            }

            action(result);
        }));
    }
}
