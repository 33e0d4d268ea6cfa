/*
 * Shows a book of every character whose table entry has collection_visible equal to 0, each built
 * as a level-1 unit and tagged with its collection state, in a reusable scrolling grid of
 * four-unit rows. Awake builds the full list once and derives the filtered, sorted SortUnitList
 * from the static settings held by UIPopupUnitSort. Start then calls LoadUnitList, which cuts that
 * list into rows and, in grouped sort modes, puts a null header entry before each group. The grid
 * asks OnMakeReuseCellList for each cell by index. The sort button opens a popup that edits the
 * shared settings; confirming a change rebuilds the list, and cancelling restores the old
 * settings.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Subclasses hook in through OnAwake and OnStart, which run after the base setup, and can override
/// LoadUnitList, OnMakeReuseCellList, SetSortText and the slot click handlers.
/// </summary>
public class UIUnitBook : UIGNBLayer
{
	/// <summary>
	/// Instantiated once per anchor inside a row cell and then kept under that anchor for reuse.
	/// </summary>
	protected GameObject prefabUnitSlot;

	/// <summary>
	/// One instance per grid cell; it holds both a header part ("ui") and a row part ("info"), and
	/// only one of them is active at a time.
	/// </summary>
	protected GameObject prefabDivisionUnitSlot;

	protected Transform trans_root;

	protected Transform trans_bottom;

	private GameObject ui_unit_amount;

	private UILabel ui_amount;

	private UILabel ui_amount_max;

	private UIGridReuse grid;

	private UILabel ui_sort_name;

	private Transform btn_sort;

	protected DataManager dataManager;

	/// <summary>
	/// Built once in InitData and never changed afterwards; every filter and sort starts again from
	/// this list.
	/// </summary>
	private List<UserCharacter> AllUnitList;

	/// <summary>
	/// Filtered and sorted copy that every layout and count reads; rebuilt by LoadSortUnitListData.
	/// </summary>
	private List<UserCharacter> SortUnitList;

	/// <summary>
	/// One entry per grid cell: null marks a group header, and any other entry is a row of one to
	/// four units. Each header is directly followed by the rows of its group.
	/// </summary>
	private List<List<UserCharacter>> DivisionUnitList;

	public List<UserCharacter> UnitListData => AllUnitList;

	protected virtual void OnAwake()
	{
	}

	protected virtual void OnStart()
	{
	}

	/// <summary>
	/// InitUI must run before InitData, because InitData ends in SetSortText, which writes to
	/// ui_sort_name found by InitUI.
	/// </summary>
	private void Awake()
	{
		InitUI();
		InitData();
		OnAwake();
	}

	private void Start()
	{
		UIGlobalNavigation.Instance.ShowGNBTitleKey("text_unit_book", GNBTitleType.SubTitle, btn_sort, new Vector3(-90f, 0f), -1);
		// OnStart runs before the grid is first filled, so an override can change state that
		// LoadUnitList reads.
		OnStart();
		LoadUnitList();
	}

	private void InitUI()
	{
		trans_root = base.transform;
		trans_bottom = trans_root.FindChild("ui_bottom");
		ui_unit_amount = trans_bottom.FindChild("ui_unit_amount").gameObject;
		ui_amount = trans_bottom.FindChild("ui_unit_amount/amount").GetComponent<UILabel>();
		ui_amount_max = trans_bottom.FindChild("ui_unit_amount/amount_max").GetComponent<UILabel>();
		grid = trans_root.FindChild("ui_list/ui_scroll/contents").GetComponent<UIGridReuse>();
		btn_sort = trans_root.FindChild("btn_sort");
		// The click handler is attached before the button is hidden, so it is already in place
		// whenever the button is shown again.
		FGEventListener.Get(btn_sort.gameObject).onClick = OnClickButtonSort;
		btn_sort.gameObject.SetActive(value: false);
		ui_sort_name = btn_sort.FindChild("name").GetComponent<UILabel>();
	}

	private void InitData()
	{
		dataManager = Singleton<DataManager>.Instance;
		// Sort modes Level, Lucky, Acquire, Login and Awake are switched to No before the list is built,
		// so this screen never opens in them. The book's units are built from table data at level
		// 1 (see below). The change is written back to the shared static setting, so other screens
		// reading it see No afterwards.
		switch (UIPopupUnitSort.SortMode)
		{
		case UnitSortMode.Level:
		case UnitSortMode.Lucky:
		case UnitSortMode.Acquire:
		case UnitSortMode.Login:
		case UnitSortMode.Awake:
			UIPopupUnitSort.SortMode = UnitSortMode.No;
			break;
		}
		prefabUnitSlot = ResourceHelper.LoadPrefab("prefabs/Unit/ui_unit_slot");
		prefabDivisionUnitSlot = ResourceHelper.LoadPrefab("prefabs/Unit/ui_division_Unit");
		AllUnitList = new List<UserCharacter>();
		DivisionUnitList = new List<List<UserCharacter>>();
		// Only characters whose collection_visible is 0 enter the book; the order of the table
		// list is kept.
		List<ExCharacterData> visibleCharacters = dataManager.GetExCharacterList().Where((ExCharacterData a) => a.collection_visible == 0).ToList();
		List<ApiCollectionData> remainingCollection = new List<ApiCollectionData>();
		// A private copy of the collection records, so that matched records can be removed without
		// changing DataManager's list and later searches scan fewer records.
		remainingCollection.AddRange(dataManager.collectionList);
		for (int i = 0; i < visibleCharacters.Count; i++)
		{
			UserCharacter userCharacter = new UserCharacter(visibleCharacters[i]);
			userCharacter.level = 1;
			// The collection records are searched only while the state is still NULL after
			// construction; any other state is kept as it is.
			if (userCharacter.CollectionUnitState == CollectionState.NULL)
			{
				// SingleOrDefault throws InvalidOperationException if two remaining records share
				// the same unit_table_index, and returns null if none match.
				ApiCollectionData apiCollectionData = remainingCollection.Where((ApiCollectionData a) => a.unit_table_index == userCharacter.char_id).SingleOrDefault();
				if (apiCollectionData != null)
				{
					userCharacter.CollectionUnitState = apiCollectionData.unit_state;
					remainingCollection.Remove(apiCollectionData);
				}
				else
				{
					// A character with no record becomes None, which OnMakeReuseCellList draws as
					// a hidden, unclickable slot.
					userCharacter.CollectionUnitState = CollectionState.None;
				}
			}
			AllUnitList.Add(userCharacter);
		}
		// SortUnitList has to exist before Start calls LoadUnitList.
		LoadSortUnitListData();
	}

	protected void ClearUnitList()
	{
		grid.ClearGrid();
	}

	protected void RefreshUnitList()
	{
		grid.ReFresh();
	}

	protected virtual void LoadUnitList()
	{
		// Flat modes: cells are plain rows with no headers, and the displayed total is the whole
		// SortUnitList.
		if (UIPopupUnitSort.SortMode == UnitSortMode.Attack || UIPopupUnitSort.SortMode == UnitSortMode.HP || UIPopupUnitSort.SortMode == UnitSortMode.No || UIPopupUnitSort.SortMode == UnitSortMode.Speed)
		{
			DivisionUnitList.Clear();
			this.SetDivisionList(this.SortUnitList, Division: false);
			// The first number counts units in state Get; for example, 3 collected out of 10 shown
			// displays "3" and "/10".
			SetUnitAmount(SortUnitList.Where((UserCharacter a) => a.CollectionUnitState == CollectionState.Get).ToList().Count, SortUnitList.Count);
			// The cell count includes header entries, so OnMakeReuseCellList receives indices over
			// the whole DivisionUnitList.
			grid.InitGrid(DivisionUnitList.Count, OnMakeReuseCellList);
			return;
		}
		DivisionUnitList.Clear();
		// groupedCount is the sum of the shown groups and becomes the displayed total. In Team mode
		// a unit whose teamId matches no entry in the team table is in no group, so groupedCount
		// can be smaller than SortUnitList.Count.
		int groupedCount = 0;
		// Inside each case the order of the if-blocks sets the order of groups on screen, and
		// empty groups are skipped so no header appears without rows. A mode with no case here
		// adds no cells, leaving the grid empty and the total at 0.
		switch (UIPopupUnitSort.SortMode)
		{
		case UnitSortMode.Class:
		{
			// Units whose job is none of these six are in no group and are not displayed.
			List<UserCharacter> strikers = this.SortUnitList.Where((UserCharacter a) => a.job == CharacterJob.STRIKER).ToList();
			List<UserCharacter> casters = this.SortUnitList.Where((UserCharacter a) => a.job == CharacterJob.CASTER).ToList();
			List<UserCharacter> rangers = this.SortUnitList.Where((UserCharacter a) => a.job == CharacterJob.RANGER).ToList();
			List<UserCharacter> fighters = this.SortUnitList.Where((UserCharacter a) => a.job == CharacterJob.FIGHTER).ToList();
			List<UserCharacter> lancers = this.SortUnitList.Where((UserCharacter a) => a.job == CharacterJob.LANCER).ToList();
			List<UserCharacter> elementers = this.SortUnitList.Where((UserCharacter a) => a.job == CharacterJob.ELEMENTER).ToList();
			if (strikers.Count > 0)
			{
				groupedCount += strikers.Count;
				this.SetDivisionList(strikers);
			}
			if (casters.Count > 0)
			{
				groupedCount += casters.Count;
				this.SetDivisionList(casters);
			}
			if (rangers.Count > 0)
			{
				groupedCount += rangers.Count;
				this.SetDivisionList(rangers);
			}
			if (fighters.Count > 0)
			{
				groupedCount += fighters.Count;
				this.SetDivisionList(fighters);
			}
			if (lancers.Count > 0)
			{
				groupedCount += lancers.Count;
				this.SetDivisionList(lancers);
			}
			if (elementers.Count > 0)
			{
				groupedCount += elementers.Count;
				this.SetDivisionList(elementers);
			}
			break;
		}
		case UnitSortMode.Element:
		{
			List<UserCharacter> darkUnits = this.SortUnitList.Where((UserCharacter a) => a.property == CharacterElement.DARK).ToList();
			List<UserCharacter> fireUnits = this.SortUnitList.Where((UserCharacter a) => a.property == CharacterElement.FIRE).ToList();
			List<UserCharacter> lightUnits = this.SortUnitList.Where((UserCharacter a) => a.property == CharacterElement.LIGHT).ToList();
			List<UserCharacter> treeUnits = this.SortUnitList.Where((UserCharacter a) => a.property == CharacterElement.TREE).ToList();
			List<UserCharacter> waterUnits = this.SortUnitList.Where((UserCharacter a) => a.property == CharacterElement.WATER).ToList();
			// Groups are shown as Fire, Water, Tree, Light, Dark, which is not the order in which
			// the lists are declared.
			if (fireUnits.Count > 0)
			{
				groupedCount += fireUnits.Count;
				this.SetDivisionList(fireUnits);
			}
			if (waterUnits.Count > 0)
			{
				groupedCount += waterUnits.Count;
				this.SetDivisionList(waterUnits);
			}
			if (treeUnits.Count > 0)
			{
				groupedCount += treeUnits.Count;
				this.SetDivisionList(treeUnits);
			}
			if (lightUnits.Count > 0)
			{
				groupedCount += lightUnits.Count;
				this.SetDivisionList(lightUnits);
			}
			if (darkUnits.Count > 0)
			{
				groupedCount += darkUnits.Count;
				this.SetDivisionList(darkUnits);
			}
			break;
		}
		case UnitSortMode.Grade:
		{
			List<UserCharacter> gradeNUnits = this.SortUnitList.Where((UserCharacter a) => a.gradeEX == CharacterGradeEX.N).ToList();
			List<UserCharacter> gradeRUnits = this.SortUnitList.Where((UserCharacter a) => a.gradeEX == CharacterGradeEX.R).ToList();
			List<UserCharacter> gradeSRUnits = this.SortUnitList.Where((UserCharacter a) => a.gradeEX == CharacterGradeEX.SR).ToList();
			List<UserCharacter> gradeSSRUnits = this.SortUnitList.Where((UserCharacter a) => a.gradeEX == CharacterGradeEX.SSR).ToList();
			List<UserCharacter> gradePlusUnits = this.SortUnitList.Where((UserCharacter a) => a.gradeEX == CharacterGradeEX.PLUS).ToList();
			List<UserCharacter> gradeEXUnits = this.SortUnitList.Where((UserCharacter a) => a.gradeEX == CharacterGradeEX.EX).ToList();
			// Grades are shown from highest to lowest: EX, PLUS, SSR, SR, R, N.
			if (gradeEXUnits.Count > 0)
			{
				groupedCount += gradeEXUnits.Count;
				this.SetDivisionList(gradeEXUnits);
			}
			if (gradePlusUnits.Count > 0)
			{
				groupedCount += gradePlusUnits.Count;
				this.SetDivisionList(gradePlusUnits);
			}
			if (gradeSSRUnits.Count > 0)
			{
				groupedCount += gradeSSRUnits.Count;
				this.SetDivisionList(gradeSSRUnits);
			}
			if (gradeSRUnits.Count > 0)
			{
				groupedCount += gradeSRUnits.Count;
				this.SetDivisionList(gradeSRUnits);
			}
			if (gradeRUnits.Count > 0)
			{
				groupedCount += gradeRUnits.Count;
				this.SetDivisionList(gradeRUnits);
			}
			if (gradeNUnits.Count > 0)
			{
				groupedCount += gradeNUnits.Count;
				this.SetDivisionList(gradeNUnits);
			}
			break;
		}
		case UnitSortMode.Mutation:
		{
			// Units with a nonzero mutation_id form the first group.
			List<UserCharacter> mutatedUnits = this.SortUnitList.Where((UserCharacter a) => a.mutation_id != 0).ToList();
			List<UserCharacter> unmutatedUnits = this.SortUnitList.Where((UserCharacter a) => a.mutation_id == 0).ToList();
			if (mutatedUnits.Count > 0)
			{
				groupedCount += mutatedUnits.Count;
				this.SetDivisionList(mutatedUnits);
			}
			if (unmutatedUnits.Count > 0)
			{
				groupedCount += unmutatedUnits.Count;
				this.SetDivisionList(unmutatedUnits);
			}
			break;
		}
		case UnitSortMode.Team:
		{
			List<ExTeamData> teamList = this.dataManager.GetTeamDataList();
			for (int j = 0; j < teamList.Count; j++)
			{
				// FindAll runs at once, so the lambda reads teamList[j] for the current j. Groups
				// follow the order of the team table, not the teamId ordering of SortUnitList.
				List<UserCharacter> teamUnits = this.SortUnitList.FindAll((UserCharacter a) => a.teamId == teamList[j].id);
				if (teamUnits.Count > 0)
				{
					groupedCount += teamUnits.Count;
					this.SetDivisionList(teamUnits);
				}
			}
			break;
		}
		case UnitSortMode.AttackType:
		{
			List<UserCharacter> penetrationUnits = this.SortUnitList.Where((UserCharacter a) => a.attackType == AttackType.PENETRATION).ToList();
			List<UserCharacter> pushUnits = this.SortUnitList.Where((UserCharacter a) => a.attackType == AttackType.PUSH).ToList();
			List<UserCharacter> reflectionUnits = this.SortUnitList.Where((UserCharacter a) => a.attackType == AttackType.REFLECTION).ToList();
			// Every attack type whose integer value is above 3 falls into this single catch-all
			// group, which is shown last.
			List<UserCharacter> otherAttackTypeUnits = this.SortUnitList.Where((UserCharacter a) => (int)a.attackType > 3).ToList();
			if (reflectionUnits.Count > 0)
			{
				groupedCount += reflectionUnits.Count;
				this.SetDivisionList(reflectionUnits);
			}
			if (penetrationUnits.Count > 0)
			{
				groupedCount += penetrationUnits.Count;
				this.SetDivisionList(penetrationUnits);
			}
			if (pushUnits.Count > 0)
			{
				groupedCount += pushUnits.Count;
				this.SetDivisionList(pushUnits);
			}
			if (otherAttackTypeUnits.Count > 0)
			{
				groupedCount += otherAttackTypeUnits.Count;
				this.SetDivisionList(otherAttackTypeUnits);
			}
			break;
		}
		}
		// The collected count is taken over all of SortUnitList, including units that fell into no
		// group.
		SetUnitAmount(SortUnitList.Where((UserCharacter a) => a.CollectionUnitState == CollectionState.Get).ToList().Count, groupedCount);
		grid.InitGrid(DivisionUnitList.Count, OnMakeReuseCellList);
	}

	/// <summary>
	/// The grid may hand back a cell last used for another index, so every part that this method
	/// shows or hides is set again on each call. A null reuseCell means a new cell has to be made.
	/// </summary>
	protected virtual GameObject OnMakeReuseCellList(GameObject reuseCell, int index)
	{
		UIUnitSlot unitSlot = null;
		if (reuseCell == null)
		{
			reuseCell = Object.Instantiate(prefabDivisionUnitSlot);
		}
		Transform transform = reuseCell.transform;
		// A null entry is a header cell; the values it shows come from the row that follows it.
		if (DivisionUnitList[index] == null)
		{
			transform.FindChild("ui").gameObject.SetActive(value: true);
			transform.FindChild("info").gameObject.SetActive(value: false);
			UISprite headerSprite = transform.FindChild("ui/sprite").GetComponent<UISprite>();
			UISprite attackTypeSprite = transform.FindChild("ui/attackType").GetComponent<UISprite>();
			UITexture emblemTexture = transform.FindChild("ui/texture").GetComponent<UITexture>();
			// Resets the header parts, because a reused cell may still hold another mode's
			// settings.
			headerSprite.enabled = true;
			attackTypeSprite.enabled = false;
			emblemTexture.enabled = false;
			UILabel countLabel = transform.FindChild("ui/count").GetComponent<UILabel>();
			UILabel nameLabel = transform.FindChild("ui/label").GetComponent<UILabel>();
			switch (UIPopupUnitSort.SortMode)
			{
			case UnitSortMode.Class:
			{
				// The header at index is always followed by at least one non-empty row, since
				// SetDivisionList adds the null entry and then the rows, and empty groups are
				// never added. Flat modes have no null entries and never reach this code. With 9
				// strikers, the header shows "9" and is followed by rows of 4, 4 and 1.
				CharacterJob jobCheck = DivisionUnitList[index + 1][0].job;
				countLabel.text = SortUnitList.Where((UserCharacter a) => a.job == jobCheck).ToList().Count.ToString();
				headerSprite.spriteName = null;
				headerSprite.enabled = false;
				// The text key is built from the lowercased enum name, so STRIKER looks up
				// "text_striker".
				nameLabel.text = dataManager.GetGameText(string.Format("text_{0}", jobCheck.ToString().ToLower()));
				break;
			}
			case UnitSortMode.Element:
			{
				CharacterElement elementCheck = DivisionUnitList[index + 1][0].property;
				countLabel.text = SortUnitList.Where((UserCharacter a) => a.property == elementCheck).ToList().Count.ToString();
				headerSprite.spriteName = SpriteNameHelper.GetElementName(elementCheck);
				nameLabel.text = dataManager.GetGameText(string.Format("text_{0}", elementCheck.ToString().ToLower()));
				break;
			}
			case UnitSortMode.Grade:
			{
				CharacterGradeEX gradeCheck = DivisionUnitList[index + 1][0].gradeEX;
				countLabel.text = SortUnitList.Where((UserCharacter a) => a.gradeEX == gradeCheck).ToList().Count.ToString();
				headerSprite.spriteName = SpriteNameHelper.GetGradeNameEX(gradeCheck);
				// The grade label is the enum name in capitals, not looked-up text.
				nameLabel.text = gradeCheck.ToString().ToUpper();
				break;
			}
			case UnitSortMode.Mutation:
			{
				bool mutationCheck = DivisionUnitList[index + 1][0].mutation_id != 0;
				countLabel.text = SortUnitList.Where((UserCharacter a) => (a.mutation_id != 0) == mutationCheck).ToList().Count.ToString();
				headerSprite.spriteName = "cut-scene_arrow";
				// The header text is the "mutation" text for the mutated group and "text_none" for
				// the other group.
				nameLabel.text = dataManager.GetGameText(mutationCheck ? "mutation" : "text_none");
				break;
			}
			case UnitSortMode.Team:
			{
				int teamCheck = DivisionUnitList[index + 1][0].teamId;
				countLabel.text = SortUnitList.Where((UserCharacter a) => a.teamId == teamCheck).ToList().Count.ToString();
				headerSprite.enabled = false;
				emblemTexture.enabled = true;
				TeamList teamList = (TeamList)DivisionUnitList[index + 1][0].teamId;
				// The two listed team values get no emblem, and every other team loads its emblem
				// by team id.
				emblemTexture.mainTexture = ((teamList != TeamList.HumanDimensionSpecies && teamList != TeamList.CreatureDimensionSpecies) ? ResourceHelper.LoadEmblemImage(SpriteNameHelper.GetEmblemTextureName(DivisionUnitList[index + 1][0].teamId)) : null);
				headerSprite.spriteName = ((emblemTexture.mainTexture == null) ? null : SpriteNameHelper.GetGradeName(CharacterGrade.SSR));
				nameLabel.text = dataManager.GetTeamDataById(teamCheck).Name;
				break;
			}
			case UnitSortMode.AttackType:
			{
				AttackType attType = DivisionUnitList[index + 1][0].attackType;
				countLabel.text = SortUnitList.Where((UserCharacter a) => a.attackType == attType).ToList().Count.ToString();
				headerSprite.enabled = false;
				attackTypeSprite.enabled = true;
				attackTypeSprite.spriteName = DivisionUnitList[index + 1][0].GetAttackTypeImgName();
				attackTypeSprite.MakePixelPerfect();
				// The key is built from the enum's integer value with a "0" in front; a value of 2
				// gives "tutorial_attacktype_02".
				nameLabel.text = dataManager.GetGameText($"tutorial_attacktype_0{(int)attType}");
				break;
			}
			}
			// This runs for every header mode, including the modes in which the sprite was
			// disabled above.
			headerSprite.MakePixelPerfect();
			return reuseCell;
		}
		// Row cell: anchors Unit1 to Unit4 match the row width of 4 used by SetDivisionList.
		transform.FindChild("ui").gameObject.SetActive(value: false);
		transform.FindChild("info").gameObject.SetActive(value: true);
		for (int i = 0; i < 4; i++)
		{
			Transform unitAnchor = transform.FindChild($"info/Unit{i + 1}");
			if (DivisionUnitList[index].Count > i)
			{
				unitAnchor.gameObject.SetActive(value: true);
				// A slot made once stays under its anchor and is reused on later calls.
				// UIDragScrollView lets a drag that starts on a slot scroll the list.
				if (unitAnchor.transform.childCount == 0)
				{
					GameObject slotObject = Object.Instantiate(prefabUnitSlot);
					slotObject.AddComponent<UIDragScrollView>();
					slotObject.transform.parent = unitAnchor;
					slotObject.transform.localPosition = Vector3.zero;
					slotObject.transform.localScale = Vector3.one;
					unitSlot = slotObject.GetComponent<UIUnitSlot>();
				}
				else
				{
					unitSlot = unitAnchor.GetChild(0).GetComponent<UIUnitSlot>();
				}
				// Slots show a sort value only in HP, Attack and Speed modes; every other mode
				// sets No.
				switch (UIPopupUnitSort.SortMode)
				{
				case UnitSortMode.HP:
					unitSlot.sortInfoType = UIPopupUnitSort.SortMode;
					break;
				case UnitSortMode.Attack:
					unitSlot.sortInfoType = UIPopupUnitSort.SortMode;
					break;
				case UnitSortMode.Speed:
					unitSlot.sortInfoType = UIPopupUnitSort.SortMode;
					break;
				default:
					unitSlot.sortInfoType = UnitSortMode.No;
					break;
				}
				unitSlot.SetUserCharacter(DivisionUnitList[index][i], true);
				UISprite slotFrame = unitSlot.transform.FindChild("ui_slot_frame").GetComponent<UISprite>();
				UITexture unitIcon = slotFrame.transform.FindChild("ui_unit_icon").GetComponent<UITexture>();
				// Icon, activity and click handlers are first set to their defaults, because a
				// reused slot may have been turned off by the None case below.
				unitIcon.enabled = true;
				unitSlot.isActived = true;
				unitSlot.onClick = OnClickUnitSlot;
				unitSlot.onLongClick = OnClickUnitSlot;
				// Experience gives a grey icon in a 128x128 sliced frame. Get gives the
				// full-colour book frame. None hides the icon and removes both click handlers.
				switch (unitSlot.userCharacter.CollectionUnitState)
				{
				case CollectionState.Experience:
					unitIcon.color = new Color(0.5f, 0.5f, 0.5f);
					slotFrame.type = UIBasicSprite.Type.Sliced;
					slotFrame.spriteName = "btn_frame";
					slotFrame.SetDimensions(128, 128);
					break;
				case CollectionState.Get:
					unitIcon.color = new Color(1f, 1f, 1f);
					slotFrame.spriteName = "unit book_frame";
					slotFrame.MakePixelPerfect();
					break;
				case CollectionState.None:
					unitIcon.color = new Color(0.5f, 0.5f, 0.5f);
					unitIcon.enabled = false;
					unitSlot.isActived = false;
					unitSlot.onClick = null;
					unitSlot.onLongClick = null;
					slotFrame.spriteName = "unit book_none";
					slotFrame.color = Color.white;
					slotFrame.MakePixelPerfect();
					unitSlot.transform.FindChild("ui_slot_frame/ui_info_bar/value").GetComponent<UILabel>().color = Color.gray;
					break;
				}
				// The grade icon is hidden in every collection state.
				slotFrame.transform.FindChild("ui_grade").GetComponent<UISprite>().enabled = false;
			}
			else
			{
				// Anchors past the end of a short last row are hidden; with a 9-unit group, the
				// third row shows only Unit1.
				unitAnchor.gameObject.SetActive(value: false);
			}
		}
		return reuseCell;
	}

	protected void SetEnableAmount(bool enabled)
	{
		ui_unit_amount.SetActive(enabled);
	}

	/// <summary>
	/// The two labels are joined on screen; for example, 3 and 10 appear as "3" and "/10".
	/// </summary>
	protected void SetUnitAmount(int currentUnit, int maxUnit)
	{
		ui_amount.text = $"{currentUnit}";
		ui_amount_max.text = $"/{maxUnit}";
	}

	private void OnClickButtonSort()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		UIPopupUnitSort uIPopupUnitSort = UIPopupBase.Push("ui_popup_unit_book_sort") as UIPopupUnitSort;
		uIPopupUnitSort.UNIT_BOOK = true;
		// Snapshot of the four shared settings, taken before the popup can edit them. The callback
		// compares against these values or restores them.
		UnitSortElement prevSortElement = UIPopupUnitSort.SortElementBitMask;
		UnitSortGrade prevSortGrade = UIPopupUnitSort.SortGradeBitMask;
		UnitSortMode prevSortMode = UIPopupUnitSort.SortMode;
		UnitSortBy prevSortBy = UIPopupUnitSort.SortBy;
		uIPopupUnitSort.onPopupMessage = delegate(UIPopupBase popupBase)
		{
			// On cancel, the earlier settings come back and nothing is rebuilt. On confirm, the
			// list is rebuilt only if one of the four settings differs. The popup is popped in
			// every case.
			if (popupBase.popupParam.msg == UIPopupMsg.Cancel)
			{
				UIPopupUnitSort.SortElementBitMask = prevSortElement;
				UIPopupUnitSort.SortGradeBitMask = prevSortGrade;
				UIPopupUnitSort.SortMode = prevSortMode;
				UIPopupUnitSort.SortBy = prevSortBy;
			}
			else if (prevSortMode != UIPopupUnitSort.SortMode || prevSortElement != UIPopupUnitSort.SortElementBitMask || prevSortGrade != UIPopupUnitSort.SortGradeBitMask || prevSortBy != UIPopupUnitSort.SortBy)
			{
				// LoadSortUnitListData must run first, because LoadUnitList lays out SortUnitList.
				LoadSortUnitListData();
				LoadUnitList();
			}
			UIPopupBase.Pop(popupBase);
		};
	}

	/// <summary>
	/// Level and any mode without its own case fall into the default, which uses the "text_level"
	/// text. The No mode shows the literal "No.".
	/// </summary>
	protected virtual void SetSortText()
	{
		string sortName;
		switch (UIPopupUnitSort.SortMode)
		{
		case UnitSortMode.HP:
			sortName = dataManager.GetGameText("text_hp");
			break;
		case UnitSortMode.Attack:
			sortName = dataManager.GetGameText("text_attack");
			break;
		case UnitSortMode.Speed:
			sortName = dataManager.GetGameText("text_speed");
			break;
		case UnitSortMode.Awake:
			sortName = dataManager.GetGameText("text_wakeup");
			break;
		case UnitSortMode.Acquire:
			sortName = dataManager.GetGameText("text_recent");
			break;
		case UnitSortMode.No:
			sortName = "No.";
			break;
		case UnitSortMode.Element:
			sortName = dataManager.GetGameText("text_element");
			break;
		case UnitSortMode.Grade:
			sortName = dataManager.GetGameText("text_grade");
			break;
		case UnitSortMode.Lucky:
			sortName = dataManager.GetGameText("text_lucky");
			break;
		case UnitSortMode.Mutation:
			sortName = dataManager.GetGameText("mutation");
			break;
		case UnitSortMode.Team:
			sortName = dataManager.GetGameText("text_team");
			break;
		case UnitSortMode.Class:
			sortName = dataManager.GetGameText("unit_class");
			break;
		case UnitSortMode.AttackType:
			sortName = dataManager.GetGameText("text_attack_type");
			break;
		default:
			sortName = dataManager.GetGameText("text_level");
			break;
		}
		ui_sort_name.text = sortName;
	}

	protected List<UserCharacter> GetFilterElementList(List<UserCharacter> unitList, UnitSortElement sortElement)
	{
		// A fixed mask value that, like a mask with every ALL bit set, makes the filter return the
		// input list unchanged.
		UnitSortElement unitSortElement = (UnitSortElement)62;
		// When filtering applies, the result is grouped by element in the order Fire, Water, Tree,
		// Light, Dark whatever the input order. A mask with no matching element bit gives an empty
		// list.
		if ((sortElement & UnitSortElement.ALL) != UnitSortElement.ALL && sortElement != unitSortElement)
		{
			List<UserCharacter> list = new List<UserCharacter>();
			if ((sortElement & UnitSortElement.FIRE) == UnitSortElement.FIRE)
			{
				list.AddRange(unitList.Where((UserCharacter a) => a.property == CharacterElement.FIRE));
			}
			if ((sortElement & UnitSortElement.WATER) == UnitSortElement.WATER)
			{
				list.AddRange(unitList.Where((UserCharacter a) => a.property == CharacterElement.WATER));
			}
			if ((sortElement & UnitSortElement.TREE) == UnitSortElement.TREE)
			{
				list.AddRange(unitList.Where((UserCharacter a) => a.property == CharacterElement.TREE));
			}
			if ((sortElement & UnitSortElement.LIGHT) == UnitSortElement.LIGHT)
			{
				list.AddRange(unitList.Where((UserCharacter a) => a.property == CharacterElement.LIGHT));
			}
			if ((sortElement & UnitSortElement.DARK) == UnitSortElement.DARK)
			{
				list.AddRange(unitList.Where((UserCharacter a) => a.property == CharacterElement.DARK));
			}
			return list;
		}
		return unitList;
	}

	protected List<UserCharacter> GetFilterGradeList(List<UserCharacter> unitList, UnitSortGrade sortElement)
	{
		// A fixed mask value that, like one containing every ALL bit, means no grade filter.
		UnitSortGrade unitSortGrade = (UnitSortGrade)30;
		if ((sortElement & UnitSortGrade.ALL) != UnitSortGrade.ALL && sortElement != unitSortGrade)
		{
			List<UserCharacter> list = new List<UserCharacter>();
			// This filter tests grade, while Grade mode sorts and groups by gradeEX.
			if ((sortElement & UnitSortGrade.SSR) == UnitSortGrade.SSR)
			{
				list.AddRange(unitList.Where((UserCharacter a) => a.grade == CharacterGrade.SSR));
			}
			if ((sortElement & UnitSortGrade.SR) == UnitSortGrade.SR)
			{
				list.AddRange(unitList.Where((UserCharacter a) => a.grade == CharacterGrade.SR));
			}
			if ((sortElement & UnitSortGrade.R) == UnitSortGrade.R)
			{
				list.AddRange(unitList.Where((UserCharacter a) => a.grade == CharacterGrade.R));
			}
			if ((sortElement & UnitSortGrade.N) == UnitSortGrade.N)
			{
				list.AddRange(unitList.Where((UserCharacter a) => a.grade == CharacterGrade.N));
			}
			return list;
		}
		return unitList;
	}

	/// <summary>
	/// OrderBy and OrderByDescending are stable sorts, so ties keep the order the filters produced.
	/// Speed mode orders by attackDistance, highest first.
	/// </summary>
	protected List<UserCharacter> GetSortUnitList(List<UserCharacter> unitList, UnitSortMode sortMode)
	{
		if (sortMode == UnitSortMode.Element)
		{
			return unitList.OrderBy((UserCharacter a) => a.property).ToList();
		}
		if (sortMode == UnitSortMode.Grade)
		{
			return unitList.OrderByDescending((UserCharacter a) => a.gradeEX).ToList();
		}
		if (sortMode == UnitSortMode.AttackType)
		{
			return unitList.OrderBy((UserCharacter a) => a.attackType).ToList();
		}
		if (sortMode == UnitSortMode.Attack)
		{
			return unitList.OrderByDescending((UserCharacter a) => a.attack).ToList();
		}
		if (sortMode == UnitSortMode.HP)
		{
			return unitList.OrderByDescending((UserCharacter a) => a.hp).ToList();
		}
		if (sortMode == UnitSortMode.Speed)
		{
			return unitList.OrderByDescending((UserCharacter a) => a.attackDistance).ToList();
		}
		if (sortMode == UnitSortMode.Team)
		{
			return unitList.OrderBy((UserCharacter a) => a.teamId).ToList();
		}
		if (sortMode == UnitSortMode.Class)
		{
			return unitList.OrderBy((UserCharacter a) => a.job).ToList();
		}
		if (sortMode == UnitSortMode.Mutation)
		{
			return unitList.OrderBy((UserCharacter a) => a.mutation_id).ToList();
		}
		// No mode and every mode without its own branch fall back to ascending index.
		return unitList.OrderBy((UserCharacter a) => a.index).ToList();
	}

	/// <summary>
	/// Each step returns either its input or a new list, and the final sort always calls ToList.
	/// AllUnitList is therefore never reordered or shrunk.
	/// </summary>
	protected void LoadSortUnitListData()
	{
		SortUnitList = UnitListData;
		SortUnitList = GetFilterElementList(SortUnitList, UIPopupUnitSort.SortElementBitMask);
		SortUnitList = GetFilterGradeList(SortUnitList, UIPopupUnitSort.SortGradeBitMask);
		SortUnitList = GetSortUnitList(SortUnitList, UIPopupUnitSort.SortMode);
		SetSortText();
	}

	/// <summary>
	/// When the detail popup closes, the grid redraws its cells from the current data.
	/// </summary>
	protected virtual void OnClickUnitSlot(UIUnitSlot item)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		item.showNewIcon = false;
		UIPopupUnitDetail uIPopupUnitDetail = UIPopupBase.Push("ui_popup_unit_detail") as UIPopupUnitDetail;
		uIPopupUnitDetail.SetButtonType(UIPopupButtonType.Ok);
		uIPopupUnitDetail.userCharacter = item.userCharacter;
		uIPopupUnitDetail.onPopupMessage = delegate(UIPopupBase popupBase)
		{
			RefreshUnitList();
			UIPopupBase.Pop(popupBase);
		};
	}

	protected virtual void OnLongClickUnitSlot(UIUnitSlot item)
	{
		OnClickUnitSlot(item);
	}

	/// <summary>
	/// Appends to DivisionUnitList without clearing it, so callers clear it first. With Division
	/// true a null header is added even for an empty list, which is why the grouped callers check
	/// Count first.
	/// </summary>
	private void SetDivisionList(List<UserCharacter> _diviList, bool Division = true)
	{
		if (Division)
		{
			DivisionUnitList.Add(null);
		}
		// Rows are rounded up: 9 units give 9/4 = 2 with remainder 1, so 3 rows holding units 0-3,
		// 4-7 and 8.
		int rowCount = _diviList.Count / 4;
		if (_diviList.Count % 4 > 0)
		{
			rowCount++;
		}
		for (int i = 0; i < rowCount; i++)
		{
			List<UserCharacter> row = new List<UserCharacter>();
			int unitIndex = 4 * i;
			// Stops at the end of the list, so only the last row can hold fewer than 4 units.
			while (unitIndex < 4 * i + 4)
			{
				if (_diviList.Count > unitIndex)
				{
					row.Add(_diviList[unitIndex]);
					unitIndex++;
					continue;
				}
				break;
			}
			DivisionUnitList.Add(row);
		}
	}
}
