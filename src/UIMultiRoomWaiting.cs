/*
 * Runs the multiplayer waiting room: it builds four player slots, opens the game socket and reacts
 * to each packet that arrives on it. A guest opens the socket at once, while the host first
 * creates the room through the API and opens the socket only when that call succeeds. When the
 * socket reports it is open, the client logs in after a short delay, and room create and join acks
 * fill the slots from the room state held in the data manager. The packet handler is registered in
 * Awake and is removed before the socket closes on the back, layer-change and destroy paths. Only
 * the host sees a start button, and it is enabled only when all four slots hold a character.
 */
using UnityEngine;
using System.Collections;

public class UIMultiRoomWaiting : UIGNBLayer
{
	#region private - Manager - Instance

	AppManager _appManager;
	ApiManager _apiManager;
	DataManager _dataManager;
	GameSocketManager _socketManager;

	/// <summary>
	/// Fetches the singleton on first use and keeps it in the backing field; the other three
	/// properties work the same way. Some methods read _dataManager directly, which works because
	/// Awake goes through CachedDataManager first.
	/// </summary>
	AppManager CachedAppManager {
		get {
			if (_appManager == null) {
				_appManager = Singleton<AppManager>.Instance;
			}
			return _appManager;
		}
	}

	ApiManager CachedApiManager {
		get {
			if (_apiManager == null) {
				_apiManager = Singleton<ApiManager>.Instance;
			}
			return _apiManager;
		}
	}

	DataManager CachedDataManager {
		get {
			if (_dataManager == null) {
				_dataManager = Singleton<DataManager>.Instance;
			}
			return _dataManager;
		}
	}

	GameSocketManager CachedSocketManager {
		get {
			if (_socketManager == null) {
				_socketManager = Singleton<GameSocketManager>.Instance;
			}
			return _socketManager;
		}
	}

	#endregion

	/// <summary>
	/// One slot per turn position: slot i shows turn number i + 1, and indices outside 0..3 are
	/// ignored by SetRoomCharactor and RemoveRoomCharactorIndex.
	/// </summary>
	UIRoomPlayerItem[] playerUnit = new UIRoomPlayerItem[4];

	Transform ui_player_list;
	UISprite btn_start;

	GamePlatform currentGamePlatform;

	UILabel act_name;
	UILabel chapter_name;
	UILabel stage_name;

	/// <summary>
	/// Set by the first socket ERROR packet so that later errors do not stack more error popups;
	/// nothing here resets it.
	/// </summary>
	bool is_socket_error = false;

	#region MonoBehaviour

	void Awake()
	{
		// Registered here, before Start opens the socket in CreateMultiRoomJoin.
		CachedSocketManager.AddPacketHandler (OnEventPacketHandler);
		currentGamePlatform = CachedDataManager.multiRoomSetting.platform_type;

		GameObject playerItem = ResourceHelper.LoadPrefab ("prefabs/GNBMulti/ui_room_player_item");

		Transform ui = this.transform;
		ui_player_list = ui.FindChild ("ui_player_list");
		// Removes any children already under the list, so after the loop it holds exactly the four
		// new slot items.
		ClearList ();
		for (int i = 0; i < playerUnit.Length; i++) {
			GameObject go = NGUITools.AddChild (ui_player_list.gameObject, playerItem);
			playerUnit [i] = go.GetComponent<UIRoomPlayerItem> ();
			playerUnit [i].name = string.Format ("ui_player{0}", i);
			playerUnit [i].SetTurnNumber (i + 1);
		}

		FGEventListener.Get (ui.FindChild ("btn_cancel").gameObject).onClick = OnClickCancel;

		btn_start = ui.FindChild ("btn_start").GetComponent<UISprite> ();
		Transform btn_cancel = ui.FindChild ("btn_cancel");
		FGEventListener.Get (btn_start.gameObject).onClick = OnClickStart;
		// Only the host may start the game; for a guest the start button is hidden and cancel
		// moves to x = 0, keeping its y, so it sits alone in the middle.
		if (CachedDataManager.IsHost) {
			btn_start.gameObject.SetActive (true);
		} else {
			btn_start.gameObject.SetActive (false);
			btn_cancel.localPosition = new Vector3 (0f, btn_cancel.localPosition.y);
		}

		act_name = ui.FindChild ("ui_stage_info/act_name").GetComponent<UILabel> ();
		chapter_name = ui.FindChild ("ui_stage_info/chapter_name").GetComponent<UILabel> ();
		stage_name = ui.FindChild ("ui_stage_info/stage_name").GetComponent<UILabel> ();
	}

	void Start ()
	{
		UIGlobalNavigation.Instance.ShowGNBTitleKey ("title_waiting_room", GNBTitleType.SubTitle);
		CreateMultiRoomJoin ();
	}

	/// <summary>
	/// Also detaches the handler when the layer object is destroyed without going through
	/// OnGNBLayerBack.
	/// </summary>
	public void OnDestroy() {
		CachedSocketManager.RemovePacketHandler (OnEventPacketHandler);
	}

	#endregion

	#region このレイヤーから抜けるイベント

	/// <summary>
	/// 戻るボタンを押した
	/// </summary>
	public override UIGNBLayer OnGNBLayerBack()
	{
		// Detaches this layer from the socket and closes it before any navigation happens.
		CachedSocketManager.RemovePacketHandler (OnEventPacketHandler);
		CachedSocketManager.SocketClose ();

		//nullを返すと現在のレイヤーを破棄しないので、ゲームスタート処理をした場合は返り値はnullで返さない
		if (_dataManager.SelectedPlayMode == GamePlayMode.MultiBattleMode) {
			// バトルモードならEnemy選択に戻る
			UIBattleSelectTeam resultSelectedTeam = (UIBattleSelectTeam)UIGlobalNavigation.Instance.GNBLayerBack (GNBLayerMode.Battle_SelectTeam);
			return resultSelectedTeam;
		} else {
			// In the non-battle case a host goes back to team selection, while a guest falls
			// through to the room list below.
			if (CachedDataManager.IsHost) {
				UIMultiSelectTeam result = (UIMultiSelectTeam)UIGlobalNavigation.Instance.GNBLayerBack (GNBLayerMode.Multi_SelectTeam);
				return result;
			}
		}

		// 募集一覧にもどる
		UIMultiRoomList resultRoomList = (UIMultiRoomList)UIGlobalNavigation.Instance.GNBLayerBack (GNBLayerMode.Multi_RoomList);
		return resultRoomList;
	}

	/// <summary>
	/// Called when global navigation leaves this layer; onComplete(true) lets the change go ahead
	/// and onComplete(false) keeps the player here.
	/// </summary>
	public override void OnGNBLayerChange(System.Action<bool> onComplete)
	{
		// Outside the None platform, leaving asks for confirmation first, and the socket closes
		// only on Ok.
		if (currentGamePlatform != GamePlatform.None) {
			UIPopupBase popup = UIPopupBase.Push ("ui_popup_common_OkCancel");
			popup.PopupText = CachedDataManager.GetGameText ("multi_line_status_out");
			popup.onPopupMessage = (popupBase) => {
				UIPopupBase.Pop (popup);
				if (popupBase.popupParam.msg == UIPopupMsg.Ok) {
					CachedSocketManager.RemovePacketHandler (OnEventPacketHandler);
					CachedSocketManager.SocketClose ();
					onComplete (true);
				} else {
					onComplete (false);
				}
			};
		} else {
			CachedSocketManager.RemovePacketHandler (OnEventPacketHandler);
			CachedSocketManager.SocketClose ();
			onComplete (true);
		}
	}

	#endregion

	#region private - method part

	/// <summary>
	/// A guest already has a stage selected, so it only shows that stage's names and opens the
	/// socket. The host restores its stage choice from saved prefs and creates the room through the
	/// API first.
	/// </summary>
	void CreateMultiRoomJoin ()
	{
		if (CachedDataManager.IsGuest) {
			// 参加者
			CachedApiManager.ShowProgress = true;
			CachedSocketManager.SocketOpen();

			ExStageData stageData = _dataManager.GetStageDataById (_dataManager.SelectedStageId);
			act_name.text = _dataManager.GetAreaDataById (stageData.AreaID).Name;
			chapter_name.text = _dataManager.GetChapterDataById (stageData.chapterId).Name;
			stage_name.text = stageData.Name;

		} else {

			// ルーム作成者はサーバーに立てたルーム情報で作成
			PrefsStageInfo stageInfo = CachedDataManager.PrefsStageDataLoad ();
			CachedDataManager.SelectedMode = stageInfo.stage_mode;
			// If the saved info has no entry for the saved mode, the selected ids and labels stay
			// as they were, but the room is still created.
			if ( stageInfo.stage_data.ContainsKey ( CachedDataManager.SelectedMode ) ) {
				PrefsStageData stageData = stageInfo.stage_data [CachedDataManager.SelectedMode];

				CachedDataManager.SelectedAreaId = stageData.act_id;
				CachedDataManager.SelectedChapterId = stageData.chapter_id;
				CachedDataManager.SelectedStageId = stageData.stage_id;

				act_name.text = _dataManager.GetAreaDataById (stageData.act_id).Name;
				chapter_name.text = _dataManager.GetChapterDataById (stageData.chapter_id).Name;
				stage_name.text = _dataManager.GetStageDataById (stageData.stage_id).Name;
			}

			// The password number from the room settings is sent with the room-create request.
			int password = CachedDataManager.multiRoomSetting.GetPasswordNumber();
			CachedApiManager.ShowProgress = true;
			// On error, progress is hidden and the layer backs out, after an error popup if the
			// API itself reported the error. On success the socket opens and the handshake
			// continues in OnEventPacketHandler.
			StartCoroutine( CachedApiManager.ApiMultiRoomCreate( password, (result) => {
				if (result.isError) {
					CachedApiManager.ShowProgress = false;
					if(result.isApiError) {
						CachedApiManager.ShowApiErrorPopup(result, (popupBase)=>{
							// API error後はリンク先のマルチ一覧に戻るのが妥当
							OnGNBLayerBack();
						});
					} else {
						OnGNBLayerBack();
					}
					// サーバーと通信ができないため、マルチはできない
					return;
				}

				// 通信成功でsocket open
				CachedApiManager.ShowProgress = true;
				CachedSocketManager.SocketOpen();

				return;
			}));
		}

	}

	void ClearList() {
		// Walks from the last child down to index 0.
		for (int i = ui_player_list.childCount - 1; 0 <= i; i--) {
			NGUITools.Destroy(ui_player_list.GetChild(i).gameObject);
		}
	}

	/// <summary>
	/// Empty slots do nothing; a filled slot opens a small detail popup for its character with only
	/// an Ok button.
	/// </summary>
	void OnClickRoomPlayerItem(UIRoomPlayerItem item) {
		if (item.userCharacter != null) {
			UIPopupUnitDetail popup = (UIPopupUnitDetail)UIPopupBase.Push("ui_popup_unit_detail_small");
			popup.SetButtonType(UIPopupButtonType.Ok);
			popup.userCharacter = item.userCharacter;
			popup.onPopupMessage = (popupBase) => {
				UIPopupBase.Pop(popupBase);
			};
		}
	}

	void OnClickCancel ()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT (FGSoundDefine.UI_BUTTONTOUCH, 1);
		OnGNBLayerBack ();
	}

	void OnClickStart (){
		
		Singleton<FGSoundManager>.Instance.PlayEFT (FGSoundDefine.UI_BUTTONTOUCH, 1);

		// The host tells the room to enter the loading scene and then loads it itself; guests load
		// it when the matching JSON data packet arrives.
		StartCoroutine( CachedSocketManager.CallEnterLoadingScene() );
		LoadLoadingScene ();
	}

	/// <summary>
	/// Any empty slot greys out the button and disables its collider so it cannot be clicked.
	/// Because ApplyRoomPlayerList fills empty slots with repeated players, two or three players
	/// are enough to enable it.
	/// </summary>
	void StartButtonCheck()
	{
		for (int i = 0; i < playerUnit.Length; i++) {
			if (playerUnit [i].userCharacter == null) {
				btn_start.color = Color.grey;
				btn_start.GetComponent<BoxCollider2D> ().enabled = false;
				return;
			}
		}

		btn_start.color = Color.white;
		btn_start.GetComponent<BoxCollider2D> ().enabled = true;
	}

	/// <summary>
	/// Out-of-range indices are ignored silently; leaderUsed defaults to true for a normal slot.
	/// </summary>
	public void SetRoomCharactor( int index, MultiRoomCharacter roomCharacter, bool leaderUsed = true ) {
		if (index < 0 || playerUnit.Length <= index) {
			return;
		}

		playerUnit [index].SetRoomCharacter( roomCharacter, leaderUsed );
	}

	public void RemoveRoomCharactorIndex( int index ) {
		if (index < 0 || playerUnit.Length <= index) {
			return;
		}

		playerUnit [index].SetRoomCharacter( null );
	}

	public void RemoveAllRoomCharactor() {
		for(int i = 0; i < playerUnit.Length; i++) {
			playerUnit[i].SetRoomCharacter( null );
		}

		StartButtonCheck ();
	}
	#endregion

	#region Socket

	IEnumerator SocketGameLoginroutine ()
	{
		// Waits half a second after the socket opens before sending the game login.
		yield return new WaitForSeconds (0.5f);
		StartCoroutine(  CachedSocketManager.CallGameLogin() );
	}

	public void OnEventPacketHandler(SocketCommon.PacketBase _pb) {

		switch (_pb.cmdCode) {
		case SocketCommon.CommandCode.ERROR:			//通信ERROR
			SocketCommon.ErrorPacket errp = (SocketCommon.ErrorPacket)_pb;
			CachedApiManager.ShowProgress = false;
			if(is_socket_error) {
				return;
			}
			is_socket_error = true;
			string api_error = null;
			// Error codes above 3 show the server's errorstring; codes of 3 or less show the
			// system network_error text instead.
			if( errp.errorcode > 3 ) {
				api_error = errp.errorstring;
			}
			else {
				api_error = CachedAppManager.GetSystemText("network_error");
			}
			CachedApiManager.ShowApiErrorPopup( errp.errorcode, api_error, (popupBase) => {
				UIPopupBase.Pop(popupBase);
				OnGNBLayerBack();
			} );
			break;
		case SocketCommon.CommandCode.SYSTEM:			//切断等通信状況通知
			SocketCommon.SystemPacket sysp = (SocketCommon.SystemPacket)_pb;
			switch(sysp.msgcode) {
			case SocketCommon.SystemPacket.Code.SOCKET_OPEN:
				// SocketのOpen成功でLoginへ
				StartCoroutine( SocketGameLoginroutine() );
				break;
			}
			break;
		// The host answers by creating the room as owner; a guest sends a join request and gets
		// the owner's settings back in the join ack.
		case SocketCommon.CommandCode.MULTI_ROOM_CREATE_OWNER: // 1001015:		//オーナーのゲーム開始・ルーム開放
			if( CachedDataManager.IsHost ) {
				StartCoroutine (CachedSocketManager.CallRoomCreateOwner ());
			}
			else {
				// ゲストは入室要求でルームオーナーの設定情報を受け取る
				StartCoroutine(  CachedSocketManager.CallRoomJoin() );
			}
			break;
		case SocketCommon.CommandCode.MULTI_ROOM_JOIN: // 1001008:		//ゲスト・ルーム参加・ルーム情報更新
			SocketCommon.RoomJoin_Ack roomJoin = (SocketCommon.RoomJoin_Ack)_pb;
			// The join ack carries the full room state, which is stored before the slots are
			// redrawn from it. Hiding progress here ends the spinner that was shown before
			// SocketOpen.
			CachedDataManager.SetMultiGameRoomInfo (roomJoin.mgrs);
			ApplyRoomPlayerList ();


			CachedApiManager.ShowProgress = false;
			break;
		case SocketCommon.CommandCode.MULTI_ROOM_BROKEN: // 1001012:		//ルーム崩壊
			UIPopupBase popup = UIPopupBase.Push (UIPopupPrefab.Ok);
			popup.PopupText = CachedDataManager.GetGameText("broken_waiting_room");
			popup.onPopupMessage = (popupBase) => {
				UIPopupBase.Pop(popupBase);
				OnGNBLayerBack();
			};
			break;
		case SocketCommon.CommandCode.MULTI_ROOM_OUT: // 1001013:		//どちらか・ルーム退室・ルーム崩壊
			SocketCommon.RoomOut_Ack roomOut = (SocketCommon.RoomOut_Ack)_pb;
			// Removes the leaving player by oid and redraws every slot from the remaining room
			// state.
			CachedDataManager.RemoveMultiRoomPlayer( roomOut.playeroid );
			ApplyRoomPlayerList ();
			break;
		case SocketCommon.CommandCode.MULTI_ROOM_JSON_DATA: // 1001010:	//ルームJSONデータ1万バイトまで

			SocketCommon.RoomJsonData_Ack roomJsonAck = _pb as SocketCommon.RoomJsonData_Ack;
			RoomJson roomJson = new RoomJson( roomJsonAck.jsonData );
			
			// Only the enter-loading-scene type is acted on; other JSON data types are ignored
			// here.
			if (roomJson.type == RoomJsonDataType.RoomJsonData_EnterLoadingScene) {
				LoadLoadingScene ();
			}

			break;
		}
	}

	/// <summary>
	/// Copies each room character into the slot of the same index, then fills the slots of missing
	/// players by repeating earlier players with leaderUsed false.
	/// </summary>
	void ApplyRoomPlayerList() {
		int playerCount = CachedDataManager.GetMultiPlayerCount;
		for (int index = 0; index < playerUnit.Length; ++index) {
			MultiRoomCharacter roomCharacter = CachedDataManager.GetRoomCharacterIndex (index);
			this.SetRoomCharactor ( index, roomCharacter );
		}

		// リーダースキルを発動してはいけない編成の設定
		if (playerCount == 2) {
			this.SetRoomCharactor ( 2, CachedDataManager.GetRoomCharacterIndex (0), false );
			this.SetRoomCharactor ( 3, CachedDataManager.GetRoomCharacterIndex (1), false );
		} else if (playerCount == 3) {
			this.SetRoomCharactor ( 3, CachedDataManager.GetRoomCharacterIndex (0), false );
		}

		//参加したことを知らせる音
		CachedDataManager.CreateMultiBattleTeam ();
		Singleton<FGSoundManager>.Instance.PlayEFT (FGSoundDefine.UI_GACHAR_CRYSTAL, 1);

		// バトルに進める場合のボタンコントロールを変更
		StartButtonCheck ();

		// ゲーム開始プレイヤーの見分けをつける
		CachedSocketManager.HostUserOid = CachedDataManager.GetRoomCharacterIndex (0).Oid;
	}
	#endregion

	#region Socket Request

	void LoadLoadingScene ()
	{
		SceneHelper.LoadScene (SceneMode.LoadingUI);

	}

	#endregion
}
