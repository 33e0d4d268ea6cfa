/*
 * Drives the multiplayer battle team picker. It lays out one icon per saved battle team in a
 * wrapping scroll view and keeps the centered team, the page indicator and the stats panels in
 * step. A changed team selection is saved to the server before the layer is left or a battle
 * starts. Starting a battle is a chain of callbacks: save the team, call the ante-room join API,
 * open a socket to the returned server and wait for a match; once the match arrives and that
 * socket closes, call the game-join API and open a second socket to the battle server, which loads
 * the loading scene when the room holds two players. The is_play_match flag is shared by both
 * packet handlers and tells a socket close caused by a match apart from a lost connection.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// パーティ選択画面
/// </summary>
public class UIBattleSelectTeam : UIGNBLayer
{
	//UI
	private UISprite btn_start = null;
	private UIScrollView ui_scroll = null;
	private UIWrapContent ui_wrapcontent = null;
	private UICenterOnChild ui_center_child = null;
	private UIPageList ui_pagelist = null;
	private UITeamStatInfo ui_team_stat = null;
	private UITeamCubeInfo ui_team_cube = null;

	//マネージャー
	private AppManager appManager;
	private DataManager dataManager;
	private ApiManager apiManager;

	//状態
	// バトルマッチング中
	bool is_play_match;

	/// <summary>
	/// Filled lazily by CachedSocketManager, so every socket open, close and handler change goes
	/// through one instance.
	/// </summary>
	private GameSocketManager _socketManager;

	/// <summary>レイヤーローカルのGameSocketManager（キャッシュ用）</summary>
	private GameSocketManager CachedSocketManager {
		get {
			if (_socketManager == null) {
				_socketManager = Singleton<GameSocketManager>.Instance;
			}
			return _socketManager;
		}
	}
	//=============================================
	// [修正依頼]
	// 2016.10.28 スキル落ちバグ修正のためのもの
	//=============================================
	public bool IsModifyTeam { get; set; }
	/// <summary>
	/// LastTeamIndex holds the team index last saved to the server, and IsModifyTeam marks unsaved
	/// edits; together they decide whether OnGNBLayerChange and TeamDataChange call the save API.
	/// OnClickTeamUnit copies both to the unit selection layer, and SavePosition is only passed
	/// along there.
	/// </summary>
	public int LastTeamIndex { get; set; }
	public float SavePosition { get; set; }
	//=============================================

	//ポップアップ
	private UIPopupBase popupBattleSearch = null;
	/// <summary>
	/// Creates the matching popup only when none is open, so repeated calls in the start chain keep
	/// a single popup; its message handler clears the field, so a later call can push a new one.
	/// </summary>
	private void BattleSearchPopupShow() {
		if(popupBattleSearch == null) {
			popupBattleSearch = UIPopupBase.Push("ui_popup_battle_search");
			popupBattleSearch.IsKeyBackUsed = true;
			popupBattleSearch.popupTween = UIPopupTween.Tween;
			popupBattleSearch.onPopupMessage = ((UIPopupBase popup_base) => {
				popupBattleSearch = null;
				UIPopupBase.Pop(popup_base);
				// Only a Cancel result closes the socket; an Ok result just removes the popup.
				if (popup_base.popupParam.msg == UIPopupMsg.Cancel) {
					CachedSocketManager.SocketClose();
				}
			});
		}
	}
	/// <summary>
	/// Ends the matching wait. With an open popup, the choice is routed through that popup's
	/// message handler, so Cancel also closes the socket there; with no popup, the socket is closed
	/// here when socket_cancel is true, and nothing happens otherwise.
	/// </summary>
	private void BattleSearchPopupClose(bool socket_cancel) {
		if(popupBattleSearch != null) {
			if(socket_cancel) {
				popupBattleSearch.OnPopupCancel();//"ui_popup_battle_search" のPrefabに紐付いているボタンが1つしか無いため
			} else {
				popupBattleSearch.OnPopupOk();//"ui_popup_battle_search" のPrefabに紐付いているボタンが1つしか無いため
			}
		} else {
			//ソケット通信のクローズ
			if(socket_cancel) {
				CachedSocketManager.SocketClose();
			}
		}
	}

	/// <summary>
	/// 初期化処理
	/// </summary>
	void Awake() {
		appManager = Singleton<AppManager>.Instance;
		dataManager = Singleton<DataManager>.Instance;
		apiManager = Singleton<ApiManager>.Instance;

		// The screen always sets multi battle mode with the standard mode type on creation.
		dataManager.SelectedPlayMode = GamePlayMode.MultiBattleMode;
		dataManager.SelectedMode = SingleModeType.Standard;

		InitUI();
		// Snapshot of the team selected on entry; if currentBattleTeam differs later, the
		// selection must be saved.
		LastTeamIndex = Singleton<DataManager>.Instance.currentBattleTeam;//= [修正依頼] 2016.10.28 スキル落ちバグ修正のためのもの
		// Seven pages; OnClickPage uses this as its wrap-around bound, and page numbers are
		// 1-based team indexes.
		ui_pagelist.pageMax = 7;
	}

	/// <summary>
	/// 初期化処理
	/// </summary>
	void Start() {
	}

	/// <summary>
	/// 破壊時の処理
	/// </summary>
	public void OnDestroy() {
		// ソケットハンドラーの解除
		SocketHandlerRemove();
	}
	/// <summary>
	/// Clears the packet handlers on the shared socket manager; it runs before the ante handler is
	/// added, on each socket close event, and when the layer leaves or is destroyed.
	/// </summary>
	private void SocketHandlerRemove() {
		CachedSocketManager.ClearHandler();
	}


	/// <summary>
	/// レイヤーを発動させる
	/// </summary>
	public override void OnGNBLayerInit() {
		// タイトル選択
		UIGlobalNavigation.Instance.ShowGNBTitleKey("title_team_select", GNBTitleType.SubTitle);
		// チーム情報を取得する
		LoadTeamList();
		// Scroll選択
		SelectedOnCenter();
	}

	/// <summary>
	/// レイヤーを切り替える
	/// </summary>
	/// <param name="onComplete">切り替え完了後に呼ぶ（切り替え可能:true, 不可能:false）</param>
	public override void OnGNBLayerChange(System.Action<bool> onComplete) {
		//=============================================
		// [修正依頼]
		// 2016.10.28 スキル落ちバグ修正のためのもの
		//=============================================
		if(LastTeamIndex != Singleton<DataManager>.Instance.currentBattleTeam || IsModifyTeam) {
			// The selection moved or a team was edited, so the server copy is updated first. The
			// socket is closed and the result passed on only after the API answers, and a failed
			// save reports false, which refuses the layer change.
			ApplyApiTeamSetting(
				delegate(bool is_success) {
					if(is_success) {
						IsModifyTeam = false;
						LastTeamIndex = Singleton<DataManager>.Instance.currentBattleTeam;
					}
					//ソケット通信終了
					CachedSocketManager.SocketClose();
					SocketHandlerRemove();
					onComplete(is_success);
				}
			);
			return;
		}
		//=============================================

		//ソケット通信終了
		CachedSocketManager.SocketClose();
		SocketHandlerRemove();
		onComplete(true);
	}

	/// <summary>
	/// レイヤーを戻る
	/// </summary>
	/// <returns>戻る先のUIGNBLayerクラスを返す</returns>
	public override UIGNBLayer OnGNBLayerBack() {
		// Returns null right away; the actual move back happens in the callback, and only if the
		// save, when one is needed, succeeded.
		OnGNBLayerChange(
			delegate(bool onComplete) {
				if (onComplete) {
					base.OnGNBLayerBack();
				}
			}
		);
		return null;
	}

	/// <summary>
	/// UIの初期化
	/// </summary>
	private void InitUI() {
		Transform ui_root = this.transform;
		ui_scroll = ui_root.FindChild("ui_team/ui_scroll").GetComponent<UIScrollView>();
		ui_wrapcontent = ui_root.FindChild("ui_team/ui_scroll/ui_contents").GetComponent<UIWrapContent>();
		ui_center_child = ui_wrapcontent.GetComponent<UICenterOnChild>();

		// The stat and cube panels are instantiated from prefabs as children of this layer and
		// placed at fixed local positions; the cube panel gets four slots and starts hidden.
		ui_team_stat = NGUITools.AddChild(this.gameObject, UITeamStatInfo.LoadPrefab()).GetComponent<UITeamStatInfo>();
		ui_team_stat.transform.localPosition = new Vector3(0, 70);
		ui_team_cube = NGUITools.AddChild(this.gameObject, UITeamCubeInfo.LoadPrefab()).GetComponent<UITeamCubeInfo>();
		ui_team_cube.SetTeamSlotCount(4);
		ui_team_cube.transform.localPosition = new Vector3(0, -222);
		ui_team_cube.gameObject.SetActive(false);

		ui_pagelist = ui_root.FindChild("ui_page_list").GetComponent<UIPageList>();
		// Page taps and the left and right arrows all go through OnClickPage, which centers a
		// child and so reaches OnCenterScrollView.
		ui_pagelist.onClickPage = OnClickPage;

		// スタートボタン
		btn_start = ui_root.FindChild("btn_start").GetComponent<UISprite>();
		FGEventListener.Get(btn_start.gameObject).onClick = OnClickButtonStart;

		// 戻るボタン/進むボタン
		FGEventListener.Get(ui_root.FindChild("ui_team/btns/btn_left").gameObject).onClick = OnClickButtonLeft;
		FGEventListener.Get(ui_root.FindChild("ui_team/btns/btn_right").gameObject).onClick = OnClickButtonRight;
	}

	/// <summary>
	/// 選択した項目を中央に持ってくる（つもり）
	/// </summary>
	private void SelectedOnCenter() {
		// A SpringPanel left on the scroll view is switched off before the jump to the selected
		// team.
		SpringPanel spring_panel = ui_scroll.GetComponent<SpringPanel>();
		if (spring_panel != null) {
			spring_panel.enabled = false;
		}

		// センタリングのコールバック
		ui_center_child.onCenter = OnCenterScrollView;

		// 選択しているパーティにする
		Transform selected = ui_wrapcontent.transform.GetChild(dataManager.currentBattleTeam);
		if (selected != null) {
			FGUtil.ScrollOnCenter(ui_scroll, selected);
			OnCenterScrollView(selected.gameObject);
		}
	}

	/// <summary>
	/// チーム情報を消去する
	/// </summary>
	private void ClearTeam() {
		// Destroys the icons from the last child backwards and then detaches them, leaving the
		// wrap content with no children.
		Transform wrap_content = ui_wrapcontent.transform;
		for (int ii = wrap_content.childCount - 1; 0 <= ii; ii--) {
			NGUITools.Destroy(wrap_content.GetChild(ii).gameObject);
		}
		wrap_content.DetachChildren();
	}

	/// <summary>
	/// チーム情報を取得する
	/// </summary>
	private void LoadTeamList() {
		// チームリスト
		BattleTeam[] battleTeamList = dataManager.GetBattleTeamList();
		// 全てフレンド一人の場合
		bool isFriend = false;
		// Every icon gets the GUEST label when the helper record of the friend character in team 0
		// is not Complete; the check is made once, on the first team only.
		if (battleTeamList != null && dataManager.GetUserHelper(battleTeamList[0].GetFriendCharacter().UserUnit.user_oid).status != FriendStatus.Complete) {
			isFriend = true;
		}
		if (battleTeamList != null) {
			for (int ii = 0; ii < battleTeamList.Length; ii++) {
				BattleTeam team = dataManager.GetBattleTeamIndex(ii);
				// Icons are not created here, so the wrap content must already hold at least as
				// many children as there are teams. Child ii is renamed item_00, item_01 and so on
				// and placed ii item widths to the right; for example, with itemSize 300 the third
				// team sits at x = 600.
				UITeamSetIcon teamIcon = ui_wrapcontent.transform.GetChild(ii).GetComponent<UITeamSetIcon>();
				teamIcon.name = string.Format("item_{0:00}", ii);
				teamIcon.transform.localPosition = new Vector3(ii * ui_wrapcontent.itemSize, 0);
				teamIcon.transform.localScale = new Vector3(0.95f, 0.95f);
				teamIcon.onClickUnitIcon = OnClickTeamUnit;
				teamIcon.SetTeamUnit(team);
				// フレンドのみ（guest）に表示を変える
				if (isFriend) {
					teamIcon.transform.FindChild("ui_friend").GetComponent<UILabel>().text = "GUEST";
				}
			}
		}
	}

	/// <summary>
	/// チームのステータスを表示する
	/// </summary>
	private void SetTeamStats() {
		// Both panels read the team at currentBattleTeam, so this must run after that index is
		// updated.
		BattleTeam team = dataManager.GetCurrentBattleTeam();
		ui_team_stat.SetTeamStats(team.ToUserCharacterList());
		ui_team_cube.SetTeamCubeInfo(team.userCharacters);
	}

	/// <summary> 
	/// スクロールビューのセンタリングのCallback関数 
	/// <param name="centeredObject"> 
	/// センタリングされたオブジェクト 
	/// </param> 
	/// </summary> 
	void OnCenterScrollView(GameObject centeredObject) { 
		// Finds the centered icon's position among the wrap content's children; it stays -1 if the
		// object is not a direct child.
		int team_index = -1; 
		Transform wrap_content = ui_wrapcontent.transform; 
		for (int ii = 0; ii < wrap_content.childCount; ii++) { 
			if (wrap_content.GetChild(ii) == centeredObject.transform) { 
				team_index = ii; 
				break; 
			} 
		} 
		// Child index 2 becomes page 3. currentBattleTeam changes only when the page differs, so
		// re-centering the current team leaves the stored index as it is.
		int page_num = team_index + 1; 
		if (ui_pagelist.pageNow != page_num) { 
			ui_pagelist.pageNow = page_num; 
			dataManager.currentBattleTeam = team_index; 
		} 

		SetTeamStats(); 
		StartButtonCheck();
	}

	/// <summary>
	/// 左ボタン押したときの処理
	/// </summary>
	void OnClickButtonLeft() {
		// May give 0, which OnClickPage wraps to the last page.
		int page_num = ui_pagelist.pageNow - 1;
		OnClickPage(page_num);
	}

	/// <summary>
	/// 右ボタン押したときの処理
	/// </summary>
	void OnClickButtonRight() {
		int page_num = ui_pagelist.pageNow + 1;
		OnClickPage(page_num);
	}

	/// <summary>
	/// ページ処理
	/// </summary>
	/// <param name="page_num"></param>
	private void OnClickPage(int page_num) {
		// セレクトボタン
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);

		// ページ処理調整
		if(page_num < 1){
			// With pageMax 7, page 0 becomes 7 and page 8 becomes 1, so the arrows cycle through
			// the teams; only one step past either end is corrected.
			page_num = ui_pagelist.pageMax + page_num;
		} else if (ui_pagelist.pageMax < page_num){
			page_num -= ui_pagelist.pageMax;
		}
		// Pages are 1-based and children 0-based. Centering the child fires onCenter, and
		// OnCenterScrollView updates the selection from there.
		int select_num = page_num - 1;
		// ページクリック処理
		Transform target = ui_wrapcontent.transform.GetChild(select_num);
		ui_center_child.CenterOn(target);
	}

	/// <summary>
	/// チーム選択の場所を押したときの処理
	/// </summary>
	void OnClickTeamUnit(BattleTeam battleTeam, int team_index) {
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);
		// Only positions 0, 1 and 2 open the unit selection layer; any other index plays the sound
		// and does nothing.
		if (team_index < 0 || 3 <= team_index) {
			return;
		}
		UIUnitListTeamSet unit_list_team_set = (UIUnitListTeamSet)UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Battle_TeamUnitSelect);
		// The unsaved-change state travels with the unit selection layer, so a pending save is not
		// lost while it is open.
		unit_list_team_set.SelectTeamPosition = team_index;
		//=============================================
		// [修正依頼]
		// 2016.10.28 スキル落ちバグ修正のためのもの
		//=============================================
		unit_list_team_set.LastTeamIndex = this.LastTeamIndex;
		unit_list_team_set.IsModifyTeam = this.IsModifyTeam;
		unit_list_team_set.SavePosition = SavePosition;
		//=============================================
	}

	/// <summary>
	/// チーム編成変更(API通信)
	/// </summary>
	private void ApplyApiTeamSetting(System.Action<bool> onSuccess) {
		ApiManager apiManager = Singleton<ApiManager>.Instance;
		apiManager.ShowProgress = true;
		StartCoroutine(
			apiManager.ApiTeamSettingAll(
				delegate(ApiHttpResult result) {
					apiManager.ShowProgress = false;
					if (result.isApiError) {
						// On an API error, the caller gets false only after the error popup is
						// closed; otherwise it gets the API's success flag. A null callback is
						// allowed.
						apiManager.ShowApiErrorPopup(result, delegate (UIPopupBase popupBase) {
							if (onSuccess != null) {
								onSuccess.Invoke(false);
							}
						});
					} else {
						if (onSuccess != null) {
							onSuccess.Invoke(result.isSuccess);
						}
					}
				}
			)
		);
	}

	/// <summary>
	/// スタートボタン
	/// </summary>
	void StartButtonCheck() {
		BattleTeam team = dataManager.GetCurrentBattleTeam();
		// Walks slots 0 to 2. The first empty slot (null or char_id 0) greys the button, disables
		// its collider and stops the loop; only when all three are filled does the last pass leave
		// it white and clickable. Example: char_ids 5, 0, 7 turn it grey at slot 1.
		for(int ii=0;ii<3;ii++)
		{
			UserCharacter userCharacter = team.GetUserCharacter(ii);
			if((userCharacter == null) || (userCharacter.char_id == 0))
			{
				btn_start.color = Color.grey;
				btn_start.GetComponent<BoxCollider2D>().enabled = false;
				break;
			}
			else
			{
				btn_start.color = Color.white;
				btn_start.GetComponent<BoxCollider2D>().enabled = true;
			}
		}
	}

	/// <summary>
	/// [クリック] バトル（スタート）ボタン
	/// </summary>
	void OnClickButtonStart() {
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);
		// インベントリー上限チェック
		if (appManager.UserInventoryMaxCheck()) {
			// A true result from the inventory limit check stops the start here.
			return;
		}

		// バトルパスチェック
		if(appManager.userInfo.battle_pass <= 0) {
			// With no battle pass left, the user is offered a purchase; Ok leads to
			// RechargeBattlePass, and the start is not resumed afterwards.
			UIPopupBase popup = UIPopupBase.Push(UIPopupPrefab.OkCancel);
			popup.PopupText = dataManager.GetGameText("battle_pass_lack_buy");
			popup.onPopupMessage = ((UIPopupBase popupBase) => {
				UIPopupBase.Pop(popupBase);
				if (popupBase.popupParam.msg == UIPopupMsg.Ok) {
					RechargeBattlePass();
				}
			});
			return;
		}
		// パーティーメンバーがない時
		BattleTeam team = dataManager.GetCurrentBattleTeam();
		// Only slot 0 is checked here; StartButtonCheck already keeps the button disabled while
		// any of the three slots is empty.
		UserCharacter userChar = team.GetUserCharacter(0);
		if ((userChar == null) || (userChar.char_id == 0)) {
			return;
		}
		BattleStartPlay();
	}

	/// <summary>
	/// チーム情報の変化確認
	/// </summary>
	private void TeamDataChange(System.Action<bool> on_complete) {
		// Same save rule as OnGNBLayerChange but without touching the socket; on_complete must not
		// be null.
		if(LastTeamIndex != Singleton<DataManager>.Instance.currentBattleTeam || IsModifyTeam) {
			ApplyApiTeamSetting(
				delegate(bool is_success) {
					if(is_success) {
						IsModifyTeam = false;
						LastTeamIndex = Singleton<DataManager>.Instance.currentBattleTeam;
					}
					on_complete.Invoke(is_success);
				}
			);
			return;
		}
		on_complete.Invoke(true);
	}

	/// <summary>
	/// もしバトルパスがないならば
	/// </summary>
	void RechargeBattlePass() {
		AppManager appManager = Singleton<AppManager>.Instance;
		// Not enough cash for the pass price: offer the crystal shop instead of calling the
		// purchase API.
		if (appManager.userInfo.cash < appManager.appConfig.battle_pass_buy_crystal) {
			UIPopupBase popup = UIPopupBase.Push(UIPopupPrefab.OkCancel);
			popup.PopupText = dataManager.GetGameText("crystal_is_low");
			popup.onPopupMessage = ((UIPopupBase popupBase) => {
				UIPopupBase.Pop(popupBase);
				if (popupBase.popupParam.msg == UIPopupMsg.Ok) {
					UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Shop_CrystalBuy);
				}
			});
			return;
		}
		ApiManager apiManager = Singleton<ApiManager>.Instance;
		apiManager.ShowProgress = true;
		StartCoroutine(
			apiManager.ApiBattlePassPurchase(
				delegate (ApiHttpResult result) {
					apiManager.ShowProgress = false;
					// An HTTP status error ends silently here, after the progress indicator has
					// been hidden.
					if (result.isHttpStatusError) {
						return;
					}
					if (result.isApiError) {
						apiManager.ShowApiErrorPopup(result);
					} else {
						UIPopupBase popup = UIPopupBase.Push(UIPopupPrefab.Ok);
						popup.PopupText = Singleton<DataManager>.Instance.GetGameText("text_battle_pass_charged");
						popup.onPopupMessage = ((UIPopupBase popupBase) => {
							UIPopupBase.Pop(popupBase);
						});
					}
				}
			)
		);
	}

	/// <summary>
	/// バトルの開始をプレイする
	/// </summary>
	void BattleStartPlay() {
		// First step of the start chain: the team is saved before any matching begins, and a false
		// result stops the chain.
		TeamDataChange(
			delegate (bool is_complete) {
				if(is_complete) {
					// The matching popup opens before the ante-room join request, so the wait is
					// visible.
					BattleSearchPopupShow();
					StartCoroutine(
						apiManager.ApiBattleSoloAnteRoomJoin(
							delegate(ApiHttpResult result) {
								if(result.isError) {
									// Any error closes the popup and the socket; only API errors
									// also get an error popup.
									BattleSearchPopupClose(true);
									if(result.isApiError) {
										apiManager.ShowApiErrorPopup(result);
										return;
									}
								} else {
									if(result.isSuccess) {
										// Repeated here but creates nothing while the popup is
										// still open.
										BattleSearchPopupShow();
										// Old handlers are removed before the ante handler is
										// added; the socket then connects to the address and port
										// held in battleAnteKey.
										SocketHandlerRemove();
										CachedSocketManager.AddPacketHandler(OnEventAntePacketHandler);
										CachedSocketManager.SocketOpen(this.dataManager.battleAnteKey.gameserver_addr, this.dataManager.battleAnteKey.gameserver_port);
									}
								}
							}
						)
					);
				}
			}
		);
	}

	/// <summary>
	/// Anteサーバー用のコマンドハンドリング
	/// </summary>
	/// <param name="_pb"></param>
	public void OnEventAntePacketHandler(SocketCommon.PacketBase _pb) {
		switch (_pb.cmdCode) {
		// ソケットのクローズ
		case 1001002:
			{
				// The socket closed. If a match was already reported, the close is expected and
				// the game join API follows; any other close counts as a lost connection and is
				// shown with code -2.
				SocketHandlerRemove();

				// 試合遷移でマッチしないように変更
				if (is_play_match) {
					// フォームデータ作成
					CallBattleSoloGameJoin();
					break;
				}
				string message = this.dataManager.GetGameText("text_battle_ingame_disconnected");
				BattleSearchPopupClose(true);
				apiManager.ShowApiErrorPopup(
					-2,
					message,
					delegate(UIPopupBase popupBase) {
					}
				);
				break;
			}

		// ログインOK
		case 1002001:
			{
				SocketCommon.SystemPacket systemPacket = (SocketCommon.SystemPacket)_pb;
				if (systemPacket.msgcode == 3) // ユーザー認証完了
				{
					is_play_match = false;
					// After user authentication, the match flag is reset and CallAnteServerLogin
					// is started with 0.5f.
					StartCoroutine(CachedSocketManager.CallAnteServerLogin(0.5f));
				}
			}
			break;
		// 入室許可通知
		case 1003002:
			{
				// Room entry was permitted, so the ante room join request is sent.
				StartCoroutine(CachedSocketManager.CallAnteRoomJoin());
			}
			break;
		// 入室NG通知
		case 1003004:
			{
				SocketCommon.AnteRoomJoin_Ack packet = (SocketCommon.AnteRoomJoin_Ack)_pb;
			}
			break;
		// マッチ成立
		case 1003005:
		{
			SocketCommon.AnteRoomMatchOK_Ack packet = (SocketCommon.AnteRoomMatchOK_Ack)_pb;
			// The match is marked before the socket is closed, so the close event that follows
			// goes on to the game join instead of reporting a disconnect.
			is_play_match = true;
			CachedSocketManager.SocketClose();
		}
		break;
		}
	}

	/// <summary>
	/// バトル用のゲーム参加APIを呼ぶ
	/// </summary>
	void CallBattleSoloGameJoin() {
		// Errors close the popup and socket, and API errors also get a popup; on success the
		// battle server connection begins.
		StartCoroutine(
			apiManager.ApiBattleSoloGameJoin(
				delegate (ApiHttpResult result) {
					if(result.isError) {
						BattleSearchPopupClose(true);
						if (result.isApiError) {
							apiManager.ShowApiErrorPopup(
								result,
								delegate(UIPopupBase popupBase) {
								}
							);
							return;
						}
					}
					if(result.isSuccess) {
						StartCoroutine(CallBattleGameConnect());
					}
				}
			)
		);
	}

	/// <summary>
	/// バトル用のサーバー参加演出
	/// </summary>
	IEnumerator CallBattleGameConnect() {
		// The popup is shown again if needed and switched to the connecting text. The battle
		// handler is added after the ante handler was cleared on close, then the socket connects
		// to battleRoomKey.
		BattleSearchPopupShow();
		popupBattleSearch.PopupText = appManager.GetSystemText("server_connecting");
		CachedSocketManager.AddPacketHandler(OnEventBattlePacketHandler);
		CachedSocketManager.SocketOpen(this.dataManager.battleRoomKey.gameserver_addr, this.dataManager.battleRoomKey.gameserver_port);
		yield break;
	}

	/// <summary>
	/// Battleサーバー用のコマンドハンドリング
	/// </summary>
	/// <param name="_pb"></param>
	public void OnEventBattlePacketHandler(SocketCommon.PacketBase _pb) {
		switch (_pb.cmdCode) {
		// ソケットのクローズ
		case 1001002:
			{
				// Once a match is set, the close is expected while the scene loads, and nothing
				// more is done; otherwise it counts as a lost connection and is shown with code
				// -3.
				SocketHandlerRemove();
				// 試合遷移でマッチしないように変更
				if (is_play_match) {
					break;
				}
				string message = this.dataManager.GetGameText("text_battle_ingame_disconnected");
				BattleSearchPopupClose(true);
				apiManager.ShowApiErrorPopup(
					-3,
					message,
					delegate(UIPopupBase popupBase) {
					}
				);
				break;
			}

		// ログインOK
		case 1002001:
			{
				SocketCommon.SystemPacket systemPacket = (SocketCommon.SystemPacket)_pb;
				if (systemPacket.msgcode == 3) {//ユーザー認証完了
					is_play_match = false;
					// Authentication is done, so the match flag is reset and the game login is
					// sent.
					StartCoroutine(CachedSocketManager.CallGameLogin());
				}
			}
			break;

		// コネクション確立
		case 1001015:
			{
				// Once the connection is up, the battle room join request is sent.
				StartCoroutine(CachedSocketManager.CallBattleRoomJoin());
			}
			break;

		// 入室応答
		case 1003104:
			{
				SocketCommon.OvsoBattleRoomJoin_Ack packet = (SocketCommon.OvsoBattleRoomJoin_Ack)_pb;
				// After a match is taken, later join answers are ignored.
				if (is_play_match) {
					return;
				}
				// チームデータ取得
				dataManager.SetBattleSoloRoomInfo(packet);
				// The match completes only when the room info reports two players; until then each
				// answer just updates the room data. The player whose id equals the room owner id
				// becomes host.
				if (dataManager.MultiBattlePlayerCount == 2) {
					is_play_match = true;
					CachedSocketManager.HostUserOid = packet.RoomOwner_oid;
					if (CachedSocketManager.MyUserOid == packet.RoomOwner_oid) {
						this.dataManager.IsHost = true;
					} else {
						this.dataManager.IsHost = false;
					}

					dataManager.SelectedPlayMode = GamePlayMode.MultiBattleMode;
					ExStageData stage = dataManager.GetStageDataById(packet.GameStageId);
					// Area, chapter and stage are selected only if the stage id is known; the
					// loading scene is opened either way.
					if (stage != null) {
						dataManager.SelectedAreaId = stage.AreaID;
						dataManager.SelectedChapterId = stage.chapterId;
						dataManager.SelectedStageId = stage.id;
					}
					SceneHelper.LoadScene(SceneMode.LoadingUI);
				}
			}
			break;
		}
	}
}
