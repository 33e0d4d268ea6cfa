/*
 * Shows the out-cell squads as a horizontally centred carousel with a page indicator, and keeps
 * dataManager.currentOutCellTeam in step with whichever squad is centred. Centring a squad
 * refreshes its stat panel and the start and reset buttons. Tapping a slot opens
 * UIOutCellListTeamSet for that slot and passes the save flags along. LastTeamIndex and
 * IsModifyTeam decide whether leaving, going back or starting the stage first posts all squads to
 * the server. Navigation proceeds only once that save succeeds.
 */
using System.Collections.Generic;
using FenvaVik;
using SimpleJSON;
using UnityEngine;

public class UIOutCellTeam : UIGNBLayer
{
	UISprite btn_start;
	UIScrollView ui_scroll;
	UIWrapContent ui_wrapcontent;
	UICenterOnChild ui_center_child;
	UIPageList ui_pagelist;
	UITeamStatInfo ui_team_stat;
	UITeamCubeInfo ui_team_cube;
	GameObject ui_notice;

	DataManager dataManager = null;
	ApiManager apiManager = null;

	UISprite btn_reset;

	public bool IsModifyTeam { get; set; }

	public int LastTeamIndex { get; set; }

	public float SavePosition { get; set; }

	public override LayerBGType GetLayerBGType()
	{
		return LayerBGType.BG_OutCell;
	}

	void Awake()
	{
		dataManager = Singleton<DataManager>.Instance;
		apiManager = Singleton<ApiManager>.Instance;

		InitUI();

		// Remembers the squad selected on entry, so centring a different squad is enough on its
		// own to trigger a save later.
		LastTeamIndex = Singleton<DataManager>.Instance.currentOutCellTeam;
		// Seven pages, which the wrap arithmetic in OnClickPage relies on.
		ui_pagelist.pageMax = 7;
	}

	public override void OnGNBLayerInit()
	{
		UIGlobalNavigation.Instance.ShowGNBTitleKey("title_team_select", GNBTitleType.SubTitle);
		LoadTeamList();
		SelectedOnCenter();
	}

	public override void OnGNBLayerChange(System.Action<bool> onComplete)
	{
		// Same save rule as the team setting list: only a different current squad or an edited
		// slot needs a server call; otherwise success is reported at once.
		if (LastTeamIndex != Singleton<DataManager>.Instance.currentOutCellTeam || IsModifyTeam)
		{
			ApplyApiTeamSetting(is_success =>
			{
				if (is_success)
				{
					IsModifyTeam = false;
					LastTeamIndex = Singleton<DataManager>.Instance.currentOutCellTeam;
				}
				onComplete(is_success);	
			});
			return;
		}

		onComplete(true);
		return;
	}

	/// <summary>
	/// Navigation is deferred until the save finishes, so null is returned immediately; a failed
	/// save keeps this screen open.
	/// </summary>
	public override UIGNBLayer OnGNBLayerBack()
	{
		OnGNBLayerChange(is_success =>
		                 {
			if (is_success)
			{
				base.OnGNBLayerBack();
			}
		});

		return null;
	}

	void InitUI()
	{
		Transform self = transform;
		ui_scroll = self.FindChild("ui_team/ui_scroll").GetComponent<UIScrollView>();
		ui_wrapcontent = self.FindChild("ui_team/ui_scroll/ui_contents").GetComponent<UIWrapContent>();
		ui_center_child = ui_wrapcontent.GetComponent<UICenterOnChild>();
		ui_team_stat = NGUITools.AddChild(gameObject, UITeamStatInfo.LoadPrefab()).GetComponent<UITeamStatInfo>();
		ui_team_stat.transform.localPosition = new Vector3(0, 70);

		ui_team_cube = NGUITools.AddChild(gameObject, UITeamCubeInfo.LoadPrefab()).GetComponent<UITeamCubeInfo>();
		ui_team_cube.SetTeamSlotCount(4);
		ui_team_cube.transform.localPosition = new Vector3(0, -222);
		ui_team_cube.gameObject.SetActive(false);

		ui_pagelist = self.FindChild("ui_page_list").GetComponent<UIPageList>();
		ui_pagelist.onClickPage = OnClickPage;

		btn_start = self.FindChild("btn_start").GetComponent<UISprite>();
		FGEventListener.Get(btn_start.gameObject).onClick = OnClickButtonStart;
		FGEventListener.Get(self.FindChild("ui_team/btns/btn_left").gameObject).onClick = OnClickButtonLeft;
		FGEventListener.Get(self.FindChild("ui_team/btns/btn_right").gameObject).onClick = OnClickButtonRight;
		btn_reset = self.FindChild("btn_reset").GetComponent<UISprite>();
		FGEventListener.Get(btn_reset.gameObject).onClick = OnClickButtonReset;

		ui_notice = self.FindChild("ui_bg/ui_notice").gameObject;
	}

	/// <summary>
	/// Squad 0 can't be reset, so its button is greyed and its collider turned off to block taps.
	/// </summary>
	void ResetButtonEnable()
	{
		int teamIndex = dataManager.currentOutCellTeam;
		if (teamIndex == 0)
		{
			btn_reset.color = Color.grey;
			btn_reset.GetComponent<BoxCollider2D>().enabled = false;
		}
		else
		{
			btn_reset.color = Color.white;
			btn_reset.GetComponent<BoxCollider2D>().enabled = true;
		}
	}

	void SelectedOnCenter()
	{
		// Disabling a running spring stops it from moving the panel after the jump below.
		SpringPanel ui_spring_panel = ui_scroll.GetComponent<SpringPanel>();
		if (ui_spring_panel != null)
			ui_spring_panel.enabled = false;
		ui_center_child.onCenter = OnCenterScrollView;
		Transform centeredObject = ui_wrapcontent.transform.GetChild(dataManager.currentOutCellTeam);
		if (centeredObject != null)
		{
			FGUtil.ScrollOnCenter(ui_scroll, centeredObject);
			// Called directly so the page indicator, stats and buttons reflect the starting squad
			// right away.
			OnCenterScrollView(centeredObject.gameObject);
		}
	}

	void ClearTeam()
	{
		Transform parent = ui_wrapcontent.transform;

		// Children are destroyed from last to first; DetachChildren then leaves the content with
		// no children straight away.
		for(int i = parent.childCount - 1 ; i >= 0 ; --i)
		{
			NGUITools.Destroy(parent.GetChild(i).gameObject);
		}
		parent.DetachChildren();
	}

	void LoadTeamList()
	{
		OutCellTeam[] teams = dataManager.GetOutCellTeamList();
		if (teams != null)
		{
			// Reuses the content's existing children by index instead of creating new ones, so
			// there must be at least as many children as squads. Each child is laid out at i *
			// itemSize; for example, index 3 with an itemSize of 200 sits at x = 600.
			for (int i = 0; i < teams.Length; i++)
			{
				OutCellTeam team = dataManager.GetOutCellTeamIndex(i);
				UITeamSetIcon item = ui_wrapcontent.transform.GetChild(i).GetComponent<UITeamSetIcon>();
				item.name = string.Format("item_{0:00}", i);
				item.transform.localPosition = new Vector3(i * ui_wrapcontent.itemSize, 0);

				// OutCellTeam에서 스케일 조절 임시
				item.transform.localScale = new Vector3(0.95f, 0.95f);
				item.onClickOutCellIcon = OnClickTeamUnit;
				item.SetTeamUnit(team);
			}
		}
	}

	void SetTeamStats()
	{
		OutCellTeam outcell_team = dataManager.GetCurrentOutCellTeam();
		List<UserCharacter> teamUsers = outcell_team.ToUserCharacterList();
		ui_team_stat.SetTeamStats(teamUsers);
	}

	void OnCenterScrollView(GameObject centeredObject)
	{
		int team_index = -1;
		Transform parent = ui_wrapcontent.transform;
		// Finds the centred child's index; if it isn't a child, team_index stays -1 and pageNum
		// becomes 0.
		for (int i = 0; i < parent.childCount; i++)
		{
			if (parent.GetChild(i) == centeredObject.transform)
			{
				team_index = i;
				break;
			}
		}

		int pageNum = team_index + 1;
		// The current squad is written only when the page differs, so re-centring the same squad
		// leaves it untouched.
		if (ui_pagelist.pageNow != pageNum)
		{
			ui_pagelist.pageNow = pageNum;
			dataManager.currentOutCellTeam = team_index;
		}
		SetTeamStats();
		StartButtonCheck();
		ResetButtonEnable();
	}

	void OnClickButtonLeft()
	{
		int page = ui_pagelist.pageNow - 1;
		OnClickPage(page);
	}

	void OnClickButtonRight()
	{
		int page = ui_pagelist.pageNow + 1;
		OnClickPage(page);
	}

	void OnClickPage(int page_num)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		// Wraps around the seven pages: page 0 (left from page 1) becomes 7, and page 8 (right
		// from page 7) becomes 1. Page n then centres child n - 1.
		if (page_num < 1)
			page_num = ui_pagelist.pageMax + page_num;
		else if (ui_pagelist.pageMax < page_num)
			page_num -= ui_pagelist.pageMax;
		
		int team_index = page_num - 1;

		Transform child = ui_wrapcontent.transform.GetChild(team_index);

		ui_center_child.CenterOn (child);
	}

	void OnClickTeamUnit(OutCellTeam outCellTeam,int team_index)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		// A negative slot index is ignored.
		if (team_index < 0)	return;

		// The new layer gets the tapped slot plus this screen's save flags and scroll offset, and
		// returns them on the way back.
		UIOutCellListTeamSet next = (UIOutCellListTeamSet)UIGlobalNavigation.Instance.GNBLayerLoad( GNBLayerMode.OutCell_TeamSetting);
		next.SelectTeamPosition = team_index;
		next.LastTeamIndex = LastTeamIndex;
		next.IsModifyTeam = IsModifyTeam;
		next.SavePosition = SavePosition;
	}

	/// <summary>
	/// Matches the team setting list's save: all squads are posted, and the callback gets false
	/// after an error popup closes, or the server's success flag otherwise.
	/// </summary>
	void ApplyApiTeamSetting(System.Action<bool> onSuccess)
	{
		ApiManager apiManager = Singleton<ApiManager>.Instance;
		apiManager.ShowProgress = true;
		StartCoroutine(apiManager.ApiOutCellTeamSettingAll((ApiHttpResult result) =>
		{
			apiManager.ShowProgress = false;
			if (result.isApiError)
			{
				apiManager.ShowApiErrorPopup(result, popupBase =>
				{
					if (onSuccess != null)
						onSuccess(false);
				});
				return;
			}
			if (onSuccess != null)
				onSuccess(result.isSuccess);
		}));
	}

	void StartButtonCheck()
	{
		OutCellTeam outcell_team = dataManager.GetCurrentOutCellTeam();
		// Start needs all four slots filled; an empty slot or a char_id of 0 greys the button and
		// disables its collider.
		for (int i = 0; i < 4; i++)
		{
			UserCharacter user_char = outcell_team.GetUserCharacter(i);
			if (user_char == null || user_char.char_id == 0)
			{
				btn_start.color = Color.grey;
				btn_start.GetComponent<BoxCollider2D>().enabled = false;
				return;
			}
		}

		btn_start.color = Color.white;
		btn_start.GetComponent<BoxCollider2D>().enabled = true;
	}

	void OnClickButtonStart()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);

		// A true result from the inventory check ends the tap before any other check.
		if (Singleton<AppManager>.Instance.UserInventoryMaxCheck()) return;

		OutCellTeam outcell_team = dataManager.GetCurrentOutCellTeam();
		// Slot 0 is checked again here as the leader.
		UserCharacter liderUser = outcell_team.GetUserCharacter(0);
		if (liderUser == null || liderUser.char_id == 0)
		{
			return;
		}

		ExStageData exStage = dataManager.GetStageDataById(dataManager.SelectedStageId);

		if (exStage == null)
		{
			apiManager.ShowApiErrorPopup(-1, dataManager.GetGameText("error_data_msg"), popupBase =>
			                             {
			});
			return;
		}
		// The stage's energy cost goes through NowEventAP before being compared with the player's
		// remaining energy; too little energy shows an error and stops.
		int actionPoint = dataManager.NowEventAP(exStage.bc_cost);
		if (Singleton<AppManager>.Instance.userInfo.last_energy < actionPoint)
		{
			apiManager.ShowApiErrorPopup(-1, dataManager.GetGameText("error_action_point_lack"), popupBase =>
			                             {
			});
			return;
		}

		
		// Squads are saved first; the loading scene opens only after the save succeeds.
		OnGNBLayerChange(is_complete =>
		{
			if (is_complete)
			{
				SceneHelper.LoadScene(SceneMode.LoadingUI);
			}
		});
				
		
	}

	void OnClickButtonReset()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		int teamIndex = dataManager.currentOutCellTeam;
		// Squad 0 can't be cleared, matching its disabled reset button.
		if (teamIndex == 0)
		{
			return;
		}

		UITeamSetIcon item = ui_wrapcontent.transform.GetChild(teamIndex).GetComponent<UITeamSetIcon>();
		if (item != null)
		{
			// Clears the four slot icons and stores character id 0 in each of the squad's slots.
			// It then flags the squad as edited so the next layer change saves it.
			item.SetTeamUnit(0,null);
			item.SetTeamUnit(1,null);
			item.SetTeamUnit(2,null);
			item.SetTeamUnit(3,null);
			dataManager.SetOutCellUserCharacter(teamIndex, 0, 0);
			dataManager.SetOutCellUserCharacter(teamIndex, 1, 0);
			dataManager.SetOutCellUserCharacter(teamIndex, 2, 0);
			dataManager.SetOutCellUserCharacter(teamIndex, 3, 0);

			IsModifyTeam = true;
		}
		// Refreshes the stats and the start button; with every slot empty, the start button turns
		// grey.
		SetTeamStats();
		StartButtonCheck();
	}
}
