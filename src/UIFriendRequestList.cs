/*
 * Lists incoming friend requests in a reusable grid and lets the player accept, reject, inspect or
 * reject all of them. GridListSetting fetches friend data, rereads the request list from
 * DataManager and rebuilds the grid, which calls OnMakeReuseCellUnitSlot for each row it needs.
 * Fetch failures and an empty list both leave the layer. Accepting or rejecting one request saves
 * the scroll position first, so the rebuilt grid returns to the same place. userFriendRequestList
 * is shared by the cell builder, the click handlers and the reject-all text, and is replaced after
 * each successful fetch.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIFriendRequestList : UIGNBLayer {

    private Transform trans;
    private List<ApiUserFriend> userFriendRequestList = null;

    private UIGridReuse contents = null;
    private GameObject friendItem = null;

    private Transform btn_sort = null;

    /// <summary>
    /// Scroll progress saved when a request row is opened; 0 means nothing was saved, so
    /// GridListSetting leaves the grid at its default position.
    /// </summary>
    private float save_position = 0f;

    void Awake()
    {
        trans = transform;
        btn_sort = trans.FindChild("btn_sort");

        // The sort button is reused as the reject-all button; it starts hidden and is handed to
        // the navigation title in Start.
        FGEventListener.Get(btn_sort.gameObject).onClick = OnClickAllDenial;
        btn_sort.gameObject.SetActive(false);

        contents = trans.FindChild("ui_list/ui_scroll/contents").GetComponent<UIGridReuse>();

        friendItem = ResourceHelper.LoadPrefab("prefabs/GNBUnit/friendItem");
        userFriendRequestList = Singleton<DataManager>.Instance.GetUserFriendRequestList();
    }

    void Start()
    {
        UIGlobalNavigation.Instance.ShowGNBTitleKey("friend_request_list", GNBTitleType.SubTitle, btn_sort, new Vector3(-90,0));

        GridListSetting();
    }

    private void GridListSetting()
    {
        ApiManager apiManager = Singleton<ApiManager>.Instance;

        apiManager.ShowProgress = true;
        // An HTTP error leaves the layer at once, while an API error leaves only after its popup
        // is closed; only a clean result rereads the list and rebuilds the grid.
        StartCoroutine(apiManager.ApiGetUserFriendList(result =>
        {
            apiManager.ShowProgress = false;

            if (result.isHttpStatusError)
            {
                OnGNBLayerBack();
                return;
            }

            if (result.isApiError)
            {
                apiManager.ShowApiErrorPopup(result, (_PopupBase) =>
                {
                    OnGNBLayerBack();
                });
                return;
            }

            userFriendRequestList = Singleton<DataManager>.Instance.GetUserFriendRequestList();

            // Setting Part ************************************************************
            if (userFriendRequestList.Count > 0)
            {
                // Rows reuse cells, so OnMakeReuseCellUnitSlot must rewrite every visible field
                // each time it fills one.
                contents.InitGrid(userFriendRequestList.Count, OnMakeReuseCellUnitSlot);
                if (save_position != 0)
                {
                    contents.SetProgress(save_position);
                }
            }
            else
            {
                // With no requests left, for example after the last one is accepted or rejected, a
                // message is shown and closing it leaves the layer.
                UIPopupBase popup = UIPopupBase.Push("ui_popup_Ok");
                popup.PopupText = Singleton<DataManager>.Instance.GetGameText("text_request_null");
                popup.PopupTitleKey = "friend_acceptance";
                popup.onPopupMessage = delegate (UIPopupBase popupBase)
                {
                    UIPopupBase.Pop(popupBase);
                    OnGNBLayerBack();
                };
            }
        }));
    }

    /// <summary>
    /// Receives null when the grid needs a new cell, or an existing cell to refill for row index.
    /// Building, slot creation and click wiring happen once per cell; everything below is set again
    /// on each call because the cell may have shown another request before.
    /// </summary>
    private GameObject OnMakeReuseCellUnitSlot(GameObject reuseCell, int index) {

        if (reuseCell == null)
        {
            reuseCell = UnityEngine.Object.Instantiate(friendItem);
            
            var friendSlot = NGUITools.AddChild(reuseCell.transform.FindChild("ui_unit_slot").gameObject,
                                                 ResourceHelper.LoadPrefab("prefabs/Unit/ui_unit_slot"));
            friendSlot.name = "ui_unit_slot";

            UIEventListener.Get(reuseCell).onClick = OnClickItemSlot;

            friendSlot.AddComponent<UIDragScrollView>();
        }

        // 未使用部分非表示
        reuseCell.transform.FindChild("friendpoint").gameObject.SetActive(false);

        UIUnitSlot unitSlot = reuseCell.transform.FindChild("ui_unit_slot/ui_unit_slot").GetComponent<UIUnitSlot>();
        UILabel label = reuseCell.transform.FindChild("rank").GetComponent<UILabel>();
        label.text = userFriendRequestList[index].user_level.ToString();
        
        label = reuseCell.transform.FindChild("nickname").GetComponent<UILabel>();
        label.text = userFriendRequestList[index].nickname;

        label = reuseCell.transform.FindChild("login_time").GetComponent<UILabel>();
        // Elapsed time since last login is shown in its largest unit. For example, 2 days 5 hours
        // shows 2 days, 3 hours 40 minutes shows 3 hours, and 30 seconds shows 1 minute because
        // the clamp lifts 0 to 1.
        TimeSpan apart = Singleton<TimeManager>.Instance.Now - userFriendRequestList[index].last_login_time;

        if (apart.Days > 0)
        {
            label.text = string.Format("[01C7FF]{0}[-][8090A3]{1}[-]",apart.Days, Singleton<DataManager>.Instance.GetGameText("text_day"));
        }
        else if (apart.Hours > 0)
        {
            label.text = string.Format("[01C7FF]{0}[-][8090A3]{1}[-]",apart.Hours, Singleton<DataManager>.Instance.GetGameText("text_hour"));
        }
        else
        {
            label.text = string.Format("[01C7FF]{0}[-][8090A3]{1}[-]",Mathf.Clamp(apart.Minutes, 1, apart.Minutes), Singleton<DataManager>.Instance.GetGameText("text_minute"));
        }

        unitSlot.sortInfoType = UIPopupUnitSort.SortMode;
        // The new badge follows DataManager's unread state for this request; OnClickUnitSlot
        // clears it once the detail popup closes.
        unitSlot.showNewIcon = Singleton<DataManager>.Instance.IsNewFriendRequestData(userFriendRequestList[index].friend_oid);

        unitSlot.onClick = OnClickUnitSlot;

        if (userFriendRequestList[index].userCharacter != null)
        {
            // The character's user_oid is overwritten with the requester's oid, because accepting
            // and rejecting later read the oid from the slot's character.
            userFriendRequestList[index].userCharacter.UserUnit.user_oid = userFriendRequestList[index].friend_oid;
            unitSlot.SetUserCharacter(userFriendRequestList[index].userCharacter);
        }
        else
        {
            // Clears the slot when the request carries no character; OnClickItemSlot ignores taps
            // on such rows.
            unitSlot.SetUserCharacter(null);
        }

        unitSlot.onLongClick = OnClickUnitDetail;

        return reuseCell;
    }

    private void OnClickUnitDetail(UIUnitSlot item)
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
        item.ShowUnitDetail();
    }

    /// <summary>
    /// Tapping a row opens the accept popup: Ok accepts and Custom rejects the request, and both
    /// rebuild the grid on success. The popup is popped right after the call is started, without
    /// waiting for the result.
    /// </summary>
    private void OnClickItemSlot(GameObject go)
    {
        ClickSound();

        UIUnitSlot item = go.transform.FindChild("ui_unit_slot/ui_unit_slot").GetComponent<UIUnitSlot>();
        if (item.userCharacter != null)
        {
            // Saved so the grid rebuilt after accepting or rejecting scrolls back to this
            // position.
            save_position = contents.GetProgress();

            UIPopupBase popup = UIPopupBase.Push("ui_popup_friend_acceptance");
            popup.onPopupMessage = delegate (UIPopupBase popupBase)
            {
                if (popupBase.popupParam.msg == UIPopupMsg.Ok)
                {
                    ApiManager apimanager = Singleton<ApiManager>.Instance;
                    apimanager.ShowProgress = true;

                    StartCoroutine(apimanager.ApiSetFriendAgree(item.userCharacter.UserUnit.user_oid, result =>
                    {
                        apimanager.ShowProgress = false;

                        if (result.isHttpStatusError)
                        {
                            // On an HTTP error the list stays as it was, with no message and no
                            // rebuild.
                            return;
                        }

                        if (result.isApiError)
                        {
                            apimanager.ShowApiErrorPopup(result);
                            return;
                        }

                        if (result.isSuccess)
                        {
                            GridListSetting();
                        }
                    }));
                }
                else if (popupBase.popupParam.msg == UIPopupMsg.Custom)
                {
                    ApiManager apimanager = Singleton<ApiManager>.Instance;
                    apimanager.ShowProgress = true;

                    StartCoroutine(apimanager.ApiSetFriendCancel(item.userCharacter.UserUnit.user_oid, result =>
                    {
                        apimanager.ShowProgress = false;

                        if (result.isHttpStatusError)
                        {
                            return;
                        }

                        if (result.isApiError)
                        {
                            apimanager.ShowApiErrorPopup(result);
                            return;
                        }

                        if (result.isSuccess)
                        {
                            userFriendRequestList = Singleton<DataManager>.Instance.GetUserFriendRequestList();
                            GridListSetting();
                        }
                    }));
                }

                UIPopupBase.Pop(popupBase);
            };
        }
    }

    /// <summary>
    /// Tapping the unit shows its details; closing that popup marks an unread request as read and
    /// hides its badge.
    /// </summary>
    private void OnClickUnitSlot(UIUnitSlot item)
    {
        ClickSound();

        UIPopupUnitDetail popup = (UIPopupUnitDetail)UIPopupBase.Push("ui_popup_unit_detail_small");
        popup.SetButtonType(UIPopupButtonType.Ok);
        popup.userCharacter = item.userCharacter;
        popup.onPopupMessage = delegate (UIPopupBase popupBase)
        {
            if (item.showNewIcon)
            {
                item.showNewIcon = false;
                Singleton<DataManager>.Instance.ReadNewFriendRequestData(item.userCharacter.UserUnit.user_oid);
            }
            UIPopupBase.Pop(popupBase);
        };
    }

    /// <summary>
    /// Rejects every request after confirmation, with the current request count formatted into the
    /// confirmation text. On success the layer is left; no progress indicator or error popup is
    /// shown here.
    /// </summary>
    private void OnClickAllDenial()
    {
        ClickSound();

        UIPopupBase popup = UIPopupBase.Push("ui_popup_OkCancel");
        popup.PopupText = string.Format(Singleton<DataManager>.Instance.GetGameText("text_friend_denial"), userFriendRequestList.Count);
        popup.PopupTitleKey = "all_denial";
        popup.onPopupMessage = delegate (UIPopupBase popupBase)
        {
            if (popupBase.popupParam.msg == UIPopupMsg.Ok)
            {
                StartCoroutine(Singleton<ApiManager>.Instance.ApiSetALLFriendCancel(  result =>
                {
                    if (result.isSuccess)
                    {
                        OnGNBLayerBack();
                    }
                }));
            }
            UIPopupBase.Pop(popupBase);
        };
    }

    private void ClickSound()
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
    }
}
