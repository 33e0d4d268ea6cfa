/*
 * Lists only units that can be changed through a lucky sphere; OnStart filters them. Clicking a
 * unit opens the sphere change layer and hands it the unit through SetBaseSphere.
 */
using UnityEngine;

public class UIUnitLuckySphere : UIUnitList
{
    #region MONO

    protected override void OnStart()
    {
        UIGlobalNavigation.Instance.ShowGNBTitleKey("Text_Select_Sphere", GNBTitleType.SubTitle);

        OnlySphereUnit();
        UnLuckySphereUnitRemove();
    }
    #endregion

    protected override GameObject OnMakeReuseCellUnitSlot(GameObject reuseCell, int index)
    {
        UIUnitSlot unit_slot = GetUnitSlot(reuseCell);
        unit_slot.onClick = OnClickUnitSlot;
        unit_slot.onLongClick = OnLongClickUnitSlot;

        // Sort info is fixed to Level here instead of following UIPopupUnitSort.SortMode.
        unit_slot.sortInfoType = UnitSortMode.Level;
        unit_slot.SetUserCharacter(UnitListData[index]);
        unit_slot.showUnLockIcon = unit_slot.userCharacter.UserUnit.ishold;

        return unit_slot.gameObject;
    }

    protected override void OnClickUnitSlot(UIUnitSlot item)
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
        UIUnitLuckySphereChange gnbLayer = (UIUnitLuckySphereChange)UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Unit_LuckSphereChange);
        gnbLayer.SetBaseSphere(item.userCharacter);
    }
}
