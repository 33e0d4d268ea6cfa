/*
 * Lists units to pick the one for an over-level upgrade. Startup prunes the list with the base
 * class's removal helpers, each reused cell becomes a slot bound to a unit, and tapping a slot
 * loads the over-level upgrade layer with that unit as its base.
 */
using UnityEngine;

public class UIOverLevelList : UIUnitList
{
    protected override void OnStart()
    {
        UIGlobalNavigation.Instance.ShowGNBTitleKey("title_unit_select", GNBTitleType.SubTitle, btn_sort, new Vector3(-90f, 0f));
        MaterialUnitRemove();
        UnOverLevelUnitRemove();
    }

    protected override GameObject OnMakeReuseCellUnitSlot(GameObject reuseCell, int index)
    {
        UIUnitSlot slot = GetUnitSlot(reuseCell);

        slot.onClick = OnClickOverLevelItem;

        slot.onLongClick = OnLongClickUnitSlot;

        slot.sortInfoType = UIPopupUnitSort.SortMode;

        slot.SetUserCharacter(UnitListData[index], true);

        // The team marker shows when the unit belongs to either a battle team or an out-cell team.
        slot.showTeamMember = slot.userCharacter.hasBattleTeam();
        slot.showTeamMember |= slot.userCharacter.hasOutCellTeam();

        slot.showUnLockIcon = slot.userCharacter.UserUnit.ishold;
        return slot.gameObject;
    }

    protected void OnClickOverLevelItem(UIUnitSlot item)
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);

        UIOverLevelUpgrade layer = UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Unit_OverLevelUpgrade) as UIOverLevelUpgrade;
        layer.SetBaseUnit(item.userCharacter);
    }
}
