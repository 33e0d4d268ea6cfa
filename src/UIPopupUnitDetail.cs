/*
 * Shows one character's details in a popup with three layouts chosen by myType: default, small and
 * friend. myType must be set before OnAwake, because OnAwake reads it to decide which buttons and
 * panels to look up and wire. Assigning userCharacter runs ApplyData, so OnAwake must already have
 * cached the slot, the gauge and the transforms. ApplyData fills the slot, gauge, names, team and
 * skills, and then each layout adds its own parts: the lock, the model, the cube and the luck
 * effects for default; the friend gauge and reward for friend; the dual active panel for small.
 * The lock toggle changes only the local is_unit_lock, and OnClickClose sends it to the server
 * when it differs from the stored hold flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SampleClassLibrary;
using System;
using Holoville.HOTween;
using System.Text;

//----------------------------------------------------------------------------------------
///<summary>	UI Popup - Unit Detail
/// 
///		-Legacy
///		keywords : UIPopupUnitDetail
///</summary>
//----------------------------------------------------------------------------------------
public class UIPopupUnitDetail : UIPopupBase
{
    public UIPopupUnitDetail()
    {

    }

    /// <summary>
    /// Selects the layout. OnAwake, ApplyData, SetButtonType, OnClickClose and SetTeamName all
    /// branch on this value.
    /// </summary>
    public enum PopupDetailType
    {
        TypeDefault,
        TypeSmall,
        TypeFriend,
    }
    /// <summary>
    /// Read once in OnAwake to wire buttons, so changing it after Awake leaves the wiring of the
    /// old layout in place.
    /// </summary>
    public PopupDetailType myType = PopupDetailType.TypeDefault;//used from code
    Transform transRoot = null;
    Transform transContent = null;
    /// <summary>
    /// Root of the model area. OnAwake hooks its ui_ground child for taps, and SetSDUnit shows or
    /// hides the whole root.
    /// </summary>
    Transform transSDUnitRoot = null;
    /// <summary>
    /// Anchor the loaded model is parented to. SDUnitAssetSetting moves the model so that its
    /// bottom point lands on this transform's position.
    /// </summary>
    Transform transSDUnitObject = null;

    /// <summary>
    /// Holds the aura instance most recently added under the unit image. SetUnitImage clears the
    /// image's children before adding a new one.
    /// </summary>
    GameObject effectAaura = null;//is prefab
    GameObject effFrism = null;//is prefab
    /// <summary>
    /// Panel listing the timing-shot skills. It is looked up only in the default layout and stays
    /// null in the others, so SetUnitAttackType skips filling its text there.
    /// </summary>
    GameObject ui_timing_shot = null;
    UISprite ui_atk_type = null;
    GameObject timing_Icon = null;

    [SerializeField]
    Animator animatorSDUnit = null;

    //////////////////////////////////////////////////////////////////////
    //	Local values
    //////////////////////////////////////////////////////////////////////
    bool dualActive = false;
    /// <summary>
    /// Lock state the user sees and toggles. It starts from UserUnit.ishold in ApplyData and is
    /// sent to the server in OnClickClose only if it differs from that flag.
    /// </summary>
    bool is_unit_lock = false;
    /// <summary>
    /// Cleared when a tap starts the Victory animation and set again by PlaySDUnitAnimator when it
    /// ends, so taps during playback are ignored.
    /// </summary>
    bool is_sdunit_idle = true;
    /// <summary>
    /// Must be set before userCharacter is assigned, because ApplyData reads it once to decide
    /// whether to show the episode and novel buttons.
    /// </summary>
    bool check_episodebtn = false;
    public bool CHECK_EPISODE_BTN
    {
        get { return check_episodebtn; }
        set { check_episodebtn = value; }
    }
    [SerializeField]
    public bool ShowBtnLock
    {
        // Applies only to characters whose job is not None. ui_unlock is found only in the default
        // layout, so this setter relies on that layout.
        set
        {
            if (userCharacterData.job != CharacterJob.None)
                ui_unlock.gameObject.SetActive(value);
        }
    }

    UIUnitSlot ui_unit_slot = null;
    UISprite ui_unlock = null;
    UISprite cube = null;
    UISprite cube_arrow = null;
    Transform ui_cube_info = null;
    /// <summary>
    /// Open state of the cube info panel. OnClickCubeBtn flips it and uses it to set the arrow's
    /// flip and the panel's visibility.
    /// </summary>
    bool show_cube_info = false;

    [SerializeField]
    UserCharacter userCharacterData = null;
    /// <summary>
    /// The setter redraws the whole popup through ApplyData. That makes the order of calls matter:
    /// OnAwake first, then myType-dependent flags such as CHECK_EPISODE_BTN, then this property.
    /// </summary>
    public UserCharacter userCharacter
    {
        get { return userCharacterData; }
        set
        {
            userCharacterData = value;

            ApplyData();
        }
    }

    UIMainStatGage statGage = null;

    DataManager dataManager = null;

    /// <summary>
    /// Caches transforms and widgets by child path, then wires click handlers per layout. Small
    /// gets select and close. Friend gets favorites, back and delete-friend. Default gets timing
    /// shot, lock, model tap, zoom, close and the cube UI. A missing child path here fails with a
    /// null reference.
    /// </summary>
    protected override void OnAwake()
    {
        dataManager = DataManager.Instance;

        transRoot = transform;

        transContent = transRoot.FindChild("ui_content");
        transSDUnitRoot = transRoot.FindChild("ui_sd_unit");
        transSDUnitObject = transRoot.FindChild("ui_sd_unit/sd_unit");

        // The slot is created under ui_stats at a fixed local offset. ApplyData and several
        // helpers later read the character back through ui_unit_slot.userCharacter.
        ui_unit_slot = UIUnitSlot.AddUnitSlot(transContent.FindChild("ui_stats"));
        ui_unit_slot.transform.localPosition = new Vector3(-220f, -75f);

        statGage = transContent.transform.FindChild("ui_stat_gage").GetComponent<UIMainStatGage>();

        ui_atk_type = transContent.FindChild("ui_stats/ui_atk_type").GetComponent<UISprite>();
        timing_Icon = ui_atk_type.transform.FindChild("timing_shot").gameObject;

        if (myType == PopupDetailType.TypeSmall)
        {
            UIEventListener.Get(transRoot.FindChild("btn_select").gameObject).onClick = OnClickSelect;
            UIEventListener.Get(transRoot.FindChild("btn_close").gameObject).onClick = OnClickClose;
        }
        else if (myType == PopupDetailType.TypeFriend)
        {
            UIEventListener.Get(transRoot.FindChild("btn_select").gameObject).onClick = MyFavorites;
            UIEventListener.Get(transRoot.FindChild("btn_back").gameObject).onClick = OnClickClose;
            UIEventListener.Get(transRoot.FindChild("btn_close").gameObject).onClick = DeleteFriend;
        }
        else
        {
            // The timing-shot panel and the effect object start hidden. The timing icon and
            // SetUnitImage show them later when the character needs them.
            ui_timing_shot = transContent.FindChild("ui_timing_shot").gameObject;
            ui_timing_shot.SetActive(false);

            UIEventListener.Get(timing_Icon).onClick = OnClickTimingShotIcon;

            effFrism = transContent.FindChild("ef_main_frism").gameObject;
            effFrism.SetActive(false);

            // The lock button starts hidden and becomes visible only through the ShowBtnLock
            // setter.
            ui_unlock = transRoot.FindChild("btn_lock").GetComponent<UISprite>();
            UIEventListener.Get(ui_unlock.gameObject).onClick = OnClickUnLock;
            ui_unlock.gameObject.SetActive(false);

            UIEventListener.Get(transSDUnitRoot.FindChild("ui_ground").gameObject).onClick = OnClickSDUnit;
            UIEventListener.Get(transRoot.FindChild("btn_zoom").gameObject).onClick = OnClickZoom;

            UIEventListener.Get(transRoot.FindChild("btn_close").gameObject).onClick = OnClickClose;

            InitCubeUI();
        }
    }

    /// <summary>
    /// Looks up the cube icon, its arrow and the info panel, and starts the panel closed. ApplyData
    /// decides later whether the cube icon is shown at all.
    /// </summary>
    private void InitCubeUI()
    {
        cube = transRoot.FindChild("cube").GetComponent<UISprite>();
        cube_arrow = cube.transform.FindChild("cube_arrow").GetComponent<UISprite>();
        ui_cube_info = transRoot.FindChild("ui_cube_info");
        ui_cube_info.gameObject.SetActive(false);
    }

    protected override void OnStart()
    {

    }

    /// <summary>
    /// Places the buttons for the small layout only and ignores other layouts. None hides both
    /// buttons. Ok hides select and centres close at x 0. Any other type shows both, with select at
    /// x 110 and close at x -110, on the same y of -358.
    /// </summary>
    public override void SetButtonType(UIPopupButtonType type)
    {
        if (myType != PopupDetailType.TypeSmall)
            return;

        Transform tranform_btnOk = transRoot.FindChild("btn_select");
        Transform tranform_btnCancel = transRoot.FindChild("btn_close");

        if (type == UIPopupButtonType.None)
        {
            tranform_btnOk.gameObject.SetActive(false);
            tranform_btnCancel.gameObject.SetActive(false);
        }
        else if (type == UIPopupButtonType.Ok)
        {
            tranform_btnOk.gameObject.SetActive(false);
            tranform_btnCancel.gameObject.SetActive(true);
            tranform_btnCancel.localPosition = new Vector3(0, -358);
        }
        else
        {
            tranform_btnOk.gameObject.SetActive(true);
            tranform_btnCancel.gameObject.SetActive(true);

            tranform_btnOk.localPosition = new Vector3(110, -358);
            tranform_btnCancel.localPosition = new Vector3(-110, -358);
        }
    }

    /// <summary>
    /// Rebuilds every visible field from userCharacterData. Order matters: the slot is set first
    /// because later steps read the character back through ui_unit_slot. dualActive is reset before
    /// the active skill is drawn so its header reads as normal active. Layout-specific parts come
    /// last.
    /// </summary>
    void ApplyData()
    {
        ui_unit_slot.SetUserCharacter(userCharacterData);

        if (myType == PopupDetailType.TypeDefault)
        {
            SetUnitCubeOptionInfo();

            // Cube UI exists only in the default layout. If the character cannot take a cube the
            // icon is hidden. If it can, the icon is shown, with its sprite turned off when no
            // cube skill is attached.
            if(ui_unit_slot.userCharacter.IsCubeAttachable)
            {
                cube.gameObject.SetActive(true);

                FGEventListener.Get(cube.transform.FindChild("btn").gameObject).onClick = OnClickCubeBtn;

                if (userCharacterData.skillCube != 0 && userCharacterData.CubeSkillData != null)
                {
                    cube.spriteName = SpriteNameHelper.GetCubeIconName(userCharacterData.CubeSkillData.CubeElement);
                    cube.enabled = true;
                }
                else
                {
                    cube.enabled = false;
                }
            }
            else
            {
                cube.gameObject.SetActive(false);
            }
        }

        // Boost characters show their stats through the boost stat table looked up by char_id. All
        // other types pass the character to the gauge directly.
        if(userCharacter.char_type == CharacterType.Boost)
        {
            ExBoostStatData boostStatData = dataManager.GetBoostStatDataByCharacterId(userCharacter.char_id);
            statGage.SetBoostUnitShowAddValue(userCharacter, boostStatData);
        }
        else
        {
            statGage.SetUserCharacter(userCharacterData);
        }

        statGage.IsVisibleGageMax = true;

        if (userCharacterData != null)
        {
            // Passes the unit's uid to the data manager when the popup is opened with a character.
            dataManager.ReadNewUnitData(userCharacter.uid);

            if (myType == PopupDetailType.TypeDefault)
            {
                if (userCharacterData.UserUnit != null)
                {
                    // Initialises the local lock state and the lock sprite from the server's hold
                    // flag. Units without a UserUnit keep the previous is_unit_lock.
                    SetUnitLock(userCharacterData.UserUnit.ishold);
                }

                SetUnitName(userCharacterData.Name);
                SetUnitImage();

                SetSDUnit();
            }

            SetJobName(userCharacterData.job);

            ExTeamData teamData = dataManager.GetTeamDataById(userCharacterData.teamId);

            if (teamData != null)
            {
                SetTeamName(teamData.Name);

                // Team ids 99 and 98 get no emblem and their texture is cleared. Every other team
                // loads an emblem by id.
                if (teamData.id != 99 && teamData.id != 98)
                    SetTeamIcon(teamData.id);
                else
                    transContent.FindChild("ui_team/team_icon").GetComponent<UITexture>().mainTexture = null;

                // The episode button appears when the team has a novel entry and the character's
                // person has at least one episode. The novel button appears as well when any of
                // those episodes has is_open_nobel set, and the loop stops at the first match.
                // Nothing here hides the buttons when the conditions fail.
                if(check_episodebtn)
                {
                    ExportNovelTeam EP_team = dataManager.GetNovelTeamById(teamData.id);

                    //마이스토리 보유 여부
                    if (EP_team != null)
                    {
                        List<ApiEpisodeData> unitStoryList = dataManager.GetEpisodeListByPersonID(userCharacterData.personId);
                        //에피소드(스토리) 보유 여부
                        if (unitStoryList.Count > 0)
                        {
                            GameObject storyBtnObj = transRoot.FindChild("btn_episode").gameObject;
                            storyBtnObj.SetActive(true);
                            UIEventListener.Get(storyBtnObj).onClick = OnClickEpisode;
                            for (int i = 0; i < unitStoryList.Count; i++)
                            {
                                if (unitStoryList[i].is_open_nobel)
                                {
                                    storyBtnObj = transRoot.FindChild("btn_novel").gameObject;
                                    storyBtnObj.SetActive(true);
                                    UIEventListener.Get(storyBtnObj).onClick = OnClickNovel;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Without team data, the team header shows the localized text_unit_desc key and
                // the team name label shows the character's Info text.
                UILocaleText text_desc = transContent.FindChild("ui_team/text").GetComponent<UILocaleText>();
                text_desc.findKey = "text_unit_desc";
                text_desc.ApplyLableValue();

                SetTeamName(userCharacterData.Info);
            }

            SetUnitAttackType(userCharacterData.attackType);
            SetUnitMaxLevel(userCharacterData.GetMaxLevelFinal());
        }

        if (myType == PopupDetailType.TypeDefault)
        {
            SetUnitLuckyIcon();
            SetUnitIndex();
            SetCVName();
            SetUnitDualActiveBtn();
        }
        else
        {
            SetUnitCubeSkill();
        }

        SetUnitAbilitySkill();

        // Reset before drawing so SetUnitActiveSkill uses the normal active header.
        // OnClickDualActive later toggles this field and redraws the same ui_active panel.
        dualActive = false;
        SetUnitActiveSkill(transContent.FindChild("ui_active"), userCharacterData.skillActive);
        SetUnitUltimateSkill();

        if (myType == PopupDetailType.TypeFriend)
        {
            // The friend layout shows the owner's oid, nickname, favorite state, friendship gauge
            // and friendship reward. It reads UserUnit and the friend entry without null checks,
            // so the character must come from a friend's unit.
            SetUnitDualActiveBtn();

            //ID, 이름
            UILabel label_Desc = transRoot.FindChild("ui_top/id").GetComponent<UILabel>();
            // N0 adds group separators and no decimals under the current culture. For example
            // 1234567 becomes "1,234,567".
            label_Desc.text = string.Format("{0:N0}", userCharacterData.UserUnit.user_oid);

            ApiUserFriend userFriend = dataManager.GetUserFriend(userCharacterData.UserUnit.user_oid);

            label_Desc = transRoot.FindChild("ui_top/name").GetComponent<UILabel>();
            label_Desc.text = userFriend.nickname;

            //좋아요
            UILabel label_Parts = transRoot.FindChild("btn_select/Label").GetComponent<UILabel>();
            
            // The button label shows the action a press will take: cancel when the friend is
            // already a favorite, add otherwise.
            if (dataManager.GetNewFriendData(ui_unit_slot.userCharacter.UserUnit.user_oid).MyFavorites)
            {
                //좋아요 해제
                label_Parts.text = dataManager.GetGameText("my_favorites_cancel");
            }
            else
            {
                //좋아요 등록
                label_Parts.text = dataManager.GetGameText("my_favorites");
            }
            
            //친밀도 게이지
            UIProgressBar progress_friendPoint = transRoot.FindChild("ui_bottom/friendpoint").GetComponent<UIProgressBar>();
            // Points are divided by 100 to fill the progress bar, so 45 points fill 0.45 of it and
            // 100 points fill all of it.
            progress_friendPoint.value = userFriend.rspoint / 100f;

            UISprite sp_reward = transRoot.FindChild("ui_bottom/reward").GetComponent<UISprite>();
            UILabel label_count = sp_reward.transform.FindChild("count").GetComponent<UILabel>();
            // The reward oid is first matched against reward types. Crystal, gold, friend point
            // and AP each get a fixed icon and an "x{value}" count.
            switch((RewardType)userFriend.rspoint_reward_oid)
            {
                case RewardType.CRYSTAL:
                    sp_reward.spriteName = "icon_crystal";
                    sp_reward.MakePixelPerfect();
                    label_count.text = string.Format("x{0}", userFriend.rspoint_reward_value);
                    break;
                case RewardType.GOLD:
                    sp_reward.spriteName = "icon_gold_l";
                    sp_reward.MakePixelPerfect();
                    label_count.text = string.Format("x{0}", userFriend.rspoint_reward_value);
                    break;
                case RewardType.FRIENDPOINT:
                    sp_reward.spriteName = "icon_f-point";
                    sp_reward.MakePixelPerfect();
                    label_count.text = string.Format("x{0}", userFriend.rspoint_reward_value);
                    break;
                case RewardType.AP:
                    sp_reward.spriteName = "icon_ap";
                    sp_reward.MakePixelPerfect();
                    label_count.text = string.Format("x{0}", userFriend.rspoint_reward_value);
                    break;
                default:
                    // For unit tag rewards, the second and third decimal digits of the oid are
                    // read as two grades. For oid 9350 these are 3 and 5, which gives a range tag
                    // from 3 to 5. If either digit is 0, a single-grade tag of the other digit is
                    // used: 9030 gives a single tag of grade 3.
                    if (Singleton<AppManager>.Instance.IsUnitTag(userFriend.rspoint_reward_oid))
                    {
                        int unitTagGrade1 = int.Parse(userFriend.rspoint_reward_oid.ToString().Substring(1, 1));
                        int unitTagGrade2 = int.Parse(userFriend.rspoint_reward_oid.ToString().Substring(2, 1));

                        if (unitTagGrade1 == 0 || unitTagGrade2 == 0)
                        {
                            int checkTag = unitTagGrade1;

                            if (unitTagGrade1 == 0)
                                checkTag = unitTagGrade2;


                            sp_reward.spriteName = SpriteNameHelper.GetUnitTagNameSingleBig((CharacterGrade)checkTag);
                        }
                        else
                        {
                            sp_reward.spriteName = SpriteNameHelper.GetUnitTagNameRangeBig((CharacterGrade)unitTagGrade1, (CharacterGrade)unitTagGrade2);
                        }

                        sp_reward.MakePixelPerfect();
                        label_count.text = string.Format("x{0}", userFriend.rspoint_reward_value);
                    }
                    else
                    {
                        // Any other oid is treated as a character id. The reward sprite is hidden,
                        // and a half-scale unit slot without info text is placed in its spot, with
                        // an empty count.
                        sp_reward.enabled = false;
                        ExCharacterData exportCharacterData = dataManager.GetExportCharacter(userFriend.rspoint_reward_oid);

                        UIUnitSlot tempSlot = UIUnitSlot.AddUnitSlot(sp_reward.transform);
                        tempSlot.transform.localPosition = Vector3.zero;
                        tempSlot.transform.localScale = new Vector3(0.5f, 0.5f);
                        tempSlot.infoType = UIUnitSlot.InfoType.None;
                        tempSlot.SetUserCharacter(new UserCharacter(exportCharacterData));
                        label_count.text = string.Empty;
                    }
                    break;
            }

            
        }
        else if (myType == PopupDetailType.TypeSmall)
        {
            // The small layout fills a separate ui_dual_active panel. Unlocked dual actives are
            // drawn with the dual header. Owned but not yet usable ones show the lock icon and
            // locked text. Characters without one show "---".
            GameObject lock_Icon = transContent.FindChild("ui_dual_active/ui_lock_icon").gameObject;
            lock_Icon.SetActive(false);

            if (userCharacterData.IsGetDualActive == true)
            {
                if (userCharacterData.IsDualAciveAble == true)
                {
                    dualActive = true;
                    SetUnitActiveSkill(transContent.FindChild("ui_dual_active"), userCharacterData.dualActive);
                }
                else
                {
                    lock_Icon.SetActive(true);

                    UILabel skillname_Label = transContent.FindChild("ui_dual_active/skill_name").GetComponent<UILabel>();
                    skillname_Label.text = dataManager.GetGameText("text_locked");

                    skillname_Label = transContent.FindChild("ui_dual_active/skill_desc").GetComponent<UILabel>();
                    skillname_Label.text = dataManager.GetGameText("text_lucky_max_to_unlock");
                }
            }
            else
            {
                UILabel skillname_Label = transContent.FindChild("ui_dual_active/skill_name").GetComponent<UILabel>();
                skillname_Label.text = "---";

                skillname_Label = transContent.FindChild("ui_dual_active/skill_desc").GetComponent<UILabel>();
                skillname_Label.text = "---";
            }
        }
    }

    //SD유닛 클릭
    void OnClickSDUnit(GameObject go)
    {
        // Runs only when a model is loaded and no previous tap animation is still playing. It then
        // plays the Victory animation and, if sound data exists, one random voice line.
        if (animatorSDUnit != null && is_sdunit_idle)
        {
            is_sdunit_idle = false;

            StartCoroutine(PlaySDUnitAnimator("Victory"));
            if (userCharacter != null && userCharacter.soundData != null)
            {
                string filePath = userCharacter.soundData.GetRandomBaseSound();
                FGSoundManager.Instance.PlayOneChanel(filePath, 1f);
            }
        }
    }

    /// <summary>
    /// Sets the animator bool and waits one frame so the transition has started and
    /// GetNextAnimatorStateInfo describes the target state. It then waits for that state's length
    /// plus two seconds before clearing the bool and allowing the next tap. For a 1.5 second clip
    /// the wait is 3.5 seconds.
    /// </summary>
    IEnumerator PlaySDUnitAnimator(string condition)
    {
        animatorSDUnit.SetBool(condition, true);
        yield return null;

        AnimatorStateInfo nextStateInfo = animatorSDUnit.GetNextAnimatorStateInfo(0);

        yield return new WaitForSeconds(nextStateInfo.length + 2.0f);

        animatorSDUnit.SetBool(condition, false);

        is_sdunit_idle = true;
    }

    void OnClickOk()
    {
        FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);

        OnPopupOk();
    }

    /// <summary>
    /// Small and friend layouts close at once. In the default layout, closing without a character,
    /// without a UserUnit or with an unchanged lock also closes at once. Otherwise the new lock
    /// state is sent to the server first.
    /// </summary>
    void OnClickClose(GameObject go)
    {
        FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);

        if (myType == PopupDetailType.TypeSmall)
        {
            OnPopupCancel();
            return;
        }
        else if (myType == PopupDetailType.TypeFriend)
        {
            OnPopupCancel();
            return;
        }
        // with user character normal view
        if (userCharacter == null)
        {
            OnPopupCancel();
            return;
        }
        if (userCharacter.UserUnit == null || userCharacter.UserUnit.ishold == is_unit_lock)
        {
            OnPopupCancel();
            return;
        }

        ApiManager apimanager = ApiManager.Instance;
        apimanager.ShowProgress = true;
        // A progress indicator is shown until the hold request answers. On an API error the error
        // popup is shown and this popup stays open, so the lock change can be retried. On success
        // the popup closes.
        StartCoroutine(apimanager.ApiUnitHold(is_unit_lock, userCharacter.uid, (ApiHttpResult result) =>
        {
            apimanager.ShowProgress = false;

            if (result.isApiError)
            {
                apimanager.ShowApiErrorPopup(result, (UIPopupBase popupBase) =>
                {
                });
                return;
            }

            OnPopupCancel();
        }));
    }

    /// <summary>
    /// Swaps the ui_active panel between the normal and the dual active skill. dualActive is set
    /// before SetUnitActiveSkill because that method reads it to choose the header. The button
    /// label names the mode a press will switch to, so it reads "active" while the dual skill is
    /// shown. Missing "text_dual_active" text falls back to the literal "Dual Active".
    /// </summary>
    void OnClickDualActive(GameObject go)
    {
        FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);

        UILabel btn_label = go.transform.FindChild("label").GetComponent<UILabel>();

        if (dualActive == false)
        {
            btn_label.text = dataManager.GetGameText("text_active");
            dualActive = true;
            SetUnitActiveSkill(transContent.FindChild("ui_active"), userCharacterData.dualActive);
        }
        else
        {
            string dualActiveText = dataManager.GetGameText("text_dual_active");

            if (string.IsNullOrEmpty(dualActiveText))
                dualActiveText = "Dual Active";

            btn_label.text = dualActiveText;
            dualActive = false;
            SetUnitActiveSkill(transContent.FindChild("ui_active"), userCharacterData.skillActive);
        }
    }

    //------------------------------------------------------------------------------------
    //	Override Function
    //------------------------------------------------------------------------------------
    public override bool OnKeyBack()
    {
        // The back key goes through the close path, so a pending lock change is sent just as it
        // would be with the close button. Returning true marks the key as handled.
        OnClickClose(null);

        return true;
    }

    /// <summary>
    /// Plays only the touch sound and does not close or return a result.
    /// </summary>
    void OnClickSelect(GameObject go)
    {
        FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);

    }

    void OnClickUnLock(GameObject go)
    {
        FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);

        // Toggles the lock only for units owned by the logged-in user. The change stays local
        // until OnClickClose sends it.
        if (ui_unit_slot.userCharacter.UserUnit != null && ui_unit_slot.userCharacter.UserUnit.user_oid == AppManager.Instance.userInfo.user_oid)
        {
            SetUnitLock(!is_unit_lock);
        }
    }

    void OnClickZoom(GameObject go)
    {
        FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);

        // Opens the full illustration over an opaque black background and pops it again on any
        // message from it.
        UIPopupUnitIllust popup = (UIPopupUnitIllust)UIPopupBase.Push("ui_popup_unit_illust");
        popup.userCharacter = userCharacter;
        popup.BGAlpha = 1.0f;
        popup.BGColor = Color.black;
        popup.onPopupMessage = (UIPopupBase popupBase) =>
        {
            UIPopupBase.Pop(popup);
        };
    }

    void OnClickNovel(GameObject go)
    {
        FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);

        // Loads the novel layer for the character's team and then closes this popup with Ok.
        UIMiniNovelTeam miniNovelTeam = (UIMiniNovelTeam)UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Unit_MiniNovelTeam);
        miniNovelTeam.SetNovelTeam(dataManager.GetNovelTeamById(userCharacterData.teamId));

        OnPopupOk();
    }

    void OnClickEpisode(GameObject go)
    {
        FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);

        // Looks up the first stage of the person's episodes and does nothing if none exists. The
        // selected area and chapter are stored on the data manager before the quest layer loads,
        // then the full stage list for the person is handed to that layer.
        ExEpisodeStage exportEpisodeStage = dataManager.GetExportEpisodeStageData(userCharacterData.personId, 1);

        if(exportEpisodeStage == null)
        {
            return;
        }

        dataManager.SelectedAreaId = exportEpisodeStage.ChapterData.areaId;
        dataManager.SelectedChapterId = exportEpisodeStage.ChapterData.id;

        UIQuestEpisodeCharacter questEpisodeCharacter = (UIQuestEpisodeCharacter)UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Quest_EpisodeCharacterList);
        questEpisodeCharacter.SetEpisodeData(dataManager.GetExportEpisodeStageListByUnitID(userCharacterData.personId));

        OnPopupOk();
    }

    /// <summary>
    /// Stores the state and swaps the lock sprite. No server call is made here.
    /// </summary>
    void SetUnitLock(bool unit_lock)
    {
        is_unit_lock = unit_lock;
        if (is_unit_lock == true)
            ui_unlock.spriteName = "btn_lock_on";
        else
            ui_unlock.spriteName = "btn_lock";
    }

    /// <summary>
    /// Loads the character illustration at its pixel size. It removes every child of the image,
    /// including any earlier aura, and adds the aura prefab named after property and grade. The
    /// aura's render-queue helpers draw behind the image, and its renderers are moved to layer 0
    /// with the parent panel's sorting order added. For example, a panel order of 10 turns a
    /// renderer order of 2 into 12.
    /// </summary>
    void SetUnitImage()
    {
        UIWidget bg_widget = transContent.FindChild("bg_image").GetComponent<UIWidget>();
        UITexture unit_image = transContent.FindChild("ui_image/unit_image").GetComponent<UITexture>();

        unit_image.mainTexture = ResourceHelper.LoadCharacterImage(userCharacterData.resImage);
        unit_image.MakePixelPerfect();

        Transform aura = unit_image.transform;
        
        FGUtil.DestroyChild(aura);
        
        string auraEffectName = SpriteNameHelper.GetUnitAuraEffectName(userCharacterData.property, userCharacterData.grade);

        effectAaura = NGUITools.AddChild(unit_image.gameObject, ResourceHelper.LoadPrefab(auraEffectName));

        if (effectAaura != null)
        {
            UIWidgetRenderQ[] renderQs = effectAaura.GetComponentsInChildren<UIWidgetRenderQ>();

            if (renderQs != null)
            {
                for (int i = 0; i < renderQs.Length; i++)
                {
                    renderQs[i].targetWidget = unit_image;
                    renderQs[i].type = UIWidgetRenderQ.Type.Back;
                }
            }

            int baseSortingOrder = 0;
            UIPanel parentPanel = unit_image.GetComponentInParent<UIPanel>();

            if (parentPanel != null)
                baseSortingOrder = parentPanel.sortingOrder;

            Renderer[] spriteRenders = effectAaura.GetComponentsInChildren<Renderer>(true);

            for (var i = 0; i < spriteRenders.Length; i++)
            {
                spriteRenders[i].sortingLayerID = 0;
                spriteRenders[i].sortingOrder += baseSortingOrder;
            }
        }

        // The prism effect is shown only for extended grades above SSR.
        if (effFrism != null && userCharacterData.gradeEX > CharacterGradeEX.SSR)
        {
            effFrism.SetActive(true);
        }
        else
        {
            effFrism.SetActive(false);
        }
    }

    /// <summary>
    /// Clears the previous model and animator before anything else, so a redraw never leaves an old
    /// model behind. Characters whose job is None hide the model area. All others start an async
    /// load that finishes in SDUnitAssetSetting.
    /// </summary>
    void SetSDUnit()
    {
        animatorSDUnit = null;

        for (int i = transSDUnitObject.childCount - 1; i >= 0; --i)
        {
            Destroy(transSDUnitObject.GetChild(i).gameObject);
        }

        if (userCharacter.job == CharacterJob.None)
        {
            transSDUnitRoot.gameObject.SetActive(false);

            return;
        }

        transSDUnitRoot.gameObject.SetActive(true);
        ResourceHelper.LoadCharacterUnitAsync(userCharacter.resCharacter, loadAsset =>
        {
            StartCoroutine(SDUnitAssetSetting(loadAsset));

        });
    }

    /// <summary>
    /// Parents the loaded model to the anchor with its local transform reset. It then shifts the
    /// model by the anchor minus its "bottom" child's position, so the bottom sits on the anchor.
    /// If bottom starts 0.5 above the anchor, the model moves 0.5 down. Renderers get the same
    /// panel sorting offset as the aura. A null asset leaves the area empty.
    /// </summary>
    IEnumerator SDUnitAssetSetting(GameObject loadAsset)
    {
        if (loadAsset != null)
        {
            GameObject go = Instantiate(loadAsset);
            go.name = "sd_unit";

            Transform trans_sd = go.transform;

            trans_sd.parent = transSDUnitObject;
            trans_sd.localPosition = Vector3.zero;
            trans_sd.localRotation = Quaternion.identity;
            trans_sd.localScale = Vector3.one;

            // bottom offset + transSDUnitObj.position
            Vector3 pos = transSDUnitObject.position - trans_sd.FindChild("bottom").position;

            trans_sd.position = transSDUnitObject.position + pos;

            animatorSDUnit = go.GetComponent<Animator>();
            animatorSDUnit.SetBool("Front", true);

            int baseSortingOrder = 0;
            UIPanel parentPanel = transSDUnitObject.GetComponentInParent<UIPanel>();

            if (parentPanel != null)
                baseSortingOrder = parentPanel.sortingOrder;

            Renderer[] spriteRenders = go.GetComponentsInChildren<Renderer>(true);

            for (var i = 0; i < spriteRenders.Length; i++)
            {
                spriteRenders[i].sortingLayerID = 0;
                spriteRenders[i].sortingOrder += baseSortingOrder;
            }
        }

        yield return null;
    }

    void SetUnitName(string unitName)
    {
        UILabel unit_name = transContent.FindChild("unit_name").GetComponent<UILabel>();
        unit_name.text = unitName;
    }

    /// <summary>
    /// Builds the locale key from the lowercased enum name, so a value named Abc gives "text_abc".
    /// The label is hidden for None.
    /// </summary>
    void SetJobName(CharacterJob _job)
    {
        int job = (int)_job;

        UILocaleText job_name = transContent.FindChild("job_name").GetComponent<UILocaleText>();

        string strJobEn = "text_" + _job.ToString().ToLower();

        if (job != (int)CharacterJob.None)
        {
            job_name.gameObject.SetActive(true);
            job_name.findKey = strJobEn;
            job_name.ApplyLableValue();
        }
        else
        {
            job_name.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The small layout puts the character's name in the team name label and ignores the given team
    /// name.
    /// </summary>
    void SetTeamName(string teamName)
    {
        UILabel team_name = transContent.FindChild("ui_team/team_name").GetComponent<UILabel>();

        if (myType == PopupDetailType.TypeSmall)
            team_name.text = userCharacterData.Name;
        else
            team_name.text = teamName;
    }

    void SetTeamIcon(int teamId)
    {
        UITexture team = transContent.FindChild("ui_team/team_icon").GetComponent<UITexture>();
        team.mainTexture = ResourceHelper.LoadEmblemImage(SpriteNameHelper.GetEmblemTextureName(teamId));
    }

    /// <summary>
    /// Only Normal characters show a maximum level. For every other type the label is hidden.
    /// </summary>
    void SetUnitMaxLevel(int maxLevel)
    {
        if (userCharacter.char_type == CharacterType.Normal)
        {
            transContent.FindChild("ui_stats/ui_max_level").GetComponent<UILabel>().text = maxLevel.ToString();
        }
        else
        {
            transContent.FindChild("ui_stats/ui_max_level").gameObject.SetActive(false);
        }

    }

    /// <summary>
    /// The attack type sprite comes from the slot's character. When timing_tick is above zero the
    /// timing icon is shown and, if the panel exists, its two lists are filled. Non-zero ids in
    /// timing_good go to the "nice" list and those in timing_perfect go to the "awesome" list, one
    /// skill name per line, with the trailing newline trimmed.
    /// </summary>
    void SetUnitAttackType(AttackType attackType)
    {
        ui_atk_type.spriteName = ui_unit_slot.userCharacter.GetAttackTypeImgName();
        ui_atk_type.MakePixelPerfect();

        if (ui_unit_slot.userCharacter.timing_tick > 0)
        {
            timing_Icon.SetActive(true);

            if (ui_timing_shot != null)
            {
                StringBuilder nice_AblitiySkillText = new StringBuilder();
                StringBuilder great_AblitiySkillText = new StringBuilder();

                int[] timing_great_Array = ui_unit_slot.userCharacter.timing_good;
                int[] timing_perfect_Array = ui_unit_slot.userCharacter.timing_perfect;

                UILabel nice_SkillName = ui_timing_shot.transform.FindChild("nice/skill_text").GetComponent<UILabel>();
                UILabel great_SkillName = ui_timing_shot.transform.FindChild("awesome/skill_text").GetComponent<UILabel>();

                for (int i = 0; i < timing_great_Array.Length; i++)
                {
                    if (timing_great_Array[i] != 0)
                    {
                        nice_AblitiySkillText.AppendLine(dataManager.GetAbilitySkillText(timing_great_Array[i]).name);
                    }
                }

                //nice 텍스트 출력 
                nice_SkillName.text = nice_AblitiySkillText.ToString().TrimEnd();

                for (int i = 0; i < timing_perfect_Array.Length; i++)
                {
                    if (timing_perfect_Array[i] != 0)
                    {
                        great_AblitiySkillText.AppendLine(dataManager.GetAbilitySkillText(timing_perfect_Array[i]).name);
                    }
                }

                //great 텍스트 출력 
                great_SkillName.text = great_AblitiySkillText.ToString().TrimEnd();
            }
        }
        else
        {
            timing_Icon.SetActive(false);
        }
    }

    /// <summary>
    /// For Normal characters the first level_upgrade stars are lit. The rest show as empty stars up
    /// to the index equal to grade minus R, and stars past it are hidden. With a grade two steps
    /// above R and level_upgrade 1, star 0 is lit, stars 1 and 2 are empty, and stars from 3 up are
    /// hidden. Other types hide every star.
    /// </summary>
    void SetUnitOverLevel(int level_upgrade)
    {
        UISprite[] level_array = transContent.FindChild("ui_stats/ui_over_level").GetComponentsInChildren<UISprite>(true);

        if (userCharacterData.char_type == CharacterType.Normal)
        {
            for (int i = 0; i < level_array.Length; i++)
            {
                if (i < level_upgrade)
                {
                    level_array[i].gameObject.SetActive(true);
                    level_array[i].spriteName = "star_on";
                    level_array[i].MakePixelPerfect();
                }
                else
                {
                    if ((int)ui_unit_slot.userCharacter.grade - ((int)CharacterGrade.R) < i)
                    {
                        level_array[i].gameObject.SetActive(false);
                    }
                    else
                    {
                        level_array[i].gameObject.SetActive(true);
                        level_array[i].spriteName = "star_default";
                        level_array[i].MakePixelPerfect();
                    }
                }
            }
        }
        else
        {
            for (int i = 0; i < level_array.Length; i++)
            {
                level_array[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Icon and SATK label start hidden, and only Normal and Sphere characters get them. Luck picks
    /// the icon: up to 30 gives 01, up to 49 gives 02, up to 69 gives 03, up to 99 gives 04, and
    /// 100 or more gives 05. For example, 50 gives 03.
    /// </summary>
    void SetUnitLuckyIcon()
    {
        UISprite luckyIcon = transRoot.FindChild("luckyIcon").GetComponent<UISprite>();
        luckyIcon.enabled = false;

        UILabel satk_value = transRoot.FindChild("satk_value").GetComponent<UILabel>();
        satk_value.enabled = false;

        if (userCharacterData.char_type == CharacterType.Normal || userCharacterData.char_type == CharacterType.Sphere)
        {
            GameObject shineEffLabel;
            GameObject shineEffIcon;

            if (userCharacter.luck_point <= 30)
            {
                luckyIcon.spriteName = "icon_luckypoint_01";
            }
            else if (userCharacter.luck_point < 50)
            {
                luckyIcon.spriteName = "icon_luckypoint_02";
            }
            else if (userCharacter.luck_point < 70)
            {
                luckyIcon.spriteName = "icon_luckypoint_03";
            }
            else if (userCharacter.luck_point < 100)
            {
                luckyIcon.spriteName = "icon_luckypoint_04";
            }
            else
            {
                luckyIcon.spriteName = "icon_luckypoint_05";
            }
            
            luckyIcon.MakePixelPerfect();

            satk_value.text = string.Format("[A8FF00]SATK[-][FAD503]+{0}", userCharacterData.satk_Value);

            // SSR characters at their maximum luck get the gold icon shine. Everyone else gets the
            // plain one, and the label shine is the same in both cases.
            if (userCharacterData.grade == CharacterGrade.SSR &&
                userCharacter.luck_point == userCharacterData.max_luck_point)
            {
                shineEffLabel = NGUITools.AddChild(this.gameObject, ResourceHelper.LoadPrefab("UI/ef_luckypoint_shine02"));

                shineEffIcon = NGUITools.AddChild(this.gameObject, ResourceHelper.LoadPrefab("UI/ef_luckypoint_gold_shine"));
            }
            else
            {
                shineEffLabel = NGUITools.AddChild(this.gameObject, ResourceHelper.LoadPrefab("UI/ef_luckypoint_shine02"));

                shineEffIcon = NGUITools.AddChild(this.gameObject, ResourceHelper.LoadPrefab("UI/ef_luckypoint_shine"));
            }

            // Both effects are created hidden and moved into place. The label shine sits on the
            // slot's luck field and is then shifted 15 units left in local space.
            shineEffLabel.SetActive(false);
            shineEffLabel.transform.position = ui_unit_slot.transform.FindChild("ui_slot_frame/ui_luck").position;
            shineEffLabel.transform.localPosition += new Vector3(-15f, 0f, 0f);

            shineEffIcon.SetActive(false);
            shineEffIcon.transform.localPosition = luckyIcon.transform.localPosition;

            // After 0.3 seconds the icon and shines are revealed, and the SATK label only if its
            // value is above 0. One second later the shines are destroyed. The null checks guard
            // against objects destroyed in between, for example when the popup closes first.
            Sequence seq = new Sequence();
            
            seq.AppendInterval(0.3f);
            seq.AppendCallback(() =>
            {
                if (luckyIcon != null)
                {
                    luckyIcon.enabled = true;
                }

                if (satk_value != null && userCharacterData.satk_Value > 0)
                {
                    satk_value.enabled = true;
                }

                if (shineEffLabel != null)
                {
                    shineEffLabel.SetActive(true);
                }

                if (shineEffIcon != null)
                {
                    shineEffIcon.SetActive(true);
                }
            });

            seq.AppendInterval(1.0f);
            seq.AppendCallback(() =>
            {
                Destroy(shineEffIcon);
                Destroy(shineEffLabel);
            });

            seq.Play();
        }
    }

    void SetUnitIndex()
    {
        UILabel UI_indexLabel = transRoot.FindChild("number").GetComponent<UILabel>();
        UI_indexLabel.text = userCharacter.index.ToString();
    }

    void SetCVName()
    {
        UILabel cvName = transRoot.FindChild("cv_name").GetComponent<UILabel>();
        // The CV label is hidden when the name is empty or is the literal text "null". It is never
        // re-shown here once hidden.
        if (string.IsNullOrEmpty(userCharacter.CVName) || userCharacter.CVName == "null")
        {
            cvName.gameObject.SetActive(false);
        }
        else
        {
            cvName.text = userCharacter.CVName;
        }
    }

    /// <summary>
    /// Fills the three panels ui_ability1 to ui_ability3 from skillAbility1 to skillAbility3. An id
    /// of 0 or one missing from the skill table shows "---" for both name and description.
    /// </summary>
    void SetUnitAbilitySkill()
    {
        for (int i = 1; i <= 3; i++)
        {
            UILabel skillName = transContent.FindChild("ui_ability" + i + "/skill_name").GetComponent<UILabel>();
            UILabel skillDes = transContent.FindChild("ui_ability" + i + "/skill_des").GetComponent<UILabel>();

            int abilitySkillOid = 0;

            switch (i)
            {
                case 1:
                    abilitySkillOid = userCharacter.skillAbility1;
                    break;
                case 2:
                    abilitySkillOid = userCharacter.skillAbility2;
                    break;
                case 3:
                    abilitySkillOid = userCharacter.skillAbility3;
                    break;
            }

            if (abilitySkillOid != 0)
            {
                ExSkillData skillData = dataManager.GetExportAbilitySkill(abilitySkillOid);

                if (skillData != null)
                {
                    skillName.text = skillData.SkillName;
                    skillDes.text = skillData.SkillDescription;
                }
                else
                {
                    skillName.text = "---";
                    skillDes.text = "---";
                }
            }
            else
            {
                skillName.text = "---";
                skillDes.text = "---";
            }
        }
    }

    /// <summary>
    /// Draws one active skill into the given panel. The header reads dualActive, so callers set
    /// that field before calling. Missing "text_dual_active" text falls back to "Dual Active". A
    /// skill id of 0 or one not found shows "---".
    /// </summary>
    void SetUnitActiveSkill(Transform active_trans, int skillActive)
    {
        UILabel skillName = active_trans.FindChild("skill_name").GetComponent<UILabel>();
        UILabel skillDes = active_trans.FindChild("skill_desc").GetComponent<UILabel>();

        UILabel textActive = active_trans.FindChild("text_active").GetComponent<UILabel>();

        if (dualActive == true)
        {
            string dualActiveText = dataManager.GetGameText("text_dual_active");

            if (string.IsNullOrEmpty(dualActiveText))
                dualActiveText = "Dual Active";

            textActive.text = dualActiveText;
        }
        else
        {
            textActive.text = dataManager.GetGameText("text_active");
        }

        if (skillActive != 0)
        {
            ExActiveSkill exportActiveSkill = dataManager.GetExportActiveSkill(skillActive);

            if (exportActiveSkill != null)
            {
                skillName.text = exportActiveSkill.SkillName;
                skillDes.text = exportActiveSkill.SkillDescription;
            }
            else
            {
                skillName.text = "---";
                skillDes.text = "---";
            }
        }
        else
        {
            skillName.text = "---";
            skillDes.text = "---";
        }
    }

    /// <summary>
    /// Characters with a usable dual active get the toggle handler. Those that own one that is
    /// still locked get a gray button with no handler. Those without one have the button hidden.
    /// </summary>
    void SetUnitDualActiveBtn()
    {
        GameObject btnDualActive = transRoot.FindChild("btn_dual_active").gameObject;

        if (userCharacterData.IsGetDualActive == true)
        {
            if (userCharacterData.IsDualAciveAble == true)
            {
                UIEventListener.Get(btnDualActive).onClick = OnClickDualActive;
            }
            else
            {
                btnDualActive.GetComponent<UISprite>().color = Color.gray;
            }
        }
        else
        {
            btnDualActive.SetActive(false);
        }
    }

    void SetUnitUltimateSkill()
    {
        UILabel skill_name = transContent.FindChild("ui_ultimate/skill_name").GetComponent<UILabel>();
        UILabel skill_level = transContent.FindChild("ui_ultimate/text_lv").GetComponent<UILabel>();
        UILabel skill_levelValue = transContent.FindChild("ui_ultimate/level").GetComponent<UILabel>();
        UILabel skill_desc = transContent.FindChild("ui_ultimate/skill_desc").GetComponent<UILabel>();
        UISprite skill_icon = transContent.FindChild("ui_ultimate/skill_icon").GetComponent<UISprite>();

        // Without ultimate skill data the icon is cleared, the texts show "---", and both level
        // labels are turned off.
        ExUltimateSkill data = userCharacter.UltimateSkillData;

        if (data != null)
        {
            skill_name.text = data.SkillName;
            skill_levelValue.text = data.Level.ToString();
            skill_desc.text = data.SkillDescription;

            skill_icon.spriteName = data.SkillInfo.IconName;
        }
        else
        {
            skill_icon.spriteName = string.Empty;

            skill_name.text = "---";
            skill_desc.text = "---";
            skill_level.enabled = false;
            skill_levelValue.enabled = false;
        }
    }

    /// <summary>
    /// Runs only where the cube info panel exists, which is the default layout, and hides it for
    /// characters that cannot take a cube. The slot icon and frame use a fixed DARK element and SSR
    /// frame whatever the attached cube is. The description comes from the cube skill or stays
    /// empty.
    /// </summary>
    void SetUnitCubeOptionInfo()
    {
        if (ui_cube_info == null)
        {
            return;
        }

        if (userCharacter == null || userCharacter.IsCubeAttachable == false)
        {
            ui_cube_info.gameObject.SetActive(false);
            return;
        }

        var icon = ui_cube_info.FindChild("cube_slot/icon").GetComponent<UISprite>();
        var frame = ui_cube_info.FindChild("cube_slot/frame").GetComponent<UISprite>();

        var skill_text = ui_cube_info.FindChild("skill_text").GetComponent<UILabel>();

        icon.spriteName = SpriteNameHelper.GetCubeIconName(CubeElement.DARK);
        frame.spriteName = SpriteNameHelper.GetSlotFlameName(CharacterGrade.SSR);
        frame.MakePixelPerfect();

        if (userCharacter.CubeSkillData == null)
        {
            skill_text.text = string.Empty;
        }
        else
        {
            skill_text.text = userCharacter.CubeSkillData.SkillDescription;
        }

        // Shows either the stat row or the lock row of one option. When unlocked, the value is
        // formatted as a percentage, so 12 becomes "+12%".
        Action<Transform, bool, string, int> SetOptionInfo = (trans_option, is_unlock, name, value) =>
        {
            var trans_stat = trans_option.FindChild("stat");
            var trans_lock = trans_option.FindChild("lock");

            trans_stat.gameObject.SetActive(is_unlock);
            trans_lock.gameObject.SetActive(!is_unlock);

            if (is_unlock)
            {
                var name_label = trans_stat.FindChild("name").GetComponent<UILabel>();
                var value_label = trans_stat.FindChild("value").GetComponent<UILabel>();

                name_label.text = name;
                value_label.text = string.Format("+{0}%", value);
            }
        };

        // All three options are passed as locked with value 0, so each one shows only its lock
        // row.
        SetOptionInfo(ui_cube_info.FindChild("option1"), false, dataManager.GetGameText("text_attack"), 0);
        SetOptionInfo(ui_cube_info.FindChild("option2"), false, dataManager.GetGameText("text_hp"), 0);
        SetOptionInfo(ui_cube_info.FindChild("option3"), false, dataManager.GetGameText("text_speed"), 0);
    }

    /// <summary>
    /// Used by the small and friend layouts in place of the cube icon. The cube name and
    /// description appear only when the character can take a cube and has a cube skill attached.
    /// Otherwise the name shows "---" and the description shows the "Text_No_Cube" text.
    /// </summary>
    void SetUnitCubeSkill()
    {
        UILabel cube_name = transContent.FindChild("ui_cube/cube_name").GetComponent<UILabel>();
        UILabel cube_desc = transContent.FindChild("ui_cube/cube_desc").GetComponent<UILabel>();

        if (userCharacter.IsCubeAttachable == true)
        {
            if (userCharacter.skillCube != 0 && userCharacter.CubeSkillData != null)
            {
                cube_name.text = userCharacter.CubeSkillData.SkillName;
                cube_desc.text = userCharacter.CubeSkillData.SkillDescription;
            }
            else
            {
                cube_name.text = "---";
                cube_desc.text = dataManager.GetGameText("Text_No_Cube");
            }
        }
        else
        {
            cube_name.text = "---";
            cube_desc.text = dataManager.GetGameText("Text_No_Cube");
        }
    }

    void SetUnitDoubleClosingSkill()
    {

    }

    /// <summary>
    /// Deleting is offered only while the friend list has more than one entry. Otherwise an info
    /// popup explains that deletion is not possible.
    /// </summary>
    void DeleteFriend(GameObject go)
    {
        FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);

        if (dataManager.GetUserFriendList().Count > 1 )
        {
            UIPopupBase popup = UIPopupBase.Push("ui_popup_OkCancel");

            popup.PopupTitleKey = "friend_delete";
            popup.PopupTextKey = "text_friend_delete";

            // The confirm popup is popped on any answer, right after the request starts on Ok. An
            // HTTP status error returns silently, and an API error shows the error popup. Only a
            // successful result closes this popup with Ok.
            popup.onPopupMessage = (UIPopupBase popupBase) =>
            {
                if (popupBase.popupParam.msg == UIPopupMsg.Ok)
                {
                    ApiManager apimanager = ApiManager.Instance;
                    apimanager.ShowProgress = true;

                    StartCoroutine(apimanager.ApiSetFriendCancel(userCharacterData.UserUnit.user_oid, (ApiHttpResult result) =>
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

                        if (result.isSuccess == true)
                        {
                            OnPopupOk();
                        }
                    }));
                }

                UIPopupBase.Pop(popupBase);
            };
        }
        else
        {
            UIPopupBase popup = UIPopupBase.Push("ui_popup_Ok");

            popup.PopupTitleKey = "friend_delete";
            popup.PopupTextKey = "text_friend_delete_enable";
 
            popup.onPopupMessage = (UIPopupBase popupBase) =>
            {
                UIPopupBase.Pop(popupBase);
            };
        }
    }

    /// <summary>
    /// Toggles the timing-shot panel. The panel is null outside the default layout, so the icon
    /// does nothing there.
    /// </summary>
    void OnClickTimingShotIcon(GameObject go)
    {
        if (ui_timing_shot != null)
        {
            if (ui_timing_shot.activeInHierarchy)
            {
                ui_timing_shot.SetActive(false);
            }
            else
            {
                ui_timing_shot.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Passes the friend's oid to the data manager's favorite handling and closes with Ok. The
    /// button label set in ApplyData shows whether this adds or cancels.
    /// </summary>
    void MyFavorites(GameObject go)
    {
        FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);
        dataManager.FavoriteFriendData(ui_unit_slot.userCharacter.UserUnit.user_oid);

        OnPopupOk();
    }

    /// <summary>
    /// Opens or closes the cube info only when a cube skill is attached. The arrow is flipped
    /// vertically while the panel is open.
    /// </summary>
    void OnClickCubeBtn()
    {
        FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);

        if(userCharacter.IsCubeAttachable == true && userCharacter.skillCube != 0 && userCharacter.CubeSkillData != null)
        {
            show_cube_info = !show_cube_info;

            cube_arrow.flip = show_cube_info == true ? UIBasicSprite.Flip.Vertically : UIBasicSprite.Flip.Nothing;
            ui_cube_info.gameObject.SetActive(show_cube_info);
        }
    }
}
