/*
 * Lists the special dungeons whose chapters are unlocked in a reusable grid, and opens the stage
 * layer for the one picked. Awake restores the saved selection for the current mode from prefs and
 * finds the UI nodes. OnGNBLayerInit then sets Special mode, puts a clone of the hidden mode
 * button into the title bar, saves the scroll progress and loads data. It asks the server for
 * fresh event data when DataManager calls for it or a listed dungeon has closed. LoadChapterItem
 * then rebuilds special_list and restores the scroll. While enabled, a coroutine refreshes each
 * cell's event time once a minute.
 */
using SmileLab;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;
using SmileLab.Net.API;
using DragonDynasty.Layer;
using DragonDynasty.Message;
using DragonDynasty.Utils;

public class UIQuestSpecial : UIGNBLayer
{
	private GameObject prefab_special_item;
	private UIGridReuse ui_grid;
	private UIScrollView ui_scroll;
	private Transform btn_mode;

	private DataManager dataManager;
	private List<ApiSpecialDungeon> special_list = new List<ApiSpecialDungeon>();

	private List<ExAreaData> areaDataList;
	/// <summary>
	/// Grid progress taken before a reload and applied again after InitGrid, so a refresh keeps the
	/// scroll place.
	/// </summary>
	private float scroll_position = 0;

	private void Awake()
	{
		dataManager = Singleton<DataManager>.Instance;

		var stageData = dataManager.PrefsStageDataLoad();
		// Uses whatever mode is selected when Awake runs; OnGNBLayerInit sets Special mode only
		// later.
		if (stageData.stage_data.ContainsKey(dataManager.SelectedMode))
		{
			PrefsStageData selectedStageInfo = stageData.stage_data[dataManager.SelectedMode];
			dataManager.SelectedAreaId = selectedStageInfo.act_id;
			dataManager.SelectedChapterId = selectedStageInfo.chapter_id;
			dataManager.SelectedStageId = selectedStageInfo.stage_id;
		}
		
		InitUI();
	}

	public override void OnGNBLayerInit()
	{
		this.dataManager.SelectedMode = SingleModeType.Special;

        // The original button stays hidden (see InitUI); each init hands a new clone with sprite
        // "btn_standard" to the title bar.
        GameObject btn = GameObject.Instantiate(btn_mode.gameObject);
        Transform titleTrans = btn.transform;

        FGEventListener.Get(btn).onClick = OnClickButtonMode;
        titleTrans.GetChild(0).GetComponent<UILabel>().text = dataManager.GetGameText("title_standard");
        titleTrans.GetComponent<UISprite>().spriteName = "btn_standard";

        UIGlobalNavigation.Instance.ShowGNBTitleKey("title_specials", GNBTitleType.SubTitle, titleTrans, new Vector3(-110, 0));

		// Read before InitData, which clears and rebuilds the grid.
		scroll_position = this.ui_grid.GetProgress();
		InitData();
	}

	private void InitUI()
	{
		Transform trans = this.transform;
		ui_scroll = trans.FindChild("ui_chapter/ui_scroll").GetComponent<UIScrollView>();
		ui_grid = trans.FindChild("ui_chapter/ui_scroll/ui_grid").GetComponent<UIGridReuse>();
		btn_mode = trans.FindChild("btn_mode");
		btn_mode.gameObject.SetActive(false);

		prefab_special_item = trans.FindChild("ui_chapter/ui_special_item").gameObject;
		prefab_special_item.SetActive(false);
	}

	private void InitData()
	{
		// CheckEventTimeOver scans special_list, which is empty on the first init, so only the
		// DataManager check can trigger a refresh then.
		if (dataManager.CheckSpecialEventRefesh() || CheckEventTimeOver())
		{
			Singleton<ApiManager>.Instance.ShowProgress = true;
			StartCoroutine(
			Singleton<ApiManager>.Instance.ApiEventInfomation(result =>
			{
				Singleton<ApiManager>.Instance.ShowProgress = false;
				// An HTTP error returns silently and leaves the list as it is; an API error shows
				// an error popup; only a success reloads the list.
				if (result.isHttpStatusError)
					return;

				if (result.isApiError)
				{
					Singleton<ApiManager>.Instance.ShowApiErrorPopup(result, delegate(UIPopupBase popupBase)
					{
					});
					return;
				}

				if (result.isSuccess)
					LoadChapterItem();
			}));
		}
		else
		{
			LoadChapterItem();
		}		
	}

	/// <summary>
	/// Returns true as soon as any listed dungeon's close_date is before TimeManager's now; an
	/// empty list gives false.
	/// </summary>
	private bool CheckEventTimeOver()
	{
		bool ret = false;
		DateTime checkDateTime = Singleton<TimeManager>.Instance.Now;

		for (int i = 0; i < special_list.Count; i++)
		{
			if (special_list[i].close_date < checkDateTime)
			{
				ret = true;
				break;
			}
		}

		return ret;
	}

	private Coroutine eventTimeCoroutine;
    public void OnEnable()
    {
        // Stopping the earlier coroutine first keeps a single timer after repeated enables.
        if (eventTimeCoroutine != null)
        {
            StopCoroutine(eventTimeCoroutine);
        }
        eventTimeCoroutine = StartCoroutine(CheckEventTimeCoroutine());
    }

    private IEnumerator CheckEventTimeCoroutine()
    {
        while (true)
        {
            yield return new WaitForSeconds(60); //1분에 한번.
            // The first refresh comes 60 s after enabling; each live reuse cell that has a
            // UISpecialItem then gets SetEventDateTime.
            if (this.ui_grid.reuseCellList != null)
            {
                for (int i = 0; i < this.ui_grid.reuseCellList.Count; i++)
                {
                    UISpecialItem special_item = this.ui_grid.reuseCellList[i].GetComponent<UISpecialItem>();
                    if (special_item != null)
                    {
                        special_item.SetEventDateTime();
                    }
                }
            }
        }           
    }

    /// <summary>
    /// Special 아이템을 생성한다.
    /// </summary>
	private void LoadChapterItem()
	{		
		special_list.Clear();
		ui_grid.ClearGrid();

		var tempList = dataManager.GetSpecialDungeonSortList();
        // A null list leaves the grid cleared and empty, and the saved scroll is not applied.
        if (tempList == null)
        {
            return;
        }

        for (int i = 0; i < tempList.Count; i++)
        {
			var temp = tempList[i];

			// Entries without a chapter or with a locked chapter are dropped, so cell indexes
			// count only the kept entries.
			if (temp.targetChapter == null)
			{
				continue;
			}
			if (temp.targetChapter.IsUnlock == false)
			{
				continue;
			}
			special_list.Add(temp);
        }

		ui_grid.InitGrid(special_list.Count, OnMakeReuseItem);
		ui_grid.SetProgress(this.scroll_position);
	}

	/// <summary>
	/// Special 아이템을 생성한다. (Call by ui_grid:UIReuseGrid)
	/// </summary>
	private GameObject OnMakeReuseItem(GameObject reuseCell, int index)
	{
		if (reuseCell == null)
		{
			reuseCell = UnityEngine.Object.Instantiate(prefab_special_item);
			reuseCell.SetActive(true);
		}

		reuseCell.name = string.Format("item_{0:00}", index);
		UISpecialItem item = reuseCell.GetComponent<UISpecialItem>();

		// Each cell shows the kept entry at the same index, with true as the second argument.
		item.SetSpecialChapter(special_list[index], true);
		item.onClick = OnClickSpecialItem;

		return reuseCell;
	}

    /// <summary>
    /// Special 아이템을 비운다.
    /// </summary>
	private void ClearChapterItem()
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
        dataManager.SelectedAreaId = item.ChapterInfo.areaId;
        dataManager.SelectedChapterId = item.ChapterInfo.id;

		// Area, chapter and the cell's special data are stored before Quest_Stage loads, since
		// that layer reads SelectedChapterId while it starts up.
		dataManager.SelectedEventDungeon = item.SpecialDataInfo;
		   
        UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Quest_Stage);
    }
}
