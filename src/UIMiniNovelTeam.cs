/*
 * Shows every novel person of one team as thumbnails, with the team emblem and an unlocked/total
 * counter beside the title. The mini-novel list loads this layer and then calls SetNovelTeam. That
 * call stores the team and the list's scroll value and rebuilds the grid, and Start later titles
 * the layer with the team name. Going back reloads the mini-novel list layer and restores its
 * scroll position from the stored value.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// UI ミニノベルチーム表示対応
/// </summary>
public class UIMiniNovelTeam : UIGNBLayer
{
	private GameObject prefabThumbnail;
	
	private UILabel ui_team_count;
	private UIGrid ui_grid_team;
    private UITexture ui_emblem;

    // ミニノベル一覧画面のスクロール値
	private float scroll_val;
	private ExportNovelTeam novelTeam;
	private static PopupMessage but;

	private List<UINovelThumbnail> novelThumbnailList = new List<UINovelThumbnail>();

    /// <summary>
    /// コンポーネントの初期化
    /// </summary>
	private void Awake()
	{
        prefabThumbnail = ResourceHelper.LoadPrefab("prefabs/GNBUnit/ui_novel_thumbnail");

		var transform = base.transform;
		ui_team_count = transform.FindChild("ui_team_count").GetComponent<UILabel>();
		ui_grid_team = transform.FindChild("ui_team/ui_list").GetComponent<UIGrid>();
		ui_emblem = transform.FindChild("ui_emblem").GetComponent<UITexture>();

		// The counter stays hidden until Start finds a team, so a layer with no team shows none.
		ui_team_count.gameObject.SetActive(false);
	}

    /// <summary>
    /// イベント開始
    /// </summary>
	private void Start()
	{
        DataManager dataManager = Singleton<DataManager>.Instance;
		// Start reads novelTeam, so SetNovelTeam must be called before Start runs; otherwise the
		// generic mini-novel title is used. A team whose team data is missing also falls back to
		// that text.
		if (novelTeam == null)
		{
			string label = dataManager.GetGameText("text_mininovel");
			UIGlobalNavigation.Instance.ShowGNBTitle(label, GNBTitleType.SubTitle);
		}
		else
		{
            ExTeamData team_data = Singleton<DataManager>.Instance.GetTeamDataById(novelTeam.team_id);
			string team_name = (team_data != null) ? team_data.Name : dataManager.GetGameText("text_mininovel");

			// The team name is shown together with the counter's transform, at an x offset of -90.
			UIGlobalNavigation.Instance.ShowGNBTitle(team_name, GNBTitleType.SubTitle, ui_team_count.transform, new Vector3(-90f, 0f), 610);
			ui_team_count.gameObject.SetActive(true);
		}
	}

	public override LayerBGType GetLayerBGType()
	{
		return LayerBGType.BG_Novel;
	}

	public void SetNovelTeam(ExportNovelTeam novel_team, float scroll_value = 0f)
	{
		novelTeam = novel_team;
		scroll_val = scroll_value;

		ApplyData();
	}

	private void ApplyData()
	{
        // The grid is cleared on every call, so repeated SetNovelTeam calls never stack
        // thumbnails.
        FGUtil.DestroyChild(ui_grid_team.transform);
        novelThumbnailList.Clear();

		// A null team clears the emblem and shows 0/0.
		if (novelTeam == null)
		{
			ui_emblem.mainTexture = null;
			SetTeamCount(0, 0);
			return;
		}
        
        DataManager dataManager = Singleton<DataManager>.Instance;

        SetTeamCount(novelTeam.UnLockCount, novelTeam.PersonCount);

        // エンブレム
        ExEmblemData emblem_data = dataManager.GetEmblemDataByUid(novelTeam.emblem_uid);
        // Without emblem data the previous texture is left as it was.
        if (emblem_data != null)
        {
            ui_emblem.mainTexture = ResourceHelper.LoadEmblemImage(emblem_data.resource);
        }

        // ノベルパーソンカード
		for (int i = 0; i < novelTeam.exNovelPersonList.Count; ++i)
		{
            ExportNovelPerson novel_person = novelTeam.exNovelPersonList[i];
            GameObject ui_thumbnail = NGUITools.AddChild(ui_grid_team.gameObject, prefabThumbnail);
			ui_thumbnail.name = string.Format("ui_thumbnail_{0}", i);
			UINovelThumbnail novelThumbnail = ui_thumbnail.GetComponent<UINovelThumbnail>();
			novelThumbnail.NovelPerson = novel_person;
			novelThumbnail.onClick = OnClickNovelThumbnail;
			novelThumbnailList.Add(novelThumbnail);
		}
		ui_grid_team.Reposition();
	}

	/// <summary>
	/// Reloads the list layer and restores the scroll value that the list saved when it opened this
	/// layer.
	/// </summary>
	public override UIGNBLayer OnGNBLayerBack()
    {
        UIMiniNovel mini_novel = UIGlobalNavigation.Instance.GNBLayerBack(GNBLayerMode.Unit_MiniNovel) as UIMiniNovel;
		mini_novel.SetScrollPosition(scroll_val);
        return mini_novel;
	}
	
	private void OnClickButtonBack()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		OnGNBLayerBack();
	}

    /// <summary>
    /// チームカウント設定
    /// </summary>
    /// <param name="min">解放数</param>
    /// <param name="max">総数</param>
	private void SetTeamCount(int min, int max)
	{
        // Uses NGUI colour markup: min keeps the label's colour and "/max" is tinted 00D8FF. For
        // example, (3, 10) gives "3[00D8FF]/10[-]".
        string text = min + @"[00D8FF]/" + max + @"[-]";
		ui_team_count.text = text;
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

        // Persons that are not Show type get only the sound. Unlocked ones open the popup, and on
        // close every thumbnail re-applies its data. Locked ones show the novel_read_failed text
        // in an OK popup, or nothing if that text is empty.
        if (novelThumbnail.NovelPerson.novel_type == NovelType.Show)
        {
            if (novelThumbnail.NovelPerson.IsUnlock)
            {
                UIPopupNovelView popup = UIPopupBase.Push("ui_popup_novelview") as UIPopupNovelView;
                popup.SetNovelTeam(novelThumbnail.NovelPerson, novelThumbnail.transform.position, novelThumbnail.GetThumbnailSize());
                popup.onPopupMessage = (popupBase) =>
                {
                    UIPopupBase.Pop(popupBase);
                    RefreshList();
                    return;
                };
            }
            else
            {
                DataManager dataManager = Singleton<DataManager>.Instance;
                string msg = dataManager.GetGameText("novel_read_failed");
                if (string.IsNullOrEmpty(msg) == false)
                {
                    UIPopupBase popup = UIPopupBase.Push(UIPopupPrefab.Ok);
                    popup.PopupText = msg;
                    popup.onPopupMessage = (popupBase) =>
                    {
                        UIPopupBase.Pop(popupBase);
                        return;
                    };
                }
            }
        }
	}

    private void RefreshList()
    {
        for (int idx = 0; idx < novelThumbnailList.Count; idx++)
        {
            novelThumbnailList[idx].ApplyData();
        }
    }
}
