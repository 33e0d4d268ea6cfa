/*
 * Runs the loading screen that sits between the menu and the game scene. OnAwake copies the
 * play-mode flags from DataManager, fills either the two-team versus panel or the single character
 * panel plus a random tip, registers a socket packet handler outside single play, and enters
 * IntroState. From there, single play calls a start API or restores a local save, and hosts call
 * the multi or battle start API. Guests wait in WaitHostState for the host's packet carrying game
 * and loot data, then follow the host's path. Success loads the game scene asynchronously;
 * failures and disconnects return to the main scene, sometimes via a popup.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using SocketCommon;

/// <summary>
/// Each LoadingState value pairs with a coroutine below named after it plus Enter. State changes
/// happen by assigning CurrentState, from state coroutines, API callbacks, packet handling or the
/// popup callback.
/// </summary>
public class LoadingManager : StateMachineBase
{
	//===================================================================
	#region StateEnum
	//-------------------------------------------------------------------
	[Beebyte.Obfuscator.SkipAttribute]
	public enum LoadingState {
		IntroState,
		LoadSingleState,
	    LoadSingleSaveState,
        LoadMultiState,
		WaitHostState,
		LoadBattleState,
        LoadGameSceneState,
		LoadMainSceneState,
	    /// <summary>
	    /// Entered only from the WaitHostState loop, on a disconnect or a timeout.
	    /// </summary>
	    ShowDisconnectedPopupState,
	}
	//-------------------------------------------------------------------
	#endregion
	//===================================================================

	//===================================================================
	#region Field
	//-------------------------------------------------------------------
	
	DataManager  _cachedDataManager;
	/// <summary>
	/// Resolved from the singleton on first access and kept. The API and socket properties below
	/// follow the same pattern.
	/// </summary>
	public DataManager CachedDataManager
	{
		get
		{
			if( _cachedDataManager == null )
			{
				_cachedDataManager = Singleton<DataManager>.Instance;
			}
			return _cachedDataManager;
		}
	}

	ApiManager _cachedApiManger;
	public ApiManager CachedApiManager
	{
		get
		{
			if( _cachedApiManger == null )
			{
				_cachedApiManger = Singleton<ApiManager>.Instance;
			}
			return _cachedApiManger;
		}
	}

	GameSocketManager _cachedGameSocketManager;
	public GameSocketManager CachedGameSocketManager
	{
		get
		{
			if( _cachedGameSocketManager == null )
			{
				_cachedGameSocketManager = Singleton<GameSocketManager>.Instance;
			}
			return _cachedGameSocketManager;
		}
	}

	/// <summary>
	/// Copied once in OnAwake, so the routing here stays fixed for this screen even if
	/// DataManager's flags change later.
	/// </summary>
	bool singlePlay;
	bool battlePlay;
	bool host;
    bool isSaveGameMode = false;

    /// <summary>
    /// Each Process...Network call adds one. Only the save-game path reads it, so starting from
    /// zero that path makes at most three requests.
    /// </summary>
    public int requestCount = 0;

	Transform myTrnasform;

	bool IsSinglePlay { get {return singlePlay;} }
	bool IsBattlePlay { get {return battlePlay;} }
	bool IsHost { get {return host;} }

	//-------------------------------------------------------------------
	#endregion
	//===================================================================


	//===================================================================
	#region Base
	//-------------------------------------------------------------------
	protected override void OnAwake()
	{
		//-----------------------------------------------------
        myTrnasform = transform;

        // Emptied first so that oids recorded in an earlier session cannot trip the
        // host-disconnect check in WaitHostState.
        CachedDataManager.disconnectedUserList.Clear();
        //-----------------------------------------------------
		singlePlay = CachedDataManager.IsSinglePlay;
		battlePlay = CachedDataManager.IsMultiBattlePlay;
		host = CachedDataManager.IsHost;
        isSaveGameMode = GameSave.SaveGameMode;
        //-----------------------------------------------------
		
		//-----------------------------------------------------
		Transform uiInfo = myTrnasform.FindChild("ui_info");
		Transform uiBattleInfo = myTrnasform.FindChild("ui_battle_info");
		Transform battleBG = myTrnasform.FindChild("battle_bg");
		//-----------------------------------------------------
		if( battlePlay ){
			uiInfo.gameObject.SetActive(false);
			uiBattleInfo.gameObject.SetActive(true);
			battleBG.gameObject.SetActive(true);
			GameObject efVS = NGUITools.AddChild(uiBattleInfo.gameObject, ResourceHelper.LoadGame("ef_vs"));

			{
				UILabel labelName = uiBattleInfo.FindChild("ui_player01/name").GetComponent<UILabel>();
				Transform tr = uiBattleInfo.FindChild("ui_player01/unit_grid");
				
				labelName.text = CachedDataManager.MultiBattleHostPlayer.RoomPlayer_Nickname;
				
				BattleTeam battleTeam = CachedDataManager.GetMultiBattleHostTeamData();
				UIUnitSlot.AddUnitSlot( tr ).SetUserCharacter( battleTeam.GetUserCharacter(0) , true );
				UIUnitSlot.AddUnitSlot( tr ).SetUserCharacter( battleTeam.GetUserCharacter(1) , true );
				UIUnitSlot.AddUnitSlot( tr ).SetUserCharacter( battleTeam.GetUserCharacter(2) , true );
				UIUnitSlot.AddUnitSlot( tr ).SetUserCharacter( battleTeam.GetUserCharacter(3) , true );
			}

			{
				UILabel labelName = uiBattleInfo.FindChild("ui_player02/name").GetComponent<UILabel>();
				Transform tr = uiBattleInfo.FindChild("ui_player02/unit_grid");
				
				labelName.text = CachedDataManager.MultiBattleGuestPlayer.RoomPlayer_Nickname;
				
				BattleTeam battleTeam = CachedDataManager.GetMultiBattleGuestTeamData();
				UIUnitSlot.AddUnitSlot( tr ).SetUserCharacter( battleTeam.GetUserCharacter(0) , true );
				UIUnitSlot.AddUnitSlot( tr ).SetUserCharacter( battleTeam.GetUserCharacter(1) , true );
				UIUnitSlot.AddUnitSlot( tr ).SetUserCharacter( battleTeam.GetUserCharacter(2) , true );
				UIUnitSlot.AddUnitSlot( tr ).SetUserCharacter( battleTeam.GetUserCharacter(3) , true );
				
			}
		} else {
			uiInfo.gameObject.SetActive(true);
			uiBattleInfo.gameObject.SetActive(false);
			battleBG.gameObject.SetActive(false);

            // If no export entry exists for the loading character id, the info panel is hidden
            // rather than filled.
            var currentCharacter = CachedDataManager.GetExportCharacter(CachedDataManager.GetLoadingCharacterId());
            if(currentCharacter != null)
            {
                UILabel label_name = uiInfo.FindChild("ui_name").GetComponent<UILabel>();
                UILabel label_desc = uiInfo.FindChild("ui_desc").GetComponent<UILabel>();
                UISprite sprite_grade = uiInfo.FindChild("ui_grade").GetComponent<UISprite>();
                UITexture uiTexture = myTrnasform.FindChild("ui_image/ui_texture").GetComponent<UITexture>();

                label_name.text = currentCharacter.Name;
                label_desc.text = currentCharacter.Info;
                sprite_grade.spriteName = SpriteNameHelper.GetGradeNameBigEX(currentCharacter.grade_ex);
                uiTexture.mainTexture = ResourceHelper.LoadCharacterImage(currentCharacter.resourceData.resImage);
                // Resizes the texture widget to the loaded image's native pixel size.
                uiTexture.MakePixelPerfect();
            } else 
            {
                uiInfo.gameObject.SetActive(false);
            }
		}
		//-----------------------------------------------------
		ExportGameTip exportGameTip = CachedDataManager.GetRandomGameTipData();
		
		UILabel tipLabel = myTrnasform.FindChild("lable_tip").GetComponent<UILabel>();		

        tipLabel.text = exportGameTip.Text;
		//-----------------------------------------------------
		if( !IsSinglePlay ){
			CachedGameSocketManager.AddPacketHandler(new GameSocketManager.EventPacketHandler(OnEventPacketHandler));
		}
		//-----------------------------------------------------
        CurrentState = LoadingState.IntroState;
	}

	public void OnDestroy()
	{
		if( !IsSinglePlay ){
			CachedGameSocketManager.RemovePacketHandler(new GameSocketManager.EventPacketHandler(OnEventPacketHandler));
		}
	}
    //-------------------------------------------------------------------
    #endregion
    //===================================================================

    //===================================================================
    #region State IntroState
    //-------------------------------------------------------------------
    [Beebyte.Obfuscator.SkipRenameAttribute]
    IEnumerator IntroStateEnter()
    {
        // Single play routes by the save-game flag. Battle pauses one second, then the host loads
        // and the guest waits. Any other play is multi, with the same host and guest split.
        if( IsSinglePlay ){
			if(!isSaveGameMode)
			{
				CurrentState = LoadingState.LoadSingleState;
			}
			else
			{
				CurrentState = LoadingState.LoadSingleSaveState;
			}
			
		} else if( IsBattlePlay ){
            yield return new WaitForSeconds(1);
			
			if( IsHost ){
				CurrentState = LoadingState.LoadBattleState;			
			}else{
				CurrentState = LoadingState.WaitHostState;
			}
		} 
        else
        {
            if (IsHost)
            {
                CurrentState = LoadingState.LoadMultiState;
            }
            else
            {
                CurrentState = LoadingState.WaitHostState;
            }
        }
		yield return null;
	}
	//-------------------------------------------------------------------
	#endregion
	//===================================================================

	//===================================================================
	#region State LoadSingleState
	//-------------------------------------------------------------------
	[Beebyte.Obfuscator.SkipRenameAttribute]
	IEnumerator LoadSingleStateEnter ()
	{
		// Started separately so this entry returns at once; the API callback inside chooses the
		// next state.
		StartCoroutine( ProcessSingleGameNetwork() );
		yield return null;
	}
	//-------------------------------------------------------------------
	#endregion
	//===================================================================

	//===================================================================
	#region State LoadSingleSaveState
	//-------------------------------------------------------------------
	[Beebyte.Obfuscator.SkipRenameAttribute]
	IEnumerator LoadSingleSaveStateEnter ()
	{
		// Same pattern as the single start: the save-game routine picks the next state itself.
		StartCoroutine( ProcessSingleSaveGameNetwork() );
		yield return null;
	}
	//-------------------------------------------------------------------
	#endregion
	//===================================================================

	//===================================================================
	#region State LoadMultiState
	//-------------------------------------------------------------------
	[Beebyte.Obfuscator.SkipRenameAttribute]
	IEnumerator LoadMultiStateEnter ()
	{
		yield return new WaitForSeconds(0.5f);
		StartCoroutine( ProcessMultiGameNetwork() );
		yield return null;
	}
	//-------------------------------------------------------------------
	#endregion
	//===================================================================

	//===================================================================
	#region State WaitHostState
	//-------------------------------------------------------------------
	const float WaitHostTime = 30.0f;
	/// <summary>
	/// Seconds spent waiting, reset on each entry so every visit gets a fresh 30-second window.
	/// </summary>
	float waitHostTime;
	//-------------------------------------------------------------------
	[Beebyte.Obfuscator.SkipRenameAttribute]
    IEnumerator WaitHostStateEnter()
    {
		waitHostTime = 0.0f;
		
        bool socketClosed = false;
		
		while( true ){
            // Checked each frame: a closed socket, or the host's oid in disconnectedUserList
            // (added by ProcessPacket), ends the wait with the disconnect popup.
            socketClosed = !CachedGameSocketManager.IsConnected || 
                            CachedDataManager.disconnectedUserList.Contains(CachedGameSocketManager.HostUserOid);
			
			if( socketClosed ){
				CurrentState = LoadingState.ShowDisconnectedPopupState;
				break;
			}
			
			// Timeout: with no load packet from the host for 30 seconds, about 1800 frames at 60
			// fps, the same popup is shown.
			if( waitHostTime >= WaitHostTime ){
				waitHostTime = 0.0f;
				CurrentState = LoadingState.ShowDisconnectedPopupState;
				break;
			}
			
			// Unscaled time keeps the 30-second limit in real time when Time.timeScale is changed
			// or zero.
			waitHostTime += Time.unscaledDeltaTime;
			yield return null;
		}
        yield return null;
    }
    //-------------------------------------------------------------------
	#endregion
    //===================================================================

	//===================================================================
	#region State LoadBattleState
	//-------------------------------------------------------------------
	[Beebyte.Obfuscator.SkipRenameAttribute]
	IEnumerator LoadBattleStateEnter ()
	{
		yield return new WaitForSeconds(0.5f);
		// Like LoadMultiState: a half-second pause, then the battle start routine sets the next
		// state from its API callback.
		StartCoroutine( ProcessBattleGameNetwork() );
		yield return null;
	}
	//-------------------------------------------------------------------
	#endregion
	//===================================================================

	//===================================================================
	#region State LoadGameSceneState
	//-------------------------------------------------------------------
	[Beebyte.Obfuscator.SkipRenameAttribute]
	IEnumerator LoadGameSceneStateEnter ()
	{
        //-----------------------------------------------------
		ResourceHelper.ClearCache();
		
		//-----------------------------------------------------
		AsyncOperation async = SceneHelper.LoadSceneAsync( SceneMode.Game );
		// Activation is held back. Unity's progress stops at 0.9 while allowSceneActivation is
		// false, so this loop waits until the scene is loaded but not yet switched to.
		async.allowSceneActivation = false;
		while( async.progress < 0.9f ){
			yield return null;
		}
		//-----------------------------------------------------
		
		//-----------------------------------------------------
		yield return new WaitForSeconds(0.1f);		
		async.allowSceneActivation = true;
		
		//-----------------------------------------------------
		Singleton<FGSoundManager>.Instance.FadeToVolume (
			Singleton<FGSoundManager>.Instance.GetPlayingID(FGSoundDefine.BGM_MAIN),
			0.5f,
			0.0f,
			0.0f,
			null
			);
		
		//-----------------------------------------------------
		yield return new WaitForSeconds(0.5f);

        //-----------------------------------------------------
		if( IsHost ){//호스트만 보냄
            StartCoroutine( CachedGameSocketManager.CallLoadGameScene() );
		}
		//-----------------------------------------------------

        yield return null;
    }
    //-------------------------------------------------------------------
	#endregion
    //===================================================================

    //===================================================================
    #region State LoadMainSceneState
    //-------------------------------------------------------------------
    [Beebyte.Obfuscator.SkipRenameAttribute]
    IEnumerator LoadMainSceneStateEnter()
    {
        //-----------------------------------------------------
        if (CachedDataManager.IsMultiPlay)
        {
            // In multi play, the handler is detached and the socket closed before leaving for the
            // main scene.
            CachedGameSocketManager.RemovePacketHandler(new GameSocketManager.EventPacketHandler(OnEventPacketHandler));
            CachedGameSocketManager.SocketClose();
        }

		// Clears the save-game flag and the friend character, and asks the main scene to open its
		// main GNB layer.
		GameSave.SaveGameMode = false;
        CachedDataManager.SetFriendCharacter(null);
        MainGNBScene.loadGNBLayer = GNBLayerMode.GNB_Main;
        SceneHelper.LoadScene(SceneMode.MainGNB);
        yield return null;
    }
	//-------------------------------------------------------------------
	#endregion
	//===================================================================
	
	//===================================================================
	#region State ShowDisconnectedPopupState
	//-------------------------------------------------------------------
	[Beebyte.Obfuscator.SkipRenameAttribute]
	IEnumerator ShowDisconnectedPopupStateEnter ()
	{
		//-----------------------------------------------------
		UIPopupBase popupBase = UIPopupBase.Push("ui_popup_simplemessage");

		popupBase.PopupText = Singleton<DataManager>.Instance.GetGameText("game_socket_close");

		// The state moves to the main scene only when the player answers the popup; until then the
		// loading screen stays.
		popupBase.onPopupMessage = (popup) =>
		{
			UIPopupBase.Pop (popup);
			CurrentState = LoadingState.LoadMainSceneState;
		};
		
		//-----------------------------------------------------
		yield return null;
	}
	//-------------------------------------------------------------------
	#endregion
	//===================================================================

    //===================================================================
    #region SocketEvent
    //-------------------------------------------------------------------
    
    IEnumerator ProcessSingleGameNetwork()
    {
        //-----------------------------------------------------
        requestCount ++;

        // OutCell stages use their own start call with the OutCell team; every other mode starts
        // with the current battle team. Both callbacks treat results the same way.
        if (CachedDataManager.SelectedMode == SingleModeType.OutCell)
        {
            StartCoroutine(CachedApiManager.ApiOutCellGameStart(CachedDataManager.SelectedStageId, CachedDataManager.GetCurrentOutCellTeam(), (result) =>
            {
                // HTTP failures return to main at once, API errors return after the error popup is
                // answered, and only isSuccess moves on. A result with none of these flags leaves
                // the state unchanged.
                if (result.isHttpStatusError)
                {
                    CurrentState = LoadingState.LoadMainSceneState;
                    return;
                }

                if (result.isApiError)
                {
                    Singleton<ApiManager>.Instance.ShowApiErrorPopup(result, (popupBase) =>
                    {
                        CurrentState = LoadingState.LoadMainSceneState;
                    });
                    return;
                }

                if (result.isSuccess)
                {
                    // Save is started before the state change. It returns early for tutorial and
                    // OutCell runs, so only the other single modes are written.
                    StartCoroutine(Save());
                    CurrentState = LoadingState.LoadGameSceneState;
                }

            }));
        }
        else
        {
            StartCoroutine(CachedApiManager.ApiGameStart(CachedDataManager.SelectedStageId, CachedDataManager.GetCurrentBattleTeam(), (result) =>
            {
                if (result.isHttpStatusError)
                {
                    CurrentState = LoadingState.LoadMainSceneState;
                    return;
                }

                if (result.isApiError)
                {
                    Singleton<ApiManager>.Instance.ShowApiErrorPopup(result, (popupBase) =>
                    {
                        CurrentState = LoadingState.LoadMainSceneState;
                    });
                    return;
                }

                if (result.isSuccess)
                {
                    StartCoroutine(Save());
                    CurrentState = LoadingState.LoadGameSceneState;
                }

            }));
        }
        //-----------------------------------------------------
        yield return null;
    }
    //-------------------------------------------------------------------
    IEnumerator ProcessSingleSaveGameNetwork()
    {
        //-----------------------------------------------------
        requestCount ++;

		// A save that does not load (missing, changed, out of date or another user's) returns to
		// the main scene.
		GameSaveData gsd;
		GameSave.ResultLoad ret = GameSave.Load(out gsd);
		if (ret != GameSave.ResultLoad.SUCESS)
		{
			CurrentState = LoadingState.LoadMainSceneState;
			yield break;
		}
		// The saved index, stage id and helper data are restored into DataManager before the start
		// data is requested.
		CachedDataManager.GameDataIndex = gsd.GameDataIndex;
		CachedDataManager.SelectedStageId = gsd.selectedStageId;
		CachedDataManager.CreateHelperDataFromSaveGame(gsd);

        //-----------------------------------------------------
        StartCoroutine(CachedApiManager.ApiGetGameStartData(gsd.GameDataIndex, gsd.selectedStageId, (result) =>
        {
            if (result.isHttpStatusError)
            {
				// Retry: each call adds one to requestCount, so from zero the counts are 1, 2 and
				// 3. The third HTTP failure fails 3 < 3, deletes the save and returns to main.
				// Each retry also reloads the save file.
				if (requestCount < 3)
				{
					StartCoroutine(ProcessSingleSaveGameNetwork());	
				}
				else
				{
					GameSave.RemoveSaveFile();
					CurrentState = LoadingState.LoadMainSceneState;
				}
                return;
            }

            if (result.isApiError)
            {
                Singleton<ApiManager>.Instance.ShowApiErrorPopup(result, (popupBase) =>
                {
					// Both give-up branches delete the save as well as returning to main.
					GameSave.RemoveSaveFile();
					CurrentState = LoadingState.LoadMainSceneState;
                });
                return;
            }
            
            // Any result that is neither an HTTP nor an API error counts as success here, unlike
            // the fresh start, which checks isSuccess.
            CurrentState = LoadingState.LoadGameSceneState;

        }));
        //-----------------------------------------------------
        yield return null;
    }
    IEnumerator ProcessMultiGameNetwork()
    {
        requestCount ++;
		
        // Same error handling as the single start. On success, the host first triggers the room's
        // scene load through the socket.
        StartCoroutine(CachedApiManager.ApiMultiGameStart((result) =>
        {
            if (result.isHttpStatusError)
            {
                CurrentState = LoadingState.LoadMainSceneState;
                return;
            }

            if (result.isApiError)
            {
				Singleton<ApiManager>.Instance.ShowApiErrorPopup(result, (popupBase) =>
                {
					CurrentState = LoadingState.LoadMainSceneState;
                });
                return;
            }

			// Guests reach this state only through the host's load packet, so they call the API
			// but send nothing.
			if(IsHost)
			{
                StartCoroutine( CachedGameSocketManager.CallLoadGameScene() );
			}

			CurrentState = LoadingState.LoadGameSceneState;

        }));
        yield return null;
    }

	IEnumerator ProcessBattleGameNetwork()
	{
        requestCount ++;

        // Battle counterpart of the multi start, using the solo battle start call; host and guest
        // handling are the same.
        StartCoroutine(CachedApiManager.ApiBattleSoloGameStart((result) =>
        {
            if (result.isHttpStatusError)
            {
                CurrentState = LoadingState.LoadMainSceneState;
                return;
            }

            if (result.isApiError)
            {
                Singleton<ApiManager>.Instance.ShowApiErrorPopup(result, (popupBase) =>
                {
					CurrentState = LoadingState.LoadMainSceneState;
                });
                return;
            }
			
			if(IsHost)
			{
                StartCoroutine( CachedGameSocketManager.CallLoadGameScene() );
			}
			
			CurrentState = LoadingState.LoadGameSceneState;

        }));
        yield return null;
	}
    //-------------------------------------------------------------------
    IEnumerator Save()
    {
        // Only normal single runs are saved; tutorial and OutCell runs stop here without writing
        // anything.
        if (CachedDataManager.IsTutorialMode || CachedDataManager.SelectedMode == SingleModeType.OutCell)
        { 
            yield break;
        }
 
        var bt = CachedDataManager.GetCurrentBattleTeam();
        var save = new GameSaveData();

        save.loaded = false;
        // loadedCode is GameDataIndex XOR the user oid, so either value can be recovered from it
        // given the other. For example, index 5 and oid 12 give 5 ^ 12 = 9, and 9 ^ 12 = 5.
        save.loadedCode = (long)CachedDataManager.GameDataIndex ^ (long)Singleton<AppManager>.Instance.userInfo.user_oid;
        save.userOid = (long)Singleton<AppManager>.Instance.userInfo.user_oid;
        save.version = "1.0.0";
        save.saveVersion = "1.0.1";
        // The current stage, the user HP values and the game and loot lists are stored as they
        // stand at save time.
        save.selectedStageId = CachedDataManager.SelectedStageId;
		save.userHP = Unit.UserHP;
		save.userMaxHP = Unit.UserMaxHP;
		save.GameDataIndex = CachedDataManager.GameDataIndex;
		save.gameDataList = CachedDataManager.GameDataList;
		save.lootDataList = CachedDataManager.LootDataList;
		
		// ToList turns the team's characters into a List for SaveUserCharacterData.
		save.SaveUserCharacterData(bt.userCharacters.ToList());

		// The friend character's owner oid picks the helper entry that is stored with the run.
		var helper = CachedDataManager.GetUserHelper(bt.GetFriendCharacter().UserUnit.user_oid);		
		save.helper = new UserSaveData(helper);

		GameSave.Save(save);
    }
    //-------------------------------------------------------------------
	#endregion
	//===================================================================

	//===================================================================
	#region Socket
	//-------------------------------------------------------------------
	public void OnEventPacketHandler(SocketCommon.PacketBase pb)
	{
		// Handled in a coroutine so a packet can wait across frames, as the load-scene case does.
		StartCoroutine( ProcessPacket(pb) );
	}

	//-------------------------------------------------------------------
	IEnumerator ProcessPacket(SocketCommon.PacketBase pb)
	{
		// Every packet waits one frame before it is handled.
		yield return null;
		switch( pb.cmdCode )
		{
	    // Read as an ErrorPacket. The host's oid is recorded as disconnected, which WaitHostState
	    // turns into the disconnect popup. The Contains check keeps each oid in the list once.
	    case 1001002: {//에러전송
            //=========================================================================================
            var errorPacket = (ErrorPacket)pb;

            if (!CachedDataManager.disconnectedUserList.Contains(CachedGameSocketManager.HostUserOid))
            {
                CachedDataManager.disconnectedUserList.Add(CachedGameSocketManager.HostUserOid);
            }
            //=========================================================================================
	    } break;
		// Only the load-game-scene room message is acted on. It polls every 0.1 seconds until this
		// client is in WaitHostState, so a packet arriving during the battle guest's one-second
		// intro pause is held, not dropped.
		case 1001010: {
			RoomJsonData_Ack roomJsonDataAck = pb as RoomJsonData_Ack;
			RoomJson roomJson = new RoomJson(roomJsonDataAck.jsonData);

			if( roomJson.type == RoomJsonDataType.RoomJsonData_LoadGameScene ) {

				while(true)
				{
					if( (LoadingState)CurrentState == LoadingState.WaitHostState){
						break;
					}
					yield return new WaitForSeconds(0.1f);
				}

				// The host's compressed JSON supplies the game and loot lists, which replace
				// DataManager's before the guest's own start request runs.
				RoomJsonInitGameData roomJsonInitGameData = JsonHelper.DeserializeObjectWithCompression<RoomJsonInitGameData>(roomJson.data);
				CachedDataManager.GameDataList = roomJsonInitGameData.gameDataList;
				CachedDataManager.LootDataList = roomJsonInitGameData.lootDataList;

				// After one more frame the state is checked again, since the wait loop may have
				// switched to the disconnect popup meanwhile. Only a guest still waiting advances,
				// to battle or multi loading depending on IsBattlePlay.
				yield return null;
				if( (LoadingState)CurrentState == LoadingState.WaitHostState){
					if( IsBattlePlay ){
						CurrentState = LoadingState.LoadBattleState;
					}else{
						CurrentState = LoadingState.LoadMultiState;
					}
				}
			}
			
		} break;

        // Same effect as the 1001002 case, without reading the packet body.
        case 1001012:
            {
                if (!CachedDataManager.disconnectedUserList.Contains(CachedGameSocketManager.HostUserOid))
                {
                    CachedDataManager.disconnectedUserList.Add(CachedGameSocketManager.HostUserOid);
                }
            }
            break;

        // Records whichever player oid the packet names; only the host's oid changes what
        // WaitHostState does.
        case 1001013:
            {   //소켓 종료
                RoomOut_Ack roomOut_Act = (RoomOut_Ack)pb;
                long playerOid = roomOut_Act.playeroid;

                if (!CachedDataManager.disconnectedUserList.Contains(playerOid))
                {
                    CachedDataManager.disconnectedUserList.Add(playerOid);
                }
            }
            break;

        }
	}

	//-------------------------------------------------------------------
	#endregion
	//===================================================================
}
