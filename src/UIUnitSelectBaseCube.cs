/*
 * Lists the units that can serve as the base sphere for a cube change, with lucky-sphere units
 * taken out. Tapping a unit loads the cube change layer and passes that unit to it.
 */
using UnityEngine;

/// <summary>
/// 구체 교체에 사용할 기초 유닛 선택리스트
/// </summary>
public class UIUnitSelectBaseCube : UIUnitList 
{
	protected override void OnStart()
	{
		UIGlobalNavigation.Instance.ShowGNBTitleKey("Text_Select_Sphere", GNBTitleType.SubTitle);
		OnlySphereUnit();
		UnLuckySphereUnitRemove();
	}

	protected override GameObject OnMakeReuseCellUnitSlot( GameObject reuseCell, int index)
	{
		UIUnitSlot unitslot = GetUnitSlot(reuseCell);

		unitslot.onClick = OnClickUnitSlot;
		
		unitslot.onLongClick = OnLongClickUnitSlot;

		// Unlike the other unit lists, the slot info always shows level, whatever mode the sort
		// popup is in.
		unitslot.sortInfoType = UnitSortMode.Level;

		unitslot.SetUserCharacter(UnitListData[index]);
		// The lock icon follows the unit's ishold flag.
		unitslot.showUnLockIcon = unitslot.userCharacter.UserUnit.ishold;

		return unitslot.gameObject;
	}
	
	protected override void OnClickUnitSlot(UIUnitSlot item)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		// The layer returned by the load is cast to UIUnitCubeChange, so that layer mode must
		// yield that type.
		UIUnitCubeChange cubeChangeScene = (UIUnitCubeChange)UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Unit_CubeChange);
		cubeChangeScene.SetBaseSphere(item.userCharacter);
	}
}
