/*
 * Lets the player choose a unit for one slot of the current out-cell squad. UIOutCellTeam opens it
 * and copies in the slot index, the last team index, the edit flag and the scroll offset. Tapping
 * a unit fills an empty slot at once, or replaces the slot's occupant after a comparison popup. A
 * unit already in the squad trades places instead. Each accepted change sets IsModifyTeam and
 * returns to the squad screen, handing these values back so the server save is decided there.
 */
using FenvaVik;
using UnityEngine;
using SimpleJSON;

public class UIOutCellListTeamSet : UIUnitList
{
	OutCellTeam currentOutCellTeam;
	/// <summary>
	/// Occupant of the slot being edited, or null when that slot is empty; it is looked up from the
	/// current squad whenever SelectTeamPosition is set.
	/// </summary>
	UserCharacter selectUnit;
	[SerializeField]
	int selectTeamPosition;

	DataManager dataManager = null;

	public int SelectTeamPosition
	{
		get { return selectTeamPosition; }
		set
		{
			selectTeamPosition = value;
			if (currentOutCellTeam != null)
			{
				currentOutCellTeam = dataManager.GetCurrentOutCellTeam();	
			}
			selectUnit = currentOutCellTeam.GetUserCharacter(selectTeamPosition);
		}
	}

	public int LastTeamIndex { get; set; }

	public bool IsModifyTeam { get; set; }

	public float SavePosition { get; set; }

	protected override void OnAwake()
	{
		dataManager = Singleton<DataManager>.Instance;
		currentOutCellTeam = dataManager.GetCurrentOutCellTeam();
	}

	protected override void OnStart()
	{
		UIGlobalNavigation.Instance.ShowGNBTitleKey("title_unit_select", GNBTitleType.SubTitle, btn_sort, new Vector3(-90, 0), -1);
	}

	public override void OnGNBLayerChange(System.Action<bool> onComplete)
	{
		// Saves to the server only when the shown squad changed or a slot was edited. On a failed
		// save the flags are kept, so the squad screen can save again later.
		if (LastTeamIndex != dataManager.currentOutCellTeam || IsModifyTeam)
		{
			ApplyApiTeamSetting(is_success =>
			{
				if (is_success)
				{
					IsModifyTeam = false;
					LastTeamIndex = dataManager.currentOutCellTeam;
				}
				onComplete(is_success);
			});
			return;
		}

		onComplete(true);
		return;
	}

	/// <summary>
	/// Hands the save flags and the current scroll offset to the squad layer, so its own save check
	/// sees edits made here and reopening this list can restore the scroll.
	/// </summary>
	public override UIGNBLayer OnGNBLayerBack()
	{
		UIOutCellTeam team = (UIOutCellTeam)UIGlobalNavigation.Instance.GNBLayerBack(GNBLayerMode.OutCell_Team);
		if (team != null)
		{
			team.LastTeamIndex = LastTeamIndex;
			team.IsModifyTeam = IsModifyTeam;
			team.SavePosition = GetScrollPosition();
		}
		return team;
	}

	/// <summary>
	/// Posts every out-cell team to the server. On an API error the error popup is shown, and false
	/// is reported only once that popup closes; otherwise the result's success flag is passed on. A
	/// null callback is allowed.
	/// </summary>
	void ApplyApiTeamSetting(System.Action<bool> onSuccess)
	{
		ApiManager apiManager = Singleton<ApiManager>.Instance;
		apiManager.ShowProgress = true;
		StartCoroutine(apiManager.ApiOutCellTeamSettingAll((ApiHttpResult result) =>
		{
			apiManager.ShowProgress = false;
			if (result.isApiError)
			{
				apiManager.ShowApiErrorPopup(result, popupBase =>
				{
					if (onSuccess != null)
						onSuccess(false);
				});
				return;
			}
			if (onSuccess != null)
				onSuccess(result.isSuccess);
		}));
	}

	protected override void LoadUnitList()
	{
		// 기존 인스턴스  클리어..
		MaterialUnitRemove();

		base.LoadUnitList();

		// Zero counts as no saved offset, so a list left scrolled exactly at offset 0 is not
		// restored.
		if (SavePosition != 0.0f)
		{
			SetScrollPosition(SavePosition);
		}
	}

	protected override GameObject OnMakeReuseCellUnitSlot(GameObject reuseCell, int index)
	{
		UIUnitSlot slot = GetUnitSlot(reuseCell);
		slot.onClick = OnClickUnitItem;
		slot.onLongClick = OnLongClickUnitSlot;
		slot.sortInfoType = UIPopupUnitSort.SortMode;
		slot.SetUserCharacter(UnitListData[index], true);
		// Units barred from battle and the slot's current occupant can't be picked; every other
		// unit is tappable.
		if (slot.userCharacter.IsLimitType(CharacterLimitType.NO_BATTLE))
		{
			slot.isActived = false;
		}
		else if (slot.userCharacter == selectUnit)
		{
			slot.isActived = false;
		}
		else
		{
			slot.isActived = true;
		}
		// Marks units already placed somewhere in this squad.
		slot.showTeamMember = slot.userCharacter.IsOutCellTeamIndex(currentOutCellTeam.TeamIndex);
		slot.showUnLockIcon = slot.userCharacter.UserUnit.ishold;
		return slot.gameObject;
	}

	void OnClickUnitItem(UIUnitSlot item)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);

		if (item.userCharacter == selectUnit)
			return;

		// When the squad's own check rejects this unit for the target slot, a notice is shown and
		// nothing changes.
		if (currentOutCellTeam.CheckSameUnit(selectTeamPosition, item.userCharacter))
		{
			UIPopupBase ok_popup = UIPopupBase.Push("ui_popup_common_ok");
			ok_popup.PopupTextKey = "text_same_unit";
			ok_popup.onPopupMessage = popupBase => UIPopupBase.Pop(popupBase);
		}
		else if (selectUnit == null)
		{
			IsModifyTeam = true;

			// A unit already in the squad moves into the chosen slot, and its old slot receives
			// selectUnit, which is null here, so that slot is left empty. Example: slot 2 is empty
			// and the unit in slot 0 is tapped, so slot 2 now holds it and slot 0 is empty.
			if (item.userCharacter.IsOutCellTeamIndex(currentOutCellTeam.TeamIndex))
			{
				int outCellTeamPosition = currentOutCellTeam.GetTeamPosition(item.userCharacter);
				currentOutCellTeam.SetUserCharacter(selectTeamPosition, null);
				currentOutCellTeam.SetUserCharacter(outCellTeamPosition, selectUnit);
			
				currentOutCellTeam.SetUserCharacter(selectTeamPosition, item.userCharacter);
			}
			else
			{
				currentOutCellTeam.SetUserCharacter(selectTeamPosition, item.userCharacter);
			}

			OnGNBLayerBack();
		}
		else
		{
			// For an occupied slot the change waits for the comparison popup; only Ok applies it,
			// and the popup is closed either way.
			UIPopupUnitCompare comparePopup = (UIPopupUnitCompare)UIPopupBase.Push("ui_popup_unit_compare");
			comparePopup.SetUnitInfo(selectUnit, item.userCharacter);
			comparePopup.onPopupMessage = popupBase =>
			{
				if ((int)popupBase.popupParam.msg == (int)UIPopupMsg.Ok)
				{
					IsModifyTeam = true;

					// Same move as the empty-slot case, but the old slot now receives the replaced
					// occupant, so the two squad members trade slots.
					if (item.userCharacter.IsOutCellTeamIndex(currentOutCellTeam.TeamIndex))
					{
						int outCellTeamPosition = currentOutCellTeam.GetTeamPosition(item.userCharacter);
						currentOutCellTeam.SetUserCharacter(selectTeamPosition, null);
						currentOutCellTeam.SetUserCharacter(outCellTeamPosition, selectUnit);
			
						currentOutCellTeam.SetUserCharacter(selectTeamPosition, item.userCharacter);
					}
					else
					{
						currentOutCellTeam.SetUserCharacter(selectTeamPosition, item.userCharacter);
					}

					OnGNBLayerBack();
				}
				UIPopupBase.Pop(popupBase);
			};
		}
	}
}
