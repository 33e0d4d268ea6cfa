/*
 * Shows the unit list for choosing which unit to upgrade, and carries a material list through
 * unchanged. Units flagged NO_UPGRADE appear selected, inactive and banned, so clicks on them do
 * nothing. Clicking an eligible unit opens the upgrade layer with that unit and the stored
 * materials. If the unit is at max level, max luck, or both, an OK/Cancel confirmation is shown
 * first.
 */
using UnityEngine;
using UIDefine;

public class UIUpgradeList : UIUnitList
{
  /// <summary>
  /// Holds whatever SetMaterialUnit last stored, and is handed to the upgrade layer as is with
  /// scroll position 0.
  /// </summary>
  UserCharacter[] matUnitList;

  protected override void OnStart()
  {
    UIGlobalNavigation.Instance.ShowGNBTitleKey("title_unit_select", GNBTitleType.SubTitle, btn_sort, new Vector3(-90f, 0f), -1);
    UpgradeAbleUnitList();
  }

  protected override GameObject OnMakeReuseCellUnitSlot(GameObject reuseCell, int index)
  {
    UIUnitSlot unit_slot = GetUnitSlot(reuseCell);
    unit_slot.onClick = OnClickUnitSlot;
    unit_slot.onLongClick = OnLongClickUnitSlot;
    unit_slot.sortInfoType = UIPopupUnitSort.SortMode;
    unit_slot.SetUserCharacter(UnitListData[index], true);
    unit_slot.showBanIcon = false;

    // Units flagged NO_UPGRADE are shown selected and inactive with a ban icon, and
    // OnClickUnitSlot ignores selected slots.
    if ((unit_slot.userCharacter.Origin.limitType & CharacterLimitType.NO_UPGRADE) > 0)
    {
      unit_slot.isSelected = true;
      unit_slot.isActived = false;
      unit_slot.showBanIcon = true;
    }
    else
    {
      unit_slot.isSelected = false;
      unit_slot.isActived = true;
    }

    // Hold state and team membership only change icons here; they do not block selection.
    if(unit_slot.userCharacter.UserUnit.ishold)
    {
      unit_slot.showUnLockIcon = true;
    }
    else
    {
      unit_slot.showUnLockIcon = false;
    }
    if (unit_slot.userCharacter.hasBattleTeam() || unit_slot.userCharacter.hasOutCellTeam())
    {
      unit_slot.showTeamMember = true;
    }
    else
    {
      unit_slot.showTeamMember = false;
    }
    return unit_slot.gameObject;
  }

  protected override void OnClickUnitSlot(UIUnitSlot item)
  {
    if(item.isSelected == true)
    {
      return;
    }
    Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);

    string popup_text = string.Empty;

    // Picks the warning text for max level and max luck together, max level alone, or max luck
    // alone. A unit with neither leaves the text empty and goes straight to the upgrade layer.
    if(item.userCharacter.isMaxLevel())
    {
      if(item.userCharacter.IsMaxLuckyPoint())
      {
        popup_text = Singleton<DataManager>.Instance.GetGameText("select_max_lv_luck_unit");
      }
      else
      {
        popup_text = Singleton<DataManager>.Instance.GetGameText("select_maxlv_unit");
      }
    }
    else if(item.userCharacter.IsMaxLuckyPoint())
    {
      popup_text = Singleton<DataManager>.Instance.GetGameText("select_maxluck_unit");
    }

    if(popup_text != string.Empty)
    {
      var pop = UIPopupBase.Push(UIPopupPrefab.OkCancel);
      pop.PopupText = popup_text;
      // The upgrade layer opens only on Ok, while the popup is removed on any message.
      pop.onPopupMessage = (popupBase) =>
      {
        if (popupBase.popupParam.msg == UIPopupMsg.Ok)
        {
          UIUpgradeUnit layer = (UIUpgradeUnit)UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Unit_Upgrade);
          layer.SetUpgradeUnit(item.userCharacter, matUnitList, 0f);
        }

        UIPopupBase.Pop(popupBase);
      };
    }
    else
    {
      UIUpgradeUnit layer = (UIUpgradeUnit)UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Unit_Upgrade);
      layer.SetUpgradeUnit(item.userCharacter, matUnitList, 0f);
    }
    
  }

  public void SetMaterialUnit(UserCharacter[] matList)
  {
    matUnitList = matList;
  }
}
