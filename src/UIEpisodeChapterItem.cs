/*
 * Shows one episode chapter row: the team name and SSR icon of the character tied to the chapter's
 * first stage, the chapter name, and a badge for its clear state. SetEpisodeData does the
 * DataManager lookups and then calls SetChapterData, which picks a ChapterState for
 * SetChapterState. Clicks go to the onClick callback.
 */
using UnityEngine;
using System;
using DataContractManage;
using ValraLix;

public class UIEpisodeChapterItem : MonoBehaviour
{
	private UILabel team_name;
	private UILabel ui_episode_name;
	private UITexture ui_unit_icon;
	private GameObject bg_icon;
	private UISprite ui_new ;
	
	/// <summary>
	/// Awake caches this, so SetEpisodeData must not run before Awake.
	/// </summary>
	private DataManager dataManager;
	
	private ApiEpisodeData episodeData;
	
	public ApiEpisodeData EpisodeData {
		get { return episodeData; }
	}
	
	public Action<UIEpisodeChapterItem> onClick;
	
	void Awake()
	{
		#region 変数初期化
		Transform item = transform;
		dataManager = Singleton<DataManager>.Instance;
		
		team_name = item.FindChild("ui_team_name").GetComponent<UILabel>();
		ui_episode_name = item.FindChild("ui_episode_name").GetComponent<UILabel>();
		ui_unit_icon = item.FindChild("ui_unit/ui_unit_icon").GetComponent<UITexture>();
		bg_icon = item.FindChild("ui_unit/bg_icon").gameObject;
		ui_new = item.FindChild ("ui_new").GetComponent<UISprite>();
		
		#endregion
	}
	
	private void OnClick()
	{
		if (onClick == null) return;
		onClick(this);
	}
	
	/// <summary>
	/// The episode is found through the id of the chapter's first stage, so an empty stageDataList
	/// throws here.
	/// </summary>
	public void SetEpisodeData(ExChapterData chapterData)
	{
		episodeData = dataManager.GetEpisodeDataByStageID(chapterData.stageDataList[0].id);
		ExCharacterData character = dataManager.GetExportCharacter(episodeData.person_id, CharacterGrade.SSR);
		ExTeamData teamData = dataManager.GetTeamDataById(character.teamId);
		team_name.text = teamData.Name;
		ui_unit_icon.mainTexture = ResourceHelper.LoadCharacterIcon(character.resourceData.resIcon);
		// The placeholder background is shown only when no icon texture could be loaded.
		if (ui_unit_icon.mainTexture != null)
		{
			bg_icon.SetActive(false);
		}
		else
		{
			bg_icon.SetActive(true);
		}
		character = dataManager.GetExportCharacter(episodeData.person_id, CharacterGrade.R);
		
		SetChapterData(chapterData);
	}

	
	private void SetChapterData(ExChapterData chapterData)
	{
		if (chapterData == null) return;
		
		ui_episode_name.text = chapterData.Name;
		
		// Perfect takes priority over Clear. A locked chapter gets the Lock state, which
		// SetChapterState handles like New.
		if (chapterData.IsUnlock == true)
		{
			if (chapterData.IsStageAllPerfect == true)
			{
				SetChapterState(ChapterState.Perfect);
			}
			else if (chapterData.IsStageAllClear == true)
			{
				SetChapterState(ChapterState.Clear);
			}
			else
			{
				SetChapterState(ChapterState.New);
			}
		}
		else
		{
			SetChapterState(ChapterState.Lock);
		}
	}
	
	private void SetChapterState(ChapterState state)
	{
		// The tween is stopped and alpha reset first, so only the last branch leaves it running;
		// unlike the quest chapter row, no colours change here.
		TweenAlpha tween = ui_new.GetComponent<TweenAlpha>();
		tween.enabled = false;
		ui_new.alpha = 1f ;
		
		if (state == ChapterState.None)
		{
			ui_new.gameObject.SetActive(false);
			return;
		}
		else if (state == ChapterState.Clear)
		{
			ui_new.gameObject.SetActive(true);
			ui_new.spriteName = "quest_icon_clear";
		}
		else if (state == ChapterState.Perfect)
		{
			ui_new.gameObject.SetActive(true);
			ui_new.spriteName = "quest_icon_perfect";
		}
		else
		{
			ui_new.gameObject.SetActive(true);
			ui_new.spriteName = "quest_icon_new";
			tween.enabled = true;
		}
		
		ui_new.MakePixelPerfect();
	}
}
