/*
 * Shows the standard-mode act carousel and the chapter list for the centered act. Awake restores
 * the saved act, chapter and stage for the standard mode, wires input and builds the act items.
 * Centering an act, by drag, arrow or CenterOn, fires OnCenterActItem, which saves the choice,
 * rebuilds the chapters and updates the arrows. Start centers a newly unlocked act after a short
 * delay, and when any standard event dungeon has closed it requests fresh event data and rebuilds
 * the chapters. Picking an unlocked chapter saves it, stores its event dungeon in DataManager and
 * loads the stage layer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using FGOrangeCommonData;
using System.Linq;

public class UIQuestAct : UIGNBLayer
{
    /// <summary>
    /// Grid child index of the act matching SelectedAreaId. It stays at 0 when nothing matches, so
    /// the first unlocked act is scrolled into view.
    /// </summary>
    private int indexAct = -1;
    private int indexChapter = -1;
    [SerializeField]
    private int indexNewUnlockAct = -1;

    //Act
    private GameObject prefab_act_item;
    private GameObject prefab_chapter_item;
    private GameObject btn_mode;

    private UIScrollView ui_act_scroll;
    private UIGrid ui_act_grid;
    private UICenterOnChild ui_act_center;
    private UIButton btn_left;
    private UIButton btn_right;

    //Chapter
    private UIScrollView ui_chapter_scroll;
    private UIGrid ui_chapter_grid;

    private DataManager dataManager;

    void Awake()
    {
        dataManager = DataManager.Instance;
        // The mode is fixed to Standard before the saved-data lookup, because saved stage data is
        // keyed by mode.
        dataManager.SelectedMode = SingleModeType.Standard;


        // saveData restore
        PrefsStageInfo prefsStageInfo = dataManager.PrefsStageDataLoad();
        // If nothing was saved for this mode, the selected ids keep whatever values DataManager
        // already held.
        if (prefsStageInfo.stage_data.ContainsKey(dataManager.SelectedMode))
        {
            PrefsStageData prefsStageData = prefsStageInfo.stage_data[dataManager.SelectedMode];
            dataManager.SelectedAreaId = prefsStageData.act_id;
            dataManager.SelectedChapterId = prefsStageData.chapter_id;
            dataManager.SelectedStageId = prefsStageData.stage_id;
        }


        Transform _transform = transform;

        //mode
        btn_mode = _transform.FindChild("btn_mode").gameObject;
        // Hidden, but still used in Start as the anchor for the title.
        btn_mode.SetActive(false);

        FGEventListener.Get(btn_mode).onClick = OnClickButtonMode;

        //Act
        ui_act_scroll = _transform.FindChild("ui_act/ui_scroll").GetComponent<UIScrollView>();
        ui_act_grid = _transform.FindChild("ui_act/ui_scroll/ui_grid").GetComponent<UIGrid>();
        ui_act_center = ui_act_grid.GetComponent<UICenterOnChild>();
        ui_act_center.onCenter = OnCenterActItem;

        btn_left = _transform.FindChild("ui_act/btn_left").GetComponent<UIButton>();
        btn_right = _transform.FindChild("ui_act/btn_right").GetComponent<UIButton>();

        FGEventListener.Get(_transform.FindChild("ui_act/ui_scroll_drag").gameObject).onPress = OnPressActArea;
        FGEventListener.Get(btn_left.gameObject).onClick = OnclickActLeft;
        FGEventListener.Get(btn_right.gameObject).onClick = OnClickActRight;

        //Chapter
        ui_chapter_scroll = _transform.FindChild("ui_chapter/ui_scroll").GetComponent<UIScrollView>();
        ui_chapter_grid = _transform.FindChild("ui_chapter/ui_scroll/ui_grid").GetComponent<UIGrid>();

        prefab_act_item = _transform.FindChild("ui_act/ui_act_item").gameObject;
        // The templates sit outside the grids and stay hidden; visible copies are cloned into the
        // grids with AddChild.
        prefab_act_item.SetActive(false);

        prefab_chapter_item = _transform.FindChild("ui_chapter/ui_chapter_item").gameObject;
        prefab_chapter_item.SetActive(false);

        LoadActData();
    }

    IEnumerator Start()
    {
        UIGlobalNavigation.Instance.ShowGNBTitleKey(
                        "title_standard", GNBTitleType.SubTitle, 
                        btn_mode.transform, new Vector3(-110f, 0f));

        if (indexNewUnlockAct > -1)
        {
            // After the half-second delay, CenterOn fires OnCenterActItem, which saves the act and
            // loads its chapters.
            yield return new WaitForSeconds(0.5f);

            // indexNewUnlockAct is the grid child index of the newly unlocked act.
            Transform select_act = ui_act_grid.transform.GetChild(indexNewUnlockAct);
            ui_act_center.CenterOn(select_act);
        }

        // When a standard event dungeon's close_date has passed, event data is requested again and
        // the chapter list is rebuilt on success. On HTTP or API errors only the progress
        // indicator is cleared, and no popup is shown.
        if (CheckEventTimeOver())
        {
            //ui lock
            ApiManager.Instance.ShowProgress = true;
            StartCoroutine(ApiManager.Instance.ApiEventInfomation(
                    (result) =>
                    {
                        ApiManager.Instance.ShowProgress = false;

                        if (result.isHttpStatusError)
                        {
                            return;
                        }
                        else if (result.isApiError)
                        {
                            return;
                        }
                        else if (result.isSuccess)
                        {
                            //ok
                            LoadChapterItem();
                        }
                    }));
        }
    }

    public override LayerBGType GetLayerBGType()
    {
        return LayerBGType.BG_Quest;
    }

    float touchStartX;
    /// <summary>
    /// Detects a swipe from where the touch was pressed and where it was released. A release more
    /// than 0.3 world units to the right moves to the previous act, and more than 0.3 to the left
    /// moves to the next one. For example, press at 0.1 and release at 0.5 gives 0.4, which moves
    /// left; smaller drags do nothing.
    /// </summary>
    public void OnPressActArea(bool pressed)
    {
        if (pressed)
        {
            touchStartX = UICamera.lastWorldPosition.x;
        }
        else
        {
            float minDistance = 0.3f;
            float dis = UICamera.lastWorldPosition.x - touchStartX;
            if (dis > minDistance)
            {
                OnclickActLeft();
            }
            if (dis < -minDistance)
            {
                OnClickActRight();
            }
        }
    }


    void ClearActData()
    {
        Transform _transform = ui_act_grid.transform;
        // Removes every cloned act item. The hidden template isn't a child of the grid, so it
        // survives.
        for (int i = _transform.childCount - 1; i >= 0; --i)
        {
            NGUITools.Destroy(_transform.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Only unlocked areas get items, so a grid sibling index can differ from the list index i,
    /// while item names keep i. For example, if area 1 is locked, area 2 becomes sibling 1 but is
    /// named item_02.
    /// </summary>
    void LoadActData()
    {
        ClearActData();

        indexAct = 0;
        bool hasRow = false;


        var areaDataList = dataManager.GetAreaDataListByMode(dataManager.SelectedMode);

        for (int i = 0; i < areaDataList.Count; ++i)
        {
            if (!areaDataList[i].IsUnlock)
            {
                continue;
            }
            hasRow = true;
            GameObject item = NGUITools.AddChild(ui_act_grid.gameObject, prefab_act_item);
            item.SetActive(true);
            item.name = string.Format("item_{0:00}", i);
            UIActImage uiActImage = item.GetComponent<UIActImage>();
            uiActImage.AreaInfo = areaDataList[i];

            //해당하는 act index를 찾음
            if (areaDataList[i].id == dataManager.SelectedAreaId)
            {
                indexAct = item.transform.GetSiblingIndex();
            }
            // 첫 unlock
            else if (areaDataList[i].IsNewUnlock)
            {
                indexNewUnlockAct = item.transform.GetSiblingIndex();
                // The flag is cleared as soon as it is recorded, so a later rebuild won't pick
                // this act again unless the flag is set again. The currently selected act is never
                // taken as new because of the else, and if several acts are new the last one wins.
                areaDataList[i].IsNewUnlock = false;
            }

        }


        if (hasRow)
        {
            ui_act_grid.Reposition();
            ui_act_scroll.ResetPosition();


            // Runs only when at least one unlocked act exists; otherwise the grid is empty and no
            // centering is done.
            FGUtil.ScrollOnCenter(ui_act_scroll, ui_act_grid.transform.GetChild(indexAct));
        }
    }

#region Chapter
    void ClearChapterItem()
    {
        for (int i = ui_chapter_grid.transform.childCount - 1; i >= 0; --i)
        {
            NGUITools.Destroy(ui_chapter_grid.transform.GetChild(i).gameObject);
        }
    }


    /// <summary>
    /// Rebuilds the chapters for SelectedAreaId and skips locked ones. An item gets an event
    /// dungeon when a standard dungeon with the same chapter_id is open right now, counting both
    /// the start and close moments.
    /// </summary>
    void LoadChapterItem()
    {
        ClearChapterItem();

        indexChapter = -1;
        bool hasRow = false;


        List<ExChapterData> dataList = dataManager.GetChapterDataListByAreaId(dataManager.SelectedAreaId);

        for (int i = 0; i < dataList.Count; ++i)
        {
            if (!dataList[i].IsUnlock)
            {
                continue;
            }
            hasRow = true;
            GameObject item = NGUITools.AddChild(ui_chapter_grid.gameObject, prefab_chapter_item);
            item.SetActive(true);
            item.name = string.Format("item_{0:00}", i);
            UIChapterItem uiChapterItem = item.GetComponent<UIChapterItem>();
            uiChapterItem.SetChapterData(dataList[i]);
            uiChapterItem.onClickItem = new System.Action<UIChapterItem>(OnClickChapterItem);

            // SingleOrDefault throws if more than one standard dungeon shares a chapter_id, so
            // each chapter may have at most one.
            var eDugeon = dataManager.GetStandardDungeonList().Where(a => a.chapter_id == dataList[i].id).SingleOrDefault();
            if (eDugeon != null)
            {
                DateTime now = TimeManager.Instance.Now;
                if (eDugeon.start_date <= now && eDugeon.close_date >= now)
                {
                    uiChapterItem.SetEventDungeon(eDugeon);
                }
            }

            if (dataList[i].id == dataManager.SelectedChapterId)
            {
                // Unlike the act grid, this stores the list index i, which also counts the skipped
                // locked chapters.
                indexChapter = i;
            }
        }

        if (indexChapter < 0) indexChapter = 0;

        if (hasRow)
        {
            ui_chapter_grid.Reposition();
            ui_chapter_scroll.ResetPosition();
        }
    }

    private int CompareChapterItem(ExChapterData a, ExChapterData b)
    {
        return a.no.CompareTo(b.no);
    }
#endregion

#region onEvents
    private void OnCenterActItem(GameObject centeredObject)
    {
        // A null centered object is ignored, leaving the selection and the chapter list unchanged.
        if (centeredObject == null)
            return;

        UIActImage uiActImage = centeredObject.GetComponent<UIActImage>();
        // Every centering saves the area choice at once, including the one made while the screen
        // loads.
        dataManager.SelectedAreaId = uiActImage.AreaInfo.id;
        dataManager.PrefsStageDataSave();
        LoadChapterItem();
        OnActButtonState();
    }

    /// <summary>
    /// True as soon as any standard dungeon's close_date is earlier than now. An empty list gives
    /// false.
    /// </summary>
    private bool CheckEventTimeOver()
    {
        List<ApiSpecialDungeon> specialDungeons = dataManager.GetStandardDungeonList().OrderBy(a => a.close_date).ToList();

        bool isTimeOver = false;
        for (int i = 0; i < specialDungeons.Count; ++i)
        {
            if(specialDungeons[i].close_date < TimeManager.Instance.Now)
            {
                isTimeOver = true;
                break;
            }
        }
        
        return isTimeOver;
    }

    private void OnClickChapterItem(UIChapterItem item)
    {
        FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

        // Chapter items are built only for unlocked chapters, and this check also keeps a locked
        // ChapterInfo from being selected.
        if (!item.ChapterInfo.IsUnlock)
        {
            return;
        }
        dataManager.SelectedChapterId = item.ChapterInfo.id;
        dataManager.PrefsStageDataSave();

        // Stores the item's eventInfo in DataManager before the stage layer loads. SetEventDungeon
        // in LoadChapterItem is the only place here that gives an item an event.
        dataManager.SelectedEventDungeon = item.eventInfo;
        UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Quest_Stage);
    }

    private void OnclickActLeft()
    {
        FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

        if (ui_act_center.centeredObject == null)
            return;

        // Steps by sibling index. At the first child newIndex is -1, and the press does nothing.
        int newIndex = ui_act_center.centeredObject.transform.GetSiblingIndex() - 1;

        if (newIndex < 0)
            return;
        if (newIndex >= ui_act_grid.transform.childCount)
            return;

        Transform next = ui_act_grid.transform.GetChild(newIndex);
        ui_act_center.CenterOn(next);
    }

    private void OnClickActRight()
    {
        FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

        if (ui_act_center.centeredObject == null)
            return;

        // At the last child newIndex equals childCount, and the press does nothing.
        int newIndex = ui_act_center.centeredObject.transform.GetSiblingIndex() + 1;

        if (newIndex < 0)
            return;
        if (newIndex >= ui_act_grid.transform.childCount)
            return;

        Transform next = ui_act_grid.transform.GetChild(newIndex);
        ui_act_center.CenterOn(next);
    }

    /// <summary>
    /// Shows an arrow only when there is a neighbour on that side. With three acts centered on
    /// index 0 only the right arrow shows, and on index 2 only the left one.
    /// </summary>
    private void OnActButtonState()
    {
        int centerIndex = ui_act_center.centeredObject.transform.GetSiblingIndex();

        btn_left.gameObject.SetActive(false);
        btn_right.gameObject.SetActive(false);

        if (centerIndex - 1 >= 0)
        {
            btn_left.gameObject.SetActive(true);
        }

        if (centerIndex + 1 < ui_act_grid.transform.childCount)
        {
            btn_right.gameObject.SetActive(true);
        }
    }

    private void OnClickBack()
    {
        FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

        OnGNBLayerBack();
    }

    private void OnClickButtonMode()
    {
        FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

        UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Quest_Special);
    }

#endregion
}
