using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A grid under a UIScrollView that shows a long list with a few cells: only maxLineCount lines of
/// maxColumn cells exist, and as the view scrolls the cells that leave it are given the indices
/// coming into view and refilled through onMakeReuseCell. Cells are laid out from the grid's origin,
/// one line per cellHeight down a vertical list (cellWidth along a horizontal one).
/// </summary>
public class UIGridReuse : MonoBehaviour
{
	public UIWidget.Pivot pivot;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	/// <summary>
	/// Cells in one line.
	/// </summary>
	public int maxColumn = 1;
	/// <summary>
	/// Lines of cells kept; enough to cover the view while it scrolls.
	/// </summary>
	public int maxLineCount = 6;

	public UIProgressBar onProgressBar;

	public MakeReuseCell onMakeReuseCell;

	protected Vector2 mLastOffset;

	private List<UIReuseCell> mReuseCellList = new List<UIReuseCell>();
	private int mMaxDataCount;

	private UIScrollView mScrollView;
	private UIPanel mPanel;
	private Transform mScrollTrans;
	private Vector2 mStartOffset;
	private Vector3 mStartPosition;

	public List<UIReuseCell> reuseCellList
	{
		get { return mReuseCellList; }
	}

	public int MaxDataCount
	{
		get { return mMaxDataCount; }
	}

	/// <summary>
	/// Columns in use: maxColumn, or fewer when the list is shorter than one line.
	/// </summary>
	public int maxCol
	{
		get { return Mathf.Min(maxColumn, mMaxDataCount); }
	}

	public UIScrollView ScrollView
	{
		get
		{
			CacheScrollView();
			return mScrollView;
		}
	}

	void Awake()
	{
		CacheScrollView();
	}

	void Update()
	{
		UpdateReusePosition();
	}

	/// <summary>
	/// The scroll view is the grid's parent; its starting clip offset and position are what
	/// GetProgress and SetProgress measure against.
	/// </summary>
	private void CacheScrollView()
	{
		if (mScrollView != null)
		{
			return;
		}

		mScrollView = transform.parent.GetComponent<UIScrollView>();
		mPanel = mScrollView.panel;
		mScrollTrans = mScrollView.transform;
		mStartOffset = mPanel.clipOffset;
		mStartPosition = mScrollTrans.localPosition;
	}

	#region Grid

	/// <summary>
	/// Rebuilds the grid for count items from the top, asking makeReuseCell for each cell.
	/// </summary>
	public void InitGrid(int count, MakeReuseCell makeReuseCell)
	{
		CacheScrollView();

		onMakeReuseCell = makeReuseCell;
		mMaxDataCount = count;
		enabled = true;

		ResetScrollPosition();
		CreateReuseCell(0);

		mLastOffset = GetCurrentPosition();
		UpdateScrollbars();
	}

	/// <summary>
	/// Removes every cell and scrolls back to the top.
	/// </summary>
	public void ClearGrid()
	{
		CacheScrollView();

		ClearCellList();
		mMaxDataCount = 0;

		ResetScrollPosition();
		mLastOffset = GetCurrentPosition();
		UpdateScrollbars();
	}

	/// <summary>
	/// The list has grown to count items: cells are added up to the kept lines, and the view stays
	/// where it is.
	/// </summary>
	public void AddGrid(int count)
	{
		CacheScrollView();

		mMaxDataCount = count;
		enabled = true;

		int maxCellCount = maxLineCount * maxColumn;
		int index = (mReuseCellList.Count > 0) ? mReuseCellList[mReuseCellList.Count - 1].Index + 1 : 0;
		while (mReuseCellList.Count < maxCellCount && index < mMaxDataCount)
		{
			AddReuseCell(index);
			++index;
		}

		UpdateCellPosition();
		UpdateScrollbars();
	}

	/// <summary>
	/// Refills every cell for the index it shows, after the data changed.
	/// </summary>
	public void ReFresh()
	{
		for (int i = 0; i < mReuseCellList.Count; ++i)
		{
			UIReuseCell cell = mReuseCellList[i];
			if (cell.Index < mMaxDataCount)
			{
				onMakeReuseCell(cell.gameObject, cell.Index);
			}
		}
	}

	protected virtual void ClearCellList()
	{
		mReuseCellList.Clear();
		for (int i = transform.childCount - 1; i >= 0; --i)
		{
			NGUITools.Destroy(transform.GetChild(i).gameObject);
		}
		transform.DetachChildren();
	}

	/// <summary>
	/// Makes the cells from startIndex on, as many as the kept lines hold.
	/// </summary>
	protected virtual void CreateReuseCell(int startIndex)
	{
		ClearCellList();

		int count = Mathf.Min(mMaxDataCount - startIndex, maxLineCount * maxColumn);
		for (int i = 0; i < count; ++i)
		{
			AddReuseCell(startIndex + i);
		}

		UpdateCellPosition();
	}

	private void AddReuseCell(int index)
	{
		GameObject go = onMakeReuseCell(null, index);
		if (go == null)
		{
			go = MakeCellEmpty(go, index);
		}

		UIReuseCell reuse_cell = go.GetComponent<UIReuseCell>();
		if (reuse_cell == null)
		{
			reuse_cell = go.AddComponent<UIReuseCell>();
		}
		reuse_cell.Index = index;
		mReuseCellList.Add(reuse_cell);
		AddChildObject(reuse_cell.gameObject);
	}

	/// <summary>
	/// The cell used when onMakeReuseCell gives none (go, which is then null): an empty object.
	/// </summary>
	protected GameObject MakeCellEmpty(GameObject go, int index)
	{
		return new GameObject(string.Format("empty_cell_{0}", index));
	}

	protected void AddChildObject(GameObject go)
	{
		Transform t = go.transform;
		t.parent = transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = gameObject.layer;
		NGUITools.MarkParentAsChanged(go);
	}

	#endregion

	#region Position

	/// <summary>
	/// The length of the whole list along the scroll: its lines times the cell size.
	/// </summary>
	protected virtual float GetMaxScrollHeight()
	{
		int lineCount = Mathf.CeilToInt((float)mMaxDataCount / (float)maxColumn);
		if (ScrollView.movement == UIScrollView.Movement.Horizontal)
		{
			return lineCount * cellWidth;
		}
		return lineCount * cellHeight;
	}

	/// <summary>
	/// Places each cell by its index: index / maxColumn is its line, index % maxColumn its place in
	/// the line, shifted by the pivot across the line.
	/// </summary>
	protected virtual void UpdateCellPosition()
	{
		Vector2 po = NGUIMath.GetPivotOffset(pivot);
		bool horizontal = (ScrollView.movement == UIScrollView.Movement.Horizontal);

		float diff_x = Mathf.Lerp(0f, (maxCol - 1) * cellWidth, po.x);
		float diff_y = Mathf.Lerp((maxCol - 1) * cellHeight, 0f, po.y);

		for (int i = 0; i < mReuseCellList.Count; ++i)
		{
			UIReuseCell cell = mReuseCellList[i];
			int line = cell.Index / maxColumn;
			int col = cell.Index % maxColumn;

			Vector3 pos = Vector3.zero;
			if (horizontal)
			{
				pos.x = line * cellWidth;
				pos.y = diff_y - col * cellHeight;
			}
			else
			{
				pos.x = col * cellWidth - diff_x;
				pos.y = -line * cellHeight;
			}
			cell.transform.localPosition = pos;
		}
	}

	/// <summary>
	/// Runs every frame: when the view has scrolled, the cells are moved to the lines now in view.
	/// The grid turns itself off while it has no cells; InitGrid turns it on.
	/// </summary>
	public virtual void UpdateReusePosition()
	{
		if (mReuseCellList.Count == 0)
		{
			enabled = false;
			return;
		}

		Vector2 pos = GetCurrentPosition();
		if (pos == mLastOffset)
		{
			return;
		}
		mLastOffset = pos;

		int headLine;
		if (ScrollView.movement == UIScrollView.Movement.Horizontal)
		{
			headLine = Mathf.FloorToInt(pos.x / cellWidth);
		}
		else
		{
			headLine = Mathf.FloorToInt(-pos.y / cellHeight);
		}

		int lineCount = Mathf.CeilToInt((float)mMaxDataCount / (float)maxColumn);
		int cellLineCount = Mathf.CeilToInt((float)mReuseCellList.Count / (float)maxColumn);
		headLine = Mathf.Clamp(headLine, 0, Mathf.Max(0, lineCount - cellLineCount));

		int headIndex = headLine * maxColumn;
		if (headIndex != mReuseCellList[0].Index)
		{
			MoveCells(headIndex);
			UpdateCellPosition();
			UpdateScrollbars();
		}

		UpdateProgressBar();
	}

	/// <summary>
	/// Gives the cells the indices from headIndex on: a cell already showing one of them keeps it,
	/// the others take the missing ones and are refilled. A cell past the end of the list is hidden.
	/// </summary>
	private void MoveCells(int headIndex)
	{
		int count = mReuseCellList.Count;

		HashSet<int> shownIndex = new HashSet<int>();
		List<UIReuseCell> freeCells = new List<UIReuseCell>();
		for (int i = 0; i < count; ++i)
		{
			UIReuseCell cell = mReuseCellList[i];
			if (cell.Index >= headIndex && cell.Index < headIndex + count)
			{
				shownIndex.Add(cell.Index);
			}
			else
			{
				freeCells.Add(cell);
			}
		}

		int free = 0;
		for (int index = headIndex; index < headIndex + count; ++index)
		{
			if (shownIndex.Contains(index))
			{
				continue;
			}

			UIReuseCell cell = freeCells[free++];
			cell.Index = index;
			if (index < mMaxDataCount)
			{
				cell.gameObject.SetActive(true);
				onMakeReuseCell(cell.gameObject, index);
			}
			else
			{
				cell.gameObject.SetActive(false);
			}
		}

		mReuseCellList.Sort((a, b) => a.Index.CompareTo(b.Index));
	}

	/// <summary>
	/// How far the view has scrolled from its start: the clip offset's change.
	/// </summary>
	protected Vector2 GetCurrentPosition()
	{
		return mPanel.clipOffset - mStartOffset;
	}

	private void ResetScrollPosition()
	{
		mPanel.clipOffset = mStartOffset;
		mScrollTrans.localPosition = mStartPosition;
	}

	/// <summary>
	/// The scroll position from 0 (top) to 1 (end).
	/// </summary>
	public float GetProgress()
	{
		CacheScrollView();

		Vector2 pos = GetCurrentPosition();
		Vector2 viewSize = mPanel.GetViewSize();
		float ret;
		if (ScrollView.movement == UIScrollView.Movement.Horizontal)
		{
			ret = pos.x / (GetMaxScrollHeight() - viewSize.x);
		}
		else
		{
			ret = -pos.y / (GetMaxScrollHeight() - viewSize.y);
		}

		return float.IsNaN(ret) ? 0f : Mathf.Clamp01(ret);
	}

	/// <summary>
	/// Scrolls to a position from 0 (top) to 1 (end); a list shorter than the view stays at the top.
	/// The clip offset and the scroll view move by the same amount in opposite directions.
	/// </summary>
	public void SetProgress(float scroll)
	{
		CacheScrollView();

		scroll = Mathf.Clamp01(scroll);

		Vector2 offset = mStartOffset;
		Vector3 localPos = mStartPosition;
		Vector2 viewSize = mPanel.GetViewSize();

		if (ScrollView.movement == UIScrollView.Movement.Horizontal)
		{
			float maxX = GetMaxScrollHeight() - viewSize.x;
			if (maxX >= 0f)
			{
				offset.x += maxX * scroll;
				localPos.x -= maxX * scroll;
			}
		}
		else
		{
			float maxY = GetMaxScrollHeight() - viewSize.y;
			if (maxY >= 0f)
			{
				offset.y -= maxY * scroll;
				localPos.y += maxY * scroll;
			}
		}

		mPanel.clipOffset = offset;
		mScrollTrans.localPosition = localPos;

		UpdateProgressBar();
	}

	/// <summary>
	/// Sizes the scroll bar to the part of the list in view and hides it when the list fits.
	/// </summary>
	public void UpdateScrollbars()
	{
		if (onProgressBar == null)
		{
			return;
		}

		UIScrollBar scrollBar = onProgressBar as UIScrollBar;
		if (scrollBar != null)
		{
			Vector2 viewSize = mPanel.GetViewSize();
			float viewLength = (ScrollView.movement == UIScrollView.Movement.Horizontal) ? viewSize.x : viewSize.y;
			float maxLength = GetMaxScrollHeight();
			scrollBar.barSize = (maxLength > 0f) ? Mathf.Clamp01(viewLength / maxLength) : 1f;
			onProgressBar.alpha = (scrollBar.barSize < 1f) ? 1f : 0f;
		}

		UpdateProgressBar();
	}

	public void UpdateProgressBar()
	{
		if (onProgressBar == null)
		{
			return;
		}
		onProgressBar.value = GetProgress();
	}

	#endregion
}
