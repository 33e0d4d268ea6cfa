/*
 * Drives the app's persistent navigation frame: one instance, built from a prefab the first time
 * Instance is read, caches its child widgets in Awake and then keeps the top bar (name, rank,
 * currencies, experience, action points, battle-pass tickets) in step with user data through
 * AppManager change events and a countdown coroutine that ticks once per second. Screen switching
 * goes through GNBLayerLoad and GNBLayerBack. Each loads the target UIGNBLayer, focuses its root
 * tab and adds timed event UI. It then either swaps at once, when no layer is shown, or blocks
 * input and plays fade or slide tweens until the incoming layer's completion callback unloads the
 * old one. The title bar and the per-layer backgrounds are crossfaded with HOTween, and
 * LoadChangeDataList runs pending server syncs one request at a time, re-entering itself after
 * each response.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using SampleClassLibrary;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

public class UIGlobalNavigation : MonoBehaviour
{
    #region define
    public enum FadeMode
    {
        FadeInLeft,
        FadeInRight,
        FadeOutLeft,
        FadeOutRight
    }
    #endregion

    #region member variables
    /// <summary>
    /// Set by the first Awake and cleared in OnDestroy only when it still points at the dying
    /// object; any later copy destroys itself in Awake.
    /// </summary>
    private static UIGlobalNavigation instance;
    /// <summary>
    /// When true, the next UserInfo change plays the crystal flight effect instead of refreshing
    /// the top bar; the effect clears this flag and raises UserInfo again so the refresh happens
    /// once the crystal lands.
    /// </summary>
    public bool is_crystal_increase = false;
    /// <summary>
    /// World position the crystal tail starts from; when null the tail keeps the position it was
    /// spawned at under this object.
    /// </summary>
    public Transform crystal_start_target;

    /// <summary>
    /// During a transition this still points at the outgoing layer until the incoming layer's fade
    /// or slide callback replaces it.
    /// </summary>
    [SerializeField] private UIGNBLayer current_layer = null;
    private UICamera rootCamera;
    private Transform global_top;
    private Transform global_bottom;

    private Transform global_title;
    private UIPanel panel_title;
    private UILabel gnb_title;
    private UISprite gnb_title_bg;
    private UILabel gnb_title_sub;
    private UISprite gnb_title_sub_bg;
    private Transform trans_title_pattern;
    private GNBTitleType title_type;

    private UITexture defaultBG;
    /// <summary>
    /// Indexed by (int)LayerBGType, so the order of the children under bg_layer must match that
    /// enum; inactive children are included and all are switched off in OnInit.
    /// </summary>
    private UITexture[] layerBGList;
    /// <summary>
    /// Layer background currently shown or fading in; null when only the default background is
    /// visible.
    /// </summary>
    private UITexture current_layer_bg;

	private GNBTabButton[] tab_buttons;
	/// <summary>
	/// Tab highlighted by the last SetTabFocus call, kept so it can be unhighlighted on the next
	/// change.
	/// </summary>
	private GNBTabButton tab_focus;

    private UILabel ui_NickName;
    private UILabel ui_UserRank;
    private UIProgressBar ui_ExpProgress;
    private UIProgressBar ui_ActProgress;
    private UISprite ui_ActGaugeUp;
    private UILabel ui_ExpText;
    private UILabel ui_ActText;
    private UILabel ui_ActTime;
    private UILabel ui_Gold;
    private UILabel ui_Cash;
    private UILabel ui_BP;
    /// <summary>
    /// One sprite per ticket slot; the array length is how many tickets are drawn before the
    /// overflow label takes over.
    /// </summary>
    private UISprite[] ui_BP_Tickets;

    /// <summary>
    /// Time the next action point is due; BattleCostTimeCheck counts down to it each second.
    /// </summary>
    private DateTime bc_next_time;

    private AppManager appManager;
    private DataManager dataManager;

    private int act_cost_now = 0;
    private int act_cost_max = 0;

    /// <summary>
    /// Handle of the running countdown, so a refresh can stop it before starting another; set to
    /// null when both meters reach their maximum.
    /// </summary>
    private Coroutine timeCheckRoutine;
    #endregion

    #region singleton
    /// <summary>
    /// NGUITools.AddChild instantiates an active prefab, and Unity runs Awake during instantiation,
    /// so instance is assigned before this getter returns.
    /// </summary>
    public static UIGlobalNavigation Instance
    {
        get 
        {
            LoadNavigation();
            return instance;
        }
    }
    #endregion

    #region computational property
    /// <summary>
    /// True while a layer transition tween is running, false once the incoming layer has taken
    /// over.
    /// </summary>
    public bool is_move_layer
	{
        get;
        set;
	}
    public UIGNBLayer currentLayer
    {
        get { return current_layer; }
    }
    public GNBTitleType titleType
    {
        get { return title_type; }
        set { title_type = value; }
    }
    /// <summary>
    /// Switches both touch and mouse input on the UI camera found for this object's layer; layer
    /// transitions turn it off until their tween completes.
    /// </summary>
    public bool isTouchUI
    {
        get { return rootCamera.useTouch; }
        set
        {
            rootCamera.useTouch = value;
            rootCamera.useMouse = value;
        }
    }
    public int ActCostNow
    {
        get { return act_cost_now; }
        // The setter redraws the bar straight away from both values, so ActCostMax has to be
        // assigned first, as UserInfoDataChange does.
        set 
        {
            act_cost_now = value; 
            SetActionPointBarUI(); 
        }
    }
    public int ActCostMax
    {
        get { return act_cost_max; }
        set { act_cost_max = value; }
    }
    #endregion

    #region property
    public string NickName
    {
        set { ui_NickName.text = string.Format("{0}", value); }
    }
    public int UserRank
    {
        set { ui_UserRank.text = string.Format("{0}", value); }
    }
    public float ExpProgress
    {
        get { return ui_ExpProgress.value; }
        set { ui_ExpProgress.value = value; }
    }
    public float ActProgress
    {
        get { return ui_ActProgress.value; }
        set { ui_ActProgress.value = value; }
    }
    public long UserGold
    {
        // Values above 999,999,999 show a fixed capped string; otherwise N0 groups digits by the
        // current culture, e.g. 1234567 becomes "1,234,567" under en-US.
        set
        {
            if (value > 999999999L)
            {
                ui_Gold.text = "+999,999,999";
            }
            else
            {
                ui_Gold.text = value.ToString("N0");
            }
        }
    }
    public int UserCash
    {
        set { ui_Cash.text = value.ToString("N0"); }
    }
    public int UserBattlePass
    {
        // Example with 5 ticket sprites: a value of 7 sets the label to "+2" and turns all 5 on; a
        // value of 3 clears the label and turns 3 on and 2 off; negative values count as 0.
        set
		{
			int ticket_count = Mathf.Max(0, value);
			if (ticket_count > ui_BP_Tickets.Length)
			{
				ui_BP.text = string.Format("+{0}", ticket_count - ui_BP_Tickets.Length);
				ticket_count = ui_BP_Tickets.Length;
			}
			else
			{
				ui_BP.text = string.Empty;
			}
			for (int i = 0; i < ticket_count; i++)
			{
				ui_BP_Tickets[i].spriteName = "resource_bp_on";
			}
			for (int i = ticket_count; i < ui_BP_Tickets.Length; i++)
			{
				ui_BP_Tickets[i].spriteName = "resource_bp_off";
			}

		}
    }
    #endregion

    #region Load & UnLoad
    /// <summary>
    /// Does nothing once instance exists; otherwise creates a new NGUI UI root and instantiates the
    /// navigation prefab under it, renaming the clone to the prefab's name so it loses Unity's
    /// "(Clone)" suffix.
    /// </summary>
    public static void LoadNavigation()
    {
        if (instance == null)
        {
            UIPanel ui_root = NGUITools.CreateUI(false, 8);

            GameObject prefab = ResourceHelper.LoadPrefab("prefabs/GNB/ui_global_navigation");
            GameObject go = NGUITools.AddChild(ui_root.gameObject, prefab);
            go.name = prefab.name;
        }
    }
    #endregion

    #region Unity lifecycle
    /// <summary>
    /// A duplicate destroys its GameObject and returns before wiring anything. OnEnable runs right
    /// after Awake and reads the widgets, so OnInit must have bound them by then.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(this.gameObject);
            return;
        }

        UIGNBLayer.LayerInfoLoad();

        appManager = Singleton<AppManager>.Instance;
        dataManager = Singleton<DataManager>.Instance;

        OnInit();
    }

    /// <summary>
    /// Starts the main BGM only if it is not already playing. It subscribes to data changes and
    /// pushes each handled event type once to fill the UI, then clears any saved game mode and file
    /// and drops the borrowed friend from the current team.
    /// </summary>
    private void Start()
	{
        if (Singleton<FGSoundManager>.Instance.IsPlaying(FGSoundDefine.BGM_MAIN) == false)
        {
            Singleton<FGSoundManager>.Instance.StopAll();
            Singleton<FGSoundManager>.Instance.PlayBGM(FGSoundDefine.BGM_MAIN, true, 1f, 0f);
        }

        AppManager.AddChangeDataEvent(OnApiChangeData);

		OnApiChangeData(ApiChangeEventType.UserInfo);
        OnApiChangeData(ApiChangeEventType.NewUnitData);
        OnApiChangeData(ApiChangeEventType.NewFriendData);
		OnApiChangeData(ApiChangeEventType.EventData);

		Reset();

        ResetTeamFriend();
    }

    /// <summary>
    /// Unity stops coroutines when an object is deactivated, so this refresh on every enable also
    /// restarts the countdown.
    /// </summary>
    private void OnEnable()
    {
        UserInfoDataChange();
    }

    /// <summary>
    /// Unsubscribes first so no change event reaches a destroyed component.
    /// </summary>
    void OnDestroy()
    {
        AppManager.RemoveChangeDataEvent(OnApiChangeData);

        if (instance == this)
        {
            instance = null;
        }
    }
    #endregion

    #region etc
    /// <summary>
    /// Every widget is found by a fixed child path under the prefab, so renaming or moving a child
    /// in the prefab makes these lookups return null. The title panel starts hidden until
    /// ShowGNBTitle shows it.
    /// </summary>
    private void OnInit()
    {
        Transform tf = this.transform;
        rootCamera = UICamera.FindCameraForLayer(gameObject.layer);
        global_top = tf.FindChild("ui_gnb_top");
        global_bottom = tf.FindChild("ui_gnb_bottom");

        global_title = tf.FindChild("ui_gnb_title");
        trans_title_pattern = global_title.FindChild("ui_pattern");
        panel_title = global_title.GetComponent<UIPanel>();
        gnb_title = global_title.FindChild("ui_title").GetComponent<UILabel>();
        gnb_title_bg = global_title.FindChild("ui_title/ui_bg").GetComponent<UISprite>();
        gnb_title_sub = global_title.FindChild("ui_title_sub").GetComponent<UILabel>();
        gnb_title_sub_bg = global_title.FindChild("ui_title_sub/ui_bg").GetComponent<UISprite>();
        // All three hit areas of the title, root background, sub background and back button, go to
        // the same back handler.
        FGEventListener.Get(global_title.FindChild("ui_title/ui_bg").gameObject).onClick = OnClickTitleBack;
        FGEventListener.Get(global_title.FindChild("ui_title_sub/ui_bg").gameObject).onClick = OnClickTitleBack;
        FGEventListener.Get(global_title.FindChild("ui_title_sub/btn_back").gameObject).onClick = OnClickTitleBack;
        panel_title.gameObject.SetActive(false);

        defaultBG = tf.FindChild("ui_background/bg_default").GetComponent<UITexture>();
        layerBGList = tf.FindChild("ui_background/bg_layer").GetComponentsInChildren<UITexture>(true);
        for (int i = 0; i < layerBGList.Length; ++i)
        {
            layerBGList[i].gameObject.SetActive(false);
        }

        // Only active tabs are gathered, in hierarchy order; OnApiChangeData addresses them by
        // fixed indexes 0 to 4, so that order must stay stable.
        tab_buttons = global_bottom.GetComponentsInChildren<GNBTabButton>();
        foreach (var btn in tab_buttons)
        {
            btn.onClick = OnClickGNBTab;
		}

        ui_NickName = global_top.FindChild("ui_username").GetComponent<UILabel>();
        ui_UserRank = global_top.FindChild("ui_user_rank/ui_rank_num").GetComponent<UILabel>();
        ui_ExpProgress = global_top.FindChild("ui_exp_gauge/ui_progress").GetComponent<UIProgressBar>();
        ui_ActProgress = global_top.FindChild("ui_act_gauge/ui_progress").GetComponent<UIProgressBar>();
        ui_ActGaugeUp = global_top.FindChild("ui_act_gauge/ui_progress/ui_gauge_up").GetComponent<UISprite>();
        ui_ExpText = global_top.FindChild("ui_exp_gauge/ui_exp_text").GetComponent<UILabel>();
        ui_ActText = global_top.FindChild("ui_act_gauge/ui_act_text").GetComponent<UILabel>();
        ui_ActTime = global_top.FindChild("ui_act_gauge/ui_time_text").GetComponent<UILabel>();
        ui_Gold = global_top.FindChild("ui_gold").GetComponent<UILabel>();
        ui_Cash = global_top.FindChild("ui_cash").GetComponent<UILabel>();
        ui_BP = global_top.FindChild("ui_bp").GetComponent<UILabel>();
        // Ticket sprites are collected in hierarchy order, which is the order UserBattlePass
        // lights them.
        ui_BP_Tickets = ui_BP.transform.FindChild("ui_ticket").GetComponentsInChildren<UISprite>();
        FGEventListener.Get(ui_Cash.gameObject).onClick = OnClickCashPlus;
        FGEventListener.Get(global_top.FindChild("btn_cash_plus").gameObject).onClick = OnClickCashPlus;

		// Runs after layerBGList is gathered because event backgrounds index into it.
		LoadEventAssetBGImage();
    }

    /// <summary>
    /// The current layer decides where back leads; with no layer loaded only the sound plays.
    /// </summary>
    private void OnClickTitleBack()
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

        if (current_layer != null)
        {
            current_layer.OnGNBLayerBack();
        }
    }

    /// <summary>
    /// Turns save mode off and deletes any existing save file each time the navigation starts.
    /// </summary>
    private void Reset()
    {
        GameSave.SaveGameMode = false;

        if (GameSave.Exists() == true)
        {
            GameSave.RemoveSaveFile();
        }
    }

    private void OnApiChangeData(ApiChangeEventType eventType)
    {
        switch (eventType)
        {
            case ApiChangeEventType.UserInfo:
			{
				// Here break leaves the whole switch, so the top bar is not refreshed now;
				// CrystalIncreaseEFT raises UserInfo again after clearing the flag.
				if (is_crystal_increase) //크리스탈 증가 연출
                {
                    CrystalIncreaseEFT(crystal_start_target);
                    break;
                }
                UserInfoDataChange();
            }
            break;
            case ApiChangeEventType.NewUnitData:
			{
			}
			break;
			case ApiChangeEventType.NewFriendData:
			{
                // The friend tab badge shows new friends plus new friend requests.
                tab_buttons[4].SetNotiCount(dataManager.AmountNewFriendCount() + dataManager.AmountNewFriendRequestCount());
            }
            break;
            case ApiChangeEventType.EventData:
			{
                // Flags are reset first and set again only if some special dungeon is live now,
                // with both bounds inclusive, and has a resource URL; the first match ends the
                // search.
                appManager.eventTime = false;
                tab_buttons[0].SetNotiEvent(false);

                DateTime now = Singleton<TimeManager>.Instance.Now;
                List<ApiSpecialDungeon> special_List = dataManager.GetSpecialDungeonSortList();
                if (special_List != null)
                {
                    for (int i = 0; i < special_List.Count; ++i)
                    {
                        ApiSpecialDungeon special = special_List[i];
                        if (special.start_date <= now && now <= special.close_date
                            && !string.IsNullOrEmpty(special_List[i].resource_url))
                        {
                            appManager.eventTime = true;
                            tab_buttons[0].SetNotiEvent(true);
                            break;
                        }
                    }
                }

				if (appManager.EnchantEvent != null)
				{
                    tab_buttons[1].SetNotiEvent(appManager.EnchantEvent.is_event);
                }
                else
                {
                    tab_buttons[1].SetNotiEvent(false);
                }

                if (appManager.crystalProduct != null)
				{
                    tab_buttons[2].SetNotiEvent(appManager.crystalProduct.is_event);
				}
                else
                {
                    tab_buttons[2].SetNotiEvent(false);
                }

                // The gacha tab is marked when any gacha event has is_event set and now lies
                // within its begin and end dates.
                tab_buttons[3].SetNotiEvent(false);
                if (appManager.GachaEvent != null)
                {
                    for (int i = 0; i < appManager.GachaEvent.Count; ++i)
                    {
                        if (appManager.GachaEvent[i].is_event == true &&
                            now >= appManager.GachaEvent[i].begin_date &&
                            now <= appManager.GachaEvent[i].end_date)
                        {
                            tab_buttons[3].SetNotiEvent(true);
                            break;
                        }
                    }
                }
            }
            break;
        }
    }

    /// <summary>
    /// Does nothing until user info has been received. The two commit calls run before any field is
    /// read.
    /// </summary>
    private void UserInfoDataChange()
    {
        ApiUserInfo userInfo = Singleton<AppManager>.Instance.userInfo;
        if (userInfo == null)
        {
            return;
        }

        userInfo.ApPointTimeCommit();
        userInfo.BattlePassTimeCommit();
        
        NickName = userInfo.nickname;
        UserRank = userInfo.user_level;
        UserGold = userInfo.game_money;
        UserCash = userInfo.cash;
        UserBattlePass = userInfo.battle_pass;

        ExpProgress = userInfo.exp_progress;
        // Shows experience still needed, e.g. exp_max 1000 and total_exp 750 display "250".
        ui_ExpText.text = string.Format("{0}", userInfo.exp_max - userInfo.total_exp);

        ActCostMax = userInfo.bc_max;
        ActCostNow = userInfo.last_energy;
        bc_next_time = userInfo.GetNextBattleCostTime();

        // Stops the previous countdown so only one ever runs.
        if (timeCheckRoutine != null)
        {
            StopCoroutine(timeCheckRoutine);
        }

        timeCheckRoutine = StartCoroutine(BattleCostTimeCheck());
    }

    /// <summary>
    /// Waits one frame, then once a second updates the action-point countdown until both action
    /// points and battle-pass tickets are at their maximum. A refresh condition raises UserInfo,
    /// which calls UserInfoDataChange and starts a new run of this coroutine; yield break ends the
    /// current one.
    /// </summary>
    private IEnumerator BattleCostTimeCheck()
    {
        yield return null;

        bool is_ap_max = false;
        bool is_battle_max = false;
        while (is_ap_max == false || is_battle_max == false)
        {
            DateTime now = Singleton<TimeManager>.Instance.Now;

			if (is_ap_max == false)
			{
				if (ActCostNow >= ActCostMax)
				{
					SetBattleCost(System.TimeSpan.Zero);
					is_ap_max = true;
				}
				else
				{
					TimeSpan subTime = bc_next_time.Subtract(now);
					SetBattleCost(subTime);

					// Refreshes when the countdown has run out, or when it exceeds one full
					// recharge period; e.g. with ap_recharge_time 300 a remaining 320 s counts as
					// out of step.
					if (subTime.TotalSeconds <= 0 || appManager.appConfig.ap_recharge_time < subTime.TotalSeconds)
					{
						ApiManager apiManager = Singleton<ApiManager>.Instance;
						// use_error_popup doubles as an in-flight guard: while a request is
						// pending it is false, so later ticks send no second request; the callback
						// sets it back to true whatever the result.
						if (apiManager.use_error_popup == true)
						{
							apiManager.use_error_popup = false;
							StartCoroutine(apiManager.ApiGetUserInfo((ApiHttpResult result) =>
							{
								apiManager.use_error_popup = true;
							}));
						}
						// Raised at once, without waiting for the request to return.
						AppManager.OnChangeExecute(ApiChangeEventType.UserInfo);
						yield break;
					}
				}
			}

			if (is_battle_max == false)
			{
				// Battle pass is refreshed as soon as now is later than
				// last_battlepass_check_time, unless the ticket count is already at its maximum.
				int battle_pass = appManager.userInfo.battle_pass;
				int battle_pass_max = appManager.appConfig.battle_pass_max;
				if (battle_pass >= battle_pass_max)
				{
					is_battle_max = true;
				}
				else
				{
					DateTime last_check_time = appManager.userInfo.last_battlepass_check_time;
					TimeSpan subTime = now.Subtract(last_check_time);
					if (subTime.TotalSeconds > 0)
					{
						AppManager.OnChangeExecute(ApiChangeEventType.UserInfo);
						yield break;
					}
				}
			}

            yield return new WaitForSeconds(1f);
        }

        timeCheckRoutine = null;
    }

    /// <summary>
    /// Shows the span's Minutes and Seconds parts as mm:ss, so hours are dropped, e.g. 1:02:05
    /// shows "02:05". Negative spans show 00:00, and a full action-point meter shows "Max".
    /// </summary>
    private void SetBattleCost(TimeSpan time)
    {
        int sec = time.Minutes;
        int ms = time.Seconds;
        if (time.TotalSeconds < 0)
        {
            sec = 0;
            ms = 0;
        }

        if (ActCostNow >= ActCostMax)
        {
            ui_ActTime.text = "Max";
        }
        else
        {
            ui_ActTime.text = string.Format("{0:00}:{1:00}", sec, ms);
        }
    }

    /// <summary>
    /// NGUI colour tags colour the count: above the maximum it uses a second colour and shows the
    /// gauge-up sprite, e.g. 12/10. The progress value is the plain ratio, so 12/10 gives 1.2; with
    /// ActCostMax 0, float division gives infinity or NaN rather than an exception.
    /// </summary>
    private void SetActionPointBarUI()
    {
        if (ActCostNow > ActCostMax)
        {
            ui_ActText.text = string.Format("[F1B210]{0}[-][C2C2C2]/{1}[-]", ActCostNow, ActCostMax);
            ui_ActGaugeUp.gameObject.SetActive(true);            
        }
        else
        {
			ui_ActText.text = string.Format("[A8FF00]{0}[-][C2C2C2]/{1}[-]", ActCostNow, ActCostMax);
			ui_ActGaugeUp.gameObject.SetActive(false);            
        }

		ActProgress = (float)ActCostNow / (float)ActCostMax;
	}

    /// <summary>
    /// Places the top and bottom bars at plus and minus 568 times the aspect rate, e.g. a rate of
    /// 1.2 puts them at y 681.6 and -681.6.
    /// </summary>
    private void ChangeScreenPosition()
    {
        float rate = CameraResolution.GetAspectScreen();
        float height = 568f * rate;

        Vector3 locaPos = global_top.localPosition;
        locaPos.y = height;
        global_top.localPosition = locaPos;

        locaPos = global_bottom.localPosition;
        locaPos.y = -height;
        global_bottom.localPosition = locaPos;
    }

	/// <summary>
	/// Clears the previous highlight first; if no tab has this mode, no tab ends up highlighted.
	/// </summary>
	private void SetTabFocus(GNBLayerMode layerMode)
	{
		if (tab_focus != null)
		{
			tab_focus.SetTabFocus(false);
		}
		for (int i = 0; i < tab_buttons.Length; i++)
		{
			if (tab_buttons[i].layerMode == layerMode)
			{
				tab_buttons[i].SetTabFocus(true);
				tab_focus = tab_buttons[i];
				break;
			}
		}
	}

	/// <summary>
	/// Tapping the active layer's tab does nothing. Otherwise the current layer is asked to leave,
	/// and the new layer loads only if it reports completion, so a layer can refuse.
	/// </summary>
	private void OnClickGNBTab(GNBTabButton button)
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

        if (current_layer != null)
        {
            if (current_layer.gnbLayerMode == button.layerMode)
				return;

            current_layer.OnGNBLayerChange((bool is_complete) => { if (is_complete) GNBLayerLoad(button.layerMode); });
        }
        else
            GNBLayerLoad(button.layerMode);
    }

    /// <summary>
    /// Same leave-then-load flow as a tab tap, always targeting the crystal shop.
    /// </summary>
    private void OnClickCashPlus()
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

        if (current_layer != null)
        {
            current_layer.OnGNBLayerChange((bool is_complete) => { if (is_complete) GNBLayerLoad(GNBLayerMode.Shop_CrystalBuy); });
        }
        else
            GNBLayerLoad(GNBLayerMode.Shop_CrystalBuy);
    }

    /// <summary>
    /// Shows an OK/Cancel popup whose only response, for either choice, is to close itself.
    /// </summary>
    private void OnClickGNBButton(GameObject button)
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

        var popup = UIPopupBase.Push(UIPopupPrefab.OkCancel);
        popup.popupTween = UIPopupTween.Tween;
        popup.onPopupMessage = delegate(UIPopupBase popupBase)
        {
            UIPopupBase.Pop(popupBase);
        };
    }

    /// <summary>
    /// A layer with LayerBGType.None leaves change_bg null and the shown layer background fades
    /// out. The first background fades in from alpha 0, and the same background as now does
    /// nothing. A different one crossfades, old to 0 and new to 1 together, and current_layer_bg
    /// switches to the new one only when the old fade completes.
    /// </summary>
    private void ShowGNBBG(UIGNBLayer showLayer, float duration)
    {
        UITexture change_bg = null;
        LayerBGType bgType = showLayer.GetLayerBGType();
        if (bgType != LayerBGType.None)
        {
            change_bg = layerBGList[(int)bgType];
        }

        if (change_bg == null)
        {
            if (current_layer_bg != null)
            {
                HOTween.To(current_layer_bg, duration, "alpha", 0f)
                    .ApplyCallback(CallbackType.OnComplete, delegate()
                    {
                        current_layer_bg.gameObject.SetActive(false);
                        current_layer_bg = null;
                    });
            }
            return;
        }

        if (current_layer_bg == null)
        {
            current_layer_bg = change_bg;
            current_layer_bg.alpha = 0f;
            current_layer_bg.gameObject.SetActive(true);
            HOTween.To(current_layer_bg, duration, "alpha", 1f)
                .ApplyCallback(
                    CallbackType.OnComplete,
                    delegate()
                    {
                        current_layer_bg = change_bg;
                    }
                );
        }
        else if (current_layer_bg == change_bg)
        {
            return;
        }
        else
        {
            HOTween.To(current_layer_bg, duration, "alpha", 0f)
                .ApplyCallback(
                    CallbackType.OnComplete,
                    delegate()
                    {
                        current_layer_bg.gameObject.SetActive(false);
                        current_layer_bg = change_bg;
                    }
                );

            change_bg.alpha = 0f;
            change_bg.gameObject.SetActive(true);
            HOTween.To(change_bg, duration, "alpha", 1f);
        }
    }

    /// <summary>
    /// A negative bg_width sizes the background to the label plus 150, e.g. a 200-wide label gets
    /// 350. Only one of the root and sub titles is visible at a time.
    /// </summary>
    private void SetGNBTitleName(GNBTitleType title_type, string title_name, int bg_width)
    {
        if (title_type == GNBTitleType.RootTitle)
        {
            gnb_title.text = title_name;
            gnb_title_bg.width = bg_width < 0 ? gnb_title.width + 150 : bg_width;

            gnb_title.gameObject.SetActive(true);
            gnb_title_sub.gameObject.SetActive(false);
        }
        else
        {
            gnb_title_sub.text = title_name;
            gnb_title_sub_bg.width = bg_width < 0 ? gnb_title_sub.width + 150 : bg_width;

            gnb_title.gameObject.SetActive(false);
            gnb_title_sub.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Existing children of the pattern node are destroyed first. The new child keeps its local
    /// transform on reparenting, is placed at margin with no rotation, and NGUI is told its parent
    /// changed so its widgets find the right panel.
    /// </summary>
    public void SetGNBTitleAttachChild(Transform child, Vector3 margin)
    {
        FGUtil.DestroyChild(trans_title_pattern);

        if (child != null)
        {
            child.SetParent(trans_title_pattern, false);
            child.localRotation = Quaternion.identity;
            child.localPosition = margin;

            child.gameObject.SetActive(true);
            NGUITools.MarkParentAsChanged(child.gameObject);
        }
    }

    /// <summary>
    /// Looks up the display text for the key, then shows it with no attached child and automatic
    /// background width.
    /// </summary>
    public void ShowGNBTitleKey(string title_key, GNBTitleType show_title_type = GNBTitleType.SubTitle)
    {
        string title_name = dataManager.GetGameText(title_key);
        ShowGNBTitle(title_name, show_title_type, null, Vector3.zero, -1);
    }

    /// <summary>
    /// Key variant that also attaches a child and allows a fixed background width; -1 means
    /// automatic.
    /// </summary>
    public void ShowGNBTitleKey(String title_key, GNBTitleType show_title_type, Transform child, Vector3 margin, int bg_width = -1)
    {
        string title_name = dataManager.GetGameText(title_key);
        ShowGNBTitle(title_name, show_title_type, child, margin, bg_width);
    }

    /// <summary>
    /// Shorthand with no attached child and automatic background width.
    /// </summary>
    public void ShowGNBTitle(string title_name, GNBTitleType show_title_type = GNBTitleType.SubTitle)
    {
        ShowGNBTitle(title_name, show_title_type, null, Vector3.zero, -1);
    }

    /// <summary>
    /// From hidden, the title fades in over 0.5 s, or stays hidden for None. From shown, None fades
    /// it out, then destroys the attached child and hides the panel. Any other type flips it: it
    /// rotates edge-on over 0.25 s, swaps text and child at that moment, then rotates back. In the
    /// fade-out and flip cases titleType changes only in a completion callback, so a call made
    /// during the tween still sees the old type.
    /// </summary>
    public void ShowGNBTitle(string title_name, GNBTitleType show_title_type, Transform child, Vector3 margin, int bg_width = -1)
    {
        float duration = 0.5f;

        if (titleType == GNBTitleType.None)
        {
            titleType = show_title_type;

            if (show_title_type == GNBTitleType.None)
            {
                panel_title.gameObject.SetActive(false);
            }
            else
            {
                SetGNBTitleName(show_title_type, title_name, bg_width);
                SetGNBTitleAttachChild(child, margin);

                panel_title.alpha = 0f;
                panel_title.gameObject.SetActive(true);
                HOTween.To(panel_title, duration, "alpha", 1f);
            }
        }
        else
        {
            if (show_title_type == GNBTitleType.None)
            {
                panel_title.alpha = 1f;
                HOTween.To(panel_title, duration, "alpha", 0f)
                    .ApplyCallback(
                    CallbackType.OnComplete,
                    delegate()
                        {
                            titleType = show_title_type;
                            FGUtil.DestroyChild(trans_title_pattern);
                            panel_title.gameObject.SetActive(false);
                        });
            }
            else
            {
                Sequence s = new Sequence();

                TweenParms parms_rotate = new TweenParms()
                    .Prop("localRotation", Quaternion.Euler(90f, 0f, 0f))
                    .OnComplete(delegate()
                    {
                        titleType = show_title_type;
                        SetGNBTitleName(show_title_type, title_name, bg_width);
                        SetGNBTitleAttachChild(child, margin);
                    });
                s.Append(HOTween.To(global_title, duration * 0.5f, parms_rotate));

                parms_rotate = new TweenParms()
                    .Prop("localRotation", Quaternion.Euler(0f, 0f, 0f));
                s.Append(HOTween.To(global_title, duration * 0.5f, parms_rotate));

                s.Play();
            }
        }
    }

    /// <summary>
    /// Asking for the current mode returns the current layer, and a failed load returns null with
    /// nothing changed. Tab focus and event UI are set before any transition. The first layer is
    /// swapped in at once; later ones block input and fade if the main layer is involved, otherwise
    /// slide left.
    /// </summary>
    public UIGNBLayer GNBLayerLoad(GNBLayerMode layerMode)
    {
        if (current_layer != null && current_layer.gnbLayerMode == layerMode)
        {
            return current_layer;
        }

        var loadLayer = UIGNBLayer.LayerLoad(layerMode);
        if (loadLayer == null)
        {
            return null;
        }

		GNBLayerMode tab_layer_mode = UIGNBLayer.LayerRoot(loadLayer.gnbLayerMode);
		SetTabFocus(tab_layer_mode);

        LoadEventAssetUIObject(loadLayer);

        if (current_layer == null)
        {
            is_move_layer = false;
            current_layer = loadLayer;
            ShowGNBBG(loadLayer, 0f);

            return loadLayer;
        }

        isTouchUI = false;
        is_move_layer = true;

        if (current_layer.gnbLayerMode == GNBLayerMode.GNB_Main || loadLayer.gnbLayerMode == GNBLayerMode.GNB_Main)
        {
            current_layer.OnGNBFadeMode(GNBFadeMode.FadeOut, 0f, null);
            loadLayer.OnGNBFadeMode(GNBFadeMode.FadeIn, 0f, () =>
            {
                // Runs when the incoming layer finishes, and only then is the old layer unloaded
                // and input restored.
                UIGNBLayer.UnLoadLayer(current_layer);
                current_layer = loadLayer;

                isTouchUI = true;
                is_move_layer = false;
            });

            ShowGNBBG(loadLayer, 0.5f);

            return loadLayer;
        }

        current_layer.OnGNBFadeMode(GNBFadeMode.SlideOutLeft, 0f, null);
        loadLayer.OnGNBFadeMode(GNBFadeMode.SlideInLeft, 0f, () =>
        {
            UIGNBLayer.UnLoadLayer(current_layer);
            current_layer = loadLayer;

            isTouchUI = true;
            is_move_layer = false;
        });

        ShowGNBBG(loadLayer, 0.5f);

        return loadLayer;

    }

    /// <summary>
    /// Same flow as GNBLayerLoad for going back, except that non-main transitions slide right.
    /// </summary>
    public UIGNBLayer GNBLayerBack(GNBLayerMode backLayerMode)
    {
        if (current_layer != null && current_layer.gnbLayerMode == backLayerMode)
        {
            return current_layer;
        }

        var loadLayer = UIGNBLayer.LayerLoad(backLayerMode);
        if (loadLayer == null)
        {
            return null;
        }

		GNBLayerMode tab_layer_mode = UIGNBLayer.LayerRoot(loadLayer.gnbLayerMode);
		SetTabFocus(tab_layer_mode);

        LoadEventAssetUIObject(loadLayer);

        if (current_layer == null)
        {
            is_move_layer = false;
            current_layer = loadLayer;
            ShowGNBBG(loadLayer, 0f);

            return loadLayer;
        }

        isTouchUI = false;
        is_move_layer = true;

        if (current_layer.gnbLayerMode == GNBLayerMode.GNB_Main || loadLayer.gnbLayerMode == GNBLayerMode.GNB_Main)
        {
            current_layer.OnGNBFadeMode(GNBFadeMode.FadeOut, 0f, null);
            loadLayer.OnGNBFadeMode(GNBFadeMode.FadeIn, 0f, () =>
            {
                UIGNBLayer.UnLoadLayer(current_layer);
                current_layer = loadLayer;

                isTouchUI = true;
                is_move_layer = false;
            });

            ShowGNBBG(loadLayer, 0.5f);

            return loadLayer;
        }

        current_layer.OnGNBFadeMode(GNBFadeMode.SlideOutRight, 0f, null);
        loadLayer.OnGNBFadeMode(GNBFadeMode.SlideInRight, 0f, () =>
        {
            UIGNBLayer.UnLoadLayer(current_layer);
            current_layer = loadLayer;

            isTouchUI = true;
            is_move_layer = false;
        });

        ShowGNBBG(loadLayer, 0.5f);

        return loadLayer;
    }

	/// <summary>
	/// Adds each event prefab whose time window includes now, both bounds inclusive, as a child of
	/// the loaded layer; prefabs that fail to load are skipped.
	/// </summary>
	private void LoadEventAssetUIObject(UIGNBLayer loadLayer)
	{
        List<ExportEventAssetUI> eventAssetUIList = dataManager.GetEventAssetUIList(loadLayer.gnbLayerMode);
        if (eventAssetUIList != null)
		{
			DateTime now = Singleton<TimeManager>.Instance.Now;
			for (int i = 0; i < eventAssetUIList.Count; ++i)
			{
                ExportEventAssetUI eventAssetUI = eventAssetUIList[i];
				if (eventAssetUI.begin_time <= now && now <= eventAssetUI.end_time)
				{
					GameObject uiPrefab = ResourceHelper.LoadUIObject(eventAssetUI.prefab);
					if (uiPrefab)
					{
						NGUITools.AddChild(loadLayer.gameObject, uiPrefab);
					}
				}
			}
		}
	}

	/// <summary>
	/// Swaps in event textures whose window includes now: type None replaces the default
	/// background, any other type replaces that slot in layerBGList. Images that fail to load are
	/// skipped, and a later entry for the same slot overwrites an earlier one.
	/// </summary>
	private void LoadEventAssetBGImage()
	{
        List<ExportEventAssetBG> eventAssetBGList = dataManager.GetEventAssetBGList();
        if (eventAssetBGList == null)
            return;

        DateTime now = Singleton<TimeManager>.Instance.Now;
		for (int i = 0; i < eventAssetBGList.Count; ++i)
		{
            ExportEventAssetBG eventAssetBG = eventAssetBGList[i];
			if (eventAssetBG.begin_time <= now && now <= eventAssetBG.end_time)
			{
				Texture newImage = ResourceHelper.LoadUIImage(eventAssetBG.image);
				if (newImage == null)
					continue;

				if (eventAssetBG.bg_type == LayerBGType.None)
				{
					defaultBG.mainTexture = newImage;
				}
				else
				{
					layerBGList[(int)eventAssetBG.bg_type].mainTexture = newImage;
				}
			}
		}
	}

	/// <summary>
	/// Removes the friend helper borrowed into the current battle team and clears the stored friend
	/// character.
	/// </summary>
	private void ResetTeamFriend()
	{
		DataManager dataManager = Singleton<DataManager>.Instance;
		BattleTeam cur_team = dataManager.GetCurrentBattleTeam();
		if (cur_team != null)
		{
			UserCharacter friend = cur_team.GetFriendCharacter();
			if (friend != null)
			{
				dataManager.RemoveUserHelperData(friend.UserUnit.user_oid);
				dataManager.SetFriendCharacter(null);
			}
		}
	}
	#endregion

	#region event check
	/// <summary>
	/// After the sync chain finishes, the first call also checks the launch URL scheme, which can
	/// end the handling there, and otherwise shows the notice web view with attendance after it
	/// closes. Later calls only show attendance when it is due.
	/// </summary>
	public void EventViewHandler()
	{
        StartCoroutine(LoadChangeDataList(delegate {
            Singleton<AppManager>.Instance.GoogleAchieveHandle();

            // 공지
            if (MainGNBScene.is_notice_once == false)
            {
                MainGNBScene.is_notice_once = true;

                // url scheme 검사 (이건 앱 최초 진입시에만 한번 실행)
                if (AppManager.UrlSchemeHandle(Singleton<NativeManager>.Instance.GetUrlScheme()) == true)
                {
                    return;
                }

                AppManager.WebViewNotice(
                    null,
                    delegate ()
                    {
                        if (UIPopupAttendance.IsAttendance == true)
                        {
                            UIPopupAttendance.ShowPopupAttendance();
                        }
                    });
            }
            else if (UIPopupAttendance.IsAttendance == true)
            {
                UIPopupAttendance.ShowPopupAttendance();
            }
        }));
	}

	public void ReloadChangeData()
	{
		StartCoroutine(LoadChangeDataList(null));
	}

	/// <summary>
	/// Each pass handles at most one pending sync in a fixed order: attendance, day change,
	/// achievements, postbox, friends, collection. It starts that request and exits, and
	/// actionResult starts a fresh pass after the response, or after the error popup closes on
	/// failure. Only a pass that finds none of these pending hides the progress indicator and calls
	/// onComplete.
	/// </summary>
	public IEnumerator LoadChangeDataList(System.Action onComplete = null)
	{
		ApiManager apiManager = Singleton<ApiManager>.Instance;

        System.Action<ApiHttpResult> actionResult = delegate (ApiHttpResult result) 
		{
			if (result.isApiError == true)
			{
				apiManager.ShowApiErrorPopup(result, delegate (UIPopupBase popupBase)
				{
					StartCoroutine(LoadChangeDataList(onComplete));
				});
			}
			else
			{
				StartCoroutine(LoadChangeDataList(onComplete));
			}
		};

		if (apiManager.SyncResult.is_sync_attendance == true)
		{
            apiManager.ShowProgress = true;
			StartCoroutine(apiManager.ApiAttendance(actionResult));

			yield break;
		}

		// A different day of the year from the attendance record date, e.g. record on day 120 and
		// now day 121, marks attendance for sync and starts a new pass.
		if (Singleton<TimeManager>.Instance.Now.DayOfYear != appManager.AttendanceEvent.regdate.DayOfYear)
		{
			apiManager.SyncResult.is_sync_attendance = true;
			StartCoroutine(LoadChangeDataList(onComplete));

			yield break;
		}


		if (apiManager.SyncResult.is_sync_achieve == true)
		{
            apiManager.ShowProgress = true;
			StartCoroutine(apiManager.ApiAchievementList(actionResult));

			yield break;
		}

		if (apiManager.SyncResult.is_sync_postbox == true)
		{
            apiManager.ShowProgress = true;
			StartCoroutine(apiManager.ApiPostBoxList(actionResult));

			yield break;
		}

		if (apiManager.SyncResult.is_sync_friend == true)
		{
            apiManager.ShowProgress = true;
			StartCoroutine(apiManager.ApiGetUserFriendList(actionResult));

			yield break;
		}

		if (apiManager.SyncResult.is_sync_collection == true)
		{
            apiManager.ShowProgress = true;
			StartCoroutine(apiManager.ApiCollection(actionResult));

			yield break;
		}

        apiManager.ShowProgress = false;

        if (onComplete != null)
        {
            onComplete();
        }
    }
    #endregion

    #region Crystal Increase
    /// <summary>
    /// Spawns a tail and a shine under this object and sends the tail along a curved one-second
    /// path to the cash label. The three middle points are pushed sideways by the start-to-cash
    /// vector turned a quarter turn, (y, -x); the second push is scaled by a random 1 to 1.5. At
    /// arrival the tail is destroyed and the shine appears, and the shine is removed one second
    /// later.
    /// </summary>
    public void CrystalIncreaseEFT(Transform start_target)
    {
        GameObject tailEff = NGUITools.AddChild(gameObject, ResourceHelper.LoadPrefab("UI/ef_crystal_tail"));
        GameObject shineEff = NGUITools.AddChild(gameObject, ResourceHelper.LoadPrefab("UI/ef_crystal_shine"));
        Transform cash_target = ui_Cash.transform;
        Transform tailEffTf = tailEff.transform;

        if (start_target != null)
            tailEffTf.position = start_target.position;
        shineEff.transform.position = cash_target.position;

        shineEff.SetActive(false);

        // Example: a start-to-cash vector of (10, 0, 0) gives the sideways vector (0, -10, 0), so
        // the first point is start plus (1, -1, 0).
        Vector3 distStart = cash_target.position - tailEffTf.position;
        Vector3[] middle =
        {
            tailEffTf.position + distStart * 0.1f + new Vector3(distStart.y, -distStart.x, distStart.z)*0.1f,
			tailEffTf.position + distStart * 0.3f + new Vector3(distStart.y, -distStart.x, distStart.z)*0.15f* UnityEngine.Random.Range(1f, 1.5f),
			tailEffTf.position + distStart * 0.6f + new Vector3(distStart.y, -distStart.x, distStart.z) * 0.1f,
            cash_target.position
        };
        Sequence s = new Sequence();

        s.Append(
            HOTween.To(tailEffTf, 1f, new TweenParms().Prop("position", new PlugVector3Path(middle, EaseType.EaseInOutCubic, PathType.Curved))
            .OnComplete(delegate () {
                shineEff.SetActive(true);
                Destroy(tailEff);
            })));
        s.AppendInterval(1f);
        s.AppendCallback(delegate () {
            Destroy(shineEff);
        });
        // At 1.5 s into the sequence, while the shine is still showing, the flag is cleared and
        // UserInfo is raised so the top bar now shows the new cash total.
        s.InsertCallback(1.5f, delegate () {
            is_crystal_increase = false;
            start_target = null;
            AppManager.OnChangeExecute(ApiChangeEventType.UserInfo);
        });

        s.Play();
    }
    #endregion
}
