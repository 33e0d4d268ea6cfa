/*
 * Handles cube requests. ApiGetCubeList loads the full cube list into DataManager. Picking up a
 * cube deletes the units the reply marks as Material and adds the new cube. Equipping updates the
 * unit from the reply and removes the cube from the list. Rewarding removes the cube and adds the
 * granted units.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public partial class ApiManager : Singleton<ApiManager>
{
    /// <summary>
    /// 전체 조각 리스트 요청
    /// </summary>
    public IEnumerator ApiGetCubeList(VoidHttpResult callback)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GET_CUBE_LIST");

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                // Replaces the local cube list through LoadCubeList.
                List<ApiCubeData> cubeList = result.json["cube_tbl"].ToObject<List<ApiCubeData>>();
                dataManager.LoadCubeList(cubeList);
            }

            if (result != null)
                callback(result);
        }));
    }

    /// <summary>
    /// 조각 획득
    /// </summary>
    public IEnumerator ApiPickUpCube(long unit_oid, Action<ApiHttpResult, ApiCubeData> callback)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_PICKUP_CUBE");
        // On success, userInfo is replaced and the Material units in result_unit_tbl are deleted
        // before the returned cube is added. The callback gets that cube, or null on failure.
        api_param.Add("unit_oid", unit_oid);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            ApiCubeData cubeData = null;

            if (result.isSuccess == true)
            {
                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();

                List<ApiUnitResult> unitResultList = result.json["result_unit_tbl"].ToObject<List<ApiUnitResult>>();
                for (int i = 0; i < unitResultList.Count; i++)
                {
                    if (unitResultList[i].unit_status == ApiUnitResult.UnitResultStatus.Material)
                    {
                        Singleton<DataManager>.Instance.DeleteUserCharacter(unitResultList[i].unit_oid);
                    }
                }

                cubeData = result.json["result_cube_tbl"].ToObject<ApiCubeData>();
                dataManager.AddCubeData(cubeData);
            }

            if (result != null)
                callback(result, cubeData);

        }));
    }

    /// <summary>
    /// 조각 장착
    /// </summary>
    public IEnumerator ApiCubeEquip(long cube_oid, long unit_oid, VoidHttpResult callback)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_EQUIP_CUBE");
        api_param.Add("cube_oid", cube_oid);
        api_param.Add("unit_oid", unit_oid);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                // The returned unit updates the local character, and the cube is then removed from
                // the cube list by its oid.
                ApiUserUnit withCubeUnit = result.json["unit_tbl"].ToObject<ApiUserUnit>();
                bool isBattleTeam;
                dataManager.UpdateUserCharacter(withCubeUnit, out isBattleTeam);

                dataManager.DeleteCubeDataByUid(cube_oid);

            }
            if (result != null)
                callback(result);
        }));
    }

    /// <summary>
    /// 미션 완료 보상
    /// </summary>
    public IEnumerator ApiRewardCube(long cube_oid, Action<ApiHttpResult, List<ApiUserUnit>> callback)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_REWARD_CUBE");
        api_param.Add("cube_oid", cube_oid);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            // The unit list starts empty, so the callback never gets null. On success, the cube is
            // removed first and each granted unit is then added.
            List<ApiUserUnit> unitList = new List<ApiUserUnit>();

            if (result.isSuccess == true)
            {
                dataManager.DeleteCubeDataByUid(cube_oid);

                unitList = result.json["unit_tbl"].ToObject<List<ApiUserUnit>>();
                for(int i = 0; i < unitList.Count; i ++)
                {
                    dataManager.AddUserCharacter(unitList[i]);
                }
            }

            if (result != null)
                callback(result, unitList);
        }));
    }
}
