/*
 * Drives the out-cell tower event screen: a scrollable list of tower stages, a point gauge with
 * three reward levels, a point-reward gacha button and a ranking button. Awake caches singletons,
 * UI references and per-stage boss and reward characters, and Start hands control to
 * LoadOutCellInfo. LoadOutCellInfo makes sure tower info and the clear list belong to the same
 * tower, refetching and re-entering itself when they differ, and then fills the reset label, the
 * stage list and the point gauge. UpdateOutcellPoint compares the points saved in PlayerPrefs with
 * the current tower points and animates the gauge one level per pass. The gacha and stage-click
 * handlers feed back into that flow through API callbacks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Holoville.HOTween;
using CommonBattleData;

public class UIOutCellList : UIGNBLayer
{
    /// <summary>
    /// Number of point thresholds; a point level runs from 0 to this value, and level POINT_LV_MAX
    /// is shown as "MAX".
    /// </summary>
    private const int POINT_LV_MAX = 3;

    private AppManager appManager;
    private ApiManager apiManager;
    private DataManager dataManager;
    private TimeManager timeManager;

    private GameObject prefabTowerItem;
    private Transform trans;
    private UISprite btn_rank;

    private UILabel reset_label;
    private UILabel ui_get_point;
    private UILabel ui_max_point;
    private UILabel ui_lv;
    private UIProgressBar ui_point_gage;

    private UIGridReuse contents;

    /// <summary>
    /// Stage rows for the list, loaded once in Awake; its index lines up with bossUserDataList and
    /// rewardUserDataList.
    /// </summary>
    [SerializeField]
    private List<ExOutCellStage> outcellStageList;
    private List<UserCharacter> bossUserDataList;
    private List<UserCharacter> rewardUserDataList;

    /// <summary>
    /// Fill of the point gauge, read and written straight on the progress bar; values used here run
    /// from 0 to 1.
    /// </summary>
    public float PointProgress
    {
        get { return ui_point_gage.value; }
        set { ui_point_gage.value = value; }
    }
    
    /// <summary>
    /// Point thresholds for levels 1 to 3, filled in UpdateOutcellPoint; the fourth slot repeats
    /// the level-3 threshold so that indexing by a level of 3 stays inside the array.
    /// </summary>
    private int[] towerLevelPoints = new int[4];
    /// <summary>
    /// Point level reached by the current tower points (0 to 3), recomputed by UpdateOutcellPoint
    /// and sent to the gacha API.
    /// </summary>
    private int currentPointLv;

    private ApiOutCellTowerInfo towerInfo;

    /// <summary>
    /// Downloaded banner textures, destroyed in OnDestroy together with this screen.
    /// </summary>
    private List<Texture> unloadTextureList = new List<Texture>();

    /// <summary>
    /// Builds two lists that run parallel to outcellStageList, one boss character per stage and one
    /// reward character or null, so OnMakeReuseCell can index all three with the same cell index.
    /// </summary>
    private void Awake()
    {
        appManager = Singleton<AppManager>.Instance;
        apiManager = Singleton<ApiManager>.Instance;
        dataManager = Singleton<DataManager>.Instance;
        timeManager = Singleton<TimeManager>.Instance;

        trans = transform;

        ui_point_gage = trans.FindChild("ui_point_gage").GetComponent<UIProgressBar>();

        ui_get_point = trans.FindChild("ui_get_point").GetComponent<UILabel>();
        ui_max_point = trans.FindChild("ui_max_point").GetComponent<UILabel>();
        ui_lv = trans.FindChild("ui_lv").GetComponent<UILabel>();

        contents = trans.FindChild("ui_list/ui_scroll/contents").GetComponent<UIGridReuse>();

        btn_rank = trans.FindChild("btn_ranking").GetComponent<UISprite>();
        FGEventListener.Get(btn_rank.gameObject).onClick = OnClickBtnRanking;

        FGEventListener.Get(trans.FindChild("btn_detail").gameObject).onClick = OnClickBtnDetail;
        FGEventListener.Get(trans.FindChild("btn_outcell_gacha").gameObject).onClick = OnClickBtnGacha;

        prefabTowerItem = ResourceHelper.LoadPrefab("prefabs/Unit/ui_outcell_item");

        reset_label = trans.FindChild("reset_label").GetComponent<UILabel>();

        outcellStageList = dataManager.OutCellStageDataList();

        bossUserDataList = new List<UserCharacter>();
        rewardUserDataList = new List<UserCharacter>();
        if (outcellStageList != null)
        {
            for (int i = 0; i < outcellStageList.Count; i++)
            {
                ExCharacterData boss = dataManager.GetExportCharacter(outcellStageList[i].StageData.boss_unit_id);
                UserCharacter bossUser = new UserCharacter(boss);
                bossUserDataList.Add(bossUser);

                // Only a reward_once value above 6 is looked up as a character; any other value
                // stores null so the lists keep the same length.
                if (outcellStageList[i].reward_once > 6)
                {
                    ExCharacterData reward = dataManager.GetExportCharacter(outcellStageList[i].reward_once);
                    UserCharacter rewardUser = new UserCharacter(reward);
                    rewardUserDataList.Add(rewardUser);
                }
                else
                {
                    rewardUserDataList.Add(null);
                }
            }
        }
    }

    public override LayerBGType GetLayerBGType()
    {
        return LayerBGType.BG_OutCell;
    }

    /// <summary>
    /// Destroys each banner texture that LoadGachaBanner added to unloadTextureList.
    /// </summary>
    private void OnDestroy()
    {
        for (int i = 0; i < unloadTextureList.Count; i++)
        {
            Object.Destroy(unloadTextureList[i]);
        }
    }

    /// <summary>
    /// Opens the ranking layer while the event is running; after the end time it only grays the
    /// button.
    /// </summary>
    private void OnClickBtnRanking()
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

        // CheckEventTime reads towerInfo, which is set by LoadOutCellInfo.
        if (CheckEventTime())
        {
            UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.OutCell_Ranking);
        }
        else
        {
            btn_rank.color = Color.gray;
        }
    }

    /// <summary>
    /// Shows the level-up reward popup with a title only; closing it just pops it.
    /// </summary>
    private void OnClickBtnDetail()
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
        
        UIPopupTowerPointReward popup = UIPopupBase.Push("ui_popup_tower_point_reward") as UIPopupTowerPointReward;
        popup.PopupTitleKey = "text_outcell_levelupreward";
        popup.PopupTextKey = string.Empty;
        popup.onPopupMessage = (popupBase) =>
        {
            UIPopupBase.Pop(popupBase);
        };
    }

    /// <summary>
    /// Asks for confirmation before the point gacha and relabels the shared OK/Cancel popup as
    /// Yes/No.
    /// </summary>
    private void OnClickBtnGacha()
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

        UIPopupBase popup = UIPopupBase.Push("ui_popup_common_OkCancel");
        popup.PopupTextKey = "text_outcell_gachawarning";

        UILocaleText text = null;
        text = popup.transform.FindChild("btn_ok/Label").GetComponent<UILocaleText>();
        text.findKey = "btn_yes";
        text.ApplyLableValue();
        text = popup.transform.FindChild("btn_cancel/Label").GetComponent<UILocaleText>();
        text.findKey = "btn_no";
        text.ApplyLableValue();

        // The popup is popped before its result is read, and only Ok starts the gacha.
        popup.onPopupMessage = (popupBase) =>
        {
            UIPopupBase.Pop(popupBase);
            switch (popupBase.popupParam.msg)
            {
                case UIPopupMsg.Ok:
                    TowerPointGacha();
                    break;
            }
        };
    }

    /// <summary>
    /// Spends the current point level on the gacha; nothing happens at level 0.
    /// </summary>
    private void TowerPointGacha()
    {
        if (currentPointLv > 0)
        {
            apiManager.ShowProgress = true;
            StartCoroutine(apiManager.ApiOutCellGacha(currentPointLv, (unitList, result) =>
            {
                apiManager.ShowProgress = false;

                if (result.isHttpStatusError)
                {
                    return;
                }

                if (result.isApiError)
                {
                    apiManager.ShowApiErrorPopup(result);
                    return;
                }

                // On success the saved point is reset to 0, so the next UpdateOutcellPoint pass
                // starts from 0 and does not reuse the older value.
                if (result.isSuccess)
                {
                    PlayerPrefs.SetInt("last_outcell_point", 0);
                    PlayerPrefs.Save();
                    PopupGachaProduction(unitList);
                    StartCoroutine(UpdateOutcellPoint());
                }
            }));
        }
    }

    /// <summary>
    /// Puts the sub-title next to the ranking button, then starts the load chain that fills the
    /// screen.
    /// </summary>
    private void Start()
    {
        UIGlobalNavigation.Instance.ShowGNBTitleKey("text_outcell_tower", GNBTitleType.SubTitle, btn_rank.transform, new Vector3(-100, 0f));
        LoadOutCellInfo();
    }

    /// <summary>
    /// Requests the line ranking; on success it rebuilds the stage list, and on an HTTP error or
    /// after the API error popup it leaves the layer.
    /// </summary>
    private void LoadLineRankList()
    {
        apiManager.ShowProgress = true;
        StartCoroutine(apiManager.ApiOutCellRankingWithLine(result =>
        {
            apiManager.ShowProgress = false;

            if (result.isHttpStatusError)
            {
                OnGNBLayerBack();
                return;
            }

            if (result.isApiError)
            {
                apiManager.ShowApiErrorPopup(result, popupBase =>
                {
                    OnGNBLayerBack();
                });
                return;
            }

            if (result.isSuccess)
            {
                LoadContantsList();
            }
        }));
    }

    /// <summary>
    /// Each path that succeeds ends in the same three steps: SetOutCellOpenTime, LoadContantsList
    /// and UpdateOutcellPoint. If no tower info is cached it is fetched first; if cached info is
    /// past next_begintime it is dropped and the method runs again; if the newest cleared tower
    /// differs from the current tower, the clear list is refetched first.
    /// </summary>
    private void LoadOutCellInfo()
    {
        // Until SetOutCellOpenTime adds the remaining time, the label shows the plain reset text.
        reset_label.text = dataManager.GetGameText("text_outcell_reset");
        if (appManager.OutCellTowerInfo == null)
        {
            apiManager.ShowProgress = true;
            StartCoroutine(apiManager.ApiOutCellEventInfo(result =>
            {
                apiManager.ShowProgress = false;

                if (result.isHttpStatusError)
                {
                    OnGNBLayerBack();
                    return;
                }

                if (result.isApiError)
                {
                    apiManager.ShowApiErrorPopup(result, popupBase =>
                    {
                        OnGNBLayerBack();
                    });
                    return;
                }

                if (result.isSuccess)
                {
                    // Only the first tower entry is used; an empty list shows a "no data" popup
                    // and leaves the layer.
                    towerInfo = appManager.OutCellTowerInfo.FirstOrDefault();
                    if (towerInfo == null)
                    {
                        UIPopupBase popup = UIPopupBase.Push("ui_popup_common_ok");
                        popup.PopupTextKey = "no_data";
                        popup.onPopupMessage = (popupBase) =>
                        {
                            UIPopupBase.Pop(popupBase);
                            OnGNBLayerBack();
                        };
                        return;
                    }

                    // The clear list is sorted by tower_id in descending order, so First() is the
                    // highest tower id cleared; if it does not match the current tower, the list
                    // is refetched before drawing.
                    if (dataManager.OutCellClearList.Count > 0)
                    {
                        List<ApiClearOutCell> clearList = dataManager.OutCellClearList.OrderByDescending((a) => { return a.tower_id; }).ToList();
                        if (towerInfo.tower_id != clearList.First().tower_id)
                        {
                            apiManager.ShowProgress = true;
                            StartCoroutine(apiManager.ApiOutCellClearList(resultClearList =>
                            {
                                apiManager.ShowProgress = false;

                                if (resultClearList.isHttpStatusError)
                                {
                                    OnGNBLayerBack();
                                    return;
                                }

                                if (resultClearList.isApiError)
                                {
                                    apiManager.ShowApiErrorPopup(resultClearList, popupBase =>
                                    {
                                        OnGNBLayerBack();
                                    });
                                    return;
                                }

                                if (resultClearList.isSuccess)
                                {
                                    SetOutCellOpenTime();
                                    LoadContantsList();
                                    StartCoroutine(UpdateOutcellPoint());
                                }
                            }));
                        }
                        else
                        {
                            SetOutCellOpenTime();
                            LoadContantsList();
                            StartCoroutine(UpdateOutcellPoint());
                        }

                    }
                    else
                    {
                        SetOutCellOpenTime();
                        LoadContantsList();
                        StartCoroutine(UpdateOutcellPoint());
                    }
                }
            }));
        }
        else
        {
            towerInfo = appManager.OutCellTowerInfo.FirstOrDefault();
            if (towerInfo == null)
            {
                UIPopupBase popup = UIPopupBase.Push("ui_popup_common_ok");
                popup.PopupTextKey = "no_data";
                popup.onPopupMessage = (popupBase) =>
                {
                    UIPopupBase.Pop(popupBase);
                    OnGNBLayerBack();
                };
                return;
            }

            // Once the next period has started, the ranking cache and the cached tower info are
            // cleared and the clear list is refreshed, so the recursive call takes the fetch
            // branch.
            if (timeManager.Now >= towerInfo.next_begintime)
            {
                Singleton<DataManager>.Instance.OutCellRankingList = null;
                StartCoroutine(apiManager.ApiOutCellClearList(result =>
                {
                    if (result.isHttpStatusError)
                    {
                        OnGNBLayerBack();
                        return;
                    }

                    if (result.isApiError)
                    {
                        apiManager.ShowApiErrorPopup(result, popupBase =>
                        {
                            OnGNBLayerBack();
                        });
                        return;
                    }

                    if (result.isSuccess)
                    {
                        appManager.OutCellTowerInfo = null;
                        LoadOutCellInfo();
                    }
                }));
            }
            else
            {
                if (dataManager.OutCellClearList.Count > 0)
                {
                    List<ApiClearOutCell> clearList = dataManager.OutCellClearList.OrderByDescending((a) => { return a.tower_id; }).ToList();
                    // After the clear list is refreshed the method runs again, with tower info
                    // still cached, and repeats the tower_id comparison.
                    if (towerInfo.tower_id != clearList.First().tower_id)
                    {
                        StartCoroutine(apiManager.ApiOutCellClearList(resultClearList =>
                        {
                            if (resultClearList.isHttpStatusError)
                            {
                                OnGNBLayerBack();
                                return;
                            }

                            if (resultClearList.isApiError)
                            {
                                apiManager.ShowApiErrorPopup(resultClearList, popupBase =>
                                {
                                    OnGNBLayerBack();
                                });
                                return;
                            }

                            if (resultClearList.isSuccess)
                            {
                                LoadOutCellInfo();
                            }
                        }));
                    }
                    else
                    {
                        SetOutCellOpenTime();
                        LoadContantsList();
                        StartCoroutine(UpdateOutcellPoint());
                    }
                }
                else
                {
                    SetOutCellOpenTime();
                    LoadContantsList();
                    StartCoroutine(UpdateOutcellPoint());
                }
            }
        }
    }

    /// <summary>
    /// True up to and including endtime.
    /// </summary>
    private bool CheckEventTime()
    {
        return timeManager.Now <= towerInfo.endtime;
    }

    /// <summary>
    /// Writes the reset text plus the remaining time to endtime, then sets the ranking button white
    /// while the event runs and gray after it ends.
    /// </summary>
    private void SetOutCellOpenTime()
    {
        System.TimeSpan timeSpan = towerInfo.endtime - Singleton<TimeManager>.Instance.Now;

        StringBuilder sbTime = new StringBuilder();
        sbTime.Append(dataManager.GetGameText("text_outcell_reset"));
        // Days are only added when at least one whole day is left; hours and minutes always follow
        // while time remains.
        if (timeSpan.Days > 0)
        {
            sbTime.Append(string.Format("{0}{1} ", timeSpan.Days, dataManager.GetGameText("day")));
        }

        if (timeSpan.TotalSeconds > 0)
        {
            // A minutes value of 0 is shown as 01, so 2 days 3 hours 0 minutes 40 seconds shows
            // the day text and then "03:01"; when the time has run out, "----" is shown instead.
            sbTime.Append(string.Format("{0:00}:{1:00}", timeSpan.Hours, Mathf.Clamp(timeSpan.Minutes, 1, timeSpan.Minutes)));
        }
        else
        {
            sbTime.Append("----");
        }

        reset_label.text = sbTime.ToString();

        if (CheckEventTime())
        {
            btn_rank.color = Color.white;
        }
        else
        {
            btn_rank.color = Color.gray;
        }
    }

    /// <summary>
    /// Picks the banner for a point level (0 to 3) from appManager.bannerOutcellList and shows it
    /// once it has been loaded from cache or downloaded.
    /// </summary>
    private void LoadGachaBanner(int lv)
    {
        // Levels outside 0 to 3 and an empty or null banner list leave the current banner
        // unchanged.
        if (lv < 0 || lv > 3)
        {
            return;
        }

        if (appManager.bannerOutcellList == null || appManager.bannerOutcellList.Count == 0)
        {
            return;
        }

        UITexture tex_banner = trans.FindChild("gacha_banner").GetComponent<UITexture>();

        //App Mgr에 저장된 배너 이미지 정보
        ApiOutCellBannerInfo bannerInfo;
        // Levels 0 and 1 share the first banner and levels 2 and 3 use the second and third, so
        // level 3 expects at least three entries.
        if (lv <= 1) //Lv0~Lv1
        {
            bannerInfo = appManager.bannerOutcellList[0];
        }
        else if (lv == 2) //Lv2
        {
            bannerInfo = appManager.bannerOutcellList[1];
        }
        else //Lv3
        {
            bannerInfo = appManager.bannerOutcellList[2];
        }

        //URL 이미지 캐시 체크, 없으면 다운로드
        string url = bannerInfo.fileServerUrl + bannerInfo.fileName;
        // The callback only sets the texture if there is no error and the target still exists; the
        // texture is recorded for OnDestroy.
        appManager.LoadFromCacheOrDownload(url, www =>
        {
            if (string.IsNullOrEmpty(www.error) && tex_banner != null)
            {
                tex_banner.mainTexture = www.texture;
                unloadTextureList.Add(tex_banner.mainTexture);
                www.Dispose();
                www = null;
            }
        });
    }

    /// <summary>
    /// Turns tower points into a level and a gauge fill. The saved "last_outcell_point" value is
    /// the point value last drawn. When points have grown, the gauge starts from that value and
    /// animates at most one level per pass, saving the reached threshold and running again through
    /// LevelUp until the current level is shown. Example with thresholds 100/300/600, saved 50 and
    /// current 350: gauge 0.5, fill to 1, Lv.1, save 100; next pass starts empty at Lv.1 100/300,
    /// fills, Lv.2, save 300; last pass tweens to 350/600 and saves 350.
    /// </summary>
    private IEnumerator UpdateOutcellPoint()
    {
        int lastPoint = PlayerPrefs.GetInt("last_outcell_point", 0);
        int obtainPoint = (int)appManager.userInfo.tower_point;
        int getPoint = 0;
        int maxPoint = 0;
        currentPointLv = 0;

        towerLevelPoints[0] = appManager.OutCellGachaInfo.lv1_max;
        towerLevelPoints[1] = appManager.OutCellGachaInfo.lv2_max;
        towerLevelPoints[2] = appManager.OutCellGachaInfo.lv3_max;
        towerLevelPoints[3] = appManager.OutCellGachaInfo.lv3_max;

        int lastLevel = 0;
        // Counts the thresholds reached for both the current and the saved points; with thresholds
        // 100/300/600, 350 points give level 2 and 50 points give level 0.
        for (int i = 0; i < POINT_LV_MAX; i++)
        {
            if (obtainPoint >= towerLevelPoints[i])
            {
                currentPointLv = i + 1;
            }
            
            if (lastPoint >= towerLevelPoints[i])
            {
                lastLevel = i + 1;
            }
        }

        // Below the top level the gauge target is total points over the next threshold, such as
        // 350/600; at level 3 both values are the level-3 threshold.
        if (currentPointLv < POINT_LV_MAX)
        {
            getPoint = obtainPoint;
            maxPoint = towerLevelPoints[currentPointLv];
        }
        else
        {
            getPoint = maxPoint = towerLevelPoints[2];
        }
        
        if (lastPoint < obtainPoint)
        {
            //리프레시 전의 포인트값과 현재 포인트가 다름!
            bool isLevelup = false;
            // A saved value equal to a threshold means the last pass stopped exactly on a
            // level-up, so the gauge starts empty and there is no pause.
            for (int i = 0; i < POINT_LV_MAX; i++)
            {
                if (lastPoint == towerLevelPoints[i])
                {
                    isLevelup = true;
                    break;
                }
            }

            if (isLevelup)
            {
                PointProgress = 0;
            }
            else
            {
                // lastLevel can be 3 here, which reads the repeated level-3 threshold in the
                // fourth slot.
                PointProgress = lastPoint / (float)towerLevelPoints[lastLevel];
            }

            ui_lv.text = string.Format("Lv.{0}", lastLevel);
            string btnSprite = string.Format("btn_reward_lv{0}", lastLevel == 0 ? 1 : lastLevel);
            trans.FindChild("btn_outcell_gacha").GetComponent<UISprite>().spriteName = btnSprite;
            ui_get_point.text = lastPoint.ToString();
            ui_max_point.text = string.Format("/{0}", towerLevelPoints[lastLevel]);

            // Shows the old state for one second before animating, unless this pass continues a
            // level-up.
            if (!isLevelup)
            {
                yield return new WaitForSeconds(1f);
            }

            if (lastLevel != currentPointLv)
            {
                UISprite levelUp = ui_point_gage.transform.FindChild("level up").GetComponent<UISprite>();
                // Fills the gauge to 1 and then shows the next level. Below the top level, the
                // reached threshold is saved and LevelUp starts another pass; at the top level,
                // the current points are saved and MAX and the banner are shown.
                HOTween.To(ui_point_gage, 1f, new TweenParms().Prop("value", 1f).OnComplete(() =>
                {
                    StartCoroutine(LevelUpProsess(levelUp));
                    int nextLv = lastLevel + 1;
                    ui_lv.text = string.Format("Lv.{0}", nextLv);
                    btnSprite = string.Format("btn_reward_lv{0}", (nextLv == 0 ? 1 : nextLv));
                    trans.FindChild("btn_outcell_gacha").GetComponent<UISprite>().spriteName = btnSprite;
                    ui_get_point.text = towerLevelPoints[lastLevel].ToString();
                    
                    if (currentPointLv > 0)
                    {
                        GachaButtonEnable(true);
                    }
                    else
                    {
                        GachaButtonEnable(false);
                    }

                    if (nextLv < POINT_LV_MAX)
                    {
                        PlayerPrefs.SetInt("last_outcell_point", towerLevelPoints[lastLevel]);
                        PlayerPrefs.Save();
                        StartCoroutine(LevelUp());
                    }
                    else
                    {
                        PlayerPrefs.SetInt("last_outcell_point", obtainPoint);
                        PlayerPrefs.Save();
                        ui_get_point.text = string.Empty;
                        ui_max_point.text = "MAX";
                        LoadGachaBanner(currentPointLv);
                    }
                }));
            }
            else
            {
                // The same level as last time: the gauge only tweens from the old fill to the new
                // ratio, and the new point value is saved.
                float pointRatio = getPoint / (float)maxPoint;

                HOTween.To(ui_point_gage, 1f, new TweenParms().Prop("value", pointRatio));
                ui_lv.text = string.Format("Lv.{0}", currentPointLv);
                btnSprite = string.Format("btn_reward_lv{0}", (currentPointLv == 0 ? 1 : currentPointLv));
                trans.FindChild("btn_outcell_gacha").GetComponent<UISprite>().spriteName = btnSprite;
                ui_get_point.text = getPoint.ToString();

                if (currentPointLv > 0)
                {
                    GachaButtonEnable(true);
                }
                else
                {
                    GachaButtonEnable(false);
                }

                LoadGachaBanner(currentPointLv);
                PlayerPrefs.SetInt("last_outcell_point", obtainPoint);
                PlayerPrefs.Save();
            }

            // Plays in a loop after the point animation has started; the sound code is not shown
            // here.
            Singleton<FGSoundManager>.Instance.PlayLoopEFT(FGSoundDefine.UI_RESULT_EXP);
        }
        else //리프레시 전의 포인트값이 같다! 업데이트만
        {
            // The points have not grown since the last draw, so the final state is drawn at once
            // with no animation.
            ui_lv.text = string.Format("Lv.{0}", currentPointLv);
            string btnSprite = string.Format("btn_reward_lv{0}", currentPointLv == 0 ? 1 : currentPointLv);
            trans.FindChild("btn_outcell_gacha").GetComponent<UISprite>().spriteName = btnSprite;

            if (currentPointLv > 0)
            {
                GachaButtonEnable(true);
            }
            else
            {
                GachaButtonEnable(false);
            }

            // The top level shows MAX with a full gauge instead of a point count.
            if (currentPointLv == POINT_LV_MAX)
            {
                ui_get_point.text = string.Empty;
                ui_max_point.text = "MAX";
                PointProgress = 1;
            }
            else
            {
                ui_get_point.text = getPoint.ToString();
                ui_max_point.text = string.Format("/{0}", maxPoint);
                PointProgress = getPoint / (float)maxPoint;
            }

            LoadGachaBanner(currentPointLv);
            // Saving the current points here means the next visit only animates new gains.
            PlayerPrefs.SetInt("last_outcell_point", obtainPoint);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Holds the full gauge for half a second, empties it, then starts the next UpdateOutcellPoint
    /// pass.
    /// </summary>
    private IEnumerator LevelUp()
    {
        yield return new WaitForSeconds(0.5f);
        PointProgress = 0;
        yield return new WaitForSeconds(0.1f);
        StartCoroutine(UpdateOutcellPoint());
    }

    /// <summary>
    /// Plays the level-up effect sound, shows the level-up sprite, and after one second fades its
    /// alpha to 0 and hides it.
    /// </summary>
    private IEnumerator LevelUpProsess(UISprite levelUp)
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_RESULT_RANK);

        // If the sprite is still visible from an earlier level-up, its fade tween is stopped and
        // its alpha restored before the animation replays.
        if (levelUp.gameObject.activeInHierarchy)
        {
            HOTween.Kill(levelUp);
            levelUp.alpha = 1;
            levelUp.GetComponent<Animation>().Play("level up_ani");
        }
        else
        {
            levelUp.gameObject.SetActive(true);
        }

        yield return new WaitForSeconds(1f);

        HOTween.To(levelUp, 1f, new TweenParms().Prop("alpha", 0f).OnComplete(() =>
        {
            levelUp.gameObject.SetActive(false);
        }));
    }

    /// <summary>
    /// A disabled gacha button is grayed, loses its collider so it takes no clicks, and hides its
    /// effect child.
    /// </summary>
    private void GachaButtonEnable(bool isEnabled)
    {
        UISprite gatcha = trans.FindChild("btn_outcell_gacha").GetComponent<UISprite>();
        gatcha.color = isEnabled ? Color.white : Color.gray;
        gatcha.GetComponent<BoxCollider2D>().enabled = isEnabled;
        trans.FindChild("btn_outcell_gacha/eff").gameObject.SetActive(isEnabled);
    }

    /// <summary>
    /// Sizes the reusable grid to the stage count and scrolls it to the share of cleared stages.
    /// </summary>
    private void LoadContantsList()
    {
        if (outcellStageList != null)
        {
            contents.InitGrid(outcellStageList.Count, OnMakeReuseCell);

            if (dataManager.OutCellClearList != null)
            {
                // From half the stage count upward (integer division) one extra stage is counted;
                // with 10 stages, 6 clears give 7/10 = 0.7 and 3 clears give 0.3.
                float clearCount = dataManager.OutCellClearList.Count >= outcellStageList.Count / 2 ? dataManager.OutCellClearList.Count + 1 : dataManager.OutCellClearList.Count;
                float clearPosition = clearCount / outcellStageList.Count;
                contents.SetProgress(clearPosition);
            }
        }
    }

    /// <summary>
    /// Called by UIGridReuse to fill a cell for a stage index; a null cell means a new item has to
    /// be created from the prefab.
    /// </summary>
    private GameObject OnMakeReuseCell(GameObject reuseCell, int index)
    {
        if (reuseCell == null)
        {
            reuseCell = Instantiate(prefabTowerItem);
            // Lets a drag that starts on an item scroll the list.
            reuseCell.AddComponent<UIDragScrollView>();
        }

        UIOutCellItem item = reuseCell.GetComponent<UIOutCellItem>();
        // The same index reads the stage, boss and reward lists built in Awake.
        item.SetOutCellItem(outcellStageList[index], bossUserDataList[index], rewardUserDataList[index]);
        UIEventListener.Get(reuseCell).onClick = OnClickOutCellTower;

        return reuseCell;
    }

    /// <summary>
    /// While the event runs, a stage click checks stamina and, if the item allows it, stores the
    /// selection and opens team setup. After the end time it reloads once the next period has
    /// started, and until then it tells the user when that period begins.
    /// </summary>
    private void OnClickOutCellTower(GameObject obj)
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

        UIOutCellItem item = obj.GetComponent<UIOutCellItem>();

        if (CheckEventTime())
        {
            int stageCost = item.outCellStageData.StageData.bc_cost;

            if (appManager.userInfo.last_energy < stageCost)
            {
                // If the stage cost is above the maximum stamina, a recharge would not help, so
                // only a notice is shown; otherwise the stamina-lack popup offers a recharge.
                if (appManager.userInfo.bc_max < stageCost)
                {
                    UIPopupBase popup = UIPopupBase.Push("ui_popup_common_ok");
                    popup.PopupTextKey = "stamina_max_over_stage";
                    popup.onPopupMessage = (popupBase) =>
                    {
                        UIPopupBase.Pop(popupBase);
                    };
                }
                else
                {
                    UIPopupBase popup = UIPopupBase.Push("ui_popup_stamina_lack");
                    popup.onPopupMessage = (popupBase) =>
                    {
                        UIPopupBase.Pop(popupBase);
                        switch (popupBase.popupParam.msg)
                        {
                            case UIPopupMsg.Ok:
                                StaminaRecharge();
                                break;
                        }
                    };
                }
            }
            else
            {
                // Selection is written to DataManager before the team layer loads, and area,
                // chapter, mode and stage all come from the clicked item.
                if (item.OnClick)
                {
                    dataManager.SelectedAreaId = item.outCellStageData.ChapterData.areaId;
                    dataManager.SelectedChapterId = item.outCellStageData.ChapterData.id;
                    dataManager.SelectedPlayMode = GamePlayMode.SingleMode;
                    dataManager.SelectedMode = SingleModeType.OutCell;
                    dataManager.SelectedStageId = item.outCellStageData.StageData.id;
                    UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.OutCell_Team);
                }
            }
        }
        else
        {
            if (timeManager.Now > towerInfo.next_begintime)
            {
                LoadOutCellInfo();
            }
            else
            {
                // Shows the day of the month and the hour:minute of the next start, with the day
                // word between them.
                System.DateTime next_begintime = towerInfo.next_begintime;
                string txt_name = string.Format("{0}{1} {2:00}:{3:00}", next_begintime.Day, dataManager.GetGameText("day"), next_begintime.Hour, next_begintime.Minute);

                UIPopupBase popup = UIPopupBase.Push("ui_popup_common_ok");
                popup.PopupText = string.Format(dataManager.GetGameText("text_outcell_close"), txt_name);
                popup.onPopupMessage = (popupBase) =>
                {
                    SetOutCellOpenTime();
                    UIPopupBase.Pop(popupBase);
                };
            }
        }
    }

    /// <summary>
    /// Buys stamina with crystals. If crystals are below the configured price, the user is offered
    /// the crystal shop instead.
    /// </summary>
    private void StaminaRecharge()
    {
        AppManager appManager = Singleton<AppManager>.Instance;

        if (appManager.userInfo.cash < appManager.appConfig.ap_buy_crystal)
        {
            UIPopupBase popup = UIPopupBase.Push("ui_popup_common_OkCancel");
            popup.PopupText = dataManager.GetGameText("crystal_is_low");
            popup.onPopupMessage = (popupBase) =>
            {
                switch (popupBase.popupParam.msg)
                {
                    case UIPopupMsg.Ok:
                        UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Shop_CrystalBuy);
                        break;
                }
                UIPopupBase.Pop(popupBase);
            };
            return;
        }

        ApiManager apiManager = Singleton<ApiManager>.Instance;
        apiManager.ShowProgress = true;
        // On an HTTP error nothing is shown; after an API error popup the layer is left. In every
        // other case the finish message appears, and on success it follows a reload of the
        // navigation data.
        StartCoroutine(apiManager.ApiStaminaPurchase((result) =>
        {
            apiManager.ShowProgress = false;

            if (result.isHttpStatusError)
            {
                return;
            }

            if (result.isApiError)
            {
                apiManager.ShowApiErrorPopup(result, (popupError) =>
                {
                    OnGNBLayerBack();
                });
                return;
            }

            if (result.isSuccess)
            {
                UIGlobalNavigation.Instance.ReloadChangeData();
            }

            UIPopupBase popup = UIPopupBase.Push("ui_popup_simplemessage");
            popup.PopupText = string.Format("{0}", dataManager.GetGameText("stamina_recharge_finish"));
            popup.onPopupMessage = (popupBase) =>
            {
                UIPopupBase.Pop(popupBase);
            };
        }));
    }

    /// <summary>
    /// Reloads the navigation data, sets episode data for each unit drawn, turns off the back-key
    /// check, and shows the gacha result popup for the list.
    /// </summary>
    private void PopupGachaProduction(List<UserCharacter> list, int vpoint_gacha = 0, int vpoint_retake = 0)
    {
        UIGlobalNavigation.Instance.ReloadChangeData();

        for (int i = 0; i < list.Count; i++)
        {
            dataManager.SetEpisodeData(list[i].personId);
        }

        MainGNBScene.IsBackKeyCheck = false;

        UIPopupGacha popup = UIPopupBase.Push("ui_popup_gacha") as UIPopupGacha;
        popup.popupTween = UIPopupTween.None;
        popup.SetGachaList(list);
        popup.Gacha_Type = UIGNBGacha.GachaType.OutCell;
        // Gacha_Type was just set to OutCell, so the default branch runs and Primium is true.
        switch (popup.Gacha_Type)
        {
        case UIGNBGacha.GachaType.Friend: popup.Primium = false; break;
        default: popup.Primium = true; break;
        }

        popup.onPopupMessage = (popupBase) =>
        {
            UIPopupBase.Pop(popupBase);
        };
    }
}
