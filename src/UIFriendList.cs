/*
 * Shows the player's friend list in a reusable scrolling grid, one cell per friend with their lead
 * unit, level, nickname, friend-point bar, favorite mark and time since last login. Awake finds
 * the labels and the grid, and Start then calls LoadSortUnitListData. That method fetches the
 * friends from DataManager, filters them by element and by grade, sorts them, updates the labels
 * and rebuilds the grid. Filtering and sorting read the static settings on UIPopupUnitSort, which
 * other screens share. The sort popup and the friend detail popup both call LoadSortUnitListData
 * again when they close with a change or with OK.
 */
using System;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class UIFriendList : UIGNBLayer
{
	// Transform
	private Transform trans;
	// Friend List
	private List<ApiUserFriend> userFriendList;
	// Unit grid
	private UIGridReuse contents;
	// Reuse cell game object
	private GameObject friendItem;

	// Friend amount
	private UILabel friendcount;

	// Unit sort text
    private UILabel sortText;

	// Sort button
    private Transform btn_sort;

    /// <summary>
    /// Grid scroll progress saved before a reload triggered by the friend detail popup. Zero means
    /// the list opens at the top. Nothing here resets it, so every later reload, including one
    /// after a sort change, restores the same position.
    /// </summary>
    private float save_position;

    private void Awake()
    {
        // SortMode is static and shared, so a Mutation, Team or Acquire mode left over from
        // another screen becomes Level before this list first loads.
        switch (UIPopupUnitSort.SortMode)
        {
            case UnitSortMode.Mutation:
                UIPopupUnitSort.SortMode = UnitSortMode.Level;
                break;
            case UnitSortMode.Team:
                UIPopupUnitSort.SortMode = UnitSortMode.Level;
                break;
            case UnitSortMode.Acquire:
                UIPopupUnitSort.SortMode = UnitSortMode.Level;
                break;
        }

		// Transform
        trans = transform;
		// Unit grid
		contents = trans.FindChild("ui_list/ui_scroll/contents").GetComponent<UIGridReuse>();
		// Load reuse cell game object
		friendItem = ResourceHelper.LoadPrefab("prefabs/GNBUnit/friendItem");

		// Friend max amount
		UILabel amount_max = trans.FindChild("ui_bottom/ui_unit_amount/amount_max").GetComponent<UILabel>();
		// N0 adds group separators, for example 1500 becomes "/1,500" (the exact separator depends
		// on culture).
		amount_max.text = string.Format("/{0:N0}", Singleton<AppManager>.Instance.userInfo.friend_count_max);
		// Friend amount
		friendcount = trans.FindChild("ui_bottom/ui_unit_amount/amount").GetComponent<UILabel>();

		// Sort button
		btn_sort = trans.FindChild("btn_sort");
		// The button gets its click handler here but is hidden at the end of Awake; Start then
		// passes it to the global navigation title.
		FGEventListener.Get(btn_sort.gameObject).onClick = OnClickButtonSort;

		// Unit sort text
		sortText = btn_sort.FindChild("name").GetComponent<UILabel>();
		// Hide sort button
		btn_sort.gameObject.SetActive(false);
    }

	/// <summary>
	/// Plays the button-touch effect at full volume.
	/// </summary>
	void ClickSound()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);
	}

    private void Start()
    {
		// Loading happens in Start rather than Awake, so the labels and grid found in Awake are
		// already set up when the first reload runs.
		UIGlobalNavigation.Instance.ShowGNBTitleKey("friend_list", GNBTitleType.SubTitle, btn_sort, new Vector3(-90, 0), -1);
        LoadSortUnitListData();
    }

    /// <summary>
    /// Cell factory that UIGridReuse calls for each visible index. A null reuseCell means a new
    /// cell must be built; otherwise an existing cell is rebound to another friend. Only the
    /// one-time setup sits inside the null branch, so every field shown below has to be assigned on
    /// every call, or values from the cell's previous friend would remain.
    /// </summary>
    private GameObject OnMakeReuseCellUnitSlot(GameObject reuseCell, int index)
    {
        if (reuseCell == null)
        {
			// Clone the cell game object
			reuseCell = UnityEngine.Object.Instantiate(friendItem);

			// Nests the unit slot prefab under a container of the same name, which is why the
			// lookups later use the path "ui_unit_slot/ui_unit_slot".
			GameObject unitSlot = NGUITools.AddChild(reuseCell.transform.FindChild("ui_unit_slot").gameObject, ResourceHelper.LoadPrefab("prefabs/Unit/ui_unit_slot"));
            unitSlot.name = "ui_unit_slot";
			// Add Press Event
            UIEventListener.Get(reuseCell).onClick = OnClickFriendSlot;

			// Allow drag scrolling
			unitSlot.AddComponent<UIDragScrollView>();
        }

		// friend rate
		UISlider friendpoint = reuseCell.transform.FindChild("friendpoint").GetComponent<UISlider>();
		// rspoint is divided by 100 to fit the 0–1 slider range, so an rspoint of 50 sets the bar
		// to 0.5.
		friendpoint.value = userFriendList[index].rspoint / 100f;

        GameObject favorite = reuseCell.transform.FindChild("ui_favorites").gameObject;
        // The mark is set active or inactive on every bind, so a reused cell never keeps the
        // favorite mark of an earlier friend.
        favorite.SetActive(Singleton<DataManager>.Instance.GetNewFriendData(userFriendList[index].friend_oid).MyFavorites);

		// level
		UILabel level = reuseCell.transform.FindChild("rank").GetComponent<UILabel>();
        level.text = string.Format("{0}", userFriendList[index].user_level.ToString());

		// nickname
		UILabel nickname = reuseCell.transform.FindChild("nickname").GetComponent<UILabel>();
		nickname.text = userFriendList[index].nickname;

        // Last login
        UILabel lastLogin = reuseCell.transform.FindChild("login_time").GetComponent<UILabel>();
        // Elapsed time since last login is shown in its largest whole unit, using NGUI color tags
        // for the number and the unit text. For 2 days 5 hours it shows 2 days. For 0 days 3 hours
        // it shows 3 hours. For anything under an hour it shows minutes.
        TimeSpan time = Singleton<TimeManager>.Instance.Now - userFriendList[index].last_login_time;
        if (time.Days > 0)
        {
            lastLogin.text = string.Format("[2B97F2]{0}[-][CDD3D9]{1}[-]", time.Days, Singleton<DataManager>.Instance.GetGameText("text_day"));
        }
        else if (time.Hours > 0)
        {
            lastLogin.text = string.Format("[2B97F2]{0}[-][CDD3D9]{1}[-]", time.Hours, Singleton<DataManager>.Instance.GetGameText("text_hour"));
        }
        else
        {
            // Mathf.Clamp with min 1 and max time.Minutes puts a floor of 1 on the minutes: 0
            // minutes shows as 1, and 30 stays 30. A negative span, meaning a login time ahead of
            // Now, also falls through to this branch and shows 1.
            lastLogin.text = string.Format("[2B97F2]{0}[-][CDD3D9]{1}[-]", Mathf.Clamp(time.Minutes, 1, time.Minutes), Singleton<DataManager>.Instance.GetGameText("text_minute"));
        }

		// Get unit slot
		UIUnitSlot unitSlot1 = reuseCell.transform.FindChild("ui_unit_slot/ui_unit_slot").GetComponent<UIUnitSlot>();
        // The slot shows the stat that matches the current sort mode, so the value being sorted on
        // is visible.
        unitSlot1.sortInfoType = UIPopupUnitSort.SortMode;
        // The "new" icon comes from DataManager's new-friend dictionary for this friend's oid.
        unitSlot1.showNewIcon = Singleton<DataManager>.Instance.IsNewFriendDicData(userFriendList[index].friend_oid);

        // Writes the friend's oid into the unit's user_oid on the shared list item.
        // OnClickFriendSlot later reads that oid back from the slot to mark the friend as read.
        userFriendList[index].userCharacter.UserUnit.user_oid = userFriendList[index].friend_oid;
        unitSlot1.SetUserCharacter(userFriendList[index].userCharacter, true);
        // A long press opens the unit detail; a normal click reaches OnClickFriendSlot through the
        // cell's listener set at creation.
        unitSlot1.onLongClick = OnClickUnitDetail;

        return reuseCell;
    }

    /// <summary>
	/// 【Click】Pressed detailed information
    /// </summary>
    private void OnClickUnitDetail(UIUnitSlot item)
    {
		// Player action sound
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);

		// refer to unit details
        item.ShowUnitDetail(false);
    }

	/// <summary>
	/// 【Click】Pressed friend slot
	/// </summary>
	private void OnClickFriendSlot(GameObject go)
	{
		// Player action sound
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);

		// Get unit slot
		UIUnitSlot unitSlot = go.transform.FindChild("ui_unit_slot/ui_unit_slot").GetComponent<UIUnitSlot>();
		// Whether the slot has a unit
		if (unitSlot.userCharacter != null)
		{
            // Clears the icon on this slot right away and records the read in DataManager, so the
            // next bind reads the updated state from there.
            if (unitSlot.showNewIcon)
            {
                // Clear new flag
                unitSlot.showNewIcon = false;

                // Write to new friend data
                Singleton<DataManager>.Instance.ReadNewFriendData(unitSlot.userCharacter.UserUnit.user_oid);
            }

			// Open the friend unit detail popup
			UIPopupUnitDetail popup = UIPopupBase.Push("ui_popup_unit_detail_friend") as UIPopupUnitDetail;
			// Set the OK button
			popup.SetButtonType(UIPopupButtonType.Ok);
			// Set unit information
			popup.userCharacter = unitSlot.userCharacter;
			// On OK, saves the scroll progress and rebuilds the whole list so it reflects current
			// DataManager data without jumping back to the top. Any other message only closes the
			// popup.
			popup.onPopupMessage = delegate(UIPopupBase popupBase) {
                if (popupBase.popupParam.msg == UIPopupMsg.Ok)
                {
                    save_position = contents.GetProgress();
                    // Reload the friend list
                    LoadSortUnitListData();
                }
				// Close the popup
				UIPopupBase.Pop(popupBase);
			};
		}
	}

	/// <summary>
	/// 【Click】Pressed sort button
	/// </summary>
	void OnClickButtonSort()
	{
		// Player action sound
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);

		// Open the unit sort popup
		UIPopupUnitSort popup = UIPopupBase.Push("ui_popup_unit_friend_sort") as UIPopupUnitSort;

		// Record the previous state
		UnitSortElement prevSortElement = UIPopupUnitSort.SortElementBitMask;
		// The popup changes the static sort settings directly, so all four values are captured
		// first; a Cancel can then restore them exactly.
		UnitSortGrade prevSortGrade = UIPopupUnitSort.SortGradeBitMask;
		UnitSortMode prevSortMode = UIPopupUnitSort.SortMode;
        UnitSortBy prevSortBy = UIPopupUnitSort.SortBy;
        popup.onPopupMessage = delegate(UIPopupBase popupBase)
        {
            // Cancel puts back every captured value, undoing any edits made in the popup.
            if (popupBase.popupParam.msg == UIPopupMsg.Cancel)
            {
	            UIPopupUnitSort.SortElementBitMask = prevSortElement;
	            UIPopupUnitSort.SortGradeBitMask = prevSortGrade;
	            UIPopupUnitSort.SortMode = prevSortMode;
	            UIPopupUnitSort.SortBy = prevSortBy;
            }
            else if (prevSortMode != UIPopupUnitSort.SortMode || prevSortElement != UIPopupUnitSort.SortElementBitMask || prevSortGrade != UIPopupUnitSort.SortGradeBitMask || prevSortBy != UIPopupUnitSort.SortBy)
            {
                // The list is reloaded only when at least one of the four settings differs from
                // the captured values, which avoids an unneeded grid rebuild.
                LoadSortUnitListData();
            }
			// The popup is popped on every path, including Cancel and an unchanged OK.
			UIPopupBase.Pop(popupBase);
		};
	}

	/// <summary>
	/// [Reading] Load the sorted friend list
	/// </summary>
	protected void LoadSortUnitListData()
	{
		// Fetches the list fresh on every reload. If it is null, filtering is skipped, the count
		// shows 0 and LoadFriendList clears the grid.
		userFriendList = Singleton<DataManager>.Instance.GetUserFriendList();
		if (userFriendList != null)
		{
			// The order matters: both filters narrow the list first, then the sort runs on what
			// remains. LoadFriendList moves favorites to the front afterwards.
			userFriendList = GetFilterElementList(userFriendList, UIPopupUnitSort.SortElementBitMask);		// Filter by element
			userFriendList = GetFilterGradeList(userFriendList, UIPopupUnitSort.SortGradeBitMask);			// Filter by rarity
			userFriendList = GetSortUnitList(userFriendList, UIPopupUnitSort.SortMode);						// Sort by sort condition
		}

		// Setting unit sorting text
		SetSortText();

		// Friend amount
		SetFriendAmount();

		// Reading the unit list of friends
		LoadFriendList();
	}

	/// <summary>
	/// [Reading] Reading the unit list of friends
	/// </summary>
	private void LoadFriendList()
	{
		if (userFriendList != null)
		{
            for (int i = 0; i < userFriendList.Count; i++)
            {
                // Copies each friend's favorite flag from DataManager onto the item, so the
                // ordering below uses current data.
                userFriendList[i].favorite = Singleton<DataManager>.Instance.GetNewFriendData(userFriendList[i].friend_oid).MyFavorites;
            }

            // Ordering descending by a bool puts true before false. LINQ ordering is stable, so
            // within the favorite and non-favorite groups the earlier sort order is kept. For
            // example, levels [30, 50*, 40, 10*] (where * marks a favorite) sorted descending
            // become [50*, 10*, 30, 40].
            userFriendList = userFriendList.OrderByDescending(a => a.favorite == true).ToList();

			// paging data Set
			contents.InitGrid(userFriendList.Count, OnMakeReuseCellUnitSlot);
		    // Zero is the "no saved position" value, so a fresh screen starts at the top.
		    if (save_position != 0)
		    {
                contents.SetProgress(save_position);
		    }
		}
		else
		{
			// Clear the grid
			contents.ClearGrid();
		}
	}

	/// <summary>
	/// [Set] Amount of friends set
	/// </summary>
	private void SetFriendAmount()
	{
		// Shows the count after filtering, not the total number of friends; a null list shows 0.
		friendcount.text = string.Format("{0:N0}", userFriendList == null ? 0 : userFriendList.Count);
	}

	/// <summary>
	/// Filtered by elements
	/// </summary>
	protected List<ApiUserFriend> GetFilterElementList(List<ApiUserFriend> friendList, UnitSortElement sortElement)
	{
		// Filtering is skipped when the ALL bit is set or when exactly all five element flags are
		// set. Otherwise only friends whose unit has a selected element are kept. With a mask of
		// zero, nothing matches and the list comes back empty.
		UnitSortElement CHECK = UnitSortElement.FIRE | UnitSortElement.WATER | UnitSortElement.TREE | UnitSortElement.LIGHT | UnitSortElement.DARK;
		if((sortElement & UnitSortElement.ALL) != UnitSortElement.ALL && sortElement != CHECK)
		{
			List<ApiUserFriend> filterElementList = new List<ApiUserFriend>();
			// The result is built one element at a time, in the order FIRE, WATER, TREE, LIGHT,
			// DARK. For example, FIRE|DARK gives all fire friends followed by all dark friends;
			// the later sort then reorders them.
			if((sortElement & UnitSortElement.FIRE) == UnitSortElement.FIRE) filterElementList.AddRange(friendList.Where(a => (a.userCharacter.property == CharacterElement.FIRE)));
			if((sortElement & UnitSortElement.WATER) == UnitSortElement.WATER) filterElementList.AddRange(friendList.Where(a => (a.userCharacter.property == CharacterElement.WATER)));
			if((sortElement & UnitSortElement.TREE) == UnitSortElement.TREE) filterElementList.AddRange(friendList.Where(a => (a.userCharacter.property == CharacterElement.TREE)));
			if((sortElement & UnitSortElement.LIGHT) == UnitSortElement.LIGHT) filterElementList.AddRange(friendList.Where(a => (a.userCharacter.property == CharacterElement.LIGHT)));
			if((sortElement & UnitSortElement.DARK) == UnitSortElement.DARK) filterElementList.AddRange(friendList.Where(a => (a.userCharacter.property == CharacterElement.DARK)));
			return filterElementList;
		}
    	return friendList;
	}

    /// <summary>
	/// Filter by rarity
	/// </summary>
    protected List<ApiUserFriend> GetFilterGradeList(List<ApiUserFriend> friendList, UnitSortGrade sortElement)
    {
        // Follows the same rule as the element filter: ALL, or exactly N|R|SR|SSR, keeps the whole
        // list. Otherwise the kept grades are appended in the order N, R, SR, SSR, and an empty
        // mask gives an empty list.
        UnitSortGrade CHECK = UnitSortGrade.N | UnitSortGrade.R | UnitSortGrade.SR | UnitSortGrade.SSR;
        if ((sortElement & UnitSortGrade.ALL) != UnitSortGrade.ALL && sortElement != CHECK)
        {
            List<ApiUserFriend> filterList = new List<ApiUserFriend>();
            if ((sortElement & UnitSortGrade.N) == UnitSortGrade.N) filterList.AddRange(friendList.Where(a => (a.userCharacter.grade == CharacterGrade.N)));
            if ((sortElement & UnitSortGrade.R) == UnitSortGrade.R) filterList.AddRange(friendList.Where(a => (a.userCharacter.grade == CharacterGrade.R)));
            if ((sortElement & UnitSortGrade.SR) == UnitSortGrade.SR) filterList.AddRange(friendList.Where(a => (a.userCharacter.grade == CharacterGrade.SR)));
            if ((sortElement & UnitSortGrade.SSR) == UnitSortGrade.SSR) filterList.AddRange(friendList.Where(a => (a.userCharacter.grade == CharacterGrade.SSR)));
            return filterList;
        }
        return friendList;
    }

    /// <summary>
    /// Sort the friend list
    /// </summary>
	protected List<ApiUserFriend> GetSortUnitList(List<ApiUserFriend> friendList, UnitSortMode sortMode)
    {
        // The shared SortBy setting chooses ascending (OrderBy) or descending for the same key.
        // Speed sorts on attackDistance, Acquire on uid, and Login on the friend's last login time
        // rather than a unit field. Ties keep their filtered order.
        if (UIPopupUnitSort.SortBy == UnitSortBy.OrderBy)
        {
            if (sortMode == UnitSortMode.Element) return friendList.OrderBy(a => (a.userCharacter.property)).ToList();
            else if (sortMode == UnitSortMode.Grade) return friendList.OrderBy(a => (a.userCharacter.gradeEX)).ToList();
            else if (sortMode == UnitSortMode.AttackType) return friendList.OrderBy(a => (a.userCharacter.attackType)).ToList();
            else if (sortMode == UnitSortMode.HP) return friendList.OrderBy(a => (a.userCharacter.hp)).ToList();
            else if (sortMode == UnitSortMode.Attack) return friendList.OrderBy(a => (a.userCharacter.attack)).ToList();
            else if (sortMode == UnitSortMode.Speed) return friendList.OrderBy(a => (a.userCharacter.attackDistance)).ToList();
            else if (sortMode == UnitSortMode.Class) return friendList.OrderBy(a => (a.userCharacter.job)).ToList();
            else if (sortMode == UnitSortMode.No) return friendList.OrderBy(a => (a.userCharacter.index)).ToList();
            else if (sortMode == UnitSortMode.Lucky) return friendList.OrderBy(a => (a.userCharacter.luck_point)).ToList();
            else if (sortMode == UnitSortMode.Acquire) return friendList.OrderBy(a => (a.userCharacter.uid)).ToList();
            else if (sortMode == UnitSortMode.Login) return friendList.OrderBy(a => (a.last_login_time)).ToList();
            // Any mode not handled above, such as Level, Awake, Mutation or Team, sorts by unit
            // level.
            return friendList.OrderBy(a => (a.userCharacter.level)).ToList();
        }
        else
        {
            // Sort by elements
            if (sortMode == UnitSortMode.Element) return friendList.OrderByDescending(a => (a.userCharacter.property)).ToList();
            // Sort by rarity
            else if (sortMode == UnitSortMode.Grade) return friendList.OrderByDescending(a => (a.userCharacter.gradeEX)).ToList();
            // Sort by attack type
            else if (sortMode == UnitSortMode.AttackType) return friendList.OrderByDescending(a => (a.userCharacter.attackType)).ToList();
            // Sort by HP
            else if (sortMode == UnitSortMode.HP) return friendList.OrderByDescending(a => (a.userCharacter.hp)).ToList();
            // Order by attack
            else if (sortMode == UnitSortMode.Attack) return friendList.OrderByDescending(a => (a.userCharacter.attack)).ToList();
            // sort by speed
            else if (sortMode == UnitSortMode.Speed) return friendList.OrderByDescending(a => (a.userCharacter.attackDistance)).ToList();
            // sort by class
            else if (sortMode == UnitSortMode.Class) return friendList.OrderByDescending(a => (a.userCharacter.job)).ToList();
            // Order by numbering
            else if (sortMode == UnitSortMode.No) return friendList.OrderByDescending(a => (a.userCharacter.index)).ToList();
            // Order by lucky
            else if (sortMode == UnitSortMode.Lucky) return friendList.OrderByDescending(a => (a.userCharacter.luck_point)).ToList();
            // Order by most recent
            else if (sortMode == UnitSortMode.Acquire) return friendList.OrderByDescending(a => (a.userCharacter.uid)).ToList();
            // Sorting by last login
            else if (sortMode == UnitSortMode.Login) return friendList.OrderByDescending(a => (a.last_login_time)).ToList();
            // Sort by level
            return friendList.OrderByDescending(a => (a.userCharacter.level)).ToList();
        }
    }

	/// <summary>
	/// unit sorting text setting
	/// </summary>
	protected virtual void SetSortText()
	{
		string text;
		DataManager dataMng = Singleton<DataManager>.Instance;

		// Maps the current sort mode to the button caption. No uses the literal "No." instead of a
		// game-text key. Any mode not listed, including Level, shows the level text.
		switch (UIPopupUnitSort.SortMode)
		{
		case UnitSortMode.HP:
			text = dataMng.GetGameText("text_hp");
			break;
		case UnitSortMode.Attack:
			text = dataMng.GetGameText("text_attack");
			break;
		case UnitSortMode.Speed:
			text = dataMng.GetGameText("text_speed");
			break;
		case UnitSortMode.Awake:
			text = dataMng.GetGameText("text_wakeup");
			break;
		case UnitSortMode.Acquire:
			text = dataMng.GetGameText("text_recent");
			break;
		case UnitSortMode.No:
			text = "No.";
			break;
		case UnitSortMode.Element:
			text = dataMng.GetGameText("text_element");
			break;
		case UnitSortMode.Grade:
			text = dataMng.GetGameText("text_grade");
			break;
		case UnitSortMode.Lucky:
			text = dataMng.GetGameText("text_lucky");
			break;
		case UnitSortMode.Mutation:
			text = dataMng.GetGameText("text_mutation");
			break;
		case UnitSortMode.Team:
			text = dataMng.GetGameText("text_team");
			break;
        case UnitSortMode.Class:
            text = dataMng.GetGameText("unit_class");
            break;
        case UnitSortMode.AttackType:
            text = dataMng.GetGameText("text_attack_type");
            break;
        case UnitSortMode.Login:
            text = dataMng.GetGameText("text_last_played");
            break;
		default:
			text = dataMng.GetGameText("text_level");
			break;
		}
		// Sets the caption on the sort button, which stays hidden from Awake onward unless the
		// navigation title shows it.
		sortText.text = text;
	}
}
