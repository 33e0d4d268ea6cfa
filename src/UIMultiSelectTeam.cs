/*
 * Team selection screen for multiplayer, shown before the waiting room or the room list. It pages
 * through seven battle teams in a wrapping scroll view, shows stats and cube info for the centred
 * team, and lets a player on the None platform set a four-digit room password. Both leaving and
 * starting go through TeamDataChange, which saves the team to the server only when the selected
 * team changed or IsModifyTeam is set, and then navigates. The password state lives in
 * dataManager.multiRoomSetting, and its properties write there and update the widgets.
 */
using UnityEngine;

public class UIMultiSelectTeam : UIGNBLayer
{
	UISprite btn_start;
	UIScrollView ui_scroll;
	UIWrapContent ui_wrapcontent;
	UICenterOnChild ui_center_child;
	UIPageList ui_pagelist;
	UITeamStatInfo ui_team_stat;
	UITeamCubeInfo ui_team_cube;
	UISprite ui_password_lock;
	UILabel ui_password;
	Transform ui_password_setting;

	DataManager dataManager;

	/// <summary>
	/// The setter stores the flag, then shows the lock as on with a yellow label or off with a grey
	/// label.
	/// </summary>
	bool PasswordUsed {
		get {
			return dataManager.multiRoomSetting.password_used;
		}
		set {
			dataManager.multiRoomSetting.password_used = value;
			if( PasswordUsed ) {
				ui_password_lock.spriteName = "btn_lock_on";
				ui_password.color = Color.yellow;
			}
			else {
				ui_password_lock.spriteName = "btn_lock";
				ui_password.color = Color.grey;
			}
		}
	}

	/// <summary>
	/// Stores the value in the room settings and mirrors it onto the label.
	/// </summary>
	public string PasswordValue {
		get { 
			return dataManager.multiRoomSetting.password_value;
		}
		set {
			dataManager.multiRoomSetting.password_value = value;
			ui_password.text = value;
		}
	}

	// チーム選択画面に入り直して、戻るたびにAPIを叩くのを防ぐためのフラグ
	public bool IsModifyTeam { get; set; }
	// 変更されていたらAPIを叩く為の、前回表示していたチーム番号
	public int LastTeamIndex { get; set; }
	// スクロールビューの座標
	public float SavePosition { get; set; }

	GamePlatform currentGamePlatform;

	#region MonoBehaviour

	void Awake ()
	{
		dataManager = Singleton<DataManager>.Instance;
		currentGamePlatform = dataManager.multiRoomSetting.platform_type;
		this.InitUI ();
		LastTeamIndex = Singleton<DataManager>.Instance.currentBattleTeam;
		// Seven pages; OnClickPage wraps page numbers around within 1..7.
		ui_pagelist.pageMax = 7;
		// Cleared here; Start puts the stored value back through PasswordValue.
		ui_password.text = null;
	}

	void Start ()
	{
		// Self-assignment runs the setters so the widgets show the values already stored in
		// multiRoomSetting.
		PasswordUsed = PasswordUsed;
		PasswordValue = PasswordValue;

		if ( currentGamePlatform != GamePlatform.None ) {
			// The password is available only on the None platform; elsewhere it is forced off
			// and its widget hidden.
			PasswordUsed = false;
			ui_password_setting.gameObject.SetActive ( false );
			UIGlobalNavigation.Instance.ShowGNBTitleKey ( "title_team_select", GNBTitleType.SubTitle );
		} else {
			// On the None platform the password widget is handed to the title bar at an offset of
			// (-120, 0).
			UIGlobalNavigation.Instance.ShowGNBTitleKey ( "title_team_select", GNBTitleType.SubTitle, ui_password_setting, new Vector3(-120f, 0f) );
		}

		// Teams are named and positioned before SelectedOnCenter looks up the child for the
		// current team.
		this.LoadTeamList ();
		this.SelectedOnCenter ();
	}

	/// <summary>
	/// Teamにダーティフラグが立っているか、バトルチームのidが前回間違っていたらAPIを叩く (mash&multi専用)
	/// </summary>
	/// <param name="on_complete">On complete.</param>
	private void TeamDataChange(System.Action<bool> on_complete){
		// For example, if LastTeamIndex is 2 and the current team is 4, the API is called; on
		// success 4 is recorded and the dirty flag cleared. On failure neither is updated, so the
		// next exit tries again.
		if (LastTeamIndex != Singleton<DataManager>.Instance.currentBattleTeam || IsModifyTeam) {
			this.ApplyApiTeamSetting ((is_success) => {
				if (is_success) {
					IsModifyTeam = false;
					LastTeamIndex = Singleton<DataManager>.Instance.currentBattleTeam;
				}
				on_complete(is_success);
			});
		} else {
			on_complete (true);
		}
	}

	#endregion

	#region from UIGNBLayer

	public override void OnGNBLayerChange (System.Action<bool> onComplete)
	{
		// Only a guest outside the None platform is asked to confirm before leaving; everyone else
		// goes straight to the team save.
		if (currentGamePlatform != GamePlatform.None && dataManager.IsGuest) {
			UIPopupBase popup = UIPopupBase.Push ("ui_popup_common_OkCancel");
			popup.PopupText = dataManager.GetGameText ("multi_line_status_out");
			popup.onPopupMessage = (popupBase) => {
				UIPopupBase.Pop (popup);
				if (popupBase.popupParam.msg == UIPopupMsg.Ok) {
					TeamDataChange (onComplete);
				} else {
					onComplete (false);
				}
			};
		} else {
			TeamDataChange (onComplete);
		}
	}

	/// <summary>
	/// 戻るボタン押下で別Layerのロードに移行して破棄してほしい場合はnullを返す
	/// 現レイヤーを破棄する場合は、自身をUIGlobalNavigationに一緒に渡して、リストから削除
	/// </summary>
	/// <returns>The GNB layer back.</returns>
	public override UIGNBLayer OnGNBLayerBack ()
	{
		// Navigation runs inside the callback, possibly after a popup and an API call, so null is
		// returned at once.
		this.OnGNBLayerChange((onComplete) => {
			if(onComplete) {
				if (dataManager.IsHost) {
					// クエスト選択画面へ戻る
					//robust走破後であれば、conditionもSpecialの状態になってる。
					if(dataManager.SelectedMode == SingleModeType.Special) {
						UIGlobalNavigation.Instance.GNBLayerBack(GNBLayerMode.Quest_Special);
					} else {
						UIGlobalNavigation.Instance.GNBLayerBack(GNBLayerMode.Quest_Stage);
					}

				} else {
					// 参加者なので無条件でモード選択へ戻る
					UIGlobalNavigation.Instance.GNBLayerBack(GNBLayerMode.GamePlay_Mode_Select);
				}
			}
		});
		return null;
	}

	#endregion

	#region private - method part

	void InitUI() {
		Transform ui = this.transform;
		ui_scroll = ui.FindChild ("ui_team/ui_scroll").GetComponent<UIScrollView> ();
		ui_wrapcontent = ui.FindChild ("ui_team/ui_scroll/ui_contents").GetComponent<UIWrapContent>();
		ui_center_child = ui_wrapcontent.GetComponent<UICenterOnChild> ();

		ui_team_stat = NGUITools.AddChild( this.gameObject, UITeamStatInfo.LoadPrefab() ).GetComponent<UITeamStatInfo>();
		ui_team_stat.transform.localPosition = new Vector3( 0f, 44 );

		ui_team_cube = NGUITools.AddChild( this.gameObject, UITeamCubeInfo.LoadPrefab() ).GetComponent<UITeamCubeInfo>();
		// Three cube slots, matching the three team positions that StartButtonCheck and
		// OnClickTeamUnit use; the widget starts hidden.
		ui_team_cube.SetTeamSlotCount( 3 );
		ui_team_cube.transform.localPosition = new Vector3( 0f, -246 );
		ui_team_cube.gameObject.SetActive( false );

		ui_pagelist = ui.FindChild ("ui_page_list").GetComponent<UIPageList> ();
		ui_pagelist.onClickPage = this.OnClickPage;

		btn_start = ui.FindChild ("btn_start").GetComponent<UISprite> ();
		FGEventListener.Get (btn_start.gameObject).onClick = OnClickButtonStart;
		FGEventListener.Get (ui.FindChild ("ui_team/btns/btn_left").gameObject).onClick = OnClickButtonLeft;
		FGEventListener.Get (ui.FindChild ("ui_team/btns/btn_right").gameObject).onClick = OnClickButtonRight;

		ui_password_setting = ui.FindChild ( "ui_password_setting" );
		ui_password_lock = ui_password_setting.FindChild ("ui_icon_lock").GetComponent<UISprite> ();
		ui_password = ui_password_setting.FindChild ("ui_password").GetComponent<UILabel> ();
		FGEventListener.Get ( ui_password_lock.gameObject ).onClick = OnClickPasswordLock;
		FGEventListener.Get ( ui_password_setting.FindChild ( "btn_password" ).gameObject ).onClick = OnClickPasswordSetting;
		ui_password_setting.gameObject.SetActive ( false );
	}

	// バトルバージョンのマルチゲームチームに参加させているキャラクターに対して、現在の情報を更新する
	void ApplyApiTeamSetting (System.Action<bool> onSuccess)
	{
		ApiManager apiManager = Singleton<ApiManager>.Instance;
		apiManager.ShowProgress = true;
		// An API error shows its popup and then reports false; any other result reports
		// result.isSuccess. Progress is hidden in both cases.
		StartCoroutine( apiManager.ApiTeamSettingAll( (result) => {
			apiManager.ShowProgress = false;
			if (result.isApiError) {
				apiManager.ShowApiErrorPopup (result, (popupBase) => {
					if (onSuccess != null) {
						onSuccess (false);
					}
				});
				return;
			}
			if (onSuccess != null) {
				onSuccess (result.isSuccess);
			}
			
		}));
	}

	/// <summary>
	/// 現在選ばれているチェームをcenterに持ってくる
	/// </summary>
	void SelectedOnCenter ()
	{
		// Turns off any running spring motion on the scroll view before jumping to the selected
		// team.
		SpringPanel scrollSpring = ui_scroll.GetComponent<SpringPanel> ();
		if (scrollSpring != null) {
			scrollSpring.enabled = false;
		}
		ui_center_child.onCenter = this.OnCenterScrollView;
		// The child index equals currentBattleTeam; calling OnCenterScrollView directly updates
		// the page, stats and start button without waiting for a centre event.
		Transform item = ui_wrapcontent.transform.GetChild (dataManager.currentBattleTeam);
		if (item != null) {
			FGUtil.ScrollOnCenter (ui_scroll, item);
			this.OnCenterScrollView (item.gameObject);
		}
		ui_wrapcontent.WrapContent ();
	}

	void ClearTeam ()
	{
		Transform wrap = ui_wrapcontent.transform;
		for (int i = wrap.childCount - 1; 0 <= i; i--) {
			NGUITools.Destroy (wrap.GetChild (i).gameObject);
		}
		// Unity's Destroy is deferred, so DetachChildren is what makes childCount drop to zero at
		// once.
		wrap.DetachChildren ();
	}

	/// <summary>
	/// Reuses the existing children of the wrap content, one per team, naming them item_00, item_01
	/// and so on and placing item i at i times itemSize.
	/// </summary>
	void LoadTeamList ()
	{
		BattleTeam[] battleTeamList = dataManager.GetBattleTeamList ();
		if (battleTeamList != null) {
			for (int i = 0; i < battleTeamList.Length; i++) {
				BattleTeam battleTeam = dataManager.GetBattleTeamIndex (i);

				UITeamSlotIcon item = ui_wrapcontent.transform.GetChild (i).GetComponent<UITeamSlotIcon> ();
				item.name = string.Format ("item_{0:00}", i);
				item.transform.localPosition = new Vector3 (i * ui_wrapcontent.itemSize, 0);

				item.onClickUnitIcon = OnClickTeamUnit;
				item.SetTeamUnit (battleTeam);
			}
		}
	}
		

	void SetTeamStats ()
	{
		BattleTeam battleTeam = dataManager.GetCurrentBattleTeam ();
		ui_team_stat.SetTeamStats (battleTeam.GetMyUserCharacterList ());
		ui_team_cube.SetTeamCubeInfo( battleTeam.userCharacters );
	}

	#endregion

	#region クリックハンドル処理

	/// <summary>
	/// Finds the index of the centred child; if none matches, the index stays -1 and the page
	/// becomes 0.
	/// </summary>
	void OnCenterScrollView (GameObject centeredObject)
	{
		int teamIndex = -1;
		Transform wrap = ui_wrapcontent.transform;
		for (int i = 0; i < wrap.childCount; i++) {
			if (wrap.GetChild (i) == centeredObject.transform) {
				teamIndex = i;
				break;
			}
		}

		// ページング表示
		int page_num = teamIndex + 1;
		// Only a change of page updates the current battle team, the stats and the start button.
		if (ui_pagelist.pageNow != page_num) {
			ui_pagelist.pageNow = page_num;
			dataManager.currentBattleTeam = teamIndex;
			this.SetTeamStats ();
			this.StartButtonCheck ();
		}
	}

	void OnClickButtonLeft ()
	{
		int pageNow = ui_pagelist.pageNow - 1;
		this.OnClickPage (pageNow);
	}

	void OnClickButtonRight ()
	{
		int pageNow = ui_pagelist.pageNow + 1;
		this.OnClickPage (pageNow);
	}

	void OnClickPage (int page_num)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT ( FGSoundDefine.UI_BUTTONTOUCH, 1 );

		// Wraps around: page 0 becomes 7 (7 + 0) and page 8 becomes 1 (8 - 7).
		if (page_num < 1) {
			page_num = ui_pagelist.pageMax + page_num;

		} else if ( ui_pagelist.pageMax < page_num ) {
			page_num -= ui_pagelist.pageMax;
		}

		int newItemIndex = page_num - 1;
		Transform item = ui_wrapcontent.transform.GetChild ( newItemIndex );
		ui_center_child.CenterOn (item);
	}

	void OnClickTeamUnit (BattleTeam battleTeam, int team_index)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT (FGSoundDefine.UI_BUTTONTOUCH, 1);
		// Only team positions 0..2 open the unit list; the dirty flag, last team index and scroll
		// position are passed along so they survive the trip there and back.
		if (team_index < 0 || 3 <= team_index ) {
			return;
		}
		// ユニット一覧へ
		UIUnitListTeamSet teamSet = (UIUnitListTeamSet)UIGlobalNavigation.Instance.GNBLayerLoad ( GNBLayerMode.Multi_TeamUnitSelect );
		teamSet.SelectTeamPosition = team_index;
		teamSet.LastTeamIndex = LastTeamIndex;
		teamSet.IsModifyTeam = IsModifyTeam;
		teamSet.SavePosition = SavePosition;
	}

	void OnClickPasswordSetting (){
		Singleton<FGSoundManager>.Instance.PlayEFT (FGSoundDefine.UI_BUTTONTOUCH, 1);
		UIPopupPasswordSetting popup = (UIPopupPasswordSetting)UIPopupBase.Push ("ui_popup_password_setting");
		popup.SetPasswordNumber ( this.PasswordValue );
		popup.onPopupMessage = (popupBase) => {
			if (popupBase.popupParam.msg == UIPopupMsg.Ok) {
				this.PasswordValue = (string)popupBase.popupParam.obj;
				// The value is always stored on Ok, but the lock is switched on only for a value
				// of exactly four characters.
				if ( !string.IsNullOrEmpty (this.PasswordValue) && this.PasswordValue.Length == 4 ) {
					this.PasswordUsed = true;
				}
			}
			UIPopupBase.Pop ( popupBase );
		};
	}

	void OnClickPasswordLock (){
		Singleton<FGSoundManager>.Instance.PlayEFT (FGSoundDefine.UI_BUTTONTOUCH, 1);
		// Tapping the lock with no password set opens the setting popup instead of switching the
		// lock on.
		if ( !PasswordUsed && string.IsNullOrEmpty( PasswordValue ) ) {
			this.OnClickPasswordSetting ();
		} else {
			this.PasswordUsed = !PasswordUsed;
		}
	}

	void OnClickButtonStart ()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT (FGSoundDefine.UI_BUTTONTOUCH, 1);

		AppManager appManager = Singleton<AppManager>.Instance;
		// Stops here whenever the inventory max check returns true.
		if( appManager.UserInventoryMaxCheck() ) {
			return;
		}

		BattleTeam battleTeam = dataManager.GetCurrentBattleTeam();
		UserCharacter userCharacter = battleTeam.GetUserCharacter(0);
		// A leader at position 0 with a non-zero char_id is required.
		if (userCharacter == null || userCharacter.char_id == 0) {
			// リーダーなし
			return;
		}

		// Outside the None platform the host only sends a chat invite and does not proceed to
		// the waiting room.
		if (currentGamePlatform != GamePlatform.None) {
			if (dataManager.IsHost) {
				UIPopupBase popup = UIPopupBase.Push (UIPopupPrefab.OkCancel);
				popup.PopupText = dataManager.GetGameText ("multi_line_popup_msg");
				popup.onPopupMessage = (popupBase) => {
					UIPopupBase.Pop (popupBase);
					if (popupBase.popupParam.msg == UIPopupMsg.Ok) {
						string areaName = null;
						string chapterName = null;
						string stageName = null;
						
						ExStageData stageData = dataManager.GetStageDataById (dataManager.SelectedStageId);
						if (stageData != null) {
							stageName = stageData.Name;
							
							ExChapterData chapterData = dataManager.GetChapterDataById (stageData.chapterId);
							if (chapterData != null) {
								chapterName = chapterData.Name;
							}
							
							ExAreaData areaData = dataManager.GetAreaDataById (stageData.AreaID);
							if (areaData != null) {
								areaName = areaData.Name;
							}
						}

						string text_base = dataManager.GetGameText ("multi_line_invite_msg");
						if (!string.IsNullOrEmpty (text_base)) {
							// Fills the placeholders with the stage, chapter and area names; a
							// name that could not be found is null, so String.Replace removes its
							// placeholder.
							text_base = text_base
								.Replace ("#ACT_NAME#", areaName)
								.Replace ("#CHAPTER_NAME#", chapterName)
								.Replace ("#STAGE_NAME#", stageName)
								.Replace ("#GAME_URL#", ApiManager.GetMultiPlayURL ("line"))
								;
						}
						// The message is URL-escaped and then opened through AppManager.OpenURL.
						AppManager.OpenURL ( "http://line.me/R/msg/text/?" + WWW.EscapeURL (text_base) );
					}
				};
				return;
			}
		}

		this.MultiStartPlay();
	}


	void MultiStartPlay()
	{
		// Once the team is saved, the host moves on to the waiting room and a guest to the room
		// list; on failure the screen stays as it is.
		TeamDataChange ((bool is_complete)=>{
			if(is_complete) {
				if ( dataManager.IsHost ) {
					UIMultiRoomWaiting waiting = (UIMultiRoomWaiting)UIGlobalNavigation.Instance.GNBLayerLoad ( GNBLayerMode.Multi_RoomWaiting );
				}
				else {
					UIMultiRoomList roomList = (UIMultiRoomList)UIGlobalNavigation.Instance.GNBLayerLoad( GNBLayerMode.Multi_RoomList );
				}
			}
		});
	}

	/// <summary>
	/// All three positions must be filled, otherwise the button is greyed out and its collider
	/// disabled.
	/// </summary>
	void StartButtonCheck() {
		BattleTeam battleTeam = dataManager.GetCurrentBattleTeam();
		for (int i = 0; i < 3; i++) {
			if (battleTeam.GetUserCharacter (i) == null) {
				btn_start.color = Color.grey;
				btn_start.GetComponent<BoxCollider2D> ().enabled = false;
				return;
			}
		}

		btn_start.color = Color.white;
		btn_start.GetComponent<BoxCollider2D> ().enabled = true;
	}
	#endregion

}
