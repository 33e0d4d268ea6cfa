/*
 * Lays out a vertical stack of list cells for a scroll view whose movement is Horizontal. Up to
 * SINGLE_CELL_MAX fixed cells of height singleHeight come first, followed by a pooled run of group
 * cells of height groupHeight. The pool is built once after the base setup and recycled as the
 * view is dragged. UpdateReusePosition checks which cells overlap the drag view's collider, moves
 * pooled cells from one end of reuseGroupList to the other with new indices, and calls
 * onMakeReuseCell to refill them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UIGridReuseTower : UIGridReuse
{
	private const int SINGLE_CELL_MAX = 5;

	private float singleHeight;
	private float groupHeight;

	/// <summary>
	/// Pooled group cells, kept in ascending Index with consecutive indices, so the head and tail
	/// are the lowest and highest data indices shown.
	/// </summary>
	private List<UIReuseCell> mGroupCellList = new List<UIReuseCell>();
	public List<UIReuseCell> reuseGroupList{
		get{return mGroupCellList;}
	}

	
	/// <summary>
	/// Both the head and the tail report 0 when the pool is empty, which is the same value as a
	/// real index 0.
	/// </summary>
	public int currentHeadIndex{
		get{
			if(reuseGroupList.Count > 0){
				return reuseGroupList[0].Index;
			}
			return 0;
		}
	}

	public int currentTailIndex{
		get{
			if(reuseGroupList.Count > 0){
				return reuseGroupList[reuseGroupList.Count-1].Index;
			}
			return 0;
		}
	}

	float offset = 10f;
	public void InitGrid(int listCount, MakeReuseCell makeReuseCell)
	{
		base.InitGrid(listCount,makeReuseCell);
		// Group cells start at data index SINGLE_CELL_MAX. CreateReuseCell clears both lists and
		// all children, so calling it after this point also drops the group cells.
		CreateGroupReuseCell(SINGLE_CELL_MAX);
	}

	Transform dragTransform;
	public void SetDragView(Transform t)
	{		
		dragTransform = t;
	}

	protected override void ClearCellList()
	{
		reuseGroupList.Clear();
		reuseCellList.Clear();
		for (int i = transform.childCount - 1; i >= 0; --i)
		{
			NGUITools.Destroy(transform.GetChild(i).gameObject);
		}
		// Unity destroys objects at the end of the frame, so detaching keeps the dying children
		// out of the child list for the rest of this frame.
		transform.DetachChildren();
	}

	protected override void CreateReuseCell(int startIndex)
	{
		ClearCellList();
		int length = Mathf.Min(MaxDataCount, SINGLE_CELL_MAX);
		for(int i = 0; i < length; i++){
			int index = i + startIndex;
			GameObject go = onMakeReuseCell(null, index);
			if(go == null){
				go = MakeCellEmpty(go, index);
			}
			UIReuseCell reuse_cell = go.GetComponent<UIReuseCell>();
			if(reuse_cell == null){
				reuse_cell = go.AddComponent<UIReuseCell>();
			}
			reuse_cell.Index = index;
			reuseCellList.Add(reuse_cell);
			AddChildObject(reuse_cell.gameObject);
		}
		
		if(reuseCellList.Count > 0){
			// Every fixed cell is laid out with the first cell's collider height.
			singleHeight = reuseCellList[0].gameObject.GetComponent<BoxCollider2D>().size.y;
		}
		UpdateCellPosition();
	}
	
	private void CreateGroupReuseCell(int startIndex)
	{
		int groupCount = maxLineCount*maxColumn;
		// At most one screen of cells, and no more than the items past the fixed cells. With 3
		// items this is -2, so no group cells are built.
		groupCount = Mathf.Min(groupCount, MaxDataCount-SINGLE_CELL_MAX);
		for(int i = 0; i < groupCount; i++){
			int index = i + startIndex;
			GameObject go = onMakeReuseCell(null, index);
			if(go == null){
				go = MakeCellEmpty(go, index);
			}
			UIReuseCell reuse_cell = go.GetComponent<UIReuseCell>();
			if(reuse_cell == null){
				reuse_cell = go.AddComponent<UIReuseCell>();
			}
			reuse_cell.Index = index;
			reuseGroupList.Add(reuse_cell);
			AddChildObject(reuse_cell.gameObject);
		}
		
		if(reuseGroupList.Count > 0){
			groupHeight = reuseGroupList[0].gameObject.GetComponent<BoxCollider2D>().size.y;
		}
		UpdateCellPosition();
	}

	protected override float GetMaxScrollHeight ()
	{
		// Until the needed lists exist the real total height is unknown, so one cellHeight stands in.
		if(reuseCellList.Count == 0||
		   (reuseGroupList.Count == 0 && MaxDataCount > SINGLE_CELL_MAX)){
			return cellHeight;
		}
		float height = 0f;
		// Example: with 8 items, singleHeight 100 and groupHeight 200, the height is 110*5 + 210*3
		// = 1180.
		height += (singleHeight+offset)*Mathf.Min(MaxDataCount, SINGLE_CELL_MAX);
		height += (groupHeight+offset)*Mathf.Max(0, MaxDataCount-SINGLE_CELL_MAX);
		return height;
	}
	
	protected override void UpdateCellPosition()
	{
		float diff_x = 0;
		float diff_y = 0;
		
		Vector2 po = NGUIMath.GetPivotOffset(pivot);
		if (ScrollView.movement == UIScrollView.Movement.Horizontal){
			int tempMaxColumn = maxCol;
			
			diff_x = Mathf.Lerp(0, (maxColumn-1)*cellWidth, (float)po.x);
			
			Transform trans;
			List<UIReuseCell> reuseList;
			float posY = 0;
			for(int i = 0, cnt = reuseCellList.Count+reuseGroupList.Count; i < cnt; ++i)
			{
				int _index = i;
				// Slots below SINGLE_CELL_MAX map to reuseCellList and the rest to reuseGroupList.
				// Fixed cells are not moved once the pool's head passes SINGLE_CELL_MAX.
				if(i < SINGLE_CELL_MAX){
					if(currentHeadIndex > SINGLE_CELL_MAX){
						continue;
					}
					reuseList = reuseCellList;
					posY = (singleHeight+offset)*(i);
				}
				else{
					_index -= SINGLE_CELL_MAX;
					reuseList = reuseGroupList;
					
					// Example: singleHeight 100, groupHeight 200 and Index 7 give 550 + 50 + 420 =
					// 1020, so the cell sits at y = -1020.
					posY = (singleHeight+offset)*5;
					posY += (groupHeight-singleHeight)*0.5f;
					posY += (groupHeight+offset)*(reuseGroupList[_index].Index-SINGLE_CELL_MAX);
				}
				
				trans = reuseList[_index].transform;
				
				Vector3 pos = Vector3.zero;
				pos.x = -diff_x;
				pos.y = -diff_y-posY;
				trans.localPosition = pos;
			}
		}
	}
	
	public override void UpdateReusePosition()
	{
		if (reuseCellList.Count == 0)
		{
			base.enabled = false;
			return;
		}
		Vector2 pos = GetCurrentPosition();
		if (ScrollView.movement == UIScrollView.Movement.Horizontal){
			// Only y is compared, and a larger y than last time counts as moving toward the head.
			if (pos.y == mLastOffset.y) return;
			bool moveLeft = pos.y > mLastOffset.y;
			int tempMaxColumn = maxCol;
			
			if(moveLeft){
				// The target head is one before the first visible cell and never below
				// SINGLE_CELL_MAX. The whole pool must still fit: with 20 items and 6 pooled cells
				// the head can be at most 14.
				int headIndex = GetScreenHeadIndex()-1;
				headIndex = Mathf.Clamp(headIndex, 0, MaxDataCount-1);
				headIndex = Mathf.Max(headIndex, SINGLE_CELL_MAX);
				if(headIndex >= SINGLE_CELL_MAX 
				   && currentHeadIndex > headIndex
				   && headIndex <= MaxDataCount - reuseGroupList.Count){
					TailToHeadGroup(headIndex);
					UpdateCellPosition();
					UpdateScrollbars();
				}
			}
			else{
				// Recycling toward the tail starts only once the target passes the pool's initial
				// tail, which is at pool size + SINGLE_CELL_MAX - 1.
				int tailIndex = GetScreenTailIndex()+1;
				tailIndex = Mathf.Clamp(tailIndex, 0, MaxDataCount-1);
				if(currentTailIndex < tailIndex
				   && tailIndex >= (reuseGroupList.Count+SINGLE_CELL_MAX)){
					HeadToTailGroup(tailIndex);
					UpdateCellPosition();
					UpdateScrollbars();
				}
			}
		}
		
		mLastOffset = pos;
		UpdateProgressBar();
	}
	
	/// <summary>
	/// Returns the Index of the first cell overlapping the drag collider, checking fixed cells
	/// first and then the pool. Returns 0 when there is no drag view or no overlap.
	/// </summary>
	public int GetScreenHeadIndex()
	{
		if(dragTransform == null){
			return 0;
		}
		BoxCollider2D drag_collider = dragTransform.gameObject.GetComponent<BoxCollider2D>();

		for(int i = 0; i < reuseCellList.Count; i++){
			UIReuseCell cell = reuseCellList[i];
			if(drag_collider.bounds.Intersects(cell.gameObject.GetComponent<BoxCollider2D>().bounds) == true){
				return cell.Index;
			}
		}
		for(int i = 0; i < reuseGroupList.Count; i++){
			UIReuseCell cell = reuseGroupList[i];
			if(drag_collider.bounds.Intersects(cell.gameObject.GetComponent<BoxCollider2D>().bounds) == true){
				return cell.Index;
			}
		}
		return 0;
	}
	
	public int GetScreenTailIndex()
	{
		if(dragTransform == null){
			return 0;
		}
		BoxCollider2D drag_collider = dragTransform.gameObject.GetComponent<BoxCollider2D>();
		for(int i = reuseGroupList.Count-1; i >= 0; i--){
			UIReuseCell cell = reuseGroupList[i];
			Collider2D bounds = cell.gameObject.GetComponent<BoxCollider2D>();
			if(drag_collider.bounds.Intersects(bounds.bounds)){
				return cell.Index;
			}
		}
		return 0;
	}
	
	/// <summary>
	/// Example: a pool of 5 to 10 with toIndex 12 moves 5 to 11 and 6 to 12, leaving 7 to 12.
	/// </summary>
	private void HeadToTailGroup(int toIndex)
	{
		if(toIndex < SINGLE_CELL_MAX){
			return;
		}
		if(reuseGroupList.Count == 0){
			return;
		}
		
		while(true){
			UIReuseCell headCell = reuseGroupList[0];
			UIReuseCell tailCell = reuseGroupList[reuseGroupList.Count-1];
			if(headCell == null){
				return;
			}
			if(tailCell == null){
				return;
			}
			if(tailCell.Index >= toIndex){
				return;
			}
			
			headCell.Index = tailCell.Index+1;
			reuseGroupList.RemoveAt(0);
			reuseGroupList.Insert(reuseGroupList.Count, headCell);
			
			onMakeReuseCell(headCell.gameObject, headCell.Index);
		}
	}
	
	/// <summary>
	/// Example: a pool of 10 to 15 with toIndex 8 moves 15 to 9 and 14 to 8, leaving 8 to 13.
	/// </summary>
	private void TailToHeadGroup(int toIndex)
	{
		if(toIndex < SINGLE_CELL_MAX){
			return;
		}
		if(reuseGroupList.Count == 0){
			return;
		}
		
		while(true){
			UIReuseCell headCell = reuseGroupList[0];
			UIReuseCell tailCell = reuseGroupList[reuseGroupList.Count-1];
			if(tailCell == null){
				return;
			}
			if(headCell == null){
				return;
			}
			if(headCell.Index <= toIndex){
				return;
			}
			
			tailCell.Index = headCell.Index-1;
			reuseGroupList.RemoveAt(reuseGroupList.Count-1);
			reuseGroupList.Insert(0, tailCell);
			
			onMakeReuseCell(tailCell.gameObject, tailCell.Index);
		}
	}
}
