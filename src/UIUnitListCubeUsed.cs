/*
 * Shows the user's units in two collapsible groups inside one NGUI scroll panel: units whose
 * skillCube is 0 go in the first grid and the rest go in the second. LoadUnitList fills both
 * UIGridVisible grids and their header counts, stacks the grids vertically, then syncs the custom
 * scroll bar. Grids report cells entering or leaving view through OnGridVisibleChange, which takes
 * unit slots from a shared pool and gives them back. Scrolling is kept in sync both ways: panel
 * clip moves update the bar, and bar changes call SetProgress, except while a category toggle is
 * updating the bar itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIUnitListCubeUsed : UIUnitList
{
    private Transform trans_scroll = null;

    private UIPanel ui_scroll_panel = null;

    private UIScrollView ui_scroll = null;

    private UIScrollBar ui_scroll_bar = null;
    /// <summary>
    /// Set only while OnClickCategory runs, so the bar value written there is not fed back into
    /// SetProgress through OnScrollBarChage.
    /// </summary>
    private bool is_category_click = false;

    /// <summary>
    /// Index-aligned with ui_title_list: entry 0 is ui_group1 (waiting units) and entry 1 is
    /// ui_group2 (completed units), as OnAwake adds them.
    /// </summary>
    private List<UIGridVisible> ui_grid_list = new List<UIGridVisible>();

    private List<UIScrollTitleItem> ui_title_list = new List<UIScrollTitleItem>();

    public List<UserCharacter> unitWaitList = new List<UserCharacter>();

    public List<UserCharacter> unitCompleteList = new List<UserCharacter>();

    [SerializeField]
    private float item_add_pos = -68f;

    #region SUB_CLASS
    /// <summary>
    /// Header row of one group, holding its title, unit count and an open/closed arrow; clicking it
    /// passes itself to onClick.
    /// </summary>
    public class UIScrollTitleItem : MonoBehaviour
    {
        private UILabel ui_title;

        private UILabel ui_count;

        private UISprite ui_arrow;

        public Action<UIScrollTitleItem> onClick;

        public string Title
        {
            set
            {
                this.ui_title.text = value;
            }
        }

        public int Count
        {
            set
            {
                this.ui_count.text = value.ToString();
            }
        }

        /// <summary>
        /// An open group shows the arrow unflipped and a closed one shows it flipped vertically;
        /// the getter reads that back, so the sprite flip is the only record of whether the group
        /// is open.
        /// </summary>
        public bool IsArrowOpen
        {
            get
            {
                return this.ui_arrow.flip == UIBasicSprite.Flip.Nothing;
            }
            set
            {
                this.ui_arrow.flip = value ? UIBasicSprite.Flip.Nothing : UIBasicSprite.Flip.Vertically;
            }
        }

        private void Awake()
        {
            Transform trans = transform;
            ui_title = trans.FindChild("title").GetComponent<UILabel>();
            ui_count = trans.FindChild("count").GetComponent<UILabel>();
            ui_arrow = trans.FindChild("arrow").GetComponent<UISprite>();
        }

        private void OnClick()
        {
            if (onClick != null)
            {
                onClick(this);
            }
        }
    }
    #endregion

    #region MONO
    protected override void OnAwake()
    {
        base.OnAwake();

        Transform trans = transform;
        trans_scroll = trans.FindChild("ui_list/ui_scroll");
        ui_scroll = trans_scroll.GetComponent<UIScrollView>();
        ui_scroll_panel = trans_scroll.GetComponent<UIPanel>();
        ui_scroll_bar = trans.FindChild("ui_list/ui_scroll_bar/bar_for").GetComponent<UIScrollBar>();
        EventDelegate.Add(ui_scroll_bar.onChange, OnScrollBarChage);

        UIGridVisible ui_grid1 = trans_scroll.FindChild("ui_group1").GetComponent<UIGridVisible>();
        ui_grid1.onGridVisibleChange = OnGridVisibleChange;
        ui_grid_list.Add(ui_grid1);
        UIScrollTitleItem title_item1 = trans_scroll.FindChild("ui_group1/ui_category").gameObject.AddComponent<UIScrollTitleItem>();
        title_item1.onClick = OnClickCategory;
        ui_title_list.Add(title_item1);

        UIGridVisible ui_grid2 = trans_scroll.FindChild("ui_group2").GetComponent<UIGridVisible>();
        ui_grid2.onGridVisibleChange = OnGridVisibleChange;
        ui_grid_list.Add(ui_grid2);
        UIScrollTitleItem title_item2 = trans_scroll.FindChild("ui_group2/ui_category").gameObject.AddComponent<UIScrollTitleItem>();
        title_item2.onClick = OnClickCategory;
        ui_title_list.Add(title_item2);

        // Keeps the bar in step whenever the clip region moves, including drags on the list
        // itself; removed again in OnDestroy.
        ui_scroll_panel.onClipMove += OnClippingMoved;
    }

    protected void OnGNBLayerInit()
    {
    }

    private void Start()
    {
        UIGlobalNavigation.Instance.ShowGNBTitleKey("title_unit_list", GNBTitleType.SubTitle, btn_sort, new Vector3(-90, 0));
        LoadUnitList();
    }

    public void OnDestroy()
    {
        ui_scroll_panel.onClipMove -= OnClippingMoved;
    }
    #endregion

    /// <summary>
    /// 유닛 리스트를 갱신.
    /// </summary>
    protected override void LoadUnitList()
    {
        MaterialUnitRemove();

        List<UserCharacter> cubeUsedCharacter = UnitListData;

        // Units with no cube equipped wait; units with one are complete.
        unitWaitList = cubeUsedCharacter.FindAll(a => a.skillCube == 0);
        unitCompleteList = cubeUsedCharacter.FindAll(a => a.skillCube != 0);

        // Each grid keeps its full list even while collapsed, so OnClickCategory can restore the
        // count from UserDataList.Count.
        ui_grid_list[0].UserDataList = unitWaitList;
        ui_grid_list[1].UserDataList = unitCompleteList;
        ui_grid_list[0].SetUserDataCount(unitWaitList.Count, false);
        ui_grid_list[1].SetUserDataCount(unitCompleteList.Count, false);

        ui_title_list[0].Count = unitWaitList.Count;
        ui_title_list[1].Count = unitCompleteList.Count;

        // Counts must already be set here, because stacking and bar sizing both read each grid's
        // content bounds.
        SetContentRePosition();

        SetScrollBarPosition();

        ui_scroll.ResetPosition();

        SetSortText();
    }

    private void OnClippingMoved(UIPanel panel)
    {
        SetScrollBarPosition();
    }

    private void OnScrollBarChage()
    {
        // Ignores bar changes caused by OnClickCategory's own SetScrollBarPosition call.
        if (is_category_click)
            return;

        SetProgress(ui_scroll_bar.value);
    }

    /// <summary>
    /// Opening a group shows every unit in its list; closing sets the visible count to 0 but keeps
    /// the data. The grids are then restacked so the other group shifts, and the bar is resized for
    /// the new height.
    /// </summary>
    private void OnClickCategory(UIScrollTitleItem title_item)
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

        is_category_click = true;

        bool is_opend = !title_item.IsArrowOpen;
        title_item.IsArrowOpen = is_opend;
        for (int i = 0; i < ui_title_list.Count; ++i)
        {
            if (ui_title_list[i] == title_item)
            {
                int item_count = is_opend ? ui_grid_list[i].UserDataList.Count : 0;
                ui_grid_list[i].SetUserDataCount(item_count, false);
                break;
            }
        }

        SetContentRePosition();
        SetScrollBarPosition();

        is_category_click = false;
    }

    /// <summary>
    /// On becoming visible, a cell reuses its attached slot or takes one from the pool, fills it
    /// and parents it under the grid. On becoming hidden, the slot's callbacks and data are
    /// cleared, it goes back to the pool and userObject is cleared, so the cell takes a fresh slot
    /// next time.
    /// </summary>
    private void OnGridVisibleChange(UIGridVisible grid_visible, Rect rect, UIGridVisible.UIGridVisibleItem item_index)
    {
        if (item_index.visible == true)
        {
            UIUnitSlot unit_slot = (UIUnitSlot)item_index.userObject;
            if (unit_slot == null)
            {
                unit_slot = UIUnitSlot.unitSlotPool.Get();
                // Added only when the slot has none yet, so a reused slot never gets a second
                // UIDragScrollView.
                if (unit_slot.GetComponent<UIDragScrollView>() == null)
                    unit_slot.gameObject.AddComponent<UIDragScrollView>();
                unit_slot.sortInfoType = UIPopupUnitSort.SortMode;
            }

            UserCharacter data = (UserCharacter)grid_visible.UserDataList[item_index.index];
            unit_slot.SetUserCharacter(data);

            // Only units in the first group are clickable; the second group shows its units
            // disabled.
            unit_slot.isSlotEnabled = grid_visible == ui_grid_list[0];

            unit_slot.onClick = OnClickUnitSlot;
            unit_slot.onLongClick = OnLongClickUnitSlot;

            Transform trans_unit_slot = unit_slot.transform;
            trans_unit_slot.parent = grid_visible.local_trans;
            // x is the cell's horizontal centre, and y is rect.y shifted by item_add_pos. Example:
            // rect (0, -120) with itemSize.x 100 and the default -68 gives (50, -188).
            trans_unit_slot.localPosition = new Vector3(rect.x + grid_visible.itemSize.x / 2, rect.y + item_add_pos);
            trans_unit_slot.localScale = Vector3.one;
            unit_slot.ParentHasChangedChild();
            item_index.userObject = unit_slot;
        }
        else
        {
            UIUnitSlot unit_slot = (UIUnitSlot)item_index.userObject;
            unit_slot.onClick = null;
            unit_slot.onLongClick = null;
            unit_slot.SetUserCharacter(null, false);
            UIUnitSlot.unitSlotPool.Release(unit_slot);
            item_index.userObject = null;
        }
    }

    private void OnClickUnitSlot(UIUnitSlot unit)
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
    }
    private void OnLongClickUnitSlot(UIUnitSlot unit)
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
        unit.ShowUnitDetail(false);
    }

    /// <summary>
    /// Total scroll height is the clip softness plus each grid's bounds height minus its y, with
    /// itemMargin.y added between grids but not after the last. Example: softness 10, heights 400
    /// and 200, margin 10 give 620. With no grids the result is 0.
    /// </summary>
    private float GetContentsScrollSize()
    {
        float contents_scroll_size = 0;

        if (ui_grid_list.Count > 0)
        {
            contents_scroll_size += ui_scroll_panel.clipSoftness.y;

            for (int i = 0; i < ui_grid_list.Count; ++i)
            {
                Rect content_bounds = ui_grid_list[i].GetContentBounds();
                contents_scroll_size += content_bounds.height - content_bounds.y;
                if (i < ui_grid_list.Count - 1)
                {
                    contents_scroll_size += ui_grid_list[i].itemMargin.y;
                }
            }
        }

        return contents_scroll_size;
    }

    /// <summary>
    /// 스크롤 포지션 값들을 가져옴.
    /// </summary>
    /// <returns>The current position.</returns>
    private Vector2 GetCurrentPosition()
    {
        Vector2 clipOffset = ui_scroll_panel.finalClipRegion;
        return clipOffset;
    }

    /// <summary>
    /// 전체 스크롤의 퍼센트(0.0 ~ 1.0)을 반환.
    /// </summary>
    /// <returns>The progress.</returns>
    public float GetProgress()
    {
        float scroll_y = 0;
        Vector2 clipOffset = GetCurrentPosition();
        if (ui_scroll.movement == UIScrollView.Movement.Vertical)
        {
            float content_scroll_size = GetContentsScrollSize();
            float panel_height = ui_scroll_panel.height - ui_scroll_panel.clipSoftness.y;
            float scroll_size = content_scroll_size - panel_height;

            // Distance scrolled down divided by how far the content reaches past the visible
            // height. Example: content 620, panel height 310 and softness 10 give 320; a clip y of
            // -160 yields 0.5.
            scroll_y = -clipOffset.y / scroll_size;
        }

        // A 0/0 division yields NaN, which is reported as 0. Views that are not vertical always
        // report 0.
        scroll_y = float.IsNaN(scroll_y) ? 0 : scroll_y;

        return scroll_y;
    }

    /// <summary>
    /// 전체 스크롤의 퍼센트(0.0 ~ 1.0)을 정하여 이동.
    /// </summary>
    /// <param name="scroll"></param>
    public void SetProgress(float scroll)
    {
        scroll = Mathf.Clamp(scroll, 0, 1f);

        Vector2 clipOffset = Vector2.zero;
        Vector3 localPosition = Vector3.zero;
        if (ui_scroll.movement == UIScrollView.Movement.Vertical)
        {
            float content_scroll_size = GetContentsScrollSize();
            float panel_height = ui_scroll_panel.height - ui_scroll_panel.clipSoftness.y;
            float scroll_size = content_scroll_size - panel_height;
            // Content shorter than the visible height gives a negative scroll_size, so both
            // offsets stay at zero.
            if (scroll_size >= 0)
            {
                // The transform moves up and the clip offset moves down by the same amount.
                // Example: scroll_size 320 at 0.5 gives clip y -160 and position y 160.
                float scroll_pos = scroll_size * scroll;
                clipOffset.y -= scroll_pos;
                localPosition.y += scroll_pos;
            }
        }

        ui_scroll_panel.clipOffset = clipOffset;
        trans_scroll.localPosition = localPosition;
    }

    /// <summary>
    /// Grid 1 starts half the view height minus softness above the centre, and each following grid
    /// starts below the previous one's bounds height plus margin. Example: view 620 and softness 10
    /// put grid 1 at y 300; with height 400, y 0 and margin 10, grid 2 lands at -110.
    /// </summary>
    private void SetContentRePosition()
    {
        float y_offset = 0;
        float half_height = ui_scroll_panel.GetViewSize().y * 0.5f - ui_scroll_panel.clipSoftness.y;
        for (int i = 0; i < ui_grid_list.Count; ++i)
        {
            ui_grid_list[i].local_trans.localPosition = new Vector3(0, y_offset + half_height);
            Rect content_bounds = ui_grid_list[i].GetContentBounds();
            y_offset -= content_bounds.height - content_bounds.y + ui_grid_list[i].itemMargin.y;
            ui_grid_list[i].UpdateScrollPosition();
        }
    }

    /// <summary>
    /// barSize is the visible fraction of the content; at 1 or more, alpha 0 hides the bar.
    /// Example: a panel height of 300 over 620 of content gives about 0.48, so the bar is shown.
    /// </summary>
    private void SetScrollBarPosition()
    {
        if (ui_scroll_bar != null)
        {
            ui_scroll_bar.value = GetProgress();
            ui_scroll_bar.barSize = ui_scroll_panel.height / GetContentsScrollSize();
            ui_scroll_bar.alpha = (ui_scroll_bar.barSize < 1f) ? 1 : 0;
        }
    }
}
