/*
 * Lists an icon for every team with an id below 90. Tapping one stores its emblem selection in
 * AppManager.userEmblem and opens the emblem info layer, which reads that value.
 */
using UnityEngine;

public class UIEmblem : UIGNBLayer
{
	UIGrid grid;
	GameObject emblemObj;

	void Awake()
	{
		Transform trans = transform;

		grid = trans.FindChild("ui_list/ui_scroll/contents").GetComponent<UIGrid>();

	}

	void Start()
	{
		UIGlobalNavigation.Instance.ShowGNBTitleKey("text_emblem", GNBTitleType.SubTitle);

		System.Collections.Generic.List<ExTeamData> EmblemList = Singleton<DataManager>.Instance.GetTeamDataList();

		for (int nIndex = 0; nIndex < EmblemList.Count; nIndex++)
		{
			if (EmblemList[nIndex].id < 90)
			{
				ApiEquipEmblem emblemData = new ApiEquipEmblem();

				emblemData.emblem_group = EmblemList[nIndex].id;
				ExEmblemData exEmblemData = Singleton<DataManager>.Instance.GetEmblemDataByTeamId(EmblemList[nIndex].id, CharacterGrade.N);
				if (exEmblemData != null)
				{
					// The grade comes from the team's N-grade emblem entry and stays at its
					// default when there is no entry.
					emblemData.emblem_grade = (CharacterGrade)exEmblemData.Level;
				}

				GameObject emblemObj = NGUITools.AddChild(grid.gameObject, ResourceHelper.LoadPrefab("prefabs/Unit/ui_emblem_icon"));

				Singleton<DataManager>.Instance.EmblemObjectSetting(emblemObj, EmblemList[nIndex].id, true);
				// Names use the 1-based position in the full team list, so skipped teams leave
				// gaps in the names.
				emblemObj.name = (nIndex + 1).ToString();
				EmblemData emblem = emblemObj.GetComponent<EmblemData>();

				emblem.SelectEmblemData = emblemData;
				emblem.onClick = OnClickEmblemIcon;
			}
		}
		grid.Reposition();
	}

	void OnClickEmblemIcon(EmblemData _emblemData)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		// Must be set before the layer loads, since UIEmblemInfo reads it in Awake.
		Singleton<AppManager>.Instance.userEmblem = _emblemData.SelectEmblemData;

		UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Emblem_Info);
	}
}
