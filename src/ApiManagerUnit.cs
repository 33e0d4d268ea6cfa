/*
 * Handles character requests: tutorial and regular gacha, enchant, awakening, level-limit break,
 * evolution, mutation, lucky sphere, hold, list and sale. Most replies replace appManager.userInfo
 * from user_tbl and then update DataManager's characters. Gacha adds each returned unit and
 * returns the created characters, and sale deletes the oids that were sent. Upgrade requests
 * delete the units that result_unit_tbl marks as Material. Evolution and mutation update the base
 * character with the returned unit before they delete materials. Several callbacks are called
 * without a null check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

public partial class ApiManager : Singleton<ApiManager>
{
    /// <summary>
    /// 가챠 튜토리얼
    /// </summary>
    public IEnumerator ApiGachaPrimiumTutorial(int gacha_count, int tutorial_level, FGApiGachaUnit callback)
    {
        // Sends the draw count with the tutorial level. Each returned unit is added through
        // AddUserCharacter, and the created characters reach the callback as units first, then
        // result. The list is empty on failure.
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GACHA_PRIMIUMGACHA_FOR_TUTORIAL");
        api_param.Add("gacha_count", gacha_count);
        api_param.Add("tutorial_level", tutorial_level);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            List<UserCharacter> userList = new List<UserCharacter>();
            if (result.isSuccess == true)
            {
                // 1. 유저정보
                ApiUserInfo prevUserInfo = appManager.userInfo.Clone();
                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();

                // 4. 유닛리스트
                List<ApiUserUnit> unitList = result.json["unit_tbl"].ToObject<List<ApiUserUnit>>();

                if (unitList != null)
                {
                    for (int i = 0; i < unitList.Count; i++)
                    {
                        userList.Add(dataManager.AddUserCharacter(unitList[i]));
                    }

                }
            }

            if (callback != null)
                callback(userList, result);
        }));
    }

    /// <summary>
    /// 유닛 강화 튜토리얼
    /// </summary>
    public IEnumerator ApiUnitEnchantTutorial(long baseUnitOid, long[] foodUnitOids, int tutorial_level, Action<ApiHttpResult, ApiUserUnit, ApiEnchant> callback)
    {
        // Material units named in result_unit_tbl are deleted locally. The strengthened unit and
        // enchant data go to the callback and are not written into DataManager here.
        FGJsonObject api_param = CreateDefaultParam("COLSERS_EX_UNIT_STRENGTHEN_FOR_TUTORIAL");
        api_param.Add("unit_oid", baseUnitOid);
        api_param.Add("foodunit_oid", foodUnitOids);
        api_param.Add("tutorial_level", tutorial_level);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            ApiUserUnit userUnit = null;
            ApiEnchant enchant = null;

            if (result.isSuccess == true)
            {
                // 1. 유저정보
                ApiUserInfo prevUserInfo = appManager.userInfo.Clone();
                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();

                // 2. 유닛 정보
                userUnit = result.json["unit_tbl"].ToObject<ApiUserUnit>();
                enchant = result.json["enchant_tbl"].ToObject<ApiEnchant>();

                // 3. 유닛결과처리
                List<ApiUnitResult> unitResultList = result.json["result_unit_tbl"].ToObject<List<ApiUnitResult>>();
                List<UserCharacter> materialResult = new List<UserCharacter>();
                for (int i = 0; i < unitResultList.Count; i++)
                {
                    // Only entries with Material status are removed; units with any other result
                    // status stay.
                    if (unitResultList[i].unit_status == ApiUnitResult.UnitResultStatus.Material)
                    {
                        materialResult.Add(dataManager.GetUserCharacter(unitResultList[i].unit_oid));
                        dataManager.DeleteUserCharacter(unitResultList[i].unit_oid);
                    }
                }
            }

            if (result != null)
                callback(result, userUnit, enchant);
        }));
    }

    /// <summary>
    /// 강화한계돌파 튜토리얼
    /// </summary>
    public IEnumerator ApiUnitOverLevelTutorial(long baseUnitOid, int tutorial_level, Action<ApiHttpResult, ApiUserUnit> callback)
    {
        // Deletes Material units through the DataManager singleton and returns the updated unit.
        // The base unit is not updated locally here.
        FGJsonObject api_param = CreateDefaultParam("COLSERS_EX_UNIT_OVER_LEVEL_FOR_TUTORIAL");
        api_param.Add("unit_oid", baseUnitOid);
        api_param.Add("tutorial_level", tutorial_level);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            ApiUserUnit userUnit = null;

            if (result.isSuccess == true)
            {
                // 1. 유저정보
                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();

                // 2. 유닛 정보
                userUnit = result.json["unit_tbl"].ToObject<ApiUserUnit>();

                // 3. 유닛결과처리
                List<ApiUnitResult> unitResultList = result.json["result_unit_tbl"].ToObject<List<ApiUnitResult>>();
                for (int i = 0; i < unitResultList.Count; i++)
                {
                    if (unitResultList[i].unit_status == ApiUnitResult.UnitResultStatus.Material)
                    {
                        Singleton<DataManager>.Instance.DeleteUserCharacter(unitResultList[i].unit_oid);
                    }
                }
            }

            if (result != null)
                callback(result, userUnit);
        }));
    }

    /// <summary>
    /// 진화 튜토리얼
    /// </summary>
    public IEnumerator ApiUnitEvolutionTutorial(long baseUnitOid, int tutorial_level, Action<ApiHttpResult, ApiUserUnit> callback)
    {
        // The base character must already exist locally, because it is read by oid and cloned on
        // success.
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_UNIT_EVOLUTION_FOR_TUTORIAL");
        api_param.Add("unit_oid", baseUnitOid);
        api_param.Add("tutorial_level", tutorial_level);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            ApiUserUnit userUnit = null;

            if (result.isSuccess == true)
            {
                // 1. 유저정보
                ApiUserInfo prevUserInfo = appManager.userInfo.Clone();
                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();

                // 2. 유닛 정보
                userUnit = result.json["unit_tbl"].ToObject<ApiUserUnit>();

                // 3. 유닛결과처리
                List<ApiUnitResult> unitResultList = result.json["result_unit_tbl"].ToObject<List<ApiUnitResult>>();

                UserCharacter basicUnitCharacter = dataManager.GetUserCharacter(baseUnitOid);
                UserCharacter evolutionPrevCharacter = basicUnitCharacter.Clone();
                UserCharacter evolutionNewCharacter = new UserCharacter(userUnit);

                List<UserCharacter> materialResult = new List<UserCharacter>();
                for (int i = 0; i < unitResultList.Count; i++)
                {
                    if (unitResultList[i].unit_status == ApiUnitResult.UnitResultStatus.Material)
                    {
                        materialResult.Add(dataManager.GetUserCharacter(unitResultList[i].unit_oid).Clone());
                    }
                }

                // The base character is updated with the returned unit before the Material units
                // are deleted, so it is changed in place rather than removed and re-added.
                dataManager.UpdateUserCharacterUnit(basicUnitCharacter, userUnit);

                for (int i = 0; i < unitResultList.Count; i++)
                {
                    if (unitResultList[i].unit_status == ApiUnitResult.UnitResultStatus.Material)
                    {
                        dataManager.DeleteUserCharacter(unitResultList[i].unit_oid);
                    }
                }
            }

            if (result != null)
                callback(result, userUnit);
        }));
    }


    //================
    // 
    // 신앱 캐릭터 서버 Api
    // 
    //================

    /// <summary>
    /// 프리미엄 가챠
    /// </summary>
    public IEnumerator ApiGachaPrimium(int gacha_count, FGApiGachaUnitVIP callback)
    {
        // gacha_count is sent as a string. The tracking event gets the same count as a number.
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GACHA_PRIMIUMGACHA");
        api_param.Add("gacha_count", gacha_count.ToString());


        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            int vipPointGacha = 0;
            int vipPointRetake = 0;
            List<UserCharacter> userList = new List<UserCharacter>();

            if (result.isSuccess == true)
            {
                ApiUserInfo prevUserInfo = appManager.userInfo.Clone();

                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();

                // The VIP point keys are optional and stay 0 when missing, which is also what a
                // failure passes on.
                if (result.json["vpoint_gacha"] != null)
                {
                    vipPointGacha = result.json["vpoint_gacha"].ToObject<int>();
                }

                if (result.json["vpoint_retake"] != null)
                {
                    vipPointRetake = result.json["vpoint_retake"].ToObject<int>();
                }

                List<ApiUserUnit> unitList = result.json["unit_tbl"].ToObject<List<ApiUserUnit>>();
                if (unitList != null)
                {
                    for (int i = 0; i < unitList.Count; i++)
                    {
                        userList.Add(dataManager.AddUserCharacter(unitList[i]));
                    }
                }

                Singleton<NativeManager>.Instance.PTSendEventType(PartyTrackEvent.Gacha_Premium, gacha_count);
            }

            if (callback != null)
            {
                callback(result, userList, vipPointGacha, vipPointRetake);
            }
        }));
    }

    /// <summary>
    /// 친구 가챠
    /// </summary>
    public IEnumerator ApiGachaFriend(int gacha_count, FGApiGachaUnit callback)
    {
        // The callback is called without a null check, with units first and then the result.
        // Unlike the premium and custom draws, this one reads no VIP points and sends no tracking
        // event.
        FGJsonObject api_param = CreateDefaultParam("COLSERS_EX_GACHA_FRIEND");
        api_param.Add("gacha_count", gacha_count.ToString());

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

            callback(userList, result);
        }));
    }

    /// <summary>
    /// 일반 가챠
    /// </summary>
    public IEnumerator ApiGachaCustum(string gacha_kind, int gacha_count, FGApiGachaUnitVIP callback)
    {
        // gacha_kind must not be null, because Equals is called on it after a success.
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GACHA_CUSTUMGACHA");
        api_param.Add("gacha_kind", gacha_kind);
        api_param.Add("gacha_count", gacha_count.ToString());

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            int vipPointGacha = 0;
            int vipPointRetake = 0;
            List<UserCharacter> userList = new List<UserCharacter>();

            if (result.isSuccess == true)
            {
                ApiUserInfo prevUserInfo = appManager.userInfo.Clone();

                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();

                if (result.json["vpoint_gacha"] != null)
                {
                    vipPointGacha = result.json["vpoint_gacha"].ToObject<int>();
                }

                if (result.json["vpoint_retake"] != null)
                {
                    vipPointRetake = result.json["vpoint_retake"].ToObject<int>();
                }

                List<ApiUserUnit> unitList = result.json["unit_tbl"].ToObject<List<ApiUserUnit>>();
                if (unitList != null)
                {
                    for (int i = 0; i < unitList.Count; i++)
                    {
                        userList.Add(dataManager.AddUserCharacter(unitList[i]));
                    }
                }

                // VipGacha and FixGradeGacha each get their own tracking event; every other kind
                // is reported as Gacha_Event_Main.
                if(gacha_kind.Equals("VipGacha"))
                {
                    Singleton<NativeManager>.Instance.PTSendEventType(PartyTrackEvent.Gacha_Vip, gacha_count);
                }
                else if(gacha_kind.Equals("FixGradeGacha"))
                {
                    Singleton<NativeManager>.Instance.PTSendEventType(PartyTrackEvent.Gacha_Fix_Limited, gacha_count);
                }
                else
                {
                    Singleton<NativeManager>.Instance.PTSendEventType(PartyTrackEvent.Gacha_Event_Main, gacha_count);
                }
            }

            if (callback != null)
            {
                callback(result, userList, vipPointGacha, vipPointRetake);
            }
        }));
    }

    /// <summary>
    /// 스타터팩 가챠
    /// </summary>
    public IEnumerator ApiFreeGacha(FGApiGachaUnitVIP callback)
    {
        // Sends nothing beyond the session fields. The reply is handled like the premium draw's,
        // but without a tracking event.
        FGJsonObject api_param = CreateDefaultParam("COLSERS_EX_GACHA_FREE");

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            int vipPointGacha = 0;
            int vipPointRetake = 0;
            List<UserCharacter> userList = new List<UserCharacter>();

            if (result.isSuccess == true)
            {
                ApiUserInfo prevUserInfo = appManager.userInfo.Clone();

                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();

                if (result.json["vpoint_gacha"] != null)
                {
                    vipPointGacha = result.json["vpoint_gacha"].ToObject<int>();
                }

                if (result.json["vpoint_retake"] != null)
                {
                    vipPointRetake = result.json["vpoint_retake"].ToObject<int>();
                }

                List<ApiUserUnit> unitList = result.json["unit_tbl"].ToObject<List<ApiUserUnit>>();
                if (unitList != null)
                {
                    for (int i = 0; i < unitList.Count; i++)
                    {
                        userList.Add(dataManager.AddUserCharacter(unitList[i]));
                    }
                }
            }

            if (callback != null)
            {
                callback(result, userList, vipPointGacha, vipPointRetake);
            }
        }));
    }

    /// <summary>
    /// 유닛 잠금 
    /// </summary>
    public IEnumerator ApiUnitHold(bool is_hold, long unit_oid, VoidHttpResult callback)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_SET_UNIT_HOLD");
        api_param.Add("unit_oid", unit_oid);
        api_param.Add("ishold", is_hold);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                // The local hold flag is set only if the character exists locally.
                UserCharacter userCharacter = dataManager.GetUserCharacter(unit_oid);
                if (userCharacter != null)
                {
                    userCharacter.UserUnit.ishold = is_hold;
                }
            }

            if (result != null)
                callback(result);
        }));
    }

    /// <summary>
    /// 유닛 리스트 가져오기
    /// </summary>
    public IEnumerator ApiGetUnitList(VoidHttpResult callback)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GET_UNIT_LIST");

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                // The full returned unit list is handed to LoadUserCharacterList.
                List<ApiUserUnit> unitList = result.json["unit_tbl"].ToObject<List<ApiUserUnit>>();
                dataManager.LoadUserCharacterList(unitList);
            }

            if (result != null)
                callback(result);
        }));
    }

    /// <summary>
    /// 유닛 판매하기
    /// </summary>
    public IEnumerator ApiSellUnitList(long[] unit_oids, VoidHttpResult callback)
    {
        FGJsonObject api_param = CreateDefaultParam("COLSERS_EX_UNIT_SELL");
        api_param.Add("foodunit_oid", unit_oids);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                ApiUserInfo prevUserInfo = appManager.userInfo.Clone();
                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();

                // The local characters removed are exactly the oids that were sent, not a list
                // from the reply.
                dataManager.DeleteUserCharacterList(unit_oids);
            }

            if (result != null)
                callback(result);
        }));
    }

    /// <summary>
    /// 유닛 강화
    /// </summary>
    public IEnumerator ApiUnitEnchant(long baseUnitOid, long[] foodUnitOids, Action<ApiHttpResult, ApiUserUnit, ApiEnchant> callback)
    {
        // Material units from result_unit_tbl are deleted locally. The returned unit and enchant
        // data go to the callback, and the base character is not updated here.
        FGJsonObject api_param = CreateDefaultParam("COLSERS_EX_UNIT_STRENGTHEN");
        api_param.Add("unit_oid", baseUnitOid);
        api_param.Add("foodunit_oid", foodUnitOids);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            ApiUserUnit userUnit = null;
            ApiEnchant enchant = null;

            if (result.isSuccess == true)
            {
                // 1. 유저정보
                ApiUserInfo prevUserInfo = appManager.userInfo.Clone();
                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();

                // 2. 유닛 정보
                userUnit = result.json["unit_tbl"].ToObject<ApiUserUnit>();
                enchant = result.json["enchant_tbl"].ToObject<ApiEnchant>();

                // 3. 유닛결과처리
                List<ApiUnitResult> unitResultList = result.json["result_unit_tbl"].ToObject<List<ApiUnitResult>>();
                List<UserCharacter> materialResult = new List<UserCharacter>();
                for (int i = 0; i < unitResultList.Count; i++)
                {
                    if (unitResultList[i].unit_status == ApiUnitResult.UnitResultStatus.Material)
                    {
                        materialResult.Add(dataManager.GetUserCharacter(unitResultList[i].unit_oid).Clone());
                        dataManager.DeleteUserCharacter(unitResultList[i].unit_oid);
                    }
                }
            }

            if (result != null)
                callback(result, userUnit, enchant);
        }));
    }

    /// <summary>
    /// 강화정수 각성
    /// </summary>
    public IEnumerator ApiUnitAwake(long baseUnitOid, long[] foodUnitOids, Action<ApiHttpResult, ApiUserUnit> callback)
    {
        FGJsonObject api_param = CreateDefaultParam("COLSERS_EX_UNIT_AWAKE");
        api_param.Add("unit_oid", baseUnitOid);
        api_param.Add("foodunit_oid", foodUnitOids);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            ApiUserUnit userUnit = null;

            if (result.isSuccess == true)
            {
                // Reads only the returned unit and userInfo. No local character is added, updated
                // or deleted here, although food unit oids are sent.
                userUnit = result.json["unit_tbl"].ToObject<ApiUserUnit>();
                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();
            }

            if (result != null)
                callback(result, userUnit);
        }));
    }

    /// <summary>
    /// 강화 한계돌파
    /// </summary>
    public IEnumerator ApiUnitOverLevel(long baseUnitOid, Action<ApiHttpResult, ApiUserUnit> callback)
    {
        // Deletes Material units and returns the updated unit without writing it into DataManager.
        FGJsonObject api_param = CreateDefaultParam("COLSERS_EX_UNIT_OVER_LEVEL");
        api_param.Add("unit_oid", baseUnitOid);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            ApiUserUnit userUnit = null;

            if (result.isSuccess == true)
            {
                // 1. 유저정보
                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();

                // 2. 유닛 정보
                userUnit = result.json["unit_tbl"].ToObject<ApiUserUnit>();

                // 3. 유닛결과처리
                List<ApiUnitResult> unitResultList = result.json["result_unit_tbl"].ToObject<List<ApiUnitResult>>();
                for (int i = 0; i < unitResultList.Count; i++)
                {
                    if (unitResultList[i].unit_status == ApiUnitResult.UnitResultStatus.Material)
                    {
                        Singleton<DataManager>.Instance.DeleteUserCharacter(unitResultList[i].unit_oid);
                    }
                }
            }

            if (result != null)
                callback(result, userUnit);
        }));
    }

    /// <summary>
    /// 진화
    /// </summary>
    public IEnumerator ApiUnitEvolution(long baseUnitOid, Action<ApiHttpResult, ApiUserUnit> callback)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_UNIT_EVOLUTION");
        api_param.Add("unit_oid", baseUnitOid);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            ApiUserUnit userUnit = null;

            if (result.isSuccess == true)
            {
                // 1. 유저정보
                ApiUserInfo prevUserInfo = appManager.userInfo.Clone();
                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();

                // 2. 유닛 정보
                userUnit = result.json["unit_tbl"].ToObject<ApiUserUnit>();

                // 3. 유닛결과처리
                List<ApiUnitResult> unitResultList = result.json["result_unit_tbl"].ToObject<List<ApiUnitResult>>();

                // The base character must exist locally. It is updated with the returned unit, and
                // the Material units are deleted afterwards.
                UserCharacter basicUnitCharacter = dataManager.GetUserCharacter(baseUnitOid);
                UserCharacter evolutionPrevCharacter = basicUnitCharacter.Clone();
                UserCharacter evolutionNewCharacter = new UserCharacter(userUnit);

                List<UserCharacter> materialResult = new List<UserCharacter>();
                for (int i = 0; i < unitResultList.Count; i++)
                {
                    if (unitResultList[i].unit_status == ApiUnitResult.UnitResultStatus.Material)
                    {
                        materialResult.Add(dataManager.GetUserCharacter(unitResultList[i].unit_oid).Clone());
                    }
                }

                dataManager.UpdateUserCharacterUnit(basicUnitCharacter, userUnit);

                for (int i = 0; i < unitResultList.Count; i++)
                {
                    if (unitResultList[i].unit_status == ApiUnitResult.UnitResultStatus.Material)
                    {
                        dataManager.DeleteUserCharacter(unitResultList[i].unit_oid);
                    }
                }
            }

            if (result != null)
                callback(result, userUnit);
        }));
    }

    /// <summary>
    /// 변이
    /// </summary>
    public IEnumerator ApiUnitMutation(int tbl_no, long baseUnitOid, Action<ApiHttpResult, ApiUserUnit> callback)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_UNIT_MUTATION");
        // no selects the mutation entry. As in evolution, the base character is updated from the
        // returned unit and the Material units are deleted afterwards.
        api_param.Add("no", tbl_no);
        api_param.Add("unit_oid", baseUnitOid);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            ApiUserUnit userUnit = null;

            if (result.isSuccess == true)
            {
                ApiUserInfo prevUserInfo = appManager.userInfo.Clone();
                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();

                userUnit = result.json["unit_tbl"].ToObject<ApiUserUnit>();

                List<ApiUnitResult> unitResultList = result.json["result_unit_tbl"].ToObject<List<ApiUnitResult>>();

                UserCharacter basicUnitCharacter = dataManager.GetUserCharacter(baseUnitOid);
                UserCharacter evolutionPrevCharacter = basicUnitCharacter.Clone();
                UserCharacter evolutionNewCharacter = new UserCharacter(userUnit);

                List<UserCharacter> materialResult = new List<UserCharacter>();
                for (int i = 0; i < unitResultList.Count; i++)
                {
                    if (unitResultList[i].unit_status == ApiUnitResult.UnitResultStatus.Material)
                    {
                        materialResult.Add(dataManager.GetUserCharacter(unitResultList[i].unit_oid).Clone());
                    }
                }

                dataManager.UpdateUserCharacterUnit(basicUnitCharacter, userUnit);

                for (int i = 0; i < unitResultList.Count; i++)
                {
                    if (unitResultList[i].unit_status == ApiUnitResult.UnitResultStatus.Material)
                    {
                        dataManager.DeleteUserCharacter(unitResultList[i].unit_oid);
                    }
                }
            }

            if (result != null)
                callback(result, userUnit);
        }));
    }

    /// <summary>
    /// 행운의 구체
    /// </summary>
    public IEnumerator ApiUnitLuckSphere(long baseUnitOid, Action<ApiHttpResult, ApiUserUnit> callback)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_UNIT_LUCKYSPHERE");
        api_param.Add("unit_oid", baseUnitOid);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            ApiUserUnit userUnit = null;

            if (result.isSuccess == true)
            {
                // 1. 유저정보
                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();

                // 2. 유닛 정보
                userUnit = result.json["unit_tbl"].ToObject<ApiUserUnit>();

                // The returned unit is added first, and the base unit is then removed by its oid,
                // in that order.
                dataManager.AddUserCharacter(userUnit);
                dataManager.DeleteUserCharacter(baseUnitOid);
            }

            if (result != null)
                callback(result, userUnit);
        }));
    }
}
