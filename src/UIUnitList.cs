/*
 * Builds and shows a scrollable, reusable-cell grid of the player's units, filtered and ordered by
 * settings held in UIPopupUnitSort's static fields. Awake resolves child widgets and builds the
 * sorted and filtered unit list. Start then lets the current navigation layer narrow that list
 * further before binding the grid. The sort popup rewrites those shared static settings and
 * triggers the same two-step rebuild. Grid cells come from a shared UIUnitSlot pool and are
 * returned to it on destroy.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UIUnitList : UIGNBLayer
{
	#region variables

	protected GameObject prefabUnitSlot;
	/// <summary>
	/// Current display list; most filtering methods replace this reference rather than mutating it,
	/// so the grid must be re-initialized after any change.
	/// </summary>
	List< UserCharacter > arrUnitList = new List<UserCharacter>();
	/// <summary>
	/// Returns whichever list instance is current at the time of the call; a reference held from
	/// before a reload keeps the old contents.
	/// </summary>
	public List< UserCharacter > UnitListData{ get { return arrUnitList;} }

	protected Transform      trans_root;
	protected Transform      trans_top;
	protected Transform      trans_bottom;
	protected Transform      btn_sort;

	GameObject               ui_unit_amount;
	UILabel                  ui_amount;
	UILabel                  ui_amount_max;

	BoxCollider2D            ui_scroll_collider;
	UIScrollView             ui_unit_scroll;
	UIGridReuse              ui_unit_grid;

	UILabel                  ui_sort_name;

	#endregion variables

	#region init methods

	protected virtual void OnAwake()	{		}
	/// <summary>
	/// Passes btn_sort to the navigation title, which InitUI hid, with a fixed offset.
	/// </summary>
	protected virtual void OnStart()	{
		UIGlobalNavigation.Instance.ShowGNBTitleKey ("title_unit_list", GNBTitleType.SubTitle, btn_sort, new Vector3(-90, 0));
	}

	/// <summary>
	/// Order matters: the sort mode is normalized before InitData, so LoadSortUnitListData sorts
	/// with the corrected mode, and subclass OnAwake runs only after the list exists.
	/// </summary>
	void Awake ()
	{
		// These modes are not kept when the screen opens and fall back to Level; GetSortUnitList
		// has no ordering for them and would otherwise keep the base order.
		switch(UIPopupUnitSort.SortMode)
		{
		case UnitSortMode.Mutation:	UIPopupUnitSort.SortMode = UnitSortMode.Level;	break;
		case UnitSortMode.Team:	UIPopupUnitSort.SortMode = UnitSortMode.Level;	break;
		case UnitSortMode.Login:	UIPopupUnitSort.SortMode = UnitSortMode.Level;	break;
		}

		InitUI();
		InitData();
		OnAwake();
	}
	/// <summary>
	/// Assigned in InitData; every load and text method below depends on it, so nothing may call
	/// them before Awake.
	/// </summary>
	protected DataManager dataMng;
	/// <summary>
	/// The grid is bound here rather than in Awake so that a subclass OnStart can adjust scroll
	/// size or cell size first.
	/// </summary>
	void Start ()
	{
		OnStart();
		LoadUnitList();
	}

	/// <summary>
	/// Hands every cell the grid created back to the shared slot pool, since GetUnitSlot drew new
	/// cells from that pool.
	/// </summary>
	protected virtual void OnDestroy()
	{
		for(int i = 0; i < ui_unit_grid.reuseCellList.Count; ++i)
			UIUnitSlot.unitSlotPool.Release(ui_unit_grid.reuseCellList[i].GetComponent< UIUnitSlot >());
	}

	/// <summary>
	/// Each lookup throws if the prefab hierarchy lacks the named child.
	/// </summary>
	void InitUI()
	{
		trans_root			= transform;
		trans_top			= trans_root.FindChild("ui_top");
		trans_bottom		= trans_root.FindChild("ui_bottom");
		ui_unit_amount		= trans_bottom.FindChild("ui_unit_amount").gameObject;
		ui_amount			= trans_bottom.FindChild("ui_unit_amount/amount").GetComponent< UILabel >();
		ui_amount_max		= trans_bottom.FindChild("ui_unit_amount/amount_max").GetComponent< UILabel >();
		ui_unit_scroll		= trans_root.FindChild("ui_list/ui_scroll").GetComponent< UIScrollView >();
		ui_unit_grid		= trans_root.FindChild("ui_list/ui_scroll/contents").GetComponent< UIGridReuse >();
		ui_scroll_collider	= trans_root.FindChild("ui_list/ui_scroll_drag").GetComponent< BoxCollider2D >();

		btn_sort			= trans_root.FindChild("btn_sort");
		FGEventListener.Get(btn_sort.gameObject).onClick = OnClickButtonSort;
		ui_sort_name		= btn_sort.FindChild("name").GetComponent< UILabel >();

		btn_sort.gameObject.SetActive(false);
	}
	void InitData()
	{
		dataMng = Singleton<DataManager>.Instance;

		prefabUnitSlot = ResourceHelper.LoadPrefab("prefabs/Unit/ui_unit_slot");

		// The count shown is the full unit inventory, not the filtered list; for example 12 owned
		// units with a cap of 50 reads "12/50".
		SetUnitAmount(dataMng.GetUserCharacterList().Count,  (int)Singleton<AppManager>.Instance.userInfo.unit_inventory_max);

		LoadSortUnitListData();
	}

	#endregion init methods
	#region load methods
	protected void ClearUnitList()
	{
		ui_unit_grid.ClearGrid();
	}

	protected virtual void RefreshUnitList()
	{
		ui_unit_grid.ReFresh();
	}

	/// <summary>
	/// Narrows the list by the current layer mode and then sizes the grid to the result. Layer
	/// modes not listed keep the list unchanged. The list must have been rebuilt by
	/// LoadSortUnitListData first; otherwise a repeated call would filter an already-narrowed list.
	/// </summary>
	protected virtual void LoadUnitList()
	{
		switch(UIGlobalNavigation.Instance.currentLayer.gnbLayerMode)
		{
		case GNBLayerMode.Unit_MutationList:
			MaterialUnitRemove();
			UnMutationUnitRemove();
			break;
		case GNBLayerMode.Unit_OverLevelList:
			MaterialUnitRemove();
			UnOverLevelUnitRemove();
			break;
		case GNBLayerMode.Unit_EvolutionList:
			MaterialUnitRemove();
			UnEvolutionUnitRemove();
			break;
		case GNBLayerMode.Unit_UpgradeList:
			UpgradeAbleUnitList();
			break;
		case GNBLayerMode.Unit_SelectAttachCube:
			OnlyCubeAbleUnit();
			break;
		}

		// The grid calls OnMakeReuseCellUnitSlot with indices below this count, so the count must
		// match arrUnitList at bind time.
		ui_unit_grid.InitGrid(arrUnitList.Count, OnMakeReuseCellUnitSlot);
	}

	protected void MaterialUnitRemove()
	{
		// Keeps only Normal-type units and preserves the current order.
		arrUnitList = arrUnitList.FindAll(a => a.char_type == CharacterType.Normal);
	}

	protected void UpgradeAbleUnitList()
	{
		arrUnitList = arrUnitList.FindAll(a => a.char_type == CharacterType.Normal || a.char_type == CharacterType.Sphere);
	}

	protected void UnEvolutionUnitRemove()
	{
		// Keeps units whose origin data has a nonzero evolution_id.
		arrUnitList = arrUnitList.FindAll(a => a.Origin.evolution_id != 0);
	}

	protected void UnMutationUnitRemove()
	{
		// A unit stays if it has its own mutation_id or its origin can evolve.
		arrUnitList = arrUnitList.FindAll (a => a.mutation_id != 0 || a.Origin.evolution_id != 0);
	}

	protected void UnOverLevelUnitRemove()
	{
		// Drops units whose level_upgrade already equals their maximum upgrade count.
		arrUnitList = arrUnitList.FindAll (a => a.GetUpgradeLevelCountMax() != a.level_upgrade);
	}

	/// <summary>
	/// Ignores the current filters and starts again from the full inventory. It keeps units sharing
	/// baseUnit's personId, highest luck_point first.
	/// </summary>
	protected void SameSphereUnit(UserCharacter baseUnit)
	{
		arrUnitList = dataMng.GetUserCharacterList ();
		arrUnitList = arrUnitList.FindAll (a => a.personId == baseUnit.personId);
		arrUnitList.Sort ((a, b) => b.luck_point.CompareTo (a.luck_point));
	}

	/// <summary>
	/// Rebuilds from the full inventory, keeping only Sphere-type units ordered by descending
	/// luck_point.
	/// </summary>
	protected void OnlySphereUnit()
	{
		arrUnitList = dataMng.GetUserCharacterList ();
		arrUnitList = arrUnitList.FindAll (a =>  
			a.char_type == CharacterType.Sphere
			);
		arrUnitList.Sort ((a, b) => b.luck_point.CompareTo (a.luck_point));
	}

	/// <summary>
	/// Keeps, in order, only units for which the data manager returns luck-sphere data for their
	/// char_id.
	/// </summary>
	protected void UnLuckySphereUnitRemove()
	{
		var list = new List<UserCharacter>();
		for(var i = 0; i < arrUnitList.Count; ++i)
		{
			var luckSphere = dataMng.GetLuckSphereByID(arrUnitList[i].char_id);
			if(luckSphere != null)
				list.Add(arrUnitList[i]);
		}
		arrUnitList = list;
	}

	protected void OnlyCubeAbleUnit()
	{
		arrUnitList = arrUnitList.FindAll (a =>  
			a.IsCubeAttachable == true
		);
	}

	/// <summary>
	/// A null cell means the grid needs a new cell. It is taken from the pool and given a
	/// UIDragScrollView once, so dragging on a slot scrolls the list. An existing cell is reused as
	/// is.
	/// </summary>
	protected UIUnitSlot GetUnitSlot(GameObject reuseCell)
	{
		UIUnitSlot item;
		if(reuseCell == null)
		{
			item = UIUnitSlot.unitSlotPool.Get();
			if(item.GetComponent< UIDragScrollView >() == null)
				item.gameObject.AddComponent< UIDragScrollView >();
		}
		else
			item = reuseCell.GetComponent< UIUnitSlot >();
		return item;
	}

	/// <summary>
	/// Fully rebinds a slot, whether new or recycled, to arrUnitList[index], including callbacks,
	/// so no state from the slot's previous unit carries over.
	/// </summary>
	protected virtual GameObject OnMakeReuseCellUnitSlot(GameObject reuseCell, int index)
	{
		var item	= GetUnitSlot(reuseCell);
		item.onClick							= OnClickUnitSlot;
		item.onLongClick						= OnLongClickUnitSlot;
		item.sortInfoType						= UIPopupUnitSort.SortMode;
		item.showNewIcon						= arrUnitList [index].IsNewUserCharacter();
		item.showUnLockIcon						= arrUnitList [index].UserUnit.ishold;
		item.SetUserCharacter( arrUnitList [index], true);
		return item.gameObject;
	}
	/// <summary>
	/// Resizes the panel clip region and shifts ui_list by half the size change, while moving the
	/// grid back by the same amount. Example: a 600x800 clip set to 500x700 gives a shrink of 100
	/// each way. ui_list moves by (+50,+50) and its grid child by (-50,-50), so the grid stays put
	/// on screen. The drag collider is then matched to the new clip centre and size.
	/// </summary>
	protected void SetReSizeScroll(int width, int height)
	{
		var pnl					= ui_unit_scroll.GetComponent< UIPanel >();
		var cliprange			= pnl.baseClipRegion;
		var legacyW				= cliprange.z - width;
		var legacyH				= cliprange.w - height;
		cliprange.z				= width;
		cliprange.w				= height;
		pnl.baseClipRegion		= cliprange;
		trans_root.FindChild("ui_list").localPosition							+= new Vector3(legacyW * 0.5f, legacyH * 0.5f);
		ui_unit_grid.transform.localPosition									-= new Vector3(legacyW * 0.5f, legacyH * 0.5f);
		ui_scroll_collider.offset			= new Vector2(cliprange.x, cliprange.y);
		ui_scroll_collider.size				= new Vector2(cliprange.z, cliprange.w);

		if(ui_unit_grid.onProgressBar != null)
		{
			var ui_scroll_bar		= trans_root.FindChild("ui_list/ui_scroll_bar");
			ui_scroll_bar.localPosition							= new Vector3(ui_scroll_bar.localPosition.x, 0);
			// Both bar widgets take the new height as their width.
			ui_unit_grid.onProgressBar.backgroundWidget.width	= height;
			ui_unit_grid.onProgressBar.foregroundWidget.width	= height;
		}
	}

	/// <summary>
	/// Only changes cell spacing; the caller must re-initialize or refresh the grid for the change
	/// to show.
	/// </summary>
	protected void SetReContentsSize(int width, int height)
	{
		ui_unit_grid.cellWidth				= width;
		ui_unit_grid.cellHeight				= height;
	}

	protected void SetEnableAmount(bool enabled)
	{
		ui_unit_amount.SetActive(enabled);
	}
	protected void SetUnitAmount(int currentUnit, int maxUnit)
	{
		ui_amount.text			= string.Format("{0}", currentUnit);
		ui_amount_max.text		= string.Format("/{0}", maxUnit);
	}

	/// <summary>
	/// Scroll position is a progress value passed through to UIGridReuse, so callers can save and
	/// restore it across reloads.
	/// </summary>
	public void SetScrollPosition(float scroll)
	{
		ui_unit_grid.SetProgress(scroll);
	}

	public float GetScrollPosition(){
		return ui_unit_grid.GetProgress ();
	}
	#endregion load methods

	#region event methods
	/// <summary>
	/// Snapshots all seven shared sort settings before the popup can change them. On Cancel, the
	/// element mask, grade mask, mode and direction are written back. Otherwise the list is rebuilt
	/// only if any of the seven differs, which avoids resetting the grid when nothing changed. The
	/// popup is popped in every case.
	/// </summary>
	void OnClickButtonSort()
	{
		Singleton< FGSoundManager >.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

		UIPopupUnitSort popup						= UIPopupBase.Push("ui_popup_unit_sort") as UIPopupUnitSort;

		var prevSortElement							= UIPopupUnitSort.SortElementBitMask;
		var prevSortGrade							= UIPopupUnitSort.SortGradeBitMask;
		var prevSortMode							= UIPopupUnitSort.SortMode;
		var prevSortBy								= UIPopupUnitSort.SortBy;
		var prev_is_hold							= UIPopupUnitSort.IS_HOID;
		var prev_is_setting							= UIPopupUnitSort.IS_SETTING_UNIT;
		var prev_is_material						= UIPopupUnitSort.IS_MATERIAL;

		popup.onPopupMessage						= (popupBase) =>
		{
			if(popupBase.popupParam.msg == UIPopupMsg.Cancel)
			{
				UIPopupUnitSort.SortElementBitMask			= prevSortElement;
				UIPopupUnitSort.SortGradeBitMask			= prevSortGrade;
				UIPopupUnitSort.SortMode					= prevSortMode;
				UIPopupUnitSort.SortBy						= prevSortBy;
			}
			else if(prevSortMode != UIPopupUnitSort.SortMode || prevSortElement != UIPopupUnitSort.SortElementBitMask || prevSortGrade != UIPopupUnitSort.SortGradeBitMask || prevSortBy != UIPopupUnitSort.SortBy
			  || prev_is_hold != UIPopupUnitSort.IS_HOID || prev_is_setting != UIPopupUnitSort.IS_SETTING_UNIT || prev_is_material != UIPopupUnitSort.IS_MATERIAL)
			{
				LoadSortUnitListData();
				LoadUnitList();
			}

			UIPopupBase.Pop(popupBase);
		};
	}

	/// <summary>
	/// Maps the sort mode to the sort button label. Modes without a case, such as Level or Login,
	/// fall to the level text.
	/// </summary>
	protected virtual void SetSortText()
	{
		string sortName;
		switch(UIPopupUnitSort.SortMode)
		{
		case UnitSortMode.HP:			sortName	= dataMng.GetGameText("text_hp");					break;
		case UnitSortMode.Attack:		sortName	= dataMng.GetGameText("text_attack");				break;
		case UnitSortMode.Speed:		sortName	= dataMng.GetGameText("text_speed");				break;
		case UnitSortMode.Awake:		sortName	= dataMng.GetGameText("text_wakeup");				break;
		case UnitSortMode.Acquire:		sortName	= dataMng.GetGameText("text_recent");				break;
		case UnitSortMode.No:			sortName	= "No.";											break;
		case UnitSortMode.Element:		sortName	= dataMng.GetGameText("text_element");				break;
		case UnitSortMode.Grade:		sortName	= dataMng.GetGameText("text_grade");				break;
		case UnitSortMode.Lucky:		sortName	= dataMng.GetGameText("text_lucky");				break;
        case UnitSortMode.Mutation:		sortName	= dataMng.GetGameText("mutation");				    break;
        case UnitSortMode.Team:			sortName	= dataMng.GetGameText("text_team");				    break;
		case UnitSortMode.Class:		sortName	= dataMng.GetGameText("unit_class");				break;
		case UnitSortMode.AttackType:	sortName	= dataMng.GetGameText("text_attack_type");			break;
		default:						sortName	= dataMng.GetGameText("text_level");				break;
		}

		ui_sort_name.text	= sortName;
	}

	/// <summary>
	/// Returns the input untouched when the mask has the whole ALL value set or equals the
	/// five-element union. Otherwise units are appended in the group order FIRE, WATER, TREE,
	/// LIGHT, DARK. For example, FIRE|DARK yields all fire units followed by all dark units; a
	/// later sort may override that grouping.
	/// </summary>
	protected List<UserCharacter> GetFilterElementList(List<UserCharacter> unitList, UnitSortElement sortElement)
	{
		var sortAll 				= UnitSortElement.ALL;
		var sortAllScene 			= (UnitSortElement.FIRE | UnitSortElement.WATER | UnitSortElement.TREE | UnitSortElement.LIGHT | UnitSortElement.DARK);
		if((sortElement & sortAll) != sortAll && sortElement != sortAllScene)
		{
			var resultList		= new List<UserCharacter>();
			if((sortElement & UnitSortElement.FIRE) == UnitSortElement.FIRE)
			{
				resultList.AddRange(unitList.Where(a => a.property == CharacterElement.FIRE));
			}
			if((sortElement & UnitSortElement.WATER) == UnitSortElement.WATER)
			{
				resultList.AddRange(unitList.Where(a => a.property == CharacterElement.WATER));
			}
			if((sortElement & UnitSortElement.TREE) == UnitSortElement.TREE)
			{
				resultList.AddRange(unitList.Where(a => a.property == CharacterElement.TREE));
			}
			if((sortElement & UnitSortElement.LIGHT) == UnitSortElement.LIGHT)
			{
				resultList.AddRange(unitList.Where(a => a.property == CharacterElement.LIGHT));
			}
			if((sortElement & UnitSortElement.DARK) == UnitSortElement.DARK)
			{
				resultList.AddRange(unitList.Where(a => a.property == CharacterElement.DARK));
			}

			return resultList;
		}

		return unitList;
	}

	/// <summary>
	/// Follows the same rule as the element filter for grades N, R, SR and SSR, appending matching
	/// units grade by grade in that order.
	/// </summary>
	protected List<UserCharacter> GetFilterGradeList(List<UserCharacter> unitList, UnitSortGrade sortElement)
	{
		var sortAll 				= UnitSortGrade.ALL;
		var sortAllScene 			= (UnitSortGrade.N | UnitSortGrade.R | UnitSortGrade.SR | UnitSortGrade.SSR);
		if((sortElement & sortAll) != sortAll && sortElement != sortAllScene)
		{
			var resultList		= new List<UserCharacter>();
			if((sortElement & UnitSortGrade.N) == UnitSortGrade.N)
			{
				resultList.AddRange(arrUnitList.Where(a => a.grade == CharacterGrade.N));
			}
			if((sortElement & UnitSortGrade.R) == UnitSortGrade.R)
			{
				resultList.AddRange(arrUnitList.Where(a => a.grade == CharacterGrade.R));
			}
			if((sortElement & UnitSortGrade.SR) == UnitSortGrade.SR)
			{
				resultList.AddRange(arrUnitList.Where(a => a.grade == CharacterGrade.SR));
			}
			if((sortElement & UnitSortGrade.SSR) == UnitSortGrade.SSR)
			{
				resultList.AddRange(arrUnitList.Where(a => a.grade == CharacterGrade.SSR));
			}

			return resultList;
		}

		return unitList;
	}

	/// <summary>
	/// Starts from a copy, so a mode with no branch keeps the incoming order. LINQ OrderBy is
	/// stable, so units with equal keys keep the incoming descending-index order. Exactly one
	/// branch can match a given mode.
	/// </summary>
	protected List< UserCharacter > GetSortUnitList(List< UserCharacter > unitList, UnitSortMode sortMode)
	{
		// Direction comes from the shared SortBy setting, not from a parameter.
		List< UserCharacter > arrRetList	= new List< UserCharacter > (unitList);

		if(UIPopupUnitSort.SortBy == UnitSortBy.OrderBy)
		{
			if(sortMode == UnitSortMode.HP)					arrRetList	= unitList.OrderBy(a => a.hp).ToList();
			if(sortMode == UnitSortMode.Attack)				arrRetList	= unitList.OrderBy(a => a.attack).ToList();
			if(sortMode == UnitSortMode.Speed)				arrRetList	= unitList.OrderBy(a => a.attackDistance).ToList();
			if(sortMode == UnitSortMode.Level)				arrRetList	= unitList.OrderBy(a => a.level).ToList();
			if(sortMode == UnitSortMode.Grade)				arrRetList	= unitList.OrderBy(a => a.gradeEX).ToList();
			if(sortMode == UnitSortMode.Element)			arrRetList	= unitList.OrderBy(a => a.property).ToList();
			if(sortMode == UnitSortMode.Acquire)			arrRetList	= unitList.OrderBy(a => a.UserUnit.unit_oid).ToList();
			if(sortMode == UnitSortMode.Lucky)				arrRetList	= unitList.OrderBy(a => a.luck_point).ToList();
			if(sortMode == UnitSortMode.AttackType)			arrRetList	= unitList.OrderBy(a => a.attackType).ToList();
			if(sortMode == UnitSortMode.Class)				arrRetList	= unitList.OrderBy(a => a.job).ToList();
			if(sortMode == UnitSortMode.No)					arrRetList	= unitList.OrderBy(a => a.index).ToList();

		}
		else
		{
			if(sortMode == UnitSortMode.HP)					arrRetList	= unitList.OrderByDescending(a => a.hp).ToList();
			if(sortMode == UnitSortMode.Attack)				arrRetList	= unitList.OrderByDescending(a => a.attack).ToList();
			if(sortMode == UnitSortMode.Speed)				arrRetList	= unitList.OrderByDescending(a => a.attackDistance).ToList();
			if(sortMode == UnitSortMode.Level)				arrRetList	= unitList.OrderByDescending(a => a.level).ToList();
			if(sortMode == UnitSortMode.Grade)				arrRetList	= unitList.OrderByDescending(a => a.gradeEX).ToList();
			if(sortMode == UnitSortMode.Element)			arrRetList	= unitList.OrderByDescending(a => a.property).ToList();
			if(sortMode == UnitSortMode.Acquire)			arrRetList	= unitList.OrderByDescending(a => a.UserUnit.unit_oid).ToList();
			if(sortMode == UnitSortMode.Lucky)				arrRetList	= unitList.OrderByDescending(a => a.luck_point).ToList();
			if(sortMode == UnitSortMode.AttackType)			arrRetList	= unitList.OrderByDescending(a => a.attackType).ToList();
			if(sortMode == UnitSortMode.Class)				arrRetList	= unitList.OrderByDescending(a => a.job).ToList();
			if(sortMode == UnitSortMode.No)					arrRetList	= unitList.OrderByDescending(a => a.index).ToList();
		}

		return arrRetList;
	}

	/// <summary>
	/// Despite the name, this filters rather than sorts: only units whose ishold is true are kept,
	/// in their existing order.
	/// </summary>
	protected List< UserCharacter > GetSortHoldUnit(List< UserCharacter > unitList)
	{
		var holdUnitList					= new List< UserCharacter > ();
		holdUnitList.AddRange( unitList.Where(a => a.UserUnit.ishold == true).ToList() );

		return holdUnitList;
	}

	/// <summary>
	/// Keeps units assigned to a battle team or to an out-cell team, preserving order.
	/// </summary>
	protected List<UserCharacter> GetSortSettingUnit(List<UserCharacter> unitList)
	{
		var retList = new List<UserCharacter>();
		retList.AddRange (unitList.Where(a => a.hasBattleTeam() || a.hasOutCellTeam() == true).ToList());// 전투에 출전 중이거나, 파견에 출전 중인 유닛이면
		return retList;
	}

	/// <summary>
	/// Keeps only Normal-type units, preserving order.
	/// </summary>
	protected List<UserCharacter> GetSortMaterialUnit(List<UserCharacter> unitList)
	{
		var retList = new List<UserCharacter>();
		retList.AddRange( unitList.Where(a => a.char_type == CharacterType.Normal).ToList() );//재료
		return retList;
	}

	/// <summary>
	/// Rebuilds the list from the full inventory. The base order is descending index; then come the
	/// element filter, grade filter and sort, then any enabled toggles. The toggles are applied in
	/// sequence, so enabling several keeps only units that pass all of them.
	/// </summary>
	protected void LoadSortUnitListData()
	{
		arrUnitList.Clear();

		List< UserCharacter > tmpList			= dataMng.GetUserCharacterList().OrderByDescending(a => a.index).ToList ();
		arrUnitList.AddRange (tmpList);
		arrUnitList								= GetFilterElementList(arrUnitList, UIPopupUnitSort.SortElementBitMask);
		arrUnitList								= GetFilterGradeList(arrUnitList, UIPopupUnitSort.SortGradeBitMask);
		// If SortMode has no branch in GetSortUnitList (Mutation, Team, Login, Awake), this
		// keeps the base order.
		arrUnitList								= GetSortUnitList(arrUnitList, UIPopupUnitSort.SortMode);
		if(UIPopupUnitSort.IS_HOID)  arrUnitList = GetSortHoldUnit(arrUnitList);
		if(UIPopupUnitSort.IS_SETTING_UNIT) arrUnitList	= GetSortSettingUnit(arrUnitList);			// 전투, 파견 중인 유닛들 정렬
		if(UIPopupUnitSort.IS_MATERIAL) arrUnitList	= GetSortMaterialUnit(arrUnitList);					// 재료 유닛 정렬
		SetSortText();
	}


	/// <summary>
	/// Both click and long click clear the slot's new-icon flag and open the same detail popup;
	/// subclasses override them for other behaviour.
	/// </summary>
	protected virtual void OnClickUnitSlot(UIUnitSlot item)
	{
		item.showNewIcon = false;
		OnPopupUnitDetail(item.userCharacter);
	}
	protected virtual void OnLongClickUnitSlot(UIUnitSlot item)
	{
		item.showNewIcon = false;
		OnPopupUnitDetail(item.userCharacter);
	}

	/// <summary>
	/// The touch sound plays even for a null unit. The unit is marked as read before the popup
	/// opens, and any popup message refreshes the visible slots before the popup is popped.
	/// </summary>
	public void OnPopupUnitDetail(UserCharacter userCharacter)
	{
		Singleton< FGSoundManager >.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		if(userCharacter == null)		return;
		dataMng.ReadNewUnitData (userCharacter.uid);

		UIPopupUnitDetail popup		= UIPopupBase.Push("ui_popup_unit_detail") as UIPopupUnitDetail;
		popup.CHECK_EPISODE_BTN = true;
		popup.SetButtonType			(UIPopupButtonType.Ok);
		popup.BGAlpha				= 1.0f;
		popup.userCharacter			= userCharacter;
		popup.ShowBtnLock			= true;
		popup.onPopupMessage		= (popupBase) =>
		{
			RefreshUnitList();

			UIPopupBase.Pop(popupBase);
		};
	}
	#endregion event methods
}
