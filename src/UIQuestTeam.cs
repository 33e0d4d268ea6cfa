/*
 * Team selection screen for a quest. Team icons sit side by side in a wrapped, centring scroll
 * view that is mirrored by a page list, and centring a team makes it dataManager.currentBattleTeam
 * and refreshes the stats, cube info and start button. The team index at entry and the
 * IsModifyTeam flag decide whether team settings must be sent to the server. Leaving the layer,
 * going back or starting the quest all pass through OnGNBLayerChange, which commits those settings
 * before the transition goes ahead. Tapping a unit slot opens the team-edit layer and hands it
 * this screen's tracking state.
 */
using UnityEngine;
using System;
using SimpleDic;

public class UIQuestTeam : UIGNBLayer
{
    UISprite btn_start;
    UIScrollView ui_scroll;
    UIWrapContent ui_wrapcontent;
    UICenterOnChild ui_center_child;
    UIPageList ui_pagelist;
    UITeamStatInfo ui_team_stat;
    UITeamCubeInfo ui_team_cube;
    DataManager dataManager;
    ApiManager apiManager;

    /// <summary>
    /// Set when a team's members are edited elsewhere, and cleared only after the server accepts
    /// the settings.
    /// </summary>
    public bool IsModifyTeam{ get; set; }
    /// <summary>
    /// Team index last confirmed with the server. A differing currentBattleTeam means a team switch
    /// is still unsent.
    /// </summary>
    public int LastTeamIndex{ get; set; }
    public float SavePosition{get;set;}

    void Awake()
    {
        dataManager = Singleton<DataManager>.Instance;
        apiManager = Singleton<ApiManager>.Instance;

        InitUI();
        // Taken as the baseline so that centring a different team is later detected as a change.
        LastTeamIndex = Singleton<DataManager>.Instance.currentBattleTeam;

        // Page numbers run from 1 to 7 and wrap around in OnClickPage.
        ui_pagelist.pageMax = 7;
    }

    void Start()
    {

    }
    #region implement UIGNBLayer
    public override void OnGNBLayerInit ()
    {
        UIGlobalNavigation.Instance.ShowGNBTitleKey("title_team_select", GNBTitleType.SubTitle);
        LoadTeamList ();
        SelectedOnCenter ();
    }
    /// <summary>
    /// Sends team settings only when the selected team differs from the baseline or a team was
    /// edited. On success the baseline is moved forward and the flag is cleared. onComplete
    /// receives the outcome either way, and with no change it receives true without a request.
    /// </summary>
    public override void OnGNBLayerChange (Action<bool> onComplete)
    {
        if(LastTeamIndex != Singleton<DataManager>.Instance.currentBattleTeam || IsModifyTeam)
        {
            ApplyApiTeamSetting((is_success)=>{
                if(is_success)
                {
                    IsModifyTeam = false;
                    LastTeamIndex = Singleton<DataManager>.Instance.currentBattleTeam;
                }
                onComplete(is_success);
            });
        }
        else
        {
            onComplete(true);
        }
    }
    /// <summary>
    /// Starts the commit and performs the base back navigation only if the commit succeeded. A
    /// failed commit keeps the user on this screen.
    /// </summary>
    public override UIGNBLayer OnGNBLayerBack ()
    {
        OnGNBLayerChange((onComplete)=>{
            if(onComplete)
            {
                base.OnGNBLayerBack ();
            }
        });
        return null;
    }
    #endregion

    void InitUI()
    {
        Transform trans_root = transform;

        ui_scroll = trans_root.FindChild ("ui_team/ui_scroll").GetComponent<UIScrollView>();
        ui_wrapcontent = trans_root.FindChild ("ui_team/ui_scroll/ui_contents").GetComponent<UIWrapContent>();
        ui_center_child = ui_wrapcontent.GetComponent<UICenterOnChild>();

        ui_team_stat = NGUITools.AddChild(gameObject, UITeamStatInfo.LoadPrefab()).GetComponent<UITeamStatInfo>();
        ui_team_stat.transform.localPosition = new Vector3(0f, 70f);

        ui_team_cube = NGUITools.AddChild(gameObject, UITeamCubeInfo.LoadPrefab()).GetComponent<UITeamCubeInfo>();
        ui_team_cube.SetTeamSlotCount(4);
        ui_team_cube.transform.localPosition = new Vector3(0f, -222f);
        ui_team_cube.gameObject.SetActive(false);

        ui_pagelist = trans_root.FindChild("ui_page_list").GetComponent<UIPageList>();
        ui_pagelist.onClickPage = OnClickPage;

        btn_start = trans_root.FindChild("btn_start").GetComponent<UISprite>();

        FGEventListener.Get(btn_start.gameObject).onClick = OnClickButtonStart;

        FGEventListener.Get(trans_root.FindChild("ui_team/btns/btn_left").gameObject).onClick = OnClickButtonLeft;
        FGEventListener.Get(trans_root.FindChild("ui_team/btns/btn_right").gameObject).onClick = OnClickButtonRight;
    }

    /// <summary>
    /// A SpringPanel left running from an earlier scroll is disabled so it cannot move the panel
    /// away from the jump. OnCenterScrollView is then called directly so the stats show at once for
    /// the current team.
    /// </summary>
    void SelectedOnCenter()
    {
        SpringPanel spring_panel = ui_scroll.GetComponent<SpringPanel>();
        if (spring_panel != null) {
            spring_panel.enabled = false;
        }

        ui_center_child.onCenter = OnCenterScrollView;

        // Expects one child per team in team order, so the child index equals the team index.
        Transform center_team = ui_wrapcontent.transform.GetChild(dataManager.currentBattleTeam);

        if (center_team != null) {
            FGUtil.ScrollOnCenter(ui_scroll, center_team);
            OnCenterScrollView(center_team.gameObject);
        }
    }

    void ClearTeam()
    {
        Transform contents = ui_wrapcontent.transform;
        for(int i = contents.childCount-1; i >=0; i--)
        {
            NGUITools.Destroy(contents.GetChild(i).gameObject);
        }
        contents.DetachChildren();
    }

    void LoadTeamList()
    {
        BattleTeam[] team_list = dataManager.GetBattleTeamList();
        bool is_guest = false;

        // Guest status is judged from the first team's friend character only, and when it applies,
        // every team icon is labelled GUEST.
        if(team_list != null && dataManager.GetUserHelper(team_list[0].GetFriendCharacter().UserUnit.user_oid).status != FriendStatus.Complete)
        {
            is_guest = true;
        }
        if (team_list != null) {
            for(int i = 0; i < team_list.Length; i++)
            {
                BattleTeam team = dataManager.GetBattleTeamIndex(i);
                // Reuses the icons that already exist under the wrap content instead of
                // instantiating them, and renames and repositions each one in team order.
                UITeamSetIcon team_icon = ui_wrapcontent.transform.GetChild(i).GetComponent<UITeamSetIcon>();

                team_icon.name = string.Format("item_{0:00}", i);

                // Icons are spaced one itemSize apart. With an itemSize of 400, team 2 sits at x =
                // 800.
                team_icon.transform.localPosition = new Vector3(i*ui_wrapcontent.itemSize, 0);
                team_icon.transform.localScale = new Vector3(0.95f, 0.95f);
                team_icon.onClickUnitIcon = OnClickTeamUnit;
                team_icon.SetTeamUnit(team);

                if(is_guest)
                {
                    (team_icon.transform.FindChild("ui_friend").GetComponent<UILabel>()).text = "GUEST";
                }
            }
        }
    }

    void SetTeamStats()
    {
        BattleTeam team = dataManager.GetCurrentBattleTeam ();
        ui_team_stat.SetTeamStats(team.ToUserCharacterList());
        ui_team_cube.SetTeamCubeInfo(team.userCharacters);
    }

    /// <summary>
    /// Finds the index of the centred child. The page number is that index plus one. The current
    /// team is changed only when the page actually changes, while stats and the start button are
    /// refreshed on every centring.
    /// </summary>
    void OnCenterScrollView(GameObject centeredObject)
    {
        int selected_index = -1;
        Transform contents = ui_wrapcontent.transform;

        for(int i = 0; i < contents.childCount; i++)
        {
            if(contents.GetChild(i) == centeredObject.transform)
            {
                selected_index = i;
                break;
            }
        }


        int center_num = selected_index + 1;
        if(ui_pagelist.pageNow != center_num)
        {
            ui_pagelist.pageNow = center_num;
            dataManager.currentBattleTeam = selected_index;
        }

        SetTeamStats ();
        StartButtonCheck ();
    }

    void OnClickButtonLeft()
    {
        int page_num = ui_pagelist.pageNow - 1;
        OnClickPage (page_num);
    }

    void OnClickButtonRight()
    {
        int page_num = ui_pagelist.pageNow + 1;
        OnClickPage (page_num);
    }

    /// <summary>
    /// Wraps out-of-range pages with pageMax 7: page 0 becomes 7, and page 8 becomes 1. The left
    /// and right buttons therefore cycle. CenterOn then centres that child, and NGUI reports the
    /// centring through the onCenter handler set in SelectedOnCenter.
    /// </summary>
    void OnClickPage(int page_num)
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);
        if (page_num < 1) {
            page_num = ui_pagelist.pageMax + page_num;
        } else if (ui_pagelist.pageMax < page_num) {
            page_num -= ui_pagelist.pageMax;
        }

        int index = page_num - 1;
        Transform page_team = ui_wrapcontent.transform.GetChild (index);
        ui_center_child.CenterOn (page_team);
    }

    void OnClickTeamUnit(BattleTeam battleTeam, int team_index)
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);
        // Only positions 0 to 2 open the edit layer. Any other index just plays the sound.
        if (team_index < 0 || 3 <= team_index) {
            return;
        }

        UIUnitListTeamSet ui_unitlinst_teamset = UIGlobalNavigation.Instance.GNBLayerLoad (GNBLayerMode.Quest_TeamSelect) as UIUnitListTeamSet;
        ui_unitlinst_teamset.SelectTeamPosition = team_index;
        // Passes the baseline, the modify flag and the scroll position on, so the edit layer can
        // keep track of unsent changes.
        ui_unitlinst_teamset.LastTeamIndex = LastTeamIndex;
        ui_unitlinst_teamset.IsModifyTeam = IsModifyTeam;
        ui_unitlinst_teamset.SavePosition = SavePosition;

    }
    /// <summary>
    /// An API error reports false only after its popup is dismissed. Any other result reports its
    /// isSuccess flag. A null callback is allowed.
    /// </summary>
    void ApplyApiTeamSetting(Action<bool> onSuccess)
    {
        ApiManager apiManager = Singleton<ApiManager>.Instance;
        apiManager.ShowProgress = true;
        StartCoroutine(apiManager.ApiTeamSettingAll(delegate(ApiHttpResult result) {
            apiManager.ShowProgress = false;
            if(result.isApiError)
            {
                apiManager.ShowApiErrorPopup(result, delegate(UIPopupBase popupBase) {
                    if (onSuccess != null) {
                        onSuccess(false);
                    }
                });
                return;
            }

            if (onSuccess != null)
                onSuccess(result.isSuccess);
        }));
    }

    /// <summary>
    /// The first three positions must each hold a character with a nonzero char_id. One empty
    /// position greys the start button and disables its collider so it cannot be tapped.
    /// </summary>
    void StartButtonCheck()
    {
        BattleTeam team = dataManager.GetCurrentBattleTeam ();
        for (int i = 0; i < 3; i++) {
            UserCharacter uc = team.GetUserCharacter (i);
            if (uc == null || uc.char_id == 0) {
                btn_start.color = Color.grey;
                btn_start.GetComponent<BoxCollider2D>().enabled = false;
                return;
            }
        }

        btn_start.color = Color.white;
        btn_start.GetComponent<BoxCollider2D>().enabled = true;
    }
    /// <summary>
    /// Checks run in order: inventory limit, a leader in position 0, known stage data, then enough
    /// energy for the stage's AP cost as returned by NowEventAP. Only then are team settings
    /// committed, and the loading scene opens only if that commit succeeds.
    /// </summary>
    void OnClickButtonStart() {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);
        if (Singleton<AppManager>.Instance.UserInventoryMaxCheck())
        {
            return;
        }

        BattleTeam team = dataManager.GetCurrentBattleTeam();
        UserCharacter leader = team.GetUserCharacter(0);
        if (leader == null || leader.char_id == 0) {
            return;
        }

        ExStageData stageData = dataManager.GetStageDataById(dataManager.SelectedStageId);
        // Worked out before the null check, and left at 0 when the stage is unknown. That path
        // returns with an error popup before the cost is used.
        int ap_cost = stageData != null ? dataManager.NowEventAP(stageData.bc_cost) : 0;
        if (stageData == null) {
            apiManager.ShowApiErrorPopup(-1, dataManager.GetGameText("error_data_msg"), delegate(UIPopupBase popupBase) {
            });
            return;
        }

        if (Singleton<AppManager>.Instance.userInfo.last_energy < ap_cost) {
            apiManager.ShowApiErrorPopup(-1, dataManager.GetGameText("error_action_point_lack"), delegate(UIPopupBase popupBase) {
            });
            return;
        }
        OnGNBLayerChange((is_complete)=>{
            if(is_complete)
            {
                SceneHelper.LoadScene(SceneMode.LoadingUI);
            }
        });
    }

}
