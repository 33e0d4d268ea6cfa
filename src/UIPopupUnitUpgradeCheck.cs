/*
 * Shows the material units chosen for an upgrade as slots in a grid. A caller fills matUnitList
 * before Start, and Start builds one slot per entry at scale 0.8 and lines them up with the grid.
 * An empty list builds no slots. A long press on a slot opens that unit's detail with a click
 * sound.
 */
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;

/// <summary>
/// Class : UIPopupUnitUpgradeCheck
/// 유닛 강화 재료 확인 팝업입니다.
/// </summary>
public class UIPopupUnitUpgradeCheck : UIPopupBase
{
    UIGrid grid;
    UIUnitSlot[] matUnitSlot;
    public List<UserCharacter> matUnitList = new List<UserCharacter>();

    #region - Base method -
    // Use this for initialization
    void Awake()
    {
        Transform trans = transform;
        grid = trans.FindChild("mat_list/grid").GetComponent<UIGrid>();
    }

    // Use this for initialization
    void Start()
    {
        SettingMaterialList();
    }
    #endregion

    /// <summary>
    /// 재료 유닛 슬롯 처리.
    /// </summary>
    void SettingMaterialList()
    {
        GameObject slot = ResourceHelper.LoadPrefab("prefabs/Unit/ui_unit_slot");
        // The array is sized once from the list; later changes to matUnitList do not add slots.
        matUnitSlot = new UIUnitSlot[matUnitList.Count];

        for (int i = 0; i < matUnitList.Count; i++)
        {
            matUnitSlot[i] = NGUITools.AddChild(grid.gameObject, slot).GetComponent<UIUnitSlot>();
            matUnitSlot[i].transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            matUnitSlot[i].name = "mat_slot_" + i;
            matUnitSlot[i].infoType = UIUnitSlot.InfoType.None;
            matUnitSlot[i].SetUserCharacter(matUnitList[i]);
            matUnitSlot[i].onLongClick = OnClickUnitDetail;
        }

        // Called after all slots are added so the grid places every new child.
        grid.Reposition();
    }

    void OnClickUnitDetail(UIUnitSlot item)
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
        item.ShowUnitDetail(false);
    }

}
