/*
 * Runs the main lobby screen. It shows a carousel of the current battle team's three character
 * slots, an info panel for the selected character, menu buttons with notification badges, and a
 * horizontally paged banner strip that advances on its own. Awake finds every child widget by path
 * and wires the callbacks. It then fills the images and banners through InitData and primes the
 * badge counts by calling OnApiChangeData directly; that same handler stays registered with
 * AppManager until OnDestroy. Carousel callbacks from MainWidgetControl update depth and tint
 * while items move, and refresh the info panel once the selection settles on a different index.
 * Banner paging keeps ui_pageList's 1-based pageNow in step with child order under
 * ui_banner_trans, and one stored coroutine handle keeps a single auto-scroll loop alive.
 */
using UnityEngine;

using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using PublicDefineEnum.DataDefine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class UIGNBMain : UIGNBLayer
{
	/// <summary>
	/// Values double as indices into mainButtons and as the suffixes of the "btn_0" to "btn_3"
	/// children under ui_menu. Max sizes the array, so a new value needs a matching child or Awake
	/// fails on the lookup.
	/// </summary>
	public enum MainButton { Notice, Collection, Achievement, PostBox, Max }
	/// <summary>
	/// Darkest tint for carousel images; OnChangePositionWidget interpolates from this toward white
	/// based on each item's curve position.
	/// </summary>
	public readonly Color				WidgetMinColor				= new Color(0.15f, 0.15f, 0.15f);

	public enum SlideDirection
	{
		CenterToLeft,
		CenterToRight,
		LeftToCenter,
		RightToCenter
	}

	MainWidgetControl 					widgetControl;
	UISprite							ui_grade;         //평향치 등급 텍스쳐
	UILabel								ui_leader;        //리더,2nd,3rd 캐릭터
	UISprite							ui_property;      //속성 텍스처
	UISprite							ui_dual_property;
	TweenAlpha							tween_dual_alpha;
	TweenScale							tween_dual_scale;

	UILabel								ui_name;
	
	UILabel								ui_lucky_point;   //행운치 수치

	GameObject							ui_cube_slot;
	UISprite							ui_cube;
	GameObject							ui_rank_package;

	UIMainStatGage						ui_stat_gage;
	GameObject							btn_invite;

	UIPageList							ui_pageList;
	UIScrollView						ui_banner_scroll;
	UIWrapContent						ui_banner_wrap;
	Transform							ui_banner_trans;
	UICenterOnChild						ui_banner_center;
	Coroutine							coroutineBannerProcess;

	/// <summary>
	/// Textures from finished banner downloads. OnDestroy destroys each one and clears the list.
	/// </summary>
	List<Texture>						unloadTextureList 			= new List<Texture>();

	/// <summary>
	/// One texture per team slot; index ii matches both the child "ui_team/unit_ii" and
	/// currentTeam.GetUserCharacter(ii).
	/// </summary>
	UITexture[]							ui_images					= new UITexture[3];

	Transform							trans_unit_info;
	Transform							trans_group;
	/// <summary>
	/// Filled in Awake in enum order, so mainButtons[(int)MainButton.X] is the button for X.
	/// </summary>
	MainNoticeButton[]					mainButtons 				= new MainNoticeButton[(int)MainButton.Max];
	GameObject							ui_event;	

	AppManager							appManager;
	DataManager							dataManager;

	BattleTeam							currentTeam;
	/// <summary>
	/// Selection index for which the info panel was last refreshed. It starts at 0, and
	/// OnCompletePositionWidget compares against it to skip the swipe sound and refresh when a move
	/// ends on the same slot.
	/// </summary>
	int									prev_select_index;

	void Awake()
	{
		appManager = Singleton<AppManager>.Instance;
		dataManager = Singleton<DataManager>.Instance;

		// The team is read only here, so every later lookup uses this snapshot.
		currentTeam = dataManager.GetCurrentBattleTeam();

		// Must stay paired with RemoveChangeDataEvent in OnDestroy so the static event does not
		// keep calling into this layer after it is gone.
		AppManager.AddChangeDataEvent(OnApiChangeData);

		Transform trans = transform;

		trans_unit_info = trans.FindChild("ui_unit_info");
		trans_group = trans.FindChild("ui_group");
		ui_event = trans_group.FindChild("ui_event").gameObject;

		widgetControl = trans_group.FindChild("ui_team").GetComponent<MainWidgetControl>();
		// The carousel reports taps, long presses, per-frame position changes and move completion
		// through these four callbacks.
		widgetControl.onClick = OnClickWidget;
		widgetControl.onLongClick = OnLongClickWidget;
		widgetControl.onChangePosition = OnChangePositionWidget;
		widgetControl.onCompletePosition = OnCompletePositionWidget;

		for (int ii = 0; ii < ui_images.Length; ++ii) {
			ui_images[ii] = trans_group.FindChild("ui_team/unit_" + ii).GetComponent<UITexture>();
		}

		UIEventListener eventListener = UIEventListener.Get(trans_group.FindChild("ui_team/ui_drag_touch").gameObject);
		eventListener.onPress = OnTouchPress;
		eventListener.onDrag = OnTouchDrag;
		FGEventListener.Get(trans_group.FindChild("ui_team/btn_left").gameObject).onClick = OnClickLeftWidget;
		FGEventListener.Get(trans_group.FindChild("ui_team/btn_right").gameObject).onClick = OnClickRightWidget;
		
		ui_grade = trans_unit_info.FindChild("ui_grade").GetComponent<UISprite>();
		ui_leader = trans_unit_info.FindChild("ui_leader").GetComponent<UILabel>();
		ui_property = trans_unit_info.FindChild("ui_property").GetComponent<UISprite>();

		ui_dual_property = trans_unit_info.FindChild("ui_dual_property").GetComponent<UISprite>();
		tween_dual_alpha = ui_dual_property.GetComponent<TweenAlpha>();
		tween_dual_scale = ui_dual_property.GetComponent<TweenScale>();

		ui_name = trans_unit_info.FindChild("ui_name").GetComponent<UILabel>();
		ui_lucky_point = trans_unit_info.FindChild("ui_lucky_point").GetComponent<UILabel>();
		ui_cube_slot = trans_unit_info.FindChild("ui_cube_slot").gameObject;
		ui_cube = trans_unit_info.FindChild("ui_cube_slot/ui_cube").GetComponent<UISprite>();
		ui_rank_package = trans_unit_info.FindChild("ui_rank_package").gameObject;

		ui_stat_gage = trans_unit_info.FindChild("ui_stat_gage").GetComponent<UIMainStatGage>();
		ui_stat_gage.IsVisibleGageMax = false;
		ui_stat_gage.IsVisibleGageAfter = false;

		btn_invite = trans_group.FindChild("btn_invite").gameObject;
		FGEventListener.Get(btn_invite).onClick = OnClickInviteButton;
		// The invite button starts hidden; its click handler is still wired so enabling it is
		// enough to make it work.
		btn_invite.SetActive(false);

		Transform ui_menuTrans = trans_group.FindChild("ui_menu");
		for (int ii = 0; ii < mainButtons.Length; ++ii) {
			mainButtons[ii] = ui_menuTrans.FindChild("btn_" + ii).GetComponent<MainNoticeButton>();
			mainButtons[ii].index = ii;
			mainButtons[ii].onClick = OnMenuButtonClick;
		}

		FGEventListener.Get(ui_menuTrans.FindChild("btn_quest").gameObject).onClick = OnClickQuest;

		Transform bannerTrans = trans_group.FindChild("ui_banner");
		ui_pageList = bannerTrans.FindChild("ui_pagelist").GetComponent<UIPageList>();
		ui_pageList.onClickPage = OnClickPageBanner;
		ui_banner_scroll = bannerTrans.FindChild("ui_scroll").GetComponent<UIScrollView>();
		ui_banner_trans = bannerTrans.FindChild("ui_scroll/ui_wrap");
		ui_banner_wrap = ui_banner_trans.GetComponent<UIWrapContent>();
		ui_banner_center = bannerTrans.FindChild("ui_scroll/ui_wrap").GetComponent<UICenterOnChild>();
		ui_banner_center.onCenter = OnCenterBannerItem;
		FGEventListener.Get(bannerTrans.FindChild("btn_left").gameObject).onClick = OnClickBannerLeft;
		FGEventListener.Get(bannerTrans.FindChild("btn_right").gameObject).onClick = OnClickBannerRight;
		UIEventListener.Get(bannerTrans.FindChild("ui_scroll_drag").gameObject).onPress = OnPressBanner;

		// InitData uses the widgets resolved above, so it has to come last. The three direct
		// handler calls fill the badges now instead of waiting for the next data-change event.
		InitData();
		OnApiChangeData(ApiChangeEventType.PostDataList);
		OnApiChangeData(ApiChangeEventType.AchievementList);
		OnApiChangeData(ApiChangeEventType.CollectionList);
	}

	void Start()
	{
		UIGlobalNavigation.Instance.ShowGNBTitle(null);
		dataManager.SelectedEventDungeon = null;
	}

	void OnDestroy()
	{
		AppManager.RemoveChangeDataEvent(OnApiChangeData);
		for (int ii = 0; ii < unloadTextureList.Count; ++ii) {
			Destroy(unloadTextureList[ii]);
		}
		unloadTextureList.Clear();
	}

	public override LayerBGType GetLayerBGType()
	{
		return LayerBGType.BG_Main;
	}

	/// <summary>
	/// Recomputes one badge count per event type. Event types other than the three handled are
	/// ignored.
	/// </summary>
	void OnApiChangeData(ApiChangeEventType eventType)
	{
		switch (eventType) {
		case ApiChangeEventType.PostDataList:			// 우편
			mainButtons[(int)MainButton.PostBox].SetNotiCount(appManager.AmountNewPostCount());
			break;
		case ApiChangeEventType.AchievementList:		// 미션
			{
				// The achievement badge counts normal and weekly completed achievements together.
				int count = appManager.AmountAchieveSuccess() + appManager.AmountAchieveWeeklySuccess();
				mainButtons[(int)MainButton.Achievement].SetNotiCount(count);
				// Toasts appear only after the tutorial is finished and only when no popup is
				// open.
				if (appManager.userInfo.tutorial_level == TutorialLevel.MAX) {
					// The sync flag is consumed once: it is cleared and the current count cached,
					// so the generic completion toast does not follow for the same count.
					if (Singleton<ApiManager>.Instance.SyncResult.is_sync_achievement_fixed_unit && UIPopupBase.PopupCount == 0) {
						Singleton<ApiManager>.Instance.SyncResult.is_sync_achievement_fixed_unit = false;
						appManager.MissionComleteCount = count;
						UIToastMessage.ShowMessage(dataManager.GetGameText("text_new_mission_unitlv"), UIToastMessage.AlignMode.Center);
					} else if (appManager.MissionComleteCount != count && UIPopupBase.PopupCount == 0) {
						appManager.MissionComleteCount = count;
						UIToastMessage.ShowMessage(dataManager.GetGameText("text_mission_complete"), UIToastMessage.AlignMode.Center);
					}
				}
			}
			break;
		case ApiChangeEventType.CollectionList:			// 콜렉션 콜렉션,노벨양쪽에 다쓰이는거라 여기 콜렉션으로 표시할거임.
			mainButtons[(int)MainButton.Collection].SetNotiCount(dataManager.GetNovelNewCount());
			break;
		}
	}

	/// <summary>
	/// With no current team, the images and info panel are left untouched, but the banners and
	/// event icon still load.
	/// </summary>
	void InitData()
	{
		if (currentTeam != null) {
			for (int ii = 0; ii < ui_images.Length; ++ii) {
				UserCharacter userCharacter = currentTeam.GetUserCharacter(ii);
				if (userCharacter == null) {
					ui_images[ii].mainTexture = null;
				} else {
					ui_images[ii].mainTexture = ResourceHelper.LoadCharacterImage(userCharacter.resImage);
				}
			}
			// The info panel starts on whatever slot the carousel currently selects.
			SetCharacterInfo(currentTeam.GetUserCharacter(widgetControl.selectIndex));
		}

		LoadBannerList();
		SetEventIcon();
	}

	void SetEventIcon()
	{
		ui_event.SetActive(Singleton<AppManager>.Instance.eventTime);
	}

	/// <summary>
	/// Rebuilds every banner item from scratch: package banners first, then main banners. Child
	/// order under ui_banner_trans therefore defines page numbers, with packages taking the first
	/// pages.
	/// </summary>
	void LoadBannerList()
	{
		// Iterates backward so child indices stay valid while items are removed.
		for (int ii = ui_banner_trans.childCount - 1; ii >= 0; --ii) {
			NGUITools.Destroy(ui_banner_trans.GetChild(ii).gameObject);
		}
		// Destruction is deferred, so detaching makes childCount drop to zero right away. pageMax
		// at the end then counts only the items added here.
		ui_banner_trans.DetachChildren();

		GameObject prefab = ResourceHelper.LoadPrefab("prefabs/GNBMain/ui_banner_item");

		// 패키지
		if (appManager.crystalProduct != null) {
			ApiCrystalProduct crystalProduct = appManager.crystalProduct;
			if (crystalProduct.package_info != null && crystalProduct.package_info.Count > 0) {
				for (int ii = 0; ii < crystalProduct.package_info.Count; ++ii) {
					ApiCrystalPackageItem packageItem = crystalProduct.package_info[ii];
					if (string.IsNullOrEmpty(packageItem.image_main)) {
						continue;
					}

					GameObject item = NGUITools.AddChild(ui_banner_trans.gameObject, prefab);
					item.name = string.Format("banner_package_{0}", ii);
					// Packages sit left of x=0. With 3 packages, ii=0 lands at -3*itemSize and
					// ii=2 at -1*itemSize, just before the first main banner at 0. A skipped
					// package still uses up its index.
					item.transform.localPosition = new Vector3(-(crystalProduct.package_info.Count - ii) * ui_banner_wrap.itemSize, 0.0f);

					UIBannerAction banner_action = item.AddComponent<UIBannerAction>();
					banner_action.action = BannerAction.Scene;
					// The uri is the package-buy layer mode name and the package number joined by
					// a slash.
					banner_action.action_uri = string.Format("{0}/{1}", GNBLayerMode.Shop_PackageBuy.ToString(), packageItem.no);

					UIEventListener eventListener = UIEventListener.Get(item);
					eventListener.onClick = OnClickBannerItem;
					eventListener.onPress = OnPressBanner;

					// The callback can run after the item is destroyed by a rebuild or teardown.
					// Unity's null check on item guards that case. Only successful textures are
					// tracked for unloading, and the request is disposed either way.
					appManager.LoadFromCacheOrDownload(packageItem.image_main,
				                                   delegate(WWW _www) {
						if (string.IsNullOrEmpty(_www.error) && item != null) {
							UITexture bannerTexture = item.GetComponent<UITexture>();
							bannerTexture.mainTexture = _www.texture;
							unloadTextureList.Add(bannerTexture.mainTexture);
						}
						_www.Dispose();
						_www = null;
					});
				}
			}
		}

		// 메인배너
		if (appManager.bannerMainList != null) {
			for (int ii = 0; ii < appManager.bannerMainList.Count; ++ii) {
				ApiBannerData bannerData = appManager.bannerMainList[ii];

				GameObject item = NGUITools.AddChild(ui_banner_trans.gameObject, prefab);
				item.name = string.Format("banner_item{0}", ii);
				// Main banners occupy x = 0, itemSize, 2*itemSize and so on, in list order.
				item.transform.localPosition = new Vector3(ii * ui_banner_wrap.itemSize, 0.0f);

				UIBannerAction banner_action = item.AddComponent<UIBannerAction>();
				banner_action.action = appManager.bannerMainList[ii].type_id;
				banner_action.action_uri = appManager.bannerMainList[ii].action_uri;

				UIEventListener eventListener = UIEventListener.Get(item);
				eventListener.onClick = OnClickBannerItem;
				eventListener.onPress = OnPressBanner;

				appManager.LoadFromCacheOrDownload(bannerData.resource_url,
				                                   delegate(WWW _www) {
					if (string.IsNullOrEmpty(_www.error) && item != null) {
						UITexture bannerTexture = item.GetComponent<UITexture>();
						bannerTexture.mainTexture = _www.texture;
						unloadTextureList.Add(bannerTexture.mainTexture);
					}
					_www.Dispose();
					_www = null;
				});
			}
		}

		// pageMax counts every added item, packages plus main banners.
		ui_pageList.pageMax = ui_banner_trans.childCount;
	}

	/// <summary>
	/// Every mode except the three listed in-modes is treated as an out-transition. In-modes slide
	/// the info panel from x=-800 to -320 and fade the panel alpha from 0 to 1; out-modes reverse
	/// both. Both tweens last 0.5s with the same delay and run independent of time scale.
	/// onFinished is invoked only from the alpha tween's completion.
	/// </summary>
	public override void OnGNBFadeMode(GNBFadeMode fadeMode, float delay, Action onFinished)
	{
		TweenParms param;
		UpdateType updateType = UpdateType.TimeScaleIndependentUpdate;
		UIPanel panel = GetComponent<UIPanel>();

		if (fadeMode == GNBFadeMode.FadeIn || fadeMode == GNBFadeMode.SlideInLeft || fadeMode == GNBFadeMode.SlideInRight) {
			trans_unit_info.localPosition = new Vector3(-800.0f, 0.0f);
			param = new TweenParms();
			param.Prop("localPosition", new Vector3(-320.0f, 0.0f));
			param.Delay(delay);
			param.UpdateType(updateType);
			HOTween.To(trans_unit_info, 0.5f, param);

			panel.alpha = 0.0f;
			param = new TweenParms();
			param.Prop("alpha", 1.0f);
			param.Delay(delay);
			param.UpdateType(updateType);
			param.OnComplete(delegate() {
				if (onFinished != null) {
					onFinished();
				}
			});
			HOTween.To(panel, 0.5f, param);
		}
		else {
			trans_unit_info.localPosition = new Vector3(-320.0f, 0.0f);
			param = new TweenParms();
			param.Prop("localPosition", new Vector3(-800.0f, 0.0f));
			param.Delay(delay);
			param.UpdateType(updateType);
			HOTween.To(trans_unit_info, 0.5f, param);
			
			panel.alpha = 1.0f;
			param = new TweenParms();
			param.Prop("alpha", 0.0f);
			param.Delay(delay);
			param.UpdateType(updateType);
			param.OnComplete(delegate() {
				if (onFinished != null) {
					onFinished();
				}
			});
			HOTween.To(panel, 0.5f, param);
		}
	}

	/// <summary>
	/// A null character hides every field, and the stat gage is also handed null. Otherwise the
	/// fields are filled and shown.
	/// </summary>
	void SetCharacterInfo(UserCharacter userCharacter)
	{
		ui_stat_gage.SetUserCharacter(userCharacter, false);

		if (userCharacter == null) {
			ui_leader.enabled = false;
			ui_grade.enabled = false;
			ui_property.enabled = false;
			ui_dual_property.gameObject.SetActive(false);
			ui_name.enabled = false;
			ui_lucky_point.enabled = false;
			ui_cube_slot.SetActive(false);
			ui_rank_package.SetActive(false);
		} else {
			ui_leader.enabled = true;
			ui_grade.enabled = true;
			ui_property.enabled = true;
			// The dual icon is hidden first and shown again only in the lucky-point branch below,
			// so a stale icon never carries over from a previous character.
			ui_dual_property.gameObject.SetActive(false);
			ui_name.enabled = true;

			ui_rank_package.SetActive(appManager.userInfo.rankPkg_rank != RankPackageType.NONE);

			// Values 0 and 1 hide the label; for example, 3 shows "+3".
			if (userCharacter.luck_point > 1) {
				ui_lucky_point.enabled = true;
				ui_lucky_point.text = string.Format("+{0}", userCharacter.luck_point);

				// The dual icon can appear only when luck_point is above 1 and the character
				// reports IsDualAciveAble.
				if (userCharacter.IsDualAciveAble) {
					// Resetting alpha and both tween factors to 0 restarts the pop-in animation on
					// every selection change.
					ui_dual_property.alpha = 0.0f;
					tween_dual_alpha.tweenFactor = 0.0f;
					tween_dual_scale.tweenFactor = 0.0f;
					tween_dual_alpha.PlayForward();
					tween_dual_scale.PlayForward();
					ui_dual_property.gameObject.SetActive(true);
					ui_dual_property.spriteName = userCharacter.ResIconDualActiveSkill;
				}
			} else {
				ui_lucky_point.enabled = false;
			}

			ui_name.text = userCharacter.Name;
			// Only team positions 0 to 2 set the label. Any other result leaves the previous text
			// and color in place.
			int idx = currentTeam.GetTeamPosition(userCharacter);
			if (idx == 0) {
				ui_leader.text = "LEADER";
				ui_leader.color = new Color(1.0f, 0.30588236f, 0.0f);
			} else if (idx == 1) {
				ui_leader.text = "2ND";
				ui_leader.color = new Color(0.0f, 0.87058824f, 1.0f);
			} else if (idx == 2) {
				ui_leader.text = "3RD";
				ui_leader.color = new Color(0.0f, 0.87058824f, 1.0f);
			}
			ui_grade.spriteName = SpriteNameHelper.GetGradeNameEX(userCharacter.gradeEX);
			ui_property.spriteName = userCharacter.ResIconActiveSkill;
			// The slot frame shows for any cube-attachable character. The cube icon inside it
			// needs both a nonzero skillCube and non-null CubeSkillData.
			if (userCharacter.IsCubeAttachable) {
				ui_cube_slot.SetActive(true);
				if (userCharacter.skillCube != 0 && userCharacter.CubeSkillData != null) {
					ui_cube.gameObject.SetActive(true);
					ui_cube.spriteName = SpriteNameHelper.GetCubeIconNameSmall(userCharacter.CubeSkillData.CubeElement);
					ui_cube.MakePixelPerfect();
				} else {
					ui_cube.gameObject.SetActive(false);
				}
			} else {
				ui_cube_slot.SetActive(false);
			}
		}
	}

	void OnClickWidget()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		UserCharacter userCharacter = currentTeam.GetUserCharacter(widgetControl.selectIndex);
		if (userCharacter != null && userCharacter.soundData != null) {
			string key = userCharacter.soundData.GetRandomBaseSound();
			Singleton<FGSoundManager>.Instance.PlayOneChanel(key);
		}
	}

	void OnLongClickWidget()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		UserCharacter userCharacter = currentTeam.GetUserCharacter(widgetControl.selectIndex);
		if (userCharacter != null) {
			UIPopupUnitDetail popup = (UIPopupUnitDetail)UIPopupBase.Push("ui_popup_unit_detail");
			popup.SetButtonType(UIPopupButtonType.Ok);
			popup.userCharacter = userCharacter;
			popup.onPopupMessage = delegate(UIPopupBase popupBase) {
				UIPopupBase.Pop(popupBase);
			};
		}
	}

	/// <summary>
	/// Called while the carousel moves. Depth comes from the sorted order: the item whose
	/// curveLength is nearest 0.5 gets depth 1, and farther items get higher depths and draw above
	/// it. Tint uses the unsorted list: distance from 0.5 doubled, then shifted by 0.3 and scaled
	/// by 1/0.7. For example, curveLength 0.15 gives 0.7, then about 0.571 toward white. At 0.5 the
	/// value is negative and Color.Lerp clamps it to WidgetMinColor; at 0 or 1 it is white.
	/// </summary>
	void OnChangePositionWidget()
	{
		int cnt = widgetControl.widgetList.Count;
		var list = widgetControl.widgetList.OrderBy(item => Mathf.Abs(item.curveLength - 0.5f)).ToList();
		for (int ii = 0; ii < list.Count; ++ii) {
			UIWidget g_widget = list[ii].target.GetComponent<UIWidget>();
			g_widget.depth = ii + 1;

			var widgetItem = widgetControl.widgetList[ii];
			g_widget = widgetItem.target.GetComponent<UIWidget>();
			float middleLength = Mathf.Abs(widgetItem.curveLength - 0.5f) * 2.0f;
			middleLength = (middleLength - 0.3f) / 0.7f;
			g_widget.color = Color.Lerp(WidgetMinColor, Color.white, middleLength);
		}
	}

	/// <summary>
	/// Plays the swipe sound and refreshes the info panel only when the finished move changed the
	/// selection.
	/// </summary>
	void OnCompletePositionWidget()
	{
		if (prev_select_index != widgetControl.selectIndex) {
			Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_SWIFE);

			prev_select_index = widgetControl.selectIndex;
			SetCharacterInfo(currentTeam.GetUserCharacter(widgetControl.selectIndex));
		}
	}
	//캐릭터이동.
	public void OnClickLeftWidget()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		if (widgetControl.widgetState == MainWidgetControl.MainWidgetState.None) {
			widgetControl.MoveRight();
		}
	}

	public void OnClickRightWidget()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		if (widgetControl.widgetState == MainWidgetControl.MainWidgetState.None) {
			widgetControl.MoveLeft();
		}
	}

	/// <summary>
	/// Raw press and drag on the touch area go straight to the carousel, which does its own drag
	/// handling.
	/// </summary>
	public void OnTouchPress(GameObject go, bool pressed)
	{
		widgetControl.OnPress(pressed);
	}

	public void OnTouchDrag(GameObject go, Vector2 delta)
	{
		widgetControl.OnDrag(delta);
	}

	/// <summary>
	/// page_num is 1-based, so child page_num-1 is centered. CenterOn raises onCenter, which runs
	/// OnCenterBannerItem to update pageNow and restart the auto-scroll timer.
	/// </summary>
	void OnClickPageBanner(int page_num)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		ui_banner_center.CenterOn(ui_banner_trans.GetChild(page_num - 1));
	}

	/// <summary>
	/// Converts the centered child's index to a 1-based page. The timer then restarts, so the
	/// initial delay begins again after every centering, whether manual or automatic.
	/// </summary>
	void OnCenterBannerItem(GameObject centeredObject)
	{
		Transform trans = centeredObject.transform;
		for (int ii = 0; ii < ui_banner_trans.childCount; ++ii) {
			if (ui_banner_trans.GetChild(ii) == trans) {
				ui_pageList.pageNow = ii + 1;
				break;
			}
		}

		RunBannerMove(true);
	}

	void OnClickBannerLeft()
	{
		// With zero or one page there is nowhere to move.
		if (ui_pageList.pageMax <= 1) {
			return;
		}

		int page = ui_pageList.pageNow - 1;
		// Wraps backward; with pageMax 5, page 1 becomes 0 and then 5.
		if (page < 1) {
			page += ui_pageList.pageMax;
		}
		OnClickPageBanner(page);
	}

	void OnClickBannerRight()
	{
		if (ui_pageList.pageMax <= 1) {
			return;
		}

		int page = ui_pageList.pageNow + 1;
		// Wraps forward; with pageMax 5, page 5 becomes 6 and then 1.
		if (page > ui_pageList.pageMax) {
			page -= ui_pageList.pageMax;
		}
		OnClickPageBanner(page);
	}

	/// <summary>
	/// Pressing stops auto-scroll. On release, the finger's total horizontal travel decides the
	/// next step: below -15 pages right, above 15 pages left, and anything within 15 counts as a
	/// tap and resumes the timer.
	/// </summary>
	void OnPressBanner(GameObject go, bool isPress)
	{
		if (isPress) {
			RunBannerMove(false);
		} else {
			Vector2 totalDelta = UICamera.currentTouch.totalDelta;
			if (totalDelta.x < -15.0f) {
				OnClickBannerRight();
			} else if (totalDelta.x > 15.0f) {
				OnClickBannerLeft();
			} else {
				RunBannerMove(true);
			}
		}
	}

	/// <summary>
	/// Finds the tapped item's page. A tap on the centered banner runs its action; a tap on a
	/// partly visible neighbor only centers it.
	/// </summary>
	void OnClickBannerItem(GameObject go)
	{
		Transform trans = go.transform;
		for (int ii = 0; ii < ui_banner_trans.childCount; ++ii) {
			if (ui_banner_trans.GetChild(ii) == trans) {
				int pageNum = ii + 1;
				if (ui_pageList.pageNow == pageNum) {
					Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
					go.GetComponent<UIBannerAction>().OnActionExecute();
				} else {
					OnClickPageBanner(pageNum);
				}
				break;
			}
		}
	}

	/// <summary>
	/// Holds a single coroutine handle and stops any running loop first, so no two auto-scroll
	/// loops can run at once.
	/// </summary>
	void RunBannerMove(bool isRun)
	{
		if (coroutineBannerProcess != null) {
			StopCoroutine(coroutineBannerProcess);
		}

		if (isRun) {
			coroutineBannerProcess = StartCoroutine(BannerMoveProcess(3.5f, 1.5f));
		}
	}

	/// <summary>
	/// Ends at once with zero or one banner. Otherwise it waits start_duration, then centers the
	/// next page with wrap-around every loop_duration. Each centering also passes through
	/// OnCenterBannerItem.
	/// </summary>
	IEnumerator BannerMoveProcess(float start_duration, float loop_duration)
	{
		if (ui_banner_trans.childCount > 1) {
			yield return new WaitForSeconds(start_duration);
			while (true) {
				int nextPage = ui_pageList.pageNow + 1;
				if (nextPage > ui_pageList.pageMax) {
					nextPage -= ui_pageList.pageMax;
				}
				ui_banner_center.CenterOn(ui_banner_trans.GetChild(nextPage - 1));
				yield return new WaitForSeconds(loop_duration);
			}
		}
	}

	public override UIGNBLayer OnGNBLayerBack()
	{
		return null;
	}

	public void OnClickInviteButton()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

		UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Friend_Invite);
	}

	public void OnClickQuest()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
	
		// Navigation to mode select happens only when UserInventoryMaxCheck returns false.
		if (!appManager.UserInventoryMaxCheck()) {
			UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.GamePlay_Mode_Select);
		}

	}

	/// <summary>
	/// Casts the button's stored index back to MainButton. Notice opens the web notice view, and
	/// the other three load their layers through the global navigation.
	/// </summary>
	public void OnMenuButtonClick(MainNoticeButton button)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		
		switch ((MainButton)button.index) {
		case MainButton.Notice:
			AppManager.WebViewNotice();
			break;
		case MainButton.Collection:
			UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Unit_Collection);
			break;
		case MainButton.Achievement:
			UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Achievement);
			break;
		case MainButton.PostBox:
			UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.PostBoxList);
			break;
		}
	}
}
