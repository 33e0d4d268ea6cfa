/*
 * Lists units for super evolution on top of the UIUnitList machinery. At start it sets the title,
 * anchored to the sort button, and calls UnMutationUnitRemove. Tapping a unit opens the mutation
 * upgrade layer for it.
 */
using UnityEngine;

/// <summary>
/// UI キャラクター超進化一覧
/// </summary>
public class UIMutationList : UIUnitList
{
    /// <summary>
    /// イベント開始
    /// </summary>
    protected override void OnStart()
    {
        // 共通タイトル表示
        UIGlobalNavigation.Instance.ShowGNBTitleKey("title_unit_select", GNBTitleType.SubTitle, btn_sort, new Vector3(-90f, 0f, 0f), -1);

        // 超進化素材ユニットの削除
        UnMutationUnitRemove();
    }

    /// <summary>
    /// ユニットスロット生成
    /// </summary>
    /// <param name="reuseCell">再利用セル</param>
    /// <param name="index">リストのインデックス</param>
    protected override GameObject OnMakeReuseCellUnitSlot(GameObject reuseCell, int index)
    {
        UIUnitSlot slot = GetUnitSlot(reuseCell);
        slot.onClick = OnClickUnitSlot;
        slot.onLongClick = OnLongClickUnitSlot;
        slot.sortInfoType = UIPopupUnitSort.SortMode;
        slot.SetUserCharacter(UnitListData[index], true);
        // The team badge shows if the unit belongs to a battle team or to an out-cell team. The
        // lock icon follows ishold.
        slot.showTeamMember = slot.userCharacter.hasBattleTeam();
        slot.showTeamMember |= slot.userCharacter.hasOutCellTeam();
        slot.showUnLockIcon = slot.userCharacter.UserUnit.ishold;
        return slot.gameObject;
    }

    /// <summary>
    /// ユーザーキャラクター詳細
    /// </summary>
    /// <param name="item">UIUnitListのスロット</param>
    protected override void OnClickUnitSlot(UIUnitSlot item)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		// 超進化
		UIMutationUpgrade upgradePage = UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Unit_MutationUpgrade) as UIMutationUpgrade;
		// The tapped slot's character becomes the base unit of the upgrade layer.
		upgradePage.SetBaseUnit(item.userCharacter);
	}
}
