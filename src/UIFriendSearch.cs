/*
 * Lets the player look up another user by numeric ID and send that user a friend request. Start
 * opens the search popup. A valid ID leads to SearchFriend, which fills a hidden result row from
 * AppManager.userSearchInfo; bad or unmatched input leads to a message that reopens the search.
 * The result row's buttons either search again or confirm and send a request for the user held in
 * userSearchInfo, then leave the layer.
 */
using System;
using UnityEngine;

public class UIFriendSearch : UIGNBLayer {

    private Transform trans = null;

    private GameObject btn_cancel = null;
    private GameObject btn_request = null;

    /// <summary>
    /// Result row built once in Awake and shown only after a successful search; ReSearch hides it
    /// again.
    /// </summary>
    private GameObject frienditem = null;

    private static PopupMessage bnm = null;

    private void Awake()
    {
        trans = transform;
        btn_cancel = trans.FindChild("btn_cancel").gameObject;
        btn_cancel.AddComponent<UIEventTrigger>().onClick.Add(new EventDelegate(ReSearch));

        btn_request = trans.FindChild("btn_request").gameObject;
        btn_request.AddComponent<UIEventTrigger>().onClick.Add(new EventDelegate(RequestButton));

        frienditem = NGUITools.AddChild(trans.gameObject, ResourceHelper.LoadPrefab("prefabs/GNBUnit/friendItem"));
        // Placed near the top of the layer. The added unit slot is renamed so the path
        // "ui_unit_slot/ui_unit_slot" used after a search finds it.
        frienditem.transform.localPosition = new Vector3(0, 255f);

        GameObject friendSlot = NGUITools.AddChild(frienditem.transform.FindChild("ui_unit_slot").gameObject,
                                                   ResourceHelper.LoadPrefab("prefabs/Unit/ui_unit_slot"));
        friendSlot.name = "ui_unit_slot";

        frienditem.SetActive(false);
    }

    void Start()
    {
        UIGlobalNavigation.Instance.ShowGNBTitleKey("friend_search", GNBTitleType.SubTitle);

        SearchID_Popup();
    }

    /// <summary>
    /// The popup shows the player's own ID with group separators. On Ok the entered text decides
    /// the next step, and Cancel leaves the layer. SearchTrue is cleared only when the player
    /// enters their own ID, which reopens this popup after the current one is popped instead of
    /// searching.
    /// </summary>
    private void SearchID_Popup()
    {
        bool SearchTrue = true;
        UIPopupBase searchPopup = UIPopupBase.Push("ui_popup_friend_search");
        searchPopup.transform.FindChild("id").GetComponent<UILabel>().text = string.Format("{0:N0}", Singleton<AppManager>.Instance.userInfo.user_oid);
        searchPopup.onPopupMessage = delegate (UIPopupBase popupBase)
        {
            if (popupBase.popupParam.msg == UIPopupMsg.Ok)
            {
                string searchIdText = searchPopup.transform.FindChild("bg/toucharea/label").GetComponent<UILabel>().text;
                if (searchIdText != null && searchIdText != String.Empty)
                {
                    // Text that is not a number or is too large for an int counts as no match.
                    int searchId;
                    if (!int.TryParse(searchIdText, out searchId))
                    {
                        FriendNoMatchPopup();
                    }
                    else if (searchId == Singleton<AppManager>.Instance.userInfo.user_oid)
                    {
                        // Own ID entered: no search and no message, just a fresh search popup once
                        // this one is popped.
                        SearchTrue = false;
                    }
                    else
                    {
                        SearchFriend(searchId);
                    }
                }
                else
                {
                    FriendNoMatchPopup();
                }
            }
            else if (popupBase.popupParam.msg == UIPopupMsg.Cancel)
            {
                OnGNBLayerBack();
            }
            UIPopupBase.Pop(popupBase);
            if (!SearchTrue)
            {
                SearchID_Popup();
            }
        };
    }

    private void ClickSound()
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
    }

    /// <summary>
    /// IDs below 10000000 are turned away with the no-match message and no request. On success the
    /// result row shows nickname, level, time since last login and the character. An HTTP error
    /// does nothing at all, so no search popup is reopened.
    /// </summary>
    private void SearchFriend(long _friendOid)
    {
        if (_friendOid >= 10000000)
        {
            ApiManager api = Singleton<ApiManager>.Instance;
            StartCoroutine(api.ApiGetUserSearchInfo(_friendOid,
                (result) =>
                {
                    if (result.isHttpStatusError)
                    {
                        return;
                    }

                    if (result.isApiError)
                    {
                        //ID 통신결과에러 표시
                        FriendNoMatchPopup();
                        return;
                    }

                    if (result.isSuccess)
                    {
                        //ID 통신결과표시
                        frienditem.SetActive(true);

                        UILabel label = frienditem.transform.Find("nickname").GetComponent<UILabel>();
                        label.text = Singleton<AppManager>.Instance.userSearchInfo.nickname;

                        label = frienditem.transform.Find("rank").GetComponent<UILabel>();
                        label.text = Singleton<AppManager>.Instance.userSearchInfo.user_level.ToString();

                        label = frienditem.transform.Find("login_time").GetComponent<UILabel>();
                        // Same unit choice as the request list: 1 day 2 hours shows 1 day, and
                        // under a minute shows 1 minute.
                        TimeSpan apart = Singleton<TimeManager>.Instance.Now - Singleton<AppManager>.Instance.userSearchInfo.last_login_time;
                        if (apart.Days > 0)
                        {
                            label.text = String.Format("[01C7FF]{0}[-][8090A3]{1}[-]", apart.Days, Singleton<DataManager>.Instance.GetGameText("text_day"));
                        }
                        else if (apart.Hours > 0)
                        {
                            label.text = String.Format("[01C7FF]{0}[-][8090A3]{1}[-]", apart.Hours, Singleton<DataManager>.Instance.GetGameText("text_hour"));
                        }
                        else
                        {
                            label.text = String.Format("[01C7FF]{0}[-][8090A3]{1}[-]", Mathf.Clamp(apart.Minutes, 1, apart.Minutes), Singleton<DataManager>.Instance.GetGameText("text_minute"));
                        }

                        UIUnitSlot unitSlot = frienditem.transform.FindChild("ui_unit_slot/ui_unit_slot").GetComponent<UIUnitSlot>();
                        unitSlot.SetUserCharacter(Singleton<AppManager>.Instance.userSearchInfo.userCharacter);

                        unitSlot.onClick = OnClickUnitSlot;
                        // Short and long taps both open the same unit detail popup.
                        unitSlot.onLongClick = OnClickUnitSlot;
                    }
                }));

            return;
        }
        else
        {
            FriendNoMatchPopup();
        }           
    }

    /// <summary>
    /// Closing this message always reopens the search popup, so every failed search returns the
    /// player to ID input.
    /// </summary>
    private void FriendNoMatchPopup()
    {
        UIPopupBase popup = UIPopupBase.Push("ui_popup_simplemessage");
        popup.PopupTextKey = "text_friend_id_no_match";
        popup.onPopupMessage = delegate (UIPopupBase popupBase)
        {
            SearchID_Popup();
            UIPopupBase.Pop(popupBase);
        };
    }

    private void ReSearch()
    {
        ClickSound();

        // Hides the previous result before asking for a new ID.
        frienditem.SetActive(false);
        SearchID_Popup();
    }

    private void RequestButton()
    {
        ClickSound();
        UIPopupBase popup = UIPopupBase.Push("ui_popup_friend_request");
        // Shows the player's friendship points with group separators in the confirmation popup.
        popup.transform.FindChild("friendpoint").GetComponent<UILabel>().text = string.Format("{0:N0}", Singleton<AppManager>.Instance.userInfo.friendship_point);
        popup.onPopupMessage = delegate (UIPopupBase popupBase)
        {
            if (popupBase.popupParam.msg == UIPopupMsg.Ok)
            {
                ApiRequestFriend();
            }
            UIPopupBase.Pop(popupBase);
        };
    }

    /// <summary>
    /// Requests the user last stored in userSearchInfo, so it depends on a successful search having
    /// filled that data. On success a message appears and closing it leaves the layer; HTTP errors
    /// are silent and API errors show their popup.
    /// </summary>
    private void ApiRequestFriend()
    {
        Singleton<ApiManager>.Instance.ShowProgress = true;

        StartCoroutine(Singleton<ApiManager>.Instance.ApiSetFriendRequest(Singleton<AppManager>.Instance.userSearchInfo.user_oid,result =>
        {
            Singleton<ApiManager>.Instance.ShowProgress = false;

            if (result.isHttpStatusError)
            {
                return;
            }

            if (result.isApiError)
            {
                Singleton<ApiManager>.Instance.ShowApiErrorPopup(result);
                return;
            }

            if (result.isSuccess)
            {
                UIPopupBase popup = UIPopupBase.Push("ui_popup_simplemessage");
                popup.PopupTextKey = "text_friend_invite_ok";
                popup.onPopupMessage = delegate (UIPopupBase popupBase)
                {
                    OnGNBLayerBack();
                    UIPopupBase.Pop(popupBase);
                };
            }
        }));
    }

    /// <summary>
    /// Shows the found user's character; closing only pops the popup.
    /// </summary>
    private void OnClickUnitSlot(UIUnitSlot item)
    {
        ClickSound();

        UIPopupUnitDetail popup = (UIPopupUnitDetail)UIPopupBase.Push("ui_popup_unit_detail_small");
        popup.SetButtonType(UIPopupButtonType.Ok);
        popup.userCharacter = item.userCharacter;
        popup.onPopupMessage = delegate (UIPopupBase popupBase)
        {
            UIPopupBase.Pop(popupBase);
        };
    }


}
