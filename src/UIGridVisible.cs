/*
 * Tracks which cells of a virtual grid fall inside a scroll panel's clip area and reports every
 * change through onGridVisibleChange. SetUserDataCount creates one UIGridVisibleItem per index.
 * Each item's rect is computed from startPos, itemSize, itemMargin and maxColumn rather than from
 * scene objects. On every panel clip move, and once in Start, UpdateScrollPosition tests each item
 * against the clip area widened by view_margin along the scroll axis. It fires the callback only
 * for items whose visible flag flipped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIGridVisible : UnityEngine.MonoBehaviour {
    [System.Serializable]
	public class UIGridVisibleItem{
		public int index;
		public bool visible;
        public object userObject;
	}
    public delegate void OnGridVisibleChange(UIGridVisible grid_visible, UnityEngine.Rect rect, UIGridVisibleItem item_index);

	[UnityEngine.HideInInspector]
	public UnityEngine.Transform local_trans;

	/// <summary>
	/// In vertical mode this is the number of items per row; in horizontal mode it is the number of
	/// items per column.
	/// </summary>
	public int maxColumn = 1;

	private UIPanel scroll_panel;
	private UIScrollView scroll_view;
	public UnityEngine.Vector2 view_margin = new UnityEngine.Vector2(150, 150);

	[SerializeField]
	UnityEngine.Rect contentBounds;
	[SerializeField]
	UnityEngine.Rect visibleBounds;

	// grid item
	public UnityEngine.Vector2 startPos;
	public UnityEngine.Vector2 itemSize;
	public UnityEngine.Vector2 itemMargin;

    [SerializeField]
    protected List<UIGridVisibleItem> visibleItemList = new List<UIGridVisibleItem>();

    private System.Collections.IList userDataList;
    public System.Collections.IList UserDataList {
        get { return userDataList; }
        set { userDataList = value; }
    }


    public OnGridVisibleChange onGridVisibleChange = null;

	public int ItemCount{
		get{
			return visibleItemList.Count;
		}
	}
	
	/// <summary>
	/// Example: 7 items with maxColumn 3 give 3 columns and 3 rows in either mode.
	/// </summary>
	public int maxCol{
		get{
			if(scroll_view.movement == UIScrollView.Movement.Horizontal){
				// In horizontal mode maxColumn counts items per column, so columns are the filled
				// lines.
				return UnityEngine.Mathf.CeilToInt((float)ItemCount/(float)maxColumn);
			}else{
				return ItemCount >= maxColumn ? maxColumn : ItemCount;
			}
		}
	}
	
	public int maxRow{
		get{
			if(scroll_view.movement == UIScrollView.Movement.Horizontal){
				return ItemCount >= maxColumn ? maxColumn : ItemCount;
			}else{
                return UnityEngine.Mathf.CeilToInt((float)ItemCount / (float)maxColumn);
			}
		}
	}

	void Awake(){
		local_trans = transform;

        InitValidate();
	}

    void Start(){
        UpdateScrollPosition();
    }

    public void OnDestroy()
    {
        UIPanel _panel = this.scroll_panel;
        _panel.onClipMove -= OnClippingMoved;

        this.ClearDataList();
    }

	void OnClippingMoved(UIPanel panel){
		UpdateScrollPosition();
	}

    void OnGridVisibleChangeEmpty(UIGridVisible grid_visible, UnityEngine.Rect rect, UIGridVisibleItem item_index)
    {
    }

    /// <summary>
    /// Runs only while scroll_panel is unset, so the clip-move handler is added once. It also
    /// installs an empty handler when none is set, so the callback can be invoked without a null
    /// check.
    /// </summary>
    private void InitValidate()
    {
        if (this.scroll_panel == null)
        {
            scroll_panel = local_trans.GetComponentInParent<UIPanel>();
            scroll_view = local_trans.GetComponentInParent<UIScrollView>();

            if (scroll_panel != null)
            {
                UIPanel _panel = this.scroll_panel;
                _panel.onClipMove += OnClippingMoved;
            }

            if (onGridVisibleChange == null)
            {
                onGridVisibleChange = OnGridVisibleChangeEmpty;
            }
        }
    }

    /// <summary>
    /// Every visible item is reported as hidden, with an empty rect, before the list is emptied.
    /// </summary>
    public void ClearDataList()
    {
        UnityEngine.Rect _rect = new UnityEngine.Rect();

        int _count = visibleItemList.Count;
        for (int i = 0; i < _count; ++i)
        {
            UIGridVisibleItem visible_item = visibleItemList[i];
            bool _visible = visible_item.visible;
            visible_item.visible = false;
            if (_visible != visible_item.visible)
            {
                onGridVisibleChange(this, _rect, visible_item);
            }
        }
        visibleItemList.Clear();
    }

    /// <summary>
    /// Items take indices 0 to count-1 and start hidden, so the next UpdateScrollPosition reports
    /// each item in view as a change.
    /// </summary>
    public void SetUserDataCount(int count, bool update_position = false)
    {
        InitValidate();
        ClearDataList();

        for (int i = 0; i < count; ++i)
        {
            UIGridVisibleItem _item = new UIGridVisibleItem();
            _item.index = i;
            _item.visible = false;
            _item.userObject = null;
            visibleItemList.Add(_item);
        }

        if (update_position)
        {
            UpdateScrollPosition();
        }
    }

	/// <summary>
	/// This is an overlap test, not containment. Here y is the top edge and the height extends
	/// downward, and touching edges count as overlapping.
	/// </summary>
	protected bool RectContains(UnityEngine.Rect rect1, UnityEngine.Rect rect2){
		if(rect1.xMin > rect2.xMax ||
  		   rect1.xMax < rect2.xMin ||
		   rect1.y - rect1.height > rect2.y ||
 		   rect1.y < rect2.y - rect2.height){
			return false;
		}
		return true;
	}

	public UnityEngine.Rect GetVisibleBounds()
	{
		// clip holds center x, center y, width and height. Example, horizontal with clip (0, 0,
		// 400, 300) and margin 150: this gives x -350, y 150, width 700, height 300.
		UnityEngine.Vector4 clip = scroll_panel.finalClipRegion;

		float a = clip.z * 0.5f;
		float b = clip.w * 0.5f;

		if (scroll_view.movement == UIScrollView.Movement.Horizontal)
		{
			clip.x -= a + view_margin.x;
			clip.y += b;
            clip.z += view_margin.x * 2f;
		}
		else
		{
			clip.x -= a;
			clip.y += b + view_margin.y;
            clip.w += view_margin.y * 2f;
        }

        visibleBounds.Set(clip.x, clip.y, clip.z, clip.w);

        return this.visibleBounds;
	}

	public UnityEngine.Rect GetContentBounds()
	{
		int _maxCol = maxCol;
		int _maxRow = maxRow;

		float left = startPos.x;
		float top = startPos.y;
		
		// Example: 3 columns of width 100 with a margin of 10 give a width of 320; with no items
		// the width is 0.
		float width = _maxCol < 1 ? 0 : _maxCol * itemSize.x + (_maxCol-1) * itemMargin.x;
		float height = _maxRow < 1 ? 0 : _maxRow * itemSize.y + (_maxRow-1) * itemMargin.y;

        contentBounds.Set(left, top, width, height);

        return this.contentBounds;
	}

	public void UpdateScrollPosition()
	{
        UnityEngine.Vector3 _localPosition = local_trans.localPosition;
        UnityEngine.Rect visible_rect = GetVisibleBounds();
		// Offsets the visible rect by the grid's local position so it can be compared with item
		// rects built from startPos.
		visible_rect.x -= _localPosition.x;
		visible_rect.y -= _localPosition.y;

		int _count = visibleItemList.Count;
		for (int i = 0; i < _count; ++i)
		{
            UIGridVisibleItem visible_item = visibleItemList[i];
			UnityEngine.Rect _rect = GetItemRect(i);
			UnityEngine.Rect rect = _rect;

			bool _visible = visible_item.visible;

			if (RectContains(visible_rect, rect))
			{
				visible_item.visible = true;
			}
			else
			{
				visible_item.visible = false;
			}

			if (_visible != visible_item.visible)
			{
				onGridVisibleChange(this, _rect, visible_item);
			}
		}
	}

    /// <summary>
    /// Resends the callback for items already visible, without recomputing visibility.
    /// </summary>
    public void ReFresh()
    {
        for (int i = 0; i < visibleItemList.Count; ++i)
        {
            UIGridVisibleItem visible_item = visibleItemList[i];
            UnityEngine.Rect _rect = GetItemRect(i);
            if (visible_item.visible)
            {
                onGridVisibleChange(this, _rect, visible_item);
            }
        }
    }

	public UnityEngine.Rect GetItemRect(int index)
	{
		int row;
		int col;

		if(scroll_view.movement == UIScrollView.Movement.Horizontal){
			// Example with maxColumn 3: in horizontal mode index 7 gives col 2, row 1; in vertical
			// mode it gives row 2, col 1.
			col = index/maxColumn;
			row = index - col*maxColumn;
		}
		else{
			row = index/maxColumn;
			col = index - row*maxColumn;
		}

		// col drives x and row drives y, so items run down each column and across each row.
		float x = startPos.x + (itemSize.x + itemMargin.x) * col;
		float y = startPos.y - (itemSize.y + itemMargin.y) * row;
		return new UnityEngine.Rect(x, y, itemSize.x, itemSize.y);
	}
	
}
