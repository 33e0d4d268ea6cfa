/*
 * Builds the mini-novel screen from two grids inside one scroll view. The history row has at least
 * three thumbnails, filled from recently read persons. The team grid has one cover per novel team
 * whose team data exists. Awake caches the widgets, loads both prefabs before filling the grids,
 * and resets the scroll. Tapping a readable thumbnail or a single-person cover opens the novel
 * view popup and refreshes on close. A cover with several persons hands over to the team layer
 * along with the current scroll value, so the list can be restored on return.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// UI ミニノベル対応
/// </summary>
public class UIMiniNovel : UIGNBLayer
{
	private GameObject prefabCover;
	private GameObject prefabThumbnail;

	private UIScrollView ui_scroll;
	private UIGrid ui_grid_history;
	private UIGrid ui_grid_team;
	private UISprite ui_team_bg;

    /// <summary>
    /// Data source cached in Awake. teamCoverList and historyThumbList hold the live cover and
    /// thumbnail components, so refreshes can update them in place.
    /// </summary>
    private DataManager dataManager;
    private List<UINovelCover> teamCoverList = new List<UINovelCover>();
    private List<UINovelThumbnail> historyThumbList = new List<UINovelThumbnail>();

    /// <summary>
    /// コンポーネントの初期化
    /// </summary>
	private void Awake()
	{
        dataManager = Singleton<DataManager>.Instance;

		var transform = base.transform;
		ui_scroll = transform.FindChild("ui_contents/ui_scroll").GetComponent<UIScrollView>();
		ui_grid_history = transform.FindChild("ui_contents/ui_scroll/ui_history/ui_list").GetComponent<UIGrid>();
		ui_grid_team = transform.FindChild("ui_contents/ui_scroll/ui_team/ui_list").GetComponent<UIGrid>();
		ui_team_bg = transform.FindChild("ui_contents/ui_scroll/ui_team").GetComponent<UISprite>();

        prefabCover = ResourceHelper.LoadPrefab("prefabs/GNBUnit/ui_novel_cover");
        prefabThumbnail = ResourceHelper.LoadPrefab("prefabs/GNBUnit/ui_novel_thumbnail");

		LoadHistoryNovel();
		LoadTeamNovel();

		ui_scroll.ResetPosition();
	}

	public override LayerBGType GetLayerBGType()
	{
		return LayerBGType.BG_Novel;
	}

    /// <summary>
    /// イベント開始
    /// </summary>
	private void Start()
	{
		// タイトル表示
		UIGlobalNavigation.Instance.ShowGNBTitleKey("text_mininovel", GNBTitleType.SubTitle);
	}

	public void SetScrollPosition(float scroll_val)
	{
		// Without a vertical scroll bar the value is ignored.
		if (ui_scroll.verticalScrollBar != null)
		{
			ui_scroll.verticalScrollBar.value = scroll_val;
		}
	}

	private void LoadHistoryNovel()
	{
		historyThumbList.Clear();

		// Thumbnails already under the history grid are reused and cleared, and the loop below
		// tops them up to three. One existing child adds ui_thumbnail_1 and ui_thumbnail_2; more
		// than three existing children are all kept.
		UINovelThumbnail[] list = ui_grid_history.GetComponentsInChildren<UINovelThumbnail>();
		if (list != null)
		{
			for (int i = 0; i < list.Length; i++)
			{
				historyThumbList.Add(list[i]);
				historyThumbList[i].NovelPerson = null;
				historyThumbList[i].AddDragScrollView();
			}
		}
		for (int i = list.Length; i < 3; i++)
		{
			GameObject ui_thumbnail = NGUITools.AddChild(ui_grid_history.gameObject, prefabThumbnail);
			ui_thumbnail.name = string.Format("ui_thumbnail_{0}", i);
			historyThumbList.Add(ui_thumbnail.GetComponent<UINovelThumbnail>());
			historyThumbList[i].NovelPerson = null;
			historyThumbList[i].AddDragScrollView();
		}
		ui_grid_history.Reposition();

        int idx = 0;
        List<int> novelPersonHistory = dataManager.GetNovelPersonHistoryList();
        // History entries fill the slots in order, skipping ids with no person and persons still
        // locked, and stop when the slots run out. Unfilled slots keep a null person, which the
        // click handler ignores.
        for (int i = 0; i < novelPersonHistory.Count; ++i)
		{
            ExportNovelPerson novel_person = dataManager.GetNovelPersonByIdx(novelPersonHistory[i]);
            if (novel_person == null)
            {
                continue;
            }
            if (novel_person.IsUnlock == false)
            {
                continue;
            }
            if (idx >= historyThumbList.Count)
			{
				break;
			}
			UINovelThumbnail ui_thumbnail = historyThumbList[idx];
			ui_thumbnail.NovelPerson = novel_person;
			ui_thumbnail.onClick = OnClickNovelThumbnail;
			idx++;
		}
	}

	private void LoadTeamNovel()
	{
        // Covers are rebuilt from scratch on each call, so the old children and list entries are
        // dropped first.
        FGUtil.DestroyChild(ui_grid_team.transform);

        teamCoverList.Clear();
        List<ExportNovelTeam> team_list = dataManager.GetNovelTeamList();
        for (int i = 0; i < team_list.Count; ++i)
		{
            ExportNovelTeam novel_team = team_list[i];

            ExTeamData team_data = dataManager.GetTeamDataById(novel_team.team_id);
            if (team_data == null)
            {
                continue;
            }

            GameObject ui_cover = NGUITools.AddChild(ui_grid_team.gameObject, prefabCover);
            ui_cover.name = string.Format("cover_{0}", i);
            UINovelCover novel_cover = ui_cover.GetComponent<UINovelCover>();
			novel_cover.NovelTeam = novel_team;
			novel_cover.AddDragScrollView();
			novel_cover.onClick = OnClickNovelCover;
            teamCoverList.Add(novel_cover);
		}
        ui_grid_team.Reposition();

        // Float division makes partial rows count: 7 covers with maxPerLine 3 give ceil(2.33) = 3
        // rows, and no covers still reserves one row. The background height is 100 plus rows times
        // cellHeight, so 3 rows of 200 give 700.
        int line = Mathf.CeilToInt((1f * teamCoverList.Count) / ui_grid_team.maxPerLine);
        line = (line < 1) ? 1 : line;
        ui_team_bg.height = 100 + (int)(line * ui_grid_team.cellHeight);
	}

	/// <summary>
	/// Refreshes after reading without rebuilding covers: history is reloaded, and each existing
	/// cover re-applies its own data.
	/// </summary>
	private void RefreshNovelData()
	{
        LoadHistoryNovel();
        for (int i = 0; i < teamCoverList.Count; ++i)
        {
            UINovelCover novel_cover = teamCoverList[i];
            novel_cover.ApplyData();
        }
    }

    /// <summary>
    /// オンクリックノベルサムネイル
    /// </summary>
    /// <param name="novelThumbnail">ノベルサムネイル</param>
	private void OnClickNovelThumbnail(UINovelThumbnail novelThumbnail)
	{
		if (novelThumbnail.NovelPerson == null)
		{
			return;
		}
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);

		// Only unlocked Show-type persons open the popup, and closing it reloads only the history
		// row.
		if ((novelThumbnail.NovelPerson.novel_type == NovelType.Show) && (novelThumbnail.NovelPerson.IsUnlock))
		{
			UIPopupNovelView popup = UIPopupBase.Push("ui_popup_novelview") as UIPopupNovelView;
			popup.SetNovelTeam(novelThumbnail.NovelPerson, novelThumbnail.transform.position, novelThumbnail.GetThumbnailSize());
			popup.onPopupMessage = (popupBase) => 
			{
				UIPopupBase.Pop(popupBase);

                // ノベルデータ再取得
                LoadHistoryNovel();

				return;
			};
		}
	}

    /// <summary>
    /// オンクリックノベルカバー
    /// </summary>
    /// <param name="novelCover">ノベルカバー</param>
	private void OnClickNovelCover(UINovelCover novelCover)
	{
		if (novelCover.NovelTeam == null)
		{
			return;
		}
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);

		List<ExportNovelPerson> novel_persons = novelCover.NovelTeam.exNovelPersonList;
		if (novel_persons == null)
		{
			return;
		}
		
		// A cover with no persons does nothing. Exactly one person opens the popup directly and
		// refreshes history and covers on close; more than one opens the team layer.
		int novel_count = novel_persons.Count;
		if (novel_count > 0)
		{
			if (novel_count == 1)
			{
				UIPopupNovelView popup = UIPopupBase.Push("ui_popup_novelview") as UIPopupNovelView;
				popup.SetNovelTeam(novel_persons[0], novelCover.transform.position, novelCover.GetThumbnailSize());
				popup.onPopupMessage = (popupBase) => 
				{
					UIPopupBase.Pop(popupBase);
					RefreshNovelData();
					return;
				};
			}
			else
			{
				// Read before the layer change so the team layer can pass it back through
				// SetScrollPosition. It is 0 when there is no vertical scroll bar.
				float scroll_val = (ui_scroll.verticalScrollBar == null) ? 0f : ui_scroll.verticalScrollBar.value;
				UIMiniNovelTeam popup = UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Unit_MiniNovelTeam) as UIMiniNovelTeam;
				popup.SetNovelTeam(novelCover.NovelTeam, scroll_val);
			}
		}
	}
}
