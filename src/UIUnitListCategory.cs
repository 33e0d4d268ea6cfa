/*
 * Shows the player's characters in a scroll panel as collapsible category sections, with two tab
 * labels that switch between a unit view and a material view. LoadUnitList splits UnitListData by
 * char_type and builds each section through SetVisibleItem, which reuses an inactive pooled
 * section or creates one from prefabCategoryUnit. After a rebuild or a collapse toggle,
 * SetContentRePosition stacks the active sections and ScrollBarPosition resizes the bar from their
 * total height. As grid cells scroll in and out of view, OnGridVisibleChange takes unit slots from
 * UIUnitSlot.unitSlotPool or returns them. Scroll progress is worked out by hand from the clip
 * region and the start values captured in OnAwake.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIUnitListCategory : UIUnitList
{
    /// <summary>
    /// Index 0 is the material tab and index 1 is the unit tab, as wired in OnAwake;
    /// OnClickUnitType relies on this order.
    /// </summary>
    private UISprite[] BtnsIcon = new UISprite[2];
    private UILabel[] BtnsLabel = new UILabel[2];

    private GameObject prefabCategoryUnit;

    /// <summary>
    /// Chooses which sections LoadUnitList builds; set by OnClickUnitType.
    /// </summary>
    protected bool is_category_material;

    /// <summary>
    /// When true, LuckyGem entries count as materials and slots show the new and lock icons.
    /// </summary>
    protected bool IS_UNIT_LIST = true;

    private List<UserCharacter> unit_list;
    private List<UserCharacter> material_list;

    private UIGridReuse ui_unit_grid;

    /// <summary>
    /// Toggles between 0 and 1 on each SetCategoryUI call so neighbouring sections alternate
    /// colours; reset to 0 before each rebuild so the first section always gets the first colour.
    /// </summary>
    private int check_ui_color = 0;

    /// <summary>
    /// Section objects are only deactivated, never removed, and their order here is their stacking
    /// order in SetContentRePosition.
    /// </summary>
    private List<UIGridVisible> reuseObjList;

    private Vector3 mStartPosition = Vector3.zero;
    private Vector2 mStartOffset = Vector2.zero;
    /// <summary>
    /// Vertical gap added between stacked sections and counted in the scroll size.
    /// </summary>
    private float ui_margin = 20.0f;

    private Transform ScrollTrans;
    private UIPanel ScrollPanel;
    private UIScrollView ScrollView;

    private UserCharacter baseUnit;
    private List<UserCharacter> matUnitList;

    UIProgressBar onProgressBar;

    /// <summary>
    /// True only while OnClickCategoryItem runs, so bar changes caused by resizing do not move the
    /// panel.
    /// </summary>
    private bool CATEGORY_CLICK = false;

    protected override void OnAwake()
    {
        base.OnAwake();
        prefabUnitSlot = ResourceHelper.LoadPrefab("prefabs/Unit/ui_unit_slot");
        prefabCategoryUnit = ResourceHelper.LoadPrefab("prefabs/Unit/ui_category_item");

        unit_list = new List<UserCharacter>();
        material_list = new List<UserCharacter>();
        ui_unit_grid = trans_root.FindChild("ui_list/ui_scroll/contents").GetComponent<UIGridReuse>();

        BtnsLabel[0] = trans_root.FindChild("ui_category/material").GetComponent<UILabel>();
        BtnsLabel[1] = trans_root.FindChild("ui_category/unit").GetComponent<UILabel>();
        BtnsIcon[0] = BtnsLabel[0].transform.FindChild("btn_material").GetComponent<UISprite>();
        BtnsIcon[1] = BtnsLabel[1].transform.FindChild("btn_unit").GetComponent<UISprite>();
        UIEventListener.Get(BtnsLabel[0].gameObject).onClick = OnClickUnitType;
        UIEventListener.Get(BtnsLabel[1].gameObject).onClick = OnClickUnitType;

        reuseObjList = new List<UIGridVisible>();
        ScrollTrans = trans_root.FindChild("ui_list/ui_scroll");
        ScrollPanel = ScrollTrans.GetComponent<UIPanel>();
        ScrollView = ScrollTrans.GetComponent<UIScrollView>();
        // Baselines captured before any scrolling; GetCurrentPosition and SetProgress measure from
        // them.
        mStartPosition = ScrollTrans.localPosition;
        mStartOffset = ScrollPanel.finalClipRegion;

        // The field is typed as a progress bar but holds a UIScrollBar, which ScrollBarPosition
        // casts back to set barSize.
        onProgressBar = trans_root.FindChild("ui_list/ui_scroll_bar/bar_for").GetComponent<UIScrollBar>();
        onProgressBar.onChange.Add(new EventDelegate(OnProgressChange));

        // Keeps the bar in step with drags; OnDestroy removes an equal delegate, which matches
        // because it has the same target and method.
        ScrollPanel.onClipMove = (UIPanel.OnClippingMoved)Delegate.Combine(ScrollPanel.onClipMove, new UIPanel.OnClippingMoved(OnClippingMoved));
    }

    void OnClippingMoved(UIPanel panel)
    {
        ScrollBarPosition();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        ScrollPanel.onClipMove = (UIPanel.OnClippingMoved)Delegate.Remove(ScrollPanel.onClipMove, new UIPanel.OnClippingMoved(OnClippingMoved));
    }

    private void OnClickUnitType(GameObject obj)
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

        // The clicked tab gets the dark colour and a visible icon; the other branch greys out the
        // opposite tab and hides its icon.
        obj.GetComponent<UILabel>().color = new Color(25 / 255.0f, 32 / 255.0f, 42 / 255.0f);
        obj.transform.GetChild(0).GetComponent<UISprite>().alpha = 1;

        if (obj == BtnsLabel[0].gameObject)
        {
            BtnsLabel[1].color = new Color(129 / 255.0f, 146 / 255.0f, 167 / 255.0f);
            BtnsIcon[1].alpha = 0;
            is_category_material = true;

            // The sort button is hidden in the material view and shown again in the unit view.
            if (btn_sort != null) btn_sort.gameObject.SetActive(false);
        }
        else
        {
            BtnsLabel[0].color = new Color(129 / 255.0f, 146 / 255.0f, 167 / 255.0f);
            BtnsIcon[0].alpha = 0;
            is_category_material = false;

            if (btn_sort != null) btn_sort.gameObject.SetActive(true);
        }

        check_ui_color = 0;
        LoadUnitList();
    }

    /// <summary>
    /// Only stores the values; the grouping changes at the next LoadUnitList call.
    /// </summary>
    public void SetBaseUnit(UserCharacter _baseUnit, List<UserCharacter> _matUnitList)
    {
        baseUnit = _baseUnit;
        matUnitList = _matUnitList;
    }

    protected override void LoadUnitList()
    {
        List<UserCharacter> usc_list = UnitListData;
        unit_list.Clear();
        material_list.Clear();
        check_ui_color = 0;

        // Hides every section so SetVisibleItem can reactivate them in list order for this
        // rebuild.
        for (int i = 0; i < reuseObjList.Count; i++)
        {
            reuseObjList[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < usc_list.Count; i++)
        {
            // Normal, Sphere and LuckySphere are units; LuckyGem depends on IS_UNIT_LIST; every
            // other type is a material.
            if (usc_list[i].char_type == CharacterType.Normal
                || usc_list[i].char_type == CharacterType.Sphere
                || usc_list[i].char_type == CharacterType.LuckySphere)
            {
                unit_list.Add(usc_list[i]);
            }
            else if (usc_list[i].char_type == CharacterType.LuckyGem)
            {
                if (IS_UNIT_LIST)
                {
                    material_list.Add(usc_list[i]);
                }
                else unit_list.Add(usc_list[i]);
            }
            else
            {
                material_list.Add(usc_list[i]);
            }
        }

        if (is_category_material)
        {
            // Sorting by index first fixes the order inside each section, because the Where
            // filters below keep that order.
            material_list = material_list.OrderBy(a => a.index).ToList();

            if (baseUnit != null)
            {
                // Exp materials that share the base unit's property come first, followed by the
                // rest, so this section holds the same items as the no-base case, only reordered.
                List<UserCharacter> enhance_material_list = material_list.Where(a => a.char_type == CharacterType.Exp).ToList();

                List<UserCharacter> enhance_list = new List<UserCharacter>();
                enhance_list.AddRange(enhance_material_list.Where(a => a.property == baseUnit.property).ToList());
                enhance_list.AddRange(enhance_material_list.Where(a => a.property != baseUnit.property).ToList());

                SetVisibleItem(enhance_list, Singleton<DataManager>.Instance.GetGameText("text_exp_material"));
            }
            else
            {
                SetVisibleItem(material_list.Where(a => a.char_type == CharacterType.Exp).ToList(), Singleton<DataManager>.Instance.GetGameText("text_exp_material"));
            }
            SetVisibleItem(material_list.Where(a => a.char_type == CharacterType.Boost).ToList(), Singleton<DataManager>.Instance.GetGameText("text_boost_material"));
            // Catches every remaining material, including LuckyGem when IS_UNIT_LIST is true.
            SetVisibleItem(material_list.Where(a => a.char_type != CharacterType.Exp && a.char_type != CharacterType.Boost).ToList(), Singleton<DataManager>.Instance.GetGameText("text_etc_material"));
        }
        else
        {
            if (baseUnit != null)
            {
                List<UserCharacter> enhance_list = new List<UserCharacter>();
                List<UserCharacter> not_enhance_list = new List<UserCharacter>();

                for (int i = 0; i < unit_list.Count; i++)
                {
                    // Units of the same person as the base, and LuckyGem entries, go to the first
                    // section.
                    if (unit_list[i].personId == baseUnit.personId || unit_list[i].char_type == CharacterType.LuckyGem)
                        enhance_list.Add(unit_list[i]);
                    else
                        not_enhance_list.Add(unit_list[i]);
                }

                SetVisibleItem(enhance_list, Singleton<DataManager>.Instance.GetGameText("text_base_identical_unit"));
                SetVisibleItem(not_enhance_list, Singleton<DataManager>.Instance.GetGameText("text_own_unit"));
            }
            else
            {
                SetVisibleItem(unit_list, Singleton<DataManager>.Instance.GetGameText("text_own_unit"));
            }
        }

        // Repositioning comes first because the bar size reads the section bounds that it lays
        // out.
        SetContentRePosition();
        ScrollBarPosition();
        ScrollView.ResetPosition();
    }

    private void SetVisibleItem(List<UserCharacter> _list, string category_text)
    {
        UIGridVisible reuseObj = null;
        // Takes the first inactive section; because LoadUnitList deactivates all of them, sections
        // are reused in creation order and a new one is added only when none is free.
        if (reuseObjList.Count > 0)
        {
            for (int i = 0; i < reuseObjList.Count; i++)
            {
                if (!reuseObjList[i].gameObject.activeInHierarchy)
                {
                    reuseObj = reuseObjList[i];
                    reuseObj.gameObject.SetActive(true);
                    break;
                }
            }
            if (reuseObj == null)
            {
                reuseObj = NGUITools.AddChild(ScrollPanel.gameObject, prefabCategoryUnit).GetComponent<UIGridVisible>();
                reuseObjList.Add(reuseObj);
            }
        }
        else
        {
            reuseObj = NGUITools.AddChild(ScrollPanel.gameObject, prefabCategoryUnit).GetComponent<UIGridVisible>();
            reuseObjList.Add(reuseObj);
        }

        // The handler and data list are replaced on every reuse, so a recycled section shows only
        // the new list.
        reuseObj.onGridVisibleChange = OnGridVisibleChange;
        reuseObj.UserDataList = _list;
        // Runs before the count is set; it also resets the arrow to the expanded state.
        SetCategoryUI(reuseObj.gameObject);
        reuseObj.SetUserDataCount(_list.Count, true);

        UILabel lb_cate = reuseObj.transform.FindChild("ui/category_name").GetComponent<UILabel>();
        UILabel lb_count = reuseObj.transform.FindChild("ui/count").GetComponent<UILabel>();

        lb_cate.text = category_text;
        // Shows the full list size, which stays the same while the section is collapsed.
        lb_count.text = string.Format("{0}", _list.Count);
    }

    /// <summary>
    /// Sums the clip softness, the height of each active section and one margin between each pair.
    /// Example: softness 10 with sections 300 and 200 high (y 0) gives 10 + 500 + 20 = 530; with no
    /// sections it returns 0.
    /// </summary>
    private float GetContentsScrollSize()
    {
        int cnt = 0;
        float size = 0.0f;
        if (reuseObjList.Count > 0)
        {
            size += ScrollPanel.clipSoftness.y;
            for (int i = 0; i < reuseObjList.Count; i++)
            {
                if (!reuseObjList[i].gameObject.activeInHierarchy)
                    continue;

                cnt++;
                Rect rect = reuseObjList[i].GetContentBounds();
                size += rect.height - rect.y;
            }

            size += (cnt - 1) * ui_margin;
        }

        return size;
    }

    private void SetContentRePosition()
    {
        float y = 0;
        // Puts the first section at the top edge of the view, inset by the softness. Example: view
        // height 600 and softness 10 give 290; a section 300 high then puts the next one at 290 -
        // 320 = -30.
        float safe_y = ScrollPanel.GetViewSize().y * 0.5f - ScrollPanel.clipSoftness.y;
        for (int i = 0; i < reuseObjList.Count; i++)
        {
            reuseObjList[i].local_trans.localPosition = new Vector3(-306, y + safe_y);

            Rect reuse_rect = reuseObjList[i].GetContentBounds();
            y -= reuse_rect.height - reuse_rect.y + ui_margin;
            reuseObjList[i].UpdateScrollPosition();
        }
    }

    /// <summary>
    /// On visible, a pooled slot is configured and placed in the cell and then stored in
    /// item_index.userObject; on hidden, that stored slot goes back to the pool and the reference
    /// is cleared.
    /// </summary>
    protected virtual void OnGridVisibleChange(UIGridVisible grid_visible, Rect rect, UIGridVisible.UIGridVisibleItem item_index)
    {
        if (item_index.visible)
        {
            UserCharacter item = (UserCharacter)grid_visible.UserDataList[item_index.index];
            var unitSlot = UIUnitSlot.unitSlotPool.Get();

            // Pooled slots can already carry the drag component, so it is added only once; it lets
            // a drag on a slot scroll the list.
            if (unitSlot.GetComponent<UIDragScrollView>() == null)
                unitSlot.gameObject.AddComponent<UIDragScrollView>();
            unitSlot.sortInfoType = UIPopupUnitSort.SortMode;
            unitSlot.SetUserCharacter(item, true);

            if (IS_UNIT_LIST)
            {
                unitSlot.showNewIcon = item.IsNewUserCharacter();
                unitSlot.showUnLockIcon = item.UserUnit.ishold;
            }

            unitSlot.onClick = OnClickShowDetail;
            unitSlot.onLongClick = OnClickShowDetail;

            var t = unitSlot.transform;
            t.parent = grid_visible.local_trans;
            // Centres the slot horizontally in its cell.
            t.localPosition = new Vector3(rect.x + (grid_visible.itemSize.x / 2), rect.y - 70);
            t.localScale = Vector3.one;
            unitSlot.ParentHasChangedChild();

            item_index.userObject = unitSlot;
        }
        else
        {
            UIUnitSlot.unitSlotPool.Release((UIUnitSlot)item_index.userObject);
            item_index.userObject = null;
        }
    }

    private void ScrollBarPosition()
    {
        if (onProgressBar != null)
        {
            UIScrollBar scrollBar = onProgressBar as UIScrollBar;
            // The visible part is the panel height over the content height; 600 / 1200 gives a
            // half-size bar. The bar is hidden when the content fits, and also when the size is 0,
            // because the result is then infinite.
            scrollBar.barSize = ScrollPanel.height / GetContentsScrollSize();
            onProgressBar.value = progress;
            onProgressBar.alpha = scrollBar.barSize < 1f ? 1 : 0;
        }
    }

    private void OnClickShowDetail(UIUnitSlot _item)
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

        // Captured before the popup opens so the close handler can tell whether the lock state
        // changed.
        bool hold = _item.userCharacter.UserUnit.ishold;

        if (_item.showNewIcon)
        {
            _item.showNewIcon = false;
        }

        UIPopupUnitDetail popup = (UIPopupUnitDetail)UIPopupBase.Push("ui_popup_unit_detail");
        popup.CHECK_EPISODE_BTN = true;
        popup.SetButtonType(UIPopupButtonType.Ok);
        popup.BGAlpha = 1f;
        popup.userCharacter = _item.userCharacter;
        popup.ShowBtnLock = true;
        popup.onPopupMessage = (obj) =>
        {
            // Updates the lock icon only when the popup changed the hold state.
            if (hold != _item.userCharacter.UserUnit.ishold) _item.showUnLockIcon = _item.userCharacter.UserUnit.ishold;
            UIPopupBase.Pop(obj);
        };
    }

    private void SetCategoryUI(GameObject obj)
    {
        // check_ui_color 0 selects the first colour and 1 selects the second.
        Color category_color = check_ui_color == 0 ? new Color(183 / 255.0f, 90 / 255.0f, 190 / 255.0f) : new Color(43 / 255.0f, 154 / 255.0f, 248 / 255.0f);

        UISprite item_sprite = obj.GetComponent<UISprite>();
        UIEventListener.Get(item_sprite.gameObject).onClick = OnClickCategoryItem;
        item_sprite.color = category_color;

        item_sprite = obj.transform.FindChild("ui/category_bg").GetComponent<UISprite>();
        item_sprite.color = category_color;
        item_sprite = obj.transform.FindChild("ui/btn_categoty").GetComponent<UISprite>();
        item_sprite.color = category_color;

        check_ui_color = (check_ui_color + 1) % 2;

        Transform arrow = obj.transform.FindChild("ui/arrow");
        arrow.localEulerAngles = new Vector3(0, 0, 0);
    }

    /// <summary>
    /// A section showing items collapses to zero with the arrow turned 180 degrees; otherwise it
    /// expands to its full list. An empty section stays at zero with the arrow at 0.
    /// </summary>
    private void OnClickCategoryItem(GameObject obj)
    {
        CATEGORY_CLICK = true;
        Transform arrow = obj.transform.FindChild("ui/arrow");
        for (int i = 0; i < reuseObjList.Count; i++)
        {
            if (reuseObjList[i].gameObject == obj)
            {
                if (reuseObjList[i].ItemCount > 0)
                {
                    arrow.localEulerAngles = new Vector3(0, 0, 180);
                    reuseObjList[i].SetUserDataCount(0, false);
                }
                else
                {
                    arrow.localEulerAngles = new Vector3(0, 0, 0);
                    reuseObjList[i].SetUserDataCount(reuseObjList[i].UserDataList.Count, false);
                }
            }
        }
        SetContentRePosition();
        ScrollBarPosition();
        CATEGORY_CLICK = false;
    }

    public float progress
    {
        get { return GetProgress(); }
        set { SetProgress(value); }
    }

    private Vector2 GetCurrentPosition()
    {
        Vector2 sp = ScrollPanel.finalClipRegion;
        sp -= mStartOffset;
        return sp;
    }

    /// <summary>
    /// Progress is -pos.y / (content height - panel height); with content 1200, panel 600 and pos.y
    /// -300 it gives 0.5. A NaN from 0/0 becomes 0 and infinities clamp to 0 or 1; non-vertical
    /// movement always gives 0.
    /// </summary>
    public float GetProgress()
    {
        float ret = 0.0f;
        Vector2 pos = GetCurrentPosition();
        UIScrollView.Movement movement = ScrollView.movement;

        if (movement == UIScrollView.Movement.Vertical)
        {
            float contentsHeight = GetContentsScrollSize();
            float maxY = contentsHeight - ScrollPanel.height;
            ret = -pos.y / maxY;
        }

        ret = float.IsNaN(ret) ? 0.0f : Mathf.Clamp(ret, 0.0f, 1.0f);
        return ret;
    }

    public void SetProgress(float scroll)
    {
        scroll = Mathf.Clamp(scroll, 0.0f, 1.0f);

        // The clip offset at the start position, relative to the base clip centre.
        Vector2 sp = mStartOffset - new Vector2(ScrollPanel.baseClipRegion.x, ScrollPanel.baseClipRegion.y);
        Vector3 localPos = mStartPosition;

        UIScrollView.Movement movement = ScrollView.movement;

        // Example: content 1200, panel 600 and scroll 0.5 move the clip offset down by 300 and the
        // transform up by 300, so the content stays still while the view moves. When the content
        // is shorter than the panel, it stays at the start.
        if (movement == UIScrollView.Movement.Vertical)
        {
            float contentsHeight = GetContentsScrollSize();
            float maxY = contentsHeight - ScrollPanel.height;

            if (maxY >= 0f)
            {
                float posY = maxY * scroll;
                sp.y -= posY;
                localPos.y += posY;
            }
        }

        ScrollPanel.clipOffset = sp;
        ScrollTrans.localPosition = localPos;
    }

    private void OnProgressChange()
    {
        if (onProgressBar == null)
        {
            return;
        }
        // Stops any running spring animation so it does not fight the position set from the bar.
        SpringPanel springPanel = ScrollView.GetComponent<SpringPanel>();
        if (springPanel != null && springPanel.enabled)
        {
            springPanel.enabled = false;
        }

        // The spring is still stopped on category clicks, but the panel is not moved.
        if (CATEGORY_CLICK)
            return;

        progress = onProgressBar.value;
    }

    /// <summary>
    /// Asks every section, inactive ones included, to refresh its cells.
    /// </summary>
    protected void ReFreshList()
    {
        for (int i = 0; i < reuseObjList.Count; i++)
        {
            reuseObjList[i].ReFresh();
        }
    }
}
