/*
 * Shows the tower ranking screen: a pinned row for the player's own rank, a scrolling list of
 * other entries, and a countdown to the next ranking recalculation. Two flags choose which of four
 * ranking lists is shown: this week or last week, and global or line. Every reload goes through
 * InitData. InitData resets the grid, restarts the countdown coroutine and hands off to one of
 * four loaders. Each loader either uses the cached DataManager list or fetches it through
 * ApiManager, then fills the own-rank row and sizes the grid. The grid calls
 * OnMakeReuseCellRankSlot for each visible cell, and the cell builders read the same flag-selected
 * list by index.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Unity runs Awake before Start, so every UI reference is wired before the first data load.
/// Subclasses extend this layer through the OnAwake and OnStart hooks.
/// </summary>
public class UITowerRanking : UIGNBLayer
{
	/// <summary>
	/// Used in two ways: it is the number of leading entries that get a full row each, and it is
	/// the number of entries packed into each later group row.
	/// </summary>
	private const int SINGLE_CELL_MAX = 5;

	protected Transform root = null;
	protected Transform myRank = null;

	protected Transform refreshTime = null;
	protected UIButton rankReward = null;
	protected UIButton lineRank = null;

	private UIGridReuseTower contents = null;
	private GameObject rankItem = null;
	private GameObject rankGroup = null;
	/// <summary>
	/// Whole seconds left until nextRefreshTime. CalcRefreshRemainTime writes it, and both
	/// countdown label updates read it.
	/// </summary>
	private int refreshSeconds = 0;
	private UISprite[] weekIcon = new UISprite[2];
	private UILabel[] weekLabel = new UILabel[2];

	/// <summary>
	/// While true, LoadRanking fetches from the server even if a cached list exists. It starts
	/// true, a successful fetch clears it, and CheckRefreshTime sets it again. None of the other
	/// three loaders reads it.
	/// </summary>
	private bool needRefesh = true;
	/// <summary>
	/// Chooses the last-week list over the current one in every loader, in both own-rank builders
	/// and in both cell builders.
	/// </summary>
	private bool checkLastWeek = false;
	/// <summary>
	/// Chooses the line-ranking lists and cell builder over the global ones.
	/// </summary>
	private bool checkLineRank = false;
	protected RankingType rankingType = RankingType.GLOBAL;
	/// <summary>
	/// The moment the countdown reaches zero. It is read from the first OutCellTowerInfo entry, and
	/// CheckRefreshTime may push it later.
	/// </summary>
	private DateTime nextRefreshTime;

	public enum RankingType
	{
		GLOBAL = 0,	// 전체
		LINE,		// 라인
	}

	protected virtual void OnAwake() { }
	/// <summary>
	/// The calculation date has to be set before InitData, because InitData's call to
	/// SetRefreshTime computes the countdown from nextRefreshTime.
	/// </summary>
	protected virtual void OnStart()
	{
		rankingType = RankingType.GLOBAL;
		UIGlobalNavigation.Instance.ShowGNBTitleKey("text_ranking", GNBTitleType.SubTitle, refreshTime, new Vector3(2f, 0.5f));
		nextRefreshTime = Singleton<AppManager>.Instance.OutCellTowerInfo[0].ranking_calc_date;
		InitData();
    }

    public override LayerBGType GetLayerBGType()
    {
        return LayerBGType.BG_OutCell;
    }

	void Awake()
	{
		InitUI();
		OnAwake();
	}
	void Start()
	{
		OnStart();
	}
	public void OnDestroy()
	{
		
	}

	/// <summary>
	/// Stops the named countdown coroutine before leaving. Otherwise it would keep ticking and
	/// could start a server fetch for a layer that is being closed.
	/// </summary>
	public override UIGNBLayer OnGNBLayerBack()
	{
		StopCoroutine("UpdateRefreshTime");
		return base.OnGNBLayerBack();
	}

	/// <summary>
	/// Finds child objects by fixed hierarchy paths and loads the two cell prefabs. A renamed child
	/// in the prefab makes the matching lookup return null, and the chained GetComponent call then
	/// fails.
	/// </summary>
	private void InitUI()
	{
		root = transform;
		// The scroll grid that later receives the cell count and the cell factory callback from
		// the loaders.
		contents = root.FindChild("ui_list/ui_scroll/contents").GetComponent<UIGridReuseTower>();
		rankItem = ResourceHelper.LoadPrefab("prefabs/OutcellTower/rankingItem");
		rankGroup = ResourceHelper.LoadPrefab("prefabs/OutcellTower/ui_ranking_group");
		refreshTime = root.FindChild("ui_refresh_time");

		// 이번주, 지난주
		weekLabel[0] = root.FindChild("ui_top/ui_buttons/btn_rank_type/now").GetComponent<UILabel>();
		weekLabel[1] = root.FindChild("ui_top/ui_buttons/btn_rank_type/last").GetComponent<UILabel>();
		weekIcon[0] = weekLabel[0].transform.FindChild("btn_now").GetComponent<UISprite>();
		weekIcon[1] = weekLabel[1].transform.FindChild("btn_last").GetComponent<UISprite>();

		// Both week labels share a single handler, and OnClickRankType tells them apart by
		// comparing the clicked object with weekLabel[0].
		UIEventListener.Get(weekLabel[0].gameObject).onClick = OnClickRankType;	//이 주 종합
		UIEventListener.Get(weekLabel[1].gameObject).onClick = OnClickRankType;		//작 주 종합

		lineRank = root.FindChild("ui_top/ui_buttons/btn_line").GetComponent<UIButton>();
		lineRank.onClick.Add(new EventDelegate(OnClickButtonLine));

		rankReward = root.FindChild("ui_top/ui_buttons/btn_reward").GetComponent<UIButton>();
		rankReward.onClick.Add(new EventDelegate(OnClickButtonReward));

		// line 랭킹은 우선 삭제
		lineRank.gameObject.SetActive(false);
		// With the line button hidden, the reward button is moved to the spot the line button
		// held.
		rankReward.transform.localPosition = lineRank.transform.localPosition;
	}

	/// <summary>
	/// 갱신 남은 시간 초기화
	/// </summary>
	private void SetRefreshTime()
	{
		// TimeSpan.ToString prints hours, minutes and seconds. For example, 3725 seconds shows as
		// 01:02:05, and a full day or more adds a day prefix, such as 1.01:00:00 for 90000
		// seconds.
		UILabel timeLabel = refreshTime.FindChild("time").GetComponent<UILabel>();

		CalcRefreshRemainTime();

		// A deadline that has already passed gives a negative count here, so the first label is
		// clamped to zero before the one-second loop takes over.
		timeLabel.text = TimeSpan.FromSeconds(refreshSeconds < 0 ? 0 : refreshSeconds).ToString();

		// Stopping first means repeated InitData calls never leave two countdowns running. A
		// coroutine started by string name can be stopped by that same name.
		StopCoroutine("UpdateRefreshTime");
        StartCoroutine("UpdateRefreshTime");
	}

	// 남은 초 셋팅
	private int CalcRefreshRemainTime()
	{
		// The cast truncates toward zero and then one is added. With 59.4 seconds left the result
		// is 59 + 1 = 60. With the deadline 0.5 seconds past it is 0 + 1 = 1, and 2.3 seconds past
		// it is -2 + 1 = -1. So the fetch only fires once the deadline is at least two seconds
		// past.
		refreshSeconds = (int)(nextRefreshTime - Singleton<TimeManager>.Instance.Now).TotalSeconds + 1;
		return refreshSeconds;
	}

	/// <summary>
	/// Runs after the event info has been fetched again. It marks the global ranking for a new
	/// fetch and re-reads the next calculation date.
	/// </summary>
	private void CheckRefreshTime()
	{
		needRefesh = true;
		nextRefreshTime = Singleton<AppManager>.Instance.OutCellTowerInfo[0].ranking_calc_date;
		// If the server's calculation date is already in the past, the countdown target moves five
		// minutes ahead. Without this, the next countdown would hit zero right away and fetch
		// again on every restart.
		if (nextRefreshTime < Singleton<TimeManager>.Instance.Now)
		{
			nextRefreshTime = nextRefreshTime.AddMinutes(5);
		}
	}

	/// <summary>
	/// 남은 시간 갱신 하기
	/// </summary>
	private IEnumerator UpdateRefreshTime()
	{
		// Ticks once per second until the remaining time goes negative. It then starts one
		// event-info fetch and leaves the loop, and a successful fetch starts a new countdown
		// through InitData.
		while (true)
		{
			yield return new WaitForSeconds(1);

			if (CalcRefreshRemainTime() < 0)
			{
				ApiManager api = Singleton<ApiManager>.Instance;

				// The progress indicator stays on until the callback runs. Every result branch
				// turns it off first.
				api.ShowProgress = true;
				StartCoroutine(api.ApiOutCellEventInfo((result) =>
				{
					api.ShowProgress = false;
					if (result.isHttpStatusError)
					{
						// api상태가 실패일경우
						OnGNBLayerBack();
					}
					else if (result.isApiError)
					{
						//해당 API에서 지정한 에러 입니다
						api.ShowApiErrorPopup(result, (popupBase) =>
						{
							OnGNBLayerBack();
						});
					}
					else if (result.isSuccess)
					{
						// The order matters. CheckRefreshTime has to set the new deadline and the
						// refresh flag before InitData restarts the countdown and picks the
						// loader.
						CheckRefreshTime();
						InitData();
					}
				}));

				// Leaving here stops this coroutine, so no second fetch can start while the first
				// is still pending.
				break;
			}

			// refreshSeconds was just recomputed and checked to be zero or more, so no clamp is
			// needed here.
			UILabel timeLabel = refreshTime.FindChild("time").GetComponent<UILabel>();
			timeLabel.text = TimeSpan.FromSeconds(refreshSeconds).ToString();
		}
	}

	/// <summary>
	/// 네트워크 통신 후 랭킹 초기화
	/// </summary>
	void InitData()
	{
		ApiManager api = Singleton<ApiManager>.Instance;
		api.ShowProgress = true;

		// The old cells are cleared before the new list is loaded, so no entries from the previous
		// mode stay visible while a request is pending.
		contents.ClearGrid();
		SetRefreshTime();

		// The two flags pick one of four loaders: neither flag means this week global, last week
		// only means last week global, line only means this week line, and both mean last week
		// line.
		if(!checkLineRank && !checkLastWeek) LoadRanking();
		else if (!checkLineRank && checkLastWeek) LoadRankingLastWeek();
		else if (checkLineRank && !checkLastWeek) LoadRankingLine();
		else LoadRankingLineLastWeek();
	}

	/// <summary>
	/// Loads the current-week global ranking. It fetches from the server when needRefesh is set or
	/// nothing is cached. Otherwise it builds straight from DataManager.OutCellRankingList without
	/// a request.
	/// </summary>
	private void LoadRanking()
	{
		ApiManager api = Singleton<ApiManager>.Instance;
		if (needRefesh || Singleton<DataManager>.Instance.OutCellRankingList == null)
		{
			StartCoroutine(api.ApiOutCellRanking((result) =>
			{
				api.ShowProgress = false;
				if (result.isHttpStatusError)
				{
					OnGNBLayerBack();
				}
				else if (result.isApiError)
				{
					api.ShowApiErrorPopup(result, (popupBase) =>
					{
						OnGNBLayerBack();
					});
				}
				else if (result.isSuccess)
				{
					// Later reloads, such as toggling back from last week, use the cached list
					// until CheckRefreshTime marks it stale again.
					needRefesh = false;

					MakeMyRankSlot();

					// The grid gets one cell for each of the first five entries, plus one group
					// cell per started block of five after that. For example, 23 entries gives
					// ceil((23 - 5) / 5) = ceil(3.6) = 4 groups, so 5 + 4 = 9 cells. A count of
					// five or fewer is used as it is.
					int cnt = Singleton<DataManager>.Instance.OutCellRankingList.Count;
					// An empty list leaves the grid cleared and sets no drag view. The own-rank
					// row is still filled.
					if (cnt > 0)
					{
						if (cnt > SINGLE_CELL_MAX)
						{
							cnt = Mathf.CeilToInt((cnt - SINGLE_CELL_MAX) / (float)SINGLE_CELL_MAX) + SINGLE_CELL_MAX;
						}

						contents.InitGrid(cnt, OnMakeReuseCellRankSlot);
						contents.SetDragView(root.FindChild("ui_list/ui_scroll_drag"));
					}
				}
			}));
		}
		else
		{
			api.ShowProgress = false;

			MakeMyRankSlot();

			int cnt = Singleton<DataManager>.Instance.OutCellRankingList.Count;
			if (cnt > 0)
			{
				if (cnt > SINGLE_CELL_MAX)
				{
					cnt = Mathf.CeilToInt((cnt - SINGLE_CELL_MAX) / (float)SINGLE_CELL_MAX) + SINGLE_CELL_MAX;
				}

				contents.InitGrid(cnt, OnMakeReuseCellRankSlot);
				contents.SetDragView(root.FindChild("ui_list/ui_scroll_drag"));
			}
		}
	}

	/// <summary>
	/// Uses the last-week global list whenever it is cached and not empty. Unlike the current-week
	/// path, needRefesh is not read here, so a cached last-week list is reused until something
	/// outside this class replaces it.
	/// </summary>
	private void LoadRankingLastWeek()
	{
		ApiManager api = Singleton<ApiManager>.Instance;
		if (Singleton<DataManager>.Instance.OutCellRankingListLastWeek != null 
			&& Singleton<DataManager>.Instance.OutCellRankingListLastWeek.Count > 0)
		{
			api.ShowProgress = false;

			MakeMyRankSlot();

			int cnt = Singleton<DataManager>.Instance.OutCellRankingListLastWeek.Count;
			if (cnt > 0)
			{
				if (cnt > SINGLE_CELL_MAX)
				{
					cnt = Mathf.CeilToInt((cnt - SINGLE_CELL_MAX) / (float)SINGLE_CELL_MAX) + SINGLE_CELL_MAX;
				}

				contents.InitGrid(cnt, OnMakeReuseCellRankSlot);
				contents.SetDragView(root.FindChild("ui_list/ui_scroll_drag"));
			}
		}
		else
		{
			// A missing or empty cache means a fetch. The callback then builds from the list that
			// DataManager holds after the request.
			StartCoroutine(api.ApiOutCellRankingLastWeek((result) =>
			{
				api.ShowProgress = false;
				if (result.isHttpStatusError)
				{
					OnGNBLayerBack();
				}
				else if (result.isApiError)
				{
					api.ShowApiErrorPopup(result, (popupBase) =>
					{
						OnGNBLayerBack();
					});
				}
				else if (result.isSuccess)
				{
					MakeMyRankSlot();

					int cnt = Singleton<DataManager>.Instance.OutCellRankingListLastWeek.Count;
					if (cnt > 0)
					{
						if (cnt > SINGLE_CELL_MAX)
						{
							cnt = Mathf.CeilToInt((cnt - SINGLE_CELL_MAX) / (float)SINGLE_CELL_MAX) + SINGLE_CELL_MAX;
						}

						contents.InitGrid(cnt, OnMakeReuseCellRankSlot);
						contents.SetDragView(root.FindChild("ui_list/ui_scroll_drag"));
					}
				}
			}));
		}
	}

	/// <summary>
	/// The current-week line ranking has no cache check, so every InitData in this mode sends a
	/// request.
	/// </summary>
	private void LoadRankingLine()
	{
		ApiManager api = Singleton<ApiManager>.Instance;
		StartCoroutine(api.ApiOutCellRankingWithLine((result) =>
		{
			api.ShowProgress = false;
			if (result.isHttpStatusError)
			{
				OnGNBLayerBack();
			}
			else if (result.isApiError)
			{
				api.ShowApiErrorPopup(result, (popupBase) =>
				{
					OnGNBLayerBack();
				});
			}
			else if (result.isSuccess)
			{
				// The own-rank row comes from searching this list for the player's id, not from a
				// separate own-rank record.
				MakeMyLineRankSlot();

				int cnt = Singleton<DataManager>.Instance.OutCellRankingLineList.Count;
				if (cnt > 0)
				{
					if (cnt > SINGLE_CELL_MAX)
					{
						cnt = Mathf.CeilToInt((cnt - SINGLE_CELL_MAX) / (float)SINGLE_CELL_MAX) + SINGLE_CELL_MAX;
					}

					contents.InitGrid(cnt, OnMakeReuseCellRankSlot);
					contents.SetDragView(root.FindChild("ui_list/ui_scroll_drag"));
				}
			}
		}));
	}

	/// <summary>
	/// Follows the same cache-or-fetch pattern as the last-week global loader, but for the line
	/// list and the line builders.
	/// </summary>
	private void LoadRankingLineLastWeek()
	{
		ApiManager api = Singleton<ApiManager>.Instance;
		if (Singleton<DataManager>.Instance.OutCellRankingLineListLastWeek != null
			&& Singleton<DataManager>.Instance.OutCellRankingLineListLastWeek.Count > 0)
		{
			api.ShowProgress = false;

			MakeMyLineRankSlot();

			int cnt = Singleton<DataManager>.Instance.OutCellRankingLineListLastWeek.Count;
			if (cnt > 0)
			{
				if (cnt > SINGLE_CELL_MAX)
				{
					cnt = Mathf.CeilToInt((cnt - SINGLE_CELL_MAX) / (float)SINGLE_CELL_MAX) + SINGLE_CELL_MAX;
				}

				contents.InitGrid(cnt, OnMakeReuseCellRankSlot);
				contents.SetDragView(root.FindChild("ui_list/ui_scroll_drag"));
			}
		}
		else
		{
			StartCoroutine(api.ApiOutCellRankingWithLineLastWeek((result) =>
			{
				api.ShowProgress = false;
				if (result.isHttpStatusError)
				{
					OnGNBLayerBack();
				}
				else if (result.isApiError)
				{
					api.ShowApiErrorPopup(result, (popupBase) =>
					{
						OnGNBLayerBack();
					});
				}
				else if (result.isSuccess)
				{
					MakeMyLineRankSlot();

					int cnt = Singleton<DataManager>.Instance.OutCellRankingLineListLastWeek.Count;
					if (cnt > 0)
					{
						if (cnt > SINGLE_CELL_MAX)
						{
							cnt = Mathf.CeilToInt((cnt - SINGLE_CELL_MAX) / (float)SINGLE_CELL_MAX) + SINGLE_CELL_MAX;
						}

						contents.InitGrid(cnt, OnMakeReuseCellRankSlot);
						contents.SetDragView(root.FindChild("ui_list/ui_scroll_drag"));
					}
				}
			}));
		}
	}

	protected void SetResizeScroll(int width, int height)
	{
	}

	/// <summary>
	/// 내 랭킹 셋팅
	/// </summary>
	private void MakeMyRankSlot()
	{
		myRank = root.FindChild("ui_top/ui_my_rank/rankingItem");

		ApiOutCellRankingInfo rankingInfo = null;
		if (checkLastWeek) rankingInfo = Singleton<DataManager>.Instance.OutCellMyRankingLastWeek;
		else rankingInfo = Singleton<DataManager>.Instance.OutCellMyRanking;

		UILabel diffRank = myRank.FindChild("ui_top/diff_ranking").GetComponent<UILabel>();
		UILabel myRanking = myRank.FindChild("ui_top/ui_myranking").GetComponent<UILabel>();
		Transform newRank = myRank.FindChild("ui_top/ui_ranking_icon");
		GameObject unitSlot = null;
		// The unit slot prefab is added only once. On later reloads the existing child is found
		// and reused, so repeated loads do not stack slots.
		if (myRank.FindChild("ui_unit_slot/ui_unit_slot") == null)
		{
			unitSlot = NGUITools.AddChild(myRank.FindChild("ui_unit_slot").gameObject, ResourceHelper.LoadPrefab("prefabs/Unit/ui_unit_slot"));
			unitSlot.name = "ui_unit_slot";
		} else unitSlot = myRank.FindChild("ui_unit_slot/ui_unit_slot").gameObject;
		unitSlot.SetActive(true);
		Transform contents = myRank.FindChild("ui_contents");
		UILabel floor = contents.FindChild("floor/user").GetComponent<UILabel>();
		UILabel turn = contents.FindChild("turn/user").GetComponent<UILabel>();
		UILabel time = contents.FindChild("time/user").GetComponent<UILabel>();

		UIFriendProfile profile = myRank.FindChild("ui_unit_slot/frame").GetComponent<UIFriendProfile>();
		// The global row always shows the unit slot and never the profile picture.
		profile.gameObject.SetActive(false);

		UIUnitSlot slot = unitSlot.GetComponent<UIUnitSlot>();
		slot.sortInfoType = UIPopupUnitSort.SortMode;
		slot.showNewIcon = false;
		slot.onClick = OnClickUnitSlot;
		slot.onLongClick = OnClickUnitDetail;
		// With no ranking record, the row shows the first character of the current out-cell team.
		// If there is no such team, it falls back to the current battle team.
		if (rankingInfo == null)
		{
			myRanking.text = "---";
			floor.text = "---";
			turn.text = "---";
			time.text = "---";
			diffRank.text = "(---)";

            OutCellTeam outCellTeam = Singleton<DataManager>.Instance.GetCurrentOutCellTeam();

            if (outCellTeam != null)
            {
                slot.SetUserCharacter(outCellTeam.GetUserCharacter(0), true);
            }
            else
            {
                slot.SetUserCharacter(Singleton<DataManager>.Instance.GetCurrentBattleTeam().GetUserCharacter(0), true);
            }

            unitSlot.transform.FindChild("ui_slot_frame/ui_luck").gameObject.SetActive(false);
            unitSlot.transform.FindChild("ui_slot_frame/ui_info_bar").gameObject.SetActive(false);

        }
		else
		{
			// A leader_id of zero is treated as having no leader, and the team fallback is used
			// instead.
			if (rankingInfo.leader_id != 0)
			{
				ExCharacterData leaderData = Singleton<DataManager>.Instance.GetExportCharacter(rankingInfo.leader_id);
				slot.SetUserCharacter(new UserCharacter(leaderData), true);
			}
			else
			{
				OutCellTeam outCellTeam = Singleton<DataManager>.Instance.GetCurrentOutCellTeam();
				if (outCellTeam != null)
				{
					slot.SetUserCharacter(outCellTeam.GetUserCharacter(0), true);
				}
				else
				{
					slot.SetUserCharacter(Singleton<DataManager>.Instance.GetCurrentBattleTeam().GetUserCharacter(0), true);
				}
			}

			unitSlot.transform.FindChild("ui_slot_frame/ui_luck").gameObject.SetActive(false);
			unitSlot.transform.FindChild("ui_slot_frame/ui_info_bar").gameObject.SetActive(false);

			// A positive diff means the rank number got smaller. For example, a previous rank of
			// 10 and a rank of 7 give 3, shown with the up marker as 3. A previous rank of 4 and a
			// rank of 9 give -5, shown with the down marker and the absolute value 5.
			int diff = rankingInfo.prev_rank - rankingInfo.rank;
			// A previous rank of zero is treated as no earlier rank, so no change is shown.
			if (rankingInfo.prev_rank == 0)
			{
				diff = 0;
			}
			if (diff == 0)
			{
				diffRank.text = "(---)";
			}
			else
			{
				string upColor = "[FF0000FF](▲";
				string downColor = "[288ADDFF](▼";
				diffRank.text = string.Format("{0}{1})", diff < 0 ? downColor : upColor, Mathf.Abs(diff));
            }

			// A rank of zero overrides everything set above, including the change text, with
			// placeholders.
			if (rankingInfo.rank == 0)
			{
				myRanking.text = "---";
				floor.text = "---";
				turn.text = "---";
				time.text = "---";
				diffRank.text = "(---)";
			}
			else
			{
				myRanking.text = string.Format(Singleton<DataManager>.Instance.GetGameText("text_ranking2"), rankingInfo.rank);
				floor.text = string.Format(Singleton<DataManager>.Instance.GetGameText("text_outcell_floor"), rankingInfo.high_stage_no);
				turn.text = string.Format(Singleton<DataManager>.Instance.GetGameText("text_outcell_turn"), rankingInfo.total_turn);
				TimeSpan playTime = TimeSpan.FromSeconds(rankingInfo.total_time);
				time.text = playTime.ToString();
			}
		}
	}
	/// <summary>
	/// Builds the same pinned row in line mode. The player's entry is found by scanning the
	/// selected line list for a user_id equal to the logged-in user_oid, and the first match wins.
	/// A player not in the list gets placeholders and the team leader, the same as a missing global
	/// record.
	/// </summary>
	private void MakeMyLineRankSlot()
	{
		myRank = root.FindChild("ui_top/ui_my_rank/rankingItem");

		ApiOutCellRankingLineInfo rankingInfo = null;
		List<ApiOutCellRankingLineInfo> tempData;
		if (checkLastWeek) tempData = Singleton<DataManager>.Instance.OutCellRankingLineListLastWeek;
		else tempData = Singleton<DataManager>.Instance.OutCellRankingLineList;

		// tempData is used without a null check. This relies on the loader calling this method
		// only after the selected line list has been filled.
		for (int i = 0; i < tempData.Count; i++)
		{
			if(tempData[i].user_id == Singleton<AppManager>.Instance.userInfo.user_oid)
			{
				rankingInfo = tempData[i];
				break;
			}
		}


		UILabel diffRank = myRank.FindChild("ui_top/diff_ranking").GetComponent<UILabel>();
		UILabel myRanking = myRank.FindChild("ui_top/ui_myranking").GetComponent<UILabel>();
		Transform newRank = myRank.FindChild("ui_top/ui_ranking_icon");
		GameObject unitSlot = null;
		if (myRank.FindChild("ui_unit_slot/ui_unit_slot") == null)
		{
			unitSlot = NGUITools.AddChild(myRank.FindChild("ui_unit_slot").gameObject, ResourceHelper.LoadPrefab("prefabs/Unit/ui_unit_slot"));
			unitSlot.name = "ui_unit_slot";
		} else unitSlot = myRank.FindChild("ui_unit_slot/ui_unit_slot").gameObject;
		unitSlot.SetActive(true);
		Transform contents = myRank.FindChild("ui_contents");
		UILabel floor = contents.FindChild("floor/user").GetComponent<UILabel>();
		UILabel turn = contents.FindChild("turn/user").GetComponent<UILabel>();
		UILabel time = contents.FindChild("time/user").GetComponent<UILabel>();
		UIUnitSlot slot = unitSlot.GetComponent<UIUnitSlot>();
		slot.sortInfoType = UIPopupUnitSort.SortMode;
		slot.showNewIcon = false;
		slot.onClick = OnClickUnitSlot;
		slot.onLongClick = OnClickUnitDetail;
		UIFriendProfile profile = myRank.FindChild("ui_unit_slot/frame").GetComponent<UIFriendProfile>();
		if (rankingInfo == null)
		{
			myRanking.text = "---";
			floor.text = "---";
			turn.text = "---";
			time.text = "---";
			diffRank.text = "(---)";
			OutCellTeam outCellTeam = Singleton<DataManager>.Instance.GetCurrentOutCellTeam();
			if (outCellTeam != null)
			{
				slot.SetUserCharacter(outCellTeam.GetUserCharacter(0), true);
			}
			else
			{
				slot.SetUserCharacter(Singleton<DataManager>.Instance.GetCurrentBattleTeam().GetUserCharacter(0), true);
			}
			unitSlot.transform.FindChild("ui_slot_frame/ui_luck").gameObject.SetActive(false);
			unitSlot.transform.FindChild("ui_slot_frame/ui_info_bar").gameObject.SetActive(false);
		}
		else
		{
			// A matching entry swaps the unit slot for the profile frame and loads its picture
			// from pictureUrl.
			unitSlot.SetActive(false);
			profile.gameObject.SetActive(true);
			profile.SetTexture(rankingInfo.pictureUrl);

			int diff = rankingInfo.prev_rank - rankingInfo.rank;
			if (rankingInfo.prev_rank == 0)
			{
				diff = 0;
			}
			if (diff == 0)
			{
				diffRank.text = "(---)";
			}
			else
			{
				string upColor = "[FF0000FF](▲";
				string downColor = "[288ADDFF](▼";
				diffRank.text = string.Format("{0}{1})", diff < 0 ? downColor : upColor, Mathf.Abs(diff));
			}

			if (rankingInfo.rank == 0)
			{
				myRanking.text = "---";
				floor.text = "---";
				turn.text = "---";
				time.text = "---";
				diffRank.text = "(---)";
			}
			else
			{
				myRanking.text = string.Format(Singleton<DataManager>.Instance.GetGameText("text_ranking2"), rankingInfo.rank);
				floor.text = string.Format(Singleton<DataManager>.Instance.GetGameText("text_outcell_floor"), rankingInfo.high_stage_no);
				turn.text = string.Format(Singleton<DataManager>.Instance.GetGameText("text_outcell_turn"), rankingInfo.total_turn);
				TimeSpan playTime = TimeSpan.FromSeconds(rankingInfo.total_time);
				time.text = playTime.ToString();
			}
		}
	}


	/// <summary>
	/// This is the factory callback the grid receives through InitGrid. checkLineRank is read each
	/// time a cell is built, not when the grid is created.
	/// </summary>
	GameObject OnMakeReuseCellRankSlot(GameObject reuseCell, int index)
	{
		if (checkLineRank) return MakeReuseSlotWithLineRank(reuseCell, index);
		return MakeReuseSlot(reuseCell, index);
	}

	/// <summary>
	/// Builds or refills a global ranking cell. Indices below SINGLE_CELL_MAX are single rows
	/// holding the entry at that index. Higher indices are group rows of five entries each. When
	/// reuseCell is null a new cell is instantiated from the matching prefab; otherwise the cell
	/// that was passed in is refilled in place.
	/// </summary>
	GameObject MakeReuseSlot(GameObject reuseCell, int index)
	{
		if (index < SINGLE_CELL_MAX)
		{
			// A unit slot and the click handler are only attached when the cell is created, and
			// refills use the objects that are already there.
			if (reuseCell == null)
			{
				reuseCell = GameObject.Instantiate(rankItem);
				GameObject unitSlot = NGUITools.AddChild(reuseCell.transform.FindChild("ui_unit_slot").gameObject, ResourceHelper.LoadPrefab("prefabs/Unit/ui_unit_slot"));
				unitSlot.name = "ui_unit_slot";
				UIEventListener.Get(reuseCell).onClick = OnClickRankSlot;
			}

			Transform newRanking = reuseCell.transform.FindChild("ui_top/ui_ranking_icon");
			// The top-three icon is hidden before filling, so a reused cell that held a top-three
			// entry does not keep its icon.
			newRanking.gameObject.SetActive(false);

			ApiOutCellRankingInfo rankingInfo = null;
			// The index goes straight into the list. This holds up because the grid count never
			// gives a single-row index at or beyond the list size when the list has five or more
			// entries, and equals the list size when it has fewer.
			if (checkLastWeek) rankingInfo = Singleton<DataManager>.Instance.OutCellRankingListLastWeek[index];
			else rankingInfo = Singleton<DataManager>.Instance.OutCellRankingList[index];

			UILabel nickName = reuseCell.transform.FindChild("ui_top/nickname").GetComponent<UILabel>();
			UILabel diffRank = reuseCell.transform.FindChild("ui_top/diff_ranking").GetComponent<UILabel>();
			UILabel myRanking = reuseCell.transform.FindChild("ui_ranking_num").GetComponent<UILabel>();
			UILabel floor = reuseCell.transform.FindChild("ui_contents/floor/user").GetComponent<UILabel>();
			UILabel turn = reuseCell.transform.FindChild("ui_contents/turn/user").GetComponent<UILabel>();
			UILabel time = reuseCell.transform.FindChild("ui_contents/time/user").GetComponent<UILabel>();

			// 순위 변동
			int diff = rankingInfo.prev_rank - rankingInfo.rank;
			if (rankingInfo.prev_rank == 0)
			{
				diff = 0;
			}
			if (diff == 0)
			{
				diffRank.text = "(---)";
			}
			else
			{
				string upColor = "[FF0000FF](▲";
				string downColor = "[288ADDFF](▼";
				diffRank.text = string.Format("{0}{1})", diff < 0 ? downColor : upColor, Mathf.Abs(diff));
			}

			// A rank of zero hides the number, shows placeholders and swaps the unit slot for the
			// empty frame.
			if (rankingInfo.rank == 0)
			{
				myRanking.gameObject.SetActive(false);
				floor.text = "---";
				turn.text = "---";
				time.text = "---";
				nickName.text = "---";
				diffRank.text = "(---)";
				reuseCell.transform.FindChild("ui_unit_slot/ui_unit_slot").gameObject.SetActive(false);
				reuseCell.transform.FindChild("ui_unit_slot/frame").gameObject.SetActive(true);
			}
			else
			{
				nickName.text = rankingInfo.nickname;

				//순위에 따른 대응
				if (rankingInfo.rank > 3)
				{
					myRanking.text = rankingInfo.rank.ToString();
					myRanking.gameObject.SetActive(true);
				}
				else
				{
					myRanking.gameObject.SetActive(false);
					newRanking.gameObject.SetActive(true);
					newRanking.FindChild("1").gameObject.SetActive(false);
					newRanking.FindChild("2").gameObject.SetActive(false);
					newRanking.FindChild("3").gameObject.SetActive(false);
					GameObject rankIcon = newRanking.FindChild(rankingInfo.rank.ToString()).gameObject;
					if (rankIcon != null)
					{
						rankIcon.SetActive(true);
					}
				}

				floor.text = string.Format(Singleton<DataManager>.Instance.GetGameText("text_outcell_floor"), rankingInfo.high_stage_no);
				turn.text = string.Format(Singleton<DataManager>.Instance.GetGameText("text_outcell_turn"), rankingInfo.total_turn);
				TimeSpan playTime = TimeSpan.FromSeconds(rankingInfo.total_time);
				time.text = playTime.ToString();

				if (rankingInfo.leader_id != 0)
				{
					reuseCell.transform.FindChild("ui_unit_slot/frame").gameObject.SetActive(false);
					UIUnitSlot slot = reuseCell.transform.FindChild("ui_unit_slot/ui_unit_slot").GetComponent<UIUnitSlot>();
					slot.gameObject.SetActive(true);
					slot.sortInfoType = UIPopupUnitSort.SortMode;
					slot.showNewIcon = false;
					slot.onClick = OnClickUnitSlot;
					slot.onLongClick = OnClickUnitDetail;
					ExCharacterData leaderData = Singleton<DataManager>.Instance.GetExportCharacter(rankingInfo.leader_id);

					// The leader is shown through a synthetic unit with the character's maximum
					// boost values. Its experience is one below next_exp of the max-level entry
					// for its grade, so it sits just under that entry's threshold.
					ApiUserUnit apiUserUnit = new ApiUserUnit();
					apiUserUnit.activeskill_uid = leaderData.skillActive;

					apiUserUnit.boost_attack = leaderData.max_boost_attack;
					apiUserUnit.boost_distance = leaderData.max_boost_distance;
					apiUserUnit.boost_hp = leaderData.max_boost_hp;
					apiUserUnit.ultimateskill_uid = leaderData.skillUltimate;
					apiUserUnit.unit_total_exp = Singleton<DataManager>.Instance.FindUnitMaxLevel(leaderData.grade).next_exp - 1;
					apiUserUnit.unit_id = leaderData.char_id;

					slot.SetUserCharacter(new UserCharacter(apiUserUnit), true);
					slot.transform.FindChild("ui_slot_frame/ui_info_bar").gameObject.SetActive(false);
				}
				else
				{
					reuseCell.transform.FindChild("ui_unit_slot/ui_unit_slot").gameObject.SetActive(false);
					reuseCell.transform.FindChild("ui_unit_slot/frame").gameObject.SetActive(true);
				}
			}
		}
		else
		{
			if (reuseCell == null)
			{
				reuseCell = GameObject.Instantiate(rankGroup);
				UIEventListener.Get(reuseCell).onClick = OnClickRankSlot;
			}

			// Maps a group cell to the 1-based position of its first entry. For example, index 5
			// gives (1 * 5) + 1 = 6, so the cell covers entries 6 to 10. Index 8 gives (4 * 5) + 1
			// = 21, so it covers 21 to 25.
			int start = ((index - SINGLE_CELL_MAX + 1) * SINGLE_CELL_MAX) + 1;

			List<ApiOutCellRankingInfo> rankingInfo = null;
			if (checkLastWeek) rankingInfo = Singleton<DataManager>.Instance.OutCellRankingListLastWeek;
			else rankingInfo = Singleton<DataManager>.Instance.OutCellRankingList;

			for (int i = 0; i < SINGLE_CELL_MAX; ++i)
			{
				int value = start + i;
				// The five rows inside a group prefab are found by the child names 1 to 5 under
				// contents.
				string transformPath = "contents/" + (i + 1).ToString();
				Transform thisSlot = reuseCell.transform.FindChild(transformPath);
				UILabel rank = thisSlot.FindChild("rank").GetComponent<UILabel>();
				UILabel nicName = thisSlot.FindChild("id").GetComponent<UILabel>();
				UILabel floor = thisSlot.FindChild("floor").GetComponent<UILabel>();
				UILabel turn = thisSlot.FindChild("turn").GetComponent<UILabel>();
				UILabel time = thisSlot.FindChild("time").GetComponent<UILabel>();
				// Positions past the end of the list show placeholders. With 23 entries, the last
				// group fills 21 to 23 and leaves two rows blank.
				if (value <= rankingInfo.Count)
				{
					ApiOutCellRankingInfo info = rankingInfo[value - 1];
					if (info.rank == 0)
					{
						rank.text = "---";
						nicName.text = "---";
						floor.text = "---";
						turn.text = "---";
						time.text = "---";
					}
					else
					{
						// The group row label shows the list position, not info.rank. Shown rank
						// numbers therefore match server ranks only when the list is in rank
						// order.
						rank.text = string.Format(Singleton<DataManager>.Instance.GetGameText("text_ranking2"), value);
						nicName.text = info.nickname;
						// Group rows show bare numbers, while single rows format them with the
						// floor and turn text templates.
						floor.text = string.Format("{0}", info.high_stage_no);
						turn.text = string.Format("{0}", info.total_turn);
						TimeSpan playTime = TimeSpan.FromSeconds(info.total_time);
						time.text = playTime.ToString();
					}
				}
				else
				{
					rank.text = "---";
					nicName.text = "---";
					floor.text = "---";
					turn.text = "---";
					time.text = "---";
				}
			}
		}

		return reuseCell;
	}

	/// <summary>
	/// Builds the line-ranking version of the cell, with the same single-row and group-row split
	/// and the same index math as MakeReuseSlot. Single rows show the entry's profile picture
	/// instead of a leader unit.
	/// </summary>
	GameObject MakeReuseSlotWithLineRank(GameObject reuseCell, int index)
	{
		if (index < SINGLE_CELL_MAX)
		{
			UIFriendProfile profile;
			// The profile component is added only when the cell is created. A reused cell is
			// expected to already carry it from that first build.
			if (reuseCell == null)
			{
				reuseCell = GameObject.Instantiate(rankItem);
				UIEventListener.Get(reuseCell).onClick = OnClickRankSlot;
				profile = reuseCell.transform.FindChild("ui_unit_slot/frame").gameObject.AddComponent<UIFriendProfile>();
			}
			else profile = reuseCell.transform.FindChild("ui_unit_slot/frame").GetComponent<UIFriendProfile>();

			Transform newRanking = reuseCell.transform.FindChild("ui_top/ui_ranking_icon");
			newRanking.gameObject.SetActive(false);

			ApiOutCellRankingLineInfo rankingInfo = null;
			if (checkLastWeek) rankingInfo = Singleton<DataManager>.Instance.OutCellRankingLineListLastWeek[index];
			else rankingInfo = Singleton<DataManager>.Instance.OutCellRankingLineList[index];

			UILabel nickName = reuseCell.transform.FindChild("ui_top/nickname").GetComponent<UILabel>();
			UILabel diffRank = reuseCell.transform.FindChild("ui_top/diff_ranking").GetComponent<UILabel>();
			UILabel myRanking = reuseCell.transform.FindChild("ui_ranking_num").GetComponent<UILabel>();
			UILabel floor = reuseCell.transform.FindChild("ui_contents/floor/user").GetComponent<UILabel>();
			UILabel turn = reuseCell.transform.FindChild("ui_contents/turn/user").GetComponent<UILabel>();
			UILabel time = reuseCell.transform.FindChild("ui_contents/time/user").GetComponent<UILabel>();

			// 순위 변동
			int diff = rankingInfo.prev_rank - rankingInfo.rank;
			if (rankingInfo.prev_rank == 0)
			{
				diff = 0;
			}
			if (diff == 0)
			{
				diffRank.text = "(---)";
			}
			else
			{
				string upColor = "[FF0000FF](▲";
				string downColor = "[288ADDFF](▼";
				diffRank.text = string.Format("{0}{1})", diff < 0 ? downColor : upColor, Mathf.Abs(diff));
			}

			if (rankingInfo.rank == 0)
			{
				myRanking.gameObject.SetActive(false);
				floor.text = "---";
				turn.text = "---";
				time.text = "---";
				nickName.text = "---";
				diffRank.text = "(---)";
				Transform lineUnitSlot = reuseCell.transform.FindChild("ui_unit_slot/ui_unit_slot");
				// This prefab gets no unit slot child in line mode, so the lookup is null-checked
				// before it is hidden.
				if (lineUnitSlot != null) lineUnitSlot.gameObject.SetActive(false);
				reuseCell.transform.FindChild("ui_unit_slot/frame").gameObject.SetActive(true);
			}
			else
			{
				nickName.text = rankingInfo.displayName;

				//순위에 따른 대응
				if (rankingInfo.rank > 3)
				{
					myRanking.text = rankingInfo.rank.ToString();
					myRanking.gameObject.SetActive(true);
				}
				else
				{
					myRanking.gameObject.SetActive(false);
					newRanking.gameObject.SetActive(true);
					newRanking.FindChild("1").gameObject.SetActive(false);
					newRanking.FindChild("2").gameObject.SetActive(false);
					newRanking.FindChild("3").gameObject.SetActive(false);
					GameObject rankIcon = newRanking.FindChild(rankingInfo.rank.ToString()).gameObject;
					if (rankIcon != null)
					{
						rankIcon.SetActive(true);
					}
				}

				floor.text = string.Format(Singleton<DataManager>.Instance.GetGameText("text_outcell_floor"), rankingInfo.high_stage_no);
				turn.text = string.Format(Singleton<DataManager>.Instance.GetGameText("text_outcell_turn"), rankingInfo.total_turn);
				TimeSpan playTime = TimeSpan.FromSeconds(rankingInfo.total_time);
				time.text = playTime.ToString();

				// Setting the picture on every refill replaces whatever image the reused cell
				// showed for its previous entry.
				profile.SetTexture(rankingInfo.pictureUrl);
			}

			
		}
		else
		{
			if (reuseCell == null)
			{
				reuseCell = GameObject.Instantiate(rankGroup);
				UIEventListener.Get(reuseCell).onClick = OnClickRankSlot;
			}

			// Uses the same position mapping as the global group rows. Index 5 starts at entry 6.
			int start = ((index - SINGLE_CELL_MAX + 1) * SINGLE_CELL_MAX) + 1;

			List<ApiOutCellRankingLineInfo> rankingInfo = null;
			if (checkLastWeek) rankingInfo = Singleton<DataManager>.Instance.OutCellRankingLineListLastWeek;
			else rankingInfo = Singleton<DataManager>.Instance.OutCellRankingLineList;

			for (int i = 0; i < SINGLE_CELL_MAX; ++i)
			{
				int value = start + i;
				string transformPath = "contents/" + (i + 1).ToString();
				Transform thisSlot = reuseCell.transform.FindChild(transformPath);
				UILabel rank = thisSlot.FindChild("rank").GetComponent<UILabel>();
				UILabel nicName = thisSlot.FindChild("id").GetComponent<UILabel>();
				UILabel floor = thisSlot.FindChild("floor").GetComponent<UILabel>();
				UILabel turn = thisSlot.FindChild("turn").GetComponent<UILabel>();
				UILabel time = thisSlot.FindChild("time").GetComponent<UILabel>();

				if (value <= rankingInfo.Count)
				{
					ApiOutCellRankingLineInfo info = rankingInfo[value - 1];
					if (info.rank == 0)
					{
						rank.text = "---";
						nicName.text = "---";
						floor.text = "---";
						turn.text = "---";
						time.text = "---";
					}
					else
					{
						rank.text = string.Format(Singleton<DataManager>.Instance.GetGameText("text_ranking2"), value);
						nicName.text = info.displayName;
						floor.text = string.Format("{0}", info.high_stage_no);
						turn.text = string.Format("{0}", info.total_turn);
						TimeSpan playTime = TimeSpan.FromSeconds(info.total_time);
						time.text = playTime.ToString();
					}
				}
				else
				{
					rank.text = "---";
					nicName.text = "---";
					floor.text = "---";
					turn.text = "---";
					time.text = "---";
				}
			}
		}

		return reuseCell;
	}

	void OnClickRankSlot(GameObject item)
    {
    }

	void OnClickUnitSlot(UIUnitSlot item)
    {
    }

	/// <summary>
	/// A long press on a unit slot plays the touch sound and opens that unit's detail view.
	/// </summary>
	void OnClickUnitDetail(UIUnitSlot item)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);
		item.ShowUnitDetail(false);
	}

	/// <summary>
	/// Highlights the clicked week label and its first child sprite, then dims the other label and
	/// hides its icon. InitData only runs when the selected week actually changes, so clicking the
	/// active tab makes no request.
	/// </summary>
	void OnClickRankType(GameObject go)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);
		go.GetComponent<UILabel>().color = new Color(25/255.0f, 32/255.0f, 42/255.0f);
		go.transform.GetChild(0).GetComponent<UISprite>().alpha = 1.0f;
		// weekLabel[0] is the current-week tab, and clicking it clears checkLastWeek. Any other
		// sender counts as the last-week tab.
		if (go == weekLabel[0].gameObject)
		{
			weekLabel[1].color = new Color(129 / 255.0f, 146 / 255.0f, 167 / 255.0f);
			weekIcon[1].alpha = 0.0f;
			if (checkLastWeek)
			{
				checkLastWeek = false;
				InitData();
			}
		}
		else
		{
			weekLabel[0].color = new Color(129 / 255.0f, 146 / 255.0f, 167 / 255.0f);
			weekIcon[0].alpha = 0.0f;
			if (!checkLastWeek)
			{
				checkLastWeek = true;
				InitData();
			}
		}
	}

	void OnClickButtonLine()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);
		NativeManager native = Singleton<NativeManager>.Instance;
		// The button label is set to the key for the mode a press would switch to: the all-ranking
		// text while line mode is on, and the line-ranking text while it is off.
		checkLineRank = !checkLineRank;
		if (checkLineRank)
		{
			UILocaleText locale = lineRank.transform.FindChild("label").GetComponent<UILocaleText>();
			locale.findKey = "text_outcell_allrainking";
			locale.ApplyLableValue();
		}
		else
		{
			UILocaleText locale = lineRank.transform.FindChild("label").GetComponent<UILocaleText>();
			locale.findKey = "text_line_ranking";
			locale.ApplyLableValue();
		}
		// The reward button is hidden in line mode and shown again in global mode, and the
		// rankings reload for the new mode.
		rankReward.gameObject.SetActive(!checkLineRank);
		InitData();
	}

	/// <summary>
	/// Opens the ranking reward popup with its title key. The popup closes itself when it sends its
	/// message callback.
	/// </summary>
	void OnClickButtonReward()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);
		UIPopupTowerRankReward popup = UIPopupBase.Push("ui_popup_tower_rank_reward") as UIPopupTowerRankReward;
		popup.PopupTitleKey = "text_ranking_reward";
		popup.onPopupMessage = (popupBase) =>
		{
			UIPopupBase.Pop(popupBase);
		};
	}
}
