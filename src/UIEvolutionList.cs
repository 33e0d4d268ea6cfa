/*
 * Lists the player's units so one can be picked for evolution. On start it sets the navigation
 * title with the sort button. Each reused cell is filled from UnitListData with team and hold
 * markers, and a click opens the evolution upgrade layer with that unit as its base.
 */
using UnityEngine;

public class UIEvolutionList : UIUnitList {
	protected override void OnStart() {
		UIGlobalNavigation.Instance.ShowGNBTitleKey("title_unit_select", GNBTitleType.SubTitle, btn_sort, new Vector3(-90, 0), -1);
		UnEvolutionUnitRemove();
	}

	protected override GameObject OnMakeReuseCellUnitSlot(GameObject reuseCell, int index) {
		UIUnitSlot slot = GetUnitSlot(reuseCell);
		
		slot.onClick = OnClickUnitSlot;
		slot.onLongClick = OnLongClickUnitSlot;
		slot.sortInfoType = UIPopupUnitSort.SortMode;
		slot.SetUserCharacter(UnitListData[index], true);
		// A unit is marked as a team member if it belongs to either a battle team or an out-cell
		// team.
		slot.showTeamMember = slot.userCharacter.hasBattleTeam();
		slot.showTeamMember |= slot.userCharacter.hasOutCellTeam();
		slot.showUnLockIcon = slot.userCharacter.UserUnit.ishold;
		return slot.gameObject;
	}

	protected override void OnClickUnitSlot(UIUnitSlot item) {
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		UIEvolutionUpgrade UIGnb = (UIEvolutionUpgrade)UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Unit_EvolutionUpgrade);
		UIGnb.SetBaseUnit(item.userCharacter);
	}
}
