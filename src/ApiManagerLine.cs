/*
 * Handles invite, played-friend and timeline-share requests. Each one hands its parsed values
 * straight to the callback, with defaults when the request fails. The invite request and share
 * request also replace appManager.userInfo from user_tbl. Paging uses the offset and limit the
 * caller passes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class ApiManager : Singleton<ApiManager>
{
    /// <summary>
    /// LINE 친구 초대 리스트를 요청합니다.
    /// </summary>
    public IEnumerator ApiGetLineFriendInviteList(int offset, int limit, Action<ApiHttpResult, List<ApiLineFriendInvite>, ApiLineInviteEventData, List<int>> callback)
    {
        // offset and limit page through the list. The total for paging comes back as
        // list_total_count.
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_LINE_INVITE_FRIEND_LIST");
        api_param.Add("offset", offset);
        api_param.Add("limit", limit);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (ApiHttpResult result) =>
        {
            List<ApiLineFriendInvite> lineFriendData = null;
            ApiLineInviteEventData lineInviteEventData = null;
            // The count list is never null. On success it holds achieve_count, list_total_count
            // and today_invite_count at indexes 0, 1 and 2. On failure it is empty, and the friend
            // list and event data stay null.
            List<int> inviteCount = new List<int>();

            if (result.isSuccess)
            {
                lineFriendData = result.json["pub_friend_tbl"].ToObject<List<ApiLineFriendInvite>>();
                lineInviteEventData = result.json["invite_event_tbl"].ToObject<ApiLineInviteEventData>();
                inviteCount.Add(result.json["achieve_count"].ToObject<int>());
                inviteCount.Add(result.json["list_total_count"].ToObject<int>());
                inviteCount.Add(result.json["today_invite_count"].ToObject<int>());
            }

            if (callback != null)
            {
                callback(result, lineFriendData, lineInviteEventData, inviteCount);
            }
        }));
    }

    /// <summary>
    /// LINE 친구에게 게임 참여를 요청합니다.
    /// </summary>
    public IEnumerator ApiLineFriendRequestGame(string friend_providerkey, Action<ApiHttpResult, int> callback)
    {
        // friend_providerkey identifies the invited friend. todayInviteCount stays 0 unless the
        // request succeeds.
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_LINE_INVITE_FRIEND_REQUEST");
        api_param.Add("friend_providerkey", friend_providerkey);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (ApiHttpResult result) =>
        {
            int todayInviteCount = 0;
            if (result.isSuccess)
            {
                ApiUserInfo userInfoClone = appManager.userInfo.Clone();
                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();

                todayInviteCount = result.json["today_invite_count"].ToObject<int>();
            }

            if (callback != null)
            {
                callback(result, todayInviteCount);
            }
        }));
    }

    /// <summary>
    /// 게임을 플레이한 LINE 친구 리스트를 요청합니다.
    /// </summary>
    public IEnumerator ApiGetLineFriendGamePlayerList(int offset, int limit, Action<ApiHttpResult, List<ApiLineFriendGamePlayer>, int> callback)
    {
        // The player list is null and the total is 0 unless the request succeeds.
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_LINE_PLAYED_FRIEND_LIST");
        api_param.Add("offset", offset);
        api_param.Add("limit", limit);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (ApiHttpResult result) =>
        {
            List<ApiLineFriendGamePlayer> lineFriendData = null;
            int totalCount = 0;
            if (result.isSuccess)
            {
                lineFriendData = result.json["pub_played_friend_tbl"].ToObject<List<ApiLineFriendGamePlayer>>();
                totalCount = result.json["list_total_count"].ToObject<int>();
            }

            if (callback != null)
            {
                callback(result, lineFriendData, totalCount);
            }
        }));
    }

    /// <summary>
    /// LINE 타임라인 공유 요청
    /// </summary>
    public IEnumerator ApiShareTimeLine(EventCode event_code, string _timeLineText, VoidHttpResult callback)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_LINE_SHARE_ON_TIMELINE");
        // account_platform is the platform type's enum name and event_code is the EventCode name,
        // both sent as strings. A success refreshes userInfo and ToDayShareCount.
        api_param.Add("account_platform", (Singleton<NativeManager>.Instance.GetPlatformType()).ToString());
        api_param.Add("event_code", event_code.ToString());
        api_param.Add("dynamic_obj", _timeLineText);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                ApiUserInfo userInfoClone = appManager.userInfo.Clone();
                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();

                appManager.ToDayShareCount = result.json["today_share_count"].ToObject<int>();

            }

            if (callback != null)
            {
                callback(result);
            }
        }));

    }
}
