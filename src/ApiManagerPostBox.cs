/*
 * Handles mailbox requests. The list, bundle hold, bundle removal and remove-all requests replace
 * appManager.postBoxDataList with the server's table. Single hold and single removal patch the
 * local list by oid. Claiming a reward refreshes userInfo, adds the granted units, marks the post
 * read and returns the units and VIP points to the caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public partial class ApiManager : Singleton<ApiManager>
{
    public IEnumerator ApiPostBoxList(Action<ApiHttpResult> action)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GET_POSTBOX_LIST");

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                // The postbox sync flag is cleared once the list is reloaded.
                SyncResult.is_sync_postbox = false;
                appManager.postBoxDataList = result.json["postbox_tbl"].ToObject<List<ApiPostBoxData>>();
            }

            if (action != null)
            {
                action(result);
            }
        }));
    }

    public IEnumerator ApiPostBoxReward(long postbox_oid, FGApiGachaUnitVIP callback)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GET_POSTBOX_REWARD");
        api_param.Add("postbox_oid", postbox_oid);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            int vipPointGacha = 0;
            int vipPointRetake = 0;
            List<UserCharacter> unit_list = null;

            if (result.isSuccess == true)
            {
                ApiUserInfo prevUserInfo = appManager.userInfo.Clone();
                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();

                List<ApiUserUnit> user_unit_list = null;

                // unit_tbl and the two VIP point keys are optional. A missing key leaves the unit
                // list null or the points at 0, so the callback gets null units when none were
                // granted.
                if (result.json["unit_tbl"] != null)
                {
                    user_unit_list = result.json["unit_tbl"].ToObject<List<ApiUserUnit>>();
                }

                if (result.json["vpoint_gacha"] != null)
                {
                    vipPointGacha = result.json["vpoint_gacha"].ToObject<int>();
                }

                if (result.json["vpoint_retake"] != null)
                {
                    vipPointRetake = result.json["vpoint_retake"].ToObject<int>();
                }

                if (user_unit_list != null)
                {
                    unit_list = new List<UserCharacter>();

                    for (int i = 0; i < user_unit_list.Count; i++)
                    {
                        UserCharacter character = dataManager.AddUserCharacter(user_unit_list[i]);
                        unit_list.Add(character);
                    }
                }

                // The claimed post is marked read locally if it is still in the list.
                ApiPostBoxData post = appManager.GetPostBoxDataById(postbox_oid);
                if (post != null)
                {
                    post.is_read = true;
                }
            }

            if (callback != null)
            {
                callback(result, unit_list, vipPointGacha, vipPointRetake);
            }
        }));
    }

    public IEnumerator ApiPostBoxHold(long postbox_oid, bool is_hold, Action<ApiHttpResult> action)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GET_POSTBOX_HOLD");
        api_param.Add("postbox_oid", postbox_oid);
        api_param.Add("ishold", is_hold);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                // The local hold flag changes only if that oid is in the list.
                ApiPostBoxData post = appManager.GetPostBoxDataById(postbox_oid);
                if (post != null)
                {
                    post.is_hold = is_hold;
                }
            }

            if (action != null)
            {
                action(result);
            }
        }));
    }

    public IEnumerator ApiPostBoxHoldList(long[] hold_postbox_oid, long[] open_postbox_oid, List<ApiPostBoxData> postBoxList, Action<ApiHttpResult> action)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GET_POSTBOX_HOLD_BUNDLE");
        // Two oid arrays are sent, one to hold and one to open. The returned postbox_tbl replaces
        // the whole local list.
        api_param.Add("hold_arr_postbox_oid", hold_postbox_oid);
        api_param.Add("open_arr_postbox_oid", open_postbox_oid);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                appManager.postBoxDataList = result.json["postbox_tbl"].ToObject<List<ApiPostBoxData>>();
            }

            if (action != null)
            {
                action(result);
            }
        }));
    }

    public IEnumerator ApiPostBoxRemove(long postbox_oid, Action<ApiHttpResult> action)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GET_POSTBOX_REMOVE");
        api_param.Add("postbox_oid", postbox_oid);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                // Removes the post locally by oid without reloading the list.
                appManager.RemovePostBoxDataById(postbox_oid);
            }

            if (action != null)
            {
                action(result);
            }
        }));
    }

    public IEnumerator ApiPostBoxRemoveList(long[] arr_postbox_oid, Action<ApiHttpResult> action)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GET_POSTBOX_REMOVE_BUNDLE");
        // The returned postbox_tbl replaces the whole local list, as it does for remove-all.
        api_param.Add("arr_postbox_oid", arr_postbox_oid);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                appManager.postBoxDataList = result.json["postbox_tbl"].ToObject<List<ApiPostBoxData>>();
            }

            if (action != null)
            {
                action(result);
            }
        }));
    }

    public IEnumerator ApiPostBoxRemoveAll(Action<ApiHttpResult> action)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GET_POSTBOX_BATCH_REMOVE");

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                appManager.postBoxDataList = result.json["postbox_tbl"].ToObject<List<ApiPostBoxData>>();
            }

            if (action != null)
            {
                action(result);
            }
        }));
    }
}
