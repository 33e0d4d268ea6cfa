/*
 * Builds one collapsible team entry of the episode list and feeds its chapter rows to a reusable
 * grid. Assigning EpisodeDataList sorts the episodes by person_id, takes the team name and emblem
 * from the first episode, collects the distinct chapters and sets one clear badge for the team.
 * SetChapterList must come after that assignment, because the grid callback reads chapterDataList
 * by index and reuses or creates UIEpisodeChapterItem cells. Clicking a chapter row stores the
 * selected area and chapter in DataManager and opens the episode character layer.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DataContractManage;
using ValraLix;
using System.Linq;

public class UIEpisodeTeamItem : MonoBehaviour
{
	
	private GameObject prefabEpisodeChapterItem;
	private UILabel ui_name;
	private UISprite ui_new ;
	private UITexture team_icon;
	private GameObject	tweenObj = null;			//変形オブジェクト
	private Transform add_parent = null;			//Addするオブジェクトの親
	public Transform Add_Parent { get { return add_parent; } }
	public Action<UIEpisodeTeamItem> onClickItem;
	
	[SerializeField]
	private List<ExChapterData> chapterDataList;
	
	public List<ApiEpisodeData> EpisodeDataList
	{
		set{ SetEpisodeTeamItem(value); }
	}
	
	private DataManager dataManager;
	
	/// <summary>
	/// True while the tween object and all of its parents are active.
	/// </summary>
	public bool IS_OPEN {
		get { return tweenObj.activeInHierarchy; }
	}
	
	void Awake()
	{
		prefabEpisodeChapterItem = ResourceHelper.LoadPrefab("prefabs/GNBSingle/ui_episode_chapter_item");
		
		#region 変数初期化
		dataManager = Singleton<DataManager>.Instance;
		
		Transform item = transform;
		
		ui_name = item.FindChild("name").GetComponent<UILabel>();
		
		ui_new = item.FindChild ("new").GetComponent<UISprite>();
		team_icon = item.FindChild ("team_icon").GetComponent<UITexture>();
		tweenObj = item.FindChild("tween").gameObject;
		add_parent = item.FindChild("tween/items");
		
		#endregion
	}
	
	private void OnClick()
	{
		if (onClickItem == null) return;
		
		onClickItem(this);
	}
	
	private void SetEpisodeTeamItem(List<ApiEpisodeData> _episodeData)
	{
		
		//ユニットｉｄ順に並び替え
		_episodeData = _episodeData.OrderBy(a=> a.person_id).ToList();
		// An empty list makes the team lookup below throw; the team always comes from the first
		// episode after sorting.
		chapterDataList = new List<ExChapterData>();
		ExTeamData _teamData = Singleton<DataManager>.Instance.GetTeamDataById(_episodeData[0].Team_ID);
		ui_name.text = _teamData.Name;
		team_icon.mainTexture = ResourceHelper.LoadEmblemImage(SpriteNameHelper.GetEmblemTextureName(_teamData.id));

		for (int i = 0; i < _episodeData.Count; i++)
		{
			// Chapters shared by several episodes are added only once, matched with Contains.
			if(!chapterDataList.Contains(_episodeData[i].ChapterData))
			chapterDataList.Add(_episodeData[i].ChapterData);
		}
		
		// Each chapter overwrites the badge, and the first chapter that is not fully cleared sets
		// New and stops the loop. So the badge is New if any chapter is unfinished; otherwise it
		// follows the last chapter, so Perfect then Clear gives Clear, and Clear then Perfect
		// gives Perfect. Lock is never set here.
		for (int i = 0; i < chapterDataList.Count; i++) 
		{
			if (chapterDataList[i].IsStageAllPerfect == true)
			{
				SetChapterState(ChapterState.Perfect);
			}
			else if (chapterDataList[i].IsStageAllClear == true)
			{
				SetChapterState(ChapterState.Clear);
			}
			else
			{
				SetChapterState(ChapterState.New);
				break;
			}
		}
	}

	private void SetChapterState(ChapterState state)
	{
		Color newColor = new Color (17/255f, 97/255f, 157/255f);
		Color clearColor = new Color (93/255f, 93/255f, 93/255f);
		// Only the badge's sprite and visibility change; no tween is started here.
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
		}

		ui_new.MakePixelPerfect();
	}
	
	private void OnClickEpisodeChapterItem(UIEpisodeChapterItem _item)
	{
		DataManager dataManager = Singleton<DataManager>.Instance;
		
		// The selected area and chapter ids are set before the layer is loaded and given the
		// stages for the row's person_id.
		dataManager.SelectedAreaId = _item.EpisodeData.ChapterData.areaId;
		dataManager.SelectedChapterId = _item.EpisodeData.ChapterData.id;
		
		// The loaded layer is cast to UIQuestEpisodeCharacter; any other layer type would throw
		// InvalidCastException.
		UIQuestEpisodeCharacter _answerLayerObject = (UIQuestEpisodeCharacter)UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Quest_EpisodeCharacterList);
		_answerLayerObject.SetEpisodeData(dataManager.GetExportEpisodeStageListByUnitID(_item.EpisodeData.person_id));
	}
	
	public void SetChapterList(UIGridReuse  contents)
	{
		contents.InitGrid(chapterDataList.Count, OnMakeReuseCellChapterItem);
	}
	
	public void SetTweenFinish(Action onFinish)
	{
		// A null callback leaves the scale tween unchanged.
		if (onFinish != null)
		{
			TweenScale tween = tweenObj.GetComponent<TweenScale>();
			tween.SetOnFinished(() => {
				onFinish();
			});
		}
	}

	
	//生成コールバック

	private GameObject OnMakeReuseCellChapterItem(GameObject reuseCell, int index)
	{
		// The grid passes null when it needs a new cell. New cells are created from the prefab
		// loaded in Awake and get a UIDragScrollView so that dragging them scrolls the list.
		// Reused cells are refilled and their onClick is replaced rather than added to, so a cell
		// never keeps an old handler.
		if (reuseCell == null)
		{
			reuseCell = GameObject.Instantiate(prefabEpisodeChapterItem) as GameObject;
			reuseCell.AddComponent<UIDragScrollView>();
		}
		UIEpisodeChapterItem _chapterItem = reuseCell.GetComponent<UIEpisodeChapterItem>();

		_chapterItem.SetEpisodeData(chapterDataList[index]);
		_chapterItem.onClick = OnClickEpisodeChapterItem;
		
		return reuseCell;
	}
}
