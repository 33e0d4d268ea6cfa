/*
 * Handles friend and assistant list requests. Full reloads split friend_tbl by status into the
 * completed-friend list and the pending-request list held by DataManager, and entries with any
 * other status are not stored. Agreeing patches DataManager locally. Cancel and batch cancel
 * reload both lists from the table the server returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public partial class ApiManager : Singleton<ApiManager>
{
    /// <summary>
    /// 친구 목록 (신청중 및 신청 받은 목록 포함)
    /// </summary>
    public IEnumerator ApiGetUserFriendList(Action<ApiHttpResult> action)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GET_FRIEND_LIST");

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                bool isLineFriendSync = false;
                int oldLineFriendCount = 0;
                int oldLineFriendRequestCount = 0;

                NativeManager nativeManager = Singleton<NativeManager>.Instance;
                if (SyncResult.is_sync_friend == true)
                {
                    isLineFriendSync = true;
                    List<ApiUserFriend> oldFriendList = dataManager.GetUserFriendList();
                    if(oldFriendList != null)
                    {
                        oldLineFriendCount = oldFriendList.Count;
                        oldLineFriendRequestCount = oldFriendList.FindAll(a => a.is_line_friend == true).Count;
                    }
                }

                // The friend sync flag is cleared once the list is reloaded.
                SyncResult.is_sync_friend = false;

                // friend_tbl is split by status: Complete entries become the friend list, Request
                // entries become the request list, and other statuses are dropped.
                List<ApiUserFriend> totUserFriend = result.json["friend_tbl"].ToObject<List<ApiUserFriend>>();
                dataManager.SetUserFriendList(totUserFriend.Where(a => a.status == FriendStatus.Complete).ToList());
                dataManager.SetUserFriendRequestList(totUserFriend.Where(a => a.status == FriendStatus.Request).ToList());
            }

            if (action != null)
            {
                action(result);
            }
        }));
    }

    /// <summary>
    /// 나의 스페셜 서포터 목록
    /// </summary>
    public IEnumerator ApiGetUserHelperList(VoidHttpResult callback)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GET_ASSISTANT_LIST");

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                // OrderByDescending on the Complete test puts completed assistants first. The sort
                // is stable, so server order holds inside each group.
                List<ApiUserFriend> userHelperList = result.json["assistant_tbl"].ToObject<List<ApiUserFriend>>()
                                                    .OrderByDescending(a => a.status == FriendStatus.Complete).ToList();
                dataManager.SetUserHelperList(userHelperList);
            }

            if (callback != null)
            {
                callback(result);
            }
        }));
    }


    /// <summary>
    /// 친구 신청을 왕복으로 서버에 알려줍니다.
    /// </summary>
    public IEnumerator ApiSetFriendRequest(long friendOid, VoidHttpResult callback)
    {
        // Only notifies the server; no local list changes.
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_SET_FRIEND_REQUEST");
        api_param.Add("friend_oid", friendOid);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
            }

            if (callback != null)
            {
                callback(result);
            }
        }));
    }

    /// <summary>
    /// 친구 신청을 수락합니다. (서버에 알림)
    /// </summary>
    public IEnumerator ApiSetFriendAgree(long friendOid, VoidHttpResult callback)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_SET_FRIEND_AGREE");
        api_param.Add("friend_oid", friendOid);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                int oldLineFriendCount = 0;
                int oldLineFriendRequestCount = 0;

                List<ApiUserFriend> oldFriendList = dataManager.GetUserFriendList();
                if (oldFriendList != null)
                {
                    oldLineFriendCount = oldFriendList.Count;
                    oldLineFriendRequestCount = oldFriendList.FindAll(a => a.is_line_friend == true).Count;
                }

                // The agreement is applied locally through SetFriendRequestAgree, without
                // reloading the lists.
                dataManager.SetFriendRequestAgree(friendOid);
            }

            if (callback != null)
            {
                callback(result);
            }
        }));
    }

    /// <summary>
    /// 친구 신청 / 수락 한 건을 취소 합니다.
    /// </summary>
    public IEnumerator ApiSetFriendCancel(long friendOid, VoidHttpResult callback)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_SET_FRIEND_CANCEL");
        api_param.Add("friend_oid", friendOid);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                int oldLineFriendCount = 0;
                int oldLineFriendRequestCount = 0;

                List<ApiUserFriend> oldFriendList = dataManager.GetUserFriendList();
                if (oldFriendList != null)
                {
                    oldLineFriendCount = oldFriendList.Count;
                    oldLineFriendRequestCount = oldFriendList.FindAll(a => a.is_line_friend == true).Count;
                }

                // DeleteNewFriendData and DeleteNewFriendRequestData run for the friend oid. Both
                // lists are then rebuilt from the returned friend_tbl.
                dataManager.DeleteNewFriendData(friendOid);
                dataManager.DeleteNewFriendRequestData(friendOid);

                List<ApiUserFriend> totUserFriend = result.json["friend_tbl"].ToObject<List<ApiUserFriend>>();
                dataManager.SetUserFriendList(totUserFriend.Where(a => a.status == FriendStatus.Complete).ToList());
                dataManager.SetUserFriendRequestList(totUserFriend.Where(a => a.status == FriendStatus.Request).ToList());
            }

            if (callback != null)
            {
                callback(result);
            }
        }));
    }

    /// <summary>
    /// 친구 신청 / 수락을 모두 취소 합니다.
    /// </summary>
    public IEnumerator ApiSetALLFriendCancel(VoidHttpResult callback)
    {
        // Sends no friend oid. Both lists are rebuilt from the returned table, using the same
        // status split as the full reload.
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_SET_FRIEND_BATCH_CANCEL");

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                List<ApiUserFriend> totUserFriend = result.json["friend_tbl"].ToObject<List<ApiUserFriend>>();
                dataManager.SetUserFriendList(totUserFriend.Where(a => a.status == FriendStatus.Complete).ToList());
                dataManager.SetUserFriendRequestList(totUserFriend.Where(a => a.status == FriendStatus.Request).ToList());
            }

            if (callback != null)
            {
                callback(result);
            }
        }));
    }
}
