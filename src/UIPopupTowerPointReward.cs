/*
 * Shows the tower point rewards for three levels, one page at a time; the left and right buttons
 * cycle through the levels. OnAwake wires the buttons, builds rewardList from the gacha_lv1 to
 * gacha_lv3 id lists and levelPoint from lv1_max to lv3_max, then shows level 0. Each page change
 * destroys the grid's slots and creates fresh ones from the unit-slot prefab.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIPopupTowerPointReward : UIPopupBase
{
	private UILabel rewardLevel;

	private UILabel rewardPoint;

	private UIGrid grid;

	private int currentLevel;

	private List<List<UserCharacter>> rewardList;

	/// <summary>
	/// Indexed by level 0 to 2, which are shown as Lv.1 to Lv.3.
	/// </summary>
	private int[] levelPoint = new int[3];

	protected override void OnAwake()
	{
		this.rewardLevel = base.transform.FindChild("lv_and_point/ui_lv").GetComponent<UILabel>();
		this.rewardPoint = base.transform.FindChild("lv_and_point/ui_point").GetComponent<UILabel>();
		this.grid = base.transform.FindChild("reward_list/grid").GetComponent<UIGrid>();
		UIButton component = base.transform.FindChild("btn_left").GetComponent<UIButton>();
		UIButton uIButton = base.transform.FindChild("btn_right").GetComponent<UIButton>();
		component.onClick.Add(new EventDelegate(new EventDelegate.Callback(this.OnClickLeft)));
		uIButton.onClick.Add(new EventDelegate(new EventDelegate.Callback(this.OnClickRight)));
		this.currentLevel = 0;
		this.InitData();
		this.SetRewardWithLevel(0);
	}

	private void InitData()
	{
		this.rewardList = new List<List<UserCharacter>>();
		// Index 0 maps to gacha_lv1 and 1 to gacha_lv2. The default case covers index 2.
		for (int i = 0; i < 3; i++)
		{
			List<int> intIds;
			switch (i)
			{
				case 0:
				{
					intIds = Singleton<AppManager>.Instance.OutCellGachaInfo.gacha_lv1;
					break;
				}
				case 1:
				{
					intIds = Singleton<AppManager>.Instance.OutCellGachaInfo.gacha_lv2;
					break;
				}
				default:
				{
					intIds = Singleton<AppManager>.Instance.OutCellGachaInfo.gacha_lv3;
					break;
				}
			}
			this.rewardList.Add(new List<UserCharacter>());
			for (int j = 0; j < intIds.Count; j++)
			{
				ExCharacterData exportCharacter = Singleton<DataManager>.Instance.GetExportCharacter(intIds[j]);
				this.rewardList[i].Add(new UserCharacter(exportCharacter));
			}
		}
		this.levelPoint[0] = Singleton<AppManager>.Instance.OutCellGachaInfo.lv1_max;
		this.levelPoint[1] = Singleton<AppManager>.Instance.OutCellGachaInfo.lv2_max;
		this.levelPoint[2] = Singleton<AppManager>.Instance.OutCellGachaInfo.lv3_max;
	}

	private void OnClickLeft()
	{
		this.currentLevel--;
		// Wraps around, so pressing left on level 0 goes to level 2.
		this.currentLevel = (this.currentLevel < 0 ? 2 : this.currentLevel);
		this.SetRewardWithLevel(this.currentLevel);
	}

	private void OnClickRight()
	{
		this.currentLevel++;
		// Wraps around, so pressing right on level 2 goes back to level 0.
		this.currentLevel = (this.currentLevel > 2 ? 0 : this.currentLevel);
		this.SetRewardWithLevel(this.currentLevel);
	}

	private void OnClickUnitDetail(UIUnitSlot item)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		item.ShowUnitDetail(false);
	}

	private void SetRewardWithLevel(int level)
	{
		// Any level outside 0 to 2 is ignored, leaving the current page as it is.
		if (level < 0 || level > 2)
		{
			return;
		}
		this.ClearList();
		GameObject gameObject = ResourceHelper.LoadPrefab("prefabs/Unit/ui_unit_slot");
		List<UserCharacter> item = this.rewardList[level];
		for (int i = 0; i < item.Count; i++)
		{
			UIUnitSlot component = NGUITools.AddChild(this.grid.gameObject, gameObject).GetComponent<UIUnitSlot>();
			component.name = string.Format("item_{0}", i);
			component.infoType = UIUnitSlot.InfoType.None;
			component.SetUserCharacter(item[i], true);
			// Only a long press opens the unit detail. Slots are scaled down to 0.8.
			component.onLongClick = new System.Action<UIUnitSlot>(this.OnClickUnitDetail);
			component.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
		}
		this.grid.Reposition();
		this.rewardLevel.text = string.Format("Lv.{0}", level + 1);
		this.rewardPoint.text = string.Format("{0}pt", this.levelPoint[level]);
	}

	private void ClearList()
	{
		// Destroying in Unity takes effect at the end of the frame. DetachChildren removes the old
		// slots at once, so Reposition lays out only the new ones.
		for (int i = this.grid.transform.childCount - 1; i >= 0; i--)
		{
			NGUITools.Destroy(this.grid.transform.GetChild(i).gameObject);
		}
		this.grid.transform.DetachChildren();
	}
}
