using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Holoville.HOTween;
using UnityEngine;

public class IntroBase : StateMachineBase
{
    protected UIPanel	root_panel;
    protected UIPanel	ui_intro;
    protected UIPanel   ui_loading;
    protected Transform	transTop;
    protected GameObject ui_main_title;
    protected GameObject ef_main_title;
    protected GameObject ef_main_visual_01;
    protected GameObject ef_main_visual_02;

    protected UIWidget	ui_background;
    protected UITexture	ui_touch_screen;
    protected Transform	transGroup;
    protected UITexture btn_google;
    protected UITexture btn_gamecenter;
    protected UISprite	btn_transfer;
    protected UISprite	btn_logout;
	protected GameObject btn_login_line;
	protected GameObject btn_login_guest;
	protected GameObject btn_login_gamecenter;
	protected GameObject btn_login_self;
	protected UILabel	ui_login_text;
	protected UILabel	ui_guest_text;
	protected GameObject ui_language;
    protected UILabel	ui_version;
    protected UILabel	ui_res_version;
    protected UILabel	ui_user_id;
    protected int		audio_id;
	
    protected AppManager appManager;
    protected ApiManager apiManager;
    protected DataManager dataManager;
    protected FGSoundManager soundManager;
    protected AssetBundleManager assetManager;
    protected NativeManager nativeManager;

    private long userOid;
    public long SaveUserID { get { return userOid;} set { userOid = ((value > 0) ? value : 0); ui_user_id.text = string.Format("ID:{0:0,########}", userOid);}}

    private  bool is_download_start = false;

    private bool is_log_download = false;

    private bool load_success;
    private bool load_start;

    protected virtual void OnBackKey    ()                             { }
    protected virtual void OnBaseStateResult(bool is_success, int error_code) { }

    protected override void OnAwake()
    {
        UIGNBLayer.LayerInfoLoad();

        appManager   = Singleton<AppManager>.Instance;
        apiManager   = Singleton<ApiManager>.Instance;
        dataManager  = Singleton<DataManager>.Instance;
        soundManager = Singleton<FGSoundManager>.Instance;
        assetManager = Singleton<AssetBundleManager>.Instance;
        nativeManager = Singleton<NativeManager>.Instance;

        appManager.LoadStartSoundUpdate(true);
        soundManager.StopAll();
        soundManager.ClearSoundData();
        soundManager.AddSoundData(appManager.defaultSoundList);
        assetManager.FreeAllAssets();

        root_panel = NGUITools.CreateUI(false, 8);
        Transform trans = root_panel.transform;
        ui_intro = trans.FindChild("ui_intro").GetComponent<UIPanel>();
        ui_loading = trans.FindChild("ui_loading").GetComponent<UIPanel>();
        ui_loading.gameObject.SetActive(false);
        transTop = trans.FindChild("ui_intro/ui_top");
        Transform ui = ui_intro.cachedTransform;
        ui_background = ui.FindChild("ui_background").GetComponent<UIWidget>();
        ui_version    = ui.FindChild("ui_version"   ).GetComponent<UILabel>();
        ui_res_version    = ui.FindChild("ui_res_version"   ).GetComponent<UILabel>();
        ui_user_id    = ui.FindChild("ui_user_id"   ).GetComponent<UILabel>();

        ui_touch_screen   = ui.FindChild("ui_touch_screen"  ).GetComponent<UITexture>();
        transGroup        = ui.FindChild("ui_group");
        btn_google = transGroup.FindChild("btn_google").GetComponent<UITexture>();
        btn_gamecenter = transGroup.FindChild("btn_gamecenter").GetComponent<UITexture>();
        btn_transfer   = transGroup.FindChild("btn_transfer"  ).GetComponent<UISprite>();
        btn_logout     = transGroup.FindChild("btn_logout"    ).GetComponent<UISprite>();
        btn_login_line = transGroup.FindChild("btn_login_line").gameObject;
        btn_login_guest = transGroup.FindChild("btn_login_guest").gameObject;

        ui_login_text  = btn_login_line.GetComponentInChildren<UILabel>();
        ui_guest_text  = btn_login_guest.GetComponentInChildren<UILabel>();

        btn_login_gamecenter = transGroup.FindChild("btn_login_gamecenter").gameObject;
        btn_login_self = transGroup.FindChild("btn_login_self").gameObject;

        ui_res_version.gameObject.SetActive(false);
        ui_version.text = string.Format("Ver {0}", "1.0.0");

        ui_language = ui.FindChild("ui_language").gameObject;
		ui_language.SetActive(false);

        SaveUserID = appManager.saveUserID;

        trans.FindChild("ui_main_title_a").gameObject.SetActive(false);
        trans.FindChild("ui_main_title_b").gameObject.SetActive(false);
        trans.FindChild("ui_main_title_c").gameObject.SetActive(false);
        ui_main_title = trans.FindChild("ui_main_title_c").gameObject;
        ui_main_title.SetActive(true);
        trans.FindChild("ui_main_title_c/ef_main_title_01").gameObject.SetActive(true);
    }

    protected void SetEditorUI()
    {
    }
    private void Update ()
    {
	    if (Input.GetKeyUp(KeyCode.Escape))
        {
            var popup = UIPopupBase.CurrentPopup();
            if (popup != null)
            {
                popup.OnKeyBack();
            }
            else
            {
            OnBackKey();
            }
        }
    }

    [Beebyte.Obfuscator.SkipRenameAttribute]
    protected IEnumerator StartStateEnter()
    {
        ui_touch_screen.gameObject.SetActive(false);
        transGroup.gameObject.SetActive(false);
        StartCoroutine(apiManager.ApiGetTodaySay());
        yield return new WaitForSeconds(3.5f);
        audio_id = soundManager.PlayBGM(FGSoundDefine.BGM_TITLE, true, 1f, 0f);
        OnBaseStateResult(true, 0);
    }
    IEnumerator MainAnimationChange()
    {
        Animator animator_01 = ef_main_visual_01.GetComponent<Animator>();
        AnimatorStateInfo animatorStateInfo = animator_01.GetCurrentAnimatorStateInfo(0);
        yield return new WaitForSeconds(animatorStateInfo.length);

        ef_main_visual_02.SetActive(true);
        yield return new WaitForEndOfFrame();
        ef_main_visual_01.SetActive(false);
    }

    [Beebyte.Obfuscator.SkipRenameAttribute]
    protected virtual IEnumerator TouchScreenStateEnter()
    {
        ui_touch_screen.gameObject.SetActive(true);
        ui_language.SetActive(false);
        ui_touch_screen.alpha = 0;
        var tweeners = HOTween.GetTweenersByTarget(ui_touch_screen, true);
		for(int i=0; i<tweeners.Count; ++i)
		{
			tweeners[i].Kill();
		}
        HOTween.To(ui_touch_screen, 1, "alpha", 1f);
        yield return new WaitForSeconds(1.2f);
        TweenParms param = new TweenParms();
        param.Prop("alpha", 0.5f);
        param.Ease(EaseType.EaseOutCubic);
        param.Loops(-1, LoopType.YoyoInverse);
        HOTween.To(ui_touch_screen, 1, param);
    }

    [Beebyte.Obfuscator.SkipRenameAttribute]
    protected IEnumerator GameVersionCheckStateEnter()
    {
        apiManager.ShowProgress = true;
        StartCoroutine(apiManager.ApiGameVersion(result =>
             {
                 apiManager.ShowProgress = false;
                 if (result.isHttpStatusError)
                 {
                     OnBaseStateResult(false, result.errorCode);
                     return;
                 }
                 if (result.isApiError)
                 {
                     apiManager.ShowApiErrorPopup(result, popupBase =>
                     {
                         OnBaseStateResult(false, result.errorCode);
                     });
                     return;
                 }
                 if (appManager.gameVersion == null || appManager.gameVersion.IsDataCheckError() || String.IsNullOrEmpty(appManager.gameVersion.termsVersion))
                 {
                     apiManager.ShowApiErrorPopup(-1, appManager.GetSystemText("network_error"), popupBase =>
                     {
                         OnBaseStateResult(false, -1);
                     });
                     return;
                 }
                 else if (appManager.gameVersion.isNecessariness)
                 {
                     OnBaseStateResult(true, 1);
                     return;
                 }
                 else
                 {
                     appManager.SaveGameVersionData(appManager.gameVersion);
                     OnBaseStateResult(true, 0);
                 }
             }));
        yield break;
    }


    [Beebyte.Obfuscator.SkipRenameAttribute]
    protected virtual IEnumerator LoadingStateEnter()
    {
        apiManager.ShowProgress = false;
        var delay = 1.2f;
        ui_loading.gameObject.SetActive(true);
        HOTween.To(ui_intro, delay, "alpha", 0f);
        HOTween.To(ui_main_title.GetComponent<UIPanel>(), delay, "alpha", 0f);
        SpriteRenderer[] sprites = ui_main_title.GetComponentsInChildren<SpriteRenderer>();
        for (var i = 0; i < sprites.Length; ++i)
        {
            var color = sprites[i].color;
            color.a = 0;
            HOTween.To(sprites[i], delay, "color", color);
        }
        ParticlesAlpha[] particlesAlpha = ui_main_title.GetComponentsInChildren<ParticlesAlpha>(true);
        for (var i = 0; i < particlesAlpha.Length; ++i)
        {
            HOTween.To(particlesAlpha[i], delay, "alpha", 0f);
        }
        particlesAlpha = ui_intro.GetComponentsInChildren<ParticlesAlpha>(true);
        for (var i = 0; i < particlesAlpha.Length; ++i)
        {
            HOTween.To(particlesAlpha[i], delay, "alpha", 0f);
        }
        yield return new WaitForSeconds(delay);
        ui_main_title.SetActive(false);
        ui_intro.gameObject.SetActive(false);
        ui_intro.alpha = 1f;
        OnBaseStateResult(true, 0);
    }
    
    [Beebyte.Obfuscator.SkipRenameAttribute]
    protected virtual IEnumerator LoginStartStateEnter()
    {
        var popup = GetPopupLoading();
        popup.PopupText = appManager.GetSystemText("user_info_check");
        yield return new WaitForSeconds(0.2f);
        StartCoroutine(apiManager.ApiAccountLogin(SaveUserID, (result) =>
            {
                if (result.isHttpStatusError)
                {
                    OnBaseStateResult(false, result.errorCode);
                    return;
                }
                if (result.isApiError)
                {
                    popup.OnPopupCancel();
                    if (result.errorCode == 1007)
                    {
                        OnBaseStateResult(true, result.errorCode);
                        return;
                    }
                    apiManager.ShowApiErrorPopup(result, basePopup =>
                    {
                        OnBaseStateResult(false, result.errorCode);
                    });
                    return;
                }
                else if (!result.isSuccess)
                {
                    popup.OnPopupCancel();
                }
                SaveUserID = appManager.currentUserID;
                appManager.saveUserID = SaveUserID;
                OnBaseStateResult(true, result.errorCode);
            }));
    }


    [Beebyte.Obfuscator.SkipRenameAttribute]
    protected IEnumerator CreateAccountStateEnter()
    {
        GameSave.RemoveSaveFile();
        dataManager.AchievementDicList = new Dictionary<int, bool>();
        dataManager.AchievementWeeklyDicList = new Dictionary<string, bool>();
        dataManager.SaveAchievementDic();
        var popup = UIPopupBase.Push("ui_popup_nickname");
        popup.BGEnable = false;
        popup.popupTween = UIPopupTween.None;
        popup.PopupText = appManager.GetSystemText("please_nickname");
        UILabel label = popup.transform.FindChild("text").GetComponent<UILabel>();
        label.text = string.Format(appManager.GetSystemText("nickname_info"), 8);
        GameObject btn_restore = popup.transform.FindChild("btn_restore").gameObject;
        btn_restore.SetActive(false);
        UILabel text_restore = btn_restore.GetComponentInChildren<UILabel>();
        text_restore.text = appManager.GetSystemText("btn_transfer");

        popup.onPopupMessage = popupBase =>
        {
            if (popupBase.popupParam.msg == UIPopupMsg.Cancel)
            {
            }
            else if (popupBase.popupParam.msg == UIPopupMsg.Custom)
            {
                UIPopupBase.Pop(popupBase);
                OnBaseStateResult(true, 1);
            }
            else
            {
                string nickName = popupBase.PopupText;
                if (Regex.IsMatch(nickName, @"^[^'"";:()/\-+@<>\s]{2,8}$") == false)
                {
                    string errText = appManager.GetSystemText("nickname_rule_text2");
                    UIToastMessage.ShowMessage(errText, UIToastMessage.AlignMode.Top);
                    return;
                }
                var popup_text = UIPopupBase.Push("ui_popup_common_OkCancel");
                popup_text.PopupText = string.Format(Singleton<AppManager>.Instance.GetSystemText("text_nickname_confirm"), nickName);
                popup_text.onPopupMessage = popupTextBase =>
                {
                    if (popupTextBase.popupParam.msg == UIPopupMsg.Ok)
                    {
                        apiManager.ShowProgress = true;
                        StartCoroutine(apiManager.ApiAccountCreate(nickName, result =>
                            {
                                apiManager.ShowProgress = false;
                                UIPopupBase.Pop(popupTextBase);
                                if (result.isHttpStatusError)
                                {
                                    return;
                                }
                                if (result.isApiError)
                                {
                                    apiManager.ShowApiErrorPopup(result);
                                    return;
                                }
                                nativeManager.ADBrixFirstTimeExperience(ADBrixEvent.MAKE_NAME);
                                nativeManager.ADBrixRetention(ADBrixEvent.MAKE_NAME);
                                
                                UIPopupBase.Pop(popupBase);
                                SaveUserID = appManager.currentUserID;
                                appManager.saveUserID = SaveUserID;
                                OnBaseStateResult(true, 0);
                            }));
                    }
                    else
                    {
                        UIPopupBase.Pop(popupTextBase);
                    }
                };
            }
        };
        yield break;
    }

    [Beebyte.Obfuscator.SkipRenameAttribute]
    protected IEnumerator VersionCheckStateEnter()
    {
        yield return null;
        var popup = GetPopupLoading();
        popup.PopupText = appManager.GetSystemText("game_version_check");
        yield return new WaitForSeconds(0.2f);
        StartCoroutine(apiManager.ApiGameVersion(result =>
            {
                apiManager.ShowProgress = false;
                if (result.isHttpStatusError)
                {
                    OnBaseStateResult(false, result.errorCode);
                    return;
                }
				if (result.isApiError)
				{
                    apiManager.ShowApiErrorPopup(result, popupBase =>
                    {
                        OnBaseStateResult(false, result.errorCode);
                    });
				    return;
				}
				if (appManager.gameVersion == null || appManager.gameVersion.IsDataCheckError() || String.IsNullOrEmpty(appManager.gameVersion.termsVersion))
                {
                    apiManager.ShowApiErrorPopup(-1, appManager.GetSystemText("network_error"), popupBase =>
                    {
                        OnBaseStateResult(false, -1);
                    });
                    return;
                }
                else if (appManager.gameVersion.isNecessariness)
                {
                    OnBaseStateResult(true, 1);
                    return;
                }
                else
                {
                    appManager.SaveGameVersionData(appManager.gameVersion);
                    OnBaseStateResult(true, 0);
                }
            }));
    }

    [Beebyte.Obfuscator.SkipRenameAttribute]
    protected IEnumerator NewVersionStateEnter()
    {
        var popup = UIPopupBase.Push(UIPopupPrefab.Ok);
        popup.IsKeyBackUsed = false;
        popup.popupTween = UIPopupTween.None;
        popup.PopupText = appManager.GetSystemText("new_app_version");
        popup.onPopupMessage = popupBase =>
            {
                Application.OpenURL(appManager.gameVersion.force_update_url);
            };
        yield break;
    }

    [Beebyte.Obfuscator.SkipRenameAttribute]
    protected IEnumerator ResourceUpdateStateEnter()
    {
        if (!is_log_download)
        {
            is_log_download = true;
            Singleton<NativeManager>.Instance.PTSendEventType(PartyTrackEvent.Flow_03_Download);
        }

        yield return null;
        var newDownList = new List<ApiResourceVersion>();
        for (int i = 0; i < appManager.gameVersion.resourceList.Count; ++i)
        {
            ApiResourceVersion res_version = appManager.gameVersion.resourceList[i];
            if (!Caching.IsVersionCached(res_version.url, res_version.VersionInt))
            {
                newDownList.Add(res_version);
            }
            else
            {
                Caching.MarkAsUsed(res_version.url, res_version.VersionInt);
            }
        }

        var agree_key = "download_agree";
        if (!PlayerPrefs.HasKey(agree_key))
        {
            var is_download_agree = false;
            var ui_popup = UIPopupBase.Push(UIPopupPrefab.Ok);

            ui_popup.PopupText = appManager.GetSystemText("alert_download_msg");
            ui_popup.popupTween = UIPopupTween.Tween;
            ui_popup.onPopupMessage = popupBase =>
            {
                UIPopupBase.Pop(popupBase);
                is_download_agree = true;
                PlayerPrefs.SetInt(agree_key, 1);
                PlayerPrefs.Save();
            };
            while (is_download_agree == false)
            {
                yield return null;
            }
        }

        UIPopupDownload popupDownload = null;
        if (newDownList.Count > 0)
        {
            if(popupLoading!=null)
            {
                popupLoading.OnPopupCancel();
            }
            popupDownload = GetPopupDownload();
            if (!is_download_start)
            {
                is_download_start = true;
            }
        }
        StartCoroutine(assetManager.DownloadGameResources(newDownList, (success, error_msg) =>
            {
                if (success == false)
                {
                    if(popupDownload!=null)
                    {
                        popupDownload.OnPopupCancel();
                    }
                    apiManager.ShowApiErrorPopup(-1, appManager.GetSystemText("network_error"), popupBase =>
                    {
                        OnBaseStateResult(false, -1);
                    });
                    return;
                }
                StartCoroutine(assetManager.DownloadGameResources(appManager.gameVersion.resourceList, (is_success, err_msg) =>
                    {
                        if (popupDownload != null)
                        {
                            popupDownload.OnPopupCancel();
                        }
                        if (is_success == false)
                        {
                            apiManager.ShowApiErrorPopup(-1, appManager.GetSystemText("network_error"), popupBase =>
                            {
                                OnBaseStateResult(false, -1);
                            });
                            return;
                        }
                       OnBaseStateResult(true, 0);
                    }));
            },
            (index, progress) =>
                {
                    popupDownload.progress = progress;
                    popupDownload.SetDownloadCount(index+1,newDownList.Count);
                }));
    }

    [Beebyte.Obfuscator.SkipRenameAttribute]
    protected virtual IEnumerator AssetBundleLoadStateEnter()
    {
        var popup = GetPopupLoading();
        popup.PopupText = appManager.GetSystemText("game_config_load");
        yield return new WaitForSeconds(0.2f);
        appManager.UpdateAppConfigsData();
        dataManager.loadedData = false;
        yield return StartCoroutine(dataManager.LoadData());

        soundManager.LoadSound();

		#if UNITY_ANDROID
        LanguageCode langCode = (LanguageCode)AppManager.LanguageType;
        UILocaleTexture. SetLanguageCode(langCode);
        UILocaleSprite.LoadLocaleAtlas(langCode);
		#endif

        OnBaseStateResult(true, 0);
    }

    [Beebyte.Obfuscator.SkipRenameAttribute]
    protected IEnumerator LoadUserInfoStateEnter()
    {
        var popup = GetPopupLoading();
        popup.PopupText = appManager.GetSystemText("user_info_check");
        StartCoroutine(apiManager.ApiGetUserInfo(result =>
            {
                if (result.isHttpStatusError)
                {
                    OnBaseStateResult(false, result.errorCode);
                    return;
                }
                if (result.isApiError)
                {
                    popup.OnPopupCancel();
                    apiManager.ShowApiErrorPopup(result, popupBase =>
                    {
                        OnBaseStateResult(false, result.errorCode);
                    });
                    return;
                }
                if (string.IsNullOrEmpty(appManager.userInfo.nickname))
                {
                    popup.OnPopupCancel();
                    OnBaseStateResult(true, 1);
                    return;
                }
                OnBaseStateResult(true, 0);
            }));
        yield break;
    }

    [Beebyte.Obfuscator.SkipRenameAttribute]
    protected IEnumerator LoadGameDataStateEnter()
    {
        var popup = GetPopupLoading();
        popup.PopupText = appManager.GetSystemText("server_connecting");
        load_success = load_start = false;
        while (load_success == false)
        {
            if (load_start == false)
            {
                load_start = true;
                StartCoroutine(apiManager.ApiPurchaseCrystalInfo(ApiLoadDataResult));
            }
            yield return null;
        }
        load_success = load_start = false;
        while (load_success == false)
        {
            if (load_start == false)
            {
                load_start = true;
                StartCoroutine(apiManager.ApiPurchaseMonthlyAmount(ApiLoadDataResult));
            }
            yield return null;
        }
        load_success = load_start = false;
        while (load_success == false)
        {
            if (load_start == false)
            {
                load_start = true;
                StartCoroutine(apiManager.ApiGetUnitList(ApiLoadDataResult));
            }
            yield return null;
        }
        
        load_success = load_start = false;
        while (load_success == false)
        {
            if (load_start == false)
            {
                load_start = true;
                StartCoroutine(apiManager.ApiTeamListLoad(ApiLoadDataResult));
            }
            yield return null;
        }
        load_success = load_start = false;
        while (load_success == false)
        {
            if (load_start == false)
            {
                load_start = true;
                StartCoroutine(apiManager.ApiClearStageList(ApiLoadDataResult));
            }
            yield return null;
        }

        load_success = load_start = false;
        while (load_success == false)
        {
            if (load_start == false)
            {
                load_start = true;
                StartCoroutine(apiManager.ApiOutCellTeamListLoad(ApiLoadDataResult));
            }
            yield return null;
        }

        load_success = load_start = false;
        while (load_success == false)
        {
            if (load_start == false)
            {
                load_start = true;
                StartCoroutine(apiManager.ApiOutCellClearList(ApiLoadDataResult));
            }
            yield return null;
        }

        load_success = load_start = false;
        while (load_success == false)
        {
            if (load_start == false)
            {
                load_start = true;
                StartCoroutine(apiManager.ApiAttendance(ApiLoadDataResult));
            }
            yield return null;
        }
        
        load_success = load_start = false;
        while (load_success == false)
        {
            if (load_start == false)
            {
                load_start = true;
                StartCoroutine(apiManager.ApiAchievementList(ApiLoadDataResult));
            }
            yield return null;
        }
        
        load_success = load_start = false;
        while (load_success == false)
        {
            if (load_start == false)
            {
                load_start = true;
                StartCoroutine(apiManager.ApiPostBoxList(ApiLoadDataResult));
            }
            yield return null;
        }

        load_success = load_start = false;
        while (load_success == false)
        {
            if (load_start == false)
            {
                load_start = true;
                StartCoroutine(apiManager.ApiGetUserFriendList(ApiLoadDataResult));
            }
            yield return null;
        }
        
        load_success = load_start = false;
        while (load_success == false)
        {
            if (load_start == false)
            {
                load_start = true;
                StartCoroutine(apiManager.ApiCollection(ApiLoadDataResult));
            }
            yield return null;
        }

        load_success = load_start = false;
        while (load_success == false)
        {
            if (load_start == false)
            {
                load_start = true;
                StartCoroutine(apiManager.ApiGetCubeList(ApiLoadDataResult));
            }
            yield return null;
        }

        load_success = load_start = false;
        while (load_success == false)
        {
            if (load_start == false)
            {
                load_start = true;
                StartCoroutine(apiManager.ApiEpisodeList(ApiLoadDataResult));
            }
            yield return null;
        }

        load_success = load_start = false;
        while (load_success == false)
        {
            if (load_start == false)
            {
                load_start = true;
                StartCoroutine(apiManager.ApiEventInfomation(ApiLoadDataResult));
            }
            yield return null;
        }

        load_success = load_start = false;
        while (load_success == false)
        {
            if (load_start == false)
            {
                load_start = true;
                StartCoroutine(apiManager.ApiEventBannerList(ApiLoadDataResult));
            }
            yield return null;
        }

        load_success = load_start = false;
        while (load_success == false)
        {
            if (load_start == false)
            {
                load_start = true;
                StartCoroutine(apiManager.ApiOutCellTowerBanner(ApiLoadDataResult));
            }
            yield return null;
        }

        if (appManager.crystalProduct != null)
        {
            var package_list = appManager.crystalProduct.package_info;
            if (package_list != null)
            {
                WWW www = null;
                for (var i = 0; i < package_list.Count; ++i)
                {
                    var item = package_list[i];
                    if (!String.IsNullOrEmpty(item.image))
                    {
                        www = appManager.LoadFromCacheOrDownload(item.image);
                        yield return www;
                        www = null;
                    }
                    if (!String.IsNullOrEmpty(item.image_main))
                    {
                        www = appManager.LoadFromCacheOrDownload(item.image_main);
                        yield return www;
                        www = null;
                    }
                    if (!String.IsNullOrEmpty(item.image_sub))
                    {
                        www = appManager.LoadFromCacheOrDownload(item.image_sub);
                        yield return www;
                        www = null;
                    }
                }
            }
        }

        for (var i = 0; i < appManager.bannerMainList.Count; ++i)
        {
            if (AppManager.IsCached(appManager.bannerMainList[i].resource_url) == false)
            {
                WWW www = appManager.LoadFromCacheOrDownload(appManager.bannerMainList[i].resource_url);
                yield return www;
                www = null;
            }
        }
        for (var i = 0; i < appManager.bannerMainList.Count; ++i)
        {
            if (AppManager.IsCached(appManager.bannerMainList[i].resource_url) == false)
            {
                WWW www = appManager.LoadFromCacheOrDownload(appManager.bannerMainList[i].resource_url);
                yield return www;
                www = null;
            }
        }
        for (var i = 0; i < appManager.bannerShopList.Count; ++i)
        {
            if (AppManager.IsCached(appManager.bannerShopList[i].resource_url) == false)
            {
                WWW www = appManager.LoadFromCacheOrDownload(appManager.bannerShopList[i].resource_url);
                yield return www;
                www = null;
            }
        }
        for (var i = 0; i < appManager.bannerFriendList.Count; ++i)
        {
            if (AppManager.IsCached(appManager.bannerFriendList[i].resource_url) == false)
            {
                WWW www = appManager.LoadFromCacheOrDownload(appManager.bannerFriendList[i].resource_url);
                yield return www;
                www = null;
            }
        }

        for (var i = 0; i < appManager.GachaEvent.Count; ++i)
        {
            if (appManager.GachaEvent[i].event_banner_img_array != null)
            {
                for (int j = 0; j < appManager.GachaEvent[i].event_banner_img_array.Length; ++j)
                {
                    if (AppManager.IsCached(appManager.GachaEvent[i].event_banner_img_array[j]) == false)
                    {
                        WWW www =
                            appManager.LoadFromCacheOrDownload(appManager.GachaEvent[i].event_banner_img_array[j]);
                        yield return www;
                        www = null;
                    }
                }
            }
        }

        if (appManager.userInfo.tutorial_level == -1)
        {
            load_success = load_start = false;
            while (load_success == false)
            {
                if (load_start == false)
                {
                    load_start = true;
                    StartCoroutine(apiManager.ApiTutorialLevel(0, ApiLoadDataResult));
                }
                yield return null;
            }
            Singleton<NativeManager>.Instance.PTSendEventType(PartyTrackEvent.Flow_08_Tutorial_Start);
        }

        popup.OnPopupCancel();
        OnBaseStateResult(true, 0);
    }

    private void ApiLoadDataResult(ApiHttpResult result)
    {
        if (result.isHttpStatusError)
        {
            load_start = false;
            return;
        }
        if (result.isApiError)
        {
            popupLoading.OnPopupCancel();
            apiManager.ShowApiErrorPopup(result, popupBase =>
            {
                GetPopupLoading();
                load_start = false;
            });
            return;
        }
        load_success = true;
    }

    [Beebyte.Obfuscator.SkipRenameAttribute]
    protected IEnumerator CheckSaveGameStateEnter()
    {
        if (GameSave.Exists())
        {
            var popup = UIPopupBase.Push("ui_popup_common_OkCancel");
            popup.PopupText = dataManager.GetGameText("text_save_game_play");
            var localText = popup.transform.FindChild("btn_ok/Label").GetComponent<UILocaleText>();
            localText.findKey = "btn_yes";
            localText.ApplyLableValue();
            localText = popup.transform.FindChild("btn_cancel/Label").GetComponent<UILocaleText>();
            localText.findKey = "btn_no";
            localText.ApplyLableValue();
            popup.onPopupMessage = popupBase =>
            {
                UIPopupBase.Pop(popupBase);
                if (popupBase.popupParam.msg == UIPopupMsg.Ok)
                {
                    GameSaveData saveData;
                    var resultLoad = GameSave.Load(out saveData);
                    if (resultLoad != GameSave.ResultLoad.SUCESS)
                    {
                        var error = UIPopupBase.Push("ui_popup_common_ok");
                        error.PopupTextKey = "savedata_error";
                        error.onPopupMessage = popupError =>
                        {
                            GameSave.RemoveSaveFile();
                            UIPopupBase.Pop(popupError);
                            OnBaseStateResult(true, 0);
                        };
                    }
                    else
                    {
                        GameSave.SaveGameMode = true;
                         SceneHelper.LoadScene(SceneMode.LoadingUI);
                    }
                }
                else
                {
                    if (TutorialManager.SetEventMessage(TutorialEvent.TutorialSave))
                    {
                        var popupCheck = UIPopupBase.Push("ui_popup_common_OkCancel");
                        popupCheck.PopupText = dataManager.GetGameText("text_tutorial_exit");
                        localText = popupCheck.transform.FindChild("btn_ok/Label").GetComponent<UILocaleText>();
                        localText.findKey = "btn_yes";
                        localText.ApplyLableValue();
                        localText = popupCheck.transform.FindChild("btn_cancel/Label").GetComponent<UILocaleText>();
                        localText.findKey = "btn_no";
                        localText.ApplyLableValue();
                        popupCheck.onPopupMessage = popupCheckBase =>
                        {
                            if (popupCheckBase.popupParam.msg == UIPopupMsg.Ok)
                            {
                                GameSave.RemoveSaveFile();
                                OnBaseStateResult(true, 0);
                            }
                            else
                            {
                                nativeManager.ADBrixFirstTimeExperience(ADBrixEvent.TUTORIAL_FAIL);
                                StartCoroutine(CheckSaveGameStateEnter());
                            }
                            UIPopupBase.Pop(popupCheckBase);
                        };
                    }
                    else
                    {
                        GameSave.RemoveSaveFile();
                        OnBaseStateResult(true, 0);
                    }
                }
            };
        }
        else
        {
            OnBaseStateResult(true, 0);
        }
        yield return null;
    }



    [Beebyte.Obfuscator.SkipRenameAttribute]
    protected virtual IEnumerator ExitStateEnter()
    {
        var delay = 1.2f;
        soundManager.FadeToVolume(audio_id, delay, 0f);
        HOTween.To(ui_loading, delay, "alpha", 0f);
        yield return new WaitForSeconds(delay);
        ResourceHelper.ClearCache();
        MainGNBScene.loadGNBLayer = GNBLayerMode.GNB_Main;
        {
            if(!TutorialManager.SetEventMessage(TutorialEvent.Prologue))
            {
                SceneHelper.LoadScene(SceneMode.MainGNB);
            }
            else
            {
                Singleton<NativeManager>.Instance.PTSendEventType(PartyTrackEvent.Flow_06_Prologue);
                SceneHelper.LoadScene(SceneMode.Prologue);
            }
        }
        
    }

    [Beebyte.Obfuscator.SkipRenameAttribute]
    protected IEnumerator NetworkErrorStateEnter()
    {
        CurrentState = lastState;
        yield break;
    }

    protected UIPopupBase GetPopupRestore()
    {
        var popup = UIPopupBase.Push("ui_popup_topBottom_OkCancel");
        popup.PopupTitle = appManager.GetSystemText("backup_restore_text");
        popup.PopupText = appManager.GetSystemText("backup_confirm");
        var btn_cancel = popup.transform.FindChild("btn_cancel").GetComponentInChildren<UILabel>();
        btn_cancel.text = appManager.GetSystemText("btn_no");
        var btn_ok = popup.transform.FindChild("btn_ok").GetComponentInChildren<UILabel>();
        btn_ok.text = appManager.GetSystemText("btn_yes");
        return popup;
    }

    private UIPopupGameLoad popupLoading;

    private static PopupMessage cachedPopupMessage;

    protected UIPopupGameLoad GetPopupLoading()
    {
        if(popupLoading==null)
        {
            popupLoading = UIPopupBase.Push("ui_popup_loading") as UIPopupGameLoad;
            popupLoading.BGEnable = false;
            popupLoading.PopupText = appManager.GetSystemText("server_connecting");
            popupLoading.onPopupMessage = popupBase=>
                {
                    popupLoading.PopupEnable = false;
                };
        }
        else
        {
            if(popupLoading.PopupEnable==false)
            {
                popupLoading.PopupEnable = true;
                popupLoading.PopupOpen();
            }
        }
        return popupLoading;
    }

    UIPopupDownload GetPopupDownload()
    {
        var popup = (UIPopupDownload)UIPopupBase.Push("ui_popup_download");
        popup.BGEnable = false;
        popup.PopupTitle = appManager.GetSystemText("patch_downloading");
        popup.PopupText = appManager.GetSystemText("transfer_r\u200Becommendation");
        popup.onPopupMessage = popupBase=>
        {
            UIPopupBase.Pop(popupBase);
        };
        return popup;
    }
}
