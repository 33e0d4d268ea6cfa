/*
 * Builds a scrolling list of the unlocked chapters in area 1 of Episode mode, and plays a fixed
 * sequence when one is tapped. Awake forces the mode to Episode and restores the saved area,
 * chapter and stage ids from prefs. It then finds the UI nodes before filling the list, because
 * LoadSenarioItem needs ui_grid. The grid calls OnMakeReuseItem for each index and reads
 * senarioList, so the list is filled before InitGrid. A tap sets the shared DataManager selection
 * and shows the stage-name animation, then a cut scene, then the clear screen with a server
 * report, an optional reward and a return to the main layer.
 */
using SmileLab;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using DragonDynasty.Message;

public class UIQuestSenario : UIGNBLayer
{
	private GameObject prefab_special_item;
	private UIGridReuse ui_grid;
	private UIScrollView ui_scroll;
	private Transform btn_mode;

	private DataManager dataManager;
	/// <summary>
	/// Holds one entry per unlocked chapter, in the same order as the grid cells; LoadSenarioItem
	/// rebuilds it from scratch.
	/// </summary>
	private List<ApiSpecialDungeon> senarioList = new List<ApiSpecialDungeon>();

	private void Awake()
	{
		dataManager = Singleton<DataManager>.Instance;
		// Set before reading prefs because the saved selection is looked up by this mode; when
		// prefs hold no entry for it, the earlier selection ids stay unchanged.
		dataManager.SelectedMode = SingleModeType.Episode;

		var stageData = dataManager.PrefsStageDataLoad();
		if (stageData.stage_data.ContainsKey(dataManager.SelectedMode))
		{
			PrefsStageData selectedStageInfo = stageData.stage_data[dataManager.SelectedMode];
			dataManager.SelectedAreaId = selectedStageInfo.act_id;
			dataManager.SelectedChapterId = selectedStageInfo.chapter_id;
			dataManager.SelectedStageId = selectedStageInfo.stage_id;
		}
		
		// Order matters: InitUI assigns ui_grid and prefab_special_item, which LoadSenarioItem
		// uses.
		InitUI();
		LoadSenarioItem();
	}

	private void InitUI()
	{
		Transform trans = this.transform;
		ui_scroll = trans.FindChild("ui_chapter/ui_scroll").GetComponent<UIScrollView>();
		ui_grid = trans.FindChild("ui_chapter/ui_scroll/ui_grid").GetComponent<UIGridReuse>();
		btn_mode = trans.FindChild("btn_mode");
		FGEventListener.Get(btn_mode.gameObject).onClick = OnClickButtonMode;
		btn_mode.GetChild(0).GetComponent<UILabel>().text = dataManager.GetGameText("title_standard");

		prefab_special_item = trans.FindChild("ui_chapter/ui_special_item").gameObject;
		// The template stays hidden; OnMakeReuseItem activates only the clones.
		prefab_special_item.SetActive(false);
	}

	private void Start()
	{
		// Runs in Start, after Awake has found btn_mode, so the title bar can take the button with
		// a (-110, 0) offset.
		UIGlobalNavigation.Instance.ShowGNBTitleKey("title_substory", GNBTitleType.SubTitle, btn_mode, new Vector3(-110, 0));
	}

	private void LoadSenarioItem()
	{
		senarioList.Clear();
		ui_grid.ClearGrid();

		// Only area 1 of the mode is used; if it is missing, the method returns with the grid
		// already cleared and empty.
		ExAreaData _area = dataManager.GetAreaData(dataManager.SelectedMode, 1);
		if (_area == null)
		{
			return;
		}
		// Replaces the area id restored from prefs in Awake with the id of area 1.
		this.dataManager.SelectedAreaId = _area.id;
		
		List<ExChapterData> chaptelList = dataManager.GetChapterDataListByAreaId(dataManager.SelectedAreaId);
		// Null and locked chapters are skipped, so cell index maps to the n-th unlocked chapter:
		// chapters [A locked, B, C] give two cells, 0 → B and 1 → C.
		for (int i = 0; i < chaptelList.Count; i++)
        {
            if (chaptelList[i] == null)
            {
                continue;
            }
            if (chaptelList[i].IsUnlock == false)
            {
                continue;
            }
            // Only chapter_id and targetChapter are filled here; every other field keeps its
            // default.
            ApiSpecialDungeon senario = new ApiSpecialDungeon();
            senario.chapter_id = chaptelList[i].id;
            senario.targetChapter = chaptelList[i];
            senarioList.Add(senario);
        }

		ui_grid.InitGrid(senarioList.Count, OnMakeReuseItem);
	}

	/// <summary>
	/// Senario 아이템을 생성한다. (Call by ui_grid:UIReuseGrid)
	/// </summary>
	private GameObject OnMakeReuseItem(GameObject reuseCell, int index)
	{
		// A null cell means the grid has nothing to reuse, so a new cell is cloned from the hidden
		// template and activated; otherwise the given cell is rebound to the new index.
		if (reuseCell == null)
		{
			reuseCell = UnityEngine.Object.Instantiate(prefab_special_item);
			reuseCell.SetActive(true);
		}

		// The index is padded to two digits: 3 gives "item_03" and 123 gives "item_123".
		reuseCell.name = string.Format("item_{0:00}", index);
		UISpecialItem item = reuseCell.GetComponent<UISpecialItem>();
		// The second argument is false in this list, while the special-dungeon layer passes true.
		item.SetSpecialChapter(senarioList[index], false);
		item.onClick = OnClickSpecialItem;

		return reuseCell;
	}

    /// <summary>
    /// Senario 아이템을 비운다.
    /// </summary>
	private void ClearSenarioItem()
	{
        ui_grid.ClearGrid();
	}

	private void OnClickButtonMode()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);
		UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Quest_Act);
	}

	private void OnClickSpecialItem(UISpecialItem item)
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);

        if (item.ChapterInfo == null)
        {
            return;
        }
        if (item.ChapterInfo.IsUnlock == false)
        {
            return;
        }
		// The selection is stored first because the cut-scene lookup and the game-end API call
		// later read SelectedStageId.
		this.dataManager.SelectedAreaId = item.ChapterInfo.areaId;
		this.dataManager.SelectedChapterId = item.ChapterInfo.id;
		// Needs at least one stage in the chapter; the first stage is always the one chosen.
		this.dataManager.SelectedStageId = item.ChapterInfo.stageDataList[0].id;

        GameObject prefab = ResourceHelper.LoadPrefab("prefabs/GameUI/ui_ingame_ani_stage_name");
        GameObject obj = UnityEngine.Object.Instantiate(prefab);
        UIPopupBase popupBase = UIPopupBase.Push(obj);

        // The tween is turned off; SubNamePrefabControll pops this popup, not the user.
        popupBase.popupTween = UIPopupTween.None;

        obj.SetActive(true);

        // The coroutine waits 1 s before touching the popup, so the labels set below are filled by
        // then.
        StartCoroutine(SubNamePrefabControll(popupBase));
        
        obj.transform.FindChild("bar/stage_name").GetComponent<UILabel>().text = item.ChapterInfo.stageDataList[0].Name;

        UILabel lb = obj.transform.FindChild("bar/stage_name_01").GetComponent<UILabel>();
        lb.text = item.ChapterInfo.Name;
        // A label wider than 570 units is fixed at 570 x 35 and shrinks its text to fit; a
        // narrower one keeps its size.
        if (lb.width > 570)
        {
            lb.overflowMethod = UILabel.Overflow.ShrinkContent;
            lb.width = 570;
            lb.height = 35;
        }

        // The prefab is released right after cloning; the instance created above stays in use.
        ResourceHelper.UnLoadPrefab("prefabs/GameUI/ui_ingame_ani_stage_name");
    }

    private IEnumerator SubNamePrefabControll(UIPopupBase popup)
    {
        yield return new WaitForSeconds(1.0f);

        Animator ani = popup.gameObject.GetComponent<Animator>();
        // After the name shows for 1 s, the animator's "end" bool starts the closing animation.
        ani.SetBool("end", true);

        // Polls each frame until layer 0 is in the end state; the cut scene opens only after that
        // state is reached and 0.1 s more have passed.
        while (ani.GetCurrentAnimatorStateInfo(0).IsName("ui_ingame_ani_stage_name_end") == false)
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.1f);

        UIPopupBase.Pop(popup);

        CutScenePopup();
    }

    private void CutScenePopup()
    {   
        // Looks up the GameIntro cut scene for the stage stored by OnClickSpecialItem.
        ExportCutSceneTitle cutSceneTitle = dataManager.GetCutSceneTitleData(dataManager.SelectedStageId, ExportCutSceneTitle.SceneType.GameIntro);
        UIPopupCutScene popup = UIPopupCutScene.PushPopup(cutSceneTitle);
        popup.IMG_REMAIN = true;
        popup.BGAlpha = 1.0f;
        // When the cut scene sends its message, StageClearPopup runs on this layer and gets the
        // cut-scene popup so it can close it last.
        popup.onPopupMessage = delegate(UIPopupBase popupBase)
        {
            StartCoroutine(StageClearPopup(popupBase));
            return;
        };
    }

    private IEnumerator StageClearPopup(UIPopupBase popupbase)
    {
        #region Var
        // animationEnd is set by the clear animation's end event and nextStep by a successful
        // game-end call; the coroutine goes on only when both are true.
        bool nextStep = false;
        bool animationEnd = false;
        #endregion

        Singleton<FGSoundManager>.Instance.PlayBGM(FGSoundDefine.BGM_MISSIONCOMPLETE, false);

        var prefab = ResourceHelper.LoadGame("ui_ingame_ani_stage_clear");
        var go = Instantiate(prefab);
        var popup = UIPopupBase.Push(go);
        popup.popupTween = UIPopupTween.None;

        var eventAnimation = go.GetComponent<AnimationEventTrigger>();
        eventAnimation.onAnimationEnd.Add(new EventDelegate(delegate()
        {
            animationEnd = true;
            // The listener list is cleared on the first call, so the flag is set once.
            eventAnimation.onAnimationEnd.Clear();
        }));

        var apiManager = Singleton<ApiManager>.Instance;
        apiManager.ShowProgress = true;
        // On a result that is not a success, ShowProgress stays on and nextStep stays false, so
        // the loop below keeps polling.
        StartCoroutine(apiManager.ApiSubScenarioGameEnd(dataManager.SelectedStageId, result =>
        {
            if (result.isSuccess)
            {
                apiManager.ShowProgress = false;
                nextStep = true;
            }
        }));

        // Both flags are polled every 0.1 s; the order of the two loops does not matter because
        // both must be true.
        while (animationEnd == false)
        {
            yield return new WaitForSeconds(0.1f);
        }

        while (nextStep == false)
        {
            yield return new WaitForSeconds(0.1f);
        }

        #region show item reward.
        // show item reward.
        if (dataManager.ChapterReward.is_achieve)
        {
            RewardItemPopup();
        }
        #endregion

        // The main layer loads while both clear popups are still open; they are popped 0.1 s
        // later.
        UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.GNB_Main);

        yield return new WaitForSeconds(0.1f);

        // When a reward exists, the main BGM starts only after the reward popup sends its message.
        if (dataManager.ChapterReward.is_achieve == false)
        {
            Singleton<FGSoundManager>.Instance.PlayBGM(FGSoundDefine.BGM_MAIN, true);
        }

        // The clear animation is popped first, then the cut-scene popup passed in.
        UIPopupBase.Pop(popup);
        UIPopupBase.Pop(popupbase);

        yield break;
    }

    private void RewardItemPopup()
    {
        var popup = UIPopupBase.Push("ui_popup_relationship") as UIPopupRelationship;

        popup.popupTween = UIPopupTween.Tween;
        popup.OnKeyBack();

        popup.PopupTitleKey = "text_clear_rewards";
        popup.SetRewardItem(dataManager.ChapterReward);
        popup.SetBgTexture();

        // Any message from the reward popup restarts the main BGM and closes it.
        popup.onPopupMessage = delegate(UIPopupBase popupBase)
        {
            Singleton<FGSoundManager>.Instance.PlayBGM(FGSoundDefine.BGM_MAIN, true);

            UIPopupBase.Pop(popupBase);
        };
    }
}
