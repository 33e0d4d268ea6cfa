/*
 * Shows one battle shop unit purchase. Awake borrows a unit slot from UIUnitSlot.unitSlotPool and
 * places it under the unit node, and OnDestroy returns it to the pool. SetGoodsInfo fills the slot
 * from the goods' item_kind and shows the price with digit grouping and no decimals, e.g. 12500 as
 * 12,500.
 */
using Landelia;
using UnityEngine;

public class UIPopupBattleShopPurchase : UIPopupBase 
{
	private UIUnitSlot unitslot;
	
	private UILabel ui_coin_value;

	private void Awake()
	{
		Transform trans = base.transform;
		
		// init unitslot
		unitslot = UIUnitSlot.unitSlotPool.Get();
		unitslot.transform.parent = trans.FindChild("unit");
		unitslot.transform.localPosition = Vector3.zero;
		unitslot.transform.localScale = Vector3.one;

		ui_coin_value = trans.FindChild("ui_coin_value").GetComponent<UILabel>();
	}

	private void OnDestroy()
	{
		UIUnitSlot.unitSlotPool.Release(unitslot);
	}

	public void SetGoodsInfo(ApiBattleShopGoods info)
	{
		ExCharacterData data = Singleton<DataManager>.Instance.GetExportCharacter(info.item_kind);
		UserCharacter userCharacter = new UserCharacter(data);
		unitslot.infoType = UIUnitSlot.InfoType.None;
		unitslot.SetUserCharacter(userCharacter, true);

		// coin value
		ui_coin_value.text = string.Format("{0:N0}", info.item_price);
	}
}
