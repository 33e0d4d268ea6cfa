/*
 * Lets the player pick a unit for one position of the current battle team. SelectTeamPosition
 * picks the position and caches the unit already there, which the list then shows as inactive.
 * Picking a unit writes it into the team, directly when the position is empty and after a
 * comparison popup otherwise. It then sets IsModifyTeam and steps back to the team layer that
 * opened this one, handing over LastTeamIndex, IsModifyTeam and the scroll position.
 * OnGNBLayerChange sends the whole team setting to the server only when the team index changed or
 * the team was modified.
 */
using System;
using UnityEngine;

public class UIUnitListTeamSet : UIUnitList
{
    private BattleTeam currentBattleTeam = null;

    private UserCharacter selectUnit = null;

    [SerializeField]
    private int selectTeamPosition = 0;

    /// <summary>
    /// The setter reads selectUnit from currentBattleTeam, so currentBattleTeam has to be set
    /// already; OnAwake assigns it.
    /// </summary>
    public int SelectTeamPosition
    {
        get
        {
            return selectTeamPosition;
        }
        set
        {
            selectTeamPosition = value;

            if (currentBattleTeam != null)
            {
                currentBattleTeam = dataManager.GetCurrentBattleTeam();
            }

            selectUnit = currentBattleTeam.GetUserCharacter(selectTeamPosition);
        }
    }

	/// <summary>
	/// Team index at the last sync; OnGNBLayerChange compares it with DataManager's current team to
	/// decide whether to save.
	/// </summary>
	public int LastTeamIndex {
		get;
		set;
	}

	public bool IsModifyTeam {
		get;
		set;
	}

	public float SavePosition {
		get;
		set;
	}

    private DataManager dataManager;

    #region MONO
    protected override void OnAwake()
    {
        dataManager = Singleton<DataManager>.Instance;
        currentBattleTeam = dataManager.GetCurrentBattleTeam();
    }

    protected override void OnStart()
    {
        UIGlobalNavigation.Instance.ShowGNBTitleKey("title_unit_select", GNBTitleType.SubTitle, btn_sort, new Vector3(-90, 0));
    }

    /// <summary>
    /// When nothing changed, it completes with true and makes no call. A successful save resets
    /// both markers so leaving again sends nothing; on failure they stay set and onComplete gets
    /// false.
    /// </summary>
    public override void OnGNBLayerChange(Action<bool> onComplete)
    {
        if (LastTeamIndex != dataManager.currentBattleTeam || IsModifyTeam)
        {
            ApplyApiTeamSetting((bool is_success) => {
                if (is_success)
                {
                    IsModifyTeam = false;
                    LastTeamIndex = dataManager.currentBattleTeam;
                }
                onComplete(is_success);
            });
        }
        else
        {
            onComplete(true);
        }
    }

    public override UIGNBLayer OnGNBLayerBack()
    {
        // Each select mode returns to its paired team layer and copies this layer's state into it;
        // any other mode uses the base behaviour. The casts are direct, so the back layer must be
        // of the matching type.
        if (gnbLayerMode == GNBLayerMode.Unit_Select)
        {
			UIUnitTeam layer = (UIUnitTeam)UIGlobalNavigation.Instance.GNBLayerBack(GNBLayerMode.Unit_Team);
			if (layer != null)
			{
				layer.LastTeamIndex = this.LastTeamIndex;
				layer.IsModifyTeam = this.IsModifyTeam;
				layer.SavePosition = this.GetScrollPosition();
			}
			return layer;
        }
        else if (gnbLayerMode == GNBLayerMode.Quest_TeamSelect)
        {
			UIQuestTeam layer = (UIQuestTeam)UIGlobalNavigation.Instance.GNBLayerBack(GNBLayerMode.Quest_Team);
			if (layer != null)
			{
				layer.LastTeamIndex = this.LastTeamIndex;
				layer.IsModifyTeam = this.IsModifyTeam;
				layer.SavePosition = this.GetScrollPosition();
			}
			return layer;
        }
		else if (gnbLayerMode == GNBLayerMode.Multi_TeamUnitSelect)
		{
			UIMultiSelectTeam layer = (UIMultiSelectTeam)UIGlobalNavigation.Instance.GNBLayerBack(GNBLayerMode.Multi_SelectTeam);
			if (layer != null)
			{
				layer.LastTeamIndex = this.LastTeamIndex;
				layer.IsModifyTeam = this.IsModifyTeam;
				layer.SavePosition = this.GetScrollPosition();
			}
			return layer;
		}
		else if (gnbLayerMode == GNBLayerMode.Battle_TeamUnitSelect)
		{
			UIBattleSelectTeam layer = (UIBattleSelectTeam)UIGlobalNavigation.Instance.GNBLayerBack(GNBLayerMode.Battle_SelectTeam);
			if (layer != null)
			{
				layer.LastTeamIndex = this.LastTeamIndex;
				layer.IsModifyTeam = this.IsModifyTeam;
				layer.SavePosition = this.GetScrollPosition();
			}
			return layer;
		}
		else
        {
            return base.OnGNBLayerBack();
        }
    }
    #endregion

    /// <summary>
    /// The progress indicator is hidden first in every case. After an API error, onSuccess gets
    /// false only once the error popup closes; otherwise it gets result.isSuccess.
    /// </summary>
    private void ApplyApiTeamSetting(Action<bool> onSuccess)
    {
        ApiManager api_manager = Singleton<ApiManager>.Instance;
        api_manager.ShowProgress = true;
        StartCoroutine(api_manager.ApiTeamSettingAll((ApiHttpResult result) =>
        {
            api_manager.ShowProgress = false;

            if (result.isApiError)
            {
                var popup_msg = new PopupMessage((UIPopupBase popupBase) =>
                {
                    if (onSuccess != null)
                    {
                        onSuccess(false);
                    }
                });
                api_manager.ShowApiErrorPopup(
                    result, popup_msg);
            }
            else if (onSuccess != null)
            {
                onSuccess(result.isSuccess);
            }
        }));
    }

    /// <summary>
    /// 유닛 리스트를 갱신.
    /// </summary>
    protected override void LoadUnitList()
    {
        MaterialUnitRemove();

        base.LoadUnitList();

        // A value of 0 is read as no saved position.
        if(SavePosition != 0)
        {
            SetScrollPosition(SavePosition);
        }
    }

    protected override GameObject OnMakeReuseCellUnitSlot(GameObject reuseCell, int index)
    {
        UIUnitSlot unit_slot = GetUnitSlot(reuseCell);
        unit_slot.onClick = OnClickUnitItem;
        unit_slot.onLongClick = OnLongClickUnitSlot;

        unit_slot.sortInfoType = UIPopupUnitSort.SortMode;
        unit_slot.SetUserCharacter(UnitListData[index]);

        // Units with the NO_BATTLE limit and the unit already in the chosen position are shown
        // inactive; all others are active.
        if(unit_slot.userCharacter.IsLimitType(CharacterLimitType.NO_BATTLE))
        {
            unit_slot.isActived = false;
        }
        else if(unit_slot.userCharacter == selectUnit)
        {
            unit_slot.isActived = false;
        }
        else
        {
            unit_slot.isActived = true;
        }

        unit_slot.showTeamMember = unit_slot.userCharacter.IsBattleTeamIndex(currentBattleTeam.TeamIndex);
        unit_slot.showUnLockIcon = unit_slot.userCharacter.UserUnit.ishold;

        return unit_slot.gameObject;
    }

    private void OnClickUnitItem(UIUnitSlot item)
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
        // Picking the unit already in the position does nothing.
        if (item.userCharacter == selectUnit)
        {
            return;
        }
        if(currentBattleTeam.CheckSameUnit(selectTeamPosition, item.userCharacter))
        {
            UIPopupBase msgBox = UIPopupBase.Push("ui_popup_common_ok");
            msgBox.PopupTextKey = "text_same_unit";
            msgBox.onPopupMessage = (popupBase) =>
            {
                UIPopupBase.Pop(popupBase);
            };
            return;
        }

        if (selectUnit == null)
        {
            IsModifyTeam = true;

            // If the picked unit is already elsewhere in this team, the positions swap: the chosen
            // position is cleared, the picked unit's old position gets selectUnit, then the chosen
            // position gets the picked unit. In this branch selectUnit is null, so the old
            // position ends empty.
            if (item.userCharacter.IsBattleTeamIndex(currentBattleTeam.TeamIndex))
            {
                int index = currentBattleTeam.GetTeamPosition(item.userCharacter);
                currentBattleTeam.SetUserCharacter(selectTeamPosition, null);
                currentBattleTeam.SetUserCharacter(index, selectUnit);
                currentBattleTeam.SetUserCharacter(selectTeamPosition, item.userCharacter);
            }
            else
            {
                currentBattleTeam.SetUserCharacter(selectTeamPosition, item.userCharacter);
            }

            OnGNBLayerBack();
        }
        else
        {
            // For an occupied position, the popup compares the current and picked units, and the
            // same placement runs only on Ok.
            UIPopupUnitCompare msgBox = (UIPopupUnitCompare)UIPopupBase.Push("ui_popup_unit_compare");
            msgBox.SetUnitInfo(selectUnit, item.userCharacter);
            msgBox.onPopupMessage = (popupBase) =>
            {
                if (popupBase.popupParam.msg == UIPopupMsg.Ok)
                {
                    IsModifyTeam = true;

                    if (item.userCharacter.IsBattleTeamIndex(currentBattleTeam.TeamIndex))
                    {
                        // Example: A at 0 (selected) and B at 2; picking B leaves B at 0 and A at
                        // 2.
                        int index = currentBattleTeam.GetTeamPosition(item.userCharacter);
                        currentBattleTeam.SetUserCharacter(selectTeamPosition, null);
                        currentBattleTeam.SetUserCharacter(index, selectUnit);
                        currentBattleTeam.SetUserCharacter(selectTeamPosition, item.userCharacter);
                    }
                    else
                    {
                        currentBattleTeam.SetUserCharacter(selectTeamPosition, item.userCharacter);
                    }
                    OnGNBLayerBack();
                }

                UIPopupBase.Pop(popupBase);
            };
        }
    }

    /// <summary>
    /// Sums teamCost over positions 0 to 2, skipping empty positions and teamPosition. Example:
    /// costs 5, 7 and 9 with teamPosition 1 give 14.
    /// </summary>
    private int GetTeamCostExclusion(int teamPosition)
    {
        int cost = 0;
        for (int i = 0; i < 3; i++)
        {
            UserCharacter unit = currentBattleTeam.GetUserCharacter(i);
            if (unit == null)
                continue;
            if (i == teamPosition)
                continue;
            cost += unit.teamCost;
        }
        return cost;
    }
}
