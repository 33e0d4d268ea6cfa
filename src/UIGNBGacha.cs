/*
 * Drives the gacha (random unit draw) screen: it wires the buttons for the premium, VIP, friend,
 * season, fixed and server-listed event draws, shows each currency balance, and runs a countdown
 * until the next free premium draw. A button press first checks unit inventory space, then opens a
 * cost confirmation popup; confirming sets Gacha_State and calls the matching ApiManager request.
 * A successful request opens the result popup and refreshes balances through InitData.
 * Gacha_State, current_primium_gacha and currnt_multi_friend_gacha carry the chosen type and count
 * from the button handler, through the popup, to the request and result code. Event banners are
 * laid out from appManager.GachaEvent, with pooled prefab instances for the extra event kinds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class UIGNBGacha : UIGNBLayer
{
    /// <summary>
    /// Draw categories. The value is stored in Gacha_State and handed to the result popup.
    /// PopupCashGacha compares against 0 to mean Primium, so Primium must stay the first member.
    /// </summary>
    public enum GachaType
    {
        Primium,
        VIP,
        Season,
        Friend,
        Fixed,
        OutCell
    }

    AppManager appManager;
    DataManager dataManager;

    /// <summary>
    /// Cash price of one premium or event draw. A request for n draws costs 30 * n, except the
    /// 10-draw case, which uses GachaCostPrimium10T.
    /// </summary>
    public const int GachaCostPrimium1T = 30;
    public const int GachaCostPrimium10T = 300;
    public const int GachaCostVIP = 100;
    /// <summary>
    /// Friendship points per friend draw. Dividing the balance by this gives how many draws the
    /// player can afford.
    /// </summary>
    public const int GachaCostFriend = 50;
    /// <summary>
    /// Caps the friend multi-draw count and is also the count sent by every cash multi-draw button.
    /// PopupCashGacha prices a count equal to this value at GachaCostPrimium10T.
    /// </summary>
    public const int MaxFriendGachaCount = 10;


    /// <summary>
    /// Read once by SetEventGachaUI after layout to scroll to the banner whose gacha_kind matches,
    /// ignoring case. It is then cleared so later relayouts do not jump back to it.
    /// </summary>
    public string SelectedGachaKind { get; set; }

    /// <summary>
    /// Type of the draw in progress. Handlers set it just before a request, and ApiEventGacha and
    /// PopupGachaProduction read it, so it must be assigned before any Api* call.
    /// </summary>
    GachaType Gacha_State = GachaType.Friend;

    // cache objects
    UIScrollView ui_list;
    UITable ui_table;
    /// <summary>
    /// Textures destroyed in OnDestroy when the layer goes away.
    /// </summary>
    List<Texture> unloadTextureList = new List<Texture>();

    // 프리미엄 가챠
    UILocaleText primiumGachaLable;
    UILabel timerLabel;
    GameObject primiumTexture;
    GameObject friendTexture;
    GameObject vip_texture;                                                     // VIP 가챠
    UILabel friendpoint;                                                        // 프팬소유개수
    UILabel noti_count;                                                         // 프팬개수
    GameObject ui_event_gacha;                                                  // 이벤트가챠 
    GameObject ui_fixed_gacha;                                                  // 픽업가챠
    UILabel  vip_point;                                                         // VIP포인트           
    UILabel vip_noti_count;                                                     // VIP포인트

    /// <summary>
    /// Friend draws the player can afford, clamped to 0..MaxFriendGachaCount. InitData recomputes
    /// it, and the friend popup uses it for the multi-draw count.
    /// </summary>
    int currnt_multi_friend_gacha;
    /// <summary>
    /// Draw count chosen in PopupCashGacha. The confirm handlers pass it to the premium or event
    /// request.
    /// </summary>
    int current_primium_gacha;
    GameObject event_gacha_prefab;
    /// <summary>
    /// Pool of event banner instances built from event_gacha_prefab. SetEventGachaUI deactivates
    /// them all, then reactivates them in order instead of creating new ones on every relayout.
    /// </summary>
    List<GameObject> reuseObj = new List<GameObject>();
    /// <summary>
    /// How many pool entries the current layout pass has used. It is reset to 0 at the start of
    /// each pass.
    /// </summary>
    int reuseCount;
    /// <summary>
    /// Limits EventGachaInit to one event-list refetch. It goes up only on a successful refetch and
    /// returns to 0 only when an event draw fails with an API error and the player confirms the
    /// error popup.
    /// </summary>
    int refresh_count;
    /// <summary>
    /// Handle of the running FreeGachaCheck. InitData stops it before starting a new one, so only
    /// one countdown updates the labels.
    /// </summary>
    Coroutine timeCheckRoutine;



    void Awake()
    {
        // Caches the managers once; the handlers below read userInfo and game text through them.
        appManager = Singleton<AppManager>.Instance;
        dataManager = Singleton<DataManager>.Instance;

        Transform trans = transform;
        ui_list = trans.FindChild("ui_list").GetComponent<UIScrollView>();
        ui_table = ui_list.GetComponentInChildren<UITable>();
        // From here on, paths are looked up under the table that holds the gacha panels.
        trans = ui_table.transform;

        // 프리미엄 가챠 init
        primiumTexture = trans.FindChild("ui_premium_gacha/ui_texture_item").gameObject;
        UIButton button = trans.FindChild("ui_premium_gacha/btn_single").GetComponent<UIButton>();
        button.onClick.Add(new EventDelegate(OnClickPrimiumGachaOne));
        primiumGachaLable = button.transform.FindChild("Label").GetComponent<UILocaleText>();
        timerLabel = button.transform.FindChild("timer").GetComponent<UILabel>();
        button = trans.FindChild("ui_premium_gacha/btn_multi").GetComponent<UIButton>();
        button.onClick.Add(new EventDelegate(OnClickPrimiumGachaMulti));

        // VIP 가챠 init 
        vip_texture = trans.FindChild("ui_vip_gacha/ui_texture_item").gameObject;
        vip_point = trans.FindChild("ui_vip_gacha/vip_point").GetComponent<UILabel>();
        vip_noti_count = trans.FindChild("ui_vip_gacha/noti_count").GetComponent<UILabel>();
        button = trans.FindChild("ui_vip_gacha/btn_gacha").GetComponent<UIButton>();
        button.onClick.Add(new EventDelegate(OnClickVIPGacha));

        // 프렌드 가챠 init
        friendTexture = trans.FindChild("ui_friend_gacha/ui_texture_item").gameObject;
        button = trans.FindChild("ui_friend_gacha/btn_gacha").GetComponent<UIButton>();
        button.onClick.Add(new EventDelegate(OnClickFriendGacha));
        friendpoint = trans.FindChild("ui_friend_gacha/friendpoint").GetComponent<UILabel>();
        noti_count = friendpoint.transform.FindChild("noti_count").GetComponent<UILabel>();

        ui_event_gacha = trans.FindChild("ui_event_gacha").gameObject;
        button = ui_event_gacha.transform.FindChild("btn_single").GetComponent<UIButton>();
        button.onClick.Add(new EventDelegate(OnClickSeasonGachaOne));
        button = ui_event_gacha.transform.FindChild("btn_multi").GetComponent<UIButton>();
        button.onClick.Add(new EventDelegate(OnClickSeasonGachaMulti));

        ui_fixed_gacha = trans.FindChild("ui_fixed_gacha").gameObject;
        button = ui_fixed_gacha.transform.FindChild("btn_multi").GetComponent<UIButton>();
        button.onClick.Add(new EventDelegate(OnClickFixedGachaMulti));
        event_gacha_prefab = ResourceHelper.LoadPrefab("prefabs/GNBUnit/ui_event_gacha");

        // Sets the premium button label before the countdown's first tick. A zero span shows the
        // free-draw label, and in tutorial mode the single-draw label.
        SetRemainTime(TimeSpan.Zero);
    }

    /// <summary>
    /// Once a second, updates the free-draw countdown until the free premium draw becomes
    /// available. When free_gacha is 1 at the first check, the loop is skipped and the routine ends
    /// at once.
    /// </summary>
    IEnumerator FreeGachaCheck()
    {
        // Waits one frame before the first read of userInfo.
        yield return null;

        bool is_free_gacha = appManager.userInfo.free_gacha == 1;
        while (!is_free_gacha)
        {
            DateTime now = Singleton<TimeManager>.Instance.Now;
            // Remaining time is the stored next-free time minus now, so a positive span means
            // still waiting. For example, a stored time 90 seconds ahead gives 00:01:30.
            System.TimeSpan subTime = appManager.userInfo.last_freegacha_checktime.Subtract(now);

            SetRemainTime(subTime);

            // When the timer reaches zero, the user info is fetched again with the error popup
            // turned off, and it is turned back on in the callback. The fetch is skipped if error
            // popups are already off, which presumably means another silent request is pending.
            if (subTime.TotalSeconds <= 0 && appManager.userInfo.free_gacha != 1)
            {
                is_free_gacha = true;

                ApiManager api = Singleton<ApiManager>.Instance;
                if (api.use_error_popup)
                {
                    api.use_error_popup = false;
                    StartCoroutine(api.ApiGetUserInfo((ApiHttpResult result) =>
                    {
                        api.use_error_popup = true;
                    }));
                }

                // InitData stops timeCheckRoutine, which is this coroutine, and starts a new one.
                // The new one keeps polling until the refreshed userInfo reports the free draw,
                // while this instance ends at its next yield.
                InitData();
            }
            yield return new WaitForSecondsRealtime(1.0f);
        }
        // Reached only when the loop exits on its own; it clears the handle so InitData will not
        // stop a finished routine.
        timeCheckRoutine = null;
    }

    /// <summary>
    /// Shows either the free-draw label or the single-draw label with a countdown, based on the
    /// sign of the span. The tutorial always shows the single-draw label with no timer.
    /// </summary>
    void SetRemainTime(System.TimeSpan time)
    {
        if ( dataManager.IsTutorialMode)
        {
            primiumGachaLable.findKey = "btn_gacha_single";
            timerLabel.gameObject.SetActive(false);
            primiumGachaLable.ApplyLableValue();
            return;
        }

        int Hour = time.Hours;
        int Minu = time.Minutes;
        int Sec = time.Seconds;
        if (time.TotalSeconds <= 0)
        {
            primiumGachaLable.findKey = "text_free_gacha";
            timerLabel.gameObject.SetActive(false);
        }
        else
        {
            primiumGachaLable.findKey = "btn_gacha_single";
            timerLabel.gameObject.SetActive(true);
            // Formats the Hours, Minutes and Seconds components as two digits each, wrapped in
            // color markup, followed by the localized suffix. For example, 1 h 5 min 3 s gives
            // "01:05:03" plus the text.
            timerLabel.text = string.Format("[F6CA0EFF]{0:00}:{1:00}:{2:00}[-]{3}", Hour, Minu, Sec, dataManager.GetGameText("text_free_gacha_time"));
        }
        // Needed after changing findKey so the localized text is looked up again and shown.
        primiumGachaLable.ApplyLableValue();
    }

    //! 타이틀 설정을 위한 Start
    void Start()
    {
        UIGlobalNavigation.Instance.ShowGNBTitleKey("gacha",GNBTitleType.RootTitle);

        // Balances and countdown come first; the event layout then fetches or places banners and
        // scrolls to SelectedGachaKind.
        InitData();
        SetEventGachaUI();

        Singleton<NativeManager>.Instance.ADBrixRetention(ADBrixEvent.VISIT_GACHA);
    }

    public void OnDestroy()
    {
        // Frees each texture in the list so it does not outlive the screen.
        for(int i=0; i< unloadTextureList.Count; i++)
        {
            Destroy(unloadTextureList[i]);
        }
    }

    /// <summary>
    /// Scrolls the list so the first active panel whose event gacha_kind matches, ignoring case, is
    /// centered. is_spring selects the animated scroll. An empty or null kind does nothing.
    /// </summary>
    void SetFocusGachaItem(string gacha_kind, bool is_spring = false)
    {
        if (string.IsNullOrEmpty(gacha_kind)) return;

        UIGachaTexture[] gacha_textures = ui_table.GetComponentsInChildren<UIGachaTexture>();

        // get just active child object
        List<Transform> list = new List<Transform>();
        Transform parent = ui_table.transform;
        for (int i = 0; i < parent.childCount; ++i)
        {
            Transform t = parent.GetChild(i);
            if (t.gameObject.activeInHierarchy)
            {
                list.Add(t);
            }
        }

        // Sorts into vertical layout order before searching, so the first match in on-screen order
        // wins.
        list.Sort(UIGrid.SortVertical);
        for (int index = 1; index < list.Count; index++)
        {
            Transform child = list[index];
            var gacha_texture = child.GetComponent<UIGachaTexture>();
            // Each panel in the table must carry a UIGachaTexture whose GachaEvent is set,
            // otherwise this line throws.
            ApiGachaEvent gacha_event = gacha_texture.GachaEvent;
            if (string.Equals(gacha_event.gacha_kind, gacha_kind, StringComparison.CurrentCultureIgnoreCase))
            {
                if (is_spring)
                {
                    FGUtil.ScrollOnCenterSpring(ui_list, gacha_texture.transform.transform, 8f);
                }
                else
                {
                    FGUtil.ScrollOnCenter(ui_list, gacha_texture.transform.transform);
                }
                break;
            }
        }
    }

    public void SetSelectedGachaKind(string gacha_kind)
    {
        SelectedGachaKind = gacha_kind;
    }

    // event에 따른 이벤트 가챠 초기화
    void SetEventGachaUI()
    {

        if (dataManager.IsTutorialMode)
        {
            ui_table.transform.FindChild("ui_vip_gacha").gameObject.SetActive(false);
            ui_table.transform.FindChild("ui_friend_gacha").gameObject.SetActive(false);
            // Reposition and ResetPosition must follow any change in which panels are active so
            // the scroll view bounds match what is shown.
            ui_table.Reposition();
            ui_list.ResetPosition();
        }
        else
        {
            primiumTexture.SetActive(true);
            friendTexture.SetActive(true);
            vip_texture.SetActive(true);
            // The event and fixed panels start hidden and reappear only if the event list contains
            // their kind.
            ui_event_gacha.SetActive(false);
            ui_fixed_gacha.SetActive(false);
            reuseCount = 0;

            for(int i=0; i< reuseObj.Count; i++)
            {
                // Deactivates every pooled banner first; the loop below reactivates only as many
                // as this pass needs.
                reuseObj[i].SetActive(false);
            }

            if (appManager.GachaEvent != null)
            {
                DateTime now = Singleton<TimeManager>.Instance.Now;
                UIGachaTexture texture;
                for (int i = 0; i < appManager.GachaEvent.Count; i++)
                {
                    ApiGachaEvent gachaEvent = appManager.GachaEvent[i];
                    // If any event is outside its begin/end window, the list is stale. A refetch
                    // is requested and this pass ends without repositioning or focusing. A
                    // successful refetch calls this method again.
                    if (now < gachaEvent.begin_date || gachaEvent.end_date < now)
                    {
                        EventGachaInit();

                        return;
                    }

                    texture = null;
                    // gacha_kind is compared in upper case against the enum names, so the server's
                    // mixed-case kinds match the upper-case GachaKind members.
                    if (gachaEvent.gacha_kind.ToUpper() == GachaKind.BASEPRIMIUMGACHA.ToString())
                    {
                        texture = ui_table.transform.FindChild("ui_premium_gacha").GetComponent<UIGachaTexture>();
                        texture.SetGachaTexture(gachaEvent);
                    }

                    else if (gachaEvent.gacha_kind.ToUpper() == GachaKind.VIPGACHA.ToString())
                    {
                        texture = ui_table.transform.FindChild("ui_vip_gacha").GetComponent<UIGachaTexture>();
                        texture.SetGachaTexture(gachaEvent);
                    }
                    else if (gachaEvent.gacha_kind.ToUpper() == GachaKind.FRIENDGACHA.ToString())
                    {
                        texture = ui_table.transform.FindChild("ui_friend_gacha").GetComponent<UIGachaTexture>();
                        texture.SetGachaTexture(gachaEvent);
                    }
                    else if (gachaEvent.gacha_kind.ToUpper() == GachaKind.EXTRABATMANGACHA.ToString())
                    {
                        ui_event_gacha.SetActive(true);
                        texture = ui_table.transform.FindChild("ui_event_gacha").GetComponent<UIGachaTexture>();
                        texture.SetGachaTexture(gachaEvent);
                    }
                    else if (gachaEvent.gacha_kind.ToUpper() == GachaKind.FIXGRADEGACHA.ToString())
                    {
                        ui_fixed_gacha.SetActive(true);
                        texture = ui_table.transform.FindChild("ui_fixed_gacha").GetComponent<UIGachaTexture>();
                        texture.SetGachaTexture(gachaEvent);
                    }
                    else if (gachaEvent.event_banner_img_array != null)
                    {
                        GameObject prefab;
                        // Reuses the next pooled instance if one exists and creates a new child
                        // otherwise. For example, with 2 pooled and a third banner needed, the
                        // third is added to the pool.
                        if (reuseObj.Count > reuseCount)
                        {
                            prefab = reuseObj[reuseCount];
                            prefab.SetActive(true);
                            prefab.transform.localPosition = Vector3.zero;
                        }
                        else {
                            prefab = NGUITools.AddChild(ui_table.gameObject, event_gacha_prefab);
                            reuseObj.Add(prefab);
                        }
                        reuseCount++;
                        // Names the instance after its kind, which makes it easy to find in the
                        // hierarchy.
                        prefab.name = string.Format("{0}", gachaEvent.gacha_kind);
                        // Assigns onClick rather than adding to it, so reused instances do not
                        // pile up handlers. Both handlers read the kind from the banner's
                        // UIGachaTexture.
                        UIEventListener.Get(prefab.transform.FindChild("btn_single").gameObject).onClick = OnClickEventGacha;
                        UIEventListener.Get(prefab.transform.FindChild("btn_multi").gameObject).onClick = OnClickEventGachaMulti;
                        texture = prefab.GetComponent<UIGachaTexture>();
                        texture.SetGachaTexture(gachaEvent);
                    }

                    if (texture != null)
                    {
                        // Offsets each placed panel by its index in the event list before the
                        // table repositions everything.
                        texture.transform.localPosition = new Vector3(0,-i);
                    }
                }
            }

            ui_table.Reposition();
            ui_list.ResetPosition();

            SetFocusGachaItem(SelectedGachaKind);
            // Cleared so the focus request applies to one layout only.
            SelectedGachaKind = null;
        }
    }

    /// <summary>
    /// Refreshes the VIP and friend point displays and the affordable draw counts, then restarts
    /// the free-draw countdown outside the tutorial. It runs after every successful draw, so
    /// balances stay current.
    /// </summary>
    void InitData()
    {
        // VIP 가챠 데이터 설정
        int point = Mathf.Clamp((int)appManager.userInfo.vip_point, 0, (int)appManager.userInfo.vip_point);
        // Integer division gives whole draws. For example, 250 VIP points at 100 each shows a
        // badge of 2, and a result of 0 hides the badge.
        int count = point / GachaCostVIP;
        vip_noti_count.text = count.ToString();
        vip_noti_count.gameObject.SetActive(count > 0);
        vip_point.text = string.Format("{0:N0}", point);

        // 프렌드 가챠 데이터 설정
        int checkmulti = (int)appManager.userInfo.friendship_point / GachaCostFriend;
        currnt_multi_friend_gacha = Mathf.Clamp(checkmulti, 0, MaxFriendGachaCount);
        friendpoint.text = string.Format("{0:N0}", appManager.userInfo.friendship_point);
        if (checkmulti > 0)
        {
            noti_count.gameObject.SetActive(true);
            noti_count.text = checkmulti.ToString();
        }
        else
        {
            noti_count.gameObject.SetActive(false);
        }

        if ( dataManager.IsTutorialMode ==  false)
        {
            // Stops the previous countdown before starting a new one, so two routines never update
            // the label at once.
            if (timeCheckRoutine != null)
            {
                StopCoroutine(timeCheckRoutine);
            }
            timeCheckRoutine = StartCoroutine(FreeGachaCheck());
        }
    }

    #region 시즌 가챠

    /// <summary>
    /// Single season draw. Passing no event kind makes ApiEventGacha fall back to the fixed season
    /// kind.
    /// </summary>
    void OnClickSeasonGachaOne()
    {
        ClickSound();

        if (IsUnitOverflowInven())
        {
            return;
        }

        PopupCashGacha(GachaType.Season, 1);
    }

    void OnClickSeasonGachaMulti()
    {
        ClickSound();

        if (IsUnitOverflowInven())
        {
            return;
        }

        // Multi-draws use MaxFriendGachaCount, which PopupCashGacha prices at the 10-draw rate.
        PopupCashGacha(GachaType.Season, MaxFriendGachaCount);
    }
    #endregion 시즌 가챠


    #region 픽업 가챠

    /// <summary>
    /// Only a multi-draw exists for the fixed-grade panel. Confirming reaches ApiEventGacha with an
    /// empty kind, so the fixed-grade kind is requested.
    /// </summary>
    void OnClickFixedGachaMulti()
    {
        ClickSound();

        if (IsUnitOverflowInven())
        {
            return;
        }

        PopupCashGacha(GachaType.Fixed, MaxFriendGachaCount);
    }
    #endregion 픽업 가챠

    #region 프리미엄 가챠

    void OnClickPrimiumGachaOne()
    {
        ClickSound();

        if (IsUnitOverflowInven())
        {
            return;
        }

        PopupCashGacha(GachaType.Primium, 1);
    }

    void OnClickPrimiumGachaMulti()
    {
        ClickSound();

        if (IsUnitOverflowInven())
        {
            return;
        }

        PopupCashGacha(GachaType.Primium, MaxFriendGachaCount);
    }

    #endregion 프리미엄 가챠

    #region VIP 가챠
    /// <summary>
    /// VIP draws cost GachaCostVIP points and always request one draw. With too few points, an
    /// information popup opens; otherwise a confirmation popup opens, and Ok sends the request.
    /// </summary>
    void OnClickVIPGacha()
    {
        ClickSound();

        if (IsUnitOverflowInven())
        {
            return;
        }

        int point = (int)appManager.userInfo.vip_point;
        if (point < GachaCostVIP)
        {
            // Reuses the friend-point shortage popup layout, so its titles, text keys and unit
            // labels are swapped to the VIP version.
            UIPopupBase popup = UIPopupBase.Push("ui_popup_friendpoint_low");
            var tr = popup.transform;
            popup.PopupTitleKey = "vip_gacha";
            popup.PopupTextKey = "vip_point_low";
            tr.FindChild("value1").GetComponent<UILabel>().text = string.Format("{0:N0}", GachaCostVIP);
            tr.FindChild("value3").GetComponent<UILabel>().text = string.Format("{0:N0}", point);
            // The unit label under each value is replaced with a points suffix for VIP.
            tr.FindChild("bg/bg_center/info1/FP").GetComponent<UILabel>().text = "P";
            tr.FindChild("bg/bg_center/info3/FP").GetComponent<UILabel>().text = "P";

            popup.onPopupMessage = (UIPopupBase popupBase) =>
            {
                UIPopupBase.Pop(popupBase);
            };
        }
        else
        {
            UIPopupBase popup = UIPopupBase.Push("ui_popup_friendgacha_single");
            var tr = popup.transform;
            popup.PopupTitleKey = "vip_gacha";
            popup.PopupTextKey = "vip_gacha_explanation";
            tr.FindChild("value1").GetComponent<UILabel>().text = string.Format("{0:N0}", GachaCostVIP);
            tr.FindChild("value3").GetComponent<UILabel>().text = string.Format("{0:N0}", point);
            tr.FindChild("bg/bg_center/info1/FP").GetComponent<UILabel>().text = "P";
            tr.FindChild("bg/bg_center/info3/FP").GetComponent<UILabel>().text = "P";
            popup.onPopupMessage = (UIPopupBase popupBase) =>
            {
                UIPopupBase.Pop(popupBase);

                // The request is sent only on Ok. The popup is popped first in either case.
                if (popupBase.popupParam.msg == UIPopupMsg.Ok)
                {
                    Gacha_State = GachaType.VIP;
                    ApiVIPdGacha(1);
                }
            };
        }
    }
    #endregion VIP 가챠

    #region 프렌드 가챠

    void OnClickFriendGacha()
    {
        ClickSound();

        if (IsUnitOverflowInven())
        {
            return;
        }

        // A zero count means fewer than GachaCostFriend points. A shortage popup is built by hand
        // so its cancel button can close it and play the click sound.
        if (currnt_multi_friend_gacha == 0)
        {
            GameObject popup_prefab = UnityEngine.Object.Instantiate(ResourceHelper.LoadPrefab("prefabs/PopupUI/ui_popup_friendpoint_low"));
            popup_prefab.transform.FindChild("value1").GetComponent<UILabel>().text = string.Format("{0:N0}", GachaCostFriend);
            popup_prefab.transform.FindChild("value3").GetComponent<UILabel>().text = string.Format("{0:N0}", appManager.userInfo.friendship_point);
            UIButton btn = popup_prefab.transform.FindChild("btn_cancel").GetComponent<UIButton>();
            UIPopupBase popup = popup_prefab.GetComponent<UIPopupBase>();
            btn.onClick.Add(new EventDelegate(popup.OnPopupCancel));
            btn.onClick.Add(new EventDelegate(ClickSound));

            popup = UIPopupBase.Push(popup_prefab);
            popup.onPopupMessage = (popupBase) =>
            {
                UIPopupBase.Pop(popupBase);
            };
        }
        else
        {
            PopupFriendGacha();
        }
    }

    #endregion 프렌드 가챠

    #region 가챠 Api 호출

    /// <summary>
    /// Single friend draw from the friend popup's Ok button; it checks inventory space again before
    /// the request.
    /// </summary>
    void OnClickFriendGachaSinglePopupBtn()
    {
        if (IsUnitOverflowInven())
        {
            return;
        }

        Gacha_State = GachaType.Friend;
        ApiFriendGacha(1);
    }

    void OnClickFriendGachaMultiPopupBtn()
    {
        Gacha_State = GachaType.Friend;
        // Sends the affordable count computed by InitData, up to 10 draws.
        ApiFriendGacha(currnt_multi_friend_gacha);
    }

    void OnClickPrimiumGachaPopupBtn()
    {
        Gacha_State = GachaType.Primium;
        ApiPrimiumGacha(current_primium_gacha);
    }

    /// <summary>
    /// Season and listed event draws share ApiEventGacha. The event kind, when not empty, replaces
    /// the default season kind.
    /// </summary>
    void OnClickEventGachaPopupBtn(string eventGacha)
    {
        Gacha_State = GachaType.Season;
        ApiEventGacha(current_primium_gacha, eventGacha);
    }

    void OnClickFixedGachaPopupBtn()
    {
        Gacha_State = GachaType.Fixed;
        ApiEventGacha(current_primium_gacha, string.Empty);
    }

    #endregion 가챠 Api 호출

    #region 기간한정 이벤트 가챠

    /// <summary>
    /// Listed-event banner buttons sit one level below the banner root. The banner's UIGachaTexture
    /// supplies the event kind sent to the server.
    /// </summary>
    void OnClickEventGacha(GameObject obj)
    {
        ClickSound();

        if (IsUnitOverflowInven())
        {
            return;
        }


        int count = 1;
        var texture = obj.transform.parent.GetComponent<UIGachaTexture>();
        PopupCashGacha(GachaType.Season, count, texture.GachaEvent.gacha_kind);


    }

    void OnClickEventGachaMulti(GameObject obj)
    {
        ClickSound();


        if (IsUnitOverflowInven())
        {
            return;
        }

        int count = MaxFriendGachaCount;
        var texture = obj.transform.parent.GetComponent<UIGachaTexture>();
        PopupCashGacha(GachaType.Season, count, texture.GachaEvent.gacha_kind);
    }

    #endregion


    #region 구매 팝업 및 결과 팝업

    // 캐쉬 가챠 구매 확인 팝업
    void PopupCashGacha(GachaType gachaType, int gacha_count, string eventGacha ="")
    {
        // Stored so the confirm handlers, which take no count argument, send the same number of
        // draws.
        current_primium_gacha = gacha_count;

        int most_have_cash = (int)appManager.userInfo.cash;
        int cost_cash = 0;

        if (!Singleton<DataManager>.Instance.IsTutorialMode)
        {
            if (gacha_count == MaxFriendGachaCount)
            {
                cost_cash = GachaCostPrimium10T;
            }
            else
            {
                // For example, a single draw costs 30 * 1 = 30 cash.
                cost_cash = GachaCostPrimium1T * gacha_count;
            }
        }

        // Here gachaType == 0 means Primium. free_gacha is 1 when a free draw is ready, so a
        // single premium press skips the popup and goes straight to the request. There, matching
        // free_gacha selects the free endpoint.
        if (!Singleton<DataManager>.Instance.IsTutorialMode && gacha_count == appManager.userInfo.free_gacha && gachaType == 0)
        {
            //free 
            OnClickPrimiumGachaPopupBtn();
            return;
        }

        // The price is wrapped in color markup and inserted into the localized "crystal needed"
        // format string.
        string cost_format = string.Format("[A9FE02]{0}[-]", cost_cash);
        GameObject popup_prefab = UnityEngine.Object.Instantiate(ResourceHelper.LoadPrefab("prefabs/PopupUI/ui_popup_primium"));
        UIPopupBase popup = popup_prefab.GetComponent<UIPopupBase>();

        if (gachaType == GachaType.Season)
        {
            popup.PopupTitleKey = "event_gacha";
        }
        else if (gachaType == GachaType.Primium)
        {
            popup.PopupTitleKey = "primium_gacha";
        }
        else if(gachaType == GachaType.Fixed)
        {
            popup.PopupTitleKey = "event_gacha";
        }

        popup_prefab.transform.FindChild("count").GetComponent<UILabel>().text = string.Format(dataManager.GetGameText("crystal_need_fmt"), cost_format);

        // The balance is compared to the computed cost. In tutorial mode the cost is 0, so this
        // branch is not taken unless the cash balance is negative.
        if (most_have_cash < cost_cash)
        {
            popup_prefab.transform.FindChild("value").GetComponent<UILabel>().text = string.Format("[FE842A]{0:N0}", most_have_cash);
            string popuptext = string.Format("{0}", dataManager.GetGameText("want_charge"));
            popup_prefab.transform.FindChild("text").GetComponent<UILabel>().text = popuptext;

            popup = UIPopupBase.Push(popup_prefab);
            popup.onPopupMessage = (popupBase) =>
            {
                if (popup.popupParam.msg == UIPopupMsg.Ok)
                {
                    // 상점 이동
                    CashCharge();
                }
                UIPopupBase.Pop(popupBase);
            };
        }
        else {

            popup_prefab.transform.FindChild("value").GetComponent<UILabel>().text = string.Format("[FFD700]{0:N0}", most_have_cash);
            string popuptext = string.Format("{0}", dataManager.GetGameText("text_confirm"));
            popup_prefab.transform.FindChild("text").GetComponent<UILabel>().text = popuptext;

            popup = UIPopupBase.Push(popup_prefab);
            popup.onPopupMessage = (popupBase) =>
            {
                if (popup.popupParam.msg == UIPopupMsg.Ok)
                {
                    // Dispatches on the captured type. A Primium confirmation sends
                    // current_primium_gacha, and Season passes the captured event kind.
                    if (gachaType == GachaType.Season)
                    {
                        OnClickEventGachaPopupBtn(eventGacha);
                    }else if (gachaType == GachaType.Primium)
                    {
                        OnClickPrimiumGachaPopupBtn();
                    }else if (gachaType == GachaType.Fixed)
                    {
                        OnClickFixedGachaPopupBtn();
                    }


                }
                UIPopupBase.Pop(popupBase);
            };
        }
    }

    /// <summary>
    /// Opens the friend draw popup for the affordable count. A count of 1 uses the single-draw
    /// layout; higher counts fill in the count, button label and total cost, for example 10 * 50 =
    /// 500. Ok sends one draw and Custom sends the full count.
    /// </summary>
    void PopupFriendGacha()
    {
        int point = (int)appManager.userInfo.friendship_point;
        {
            int cost_fp = GachaCostFriend * currnt_multi_friend_gacha;

            GameObject popup_prefab;
            if(currnt_multi_friend_gacha == 1)
            {
                popup_prefab = ResourceHelper.LoadPrefab("prefabs/PopupUI/ui_popup_friendgacha_single");
            }else
            {
                popup_prefab = ResourceHelper.LoadPrefab("prefabs/PopupUI/ui_popup_friendgacha");
            }

            GameObject popup_instance = UnityEngine.Object.Instantiate(popup_prefab);
            UIPopupBase popupbase = popup_instance.GetComponent<UIPopupBase>();
            popupbase.popupTween = UIPopupTween.None;
            popup_instance.transform.FindChild("value1").GetComponent<UILabel>().text = string.Format("{0:N0}", GachaCostFriend);
            popup_instance.transform.FindChild("value3").GetComponent<UILabel>().text = string.Format("{0:N0}", appManager.userInfo.friendship_point);

            if (currnt_multi_friend_gacha > 1)
            {
                popup_instance.transform.FindChild("count").GetComponent<UILabel>().text = string.Format("{0:N0} {1}", currnt_multi_friend_gacha, dataManager.GetGameText("count"));
                popup_instance.transform.FindChild("btn_multi/Label").GetComponent<UILabel>().text = string.Format("{0:N0} {1}", currnt_multi_friend_gacha, dataManager.GetGameText("count"));
                popup_instance.transform.FindChild("value2").GetComponent<UILabel>().text = string.Format("{0:N0}", GachaCostFriend * currnt_multi_friend_gacha);
            }

            popupbase = UIPopupBase.Push(popup_instance);
            popupbase.onPopupMessage = (popupBase) =>
            {
                UIPopupBase.Pop(popupBase);
                // The popup is popped before dispatch; its stored message still decides which draw
                // runs.
                if (popupbase.popupParam.msg == UIPopupMsg.Ok)
                {
                    OnClickFriendGachaSinglePopupBtn();
                }
                else if (popupbase.popupParam.msg == UIPopupMsg.Custom)
                {
                    OnClickFriendGachaMultiPopupBtn();
                }
            };
        }
    }

    /// <summary>
    /// Sends a season, fixed or listed-event draw. The kind comes from Gacha_State, unless
    /// eventGacha is not empty, in which case it replaces that default. On success it shows the
    /// results and refreshes balances. After a fixed draw it also removes fixed-grade events from
    /// the list and relays the panels.
    /// </summary>
    void ApiEventGacha(int gacha_count, string eventGacha ="")
    {
        string gachaKind = string.Empty;

        switch (Gacha_State)
        {
            case GachaType.Season:
                gachaKind = "ExtraBatManGacha";
                break;

            case GachaType.Fixed:
                gachaKind = "FixGradeGacha";
                break;
        }
        // The default argument "" equals string.Empty, so calls without a kind keep the
        // Gacha_State default.
        if(eventGacha!= string.Empty)
        {
            gachaKind = eventGacha;
        }


        ApiManager apiManager = Singleton<ApiManager>.Instance;
        apiManager.ShowProgress = true;
        StartCoroutine(apiManager.ApiGachaCustum(gachaKind, gacha_count, (ApiHttpResult result, List<UserCharacter> unitList, int vpoint_gacha, int vpoint_retake) =>
        {
            apiManager.ShowProgress = false;

            // HTTP status errors return without any UI change here; the ApiManager is left to
            // report them.
            if (result.isHttpStatusError) return;

            if (result.isApiError)
            {
                apiManager.ShowApiErrorPopup(result, (popupbase) =>
                {
                    if (popupbase.popupParam.msg == UIPopupMsg.Ok)
                    {
                        // An API error may mean the event list changed. The refetch guard is
                        // reset, then the list is fetched and relaid out once more.
                        refresh_count = 0;
                        EventGachaInit();
                    }
                });
            }
            else if (result.isSuccess)
            {
                PopupGachaProduction(unitList, vpoint_gacha, vpoint_retake);

                InitData();

                if (Gacha_State == GachaType.Fixed)
                {
                    if(appManager.GachaEvent !=null)
                    {
                        
                        // Walks backward so RemoveAt does not shift entries that have not been
                        // checked yet.
                        for(int i = appManager.GachaEvent.Count-1; i >= 0; i--)
                        {
                            if (appManager.GachaEvent[i].gacha_kind.ToUpper() == GachaKind.FIXGRADEGACHA.ToString())
                            {
                                appManager.GachaEvent.RemoveAt(i);
                            }
                        }
                    }
                    // Relays the panels so the fixed panel hides once its event is gone from the
                    // list.
                    SetEventGachaUI();
                }
            }
        }));
    }

    /// <summary>
    /// Fetches the event list again and relays the panels, at most once while refresh_count stays
    /// above 0. This stops SetEventGachaUI from looping when an event is still out of date after
    /// the refetch.
    /// </summary>
    void EventGachaInit()
    {
        if(refresh_count > 0)
        {
            return;
        }
        
        ApiManager apiManager = Singleton<ApiManager>.Instance;
        apiManager.ShowProgress = true;
        StartCoroutine(apiManager.ApiEventInfomation(
            (ApiHttpResult result) =>
            {
                apiManager.ShowProgress = false;

                if (result.isHttpStatusError) return;

                if (result.isApiError)
                {
                    apiManager.ShowApiErrorPopup(result, (popupBase) =>
                    {
                    });
                }
                else if (result.isSuccess)
                {
                    // The guard goes up only on success, so a failed fetch leaves later calls free
                    // to try again.
                    refresh_count ++;
                    SetEventGachaUI();
                }
            }));
    }

    /// <summary>
    /// Sends a premium draw on one of three endpoints: the tutorial endpoint, sent with the next
    /// tutorial level, the free endpoint when the count equals free_gacha, or the paid endpoint.
    /// Only the tutorial path retries, calling itself again on an HTTP error or after an API error
    /// popup closes. Each success reports a single or ten-draw retention event depending on the
    /// count.
    /// </summary>
    void ApiPrimiumGacha(int gacha_count)
    {
        ApiManager apiManager = Singleton<ApiManager>.Instance;
        if (Singleton<DataManager>.Instance.IsTutorialMode)
        {
            apiManager.ShowProgress = true;
            StartCoroutine(apiManager.ApiGachaPrimiumTutorial(gacha_count, (int)appManager.userInfo.tutorial_level + 1,
                (List<UserCharacter> unitList, ApiHttpResult result) =>
                {
                    apiManager.ShowProgress = false;

                    if (result.isHttpStatusError)
                    {
                        // Retries straight away with no limit, so the tutorial cannot move on
                        // until the draw succeeds.
                        ApiPrimiumGacha(gacha_count);
                        return;
                    }

                    if (result.isApiError)
                    {
                        apiManager.ShowApiErrorPopup(result, (popupBase) =>
                        {
                            ApiPrimiumGacha(gacha_count);
                        });
                    }
                    else if (result.isSuccess)
                    {
                        PopupGachaProduction(unitList);
                        if(gacha_count == 1)
                        {
                            Singleton<NativeManager>.Instance.ADBrixRetention(ADBrixEvent.GACHA_SINGLE);
                        }
                        else
                        {
                            Singleton<NativeManager>.Instance.ADBrixRetention(ADBrixEvent.GACHA_10);
                        }
                    }
                }));
        }
        else
        {
            // When free_gacha is 1 and one draw was requested, the free endpoint is used; any
            // other count is a paid draw.
            if (appManager.userInfo.free_gacha == gacha_count)
            {
                apiManager.ShowProgress = true;
                StartCoroutine(apiManager.ApiFreeGacha((ApiHttpResult result, List<UserCharacter> unitList, int vpoint_gacha, int vpoint_retake) =>
                {
                    apiManager.ShowProgress = false;

                    if (result.isHttpStatusError) return;

                    if (result.isApiError)
                    {
                        apiManager.ShowApiErrorPopup(result, (popupBase) =>
                        {
                        });
                    }
                    else if (result.isSuccess)
                    {
                        PopupGachaProduction(unitList, vpoint_gacha, vpoint_retake);
                        // Refreshes balances and restarts the countdown so the free label switches
                        // to the timer.
                        InitData();
                        if (gacha_count == 1)
                        {
                            Singleton<NativeManager>.Instance.ADBrixRetention(ADBrixEvent.GACHA_SINGLE);
                        }
                        else
                        {
                            Singleton<NativeManager>.Instance.ADBrixRetention(ADBrixEvent.GACHA_10);
                        }
                    }
                }));
            }
            else
            {
                apiManager.ShowProgress = true;
                StartCoroutine(apiManager.ApiGachaPrimium(gacha_count, (ApiHttpResult result, List<UserCharacter> unitList, int vpoint_gacha, int vpoint_retake) =>
                {
                    apiManager.ShowProgress = false;

                    if (result.isHttpStatusError) return;

                    if (result.isApiError)
                    {
                        apiManager.ShowApiErrorPopup(result, (popupBase) =>
                        {
                        });
                    }
                    else if (result.isSuccess)
                    {
                        PopupGachaProduction(unitList, vpoint_gacha, vpoint_retake);
                        InitData();
                        if (gacha_count == 1)
                        {
                            Singleton<NativeManager>.Instance.ADBrixRetention(ADBrixEvent.GACHA_SINGLE);
                        }
                        else
                        {
                            Singleton<NativeManager>.Instance.ADBrixRetention(ADBrixEvent.GACHA_10);
                        }
                    }
                }));
            }
        }
    }

    /// <summary>
    /// Sends one VIP draw through the custom gacha endpoint with the VIP kind, then shows the
    /// results, refreshes VIP points and reports a VIP retention event.
    /// </summary>
    void ApiVIPdGacha(int gacha_count)
    {
        ApiManager apiManager = Singleton<ApiManager>.Instance;
        apiManager.ShowProgress = true;
        StartCoroutine(apiManager.ApiGachaCustum("VipGacha", gacha_count,
            (ApiHttpResult result, List<UserCharacter> unitList, int vpoint_gacha, int vpoint_retake) =>
            {
                apiManager.ShowProgress = false;

                if (result.isHttpStatusError) return;

                if (result.isApiError)
                {
                    apiManager.ShowApiErrorPopup(result);
                }
                else if (result.isSuccess)
                {
                    PopupGachaProduction(unitList, vpoint_gacha, vpoint_retake);
                    InitData();
                    Singleton<NativeManager>.Instance.ADBrixRetention(ADBrixEvent.GACHA_VIP);
                }
            }));
    }

    /// <summary>
    /// Sends a friend draw for gacha_count draws. On success it refreshes balances before opening
    /// the result popup.
    /// </summary>
    void ApiFriendGacha(int gacha_count)
    {
        ApiManager apiManager = Singleton<ApiManager>.Instance;

        apiManager.ShowProgress = true;
        StartCoroutine(apiManager.ApiGachaFriend(gacha_count,
            (List<UserCharacter> unitList, ApiHttpResult result) =>
            {
                apiManager.ShowProgress = false;

                if (result.isHttpStatusError) return;

                if (result.isApiError)
                {
                    apiManager.ShowApiErrorPopup(result);
                }
                else if (result.isSuccess)
                {
                    InitData();
                    PopupGachaProduction(unitList);
                }
            }));
    }


    // 가챠 결과 팝업
    void PopupGachaProduction(List<UserCharacter> list, int vpoint_gacha = 0, int vpoint_retake = 0)
    {
        UIGlobalNavigation.Instance.ReloadChangeData();

        for (int i = 0; i < list.Count; i++)
        {
            // Runs once per drawn unit, so duplicate units call SetEpisodeData more than once.
            dataManager.SetEpisodeData(list[i].personId);
        }

        //GachaResult 팝업이 뜨면 백버튼을 비활성화한다.
        MainGNBScene.IsBackKeyCheck = false;

        UIPopupGacha popup = (UIPopupGacha)UIPopupBase.Push("ui_popup_gacha");
        popup.popupTween = UIPopupTween.None;
        // Type and Primium are set on the popup along with the unit list and the point values.
        popup.Gacha_Type = Gacha_State;
        popup.SetGachaList(list, vpoint_gacha, vpoint_retake);

        switch (Gacha_State)
        {
            case GachaType.Friend:
                popup.Primium = false;
                break;
            default:
                popup.Primium = true;
                break;
        }

        popup.onPopupMessage = (popupBase) =>
        {
            UIPopupBase.Pop(popupBase);
        };
    }

    #endregion 구매 팝업 및 결과 팝업

    #region 캐쉬 충전 (사용자가 캐쉬 보유량이 가챠 가격보다 적을 때 같시)

    /// <summary>
    /// Opens the crystal shop layer; called when Ok is pressed in the cash shortage popup.
    /// </summary>
    void CashCharge()
    {
        UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Shop_CrystalBuy);
    }

    #endregion 캐쉬 충전


    #region @Button Sound

    //! Button Sound
    void ClickSound()
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
    }
    #endregion 	@Button Sound

    /// <summary>
    /// Returns true and opens a popup when the player holds more units than the inventory maximum.
    /// Reaching the maximum exactly still counts as room. The popup's param picks the next screen:
    /// 1 opens upgrade, 2 opens sell, and anything else opens the shop.
    /// </summary>
    bool IsUnitOverflowInven()
    {
        int haveUnitCount = Singleton<DataManager>.Instance.GetUserCharacterList().Count;
        int maxCount = (int)Singleton<AppManager>.Instance.userInfo.unit_inventory_max;
        if(haveUnitCount <= maxCount)
        {
            return false;
        }

        string popupText = Singleton<DataManager>.Instance.GetGameText("unit_overflow_msg");
        if(popupText != null)
        {
            // The message is formatted with the excess. For example, 105 units with a maximum of
            // 100 inserts 5. A missing text entry leaves the popup text null.
            popupText = "[i]" + string.Format(popupText, haveUnitCount - maxCount);
        }

        UIPopupBase popup = UIPopupBase.Push("ui_popup_unit_overflow");
        popup.PopupText = popupText;
        popup.onPopupMessage = (popupBase) =>
        {
            UIPopupBase.Pop(popupBase);
            switch (popupBase.popupParam.param)
            {
                case 1:
                    UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Unit_UpgradeList);
                    break;
                case 2:
                    UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Unit_Sell);
                    break;
                default:
                    UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.GNB_Shop);
                    break;
            }
        };

        return true;
    }
}
