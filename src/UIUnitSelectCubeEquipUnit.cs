/*
 * Sets up a cube equip screen as a unit list. The scroll area is shrunk to make room for a bottom
 * panel instantiated from a prefab, which holds equip and enchant buttons, a description label, an
 * empty unit slot and a set of sub-option rows. OnAwake builds and caches the whole panel once,
 * and OnStart sets the title and filters the list. The enchant button opens a popup that closes on
 * any message.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIUnitSelectCubeEquipUnit : UIUnitList
{
	/// <summary>
	/// Holds the pair of locked/open objects and the stat/value labels for one sub-option row of
	/// the bottom panel.
	/// </summary>
	class SubOption 
	{
		public GameObject lock_obj;
		public GameObject open_obj;

		public UILabel stat;
		public UILabel value;
	}
	
	GameObject ui_decomposition= null;
	GameObject ui_upgrade= null;

	GameObject select_cube_text= null;
	UILabel 	main_dec= null;
	UIUnitSlot selectUnit = null;
	List<SubOption> subList = null;

	protected override void OnAwake()
	{
		base.OnAwake ();

		// Shrinks the scroll view so the bottom panel does not cover the list.
		SetReSizeScroll(640, 650);

		GameObject bottom = GameObject.Instantiate(ResourceHelper.LoadPrefab("prefabs/GNBSingle/ui_cube_bottom"));
		bottom.transform.parent = this.trans_root;
		bottom.transform.localPosition = Vector3.zero;
		bottom.transform.localScale = Vector3.one;

		// The object named ui_decomposition is wired to the equip handler and relabeled with the
		// equip text below.
		ui_decomposition	= bottom.transform.FindChild("ui_decomposition").gameObject;
		ui_upgrade			= bottom.transform.FindChild("ui_upgrade").gameObject;
		
		UIEventListener.Get(ui_decomposition).onClick 	= OnClickBtnEquipCube;
		UIEventListener.Get(ui_upgrade).onClick			= OnClickBtnUpgrade;
		
		UILocaleText lableUpgrade = 	ui_decomposition.transform.FindChild("text").GetComponent<UILocaleText>();
		lableUpgrade.findKey = "text_cube_equip";
		lableUpgrade.ApplyLableValue();
		
		lableUpgrade = ui_upgrade.transform.FindChild("text").GetComponent<UILocaleText>();
		lableUpgrade.findKey = "text_cube_enchant";
		lableUpgrade.ApplyLableValue();
		
		select_cube_text	= bottom.transform.FindChild("select_cube").gameObject;
		main_dec			= bottom.transform.FindChild("main_dec").GetComponent<UILabel>();

		// The slot is taken from the shared slot pool, placed at slot_position, and starts with no
		// character and no info shown.
		selectUnit = UIUnitSlot.unitSlotPool.Get();
		selectUnit.transform.parent = bottom.transform.FindChild("slot_position");
		selectUnit.transform.localPosition = Vector3.zero;
		selectUnit.transform.localScale = Vector3.one;

		selectUnit.infoType = UIUnitSlot.InfoType.None;
		selectUnit.SetUserCharacter(null, true);
		selectUnit.ApplyUintData();

		selectUnit.ParentHasChangedChild();

		subList = new List<SubOption>();
		Transform sub_options = bottom.transform.FindChild("sub_dec");
		// Each child of sub_dec must be named by its two-digit index, for example i = 2 gives
		// "02", and must have lock and open children. Otherwise FindChild returns null and the
		// .gameObject access throws.
		for(int i = 0 ; i < sub_options.childCount ; ++i)
		{
			SubOption data = new SubOption();
			data.lock_obj = sub_options.FindChild(string.Format("{0:00}/lock", i)).gameObject;
			data.open_obj = sub_options.FindChild(string.Format("{0:00}/open", i)).gameObject;

			data.stat = data.open_obj.transform.FindChild("stat").GetComponent<UILabel>();
			data.value = data.open_obj.transform.FindChild("value").GetComponent<UILabel>();
			subList.Add(data);
		}

		SetEnableAmount(false);
	}

	protected override void OnStart()
	{
		UIGlobalNavigation.Instance.ShowGNBTitleKey("text_cube_equip", GNBTitleType.SubTitle, btn_sort, new Vector3(-90, 0));
		OnlyCubeAbleUnit();
	}

	protected override GameObject OnMakeReuseCellUnitSlot( GameObject reuseCell, int index)
	{
		UIUnitSlot unitslot = GetUnitSlot(reuseCell);
		
		unitslot.onClick = OnClickUnitSlot;
		
		unitslot.onLongClick = OnLongClickUnitSlot;
		
		unitslot.sortInfoType = UIPopupUnitSort.SortMode;
		unitslot.SetUserCharacter(UnitListData[index]);
		unitslot.showUnLockIcon = unitslot.userCharacter.UserUnit.ishold;

		return unitslot.gameObject;
	}
	
	protected override void OnClickUnitSlot(UIUnitSlot item)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

	}

	void OnClickBtnUpgrade(GameObject go)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		UIPopupCubeEnchant popup = UIPopupBase.Push("ui_popup_cube_enchant") as UIPopupCubeEnchant;
		popup.onPopupMessage = (popupBase) =>
		{
			UIPopupBase.Pop (popupBase);
		};
	}
		
	void OnClickBtnEquipCube(GameObject go)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
	}	
}
