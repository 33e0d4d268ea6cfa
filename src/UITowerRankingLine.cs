/*
 * LINE tower ranking screen: subtitle cleared, scroll sized 640 by 650.
 */
using UnityEngine;

public class UITowerRankingLine : UITowerRanking
{
	protected override void OnStart()
	{
		rankingType = RankingType.LINE;
		UIGlobalNavigation.Instance.ShowGNBTitleKey(string.Empty, GNBTitleType.SubTitle);
		this.SetResizeScroll(640, 650);
	}
}
