/*
 * Confirms the sale of user units: it lists them in a grid, totals their sell prices and, on OK,
 * sends their unit ids to the sell API. SetSaleUnitList shows one slot per unit.
 * SetAutoSaleUnitList drops nulls, keeps at most 100 units and shows one slot per grade with a
 * count. Both fill unitSaleList, which OnClickOk reads, and both enable OK only when the total is
 * above zero. Success closes with OnPopupOk and the cancel button with OnPopupCancel.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ValraLix.Net.API;

public class UIPopupUnitSale : UIPopupBase
{
    /// <summary>
    /// Limit on the number of units the auto-sale list takes; for example, 250 units become 100.
    /// </summary>
    private const int autoSellLimitCount = 100;

	private UIButton btn_cancel;
	private UIButton btn_ok;
	private UIGrid grid;
	
	private Transform trans;

	private UILabel ui_cost;
    private GameObject ui_r_gradeover;
    private GameObject ui_name;

	private int sell_price;
	private UserCharacter[] unitSaleList;

	protected override void OnAwake()
	{
		trans = transform;
		
		grid = trans.FindChild("mat_list/grid").GetComponent<UIGrid>();
        ui_cost = trans.FindChild("ui_coin_value").GetComponent<UILabel>();
        ui_r_gradeover = trans.FindChild("ui_r_gradeover").gameObject;
		
		btn_cancel = trans.FindChild("btn_cancel").GetComponent<UIButton>();
		btn_cancel.onClick.Add(new EventDelegate(OnClickCancel));
		
		btn_ok = trans.FindChild("btn_ok").GetComponent<UIButton>();
		btn_ok.onClick.Add(new EventDelegate(OnClickOk));

        // Label template that is copied under each grade slot in auto-sale to show a name and
        // count.
        ui_name = trans.FindChild("name").gameObject;
	}
	
	public void ApplyData()
	{
		// Old slots are removed and the total is reset before rebuilding, so a second call
		// replaces the previous list instead of adding to it.
		ClearList();

		sell_price = 0;

		if (unitSaleList != null)
		{
			var go = ResourceHelper.LoadPrefab("prefabs/Unit/ui_unit_slot");
            UIUnitSlot ui_unit;
            bool is_rare = false;
            ui_r_gradeover.SetActive(false);
			
			for (int i = 0; i < unitSaleList.Length; ++i)
			{
				ui_unit = NGUITools.AddChild(grid.gameObject, go).GetComponent<UIUnitSlot>();
				ui_unit.name = string.Format("item_{0:00}", i);
				ui_unit.infoType = UIUnitSlot.InfoType.None;
				ui_unit.SetUserCharacter(unitSaleList[i], drawHideCheck:true);
                ui_unit.onLongClick = OnClickUnitDetail;
                ui_unit.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);

                // The notice is turned on once, by the first unit whose grade value is 2 or more.
                if (!is_rare && (int)ui_unit.userCharacter.grade >= 2)
                {
                    is_rare = true;
                    ui_r_gradeover.SetActive(true);
                }
                
                if (ui_unit.userCharacter != null)
                {
					sell_price += ui_unit.userCharacter.GetSellPrice();
				}
			}

			grid.Reposition();
		}
		
		ui_cost.text = string.Format("{0:N0}", sell_price);
		btn_ok.isEnabled = (sell_price > 0 ? true : false);
	}
	
	private void OnClickUnitDetail(UIUnitSlot item)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		item.ShowUnitDetail(false);
	}
	
	protected void ClearList()
	{
        Transform parent = grid.transform;

        // Children are destroyed from the end of the list. DetachChildren then takes them off the
        // grid immediately, because Unity destroys objects only at the end of the frame and a
        // Reposition in the same frame would still see them.
        for (int i = parent.childCount - 1; i >= 0; i--)
        {
            NGUITools.Destroy(parent.GetChild(i).gameObject);

        }

        parent.DetachChildren();
	}
	
	public void SetSaleUnitList(UserCharacter[] unitList)
	{
		unitSaleList = unitList;
		ApplyData();
	}

    public void SetAutoSaleUnitList(UserCharacter[] unitList)
    {
        ClearList();

        sell_price = 0;

        if (unitList != null)
        {
            unitList = unitList.Where(a => a != null).ToArray();
            // The array is sized to the smaller of the non-null count and the limit; 37 units give
            // 37 entries, while 250 give 100.
            unitSaleList = new UserCharacter[unitList.Length < autoSellLimitCount ? unitList.Length : autoSellLimitCount];
            ui_r_gradeover.SetActive(true);
            // In auto-sale the notice is always shown, and both it and the title are switched to
            // the auto-sale texts through their locale keys.
            UILocaleText locale = ui_r_gradeover.GetComponent<UILocaleText>();
            locale.findKey = "text_auto_sell_limit";
            locale.ApplyLableValue();

            UILocaleText title_locale = trans.FindChild("icon/sale_question").GetComponent<UILocaleText>();
            title_locale.findKey = "text_sell_all_goldbar";
            title_locale.ApplyLableValue();

            for (int i = 0; i < unitList.Length; i++)
            {
                // Null entries were removed above, so this stops only at the cap.
                if (unitList[i] != null && i < autoSellLimitCount)
                {
                    sell_price += unitList[i].GetSellPrice();
                    unitSaleList[i] = unitList[i];
                }
                else
                {
                    break;
                }
            }

            // One slot is made per grade, in the order SSR, SR, R, N, while unitSaleList keeps
            // every unit, so each slot stands for all units of its grade.
            GoldUnitItem(unitSaleList.Where(a => a.grade == CharacterGrade.SSR).ToList());
            GoldUnitItem(unitSaleList.Where(a => a.grade == CharacterGrade.SR).ToList());
            GoldUnitItem(unitSaleList.Where(a => a.grade == CharacterGrade.R).ToList());
            GoldUnitItem(unitSaleList.Where(a => a.grade == CharacterGrade.N).ToList());

            grid.Reposition();
        }

        ui_cost.text = string.Format("{0:N0}", sell_price);
        btn_ok.isEnabled = (sell_price > 0 ? true : false);
    }

    /// <summary>
    /// Adds a slot for the list's first unit and, 90 units below it, a copy of the name label
    /// showing that unit's name and "x" with the list size, for example "x12". An empty list adds
    /// nothing.
    /// </summary>
    private void GoldUnitItem(List<UserCharacter> list)
    {
        if (list.Count > 0)
        {
            var go = ResourceHelper.LoadPrefab("prefabs/Unit/ui_unit_slot");
            UIUnitSlot ui_unit;
            
            var unit = list.First();
            ui_unit = NGUITools.AddChild(grid.gameObject, go).GetComponent<UIUnitSlot>();
            // The argument is a string, so the numeric format is ignored and the name becomes, for
            // example, "item_SSR".
            ui_unit.name = string.Format("item_{0:00}", unit.grade.ToString());
            ui_unit.infoType = UIUnitSlot.InfoType.None;
            ui_unit.SetUserCharacter(unit, drawHideCheck: true);
            ui_unit.onLongClick = OnClickUnitDetail;
            ui_unit.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);

            GameObject name_go = NGUITools.AddChild(ui_unit.gameObject, ui_name);
            name_go.SetActive(true);
            name_go.transform.localPosition = new Vector3(0f, -90f);
            UILabel label = name_go.GetComponent<UILabel>();
            label.text = ui_unit.userCharacter.Name;
            UILabel count = name_go.transform.FindChild("count").GetComponent<UILabel>();
            count.text = string.Format("x{0}", list.Count);
        }
    }

    private void OnClickCancel()
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		OnPopupCancel();
	}
	
	private void OnClickOk()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
        
		var api = Singleton<ApiManager>.Instance;
		api.ShowProgress = true;

        // Every unit in unitSaleList is sent, including the auto-sale units that share a single
        // grade slot.
        long[] targetOidList = unitSaleList.Select(a => a.UserUnit.unit_oid).ToArray();
        StartCoroutine(api.ApiSellUnitList(targetOidList, result =>
		{
			// Progress is hidden first in every outcome. An API error shows its popup and leaves
			// this one open, while success closes it with OnPopupOk.
			api.ShowProgress = false;

            // error
            if (result.isApiError)
            {
                api.ShowApiErrorPopup(result);
                return;
            }

            // success
            if (result.isSuccess)
            {
                OnPopupOk();
                return;
            }
        }));
	}
}
