/*
 * Shows the unlocked stages of one episode chapter and handles the choice of a stage.
 * SetEpisodeData must run before Start, because Start reads episodeList[0] for both the title and
 * the chapter id. A click records the stage in DataManager and checks stamina against the stage
 * cost. Depending on the result, it then opens a stamina popup, goes to helper selection, or plays
 * the story-only chain for stages of that type. That chain runs a stage-name animation, then a
 * cut-scene popup, then a clear animation alongside a game-end API call, and finally point or
 * reward popups before returning to the main layer. A popup list carried through the chain
 * collects popups so they can all be popped together at the end.
 */
using Holoville.HOTween;
using Holoville.HOTween.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIQuestEpisodeCharacter : UIGNBLayer {

	#region Private Variable

	private GameObject prefabEpisodeStageItem;

	private UIGrid ui_stage_grid;
	private UIScrollView ui_stage_scroll;

	private DataManager dataManager;

	/// <summary>
	/// Set from outside through SetEpisodeData and must hold at least one entry before Start.
	/// </summary>
	private List<ExEpisodeStage> episodeList;

    /// <summary>
    /// Set on click and read at the end of the story chain to decide whether the point popups
    /// appear.
    /// </summary>
    private ApiEpisodeData selectStageEpisode;

	[SerializeField]
	private List<ExStageData> dataList;

    #endregion // Private Variable

	#region UnityEvent

	void Awake() {
		InitUI();
		InitData();
	}
	
	void Start() {
		LoadStageData();
        UIGlobalNavigation.Instance.ShowGNBTitle(episodeList[0].ChapterData.Name, GNBTitleType.SubTitle);
	}

	#endregion // UnityEvent

	#region Private Function

	private void InitUI() {
		Transform trans_root = transform;
		ui_stage_scroll = trans_root.FindChild("ui_stage/ui_scroll").GetComponent<UIScrollView>();
		ui_stage_grid = trans_root.FindChild("ui_stage/ui_scroll/ui_grid").GetComponent<UIGrid>();
	}

	private void InitData() {
		dataManager = Singleton<DataManager>.Instance;
		prefabEpisodeStageItem = ResourceHelper.LoadPrefab("prefabs/GNBSingle/ui_episode_stage_item");
	}
	
	public void SetEpisodeData(List<ExEpisodeStage> list) {
		episodeList = list;
	}

    /// <summary>
    /// Linear search in which the first matching stage_id decides. A stage not in episodeList
    /// counts as not story-only.
    /// </summary>
    private bool CheckStoryOnly(ExStageData data) {
        for (int i = 0; i < episodeList.Count; i++) {
            if(episodeList[i].stage_id == data.id) {
                return episodeList[i].stage_type == StageType.STORY_ONLY;
            }
        }
        return false;
    }

	private void LoadStageData() {
		// Removes items from an earlier load so they are not duplicated.
		CelarAreaData();
        dataList = dataManager.GetStageDataListByChaperId(episodeList[0].ChapterData.id);
		for(int i = 0; i < dataList.Count; i++) {
			// Locked stages get no item. Names keep the dataList index, so if stages 0 and 2 are
			// unlocked the items are item_00 and item_02.
			if (!dataList[i].IsUnlock) {
				continue;
			}

			GameObject item = NGUITools.AddChild(ui_stage_grid.gameObject, prefabEpisodeStageItem);
			item.name = string.Format("item_{0:00}", i);
			UIEpisodeStageItem stageItem = item.GetComponent<UIEpisodeStageItem>();
			stageItem.StageInfo = dataList[i];
			stageItem.onClickItem = OnClickStageItem;
		}
		ui_stage_grid.Reposition();
		ui_stage_scroll.ResetPosition();
	}

	private void CelarAreaData() {
		Transform trans = ui_stage_grid.transform;
		// Goes from the last child backwards so the remaining indexes stay valid if a destroy
		// removes the child at once.
		for(int i = trans.childCount - 1; i >= 0; i--) {
			NGUITools.Destroy(trans.GetChild(i).gameObject);
		}
	}

	private void OnClickStageItem(UIEpisodeStageItem item) {
		FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);

		AppManager appManager = Singleton<AppManager>.Instance;
        selectStageEpisode = item.ApiEpisodeData;
		// The selection is stored and saved to prefs before the stamina check, so it is recorded
		// even when play is refused.
		dataManager.SelectedAreaId = item.StageInfo.AreaID;
		dataManager.SelectedChapterId = item.StageInfo.chapterId;
		dataManager.SelectedStageId = item.StageInfo.id;
        dataManager.PrefsStageDataSave();

		// Energy the stage needs, derived from its bc_cost and compared with the user's current
		// energy.
		int remainAp = dataManager.NowEventAP(item.StageInfo.bc_cost);

		if (appManager.userInfo.last_energy < remainAp) {
			// If the cost is above maximum energy, a recharge cannot help, so only an OK message
			// is shown.
			if (appManager.userInfo.bc_max < remainAp) {
                UIPopupBase popup = UIPopupBase.Push("ui_popup_common_ok");
                popup.PopupTextKey = "stamina_max_over_stage";
                popup.onPopupMessage = popupBase =>
                {
                    UIPopupBase.Pop(popupBase);
                };
			}
			else {
				UIPopupBase popup = UIPopupBase.Push("ui_popup_stamina_lack");
				popup.onPopupMessage = popupBase => 
                {
                    UIPopupBase.Pop(popupBase);
                    // Only a message value of 0 starts a recharge; any other value just closes the
                    // popup.
                    if (0 == (int)popupBase.popupParam.msg)
                    {
                        StaminaRecharge();
                    }
                };
			}
			return;
		}
        // Story-only stages skip helper selection and play the cut-scene chain instead.
        if (CheckStoryOnly(item.StageInfo)) {
            CutSceneStory(item);
        }
        else {
            UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Quest_Helper);
        }
	}

    private void CutSceneStory(UIEpisodeStageItem item) {
        dataManager.SelectedAreaId = item.StageInfo.AreaID;
        dataManager.SelectedChapterId = item.StageInfo.chapterId;
        dataManager.SelectedStageId = item.StageInfo.id;

        GameObject popupPrefab = ResourceHelper.LoadPrefab("prefabs/GameUI/ui_ingame_ani_stage_name");
        GameObject popupObj = Instantiate(popupPrefab) as GameObject;
        UIPopupBase popup = UIPopupBase.Push(popupObj);
        popup.popupTween = UIPopupTween.None;
        popupObj.SetActive(true);

        // The coroutine waits one second before acting, so the labels set below are in place
        // first.
        StartCoroutine(SubNamePrefabControll(popup));
        popupObj.transform.FindChild("bar/stage_name").GetComponent<UILabel>().text = item.StageInfo.Name;
        UILabel namelbl = popupObj.transform.FindChild("bar/stage_name_01").GetComponent<UILabel>();
        namelbl.text = item.StageInfo.Name;
        // A name wider than 570 is shrunk to fit a fixed 570 by 35 box instead of overflowing.
        if (namelbl.width > 570) {
            namelbl.overflowMethod = UILabel.Overflow.ShrinkContent;
            namelbl.width = 570;
            namelbl.height = 35;
        }

        // The prefab is unloaded only after the instance exists.
        ResourceHelper.UnLoadPrefab("prefabs/GameUI/ui_ingame_ani_stage_name");
    }

    private IEnumerator SubNamePrefabControll(UIPopupBase popup) {
        yield return new WaitForSeconds(1.0f);
        Animator ani = popup.gameObject.GetComponent<Animator>();
        ani.SetBool("end", true);
        // Polls every frame until animator layer 0 reaches the end state, then waits 0.1s more
        // before popping.
        while (!ani.GetCurrentAnimatorStateInfo(0).IsName("ui_ingame_ani_stage_name_end")) {
            yield return null;
        }
        yield return new WaitForSeconds(0.1f);
        UIPopupBase.Pop(popup);
        CutScenePopup();
    }

    private void CutScenePopup() {
        // Fetches the intro cut-scene title data for the stage selected above.
        ExportCutSceneTitle exportCutSceneTitle = dataManager.GetCutSceneTitleData(dataManager.SelectedStageId, ExportCutSceneTitle.SceneType.GameIntro);
        UIPopupCutScene popup = UIPopupCutScene.PushPopup(exportCutSceneTitle);
        popup.IMG_REMAIN = true;
        popup.BGAlpha = 1.0f;
        // When the cut-scene popup reports, the clear sequence starts. The cut-scene popup is
        // passed along and is closed at the very end.
        popup.onPopupMessage = popupBase => {
            StartCoroutine(StageClearPopup(popupBase));
        };
    }

    private IEnumerator StageClearPopup(UIPopupBase popupbase) {
        // Two gates must both open. animationEnd is set by the clear animation, and nextStep is
        // set only when the game-end API reports success.
        bool nextStep = false;
        bool animationEnd = false;
        FGSoundManager.Instance.PlayBGM(FGSoundDefine.BGM_MISSIONCOMPLETE, false, 1.0f);
        GameObject prefab = ResourceHelper.LoadGame("ui_ingame_ani_stage_clear");
        GameObject go = Instantiate(prefab) as GameObject;
        UIPopupBase popup = UIPopupBase.Push(go);
        popup.popupTween = UIPopupTween.None;
        AnimationEventTrigger eventAnimation = go.GetComponent<AnimationEventTrigger>();
        eventAnimation.onAnimationEnd.Add(new EventDelegate(() =>
        {
            animationEnd = true;
            // The handler removes itself after the first animation end.
            eventAnimation.onAnimationEnd.Clear();
        }));
        ApiManager apiManager = Singleton<ApiManager>.Instance;
        apiManager.ShowProgress = true;
        StartCoroutine(apiManager.ApiSubScenarioGameEnd(dataManager.SelectedStageId, (result) =>{
            if(result.isSuccess) {
                apiManager.ShowProgress = false;
                nextStep = true;
            }
        }));

        // Polling runs every 0.1s, so the chain can continue up to about 0.1s after both flags are
        // set.
        while (!animationEnd) {
            yield return new WaitForSeconds(0.1f);
        }
        while (!nextStep) {
            yield return new WaitForSeconds(0.1f);
        }

        UIPopupBase.Pop(popup);
        // The list starts with the cut-scene popup; later popups are added and popped together
        // when returning to main.
        List<UIPopupBase> popupList = new List<UIPopupBase>();
        popupList.Add(popupbase);
        StartCoroutine(EpisodePointPopup(popupList));
        yield break;
    }

    /// <summary>
    /// Shows the clear-point popup and ends once it reports. If no reward is achieved, it returns
    /// to main and closes every collected popup. Otherwise it adds itself to the list and hands
    /// closing over to RewardItemPopup.
    /// </summary>
    IEnumerator EpisodeRewardPopup(List<UIPopupBase> _popupList) {
        bool NextStep = false;
        UIPopupEpisodeClearPoint episodeclearpointPopup;
        episodeclearpointPopup = UIPopupBase.Push("ui_popup_episode_point") as UIPopupEpisodeClearPoint;
        episodeclearpointPopup.popupTween = UIPopupTween.Tween;
        episodeclearpointPopup.SetBgActive(true);
        episodeclearpointPopup.SetRewardItem(dataManager.EpisodePointReward);

        episodeclearpointPopup.onPopupMessage = (popupBase) =>
        {
            NextStep = true;
            if (dataManager.EpisodePointReward.is_achieve == false)
            {
                // The sequence loads the main layer with its music, waits 0.1s, and then pops the
                // collected popups and this popup.
                Sequence RewardPopupCloseSequence = new Sequence();
                RewardPopupCloseSequence.AppendCallback(() =>
                {
                    FGSoundManager.Instance.PlayBGM(FGSoundDefine.BGM_MAIN, true, 1.0f);
                    UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.GNB_Main);
                });
                RewardPopupCloseSequence.AppendInterval(0.1f);
                RewardPopupCloseSequence.AppendCallback(() =>
                {
                    for (int i = 0; i < _popupList.Count; i++)
                    {
                        UIPopupBase.Pop(_popupList[i]);
                    }
                    UIPopupBase.Pop(popupBase);
                });
                RewardPopupCloseSequence.Play();
            }
            else
            {
                _popupList.Add(popupBase);
                RewardItemPopup(_popupList);
            }
        };
        while (!NextStep)
            yield return null;
        yield return null;
    }

    private IEnumerator EpisodePointPopup(List<UIPopupBase> _popupList)
    {
        // A clear_point of 100 skips the point popups and goes straight back to main.
        if (selectStageEpisode.clear_point != 100)  //  Check if already cleared
        {
            yield return StartCoroutine(EpisodeRewardPopup(_popupList));
        }
        else
        {
            FGSoundManager.Instance.PlayBGM(FGSoundDefine.BGM_MAIN, true, 1.0f);
            UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.GNB_Main);
            // Same 0.1s gap between loading the main layer and popping as in the close sequences.
            yield return new WaitForSeconds(0.1f);
            for (int i = 0; i < _popupList.Count; i++)
            {
                UIPopupBase.Pop(_popupList[i]);
            }
        }
        yield return null;
    }

    void RewardItemPopup(List<UIPopupBase> _popupList)
    {
        UIPopupRelationship _popup;
        _popup = UIPopupBase.Push("ui_popup_relationship") as UIPopupRelationship;

        _popup.popupTween = UIPopupTween.Tween;
        _popup.OnKeyBack();
        _popup.PopupTitleKey = "text_clear_rewards";
        _popup.SetRewardItem(dataManager.EpisodePointReward);
        _popup.SetBgTexture(true);
        // Closing this popup tears down the whole chain, including the cut-scene and point popups
        // gathered earlier.
        _popup.onPopupMessage = (popupBase) =>
        {
            Sequence RewardPopupCloseSequence = new Sequence();
            RewardPopupCloseSequence.AppendCallback(() =>
            {
                FGSoundManager.Instance.PlayBGM(FGSoundDefine.BGM_MAIN, true, 1.0f);
                UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.GNB_Main);
            });
            RewardPopupCloseSequence.AppendInterval(0.1f);
            RewardPopupCloseSequence.AppendCallback(() =>
            {
                for (int i = 0; i < _popupList.Count; i++)
                {
                    UIPopupBase.Pop(_popupList[i]);
                }
                UIPopupBase.Pop(popupBase);
            });
            RewardPopupCloseSequence.Play();
        };
    }
    private void StaminaRecharge() {
        AppManager appManager = Singleton<AppManager>.Instance;
        // If crystals are too few, the OK/Cancel popup opens the crystal shop only on message 0
        // and closes either way.
        if (appManager.userInfo.cash < appManager.appConfig.ap_buy_crystal) {
            UIPopupBase popup = UIPopupBase.Push("ui_popup_common_OkCancel");
            popup.PopupText = dataManager.GetGameText("crystal_is_low");
            popup.onPopupMessage = popupBase => 
            {
                if (0 == (int)popupBase.popupParam.msg)
                {
                    UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Shop_CrystalBuy);
                }
                UIPopupBase.Pop(popupBase);
            };
            return;
        }
        ApiManager apiManager = Singleton<ApiManager>.Instance;
        apiManager.ShowProgress = true;
        StartCoroutine(apiManager.ApiStaminaPurchase((result) => {
            apiManager.ShowProgress = false;
            // HTTP errors end silently and API errors show the error popup. Any other result
            // reaches the finish message, and only isSuccess reloads the GNB data first.
            if (result.isHttpStatusError) {
                return;
            }
            if (result.isApiError) {
                apiManager.ShowApiErrorPopup(result);
                return;
            }
            if (result.isSuccess) {
                UIGlobalNavigation.Instance.ReloadChangeData();
            }
            UIPopupBase popup = UIPopupBase.Push("ui_popup_simplemessage");
            popup.PopupText = string.Format("{0}", Singleton<DataManager>.Instance.GetGameText("stamina_recharge_finish"));
            popup.onPopupMessage = popupBase => {
                UIPopupBase.Pop(popupBase);
            };
        }));
    }

    #endregion // Private Function

}
