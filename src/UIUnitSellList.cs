/*
 * Shows the unit sale screen. The player taps up to MaxSellUnitCount units, and they are queued in
 * tap order with numbered badges. A bottom panel shows the selection count, the inventory use and
 * the total coin price. On start, if any Gold-type units are in the list, an auto-sale popup is
 * offered. After a confirmed sale the list reloads at the same scroll position and the selection
 * is cleared. The sellUnitList field is shared by the cell builder, the click handlers and
 * SaleInfoUpdate.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class UIUnitSellList : UIUnitList
{
	/// <summary>
	/// The cap is enforced in OnClickSellUnit and shown as the denominator in SaleInfoUpdate.
	/// </summary>
	public const int MaxSellUnitCount = 10;
	
	private UIButton btn_sale;
	private UIButton btn_reset;
	
	//유닛 매각 정보 label
	private UILabel total_coin_value;
	private UILabel total_select_value;
	private UILabel unit_amount_value;

	//팝업에서 뒤로가기시 스크롤 위치 유지를 위한 변수.
    private float savePosition = 0;
	
	/// <summary>
	/// Selected units in tap order; a unit's index plus one is the number on its badge.
	/// </summary>
	private List<UserCharacter> sellUnitList = new List<UserCharacter>();

	protected override void OnStart()
	{
		SetReSizeScroll(640, 650);

		GameObject bottom = ResourceHelper.LoadPrefab("prefabs/GNBSingle/ui_unit_sell_bottom");
		GameObject parentObj = NGUITools.AddChild(trans_bottom.gameObject, bottom);
		parentObj.transform.localPosition = new Vector3(0, -12);

		btn_sale = parentObj.transform.FindChild("btn_sale").GetComponent<UIButton>();
		btn_sale.onClick.Add(new EventDelegate(OnClickButtonSale));
		btn_reset = parentObj.transform.FindChild("btn_reset").GetComponent<UIButton>();
		btn_reset.onClick.Add(new EventDelegate(OnClickButtonReset));
		sellUnitList.Clear ();

		btn_sale.isEnabled = false;
		SetEnableAmount(false);
		
		total_coin_value 	= parentObj.transform.FindChild("ui_unit_sell_info/total_coin_value").GetComponent<UILabel>();
		total_select_value	= parentObj.transform.FindChild("ui_unit_sell_info/total_select_value").GetComponent<UILabel>();
		unit_amount_value	= parentObj.transform.FindChild("ui_unit_sell_info/unit_amount_value").GetComponent<UILabel>();

		UIGlobalNavigation.Instance.ShowGNBTitleKey("btn_sell", GNBTitleType.SubTitle, btn_sort, new Vector3(-90, 0));
		// Must run after the three labels are looked up, since it writes to them.
		SaleInfoUpdate();

		// Collects the Gold-type units to offer for automatic sale.
		var autoSaleList = UnitListData.Where(x => x.char_type == CharacterType.Gold).ToList();

		if(autoSaleList.Count > 0)
		{
			UIPopupUnitSale popup = (UIPopupUnitSale)UIPopupBase.Push("ui_popup_unit_sale");
			popup.SetAutoSaleUnitList(autoSaleList.ToArray());
			popup.onPopupMessage = (popupBase) =>
			{
				UIPopupBase.Pop(popupBase);
				// The popup is popped first. On Ok the scroll position is saved, the data is
				// re-sorted and the list rebuilt (which restores the position), and then the
				// selection is cleared.
				if(popupBase.popupParam.msg == UIPopupMsg.Ok)
				{
					savePosition = GetScrollPosition();
					LoadSortUnitListData();
					LoadUnitList();
					sellUnitList.Clear();
					btn_sale.isEnabled = false;
					SaleInfoUpdate();
				}
			};
		}
	}

	protected override void LoadUnitList ()
	{
		base.LoadUnitList ();

		// Restores the saved position and refreshes the sale info, so the counts match the
		// reloaded data.
		if(savePosition != 0)
			SetScrollPosition(savePosition);

		SaleInfoUpdate();
	}

	protected override GameObject OnMakeReuseCellUnitSlot( GameObject reuseCell, int index)
	{
		UIUnitSlot unitslot = GetUnitSlot(reuseCell);
		
		unitslot.onClick = OnClickSellUnit;
		
		unitslot.onLongClick = OnLongClickUnitSlot;
		
		unitslot.sortInfoType = UIPopupUnitSort.SortMode;
		unitslot.SetUserCharacter(UnitListData[index]);

		// Units in a battle or out-cell team are greyed out with a team marker and no badge.
		// NO_SELL is tested as a bit flag.
		if(unitslot.userCharacter.hasBattleTeam() || unitslot.userCharacter.hasOutCellTeam())
		{
			unitslot.isActived = false;
			unitslot.showTeamMember = true;

			unitslot.showIconNumber = -1;
		}else if((unitslot.userCharacter.Origin.limitType & CharacterLimitType.NO_SELL) > 0)
		{
			unitslot.isActived = false;
			unitslot.showTeamMember = false;
			
			unitslot.showIconNumber = -1;
		}else
		{
			// The badge is recomputed on every bind because cells are recycled. For example, the
			// third unit selected is at index 2 and shows 3.
			int index2 = sellUnitList.IndexOf(unitslot.userCharacter);
			if(index2 > -1)
			{
				unitslot.isActived = true;
				unitslot.showTeamMember = false;
				
				unitslot.showIconNumber = index2 + 1;
			}else
			{
				unitslot.isActived = true;
				unitslot.showTeamMember = false;

				unitslot.showIconNumber = -1;
			}
		}

		// Held units are greyed out whichever branch ran above, since this overrides isActived.
		if(unitslot.userCharacter.UserUnit.ishold)
		{
			unitslot.showUnLockIcon = true;
			unitslot.isActived = false;			
		}else{
			unitslot.showUnLockIcon = false;
		}

		return unitslot.gameObject;
	}
	
	/// <summary>
	/// Opens the detail popup with a lock button. On close, if the unit is now held and had a
	/// badge, it is dropped from the selection, and the list is refreshed to show the new lock
	/// state.
	/// </summary>
	protected override void OnLongClickUnitSlot(UIUnitSlot item)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		if(item.userCharacter == null)
			return;
		
		UIPopupUnitDetail popup = (UIPopupUnitDetail)UIPopupBase.Push("ui_popup_unit_detail");
		popup.SetButtonType( UIPopupButtonType.Ok);
		popup.BGAlpha = 1f;

		popup.userCharacter = item.userCharacter;

		popup.ShowBtnLock = true;

		popup.onPopupMessage = (popupBase) =>
		{
			if(item.userCharacter.UserUnit.ishold)
			{
				if(item.showIconNumber != -1)
				{
					sellUnitList.Remove(item.userCharacter);
					SaleInfoUpdate();
				}
			}

			RefreshUnitList();

			UIPopupBase.Pop (popupBase);
		};
	}
	
	protected void OnClickSellUnit(UIUnitSlot item)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		if(item.userCharacter.UserUnit.ishold || item.userCharacter.IsLimitType(CharacterLimitType.NO_SELL))
		{
			return;
		}

		// A badge other than -1 means the unit is selected, so this tap deselects it.
		if(item.showIconNumber >= 0)
		{
			int saveIndex = item.showIconNumber;
			sellUnitList.Remove(item.userCharacter);

			//하나를 제거하고 RefreshUnitList()을 호출해서 위아래 넘버를 재정렬하는 용도로 쓰임.
			RefreshUnitList();

			//그중 현재 요소는 선택해제 된거라 이전 값으로 다시 초기화 해줌. 캐싱돼 있는 값을 가지고 있는 슬롯이라 다 초기화 해줘야함.
			item.showIconNumber = saveIndex;

			item.SetIconNumber(-1);
		}else
		{
			// Once 10 units are selected, further taps are ignored.
			if(sellUnitList.Count >= MaxSellUnitCount)
				return;

			sellUnitList.Add(item.userCharacter);

			// The count after adding equals the new badge; the first unit selected gets 1.
			item.SetIconNumber(sellUnitList.Count);
		}

		// The sale button is enabled only while the selection is not empty.
		btn_sale.isEnabled = sellUnitList.Count > 0 ? true : false;

		SaleInfoUpdate();
	}

	private void OnClickButtonSale()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		if(sellUnitList.Count > 0)
		{
			UIPopupUnitSale popup = (UIPopupUnitSale)UIPopupBase.Push("ui_popup_unit_sale");
			// The popup gets an array copy of the selection, taken at this moment.
			popup.SetSaleUnitList(sellUnitList.ToArray());
			popup.onPopupMessage = (popupBase) =>
			{
				UIPopupBase.Pop(popupBase);
				if(popupBase.popupParam.msg == UIPopupMsg.Ok)
				{
					savePosition = GetScrollPosition();
					LoadSortUnitListData();
					LoadUnitList();
					sellUnitList.Clear();
					btn_sale.isEnabled = false;
					SaleInfoUpdate();
				}
			};
		}
	}

	void OnClickButtonReset()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		sellUnitList.Clear();
		RefreshUnitList();
		
		SaleInfoUpdate();
		// Zeroing the saved position means the next reload does not restore the old scroll.
		savePosition = 0;
		btn_sale.isEnabled = false;
	}

	void SaleInfoUpdate()
	{
		// "[3082C8]" is an NGUI color tag that colors the "/max" part; for example, 3 selected
		// shows as "3[3082C8]/10".
		total_select_value.text 	= string.Format("{0}[3082C8]/{1}", sellUnitList.Count, UIUnitSellList.MaxSellUnitCount);
		unit_amount_value.text 		= string.Format("{0}[3082C8]/{1}", UnitListData.Count, Singleton<AppManager>.Instance.userInfo.unit_inventory_max);

		// Sums GetSellPrice over the selection; {0:N0} adds group separators with no decimals, for
		// example 12500 becomes "12,500".
		int allSalePrice = 0;
		for(int i = 0 ; i < sellUnitList.Count; ++i)
		{
			allSalePrice += sellUnitList[i].GetSellPrice();
		}

		total_coin_value.text		= string.Format("{0:N0}", allSalePrice);
	}
}
