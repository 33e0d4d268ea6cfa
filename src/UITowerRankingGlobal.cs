/*
 * Global tower ranking screen: GLOBAL type, subtitle cleared, scroll sized 640 by 650.
 */
using UnityEngine;

public class UITowerRankingGlobal : UITowerRanking
{
	protected override void OnStart()
	{
		rankingType = RankingType.GLOBAL;
		UIGlobalNavigation.Instance.ShowGNBTitleKey(string.Empty, GNBTitleType.SubTitle);
		this.SetResizeScroll(640, 650);
	}
}
