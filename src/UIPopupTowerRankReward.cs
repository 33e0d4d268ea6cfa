/*
 * Fills the tower rank-reward popup from AppManager.OutCellRewardInfo and does nothing when that
 * list is null. InitRankLabel writes rank-range text for entries from index 3 onward. InitRewards
 * writes a reward count for every entry.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class UIPopupTowerRankReward : UIPopupBase
{
	private List<ApiOutCellRewardInfo> rewardList;

	protected override void OnAwake()
	{
		if (Singleton<AppManager>.Instance.OutCellRewardInfo == null)
		{
			return;
		}
		this.rewardList = Singleton<AppManager>.Instance.OutCellRewardInfo;
		this.InitRankLabel();
		this.InitRewards();
	}

	private void InitRankLabel()
	{
		for (int i = 3; i < this.rewardList.Count; i++)
		{
			int range = this.rewardList[i].range;
			// Entry i goes to label rank_{i-3}, so entry 3 fills rank_0. Entries 0 to 2 get no
			// range label.
			string labelPath = string.Format("ui_rank/rank_{0}", i - 3);
			UILabel rankLabel = base.transform.FindChild(labelPath).GetComponent<UILabel>();
			// The range holds two values: the quotient by PopupBaseDepth is the start and the
			// remainder is the end. A remainder of zero prints only the start.
			int rankStart = range / PopupBaseDepth;
			int rankEnd = range % PopupBaseDepth;
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append("▶ ");
			stringBuilder.Append(rankStart);
			if (rankEnd != 0)
			{
				object[] rankEndValue = new object[] { rankEnd };
				stringBuilder.Append(string.Format("~{0}", rankEndValue));
			}
			rankLabel.text = string.Format(Singleton<DataManager>.Instance.GetGameText("text_ranking2"), stringBuilder.ToString());
		}
	}

	private void InitRewards()
	{
		for (int i = 0; i < this.rewardList.Count; i++)
		{
			// Entry i fills item_i/count with "x" followed by its reward value.
			string labelPath = string.Format("ui_reward/item_{0}/count", i);
			UILabel countLabel = base.transform.FindChild(labelPath).GetComponent<UILabel>();
			object[] rewardItemValue = new object[] { this.rewardList[i].reward_item_value };
			countLabel.text = string.Format("x{0}", rewardItemValue);
		}
	}
}
