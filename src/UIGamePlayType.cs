/*
 * Drives the battle-type selection screen. Awake caches child widgets and wires the click
 * handlers. Start fills in the currency, score and tier icon, then either reuses the cached battle
 * event or requests a new one. The event and its refresh time are static, so they outlive this
 * screen; a request is made only when IsBattleEventExpired says so. Once an event is known,
 * SetBattleStage shows the chapter's boss unit, SetBattleTimeInfo shows a countdown and locks or
 * unlocks the single button, BannerTextureSetting loads the banner, and BattleEventTimeCheck
 * refreshes the countdown each minute until expiry triggers a reload.
 */
using UnityEngine;
using System.Collections;
using SimpleJsonFX;
using FGOrangeCommonData;
using System;

public class UIGamePlayType : UIGNBLayer
{
    private UITexture ui_event_banner;
    private UILabel ui_event_time;
    private UILabel ui_battle_money;
    private UILabel ui_battle_point;

    private UISprite btn_single;
    private GameObject ui_lock;
    private UILabel ui_battle_time;

    private Transform trans;
    private DataManager dataManager;

    /// <summary>
    /// Shared across instances of this screen and null until the first successful banner request.
    /// While it is null, IsBattleEventExpired reports expired, SetBattleTimeInfo does nothing and
    /// the banner stays hidden.
    /// </summary>
    private static ApiSpecialDungeon battleEvent;
    /// <summary>
    /// Set to the top of the next hour after each successful load. Once it has passed, the cached
    /// event counts as stale even if its close_date is still ahead.
    /// </summary>
    private static DateTime battleEventNextUpdate;
    private Transform ui_sessionEnd;

    //battle stage Info
    private UISprite ui_tier;
    private UITexture ui_unit_icon;
    private UISprite bg_icon;
    private UISprite ui_property;
    private UISprite ui_grade;
    private UILabel ui_unit_name;
    private UILabel ui_chapter_name;

    void Awake()
    {
        trans = transform;
        dataManager = DataManager.Instance;

        ui_event_banner = trans.FindChild("ui_event_banner").GetComponent<UITexture>();
        // Hidden until BannerTextureSetting has a texture that downloaded without error.
        ui_event_banner.gameObject.SetActive(false);

        ui_event_time = ui_event_banner.transform.FindChild("time").GetComponent<UILabel>();


        ui_battle_money = trans.FindChild("btn_battle_shop/value").GetComponent<UILabel>();
        ui_battle_point = trans.FindChild("btn_tier/value").GetComponent<UILabel>();

        btn_single = trans.FindChild("ui_type/btn_single").GetComponent<UISprite>();
        ui_lock = trans.FindChild("ui_type/btn_single/lock").gameObject;
        ui_battle_time = trans.FindChild("ui_type/btn_single/battle_time").GetComponent<UILabel>();

        FGEventListener.Get(ui_event_banner.gameObject).onClick = OnClickEventBanner;
        FGEventListener.Get(btn_single.gameObject).onClick = OnClickSingle;

        FGEventListener.Get(trans.FindChild("btn_tier").gameObject).onClick = OnClickTier;
        FGEventListener.Get(trans.FindChild("btn_battle_shop").gameObject).onClick = OnClickShop;



        ui_tier = trans.FindChild("btn_tier/tier").GetComponent<UISprite>();

        ui_sessionEnd = trans.FindChild("ui_sessionEnd");

        //battle stage info

        Transform ui_stage_info = trans.FindChild("ui_stage_info");
        ui_unit_icon = ui_stage_info.FindChild("ui_unit/ui_icon").GetComponent<UITexture>();
        bg_icon = ui_stage_info.FindChild("ui_unit/bg_icon").GetComponent<UISprite>();
        ui_property = ui_stage_info.FindChild("ui_unit/ui_property").GetComponent<UISprite>();
        ui_grade = ui_stage_info.FindChild("ui_unit/ui_grade").GetComponent<UISprite>();
        ui_unit_name = ui_stage_info.FindChild("ui_unit_name").GetComponent<UILabel>();
        ui_chapter_name = ui_stage_info.FindChild("ui_chapter_name").GetComponent<UILabel>();


        // Cleared so no countdown shows until SetBattleTimeInfo has an event to measure against.
        ui_battle_time.text = null;
    }

    void Start()
    {
        UIGlobalNavigation.Instance.ShowGNBTitleKey(
            "select_battle_type", GNBTitleType.SubTitle,
            ui_sessionEnd, new Vector3(-6f, -2f, 0f));

        ui_battle_money.text = AppManager.Instance.userInfo.battle_money.ToString();
        ui_battle_point.text = AppManager.Instance.userInfo.ovsobattlescore.ToString();

        // NONE hides the tier icon. Any value not listed keeps the sprite the prefab already had,
        // because the switch has no default.
        switch (AppManager.Instance.userInfo.ovsobattlescoregrade)
        {
            case BattleTierGrade.NONE:
                ui_tier.gameObject.SetActive(false);
                break;
            case BattleTierGrade.BRONZE:
                ui_tier.spriteName = "icon_bronze";
                break;
            case BattleTierGrade.SILVER:
                ui_tier.spriteName = "icon_silver";
                break;
            case BattleTierGrade.GOLD:
                ui_tier.spriteName = "icon_gold";
                break;
            case BattleTierGrade.RAINBOW:
                ui_tier.spriteName = "icon_rainbow";
                break;
        }


        // Resets the shared selection state to non-host multi battle on every Start. OnClickSingle
        // sets the same mode again before it loads the next layer.
        dataManager.IsHost = false;
        dataManager.SelectedPlayMode = GamePlayMode.MultiBattleMode;

        // Runs before the expiry check so a cached event's boss shows at once. With no cached
        // event it blanks the stage widgets, and the success callback in LoadBannerEventData calls
        // it again.
        SetBattleStage();
        // Expired means there is no event, the hourly refresh time has passed, or close_date has
        // passed. Only then is a network request made; otherwise the cached event is shown
        // directly and the minute timer starts here.
        if (IsBattleEventExpired())
        {
            LoadBannerEventData();
        }
        else
        {
            SetBattleTimeInfo();
            BannerTextureSetting();

            StartCoroutine(BattleEventTimeCheck());
        }
    }

    void OnDestroy()
    {
        // The texture is the downloaded one assigned in BannerTextureSetting, so it is destroyed
        // along with this screen. The null check covers a banner that never loaded.
        if (ui_event_banner.mainTexture != null)
        {
            GameObject.Destroy(ui_event_banner.mainTexture);
        }
    }

    void OnClickSingle()
    {
        FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

        DateTime now = TimeManager.Instance.Now;
        // Uses the same inclusive window that SetBattleTimeInfo uses to unlock the button. Inside
        // it, the player moves on to the helper layer. Outside it, an OK popup shows the
        // time-restriction text and closes on any message.
        if (battleEvent.start_date <= now && now <= battleEvent.close_date)
        {
            dataManager.SelectedPlayMode = GamePlayMode.MultiBattleMode;
            UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Quest_Helper);
        }
        else
        {
            UIPopupBase popupBase = UIPopupBase.Push("ui_popup_common_ok");
            popupBase.PopupText = dataManager.GetGameText("text_impossible_time_challenge");
            popupBase.onPopupMessage = (popup) => { UIPopupBase.Pop(popup); };
        }
    }

    void OnClickTier()
    {
        FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

        AppManager appManager = AppManager.Instance;
        UIPopupBase popupBase = UIPopupBase.Push("ui_popup_tier");
        // The description text is used as a format string: win points fill {0} and lose points
        // fill {1}.
        popupBase.PopupText = string.Format(dataManager.GetGameText("text_battle_result_desc"),
            appManager.BattleTierInfo.battle_win_point, appManager.BattleTierInfo.battle_lose_point);

        // Rank values 1 to 4 fill the bronze, silver, gold and rainbow rows in that order. These
        // child paths must exist in the popup prefab.
        UILabel label = popupBase.transform.FindChild("ui_bg/tier/bronze/value").GetComponent<UILabel>();
        label.text = appManager.BattleTierInfo.ovso_battle_rank1.ToString();

        label = popupBase.transform.FindChild("ui_bg/tier/silver/value").GetComponent<UILabel>();
        label.text = appManager.BattleTierInfo.ovso_battle_rank2.ToString();

        label = popupBase.transform.FindChild("ui_bg/tier/gold/value").GetComponent<UILabel>();
        label.text = appManager.BattleTierInfo.ovso_battle_rank3.ToString();

        label = popupBase.transform.FindChild("ui_bg/tier/rainbow/value").GetComponent<UILabel>();
        label.text = appManager.BattleTierInfo.ovso_battle_rank4.ToString();

        popupBase.onPopupMessage = (popup) => { UIPopupBase.Pop(popup); };
    }

    void OnClickShop()
    {
        FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
        UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Battle_Shop);
    }

    void OnClickEventBanner()
    {

    }

    IEnumerator BattleEventTimeCheck()
    {
        // Waits until the next whole minute. At second 45 it waits 60 - 45 = 15 s; at second 0 it
        // waits a full 60 s.
        int diff_mod = 60 - TimeManager.Instance.Now.Second % 60;
        yield return new WaitForSeconds(diff_mod);

        // Each pass refreshes the countdown and then sleeps 60 s. The loop ends only on expiry,
        // and the reload that follows starts a new timer of the same kind once it succeeds.
        while (true)
        {
            if (IsBattleEventExpired())
            {
                break;
            }
            SetBattleTimeInfo();
            yield return new WaitForSeconds(60);
        }

        LoadBannerEventData();
    }

    /// <summary>
    /// Returns true when the cached event is missing or out of date, and only a true result leads
    /// to a server request. The checks run in order: null, the hourly refresh time, then
    /// close_date.
    /// </summary>
    bool IsBattleEventExpired()
    {
        if (battleEvent == null) return true;

        DateTime now = TimeManager.Instance.Now;
        // Forces a reload at least once an hour, even while the event is still open.
        if (battleEventNextUpdate < now)
            return true;

        if (battleEvent.close_date < now)
            return true;

        return false;
    }

    void LoadBannerEventData()
    {
        ApiManager apiManager = ApiManager.Instance;
        // The progress indicator stays up for the request and is hidden first thing in the
        // callback, whatever the outcome.
        apiManager.ShowProgress = true;
        StartCoroutine(ApiManager.Instance.ApiBattleModeBanner(
                        (ApiHttpResult result, ApiSpecialDungeon battleSpecialDungeon) =>
                        {
                            apiManager.ShowProgress = false;
                            // An HTTP failure leaves the screen without a popup. An API error
                            // shows the error popup and leaves once it is dismissed. A result that
                            // is none of the three leaves the screen as it was, with no timer
                            // running.
                            if (result.isHttpStatusError)
                            {
                                OnGNBLayerBack();
                                return;
                            }
                            else if (result.isApiError)
                            {
                                ApiManager.Instance.ShowApiErrorPopup(result,
                                    (popup) => { OnGNBLayerBack(); });
                                return;
                            }
                            else if (result.isSuccess)
                            {

                                DateTime now = TimeManager.Instance.Now;
                                // Truncates now to the hour and adds one hour, so 14:37:20 gives
                                // 15:00:00. It keeps now's Kind so the later comparison uses the
                                // same clock.
                                battleEventNextUpdate = new DateTime(now.Year, now.Month, now.Day, now.Hour, 0, 0, now.Kind).AddHours(1);
                                battleEvent = battleSpecialDungeon;
                                SetBattleStage();
                                SetBattleTimeInfo();
                                BannerTextureSetting();

                                // Restarts the minute timer. On first load none was running, and
                                // when the timer itself triggered the reload it had already left
                                // its loop.
                                StartCoroutine(BattleEventTimeCheck());
                            }
                        }));
    }

    /// <summary>
    /// Counts down to close_date while the event is running and to start_date otherwise; outside
    /// the window the single button is greyed and its lock is shown. For example, 2 days 3 h 5 min
    /// left gives the until-end text followed by "2D 03:05", and under a day it gives only "03:05".
    /// Seconds are dropped, so refreshing once a minute is enough.
    /// </summary>
    void SetBattleTimeInfo()
    {
        string timeStr = null;
        DateTime now = TimeManager.Instance.Now;

        if (battleEvent == null)
        {
            return;
        }

        if (battleEvent.start_date <= now && now <= battleEvent.close_date)
        {
            TimeSpan spanTime = battleEvent.close_date - now;

            btn_single.color = Color.white;
            ui_lock.SetActive(false);

            if (spanTime.Days > 0)
            {
                timeStr = string.Format("{0} {1}D {2:00}:{3:00}",
                    dataManager.GetGameText("text_until_end"), spanTime.Days, spanTime.Hours, spanTime.Minutes);
            }
            else
            {
                timeStr = string.Format("{0} {1:00}:{2:00}",
                    dataManager.GetGameText("text_until_end"), spanTime.Hours, spanTime.Minutes);
            }
        }
        else
        {
            TimeSpan spanTime = battleEvent.start_date - now;

            btn_single.color = Color.gray;
            ui_lock.SetActive(true);

            if (spanTime.Days > 0)
            {
                timeStr = string.Format("{0} {1}D {2:00}:{3:00}",
                    dataManager.GetGameText("text_until_begin"), spanTime.Days, spanTime.Hours, spanTime.Minutes);
            }
            else
            {
                timeStr = string.Format("{0} {1:00}:{2:00}",
                    dataManager.GetGameText("text_until_begin"), spanTime.Hours, spanTime.Minutes);
            }
        }

        ui_battle_time.text = timeStr;
    }

    /// <summary>
    /// Finds the event's chapter and that chapter's boss unit and fills the stage panel. Each
    /// missing link (no event, no chapter or no character) blanks the widgets and shows bg_icon as
    /// a placeholder. The found chapter is also stored on the event's targetChapter.
    /// </summary>
    void SetBattleStage()
    {
        ExChapterData chapterData = null;
        ExCharacterData characterData = null;

        if (battleEvent != null)
        {
            chapterData = dataManager.GetChapterDataById(battleEvent.chapter_id);
            battleEvent.targetChapter = dataManager.GetChapterDataById(battleEvent.chapter_id);
        }

        if (chapterData == null)
        {
            ui_unit_icon.mainTexture = null;
            bg_icon.enabled = true;
            ui_property.spriteName = null;
            ui_grade.spriteName = null;
            ui_unit_name.text = null;
            ui_chapter_name.text = null;
        }
        else
        {
            ui_chapter_name.text = chapterData.Name;
            characterData = dataManager.GetExportCharacter(chapterData.boss_unit_id);
        }

        if (characterData == null)
        {
            ui_unit_icon.mainTexture = null;
            bg_icon.enabled = true;
            ui_property.spriteName = null;
            ui_grade.spriteName = null;
            ui_unit_name.text = null;
        }
        else
        {
            ui_unit_icon.mainTexture = ResourceHelper.LoadCharacterIcon(characterData.resourceData.resIcon);
            bg_icon.enabled = false;
            ui_property.spriteName = SpriteNameHelper.GetElementName(characterData.element);
            ui_grade.spriteName = SpriteNameHelper.GetGradeNameEX(characterData.grade_ex);
            // Sizes the sprite to its native pixels, then scales it to 80%, so its proportions are
            // kept at a smaller size.
            ui_grade.MakePixelPerfect();
            ui_grade.transform.localScale = new Vector3(0.8f, 0.8f);
            ui_unit_name.text = characterData.Name;

        }

    }

    /// <summary>
    /// With no event the banner stays hidden. Otherwise the image at resource_url is loaded from
    /// cache or downloaded, and the banner is shown only if the request reports no error.
    /// </summary>
    void BannerTextureSetting()
    {
        if (battleEvent == null)
        {
            ui_event_banner.gameObject.SetActive(false);
            return;
        }

        AppManager.Instance.LoadFromCacheOrDownload(battleEvent.resource_url, (_www) =>
        {
            // The ui_event_banner check covers a callback that arrives after this screen's widgets
            // have been destroyed.
            if (string.IsNullOrEmpty(_www.error) && ui_event_banner != null)
            {
                ui_event_banner.gameObject.SetActive(true);
                ui_event_banner.mainTexture = _www.texture;
                ui_event_banner.MakePixelPerfect();

                string format = dataManager.GetGameText("banner_string_format");
                string dateformat = dataManager.GetGameText("banner_date_format");
                // Localized texts may be missing. The fallbacks are a "start~close" pattern and a
                // 12-hour time, such as 9:05PM in an English culture.
                if (string.IsNullOrEmpty(format))
                {
                    format = "{0}~{1}";
                }
                // Both dates go through ToUniversalTime before formatting, so the banner shows UTC
                // times rather than device-local ones.
                DateTime startDate = battleEvent.start_date.ToUniversalTime();
                DateTime closeDate = battleEvent.close_date.ToUniversalTime();
                if (string.IsNullOrEmpty(dateformat))
                {
                    dateformat = "h:mmtt";
                }
                ui_event_time.text = string.Format(format, startDate.ToString(dateformat), closeDate.ToString(dateformat));
            }
            // The request object is disposed on every path, after success or error.
            _www.Dispose();
            _www = null;
        });
    }
}
