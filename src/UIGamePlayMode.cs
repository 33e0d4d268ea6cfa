/*
 * Drives the game-mode selection screen, a layer whose three child panels (mode, quest type and
 * platform) slide in and out instead of loading new layers. Button callbacks wired in Awake write
 * the chosen play mode, host flag, platform and quest mode into the shared DataManager and then
 * either switch panels through OnFadeMode or ask UIGlobalNavigation to load another layer.
 * InitTitleLabel records the visible panel in ViewTrans, and OnGNBLayerBack reads it to decide
 * whether a back press slides back to the mode panel or leaves the layer. An event banner is
 * chosen from the special dungeon list and its image is downloaded asynchronously.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Holoville.HOTween;

public class UIGamePlayMode : UIGNBLayer
{
	public enum SelectState
	{
		ModeSelect,
		TypeSelect,
		PlatformSelect,
	}
	
	private UITexture ui_event_banner;
	private UILabel ui_event_time;
	private Transform trans_mode;
	private Transform trans_type;
	private Transform trans_platform;
	/// <summary>
	/// The panel most recently shown through InitTitleLabel; OnGNBLayerBack compares it against the
	/// three panel transforms to pick the back behaviour.
	/// </summary>
	private Transform ViewTrans; 
	
	//++ guide text
	private Transform trans_guide;
	private UILabel ui_guide_text;
	//-- guide text
	
	[SerializeField]
	private SelectState	select_state = SelectState.ModeSelect;
	public  SelectState selectState
	{
		get { return select_state; }
		set { select_state = value; }
	}
	
	DataManager dataManager;
	
	void Awake()
	{
		// Platform settings are reset once when the layer is created, before any button can write
		// platform_type.
		dataManager = Singleton<DataManager>.Instance;
		dataManager.multiRoomSetting.SetPlatformInit();

		Transform _trans = transform;
		// Every lookup below depends on these exact child names and paths; a renamed child gives a
		// null reference here rather than a silent miss.
		trans_mode = _trans.FindChild("ui_mode");
		trans_type = _trans.FindChild("ui_type");
		trans_platform = _trans.FindChild("ui_platform");
		ui_event_banner = _trans.FindChild("ui_event_banner").GetComponent<UITexture>();
		// The banner stays hidden until BannerTextureSetting finds a running event and its image
		// downloads successfully.
		ui_event_banner.gameObject.SetActive(false);
		ui_event_time = ui_event_banner.transform.FindChild("time").GetComponent<UILabel>();
		
		//++ 2014.11.12 Guide Text Setting
		trans_guide = trans_mode.FindChild("ui_guide/ui_guide_text");
		ui_guide_text = trans_guide.GetComponent<UILabel>();
		//-- 2014.11.12 Guide Text Setting
		
		FGEventListener.Get(ui_event_banner.gameObject).onClick = OnClickEventBanner;
		// 모드 선택
		FGEventListener.Get(trans_mode.FindChild("btn_single").gameObject).onClick = OnClickModeSingle;
		FGEventListener.Get(trans_mode.FindChild("btn_multi_make").gameObject).onClick = OnClickModeMultiMake;
		FGEventListener.Get(trans_mode.FindChild("btn_multi_join").gameObject).onClick = OnClickModeMultiJoin;
		FGEventListener.Get(trans_mode.FindChild("btn_battle_mode").gameObject).onClick = OnClickBattle;
		// 퀘스트 타입 선택
		FGEventListener.Get(trans_type.FindChild("btn_standard").gameObject).onClick = OnClickTypeStandard;
		FGEventListener.Get(trans_type.FindChild("btn_special").gameObject).onClick = OnClickTypeSpecial;
		FGEventListener.Get(trans_type.FindChild("btn_senario").gameObject).onClick = OnClickTypeSenario;
		FGEventListener.Get(trans_type.FindChild("btn_outcell").gameObject).onClick = OnClickTypeOutCell;
		//  플랫폼 선택
		FGEventListener.Get(trans_platform.FindChild("btn_make").gameObject).onClick = OnClickPlatformMakeRoom;
		FGEventListener.Get(trans_platform.FindChild("btn_invite").gameObject).onClick = OnClickPlatformInvite;
		
		// Runs in Awake so the banner request starts before Start decides which panel to show.
		BannerEventCheck();
	}
	
	void Start()
	{
		// Done in Start rather than Awake, after the navigation system has set its current layer.
		CurrentStateCheck();
	}
	
	void OnDestroy()
	{
		// 2014.11.17 배너 텍스쳐 메모리 제거
		if(ui_event_banner.mainTexture != null)
			Destroy(ui_event_banner.mainTexture);
	}
	
	// 패널 위치 확인
	private void CurrentStateCheck()
	{
		// Entering from the main layer always opens on the mode panel; only a return from a deeper
		// layer with single mode already selected reopens the quest type panel directly.
		if( UIGlobalNavigation.Instance.currentLayer.gnbLayerMode == GNBLayerMode.GNB_Main )
		{					
			this.InitTitleLabel(trans_mode);
			StartCoroutine(TweenGuideText());
			trans_platform.gameObject.SetActive(false);
			trans_type.gameObject.SetActive(false);
		}
		else
		{
			switch( dataManager.SelectedPlayMode )
			{
			case GamePlayMode.SingleMode:
				trans_mode.gameObject.SetActive(false);
				trans_platform.gameObject.SetActive(false);
				// Multi mode and every other mode fall through to the default branch, so returning
				// in multi mode shows the mode panel again.
				this.InitTitleLabel(trans_type);	
				break;
			default:
				this.InitTitleLabel(trans_mode);
				StartCoroutine(TweenGuideText());
				trans_platform.gameObject.SetActive(false);
				trans_type.gameObject.SetActive(false);
				break;
			}
		}
	}
	
	// 액티브된 패널의 타이틀 정보 변경
	private void InitTitleLabel( Transform activeObj )
	{
		activeObj.gameObject.SetActive(true);
		// Must run before any back press; OnGNBLayerBack relies on this field to know which panel
		// is on screen.
		ViewTrans = activeObj;
	
		if(trans_mode == activeObj)
		{
			UIGlobalNavigation.Instance.ShowGNBTitleKey("title_game_mode_select", GNBTitleType.SubTitle);
		}
		else if( trans_platform == activeObj ) 
		{
			UIGlobalNavigation.Instance.ShowGNBTitleKey("select_invite", GNBTitleType.SubTitle);
		}
		else
		{
			UIGlobalNavigation.Instance.ShowGNBTitleKey("title_quest_type_select", GNBTitleType.SubTitle);
			
			UISprite new_icon = trans_type.FindChild("btn_senario/new").GetComponent<UISprite>();
			new_icon.transform.localPosition = new Vector3(110f,-52f,0f);
		
			// Scenario and OutCell are playable only in single mode, so outside it they are tinted
			// gray and the OutCell animation is stopped; their click handlers also ignore clicks
			// unless in single mode.
			if(dataManager.SelectedPlayMode == GamePlayMode.SingleMode)
			{
				trans_type.FindChild("btn_senario").GetComponent<UISprite>().color = Color.white;		
				trans_type.FindChild("btn_senario/text").GetComponent<UISprite>().color = Color.white;		
				
				//++ 2014.11.16 OutCell 라벨 변경
				Animator outcell_animator = trans_type.FindChild("btn_outcell/ef_outcell_button").GetComponent<Animator>();
				outcell_animator.enabled = true;
				// Walks the ten effect children named ef_outcell_button_01 through
				// ef_outcell_button_10, since the format {0:00} pads single digits with a zero.
				for( int i = 1 ; i < 11; ++i )
				{
					outcell_animator.transform.FindChild(string.Format("ef_outcell_button_{0:00}",i)).GetComponent<UISprite>().color = Color.white;
				}
				trans_type.transform.FindChild("btn_outcell/text").GetComponent<UISprite>().color = Color.white;		
				//-- 2014.11.16 OutCell 라벨 변경
				new_icon.color = Color.white;
			}
			else
			{
				trans_type.FindChild("btn_senario").GetComponent<UISprite>().color = Color.gray;		
				trans_type.FindChild("btn_senario/text").GetComponent<UISprite>().color = Color.gray;		
				
				//++ 2014.11.16 OutCell 라벨 변경
				Animator outcell_animator = trans_type.FindChild("btn_outcell/ef_outcell_button").GetComponent<Animator>();
				outcell_animator.enabled = false;
				for( int i = 1 ; i < 11; ++i )
				{
					outcell_animator.transform.FindChild(string.Format("ef_outcell_button_{0:00}",i)).GetComponent<UISprite>().color = Color.gray;
				}
				
				trans_type.transform.FindChild("btn_outcell/text").GetComponent<UISprite>().color = Color.gray;		
				//-- 2014.11.15 OutCell 라벨 변경
				new_icon.color = Color.gray;
			}
			
			// The scenario NEW mark shows only if some unlocked episode chapter still has
			// uncleared stages; locked chapters never count.
			new_icon.enabled = false;
			List<ApiEpisodeData> episodeDataList = dataManager.GetEpisodeList();
			for( int i = 0; i < episodeDataList.Count ; ++i)
			{
				if( episodeDataList[i].ChapterData.IsUnlock == false )
					continue;
					
				if( episodeDataList[i].ChapterData.IsStageAllClear == false )
				{
					new_icon.enabled = true; 
					break;
				}
			}
			
			//++ 2014.11.16 NEW UI 체크
			new_icon = trans_type.FindChild("btn_standard/new").GetComponent<UISprite>();
			new_icon.enabled = false;
			List<ExAreaData> standardList = dataManager.GetAreaDataListByMode(SingleModeType.Standard);
			new_icon.transform.localPosition = new Vector3(100f,-60f,0f);
			
			// The break leaves only the inner chapter loop, so later areas are still scanned, but
			// once the icon is enabled nothing turns it off again.
			for( int i = 0; i < standardList.Count ; ++i)
			{
				if( standardList[i].IsUnlock == false )
					continue;
					
				for( int j = 0; j < standardList[i].chapterDataList.Count; ++j)
				{
					if( standardList[i].chapterDataList[j].IsUnlock == false )
						continue;
						
					if( standardList[i].chapterDataList[j].IsStageAllClear == false )
					{
						new_icon.enabled = true; 
						break;
					}
				}
			}
			
			new_icon = trans_type.FindChild("btn_special/new").GetComponent<UISprite>();
			new_icon.enabled = false;
			List<ApiSpecialDungeon> speciallist = dataManager.GetSpecialDungeonSortList();
			for( int i = 0; i < speciallist.Count ; ++i)
			{				
				// Special dungeons without a target chapter are skipped so the IsUnlock check
				// below is never read on null.
				if( speciallist[i].targetChapter == null )
					continue;
				
				if( speciallist[i].targetChapter.IsUnlock == false )
					continue;
				
				if( speciallist[i].targetChapter.IsStageAllClear == false )
				{
					new_icon.enabled = true; 
					break;
				}
			}
			//-- 2014.11.16 NEW UI 체크
		}
	}

	public override LayerBGType GetLayerBGType()
	{
		return LayerBGType.BG_Quest;
	}
	
	public override UIGNBLayer OnGNBLayerBack()
	{
		// Only on the mode panel is the back press passed to the base class; from the platform or
		// type panel it slides back to the mode panel and returns null instead.
		if( ViewTrans == trans_mode )
		{
			// 최상위 레이어
			return base.OnGNBLayerBack();
		}
		else if( ViewTrans == trans_platform )
		{
			// Touch input is blocked for the length of the slide and reenabled in the completion
			// callback of the incoming panel.
			UIGlobalNavigation.Instance.isTouchUI = false;
			UIGlobalNavigation.Instance.is_move_layer = true;
			OnFadeMode(GNBFadeMode.SlideOutRight, trans_platform, ()=>{
				trans_platform.gameObject.SetActive(false);
			});
			// Called between the two tweens so ViewTrans already points at the mode panel, and the
			// mode panel is active before it starts sliding in.
			InitTitleLabel(trans_mode);
			OnFadeMode(GNBFadeMode.SlideInRight, trans_mode, ()=>{
				UIGlobalNavigation.Instance.isTouchUI = true;
				UIGlobalNavigation.Instance.is_move_layer = false;
			});
		}
		else
		{
			UIGlobalNavigation.Instance.isTouchUI = false;
			UIGlobalNavigation.Instance.is_move_layer = true;
			OnFadeMode(GNBFadeMode.SlideOutRight, trans_type, ()=>{
				trans_type.gameObject.SetActive(false);
			});
			InitTitleLabel(trans_mode);
			OnFadeMode(GNBFadeMode.SlideInRight, trans_mode, ()=>{
				UIGlobalNavigation.Instance.isTouchUI = true;
				UIGlobalNavigation.Instance.is_move_layer = false;
			});
		}
		
		return null;
	}
	
	// 모드 선택 / 타입 선택 Tween
	private void SetTweenMode( Transform current , Transform after )
	{
		TweenParms parms = null;
		parms = new TweenParms();
		parms.Prop("localPosition", new Vector3(640f , 0f , 0f) );
	}

	// 2014.11.14 싱글 버튼 누를때 실질적인 개선
	// 2014.11.16 모드 버튼 통폐합 후 부분 수정
	private void OnClickModeSingle()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH,1.0f);
		
		// Single play is never hosted, so the host flag is cleared even if an earlier multi room
		// choice set it.
		dataManager.IsHost = false;
		dataManager.SelectedPlayMode = GamePlayMode.SingleMode;
		
		//++ 2014.11.12
		UIGlobalNavigation.Instance.isTouchUI = false;
		UIGlobalNavigation.Instance.is_move_layer = true;
		// Both tweens last 0.5 seconds, so the outgoing panel is deactivated at about the moment
		// the incoming one settles and touch is restored.
		OnFadeMode(GNBFadeMode.SlideOutLeft, trans_mode, ()=>{
			trans_mode.gameObject.SetActive(false);
		});
		this.InitTitleLabel(trans_type);	
		OnFadeMode(GNBFadeMode.SlideInLeft, trans_type, ()=>{
			UIGlobalNavigation.Instance.isTouchUI = true;
			UIGlobalNavigation.Instance.is_move_layer = false;
		});
		//--
	}
	
	// 2014.11.14 멀티 버튼 누를때 실질적인 개선
	// 2014.11.16 모드 버튼 통폐합 후 부분 수정
	// 방만들기
	private void OnClickModeMultiMake()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH,1.0f);
		dataManager.SelectedPlayMode = GamePlayMode.MultiMode;
		dataManager.IsHost = true;
		// Starting a room resets the platform to none, so a value left by an earlier invite choice
		// does not carry over.
		dataManager.multiRoomSetting.platform_type = GamePlatform.None;
		
		//++ 2014.11.12
		UIGlobalNavigation.Instance.isTouchUI = false;
		UIGlobalNavigation.Instance.is_move_layer = true;
		OnFadeMode(GNBFadeMode.SlideOutLeft, trans_mode, ()=>{
			trans_mode.gameObject.SetActive(false);
		});
		this.InitTitleLabel(trans_type);	
		OnFadeMode(GNBFadeMode.SlideInLeft, trans_type, ()=>{
			UIGlobalNavigation.Instance.isTouchUI = true;
			UIGlobalNavigation.Instance.is_move_layer = false;
		});
		//--
	}
	
	// 2014.11.14 멀티 버튼 누를때 실질적인 개선
	// 2014.11.16 모드 버튼 통폐합 후 부분 수정
	// 방참여하기
	private void OnClickModeMultiJoin()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH,1.0f);
		dataManager.SelectedPlayMode = GamePlayMode.MultiMode;
		dataManager.IsHost = false;
			
		// Joining skips the quest type panel and goes straight to team selection.
		UIGlobalNavigation.Instance.GNBLayerLoad( GNBLayerMode.Multi_SelectTeam );
	}
	
	//2014 11.03 대전모드 분기
    public void OnClickBattle()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH,1.0f);
		
		AppManager appManager = Singleton<AppManager>.Instance;
		// A full inventory stops entry before the level check; any notice for that case comes from
		// UserInventoryMaxCheck itself.
		if (appManager.UserInventoryMaxCheck())
			return;
				
		if(appManager.userInfo.user_level < appManager.appConfig.battle_rank_limit)
		{
			UIPopupBase basePop= UIPopupBase.Push(UIPopupPrefab.Ok);
			string tempMsg = dataManager.GetGameText("battle_rank_limit_msg");
			// The game text carries a #RANK# token replaced by the configured limit, for example a
			// limit of 10 inserts 10 into the message.
			basePop.PopupText = tempMsg.Replace("#RANK#",appManager.appConfig.battle_rank_limit.ToString());
			basePop.onPopupMessage = (UIPopupBase popupBase) =>
			{
				UIPopupBase.Pop(popupBase);
			};
			
			return;
		}
		
		UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.GamePlay_Type_Select);			
	}

	// Quest Column Select 
	// 2014.11.11 Standard
	private void OnClickTypeStandard()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH,1.0f);
		Singleton<DataManager>.Instance.SelectedMode = SingleModeType.Standard;
		UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Quest_Act);
	}
	// 2014.11.11 Special
	private void OnClickTypeSpecial()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH,1.0f);
		Singleton<DataManager>.Instance.SelectedMode = SingleModeType.Special;
		UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Quest_Special);
	}
	// 2014.11.11 Senario
	private void OnClickTypeSenario() 
	{
		// Clicks are ignored outside single mode, matching the gray tint given to this button in
		// InitTitleLabel.
		if( dataManager.SelectedPlayMode == GamePlayMode.SingleMode )
		{
			Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH,1.0f);
			
			// 2014.11.13 시나리오 전체 리스트
			Singleton<DataManager>.Instance.SelectedMode = SingleModeType.Episode;
			UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Quest_EpisodeAllList);
		}
	}
	// 2014.11.11 OutCell
	private void OnClickTypeOutCell()
	{
		if( dataManager.SelectedPlayMode == GamePlayMode.SingleMode )
		{
			Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH,1.0f);
			Singleton<DataManager>.Instance.SelectedMode = SingleModeType.OutCell;
			UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.OutCell_Tower_List);
		}
	}
	
	// 플렛폼 방만들기
	private void OnClickPlatformMakeRoom()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH,1.0f);
		// Make room and invite differ only in the platform value they store; both then slide from
		// the platform panel to the type panel.
		dataManager.multiRoomSetting.platform_type = GamePlatform.None;
		
		UIGlobalNavigation.Instance.isTouchUI = false;
		UIGlobalNavigation.Instance.is_move_layer = true;
		
		OnFadeMode(GNBFadeMode.SlideOutLeft, trans_platform, ()=>{
			trans_platform.gameObject.SetActive(false);
		});
		this.InitTitleLabel(trans_type);	
		OnFadeMode(GNBFadeMode.SlideInLeft, trans_type, ()=>{
			UIGlobalNavigation.Instance.isTouchUI = true;
			UIGlobalNavigation.Instance.is_move_layer = false;
		});
	}	
	
	// 플렛폼 초대하기
	private void OnClickPlatformInvite()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH,1.0f);
		dataManager.multiRoomSetting.platform_type = GamePlatform.Line;
		
		UIGlobalNavigation.Instance.isTouchUI = false;
		UIGlobalNavigation.Instance.is_move_layer = true;
		
		OnFadeMode(GNBFadeMode.SlideOutLeft, trans_platform, ()=>{
			trans_platform.gameObject.SetActive(false);
		});
		this.InitTitleLabel(trans_type);	
		OnFadeMode(GNBFadeMode.SlideInLeft, trans_type, ()=>{
			UIGlobalNavigation.Instance.isTouchUI = true;
			UIGlobalNavigation.Instance.is_move_layer = false;
		});
	}
	
	// EventDunngeon Banner
	private void OnClickEventBanner()
	{
		//++ 2014.11.11 이벤트는 던전에서만 활용됨 (챕터로 변경)
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH,1.0f);
		// Event dungeons map to a chapter; when that chapter is found, play mode, quest mode, area
		// and chapter are all set so the stage layer opens on it.
		ExChapterData chapterData = dataManager.GetChapterDataById( dataManager.SelectedEventDungeon.chapter_id );
		if( chapterData != null ){
			ExAreaData areaData = dataManager.GetAreaDataById(chapterData.areaId);
			dataManager.SelectedPlayMode = GamePlayMode.SingleMode;
			dataManager.SelectedMode = areaData.mode;
			dataManager.SelectedAreaId = chapterData.areaId;
			dataManager.SelectedChapterId = chapterData.id;
		}
		
		// The stage layer loads even when no chapter matched, in which case it uses whatever
		// selections DataManager already held.
		UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Quest_Stage);
		//--
	}
	
	// 2014.11.11 스페셜 이벤트 던전 체크
	private void BannerEventCheck()
	{
		// The current list is read before any refresh, so the banner is first set from existing
		// data.
		List<ApiSpecialDungeon> specialList = dataManager.GetSpecialDungeonSortList();
		// 이벤트 갱신이 필요하면 갱신후 배너 처리
		if( dataManager.CheckSpecialEventRefesh() )
		{
			// When a refresh is due, the event info request runs as a coroutine on this layer and,
			// on success, calls BannerTextureSetting again with the updated list, so the banner
			// can be set up twice.
			StartCoroutine( 
				Singleton<ApiManager>.Instance.ApiEventInfomation( (ApiHttpResult result) =>
				{
					if(result.isSuccess)
						this.BannerTextureSetting( dataManager.GetSpecialDungeonSortList() );
				}));
		}	
		
		this.BannerTextureSetting( specialList );
	}
	
	private void BannerTextureSetting( List<ApiSpecialDungeon> specialList)
	{	
		DateTime now = Singleton<TimeManager>.Instance.Now;
		// Cleared first so a dungeon chosen on an earlier pass does not stay selected when the new
		// list has no running event.
		dataManager.SelectedEventDungeon = null;
		// 가장 최근 기간에 일치하는 이벤트 던전 검색
		if( specialList != null && specialList.Count > 0 ){
			for( int i = 0 ; i < specialList.Count ; ++i )
			{
				var dungeon = specialList[i];
				// Picks the first dungeon in list order whose start and close dates include the
				// current server time and that has an image URL; start and close times count as
				// inside the window.
				if( dungeon.start_date <= now && now <= dungeon.close_date && !string.IsNullOrEmpty( specialList[i].resource_url ) )
				{
					dataManager.SelectedEventDungeon = specialList[i];
					break;
				}
			}
		}
		
		// 이벤트 존재하지 않는다면 비트맵 비활성화
		if(dataManager.SelectedEventDungeon == null)
		{
			ui_event_banner.gameObject.SetActive(false);
		}
		else
		{
			// 캐시 체크후 다운로드 처리
			Singleton<AppManager>.Instance.LoadFromCacheOrDownload(dataManager.SelectedEventDungeon.resource_url, (WWW _www)=>{
				// The callback can arrive after the layer is destroyed; the Unity null check on
				// the banner keeps the texture from being written to a destroyed widget.
				if(string.IsNullOrEmpty(_www.error) && ui_event_banner != null)
				{
					ui_event_banner.gameObject.SetActive(true);
					ui_event_banner.mainTexture = _www.texture;
					ui_event_banner.MakePixelPerfect();
					
					string dateFormat = dataManager.GetGameText("banner_string_format");
					string timeFormat = dataManager.GetGameText("banner_date_format");
					// Empty game texts fall back to defaults; under an English culture a 9:05
					// start and 17:30 close print as 9:05AM~5:30PM.
					if(string.IsNullOrEmpty( dateFormat))
						dateFormat = "{0}~{1}";
					
					DateTime startDate = dataManager.SelectedEventDungeon.start_date.ToUniversalTime();					
					DateTime closeDate = dataManager.SelectedEventDungeon.close_date.ToUniversalTime();
					
					startDate = dataManager.SelectedEventDungeon.start_date;
					closeDate = dataManager.SelectedEventDungeon.close_date;
					
					if( string.IsNullOrEmpty( timeFormat ) )
						timeFormat = "h:mmtt";
				
					ui_event_time.text = string.Format(dateFormat , startDate.ToString(timeFormat),closeDate.ToString(timeFormat));
				}
				
				// The request is disposed whether or not it failed, so the downloaded data is
				// released after the texture has been taken.
				_www.Dispose();
				_www = null;
			});
		}
	}
	
	private void OnFadeMode(GNBFadeMode fadeMode , Transform targetTrans, System.Action onFinished)
	{
		TweenParms parms = null;
		// Time-scale independent updates keep the slides moving even when game time is paused or
		// scaled.
		UpdateType moveType = UpdateType.TimeScaleIndependentUpdate;
		// Alpha is tweened on a UIPanel, so one is added to the target if it has none; the panel
		// then stays on the object for later slides.
		UIPanel panel = targetTrans.GetComponent<UIPanel>();
		if(panel == null)
		{
			panel = targetTrans.gameObject.AddComponent<UIPanel>();
		}
		
		switch(fadeMode)
		{
			case GNBFadeMode.SlideInLeft :
				// Slide-in panels start 640 units to one side, move to the origin over 0.5 seconds
				// and fade from 0 to 1 alpha at the same time; SlideInLeft enters from the right.
				targetTrans.localPosition = new Vector3(640f,0f,0f);
				
				parms = new TweenParms();	
				parms.Prop("localPosition", Vector3.zero);
				parms.UpdateType(moveType);
				// The completion callback snaps the exact final position and then runs onFinished;
				// only the movement tween carries a callback, not the alpha tween.
				parms.OnComplete( delegate()
				{
					targetTrans.localPosition = Vector3.zero;
					
					if(onFinished != null)
						onFinished();
				});
				HOTween.To(targetTrans, 0.5f, parms);
				
				panel.alpha = 0.0f;
				parms = new TweenParms();	
				parms.Prop("alpha", 1.0f);
				parms.UpdateType(moveType);
				HOTween.To(panel, 0.5f, parms);
				break;
			case GNBFadeMode.SlideInRight :
				targetTrans.localPosition = new Vector3(-640f,0f,0f);
				
				parms = new TweenParms();	
				parms.Prop("localPosition", Vector3.zero);
				parms.UpdateType(moveType);
				parms.OnComplete( delegate()
				{
					targetTrans.localPosition = Vector3.zero;
					
					if(onFinished != null)
						onFinished();
				});
				HOTween.To(targetTrans, 0.5f, parms);
				
				panel.alpha = 0.0f;
				parms = new TweenParms();	
				parms.Prop("alpha", 1.0f);
				parms.UpdateType(moveType);
				HOTween.To(panel, 0.5f, parms);
				break;
			case GNBFadeMode.SlideOutLeft :
					// Slide-out panels start at the origin and move 640 units away while fading
					// from 1 to 0; SlideOutLeft leaves toward the left.
					targetTrans.localPosition = Vector3.zero;
				
				parms = new TweenParms();	
				parms.Prop("localPosition", new Vector3(-640f,0f,0f) );
				parms.UpdateType(moveType);
				parms.OnComplete( delegate()
				{
					targetTrans.localPosition = new Vector3(-640f,0f,0f);
					
					if(onFinished != null)
						onFinished();
				});
				HOTween.To(targetTrans, 0.5f, parms);
				
				panel.alpha = 1.0f;
				parms = new TweenParms();	
				parms.Prop("alpha", 0.0f);
				parms.UpdateType(moveType);
				HOTween.To(panel, 0.5f, parms);
				break;
			case GNBFadeMode.SlideOutRight :
				targetTrans.localPosition = Vector3.zero;
				
				parms = new TweenParms();	
				parms.Prop("localPosition", new Vector3(640f,0f,0f) );
				parms.UpdateType(moveType);
				parms.OnComplete( delegate()
				{
					targetTrans.localPosition = new Vector3(640f,0f,0f);
					
					if(onFinished != null)
						onFinished();
				});
				HOTween.To(targetTrans, 0.5f, parms);
				
				panel.alpha = 1.0f;
				parms = new TweenParms();	
				parms.Prop("alpha", 0.0f);
				parms.UpdateType(moveType);
				HOTween.To(panel, 0.5f, parms);
				break;
		}
		
	}
	// 2014.12.23 게임플레이모드 왼쪽 가이드 텍스츠 체크
	private IEnumerator TweenGuideText()
	{
		// Scrolling starts after a three second pause and then runs every frame until the
		// coroutine is stopped or the layer is destroyed.
		yield return new WaitForSeconds(3.0f);
		
		while(true)
		{
			float delta_speed = 130f;
			Vector3 cur_pos = trans_guide.localPosition;
			// The right edge is the label's left position plus its width plus a 50 unit gap; for a
			// width of 400 at x = -771 the edge is -321, past -320, so the text jumps back to x =
			// 320.
			float pos_right = cur_pos.x + ui_guide_text.width + 50f;
			
			if(pos_right < -320f)
			{
				cur_pos.x = 320f;
				trans_guide.localPosition = cur_pos;
			}
			else
			{
				// Moves left at 130 units per second scaled by frame time, about 2.2 units per
				// frame at 60 frames per second.
				cur_pos.x -= Time.deltaTime * delta_speed;
				trans_guide.localPosition = cur_pos;
			}
			
			yield return null;
		}
	}
}
