/*
 * Draws a row of page indicators through a UIGrid. ApplyPageList destroys the old children and
 * adds one per page from 1 to page_max, using prefab_page_on for page_now and prefab_page_off for
 * the rest. Only the off pages get a collider and click handler, which reports the clicked page
 * through onClickPage. Each property setter rebuilds the row only when its value changes.
 */
using UnityEngine;

public class UIPageList : MonoBehaviour {
	public delegate void PageListClick(int page_num);

	public GameObject prefab_page_on;
	public GameObject prefab_page_off;
	public Vector2 margin_collider;

	[SerializeField]
	private UIGrid ui_grid;
	
	[SerializeField]
	private int page_max = 3;
	public int pageMax{
		get{
			return page_max;
		}
		set{
			if(page_max == value)
				return;
			
			page_max = value;
			ApplyPageList();
		}
	}

	[SerializeField]
	private float cell_width = 20.0f;
	public float cellWidth{
		get{
			return cell_width;
		}
		set{
			if(cell_width == value)
				return;
			
			cell_width = value;
			
			// Cells are square, so one value sets both grid sizes.
			ui_grid.cellWidth = cell_width;
			ui_grid.cellHeight = cell_width;
			
			ApplyPageList();
		}
	}

	[SerializeField]
	private int page_now;
	public int pageNow{
		get{
			return page_now;
		}
		set{
			if(page_now == value)
				return;
			
			page_now = value;
			
			ApplyPageList();
		}
	}
	
	public PageListClick onClickPage;

	// Use this for initialization
	void Awake () {
		ui_grid = gameObject.GetComponent<UIGrid>();
		
		if(null == ui_grid)
		{
			ui_grid = gameObject.AddComponent<UIGrid>();
		}
		
		ui_grid.arrangement = UIGrid.Arrangement.Horizontal;
		ui_grid.sorting = UIGrid.Sorting.Alphabetic;
		ui_grid.pivot = UIWidget.Pivot.Center;
		
		ui_grid.cellWidth = cell_width;
		ui_grid.cellHeight = cell_width;
	}
	
	// Use this for initialization
	void Start () {
		ApplyPageList();
	}
	
	public void ApplyPageList(){
		if(null == ui_grid)
		{
			return;
		}
		
		GameObject new_child = null;
		GameObject parent_obj = gameObject;
			
		Clear();
		
		for(int i = 1; i <= page_max; i++)
		{
			// With page_now at 0 or above page_max, every page uses the off prefab.
			if(i == page_now)
			{
				if(null != prefab_page_on){
					new_child = NGUITools.AddChild(parent_obj, prefab_page_on.gameObject);
					// Names are zero-padded so the grid's alphabetic sort keeps pages in numeric
					// order up to 99.
					new_child.name = string.Format("page_{0:00}_on", i);
				}				
			}
			else
			{
				if(null != prefab_page_off){
					new_child = NGUITools.AddChild(parent_obj, prefab_page_off);
					new_child.name = string.Format("page_{0:00}", i);
					
					SetBoxCollider(new_child);
				}
			}
		}
		
		ui_grid.Reposition();
	}

	void SetBoxCollider(GameObject go)
	{
		if(null == go)
			return;
		
		UIWidget widget = go.GetComponent<UIWidget>();
		
		BoxCollider2D box_col = go.GetComponent<BoxCollider2D>();
		if(null == box_col)
		{
			box_col = go.AddComponent<BoxCollider2D>();
		}
		
		// The collider is the widget's size plus margin_collider, which widens the tap area.
		box_col.size = new Vector2(widget.width+margin_collider.x, widget.height+margin_collider.y);
		
		UIEventListener listener = UIEventListener.Get(go);
		listener.onClick = OnClickPageOff;
	}

	void OnClickPageOff(GameObject page)
	{
		if(null == onClickPage){
			return;
		}
		
		int index = ui_grid.GetIndex(page.transform);
		if(index < 0){
			return;
		}
		
		// The grid index of the clicked child is 0-based, so adding 1 gives the page number.
		onClickPage(index+1);
	}

	void Clear()
	{
		Transform tr = transform;
		
		for(int i = tr.childCount - 1; i >= 0; --i)
		{
			NGUITools.Destroy(tr.GetChild(i).gameObject);
		}
	}
}
