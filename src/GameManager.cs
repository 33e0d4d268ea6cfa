using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MultiPlayMessage;
using CodeStage.AntiCheat.ObscuredTypes;
using SocketCommon;
using Holoville.HOTween;
using FrigLib;

public class GameManager : StateMachineBase, IGameEventHandler
{
	#region Definition
	/// <summary>
	/// Signature shared by ProcessPacketBasic and ProcessPacketBattle. Init stores one of them in
	/// packetHandler according to the play mode, and NetworkDelegate starts it as a new coroutine
	/// for each packet. Several packets can therefore be in flight at once, and one may still be
	/// polling for a state when the next arrives.
	/// </summary>
	private delegate IEnumerator PacketHandler(PacketBase packet);
	/// <summary>
	/// States of the battle flow. The Enter, UpdateCoroutine and Exit coroutines further down are
	/// named after these values, and none of them is started anywhere in this class. ChangeState
	/// ignores requests once ExitState or DisconnectedGuestState is current, so code that must
	/// force ExitState assigns CurrentState directly.
	/// </summary>
	[Beebyte.Obfuscator.Skip]
	public enum GameState
	{
		IntroState,
		LoadSaveGameState,
		LoadRoundState,
		ReadyState,
		UserTurnState,
		EnemyAttackState,
		MoveState,
		KillUnitState,
		CheckTurnState,
		WaitingState,
		SkipState,
		ReviveState,
		ReviveWaitingState,
		ExitState,
		DisconnectedGuestState,
		BattleDisconnectedFromServerState,
		Nothing,
	}

	/// <summary>
	/// Result chosen before ExitState is entered. ExitStateEnter branches on it: Clear, Win and
	/// WinByWithdrawal share the victory animation and ProcessExit, Fail and Lose remove the save
	/// file, and Surrender reports a skipped stage and returns to the main scene. In battle mode
	/// ProcessExit also uses it to decide which user oid is reported as the winner.
	/// </summary>
	public enum GameExitType
	{
		Clear,
		Fail,
		Surrender,
		Win,
		WinByWithdrawal,
		Lose,
	}

	/// <summary>
	/// Scene-wide flags read and written by several states. One instance lives for the whole scene,
	/// so a latch such as playedClimaxUI or excuteSlowAction stays set until the scene is loaded
	/// again.
	/// </summary>
	public class Properties
	{
		/// <summary>
		/// Set by Init while a save is being resumed. While it is set, every builder in IntroState
		/// and in the first LoadRoundStateEnter restores from saveData instead of the stage tables.
		/// LoadRoundStateEnter clears it after that first round has been saved again.
		/// </summary>
		public bool loadFromSaveFile = false;
		/// <summary>
		/// Set once EnterUsers has walked the team in for the first time. After that, PlaceUsers
		/// keeps the current positions, and ChangeBattlefield tweens every active entity together
		/// with the background.
		/// </summary>
		public bool completeEnterUser = false;
		/// <summary>
		/// Latch that lets the UserTurn, EnemyAttack and Waiting states show the low-boss-HP banner
		/// at most once per scene.
		/// </summary>
		public bool playedClimaxUI = false;
		/// <summary>
		/// Latch that makes OnChangeBossUnitHP play the boss-defeat slow motion, play the defeat
		/// sound and hide the HP bar only once, even when several 0-HP updates arrive.
		/// </summary>
		public bool excuteSlowAction = false;
		/// <summary>
		/// Hit-stop flag. ResolveCollisions sets it on the attacker's first contact with an enemy.
		/// While it is set, the fixed-step coroutine does nothing and MoveStateEnter holds for up
		/// to 0.15 s. A tap made during that pause counts as an active-skill press once the pause
		/// ends.
		/// </summary>
		public bool stiffenAction = false;
		/// <summary>
		/// Set by the OnReserveControll event and cleared at each ReadyStateEnter. While it is set,
		/// UserTurnStateEnter negates the x and y of the drag vector before aiming and shooting.
		/// </summary>
		public bool reverseControll = false;
	}
	#endregion Definition

	public int TestStageId = 0;

	/// <summary>
	/// attackUnit is whichever unit shoots this turn, user or mob. activeUnit and nextUnit walk the
	/// ring of user units that MakeUser links through Unit.NextUnit, and bossUnit is the mob that
	/// MakeMobs flags as boss for the current round, or null. Assign the attacker through the
	/// AttackUnit property, whose setter also copies it into EntityManager.AttackUnit.
	/// </summary>
	[SerializeField]
	Unit attackUnit = null;
	[SerializeField]
	Unit activeUnit = null;
	[SerializeField]
	Unit nextUnit = null;
	[SerializeField]
	Unit bossUnit = null;

	#region Cache
	DataManager _cachedDataManager = null;
	FGSoundManager _cachedSoundManager = null;
	GameSocketManager _cachedGameSocketManager = null;
	Camera _cachedMainCamera = null;
	UIRoot _cachedUIRoot = null;
	/// <summary>
	/// Filled by LoadDataFromSaveFile. MakeUser, MakeMobs, PlaceUsers and the two save-restore
	/// builders read it only while loadFromSaveFile is set.
	/// </summary>
	GameSaveData saveData = null;
	/// <summary>
	/// Added by InitializeData in battle mode only and null in every other mode; OnChangeBossUnitHP
	/// and several battle packets check for null before using it.
	/// </summary>
	GameBattleController gameBattleController = null;

	//Cache object
	Unit AttackUnit { get { return attackUnit; } set { attackUnit = value; EntityManager.AttackUnit = attackUnit; } }
	public Unit ActiveUnit { get { return activeUnit; } set { activeUnit = value; } }
	public Unit NextUnit { get { return nextUnit; } set { nextUnit = value; } }
	Unit BossUnit { get { return bossUnit; } set { bossUnit = value; } }

	/// <summary>
	/// Each Cached property fetches its singleton on the first read and keeps it. The null test
	/// runs on every read, so a field that becomes null is fetched again rather than reused.
	/// </summary>
	public DataManager CachedDataManager
	{
		get
		{
			if (_cachedDataManager == null)
			{
				_cachedDataManager = DataManager.Instance;
			}
			return _cachedDataManager;
		}
	}

	public FGSoundManager CachedSoundManager
	{
		get
		{
			if (_cachedSoundManager == null)
			{
				_cachedSoundManager = FGSoundManager.Instance;
			}
			return _cachedSoundManager;
		}
	}

	public GameSocketManager CachedGameSocketManager
	{
		get
		{
			if (_cachedGameSocketManager == null)
			{
				_cachedGameSocketManager = GameSocketManager.Instance;
			}
			return _cachedGameSocketManager;
		}
	}

	public Camera CachedMainCamera
	{
		get
		{
			if (_cachedMainCamera == null)
			{
				_cachedMainCamera = Camera.main;
			}
			return _cachedMainCamera;
		}
	}

	UIRoot CachedUIRoot
	{
		get
		{
			if (_cachedUIRoot == null)
			{
				// Takes the first registered UIRoot, and an empty UIRoot.list throws here. Init
				// reads the same entry for GameUtil and FXManager.
				_cachedUIRoot = UIRoot.list[0];
			}
			return _cachedUIRoot;
		}
	}
	#endregion Cache

	#region NetworkUser
	/// <summary>
	/// networkUserList holds every room player, built once by MakeNetworkUserList with the host
	/// first. AddConnectedUser refuses users who are already in disconnectedNetworkUserList, and
	/// AddDisconnectedUser removes users from the connected list. The connected and disconnected
	/// lists therefore stay disjoint, and the connected list stays sorted by OrderNo.
	/// </summary>
	public List<NetworkUser> networkUserList = new List<NetworkUser>();
	public List<NetworkUser> connectedNetworkUserList = new List<NetworkUser>();
	public List<NetworkUser> disconnectedNetworkUserList = new List<NetworkUser>();
	public List<NetworkUser> newDisconnectedNetworkUserList = new List<NetworkUser>();
	/// <summary>
	/// Filled and cleared by CheckGuest around a single checkpoint.
	/// </summary>
	public List<NetworkUser> checkNetworkUserList = new List<NetworkUser>();

	Properties properties = new Properties();
	#endregion NetworkUserList

	#region Save for network
	/// <summary>
	/// Replay buffer for the current shot. The shooter fills it with tick snapshots and skill ticks
	/// and sends it. The receiving side replaces the whole object with the one from the packet and
	/// replays it in MoveState, and MoveStateExit resets it afterwards.
	/// </summary>
	public RoomJsonReplay replay = new RoomJsonReplay();

	/// <summary>
	/// Chosen once in Init. It stays null outside networked modes, where NetworkDelegate is not
	/// registered with the socket manager.
	/// </summary>
	PacketHandler packetHandler = null;
	#endregion Save for network

	#region GameEntity
	/// <summary>
	/// Rebuilt by CheckForCollision on each fixed step and consumed by ResolveCollisions in the
	/// same step. CollisionRecordedAlready keeps each unordered pair in it at most once.
	/// </summary>
	public List<FGCollision> collisionList = new List<FGCollision>();
	/// <summary>
	/// Spawners that are readied and asked to spawn on user turns: a GameItemSpawner in every mode,
	/// plus a GameBattleItemSpawner in battle mode.
	/// </summary>
	List<ISpawner> spawnerList = new List<ISpawner>();
	public GameManager() { }
	#endregion GmaeEntity

	#region Singleton
	/// <summary>
	/// Set in OnAwake and cleared in OnDestroy. While the application is quitting, OnDestroy
	/// returns before it reaches this field.
	/// </summary>
	static GameManager instance = null;
	static bool applicationIsQuitting = false;

	public static GameManager Instance { get { return instance; } }
	#endregion Singleton

	#region SharedInfomation
	public GameExitType exitType = GameExitType.Clear;
	/// <summary>
	/// touchArrow and gameSkillArea stay null until IntroStateEnter instantiates them from prefabs.
	/// </summary>
	public GameTouchArrow touchArrow;
	public GameSkillArea gameSkillArea;
	/// <summary>
	/// Boundaries used by CheckForCollisionWall and ResolveWallCollisions. Each wall is treated as
	/// an infinite line through its transform position along wall.line, and units are kept on the
	/// side that wall.normal points to.
	/// </summary>
	public Wall[] walls;
	[SerializeField]
	GameDataBase db = null;
	/// <summary>
	/// Last end-of-attack snapshot a guest sent to the host. KillUnitStateEnter waits for it
	/// through CheckAttackEndData, applies it, and then sets it back to null.
	/// </summary>
	public RoomJsonAttackEndData attackEndData = null;
	#endregion SharedInformation

	#region UI
	public UIGame uiGame;
	[SerializeField]
	GameBackground gameBackground = null;
	#endregion UI

	#region AboutPlayTimePlayable
	/// <summary>
	/// Handle of the CheckPlayTime loop. It is started once, at the end of the first
	/// LoadRoundStateEnter, and stopped in ExitStateEnter; the null test keeps later rounds from
	/// starting a second copy.
	/// </summary>
	IEnumerator coroutineCheckPlayTime = null;
	#endregion AboutPlayTimePlayable
	
	#region AboutUserAction
	/// <summary>
	/// Unscaled seconds spent in WaitingState, advanced by WaitingStateUpdateCoroutine. It is reset
	/// on entering the state and whenever a remote touch-arrow packet reports a shot. It drives the
	/// host's 40 s timeout and the guest's 50 s timeout.
	/// </summary>
	public float waitTimeInWatingState = 0.0f;
	/// <summary>
	/// True while UseUltimateSkill runs. During that time the regular physics step in
	/// MoveStateFixedUpdateCoroutine is skipped, and the ultimate polls its own skill collisions
	/// instead.
	/// </summary>
	public bool ultimateSkillMode = false;
	/// <summary>
	/// Cleared at the top of each MoveStateEnter frame and set again after that frame's skill
	/// handling. The fixed step therefore moves units only after the frame's skill input has been
	/// processed.
	/// </summary>
	public bool updateMove = false;
	/// <summary>
	/// Number of fixed steps in the current shot, reset in MoveStateEnter. Replay snapshots and
	/// skill ticks are keyed by it: 0 marks the launch state, and -1 marks the end state recorded
	/// in MoveStateExit.
	/// </summary>
	public int tick = 0;
	public bool replayMode = false;
	/// <summary>
	/// Set when the shooter's ultimate tap has already sent the replay, so that MoveStateExit
	/// neither records the end snapshot nor sends the replay again.
	/// </summary>
	public bool sendReplay = false;	// Just one time send
	#endregion AboutUserAction

	#region AboutProgress
	/// <summary>
	/// Counts API errors during ProcessExit. The first three errors retry the request, and the
	/// fourth sends the player back to the main scene.
	/// </summary>
	public int errorCount = 0;
	#endregion AboutProgress

	#region AboutMultiInfomation
	/// <summary>
	/// Guest side of the checkpoint handshake: WaitHost clears this flag and then polls it, and the
	/// host's CheckCompleteTurn packet sets it.
	/// </summary>
	public bool acceptHost = false;
	/// <summary>
	/// gameStart is set by the host's GameStart packet and polled by WaitGameStart. readyGameStart
	/// marks that this client has reached WaitGuestEnter or WaitGameStart; until then, GameReady
	/// packets get no enter-complete reply.
	/// </summary>
	public bool gameStart = false;
	public bool readyGameStart = false;
	#endregion AboutMultiInformation

	#region Getter,Setter
	/// <summary>
	/// Read-only forwards to the shared GameDataBase, so every check in this class sees the same
	/// mode and turn values that other components use.
	/// </summary>
	bool IsUserTurn { get { return db.IsUserTurn; } }
	bool IsMobTurn { get { return db.IsMobTurn; } }
	bool IsFirstRound { get { return db.IsFirstRound; } }
	bool IsFinalRound { get { return db.IsFinalRound; } }
	bool IsSinglePlay { get { return db.IsSinglePlay; } }
	bool IsMultiPlay { get { return db.IsMultiPlay; } }
	public bool IsMultiBattlePlay { get { return db.IsMultiBattlePlay; } }
	bool IsOutCellPlay { get { return db.IsOutCellPlay; } }
	bool IsHost { get { return db.IsHost; } }
	bool IsGuest { get { return db.IsGuest; } }
	long HostUserOid { get { return db.HostUserOid; } }
	long MyUserOid { get { return db.MyUserOid; } }
	#endregion Getter,Setter

	#region MonoBehaviors
	/// <summary>
	/// Registers the singleton and the IGameEventHandler receiver, then resets the shared db so
	/// that records from a previous battle are gone before Init writes this battle's settings.
	/// </summary>
	protected override void OnAwake()
	{
		instance = this;
		BroadcastSystem.RegisterBroadcastReceiver<IGameEventHandler>(gameObject);
		db = GameDataBase.Instance;
		db.Reset();

		CachedSoundManager.StopAll();
	}

	/// <summary>
	/// A coroutine runs up to its first yield inside StartCoroutine, and Init yields only at its
	/// very end. The db settings, packetHandler and socket registration therefore all exist before
	/// IntroState is requested. StartCheck then launches the endless sorting, input and HP loops.
	/// </summary>
	void Start()
	{
		StartCoroutine(Init());
		ChangeState(GameState.IntroState);
		StartCoroutine(StartCheck());
	}

	/// <summary>
	/// Returns early while the app is quitting. Otherwise it clears the static object pools and
	/// managers that outlive this scene. In networked modes it also detaches NetworkDelegate before
	/// closing the socket, so no further packet reaches this object.
	/// </summary>
	void OnDestroy()
	{
		if (applicationIsQuitting) return;
		instance = null;
		BroadcastSystem.UnregisterBroadcastReceiver<IGameEventHandler>(gameObject);

		DiffusionBullet.diffusionBulletGameObjectPool = null;
		SOWave.soWaveGameObjectPool = null;
		SOTrackingBullet.soTrackingBulletGameObjectPool = null;
		CachedDataManager.ClearGameData();
		EntityManager.Clear();
		SkillManager.Reset();
		FXManager.Instance.Clear();
		ResourceHelper.ClearCache();
		if (IsMultiPlay || IsMultiBattlePlay)
		{
			if (CachedGameSocketManager != null)
			{
				CachedGameSocketManager.RemovePacketHandler(NetworkDelegate);
				CachedGameSocketManager.SocketClose();
			}
		}
	}

	/// <summary>
	/// On pause, cooperative play only notifies the server and keeps running. Other modes pause
	/// locally, and only when the menu button is visible and enabled, the same test the Escape key
	/// uses in CheckInput. Resume is reported to the server only in cooperative play; a local pause
	/// popup is left open for the player to close.
	/// </summary>
	void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus)
		{
			if(IsMultiPlay)
			{
				StartCoroutine(CachedGameSocketManager.CallGamePause());
			}
			else
			{
				if (uiGame.GetUIMenuButton().gameObject.activeSelf == true &&
					uiGame.GetUIMenuButton().isEnabled == true)
				{
					BroadcastSystem.Execute<IGameEventHandler>(null, (x, y) => x.OnGamePause());
					uiGame.ShowPopupPause();
				}
			}
		}
		else
		{
			if (IsMultiPlay)
			{
				StartCoroutine(CachedGameSocketManager.CallGameResume());
			}
		}
	}

	public void OnApplicationQuit()
	{
		applicationIsQuitting = true;
	}

	/// <summary>
	/// Ignores every request while ExitState or DisconnectedGuestState is current; the very first
	/// call, made before any state exists, goes through. CheckTurnStateEnter and CheckPlayTime
	/// assign CurrentState directly where they need ExitState.
	/// </summary>
	public void ChangeState(GameState s)
	{
		if (CurrentState == null || ((GameState)CurrentState != GameState.ExitState && (GameState)CurrentState != GameState.DisconnectedGuestState))
		{
			CurrentState = s;
		}
	}

	/// <summary>
	/// The emoji UI follows state changes in cooperative play only.
	/// </summary>
	protected override void OnChangeState()
	{
		if (IsMultiPlay)
		{
			uiGame.GetEmojiControl().OnChangeGameState();
		}
	}

	#endregion MonoBehaviors

	#region Event Handler
	public void OnGamePause()
	{
		Singleton<TimeManager>.Instance.TimePause();
	}
	public void OnGameResume()
	{
		Singleton<TimeManager>.Instance.TimeResume();
	}


	/// <summary>
	/// Counts a hit only when the current attacker and the target are enemies, so bumps between
	/// teammates add nothing to the attacker's hit and damage totals. The on-screen combo counter
	/// updates only on user turns, though mob attackers still record their totals.
	/// </summary>
	public void OnUnitHit(Unit target, int damage, bool slingshotHit, int luckDamage = 0)
	{
		if(target != null && Unit.IsRelation(AttackUnit, target, Unit.Relation.ENEMY))
		{
			AttackUnit.feedbackData.RecordHitCount(1, slingshotHit);
			AttackUnit.feedbackData.RecordDamage(damage, luckDamage);
			
			if (IsUserTurn)
			{
				uiGame.GetUIHitCombo().SetHitCount(AttackUnit.feedbackData.AccumulatedHitCount);
				uiGame.GetUIHitCombo().UpdateUI();
			}
		}
	}

	/// <summary>
	/// The boss bar and the battle controller's copy take every HP update. At 0 HP, the menu button
	/// is disabled whenever the final round is also cleared. The slow-motion finish, defeat sound
	/// and icon hiding run only the first time, because excuteSlowAction latches them. The boss is
	/// read again from EntityManager here instead of through the BossUnit property.
	/// </summary>
	public void OnChangeBossUnitHP(Unit target, int hp)
	{
		uiGame.GetUIBossHP().SetHp(hp);

		if(gameBattleController != null)
		{
			gameBattleController.SetBossHP(GameBattleController.PlayerType.ME, hp);
		}

		if (hp <= 0)
		{
			if (IsGameClear())
			{
				uiGame.GetUIMenuButton().isEnabled = false;
				if (!properties.excuteSlowAction)
				{
					properties.excuteSlowAction = true;
					Singleton<TimeManager>.Instance.StartTimeScaleAnimation(1.6f);
					uiGame.GetUIBossHP().Hide();
					Unit BossUnit = EntityManager.GetBossMobUnit();
					if (BossUnit != null) 
					{
						BossUnit.Sound.PlaySound(UnitSound.UnitSoundEffectType.Defeat);
						BossUnit.FXControl.SetActiveBackattackIcon(false);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Returns early for null or non-mob targets, in battle mode, and when the mob's loot has
	/// lootUnitId 0. Normal-grade cards and all other cards fly to separate counters. db.Record's
	/// card counts increase only in the animation's completion callback, so they lag the kill by
	/// the flight time.
	/// </summary>
	public void OnGetUnitCard(Unit target)
	{
		if (target == null || target.IsMob == false || IsMultiBattlePlay)
		{
			return;
		}

		ApiLootData getApiLootData = target.Mob.GetLoodData();

		if (getApiLootData.lootUnitId == 0)
		{
			return;
		}

		ExCharacterData card = CachedDataManager.GetExportCharacter(getApiLootData.lootUnitId);

		if (card != null)
		{
			if (GameUtil.IsNormalGrade(card.grade))
			{
				GameUnitCard normalCardObject = FXManager.Instance.ActivateFX("FX@GameLootNormalCard", false) as GameUnitCard;
				normalCardObject.from = GameUtil.worldToUIPoint(target.CenterPosition);
				normalCardObject.to = uiGame.GetUIItemCount().NomalGradePosition;
				normalCardObject.Play(() =>
				{
					uiGame.GetUIItemCount().AddNormalGradeCount(1);
					uiGame.GetUIItemCount().UpdateUI();
					db.Record.normalCardCount++;
				});
			}
			else
			{
				GameUnitCard specialCardObject = FXManager.Instance.ActivateFX("FX@GameLootSpecialCard", false) as GameUnitCard;
				specialCardObject.from = GameUtil.worldToUIPoint(target.CenterPosition);
				specialCardObject.to = uiGame.GetUIItemCount().SpecialGradePosition;
				specialCardObject.Play(() =>
				{
					uiGame.GetUIItemCount().AddSpecialGradeCount(1);
					uiGame.GetUIItemCount().UpdateUI();
					db.Record.specialCardCount++;
				});
			}
		}
	}

	/// <summary>
	/// When MyItemCount is positive, the pickup removes one of the player's own bombs. Otherwise it
	/// adds a bomb to the opponent's count and tells the server. gameBattleController exists only
	/// in battle mode.
	/// </summary>
	public void OnCollisionGameItemBomb()
	{
		if (gameBattleController.MyItemCount > 0)
		{
			gameBattleController.RemoveMyBomb();
		}
		else
		{
			gameBattleController.AddAnotherUserBomb();
			StartCoroutine(CachedGameSocketManager.CallBattleSendBomb());
		}
	}

    public void OnReserveControll()
	{
		properties.reverseControll = true;
	}

	public void OnInk()
	{
		uiGame.ShowUIInk();
	}
	#endregion Event Handler

	#region Initialize
	/// <summary>
	/// Order matters here. FX, entities and skills are reset before the bullet pools are created,
	/// and the play mode and host flag are copied into db before the packet handler is chosen from
	/// them. If both networked flags were true, the battle handler would win, because it is
	/// assigned second.
	/// </summary>
	IEnumerator Init()
	{
		GameUtil.SetUIRoot(UIRoot.list[0]);
		GameUtil.SetWorldCamera(uiGame.mainCamera);
		GameUtil.SetUICamera(uiGame.uiCamera);
		FXManager.Instance.Clear();
		EntityManager.Reset();
		SkillManager.Reset();
		EntityManager.Initailize();
		DiffusionBullet.InitGameObjectPool();
		SOWave.InitGameObjectPool();
		SOTrackingBullet.InitGameObjectPool();
		db.Setting.selectedPlayMode = CachedDataManager.SelectedPlayMode;
		db.Setting.singleModeType = CachedDataManager.SelectedMode;
		db.Network.myUserOid = (long)Singleton<AppManager>.Instance.userInfo.user_oid;
		db.Network.host = CachedDataManager.IsHost;

		if (IsMultiPlay)
		{
			packetHandler = ProcessPacketBasic;
		}
		if (IsMultiBattlePlay)
		{
			packetHandler = ProcessPacketBattle;
		}
		FXManager.Instance.SetRootUI(UIRoot.list[0].gameObject);

		// Load effect
		DB_FX dbFX = Resources.Load<DB_FX>("DB_FX");
		FXManager.Instance.LoadFXList(dbFX.list);
		if (IsMultiPlay || IsMultiBattlePlay)
		{
			CachedGameSocketManager.AddPacketHandler(NetworkDelegate);
		}
		// Only flags the resume. LoadDataFromSaveFile reads the save itself later and may still
		// clear the flag.
		if (GameSave.SaveGameMode)
		{
			properties.loadFromSaveFile = true;
		}
		yield return null;
	}

	/// <summary>
	/// None of the three loaders yields before its end, so they finish in the order they are
	/// started. LoadDataFromSaveFile must run before MakeGameStageDataList, because the latter
	/// copies the DataManager values the former has just overwritten from the save.
	/// </summary>
	IEnumerator InitializeData()
	{
		spawnerList.Add(gameObject.AddComponent<GameItemSpawner>());

		StartCoroutine(LoadDataFromSaveFile());
		StartCoroutine(MakeNetworkUserList());
		StartCoroutine(MakeGameStageDataList());
		if (IsMultiBattlePlay)
		{
			spawnerList.Add(gameObject.AddComponent<GameBattleItemSpawner>());
			gameBattleController = gameObject.AddComponent<GameBattleController>();
		}
		yield return null;
	}

	/// <summary>
	/// A save whose loaded field is false is treated as no save: it is marked loaded and
	/// loadFromSaveFile is cleared, so the scene starts fresh. Otherwise the saved stage, data
	/// lists, item spawn turn and round and turn counters are pushed into DataManager and db before
	/// the stage lists are built.
	/// </summary>
	IEnumerator LoadDataFromSaveFile()
	{
		if (properties.loadFromSaveFile)
		{
			GameSave.Load(out saveData);

			if (!saveData.loaded)
			{
				saveData.loaded = true;
				properties.loadFromSaveFile = false;
			}
			else
			{
				CachedDataManager.GameDataIndex = saveData.GameDataIndex;
				CachedDataManager.SelectedStageId = saveData.selectedStageId;
				CachedDataManager.GameDataList = saveData.gameDataList;
				CachedDataManager.LootDataList = saveData.lootDataList;
				GameItemSpawner spawner = GetComponent<GameItemSpawner>();
				if(spawner != null)
				{
					spawner.SpawnTurnGameItem = saveData.gameItemSpawnTurn;
				}
				db.Record.currentRound = saveData.currentRound;
				db.Record.finalRound = saveData.finalRound;
				db.Record.currentTurn = saveData.currentTurn;
				db.Record.currentTurnInRound = saveData.currentTurnInRound;
			}
		}
		yield return null;
	}

	/// <summary>
	/// Copies the stage and per-round data into db. finalRound is the number of entries in
	/// gameDataList, so a three-entry list gives rounds 1 to 3. The counters are reset only for a
	/// fresh game, because a resume has already restored them.
	/// </summary>
	IEnumerator MakeGameStageDataList()
	{
		int stageId = CachedDataManager.SelectedStageId;
		db.Setting.gameDataIndex = CachedDataManager.GameDataIndex;
		db.Setting.stageData = CachedDataManager.GetStageDataById(stageId);
		db.Setting.gameDataList = CachedDataManager.GameDataList;
		db.Setting.lootDataList = CachedDataManager.LootDataList;

		if (!properties.loadFromSaveFile)
		{
			db.Record.currentRound = 1;
			db.Record.finalRound = db.Setting.gameDataList.Count;
			db.Record.currentTurn = 0;
			db.Record.currentTurnInRound = 0;
		}
		yield return null;
	}

	IEnumerator MakeGameItemDataList()
	{
		yield return null;
	}

	/// <summary>
	/// Rounds are 1-based: round r reads gameDataList[r - 1], so round 1 is the first entry. Rounds
	/// above finalRound return null, and the two helpers below follow the same rule.
	/// </summary>
	ExRoundData GetRoundData(int round)
	{
		if(round < 0 || round > db.Record.finalRound)
		{
			return null;
		}
		return db.Setting.gameDataList[round - 1].roundData;
	}

	ExMobEntry GetMobEntry(int round)
	{
		if (round < 0 || round > db.Record.finalRound)
		{
			return null;
		}
		return db.Setting.gameDataList[round - 1].mobEntryData;
	}

	ExPosition GetPositionData(int round)
	{
		if (round < 0 || round > db.Record.finalRound)
		{
			return null;
		}
		return db.Setting.gameDataList[round - 1].positionData;
	}

	/// <summary>
	/// Loot is indexed as [round - 1][mobOrderNo - 1]; for example, round 2 and mob order 3 read
	/// lootDataList[1][2]. Returns null when the list is absent, has fewer rounds than requested,
	/// or the order number falls outside 1..Count, in which case the mob carries no loot.
	/// </summary>
	ApiLootData GetLootData(int round, int mobOrderNo)
	{
		if(round < 0 || round > db.Record.finalRound)
		{
			return null;
		}

		if(db.Setting.lootDataList == null)
		{
			return null;
		}

		if(db.Setting.lootDataList.Count < round)
		{
			return null;
		}
		List<ApiLootData> roundLootList = db.Setting.lootDataList[round - 1];
		if (mobOrderNo <= 0 || mobOrderNo > roundLootList.Count)
		{
			return null;
		}
		return roundLootList[mobOrderNo - 1];
	}
	#endregion Initialize

	#region SaveData
	/// <summary>
	/// Orders user units by total damage, highest first. LINQ ordering is stable, so a tie goes to
	/// the unit that comes earlier in UserUnitList. Returns null when there are no user units.
	/// </summary>
	public Unit GetMVPUnit()
	{
		List<Unit> userUnitList = EntityManager.UserUnitList;
		return userUnitList.OrderByDescending((Unit u) => u.feedbackData.TotalAccumulatedDamage).FirstOrDefault();
	}

	/// <summary>
	/// Writes a resumable save only in single play outside tutorial and OutCell mode. It is called
	/// after each round load and in every ReadyStateEnter. The current and next turn units are
	/// saved by Uid, which MakeUser looks up again on resume. The helper entry comes from the owner
	/// of the fourth user unit.
	/// </summary>
	void ToSaveData()
	{
		if (IsSinglePlay && !CachedDataManager.IsTutorialMode && CachedDataManager.SelectedMode != SingleModeType.OutCell)
		{
			List<Unit> userUnitList = EntityManager.UserUnitList;
			List<Unit> mobUnitList = EntityManager.MobUnitList;
			List<GameItemObject> gameItemList = EntityManager.GameItemList;
			List<SkillObject> skillObjectList = EntityManager.SkillObjectList;

			GameSaveData data = new GameSaveData();
			data.loaded = true;
			data.loadedCode = (long)db.Setting.gameDataIndex ^ MyUserOid;
			data.userOid = (long)Singleton<AppManager>.Instance.userInfo.user_oid;
			data.version = "1.0.0";
			data.saveVersion = "1.0.1";
			data.currentRound = db.Record.currentRound;
			data.finalRound = db.Record.finalRound;
			data.selectedStageId = db.Setting.stageData.id;
			data.currentTurn = db.Record.currentTurn;
			data.currentTurnInRound = db.Record.currentTurnInRound;
			data.userHP = Unit.UserHP;
			data.userMaxHP = Unit.UserMaxHP;
			data.currentTurnIndex = ActiveUnit.OrderNo;
			data.currentTurnUnit = ActiveUnit.Uid;
			data.nextTurnIndex = NextUnit.OrderNo;
			data.nextTurnUnit = NextUnit.Uid;
			data.GameDataIndex = (long)db.Setting.gameDataIndex;
			data.gameDataList = db.Setting.gameDataList;
			data.lootDataList = db.Setting.lootDataList;

			ApiUserFriend helper = CachedDataManager.GetUserHelper(userUnitList[3].UserOid);
			data.helper = new UserSaveData(helper);
			data.SaveUserUnitData(userUnitList);
			data.SaveMobUnitData(mobUnitList);
			data.SaveGameItemData(gameItemList);
			data.SaveGameSkillObjectDataList(skillObjectList);

			GameItemSpawner spawner = GetComponent<GameItemSpawner>();
			if (spawner != null)
			{
				data.gameItemSpawnTurn = spawner.SpawnTurnGameItem;
			}
			GameSave.Save(data);
		}
	}
	#endregion SaveData

	#region FunctionOfTurn
	/// <summary>
	/// Derives the rank from the turn count against the stage's S threshold, in steps of four. With
	/// sRankClearTurn 10, turns 0–9 give S, 10–13 give A, 14–17 give B, and 18 or more give C.
	/// </summary>
	public StageRank GetCurrentStageRank()
	{
		if (db.Record.currentTurn < db.Setting.stageData.sRankClearTurn)
		{
			return StageRank.S;
		}
		else if (db.Record.currentTurn < db.Setting.stageData.sRankClearTurn+4)
		{
			return StageRank.A;
		}
		else if (db.Record.currentTurn < db.Setting.stageData.sRankClearTurn+8)
		{
			return StageRank.B;
		}
		else
		{
			return StageRank.C;
		}
	}

	/// <summary>
	/// Returns the turns left before the rank drops, using the same thresholds. With sRankClearTurn
	/// 10 and currentTurn 12, the rank is A and 10 + 4 - 12 = 2 turns remain. Rank C has no lower
	/// step and returns 0.
	/// </summary>
	public int GetCurrnetStageCount()
	{
		StageRank rank = GetCurrentStageRank();
		if (rank == StageRank.S)
		{
			return db.Setting.stageData.sRankClearTurn - db.Record.currentTurn;
		}
		else if (rank == StageRank.A)
		{
			return db.Setting.stageData.sRankClearTurn + 4 - db.Record.currentTurn;
		}
		else if (rank == StageRank.B)
		{
			return db.Setting.stageData.sRankClearTurn + 8 - db.Record.currentTurn;
		}
		else
		{
			return 0;
		}
	}

	/// <summary>
	/// Builds the team from the save or from the current team. The code after the loops reads
	/// EntityManager.UserUnitList directly, so it relies on each CreateUserUnit coroutine adding
	/// its unit before its first yield. It then binds UI slots, sums the pooled HP, links the turn
	/// ring and sets the first active unit. On a resume it also restores HP, the turn units and
	/// buffs.
	/// </summary>
	IEnumerator MakeUser()
	{
		if (properties.loadFromSaveFile)
		{
			for (int i = 0; i < saveData.userUnitDataList.Count; i++)
			{
				UnitSaveData usd = saveData.userUnitDataList[i];
				ApiUserUnit userUnit = new ApiUserUnit(usd);
				UserCharacter uc = new UserCharacter(userUnit);
				// Order numbers are the slot index + 1. The callback restores the SP and feedback
				// totals saved for that unit.
				StartCoroutine(EntityManager.CreateUserUnit(uc, i + 1, (Unit u) => 
				{
					u.User.SP = usd.sp;
					u.feedbackData = usd.feedback;
					EntityManager.AddActiveUnit(u);
				}));
			}
		}
		else
		{
			List<UserCharacter> userCharacterList = null;

			if (IsOutCellPlay)
			{
				userCharacterList = CachedDataManager.GetCurrentOutCellTeam().ToUserCharacterList();
			}
			else
			{
				userCharacterList = CachedDataManager.GetBattleTeam().ToUserCharacterList();
			}

			for (int i = 0; i < userCharacterList.Count; i++)
			{
				UserCharacter userCharacter = userCharacterList[i];
				// Empty team slots are skipped, but the order number still follows the slot index.
				if (userCharacter != null)
				{
					StartCoroutine(EntityManager.CreateUserUnit(userCharacter, i + 1, (Unit u) =>
					{
						EntityManager.AddActiveUnit(u);
					}));
				}
			}
		}

		List<Unit> UserUnitList = EntityManager.UserUnitList;
		// Reads exactly four user units and binds each to the UI status slot with the same index.
		for (int i = 0; i < 4; i++)
		{
			Unit unit = UserUnitList[i];
			UIUserStatus info;
			if (uiGame.GetUIUserUnit().GetUIUserStatus(i, out info))
			{
				unit.User.SetUIUserStatus(info);
			}
		}

		// Team HP is pooled: UserMaxHP is the sum of every user unit's HPMax, for example 400 +
		// 350 + 300 + 450 = 1500, and the pool starts full.
		Unit.UserMaxHP = 0;
		for (int i = 0; i < EntityManager.UserUnitList.Count; i++)
		{
			Unit.UserMaxHP += EntityManager.UserUnitList[i].HPMax;
		}
		uiGame.GetUIUserUnit().GetUIUserHP().SetMaxHp(Unit.UserMaxHP);
		Unit.UserHP = Unit.UserMaxHP;

		// Links the turn ring, using the last unit as the predecessor of the first. Units A, B, C
		// and D get A→B, B→C, C→D and D→A.
		Unit prevUnit = null;
		Unit currentUnit = EntityManager.UserUnitList[EntityManager.UserUnitList.Count - 1];
		for (int i = 0; i < EntityManager.UserUnitList.Count; i++)
		{
			prevUnit = currentUnit;
			currentUnit = EntityManager.UserUnitList[i];
			if (prevUnit != null)
			{
				prevUnit.NextUnit = currentUnit;
			}
		}

		// Active and next both start at the first unit. ChangeActiveUnit moves next into active on
		// the first turn, so unit 1 shoots first. A resume replaces both with the units saved by
		// Uid.
		ActiveUnit = EntityManager.UserUnitList[0];
		NextUnit = EntityManager.UserUnitList[0];

		if (properties.loadFromSaveFile)
		{
			Unit.UserHP = saveData.userHP;
			ActiveUnit = EntityManager.GetUnitByUid(saveData.currentTurnUnit);
			NextUnit = EntityManager.GetUnitByUid(saveData.nextTurnUnit);

			for (int i = 0; i < saveData.userUnitDataList.Count; i++)
			{
				UnitSaveData usd = saveData.userUnitDataList[i];
				List<GameBuffSaveData> buffList = usd.buffList;
				if (buffList != null)
				{
					for (int j = 0; j < buffList.Count; j++)
					{
						GameBuff buff = GameBuff.Create(buffList[j]);
					}
				}
			}
		}

		yield return null;
	}

	/// <summary>
	/// Creates the current round's mobs from the mob entry, skipping zero ids. It then marks the
	/// boss, places the first five mobs on the field and keeps the rest on stand-by off-screen. A
	/// resume restores each mob's position, HP, skill flags and patterns instead. Like MakeUser, it
	/// reads EntityManager.MobUnitList right after the loop, so it relies on each creation
	/// coroutine adding its unit before its first yield.
	/// </summary>
	IEnumerator MakeMobs()
	{
		ExMobEntry mobEntry = GetMobEntry(db.Record.currentRound);
		int currentRound = db.Record.currentRound;

		for (int i = 0, count = 0; i < mobEntry.mobIdList.Length; i++)
		{
			int mobId = mobEntry.mobIdList[i];
			int mobPatternId = mobEntry.patternIdList[i];

			if (mobId != 0)
			{
				ExMobStatData mobStatData = CachedDataManager.GetMobStatDataById(mobId);
				ExCharacterData characterData = CachedDataManager.GetExportCharacter(mobStatData.characterId);
				// count grows only inside the callback, so skipped zero ids leave no gaps in the
				// order numbers.
				StartCoroutine(EntityManager.CreateMobUnit(characterData, mobStatData, count + 1, (Unit u) =>
				{
					// Uid is round × 10000 + 1000 + order number, so the third mob of round 2 gets
					// 2 × 10000 + 1000 + 3 = 21003.
					u.Uid = currentRound * 10000 + (1000 + count + 1);
					u.LookAtDirection = new Vector3(1.0f, -1.0f, 0.0f);

					u.SetHP(u.HPMax);

					//Set Pattern
					ExPattern pattern = CachedDataManager.GetExportPattern(mobPatternId);
					u.Mob.SetPattern(pattern.pattern);

					// Loot is looked up by the order number, which matches the 1-based mob order
					// of the loot table.
					ApiLootData lootData = GetLootData(db.Record.currentRound, u.OrderNo);
					u.Mob.SetLootData(lootData);

					count++;
				}));
			}
		}

		List<Unit> mobUnitList = EntityManager.MobUnitList;
		BossUnit = null;
		int bossNo = mobEntry.bossNo;
		// bossNo is 1-based and clamped to the last mob: bossNo 3 uses index 2, while bossNo 7
		// with five mobs uses index 4. A value of 0 or less means the round has no boss.
		if (bossNo > 0)
		{
			int bossUnitIndex = 0;
			if (mobUnitList.Count >= bossNo)
			{
				bossUnitIndex = bossNo - 1;
			}
			else
			{
				bossUnitIndex = mobUnitList.Count - 1;
			}
			BossUnit = mobUnitList[bossUnitIndex];
			BossUnit.Mob.Boss = true;
			BossUnit.FXControl.ShowFXBossArea();
		}

		// On resume, the first five alive mobs in list order go on the field, and any later alive
		// mobs stand by hidden. Dead mobs are parked at (-10, -10) and deactivated.
		// saveData.mobUnitDataList is read with the same index as MobUnitList.
		if (properties.loadFromSaveFile)
		{
			int aliveUnitCount = 0;
			for (int i = 0; i < mobUnitList.Count; i++)
			{
				Unit unit = mobUnitList[i];
				UnitSaveData usd = saveData.mobUnitDataList[i];
				List<GameBuffSaveData> buffList = usd.buffList;

				unit.DefaultCenterPosition = (Vector3)usd.position;
				unit.CenterPosition = unit.DefaultCenterPosition;
				unit.LookAtDirection = (Vector3)usd.direction;
				unit.Alive = usd.alive;

				if (unit.IsAlive)
				{
					unit.DefaultCenterPosition = (Vector3)usd.position;
					// Alive mobs start off-screen at (-10, -10) while keeping their saved default
					// position, so EnterMobs can slide them in.
					unit.CenterPosition = new Vector3(-10.0f, -10.0f);
					unit.LookAtDirection = (Vector3)usd.direction;
					unit.SetHP(usd.hp);
					unit.Mob.EnableMobUltimateSkill = usd.enableMobUltimateSkill;
					unit.Mob.EnableMobActiveSkill = usd.enableMobActiveSkill;

					unit.Mob.CurrentPaturnList = usd.currentPatternList;
					if(++aliveUnitCount <= 5)
					{
						unit.Mob.IsStandBy = false;
						EntityManager.AddActiveUnit(unit);
					}
					else
					{
						unit.Mob.IsStandBy = true;
						unit.gameObject.SetActive(false);
					}

					if (buffList != null)
					{
						for (int j = 0; j < buffList.Count; j++)
						{
							GameBuff buff = GameBuff.Create(buffList[j]);
						}
					}
				}
				else
				{
					unit.DefaultCenterPosition = new Vector3(-10.0f, -10.0f);
					unit.CenterPosition = unit.DefaultCenterPosition;
					unit.Mob.IsStandBy = false;
					unit.gameObject.SetActive(false);
				}
			}
		}
		else
		{
			// Place mob unit
			for (int i = 0;i < mobUnitList.Count; i++)
			{
				Unit unit = mobUnitList[i];
				// At most five mobs are on the field at once. The rest wait hidden off-screen, and
				// CheckTurnStateEnter brings them in as slots free up.
				if(i < 5)
				{
					unit.DefaultCenterPosition = GameUtil.UserPositionToGamePosition(db.Record.currentExportPositionData.GetMobPosition(i + 1));
					unit.CenterPosition = unit.DefaultCenterPosition;
					unit.Mob.IsStandBy = false;
					EntityManager.AddActiveUnit(unit);
				}
				else
				{
					unit.DefaultCenterPosition = new Vector3(-10.0f, -10.0f);
					unit.CenterPosition = unit.DefaultCenterPosition;
					unit.Mob.IsStandBy = true;
					unit.gameObject.SetActive(false);
				}
			}
		}
		yield return null;
	}

	/// <summary>
	/// On resume only, recreates saved items by id under the scene object named Entities, at their
	/// saved positions.
	/// </summary>
	IEnumerator MakeGameItemsFromSave()
	{
		if (properties.loadFromSaveFile)
		{
			GameObject entities = GameObject.Find("Entities");
			for (int i = 0; i < saveData.gameItemDataList.Count; i++)
			{
				GameItemSaveData gisd = saveData.gameItemDataList[i];
				ExGameItemData gameItemData = CachedDataManager.GetGameItemDataById(gisd.id);
				GameItem gameItem = EntityManager.CreateGameItem(gameItemData);
				gameItem.transform.parent = entities.transform;
				gameItem.CenterPosition = (Vector3)gisd.position;
			}
		}
		yield return null;
	}

	/// <summary>
	/// On resume, only saved skill objects with the two type codes tested below are recreated, as
	/// LandMine and DamageField, and each restores its own fields from the saved etc text. Saved
	/// objects of any other type are skipped.
	/// </summary>
	IEnumerator MakeSkillObjectsFromSave()
	{
		if (properties.loadFromSaveFile)
		{
			for (int i = 0; i < saveData.gameSkillObjectDataList.Count; i++)
			{
				GameSkillObjectSaveData data = saveData.gameSkillObjectDataList[i];
				if (data.type == 6006)
				{
					LandMine landMine = EntityManager.Create<LandMine>().GetComponent<LandMine>();
					landMine.FromJson(data.etc);
				}
				if (data.type == 6008)
				{
					DamageField damageField = EntityManager.Create<DamageField>().GetComponent<DamageField>();
					damageField.FromJson(data.etc);
				}
			}
		}
		yield return null;
	}

	/// <summary>
	/// Sets each user's target position only before the first entrance: saved positions on resume,
	/// otherwise layout user slots 1, 2, 3… in list order. In later rounds units keep the positions
	/// they already have.
	/// </summary>
	IEnumerator PlaceUsers()
	{
		if (!properties.completeEnterUser)
		{
			List<Unit> userUnitList = EntityManager.UserUnitList;
			int userCount = 0;
			for (int i = 0; i < userUnitList.Count; ++i)
			{
				Unit unit = userUnitList[i];
				if (properties.loadFromSaveFile)
				{
					unit.DefaultCenterPosition = (Vector3)saveData.userUnitDataList[i].position;
				}
				else
				{
					unit.DefaultCenterPosition = GameUtil.UserPositionToGamePosition(db.Record.currentExportPositionData.GetUserPosition(++userCount));
				}
			}
		}
		yield return null;
	}

	/// <summary>
	/// Walks users to their target positions, each starting 0.2 s after the previous one. On the
	/// first entrance it passes the layout directions to MoveTo and sets completeEnterUser; later
	/// rounds pass each unit's current facing. LookAtDirection then points from the current
	/// position toward the target, so the walk faces the way the unit moves.
	/// </summary>
	IEnumerator EnterUsers()
	{
		List<Unit> userUnitList = EntityManager.UserUnitList;
		int userCount = 0;
		float delay = 0f;
		Unit unit;

		if (!properties.completeEnterUser)
		{
			for (int i = 0; i < userUnitList.Count; i++)
			{
				unit = userUnitList[i];
				unit.MoveTo(unit.DefaultCenterPosition, delay, db.Record.currentExportPositionData.GetUserDirection(++userCount));
				unit.LookAtDirection = unit.DefaultCenterPosition - unit.CenterPosition;
				unit.AnimationControl.CheckAnimationDirection();
				delay += 0.2f;
			}
			properties.completeEnterUser = true;
		}
		else
		{
			for (int i = 0; i < userUnitList.Count; i++)
			{
				unit = userUnitList[i];
				unit.MoveTo(unit.DefaultCenterPosition, delay, unit.LookAtDirection);
				unit.LookAtDirection = unit.DefaultCenterPosition - unit.CenterPosition;
				unit.AnimationControl.CheckAnimationDirection();
				delay += 0.2f;
			}
		}
		yield return null;
	}

	/// <summary>
	/// Fresh rounds only: gives active mobs layout slots 1, 2, … in list order and parks them at
	/// (-10, -10) so EnterMobs can bring them in.
	/// </summary>
	IEnumerator PlaceMobs()
	{
		if (!properties.loadFromSaveFile)
		{
			List<Unit> activeUnitList = EntityManager.ActiveUnitList;
			int mobCount = 0;
			for (int i = 0; i < activeUnitList.Count; ++i)
			{
				Unit unit = activeUnitList[i];
				if (unit.IsMob)
				{
					unit.DefaultCenterPosition = GameUtil.UserPositionToGamePosition(db.Record.currentExportPositionData.GetMobPosition(++mobCount));
					unit.CenterPosition = new Vector3(-10.0f, -10.0f, 0.0f);
					if (mobCount > 5)
						break;
				}
			}
		}
		yield return null;
	}

	/// <summary>
	/// Slides ordinary mobs in from 7 units to the right of their targets, 0.2 s apart. After 1.5 s
	/// it plays each boss's entrance with zoom, cut-in, shake and sound, about four seconds per
	/// boss. On a fresh final round before any turn it then applies the team's boss-HP reduction,
	/// and it finally shows the status UI of every active mob.
	/// </summary>
	IEnumerator EnterMobs()
	{
		List<Unit> activeUnitList = EntityManager.ActiveUnitList;
		List<Unit> generalMobList = activeUnitList.FindAll((Unit u) =>
		{
			return (u.IsMob && !u.Mob.IsBoss);
		});
		List<Unit> bossMobList = activeUnitList.FindAll((Unit u) =>
		{
			return (u.IsMob && u.Mob.IsBoss);
		});
		float delay = 0.0f;
		Unit unit;

		for (int i = 0; i < generalMobList.Count; i++)
		{
			unit = generalMobList[i];

			// Resumed mobs keep their saved facing; fresh mobs use the layout direction for their
			// slot.
			Vector3 lootAtDirection = properties.loadFromSaveFile ? unit.LookAtDirection : db.Record.currentExportPositionData.GetMobDirection(i + 1);
			Vector3 offset = new Vector3(7f, 0.0f, 0);
			unit.CenterPosition = unit.DefaultCenterPosition + offset;
			unit.LookAtDirection = Vector3.left;
			unit.MoveTo(unit.DefaultCenterPosition, delay, lootAtDirection);
			unit.AnimationControl.CheckAnimationDirection();
			delay += 0.2f;
		}

		yield return new WaitForSeconds(1.5f);

		if (bossMobList.Count > 0)
		{
			CachedSoundManager.StopAll();

			if (!Singleton<FGSoundManager>.Instance.IsPlaying(GetBGMNameBossBattle()))
			{
				Singleton<FGSoundManager>.Instance.PlayBGM(GetBGMNameBossBattle());
			}

			gameBackground.ShowBackgroundBlack();

			yield return StartCoroutine(uiGame.PlayUIAnimation(UIGame.UIAnimationType.WarningBoss, true));
		}

		for (int i = 0; i < bossMobList.Count; i++)
		{
			unit = bossMobList[i];
			unit.CenterPosition = unit.DefaultCenterPosition;

			Vector3 bossPosCenter = unit.DefaultCenterPosition;
			bossPosCenter.y -= 1.0f;
			CameraExtension.ZoomCamera(bossPosCenter, 2.0f, 1.0f, 1.0f, Holoville.HOTween.EaseType.EaseInQuint, Holoville.HOTween.EaseType.EaseInQuint);
			unit.gameObject.SetActive(true);
			unit.ShowJump();
			unit.LookAtDirection = db.Record.currentExportPositionData.GetMobDirection(i + 1);
			unit.AnimationControl.CheckAnimationDirection();
			uiGame.GetUIBossHP().TargetUnit = unit;
			if (!IsMultiBattlePlay)
			{
				uiGame.GetUIBossHP().Show();
			}
			yield return new WaitForSeconds(1.00f);

			StartCoroutine(uiGame.ShowCutInBoss(unit));
			CameraExtension.Shake(0.5f, 0.1f, 0.06f);

			unit.Sound.PlaySound(UnitSound.UnitSoundEffectType.Boss);

			yield return new WaitForSeconds(2.00f);

			gameBackground.HideBackgroundBlack();
			CameraExtension.ZoomCamera(Vector3.zero, 1.0f, 0.5f, 0.5f, Holoville.HOTween.EaseType.EaseOutQuad, Holoville.HOTween.EaseType.EaseOutQuad);
			yield return new WaitForSeconds(1.00f);
			unit.LookAtDirection = db.Record.currentExportPositionData.GetMobDirection(i + 1);
			unit.AnimationControl.CheckAnimationDirection();
			unit.FXControl.CreateBackattackIcon();
		}

		// Runs only on a fresh final round before any turn. Each user's state3.boss adds
		// percentage points, clamped to 0–100. If users give 5, 10, 0 and 5, the sum is 20, so the
		// boss loses (int)(HPMax × 0.2), which is 200 on a 1000 HP boss, and a toast reports the
		// 20.
		if (!properties.loadFromSaveFile)
		{
			if (IsFinalRound && db.Record.currentTurnInRound == 0)
			{
				if (BossUnit != null)
				{
					float sum = 0.0f;
					List<Unit> userUnitList = EntityManager.UserUnitList;
					for (int i = 0; i < userUnitList.Count; i++)
					{
						unit = userUnitList[i];
						sum += unit.state3.boss;
					}

					sum = Mathf.Clamp(sum, 0, 100f);
					float percent = sum * 0.01f;
					BossUnit.MinusHP((int)(BossUnit.HPMax * percent));
					if (sum > 0)
					{
						string toastMessageText = Singleton<DataManager>.Instance.GetGameText("Text_Decrease_BossHP");
						if (!string.IsNullOrEmpty(toastMessageText))
						{
							toastMessageText = string.Format(toastMessageText, sum);
                            UIToastMessage.ShowMessage(toastMessageText, UIToastMessage.AlignMode.Top, 2.0f);
						}
					}
				}
			}
		}

		for (int i = 0; i < activeUnitList.Count; i++)
		{
			unit = activeUnitList[i];
			if (unit.IsMob)
			{
				unit.Mob.ShowUIMobStatus(0.0f);
			}
		}
	}
	#endregion FunctionOfTurn

	#region FunctionOfActiveUnit
	/// <summary>
	/// Advances the user ring: next becomes active, and the new active unit's NextUnit becomes
	/// next, so A active with B next gives B active with C next. The active unit becomes the
	/// attacker, with its per-shot feedback cleared.
	/// </summary>
	void ChangeActiveUnit()
	{
		ActiveUnit = NextUnit;
		NextUnit = ActiveUnit.NextUnit;
		AttackUnit = ActiveUnit;
		AttackUnit.Attacker = true;
		AttackUnit.feedbackData.Reset();
	}
	#endregion FunctionOfActiveUnit

	#region Penetration
	/// <summary>
	/// Relaxation loop that pushes overlapping active units apart and out of walls. It runs one
	/// pass per frame until a pass finds no contact or 150 passes have run. Every ordered pair is
	/// visited, so an overlapping pair is nudged twice per pass.
	/// </summary>
	IEnumerator ProcessPenetration()
	{
		List<Unit> activeUnitList = EntityManager.ActiveUnitList;
		bool contact = true;
		int loopCount = 0;

		float processPenetrationCheckTime = 0f;
		while (true)
		{
			contact = false;
			for (int i = 0; i < activeUnitList.Count; ++i)
			{
				Unit unitA = activeUnitList[i];
				for (int j = 0; j < activeUnitList.Count; ++j)
				{
					Unit unitB = activeUnitList[j];
					if (unitA == unitB)
						continue;
					// 기존 옵젝과 추가하려는 옵젝의 거리
					float distance = Vector3.Distance(unitA.CenterPosition, unitB.CenterPosition);

					float unitARadius = unitA.Radius;
					float unitBRadius = unitB.Radius;
					if (distance <= unitARadius + unitBRadius)
					{
						Vector3 dxy = unitA.CenterPosition - unitB.CenterPosition;
						float penetrationDistance = unitARadius + unitBRadius - distance;
						// Each side moves half the overlap plus 0.01, but the step is clamped per
						// axis (±0.018 in x, ±0.015 in y) and then lerped by 0.6. An overlap of
						// 0.1 gives 0.06, clamped to 0.018 in x, so the unit moves about 0.0108
						// per visit, and large overlaps take many frames to clear.
						float moveToDistance = penetrationDistance * 0.5f + 0.01f;
						
						contact = true;

						float angleAB = Mathf.Atan2(dxy.y, dxy.x);
						float angleBA = Mathf.Atan2(-dxy.y, -dxy.x);

						unitA.CenterPosition = Vector3.Lerp(unitA.CenterPosition, unitA.CenterPosition + new Vector3(Mathf.Clamp(moveToDistance * Mathf.Cos(angleAB), -0.018f, 0.018f), Mathf.Clamp(moveToDistance * Mathf.Sin(angleAB), -0.015f, 0.015f), 0), 0.6f);
						unitB.CenterPosition = Vector3.Lerp(unitB.CenterPosition, unitB.CenterPosition + new Vector3(Mathf.Clamp(moveToDistance * Mathf.Cos(angleBA), -0.018f, 0.018f), Mathf.Clamp(moveToDistance * Mathf.Sin(angleBA), -0.015f, 0.015f), 0), 0.6f);
					}
				}
			}

			// Wall contacts also keep the loop going, so units pushed into a wall are pushed back
			// out on the next pass.
			contact |= ResolveWallCollisions();

			++loopCount;
			if (contact == false || loopCount >= 150)
			{
				break;
			}

			processPenetrationCheckTime += Time.deltaTime;

			yield return null;
		}
	}
	#endregion Penetration

	#region ProgressCheck
	/// <summary>
	/// Starts the three endless loops and returns; they keep running for the rest of the scene.
	/// </summary>
	IEnumerator StartCheck()
	{
		StartCoroutine(CheckEntitySorting()); 
		StartCoroutine(CheckInput());
		StartCoroutine(CheckUserHP());
		yield break;
	}

	/// <summary>
	/// Re-sorts the render order of entities at the end of every frame.
	/// </summary>
	IEnumerator CheckEntitySorting()
	{
		while (true)
		{
			EntityManager.ComputeEntitySortingLayer();
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// Back-key handling runs only on Android and in the Windows editor; on other platforms the
	/// coroutine ends at once. The top popup gets the back press first. With no popup open, the
	/// game pauses only when the menu button is visible and enabled.
	/// </summary>
	IEnumerator CheckInput()
	{
		if (Application.platform == RuntimePlatform.Android
			|| Application.platform == RuntimePlatform.WindowsEditor)
		{
			while (true)
			{
				if (Input.GetKeyUp(KeyCode.Escape))
				{
					UIPopupBase popup = UIPopupBase.CurrentPopup();
					if (popup != null)
					{
						popup.OnKeyBack();
					}
					else if (uiGame.GetUIMenuButton().gameObject.activeSelf == true &&
						uiGame.GetUIMenuButton().isEnabled == true)
					{
						BroadcastSystem.Execute<IGameEventHandler>(null, (x, y) => x.OnGamePause());
						uiGame.ShowPopupPause();
					}
				}
				yield return null;
			}
		}
	}

	IEnumerator CheckGC()
	{
		while (true)
		{
			if (Time.frameCount % 30 == 0)
			{
				System.GC.Collect();
			}
			yield return null;
		}
	}

	/// <summary>
	/// Every 0.1 s, records the highest pooled HP seen so far into the feedback record (oldUserHP
	/// only rises). It also clamps the pool to UserMaxHP, which catches overheals from any source.
	/// </summary>
	IEnumerator CheckUserHP()
	{
		int oldUserHP = 0;
		while (true) 
		{
			if(Unit.UserHP > oldUserHP)
			{
				oldUserHP = Unit.UserHP;
				db.Record.feedback.userHP = oldUserHP;
			}
			if(Unit.UserHP > Unit.UserMaxHP)
			{
				Unit.UserHP = Unit.UserMaxHP;
			}
			yield return new WaitForSeconds(0.1f);
		}
	}
	#endregion ProgressCheck

	#region FunctionOfGame
	/// <summary>
	/// Only the final round can clear the game; earlier rounds return false even when no mobs
	/// remain.
	/// </summary>
	public bool IsGameClear()
	{
		if (IsFinalRound)
		{
			return IsRoundEnd();
		}
		return false;
	}

	/// <summary>
	/// On the final round with a boss, the round ends once every boss mob is asleep, whatever other
	/// mobs remain. In every other case it ends when the active list holds no alive mob.
	/// </summary>
	public bool IsRoundEnd()
	{
		List<Unit> activeUnitList = EntityManager.ActiveUnitList;
		List<Unit> mobUnitList = EntityManager.MobUnitList;
		bool isRoundEnd = true;
		Unit unit;

		if (IsFinalRound && BossUnit != null)
		{
			for (int i = 0; i < mobUnitList.Count; ++i)
			{
				unit = mobUnitList[i];
				if (unit.Mob.IsBoss && !unit.Sleep)
				{
					isRoundEnd = false;
					break;
				}
			}
		}
		else
		{
			for (int i = 0; i < activeUnitList.Count; ++i)
			{
				unit = activeUnitList[i];
				if (unit.IsMob && unit.IsAlive)
				{
					isRoundEnd = false;
					break;
				}
			}
		}
		return isRoundEnd;
	}

	/// <summary>
	/// The game is lost when the pooled team HP reaches 0 or below.
	/// </summary>
	public bool IsGameEnd()
	{
		if (Unit.UserHP <= 0)
		{
			return true;
		}
		return false;
	}
	#endregion FunctionOfGame

	#region FunctionOfEvolution
	/// <summary>
	/// The ready FX is always shown. The aim area and skill window appear only when showUI is set
	/// and the window is not already shown, so remote players' ultimates show only the FX. With
	/// callMessage set in cooperative play, the new state is sent to the other players.
	/// </summary>
	public void UltimateSkillOn(Unit target, bool showUI, bool callMessage = false)
	{
		target.ShowFXReadySkill();
		if (showUI && uiGame.GetUIUltimateSkillWindow().isUIView == false)
		{
			gameSkillArea.SetPosition(target.CenterPosition);
			gameSkillArea.SetSize(target.User.MySkillData.UltimateSkillData.size);
			gameSkillArea.SetSkillScopType(target.User.MySkillData.UltimateSkillData.scopeType);
			gameSkillArea.Show();
			if (uiGame.GetUIUltimateSkillWindow().isUIView == false)
			{
				uiGame.GetUIUltimateSkillWindow().gameObject.SetActive(true);
				uiGame.GetUIUltimateSkillWindow().SetUnitData(ActiveUnit);
				uiGame.GetUIUltimateSkillWindow().Show();
			}
		}
		CachedSoundManager.PlayEFT(FGSoundDefine.UI_ULTIMATE_READY);
		if (IsMultiPlay && callMessage)
		{
			StartCoroutine(CachedGameSocketManager.CallGameUnitUltimate(target, true));
		}
	}
	public void UltimateSkillOff(Unit target, bool callMessage = false)
	{
		target.HideFXReadySkill();
		gameSkillArea.Hide();
		uiGame.GetUIUltimateSkillWindow().Hide();
		if (IsMultiPlay && callMessage)
		{
			StartCoroutine(CachedGameSocketManager.CallGameUnitUltimate(target, false));
		}
	}
	#endregion FunctionOfEvolution

	#region FunctionForGameHelper
	/// <summary>
	/// Decodes a two-digit position: the tens digit minus 1 gives the row, and 4 minus the ones
	/// digit gives the column. So 23 gives (1, 1, 0) and 11 gives (3, 0, 0). Numbers outside 1–27
	/// give the origin.
	/// </summary>
	Vector3 GetBgPosition(int bgPositionNum)
	{
		if (bgPositionNum < 1 || bgPositionNum > 27)
		{
			return Vector3.zero;
		}
		int row = bgPositionNum / 10 - 1;
		int col = 4 - bgPositionNum % 10;
		return new Vector3(col, row, 0);
	}

	#region BGEffect
	/// <summary>
	/// Moves the background to the current round's position. After the first entrance, every active
	/// entity is tweened by the same offset over 0.9 s with a relative tween, so units keep their
	/// place on the moving field; their default positions are first set to where they currently
	/// stand.
	/// </summary>
	void ChangeBattlefield()
	{
		Vector3 currentPos = gameBackground.GetBackgroundImage().transform.position;
		ExRoundData nextRoundData = GetRoundData(db.Record.currentRound);
		Vector3 nextPos = GetBgPosition(nextRoundData.bgPositionNum);
		Vector3 diffPos = nextPos - currentPos;

		if (properties.completeEnterUser)
		{
			List<Entity> entityList = EntityManager.EntityList;
			for (int i = 0; i < entityList.Count; ++i)
			{
				if (entityList[i].isActiveAndEnabled)
				{
					entityList[i].DefaultCenterPosition = entityList[i].CenterPosition;
					HOTween.To(entityList[i].transform, 0.9f, new TweenParms().Prop("position", diffPos, true));
				}
			}
		}
		gameBackground.MoveToBG(nextPos);
	}

	IEnumerator LoadBG()
	{
		ExResBg resBgData = CachedDataManager.GetResBgDataByResourceBgId(db.Setting.stageData.resBgId);
		gameBackground.LoadBG(resBgData.bgBack);
		yield return null;
	}
	#endregion BGEffect

	#region Prefab Load
	/// <summary>
	/// Instantiates and immediately destroys each distinct character prefab used by any round's
	/// mobs, plus the debuff chickens in battle mode, so each one is loaded once before play. The
	/// name list keeps a resource from being loaded twice.
	/// </summary>
	IEnumerator PreLoadCharacterPrefabs()
	{
		List<string> loadedCharacterList = new List<string>();

		for (int i = 1; i <= db.Record.finalRound; i++)
		{
			ExMobEntry mobEntry = GetMobEntry(i);
			for (int j = 0; j < mobEntry.mobIdList.Length; j++)
			{
				int mobId = mobEntry.mobIdList[j];
				if (mobId != 0)
				{
					ExMobStatData mobStatData = CachedDataManager.GetMobStatDataById(mobId);
					ExCharacterData characterData = CachedDataManager.GetExportCharacter(mobStatData.characterId);

					if (!loadedCharacterList.Contains(characterData.resourceData.resCharacter))
					{
						GameObject go = ResourceHelper.LoadCharacterUnit(characterData.resourceData.resCharacter);

						GameObject instanceObject = Instantiate(go);
						loadedCharacterList.Add(characterData.resourceData.resCharacter);
						Destroy(instanceObject);
					}
				}
			}
		}

		if (IsMultiBattlePlay)
		{
			GameDebuffChickenSettings[] settings = GameSettings.Get().etcSettings.debuffChickenSettings;
			for (int i = 0; i < settings.Length; i++)
			{
				if (!loadedCharacterList.Contains(settings[i].resource))
				{
					GameObject go = ResourceHelper.LoadCharacterUnit(settings[i].resource);
					GameObject instanceObject = Instantiate(go);
					loadedCharacterList.Add(settings[i].resource);
					Destroy(instanceObject);
				}
			}
		}
		loadedCharacterList.Clear();
		yield break;
	}

	/// <summary>
	/// Loads the FX of every mob active and ultimate skill across all rounds. Skill ids without
	/// data are skipped, and no de-duplication is done here.
	/// </summary>
	IEnumerator PreLoadMobSkillFX()
	{
		for (int i = 1; i <= db.Record.finalRound; i++)
		{
			ExMobEntry mobEntry = GetMobEntry(i);
			for (int j = 0; j < mobEntry.mobIdList.Length; j++)
			{
				int mobId = mobEntry.mobIdList[j];
				if (mobId != 0)
				{
					ExMobStatData mobStatData = CachedDataManager.GetMobStatDataById(mobId);
					for (int k = 0; k < mobStatData.mobUltimateSkillIdList.Length; k++)
					{
						ExMobUltimateSkill ultimateSkill = CachedDataManager.GetExportMobUltimateSkillData(mobStatData.mobUltimateSkillIdList[k]);
						if (ultimateSkill != null)
						{
							FXManager.Instance.LoadFXSingle(ultimateSkill.SkillInfo.fx);
						}
					}
					for (int k = 0; k < mobStatData.mobActiveSkillIdList.Length; k++)
					{
						ExMobActiveSkill mobActive = CachedDataManager.GetExportMobActiveSkillData(mobStatData.mobActiveSkillIdList[k]);
						if (mobActive != null)
						{
							FXManager.Instance.LoadFXSingle(mobActive.SkillInfo.fx);
						}
					}
				}
			}
		}
		yield break;
	}
	#endregion Prefab Load
	#endregion FunctionForGameHelper

	#region FunctionOfNetwork
	/// <summary>
	/// Cooperative play takes players from the room slots: slot 0 is the host and the rest are
	/// guests. OrderNo is the slot index + 1 even when empty slots are skipped, so slots [A, empty,
	/// C] give orders 1 and 3. Battle mode always has host order 1 and guest order 2. Users already
	/// known to be disconnected are marked at once, each with a toast.
	/// </summary>
	IEnumerator MakeNetworkUserList()
	{
		if(IsMultiPlay)
		{
			MultiRoomCharacter[] list = CachedDataManager.RoomCharacterList;
			for (int i = 0; i < list.Length; i++)
			{
				if (list[i] != null && list[i].roomPlayer != null)
				{
					NetworkUser user = new NetworkUser(list[i]);
					if (i == 0)
					{
						user.IsHost = true;
					}
					else
					{
						user.IsGuest = true;
					}
					user.OrderNo = i + 1;
					networkUserList.Add(user);
				}
			}
			db.Network.hostUserOid = networkUserList[0].UserOid;
			for (int i = 0; i < CachedDataManager.disconnectedUserList.Count; i++)
			{
				AddDisconnectedUser(CachedDataManager.disconnectedUserList[i]);
			}
		}
		else if (IsMultiBattlePlay)
		{
			NetworkUser user = new NetworkUser(CachedDataManager.MultiBattleHostPlayer);
			user.IsHost = true;
			user.OrderNo = 1;
			networkUserList.Add(user);
			user = new NetworkUser(CachedDataManager.MultiBattleGuestPlayer);
			user.IsGuest = true;
			user.OrderNo = 2;
			networkUserList.Add(user);

			db.Network.hostUserOid = CachedDataManager.MultiBattleHostOid;
			for (int i = 0; i < CachedDataManager.disconnectedUserList.Count; i++)
			{
				AddDisconnectedUser(CachedDataManager.disconnectedUserList[i]);
			}
		}
		yield return null;
	}

	/// <summary>
	/// Linear search by oid; returns null for an unknown oid.
	/// </summary>
	public NetworkUser GetNetworkUser(long userOid)
	{
		NetworkUser networkUser = networkUserList.Find((NetworkUser u) => 
		{
			return u.UserOid == userOid;
		});
		return networkUser;
	}

	#region BGM Name Helper
	string GetBGMNameBattle()
	{
		return db.Setting.stageData.BGMBattle;
	}

	string GetBGMNameBossBattle()
	{
		return db.Setting.stageData.BGMBoss;
	}

	string GetBGMNameClimaxBattle()
	{
		return db.Setting.stageData.BGMClimax;
	}
	#endregion BGM Name Helper

	#region BGM Play Controll
	/// <summary>
	/// On a final round with a boss, the boss's HP ratio picks the track: 300/1000 = 0.3 or less
	/// gives climax music, and anything higher gives boss music. Other rounds use battle music.
	/// Sounds are stopped and the track restarted only when it is not already playing.
	/// </summary>
	void PlayBGM()
	{
		string bgmName;
		if (IsFinalRound && BossUnit != null)
		{
			float percent = (float)BossUnit.HP / (float)BossUnit.HPMax;
			if(percent <= 0.3f)
			{
				 bgmName = GetBGMNameClimaxBattle();
			}
			else
			{
				bgmName = GetBGMNameBossBattle();
			}
		}
		else 
		{
			 bgmName = GetBGMNameBattle();
		}

		if (CachedSoundManager.IsPlaying(bgmName) == false)
		{
			CachedSoundManager.StopAll();
			CachedSoundManager.PlayBGM(bgmName);
		}
	}

	void FadeToBGMVolume(float time, float to)
	{
		CachedSoundManager.FadeToBGMVolume(time, to);
	}
	#endregion BGM Play Controll

	#region FXManagement
	/// <summary>
	/// Runs only on the first round or on a resume, so user ability FX are shown when the team
	/// enters rather than every round.
	/// </summary>
	void ShowFXUserAbilitySkill()
	{
		if (IsFirstRound || properties.loadFromSaveFile)
		{
			for (int i = 0; i < EntityManager.ActiveUnitList.Count; i++)
			{
				if (EntityManager.ActiveUnitList[i].IsUser)
				{
					StartCoroutine(EntityManager.ActiveUnitList[i].ShowAbilitySkillFX());
				}
			}
		}
	}

	/// <summary>
	/// Mob ability FX run every round, since each round brings new mobs.
	/// </summary>
	void ShowFXMobAbilitySkill()
	{
		for (int i = 0; i < EntityManager.ActiveUnitList.Count; i++)
		{
			if (EntityManager.ActiveUnitList[i].IsMob)
			{
				StartCoroutine(EntityManager.ActiveUnitList[i].ShowAbilitySkillFX());
			}
		}
	}
	#endregion FXManagement

	#region NetworkUserControll(Private)
	public int UserCount { get { return networkUserList.Count; } }
	public int ConnectedUserCount { get { return connectedNetworkUserList.Count; } }
	public int DisconnectedUserCount { get { return disconnectedNetworkUserList.Count; } }
	/// <summary>
	/// Marks a user connected unless the user is already in the disconnected list, so a user who
	/// dropped during this scene is not re-added here. The sort keeps the list in OrderNo order for
	/// the loops that walk it.
	/// </summary>
	void AddConnectedUser(long oid)
	{
		NetworkUser user = GetNetworkUser(oid);
		if(user != null && disconnectedNetworkUserList.Contains(user) == false)
		{
			user.Connected = true;
			if(connectedNetworkUserList.Contains(user) == false)
			{
				connectedNetworkUserList.Add(user);
				connectedNetworkUserList.Sort((NetworkUser a, NetworkUser b) =>
				{
					if (a.OrderNo < b.OrderNo)
					{
						return -1;
					}
					else if (a.OrderNo > b.OrderNo)
					{
						return 1;
					}
					return 0;
				});
			}
		}
	}

	/// <summary>
	/// Shows the disconnect toast once per user, when the user is first added, and removes the user
	/// from the connected list.
	/// </summary>
	void AddDisconnectedUser(long oid)
	{
		NetworkUser user = GetNetworkUser(oid);
		if (user != null)
		{
			user.Connected = false;
			if (disconnectedNetworkUserList.Contains(user) == false)
			{
				disconnectedNetworkUserList.Add(user);
				UIToastMessage.ShowMessage(string.Format(CachedDataManager.GetGameText("game_socket_disconnected"), user.Nickname), UIToastMessage.AlignMode.Bottom, 2.0f);
			}
			if (connectedNetworkUserList.Contains(user))
			{
				connectedNetworkUserList.Remove(user);
				connectedNetworkUserList.Sort((NetworkUser a, NetworkUser b) =>
				{
					if (a.OrderNo < b.OrderNo)
					{
						return -1;
					}
					else if (a.OrderNo > b.OrderNo)
					{
						return 1;
					}
					return 0;
				});
			}
		}
	}

	/// <summary>
	/// Collects the distinct owner oids of user units whose owner is neither the host nor a
	/// connected user. WaitGuestEnter force-logs these users out.
	/// </summary>
	void GetNewDisconnectedUserList(out List<long> newDisconnectedUserList)
	{
		newDisconnectedUserList = new List<long>();
		for (int i = 0; i < EntityManager.UserUnitList.Count; i++)
		{
			bool exist = false;
			for (int j = 0; j < connectedNetworkUserList.Count; j++)
			{
				if (EntityManager.UserUnitList[i].OwnerUserOid == HostUserOid || EntityManager.UserUnitList[i].OwnerUserOid == connectedNetworkUserList[j].UserOid)
				{
					exist = true;
					break;
				}
			}
			if (!exist)
			{
				long oldUserOid = EntityManager.UserUnitList[i].OwnerUserOid;
				if(!newDisconnectedUserList.Contains(oldUserOid))
				{
					newDisconnectedUserList.Add(oldUserOid);
				}
			}
		}
	}

	/// <summary>
	/// Hands every user unit whose owner is neither the host nor connected over to the host, and
	/// renames its status label to the host's nickname. From then on the host plays that unit's
	/// turns.
	/// </summary>
	void ComputeMultiUserTurn()
	{
		for (int i = 0; i < EntityManager.UserUnitList.Count; i++)
		{
			bool exist = false;
			for (int j = 0; j < connectedNetworkUserList.Count; j++)
			{
				if (EntityManager.UserUnitList[i].OwnerUserOid == HostUserOid || EntityManager.UserUnitList[i].OwnerUserOid == connectedNetworkUserList[j].UserOid)
				{
					exist = true;
					break;
				}
			}
			if (!exist)
			{
				EntityManager.UserUnitList[i].OwnerUserOid = HostUserOid;
				UIUserStatus pinfo;
				if (uiGame.GetUIUserUnit().GetUIUserStatus(EntityManager.UserUnitList[i], out pinfo))
				{
					NetworkUser user = GetNetworkUser(EntityManager.UserUnitList[i].OwnerUserOid);
					if (user != null)
					{
						pinfo.SetName(user.Nickname);
					}
				}
			}
		}
	}
	#endregion NetworkUserControll(Private)

	#region NetworkDelegate
	/// <summary>
	/// Entry point registered with GameSocketManager in Init. Every packet starts its own handler
	/// coroutine.
	/// </summary>
	public void NetworkDelegate(SocketCommon.PacketBase packet)
	{
		StartCoroutine(packetHandler(packet));
	}

	/// <summary>
	/// Packet handler for cooperative play; each call waits one frame before reading its packet. A
	/// logout response on the host closes the socket, drops every guest and takes over their units,
	/// and if the host was waiting it moves on to KillUnitState. On a guest, a logout ends the game
	/// through DisconnectedGuestState.
	/// </summary>
	IEnumerator ProcessPacketBasic(PacketBase pb)
	{
		yield return null;
		if (pb.cmdCode == ((uint)MULTIPLAY_SOCKET_PROTOCOL.RESPONSE_LOGOUT))
		{
			if ((GameState)CurrentState == GameState.ExitState)
			{
				yield break;
			}
			if (IsHost)
			{
				CachedGameSocketManager.SocketClose();

				NetworkUser user = GetNetworkUser(HostUserOid);
				for (int i = 0; i < networkUserList.Count; i++)
				{
					user = networkUserList[i];
					if (user.UserOid != HostUserOid)
					{
						AddDisconnectedUser(user.UserOid);
					}
				}

				uiGame.GetUIUserUnit().HideUILabelCount();
				ComputeMultiUserTurn();
				if ((GameState)CurrentState == GameState.WaitingState)
				{
					//현재 사용자가 턴이 지연되고 있다면, 버프, 디버프를 초기화시켜줌
					if (IsUserTurn)
					{
						List<Unit> activeUnitList = EntityManager.ActiveUnitList;
						for (int i = 0; i < activeUnitList.Count; i++)
						{
							activeUnitList[i].CheckBuffState();
							activeUnitList[i].CheckTurnBuff();
						}
					}
					// A host stuck waiting on a player who has now dropped jumps straight to
					// KillUnitState instead of waiting out the timeout.
					ChangeState(GameState.KillUnitState);
				}
			}
			else
			{
				ChangeState(GameState.DisconnectedGuestState);
			}
		}
		else if (pb.cmdCode == ((uint)MULTIPLAY_SOCKET_PROTOCOL.RESPONSE_GAME_MESSAGE_TO_HOST))
		{
			RoomJsonData_Req roomJsonDataReq = (pb as RoomJsonData_Req);
			RoomJson roomJson = new RoomJson(roomJsonDataReq.jsonData);
		}
		else if (pb.cmdCode == ((uint)MULTIPLAY_SOCKET_PROTOCOL.RESPONSE_GAME_MESSAGE_TO_GUEST))
		{
			RoomJsonData_Ack roomJsonDataAck = (pb as RoomJsonData_Ack);
			RoomJson roomJson = new RoomJson(roomJsonDataAck.jsonData);

			if (roomJson.type == RoomJsonDataType.RoomJsonData_GameReady)
			{
				if(readyGameStart)
				{
					StartCoroutine(CachedGameSocketManager.CallGameEnterComplete());
				}
			}
			else if (roomJson.type == RoomJsonDataType.RoomJsonData_GameStart)
			{
				gameStart = true;
			}
			else if (roomJson.type == RoomJsonDataType.RoomJsonData_GameShootingMobUnit)
			{
				RoomJsonGameShootingMobUnit gameShootUnit = JsonHelper.DeserializeObjectWithCompression<RoomJsonGameShootingMobUnit>(roomJson.data);

				long targetMobUid = gameShootUnit.uid;
				// Waits in 0.5 s steps for WaitingState, where WaitingStateEnter picks the
				// attacking mob, then checks that mob against the host's uid. A mismatch closes
				// the socket and ends the game for this guest.
				while(true)
				{
					if ((GameState)CurrentState == GameState.WaitingState)
					{
						break;
					}
					yield return new WaitForSeconds(0.5f);
				}
				if (AttackUnit == null || AttackUnit.Uid != targetMobUid)
				{
					ChangeState(GameState.DisconnectedGuestState);
					CachedGameSocketManager.SocketClose();
				}
				else
				{
					List<RoomJsonGameUseMobActiveSkill> skillList = gameShootUnit.skill;
					// Copies at most four skill data lists, skipping null entries, then shoots in
					// the host's direction.
					for (int i = 0; skillList != null && i < 4 && i < skillList.Count; i++)
					{
						if (skillList[i] != null && skillList[i].exDataList != null)
						{
							AttackUnit.Mob.SetMobActiveSkillExDataList(i, skillList[i].exDataList);
						}
					}
					StartCoroutine(ShootMobUnit(AttackUnit, (Vector3)gameShootUnit.direction));
				}

			}
			else if (roomJson.type == RoomJsonDataType.RoomJsonData_GameEnterComplete)
			{
				long oid = System.Convert.ToInt64(roomJson.data);
				AddConnectedUser(oid);
			}
			else if (roomJson.type == RoomJsonDataType.RoomJsonData_GameReplay_ToHost)
			{
				// The host receives a guest's shot replay. If the host is still waiting for that
				// turn, it relays the replay to the other guests first and then replays the shot
				// locally.
				replay.Reset();
				replay = null;
				replay = JsonHelper.DeserializeObjectWithCompression<RoomJsonReplay>(roomJson.data);
				if ((GameState)CurrentState == GameState.WaitingState)
				{
					//Send to guest
					StartCoroutine(CachedGameSocketManager.CallGameReplayDataToGuest(replay));

					yield return null;

					//Replay start
					replayMode = true;
					uiGame.HidePopupPause();
					yield return null;
					ShootUnit(AttackUnit, (Vector3)replay.shootDirection);
					ChangeState(GameState.MoveState);
				}
			}
			else if (roomJson.type == RoomJsonDataType.RoomJsonData_GameReplay)
			{
				replay.Reset();
				replay = null;
				replay = JsonHelper.DeserializeObjectWithCompression<RoomJsonReplay>(roomJson.data);

				yield return null;
				uiGame.HidePopupPause();
				yield return null;
				// Guests replay only shots made by someone else, since the shooter has already
				// played the shot live.
				if ((GameState)CurrentState == GameState.WaitingState && replay.userOid != MyUserOid)
				{
					ShootUnit(AttackUnit, (Vector3)replay.shootDirection);
					replayMode = true;
					ChangeState(GameState.MoveState);
				}
			}
			else if (roomJson.type == RoomJsonDataType.RoomJsonData_GameAttackEndData)
			{
				RoomJsonAttackEndData jsonData = JsonHelper.DeserializeObjectWithCompression<RoomJsonAttackEndData>(roomJson.data);
				attackEndData = jsonData;
			}
			else if (roomJson.type == RoomJsonDataType.RoomJsonData_GameUnitToucheArrow)
			{
				RoomJsonUnitToucheArrowData jsonData = JsonHelper.DeserializeObjectWithCompression<RoomJsonUnitToucheArrowData>(roomJson.data);
				// Mirrors the remote player's drag on the local arrow while waiting. A report with
				// shoot set zeroes the waiting timer.
				if (AttackUnit && (GameState)CurrentState == GameState.WaitingState)
				{
					AttackUnit.AnimationControl.PlayPull();

					touchArrow.SetTarget(AttackUnit);
					if (jsonData.enable)
					{
						if (!touchArrow.IsReady)
						{
							touchArrow.Ready();
						}
						touchArrow.SetActiveArrow(true);
					}
					else
					{
						touchArrow.End();
						touchArrow.SetActiveArrow(false);
					}
					touchArrow.SetTouchArrowScale(1f);
					touchArrow.SetTouchArrowDirectionLerp((Vector3)jsonData.direction);

					if (jsonData.shoot && (GameState)CurrentState == GameState.WaitingState)
					{
						waitTimeInWatingState = 0;
					}
				}
			}
			else if (roomJson.type == RoomJsonDataType.RoomJsonData_GameUnitUltimate)
			{
				RoomJsonUnitUltimate jsonData = JsonHelper.DeserializeObjectWithCompression<RoomJsonUnitUltimate>(roomJson.data);

				// Ultimate toggles apply only when they name the unit this client expects to be
				// attacking.
				if ((GameState)CurrentState == GameState.WaitingState && jsonData.unitOid == AttackUnit.Uid)
				{
					if (jsonData.enable)
					{
						UltimateSkillOn(AttackUnit, false);
					}
					else
					{
						UltimateSkillOff(AttackUnit);
					}
				}
			}
			else if (roomJson.type == RoomJsonDataType.RoomJsonData_GameNetworkUserStatus)
			{
				// Stores the checkpoint code a guest reports; CheckGuest polls these codes.
				RoomJsonDataReady jsonData = JsonHelper.DeserializeObjectWithCompression<RoomJsonDataReady>(roomJson.data);
				NetworkUser user = GetNetworkUser(jsonData.userOid);
				if (user != null)
				{
					user.code = (NetworkUser.NetworkUserStatusCode)jsonData.code;
				}
			}
			else if (roomJson.type == RoomJsonDataType.RoomJsonData_GameCheckCompleteTurn)
			{
				// The host's end-of-phase snapshot. This client adopts the connection lists, user
				// positions and SP, mob positions, HP and patterns, item spawn data and pooled HP,
				// with each loop bounded by the shorter list. Setting acceptHost releases
				// WaitHost.
				RoomJsonCheckTurnData jsonData = JsonHelper.DeserializeObjectWithCompression<RoomJsonCheckTurnData>(roomJson.data);
				for (int i = 0; i < jsonData.connectedUserList.Count; i++)
				{
					AddConnectedUser(jsonData.connectedUserList[i].userOid);
				}
				for (int i = 0; i < jsonData.disconnectedUserList.Count; i++)
				{
					AddDisconnectedUser(jsonData.disconnectedUserList[i].userOid);
				}
				for (int i = 0; i < jsonData.userUnitList.Count && i < EntityManager.UserUnitList.Count && i < jsonData.sp.Count(); i++)
				{
					RoomJsonDataUserUnit dataUnit = jsonData.userUnitList[i];
					Unit unit = EntityManager.UserUnitList[i];
					unit.CenterPosition = (Vector3)dataUnit.p;
					unit.User.SP = jsonData.sp[i];
				}
				for (int i = 0; i < jsonData.mobList.Count && i < EntityManager.MobUnitList.Count; i++)
				{
					RoomJsonDataMobUnitEx dataMob = jsonData.mobList[i];
					Unit unit = EntityManager.MobUnitList[i];
					unit.CenterPosition = (Vector3)dataMob.p;
					unit.SetHP(dataMob.hp);
					unit.Mob.CurrentPaturnList = dataMob.currentPatternList;
				}
				GameItemSpawner spawner = GetComponent<GameItemSpawner>();
				if (spawner != null)
				{
					spawner.SpawnDatGameItem = jsonData.gameItemSpawnData;
				}

				Unit.UserHP = jsonData.hp;
				ComputeMultiUserTurn();
				acceptHost = true;
			}
			else if (roomJson.type == RoomJsonDataType.RoomJsonData_GameNoAction)
			{
				// Host side of a guest's idle timeout: the host broadcasts the skip and skips the
				// turn itself.
				RoomJsonDataSkip jsonData = JsonHelper.DeserializeObjectWithCompression<RoomJsonDataSkip>(roomJson.data);
				StartCoroutine(CachedGameSocketManager.CallGameSkipTurn(jsonData.userOid, jsonData.unitUid));
				ChangeState(GameState.SkipState);
			}
			else if (roomJson.type == RoomJsonDataType.RoomJsonData_GameSkipTurn)
			{
				RoomJsonDataSkip jsonData = JsonHelper.DeserializeObjectWithCompression<RoomJsonDataSkip>(roomJson.data);
				ChangeState(GameState.SkipState);
			}
			else if (roomJson.type == RoomJsonDataType.RoomJsonData_GameEnd)
			{
				RoomJsonDataGameEnd jsonData = JsonHelper.DeserializeObjectWithCompression<RoomJsonDataGameEnd>(roomJson.data);
				// Only a Fail result ends a guest's game from here; the other end types are
				// reached locally.
				if (IsGuest && jsonData.exitType == (int)GameExitType.Fail)
				{
					exitType = GameExitType.Fail;
					ChangeState(GameState.ExitState);
				}
			}
			else if (roomJson.type == RoomJsonDataType.RoomJsonData_GameRevive)
			{
				// A revive packet changes state only on guests, because the host chose the revive
				// locally.
				uiGame.HidePopupPause();
				yield return null;
				if (IsGuest)
				{
					ChangeState(GameState.ReviveState);
				}
			}
			else if (roomJson.type == RoomJsonDataType.RoomJsonData_EmojiMessage)
			{
				RoomJsonEmojiMessage data = JsonHelper.DeserializeObjectWithCompression<RoomJsonEmojiMessage>(roomJson.data);
				yield return null;
				uiGame.GetEmojiControl().ShowEmojiMessage(data.userOid, data.emojiId);
			}

		}
		else if (pb.cmdCode == ((uint)MULTIPLAY_SOCKET_PROTOCOL.RESPONSE_DESTROY_ROOM))
		{
			// Room destruction moves to DisconnectedGuestState unless the game is already exiting
			// or has been cleared.
			if ((GameState)CurrentState == GameState.ExitState)
			{
				yield break;
			}
			if (!IsGameClear())
			{
				ChangeState(GameState.DisconnectedGuestState);
			}
		}
		else if (pb.cmdCode == ((uint)MULTIPLAY_SOCKET_PROTOCOL.RESPONSE_EXIT_USER))
		{
			SocketCommon.RoomOut_Ack roomOut_Act = (SocketCommon.RoomOut_Ack)pb;
			if ((GameState)CurrentState == GameState.ExitState)
			{
				yield break;
			}
			AddDisconnectedUser(roomOut_Act.playeroid);
		}
	}

	/// <summary>
	/// Packet handler for battle mode. A logout, or this player's own room exit, ends in
	/// BattleDisconnectedFromServerState. The opponent leaving means a win by withdrawal, and the
	/// opponent's clear packet means this player lost. The other packets mirror the opponent's
	/// progress gauge, bombs and boss HP.
	/// </summary>
	IEnumerator ProcessPacketBattle(PacketBase pb)
	{
		yield return null;
		if (pb.cmdCode == ((uint)MULTIPLAY_SOCKET_PROTOCOL.RESPONSE_LOGOUT))
		{
			ChangeState(GameState.BattleDisconnectedFromServerState);
		}
		else if (pb.cmdCode == ((uint)MULTIPLAY_SOCKET_PROTOCOL.RESPONSE_DESTROY_ROOM))
		{
			if ((GameState)CurrentState == GameState.ExitState)
			{
				yield break;
			}
		}
		else if (pb.cmdCode == ((uint)MULTIPLAY_SOCKET_PROTOCOL.RESPONSE_EXIT_USER))
		{
			SocketCommon.RoomOut_Ack roomOut_Act = (SocketCommon.RoomOut_Ack)pb;
			if ((GameState)CurrentState == GameState.ExitState)
			{
				yield break;
			}
			AddDisconnectedUser(roomOut_Act.playeroid);
			if (roomOut_Act.playeroid != MyUserOid)
			{
				UIPopupBase.Clear();
				exitType = GameExitType.WinByWithdrawal;
				ChangeState(GameState.ExitState);
			}
			else
			{
				ChangeState(GameState.BattleDisconnectedFromServerState);
			}
		}
		else if (pb.cmdCode == ((uint)MULTIPLAY_SOCKET_PROTOCOL.RESPONSE_GAME_MESSAGE_TO_GUEST))
		{
			RoomJsonData_Ack roomJsonDataAck = (pb as RoomJsonData_Ack);
			RoomJson roomJson = new RoomJson(roomJsonDataAck.jsonData);

			if (roomJson.type == RoomJsonDataType.RoomJsonData_GameReady)
			{
				if (readyGameStart)
				{
					StartCoroutine(CachedGameSocketManager.CallGameEnterComplete());
				}
			}
			else if (roomJson.type == RoomJsonDataType.RoomJsonData_GameEnterComplete)
			{
				long oid = System.Convert.ToInt64(roomJson.data);
				AddConnectedUser(oid);
			}
			else if (roomJson.type == RoomJsonDataType.RoomJsonData_GameStart)
			{
				gameStart = true;
			}
			else if (roomJson.type == RoomJsonDataType.RoomJsonData_BattleIndicator)
			{
				RoomJsonBattleIndicator jsonData = JsonHelper.DeserializeObjectWithCompression<RoomJsonBattleIndicator>(roomJson.data);
				if(gameBattleController == null)
				{
					yield break;
				}
				GameBattleController.GameBattleData gameBattleData = gameBattleController.GetGameBattleData((int)GameBattleController.PlayerType.ANOTHER);
				gameBattleData.finalRound = jsonData.finalRound;
				gameBattleData.currentRound = jsonData.currentRound;
				gameBattleData.maxMobCount = jsonData.maxMobCount;
				gameBattleData.deadMobCount = jsonData.deadMobCount;
				gameBattleData.progress = jsonData.progress;
				UIBattleGuage anotherGauge = uiGame.GetBattleIndicator().GetAnotherBattleGauge();
				anotherGauge.SetFinalRound(gameBattleData.finalRound);
				anotherGauge.SetRound(gameBattleData.currentRound);
				anotherGauge.SetProgress(gameBattleData.progress);
				anotherGauge.UpdateUI();
			}
			else if (roomJson.type == RoomJsonDataType.RoomJsonData_BattleSendBomb)
			{
				gameBattleController.AddMyBomb();
			}
			else if (roomJson.type == RoomJsonDataType.RoomJsonData_BattleBombCount)
			{
				RoomJsonBattleIndicator jsonData = JsonHelper.DeserializeObjectWithCompression<RoomJsonBattleIndicator>(roomJson.data);
				if (gameBattleController == null)
				{
					yield break;
				}
				GameBattleController.GameBattleData gameBattleData = gameBattleController.GetGameBattleData((int)GameBattleController.PlayerType.ANOTHER);
				// A reported explosion clears the bomb counts; otherwise the opponent's count is
				// set to the reported number.
				if (jsonData.bombExplosion)
				{
					gameBattleController.ClearBombCount();
				}
				else
				{
					gameBattleController.SetAnotherUserBombCount(jsonData.bombCount);
				}
			}
			else if (roomJson.type == RoomJsonDataType.RoomJsonData_BattleEnterFinalRound)
			{
				RoomJsonBattleIndicator jsonData = JsonHelper.DeserializeObjectWithCompression<RoomJsonBattleIndicator>(roomJson.data);
				if (gameBattleController == null)
				{
					yield break;
				}
				gameBattleController.ShowBossHP(GameBattleController.PlayerType.ANOTHER, jsonData.bossHP);
			}
			else if (roomJson.type == RoomJsonDataType.RoomJsonData_BattleBossHP)
			{
				RoomJsonBattleIndicator jsonData = JsonHelper.DeserializeObjectWithCompression<RoomJsonBattleIndicator>(roomJson.data);
				if (gameBattleController == null)
				{
					yield break;
				}
				gameBattleController.SetBossHP(GameBattleController.PlayerType.ANOTHER, jsonData.bossHP);
			}
			else if (roomJson.type == RoomJsonDataType.RoomJsonData_BattleGameClear)
			{
				RoomJsonBattleGameClear jsonData = JsonHelper.DeserializeObjectWithCompression<RoomJsonBattleGameClear>(roomJson.data);
				GameBattleController.GameBattleData gameBattleData = gameBattleController.GetGameBattleData((int)GameBattleController.PlayerType.ANOTHER);
				gameBattleData.clear = true;
				gameBattleData.clearTime = jsonData.clearTime;
				UIPopupBase.Clear();
				exitType = GameExitType.Lose;
				ChangeState(GameState.ExitState);
			}
		}
	}
	#endregion Network Delegate
	#endregion FunctionOfNetwork

	#region CoroutineState
	#region IntroState
	/// <summary>
	/// Starts the loaders, UI setup and preloads, instantiates the aim arrow and skill area, and
	/// shows the stage name. InitializeData finishes synchronously, so the save data is in place
	/// before MakeUser reads it. Single play then waits 0.5 s. The host waits for guests and sends
	/// the start, while a guest waits for that start; a guest's wait can end in
	/// DisconnectedGuestState, after which the LoadRoundState request is ignored.
	/// </summary>
	[Beebyte.Obfuscator.SkipRename]
	IEnumerator IntroStateEnter()
	{
		StartCoroutine(InitializeData());
		StartCoroutine(LoadBG());
		StartCoroutine(MakeUser());
		StartCoroutine(uiGame.InitializeUIData());
		StartCoroutine(PreLoadCharacterPrefabs());
		StartCoroutine(PreLoadMobSkillFX());

		touchArrow = Instantiate(ResourceHelper.LoadGame("GameArrow")).GetComponent<GameTouchArrow>();
		gameSkillArea = Instantiate(ResourceHelper.LoadGame("SkillArea")).GetComponent<GameSkillArea>();

		uiGame.PreLoadUIPrefab();

		ExChapterData chapterData = CachedDataManager.GetChapterDataById(db.Setting.stageData.chapterId);
		uiGame.ShowUIAniStageName(db.Setting.stageData.Name, chapterData.Name, IsMultiPlay || IsMultiBattlePlay);

		yield return null;

		if (IsSinglePlay)
		{
			TutorialManager.SetEventMessage(TutorialEvent.GameSceneLoad);
			yield return new WaitForSeconds(0.5f);
		}
		else if (IsHost)
		{
			yield return StartCoroutine(WaitGuestEnter());
			System.GC.Collect();
			yield return new WaitForSeconds(0.1f);
		}
		else
		{
			yield return StartCoroutine(WaitGameStart());
			System.GC.Collect();
			yield return new WaitForSeconds(0.5f);
		}

		yield return StartCoroutine(uiGame.HideUIAniStageName());

		ChangeState(GameState.LoadRoundState);
	}
	#endregion IntroState

	#region LoadRoundState
	/// <summary>
	/// Builds and stages one round. Mobs and items from the previous round are cleared first. The
	/// round's position table is stored in db before MakeMobs, PlaceUsers and PlaceMobs read it.
	/// After the entrances it settles overlaps, shows the round number and cube effects, saves,
	/// clears the resume flag and moves to ReadyState.
	/// </summary>
	[Beebyte.Obfuscator.SkipRename]
	IEnumerator LoadRoundStateEnter()
	{
		EntityManager.ClearMobUnit();
		EntityManager.ClearGameItem();

		if (properties.loadFromSaveFile == false)
		{
			db.Record.currentTurnInRound = 0;
		}

		// The intro cut scene plays only on a fresh first round in single play.
		if (IsSinglePlay && IsFirstRound && properties.loadFromSaveFile == false)
		{
			ExportCutSceneTitle cutSceneTitle = CachedDataManager.GetCutSceneTitleData(CachedDataManager.SelectedStageId, ExportCutSceneTitle.SceneType.GameIntro);
			if (cutSceneTitle != null)
			{
				yield return StartCoroutine(uiGame.ShowUIPopupCutSceneDialog(cutSceneTitle, () =>
				{
					CachedSoundManager.StopAll();
				}));
			}
		}

		// Music restarts only at the first round or on a resume; later rounds keep the current
		// track.
		if (IsFirstRound || properties.loadFromSaveFile)
		{
			PlayBGM();
		}

		yield return new WaitForSeconds(0.4f);

		ChangeBattlefield();

		db.Record.currentExportPositionData = GetPositionData(db.Record.currentRound);

		yield return new WaitForSeconds(1.0f);

		// Between rounds the team regains half its missing pooled HP, rounded up: at 400 of 1000
		// it gains ceil(300) = 300 and ends at 700. This is skipped on a resume.
		StartCoroutine(RecoveryUserHP());

		uiGame.GetUIRound().SetCurrentRound(db.Record.currentRound);
		uiGame.GetUIRound().UpdateUI();

		StartCoroutine(MakeMobs());
		StartCoroutine(MakeGameItemsFromSave());
		StartCoroutine(MakeSkillObjectsFromSave());

		StartCoroutine(PlaceUsers());
		StartCoroutine(EnterUsers());

		StartCoroutine(PlaceMobs());
		uiGame.GetUIMobCount().SetMobCount(EntityManager.AliveMobCount);
		uiGame.GetUIMobCount().UpdateUI();

		if(IsMultiBattlePlay)
		{
			if(IsFirstRound)
			{
				gameBattleController.ShowArrowYou();
			}
			if (IsFinalRound && BossUnit != null)
			{
				gameBattleController.ShowBossHP(GameBattleController.PlayerType.ME, BossUnit.HPMax);
			}
			if (IsFirstRound == false)
			{
				int roundGap = gameBattleController.GetRoundGap();
				StartCoroutine(uiGame.ShowBattleStatus(roundGap >= 0));
			}
		}
		yield return new WaitForSeconds(0.2f);

		yield return StartCoroutine(EnterMobs());

		yield return new WaitForSeconds(0.2f);

		ShowFXUserAbilitySkill();

		yield return new WaitForSeconds(0.1f);
		ShowFXMobAbilitySkill();
		yield return new WaitForSeconds(0.2f);

		yield return StartCoroutine(ProcessPenetration());

		yield return StartCoroutine(uiGame.ShowUIAniRoundNumber());	

		yield return StartCoroutine(ApplyRoundCubeEffect());	

		ToSaveData();

		// From here on, later rounds are built from the stage tables rather than the save.
		properties.loadFromSaveFile = false;

		uiGame.GetUIMenuButton().isEnabled = true;

		// Play time starts counting once the first round is staged, and the loop is started only
		// once.
		if (coroutineCheckPlayTime == null)
		{
			coroutineCheckPlayTime = CheckPlayTime();
			StartCoroutine(coroutineCheckPlayTime);
		}

		ChangeState(GameState.ReadyState);
	}
	#endregion LoadRoundState

	#region ReadyState
	/// <summary>
	/// Prepares a turn. It readies units, decides whose turn it is, refreshes the battle gauge,
	/// clears skill-object contacts, and on user turns lets the authoritative side ready the item
	/// spawners. It then settles overlaps, saves, meets the other clients at the Ready checkpoint
	/// in cooperative play, resets reversed controls, switches to climax music at 30% boss HP or
	/// less, and picks the next state.
	/// </summary>
	[Beebyte.Obfuscator.SkipRename]
	IEnumerator ReadyStateEnter()
	{
		ReadyUnits();
		ComputeGameTurn();

		if(IsMultiBattlePlay)
		{
			UIBattleGuage myBattleGauge = uiGame.GetBattleIndicator().GetMyBattleGauge();
			myBattleGauge.SetFinalRound(db.Record.finalRound);
			myBattleGauge.SetRound(db.Record.currentRound);
			// Progress is dead mobs divided by all mobs of the round, so 3 of 8 gives 0.375. The
			// same values are sent to the opponent.
			myBattleGauge.SetProgress((float)EntityManager.GetDeadMobUnitCount() / (float)EntityManager.MobUnitList.Count);
			myBattleGauge.UpdateUI();
			StartCoroutine(CachedGameSocketManager.CallBattleIndicator(db.Record.finalRound, db.Record.currentRound, EntityManager.MobUnitList.Count, EntityManager.GetDeadMobUnitCount(), (float)EntityManager.GetDeadMobUnitCount() / (float)EntityManager.MobUnitList.Count));
		}

		List<SkillObject> skillObjectList = EntityManager.SkillObjectList;
		for (int i = skillObjectList.Count - 1; i >= 0; i--)
		{
			SkillObject so = skillObjectList[i];
			so.contactUnitList.Clear();
		}

		if (IsUserTurn)
		{
			// Single play, the cooperative host and both battle players drive their own spawners;
			// cooperative guests get item data from the host's snapshot.
			if (IsSinglePlay || (IsMultiPlay && IsHost || IsMultiBattlePlay))
			{
				for(int i = 0; i < spawnerList.Count; i++)
				{
					spawnerList[i].Ready();
				}
			}
		}
		yield return StartCoroutine(ProcessPenetration());

		ToSaveData();

		if (IsMultiPlay)
		{
			if (IsHost)
			{
				ComputeMultiUserTurn();
				// The host waits for guests only when someone besides itself is connected.
				if (ConnectedUserCount > 1)
				{
					yield return StartCoroutine(CheckGuest(NetworkUser.NetworkUserStatusCode.ReadyStatus));
				}
			}
			else
			{
				yield return StartCoroutine(WaitHost(NetworkUser.NetworkUserStatusCode.ReadyStatus));
			}
		}

		properties.reverseControll = false;
		uiGame.HideUIInk();

		if (IsFinalRound && BossUnit != null)
		{
			float percent = (float)BossUnit.HP / (float)BossUnit.HPMax;
			if (percent <= 0.3f)
			{
				if (!CachedSoundManager.IsPlaying(GetBGMNameClimaxBattle()))
				{
					CachedSoundManager.StopBGM();
					CachedSoundManager.PlayBGM(GetBGMNameClimaxBattle());
				}
				
			}
		}

		// In cooperative play, the client that owns NextUnit, the unit about to become active,
		// takes the turn and everyone else waits. Mob turns are run by the host while guests wait.
		if (IsUserTurn)
		{
			if (IsMultiPlay)
			{
				if (NextUnit.OwnerUserOid == MyUserOid)
				{
					ChangeState(GameState.UserTurnState);
				}
				else
				{
					ChangeState(GameState.WaitingState);
				}
			}
			else
			{
				ChangeState(GameState.UserTurnState);
			}
		}
		else if (IsMobTurn)
		{
			if (IsMultiPlay)
			{
				if (IsHost)
				{
					ChangeState(GameState.EnemyAttackState);
				}
				else
				{
					ChangeState(GameState.WaitingState);
				}
			}
			else
			{
				ChangeState(GameState.EnemyAttackState);
			}
		}
	}
	#endregion ReadyState

	#region UserTurnState
	/// <summary>
	/// Runs one local user turn. It advances the ring, plays the turn intros, spawns items and
	/// applies round and turn-start buffs, then loops every frame on touch input until a shot is
	/// fired or the turn is skipped. Dragging back from the touch point aims in the opposite
	/// direction. A pull of at least 0.5 units arms the shot and releasing fires it; a shorter pull
	/// cancels on release.
	/// </summary>
	[Beebyte.Obfuscator.SkipRename]
	IEnumerator UserTurnStateEnter()
	{
		UIGame.IsTouchUI = true;
		db.Network.skipMyTurn = false;
		db.Network.checkMyTurnElapsedTime = false;
		db.Record.myTurnElapsedTime = 0.0f;

		replay.Reset();
		replay.userOid = MyUserOid;

		ChangeActiveUnit();

		uiGame.GetUIUserUnit().UIActiveUserStatusFlameGlow(ActiveUnit);

		if (IsFinalRound && BossUnit != null)
		{
			float percent = (float)BossUnit.HP / (float)BossUnit.HPMax;
			if (!properties.playedClimaxUI && percent <= 0.3f)
			{
				properties.playedClimaxUI = true;
				yield return StartCoroutine(uiGame.ShowCritialPointExceed());
			}
		}

		yield return StartCoroutine(uiGame.ShowUIAniNextTurnUserAndMyTurn());

		if(IsMultiBattlePlay && IsUserTurn)
		{
			yield return StartCoroutine(gameBattleController.ProcessItem());
		}

		ShowUserTurnMark(ActiveUnit);
		
		for (int i = 0; i < spawnerList.Count; i++)
		{
			spawnerList[i].Spawn();
		}

		AttackUnit.Sound.PlaySound(UnitSound.UnitSoundEffectType.Ready);

		List<Unit> activeUnitList = EntityManager.ActiveUnitList;
		for (int i = 0; i < activeUnitList.Count; i++)
		{
			// Round-start buffs are checked for every active unit, but only on the first turn of a
			// round.
			if (db.Record.currentTurnInRound == 0)
			{
				activeUnitList[i].CheckBuffStateRound();
			}
		}

		yield return new WaitForSeconds(0.1f);

		ActiveUnit.CheckBuffStateMyTurnEnter();

		yield return new WaitForSeconds(0.3f);

		bool movedTouch = false;
		float movedTouchDistance = 0.1f;
		bool slingshotReady = false;
		bool slingshotCancel = true;
		float toucheCancleRadiusSqr = 0.25f;
		Vector3 beginTouchPosition = Vector3.zero;
		Vector3 endTouchPosition = Vector3.zero;
		float waitTime = 0.1f;

		db.Network.checkMyTurnElapsedTime = true;
		db.Record.myTurnElapsedTime = 0.0f;

		uiGame.GetUIUserUnit().ShowUILabelCount();

		while (true)
		{
			//------ 사용자가 잠시동안 움직이지 않으면 턴을 넘김 ------
			if (db.Network.skipMyTurn)
			{
				// The host skips its own turn directly. A guest only asks the host and ends this
				// coroutine, staying in UserTurnState until the host's skip arrives.
				if (IsHost)
				{
					StartCoroutine(CachedGameSocketManager.CallGameSkipTurn(MyUserOid, AttackUnit.Uid));
					ChangeState(GameState.SkipState);
				}
				else
				{
					StartCoroutine(CachedGameSocketManager.CallGameNoAction(AttackUnit.Uid));
				}
				yield break;
			}

			bool inputDown = Input.GetMouseButtonDown(0);
			Vector3 inputPosition = CachedMainCamera.ScreenToWorldPoint(Input.mousePosition);

			//------ 마우스 인풋이 되었을 때 활성화됨. ------
			if (inputDown && inputPosition.y >= -3f)
			{
				// The touch must also fall horizontally inside the camera's pixel rect, start at
				// world y of -3 or above, and not be over UI.
				if (Input.mousePosition.x >= CachedMainCamera.pixelRect.xMin && Input.mousePosition.x <= CachedMainCamera.pixelRect.xMax)
				{
					if (!UICamera.isOverUI)
					{
						gameBackground.SetAnimationFenceAttack(true);
						slingshotReady = true;
						slingshotCancel = true;
						movedTouch = false;
						beginTouchPosition = GetMousePosition();
						touchArrow.SetTarget(AttackUnit);
						touchArrow.Ready();
						AttackUnit.AnimationControl.PlayPull();

						CachedSoundManager.PlayEFT(FGSoundDefine.EFFECT_SLINGSHOT_READY);
						if (IsMultiPlay)
						{
							StartCoroutine(CachedGameSocketManager.CallGameUnitTouchArrowData(Vector3.zero));
						}

						for (int i = 0; i < EntityManager.ActiveUnitList.Count; i++)
						{
							Unit unit = EntityManager.ActiveUnitList[i];
							unit.FXControl.SetActiveFXBarrier(true);
							if (unit.IsUser)
							{
								unit.User.GetUIGameUserStatus().SetActiveUISpriteIconActiveSkill(true);
								unit.SetActiveFXAreaPosition(false);
							}

							if (unit.IsMob)
							{
								unit.Mob.SetActiveUIIconIgnoreKnockback(true);
								unit.Mob.SetActiveUIIconSeige(true);
								if (unit.Mob.IsBoss)
								{
									unit.FXControl.ShowFX(UnitFXControl.UnitFXType.FX_TARGET_BOSS);
									unit.FXControl.SetActiveBackattackIcon(true);
								}
							}
						}
					}
				}
			}

			if (slingshotReady && Input.GetMouseButton(0))
			{
				endTouchPosition = GetMousePosition();
				// A touch must move more than 0.1 units before it starts aiming, so a tap alone
				// does not turn the unit.
				if (Vector3.Distance(beginTouchPosition, endTouchPosition) > movedTouchDistance)
				{
					movedTouch = true;
				}

				if (movedTouch)
				{
					Vector3 direction = beginTouchPosition - endTouchPosition;
					if (properties.reverseControll)
					{
						direction = new Vector3(-direction.x, -direction.y, direction.z);
					}
					AttackUnit.Direction = direction;
					AttackUnit.LookAtDirection = direction;

					// 0.25 is the squared length, so the pull must be at least 0.5 units long to
					// arm the shot.
					if (direction.sqrMagnitude >= toucheCancleRadiusSqr)
					{
						slingshotCancel = false;
						touchArrow.SetActiveArrow(true);

						ActiveTimingShot(true);
						CameraExtension.ZoomCamera(new Vector3 (0, 0, 0), 0.93f, 0.3f, 0.3f, Holoville.HOTween.EaseType.EaseOutQuad, Holoville.HOTween.EaseType.EaseOutQuad);
					}
					else
					{
						slingshotCancel = true;
						touchArrow.SetActiveArrow(false);

						ActiveTimingShot(false);
					}
				}
			}

			if (Input.GetMouseButtonUp(0))
			{
				for (int i = 0; i < EntityManager.ActiveUnitList.Count; i++)
				{
					Unit unit = EntityManager.ActiveUnitList[i];
					unit.FXControl.SetActiveFXBarrier(false);
					if(unit.IsUser)
					{
						unit.User.GetUIGameUserStatus().SetActiveUISpriteIconActiveSkill(false);
						unit.SetActiveFXAreaPosition(true);
					}

					if (unit.IsMob)
					{
						unit.Mob.SetActiveUIIconIgnoreKnockback(false);
						unit.Mob.SetActiveUIIconSeige(false);
						if (unit.Mob.IsBoss)
						{
							unit.FXControl.RemoveFX(UnitFXControl.UnitFXType.FX_TARGET_BOSS);
							unit.FXControl.SetActiveBackattackIcon(false);
						}
					}
				}

				gameBackground.SetAnimationFenceAttack(false);

				endTouchPosition = GetMousePosition();
				if (slingshotReady)
				{
					CameraExtension.ZoomCamera(Vector3.zero, 1.0f, 0.3f, 0.3f, Holoville.HOTween.EaseType.EaseOutQuad, Holoville.HOTween.EaseType.EaseOutQuad);
					slingshotReady = false;
					touchArrow.End();
					// Releasing without an armed pull cancels: the unit returns to idle, the turn
					// mark comes back and the turn continues.
					if (slingshotCancel)
					{
						AttackUnit.AnimationControl.PlayIdle();
						ShowUserTurnMark(ActiveUnit);
						if (IsMultiPlay)
						{
							StartCoroutine(CachedGameSocketManager.CallGameUnitTouchArrowData(Vector3.zero, false, false));
						}
					}
					else
					{
						//------ 유저가 슬링샷을 발사하는 순간! ------
						Vector3 direction = beginTouchPosition - endTouchPosition;
						if (properties.reverseControll)
						{
							direction = new Vector3(-direction.x, -direction.y, direction.z);
						}
						touchArrow.SetTouchArrowDirection(direction);
						touchArrow.SetTouchArrowScale(direction.magnitude);
						ShootUnit(AttackUnit,direction);
						// In cooperative play the final direction is broadcast and also kept in
						// the replay, so the other clients shoot the same vector.
						if (IsMultiPlay)
						{
							StartCoroutine(CachedGameSocketManager.CallGameUnitTouchArrowData(direction, true, true));
							replay.shootDirection = new Vector2Serialize(direction);
						}

						ApplyTimingValue();
						StartCoroutine(ActiveTimingShotWithDelay(GameSettings.Get().timingShotSettings.removeUIDelay, false));

						ChangeState(GameState.MoveState);
						break;
					}
				}
			}

			if (slingshotReady)
			{
				Vector3 mousePosition = GetMousePosition();
				Vector3 direction = beginTouchPosition - mousePosition;
				if (properties.reverseControll)
				{
					direction = new Vector3(-direction.x, -direction.y, direction.z);
				}
				touchArrow.SetTouchArrowDirection(direction);
				touchArrow.SetTouchArrowScale(direction.magnitude);

				if (IsMultiPlay)
				{
					// While aiming, arrow updates go out at most once a second, the first one
					// after 0.1 s.
					if (waitTime < 0)
					{
						waitTime = 1f;
						StartCoroutine(CachedGameSocketManager.CallGameUnitTouchArrowData(direction));
					}
					else
					{
						waitTime -= Time.deltaTime;
					}
				}
			}
			yield return null;
		}
		yield return null;
	}

	/// <summary>
	/// Twenty-second turn limit in cooperative play, measured in unscaled time and active only when
	/// another player is connected. The owner's label shows whole seconds left; for example, 12.3 s
	/// elapsed shows ceil(7.7) = 8. At 20 s skipMyTurn is set, and the turn loop acts on it.
	/// </summary>
	[Beebyte.Obfuscator.SkipRename]
	IEnumerator UserTurnStateUpdateCoroutine()
	{
		if (IsMultiPlay && ConnectedUserCount > 1)
		{
			if(db.Network.checkMyTurnElapsedTime)
			{
				db.Record.myTurnElapsedTime += Time.unscaledDeltaTime;
				UIUserStatus pinfo;
				if (ActiveUnit.OwnerUserOid == MyUserOid && uiGame.GetUIUserUnit().GetUIUserStatus(ActiveUnit, out pinfo))
				{
					pinfo.SetLabelCountValue(Mathf.CeilToInt(20f - db.Record.myTurnElapsedTime));
				}
				if (db.Record.myTurnElapsedTime >= 20f)
				{
					db.Network.skipMyTurn = true;
					uiGame.GetUIUserUnit().HideUILabelCount();
				}
			}
		}
		yield break;
	}

	/// <summary>
	/// Undoes all aiming UI however the turn ended, including a skip that never reached the release
	/// handling.
	/// </summary>
	[Beebyte.Obfuscator.SkipRename]
	IEnumerator UserTurnStateExit()
	{
		UIGame.IsTouchUI = false;
		gameBackground.SetAnimationFenceAttack(false);
		UltimateSkillOff(AttackUnit);
		uiGame.GetUIUserUnit().HideUILabelCount();
		touchArrow.End();
		for (int i = 0; i < EntityManager.ActiveUnitList.Count; i++)
		{
			Unit unit = EntityManager.ActiveUnitList[i];
			unit.FXControl.SetActiveFXBarrier(false);
			if (unit.IsUser)
			{
				unit.User.GetUIGameUserStatus().SetActiveUISpriteIconActiveSkill(false);
				unit.SetActiveFXAreaPosition(true);
			}

			if (unit.IsMob)
			{
				unit.Mob.SetActiveUIIconIgnoreKnockback(false);
				unit.Mob.SetActiveUIIconSeige(false);
				if (unit.Mob.IsBoss)
				{
					unit.FXControl.RemoveFX(UnitFXControl.UnitFXType.FX_TARGET_BOSS);
					unit.FXControl.SetActiveBackattackIcon(false);
				}
			}
		}
		CameraExtension.ZoomCamera(Vector3.zero, 1.0f, 0.3f, 0.3f, Holoville.HOTween.EaseType.EaseOutQuad, Holoville.HOTween.EaseType.EaseOutQuad);
		ActiveTimingShot(false);
		yield return null;
	}
	#endregion UserTurnState

	#region EnemyAttackState
	/// <summary>
	/// Picks the first alive, attack-enabled mob in MobUnitList order as the attacker, lets its
	/// pattern choose a direction, and shoots. Cooperative hosts refresh the mob's skill data and
	/// send it with the direction before shooting, so guests in WaitingState reproduce the same
	/// shot. Cooperative guests are sent to WaitingState by ReadyStateEnter instead of entering
	/// this state.
	/// </summary>
	[Beebyte.Obfuscator.SkipRename]
	IEnumerator EnemyAttackStateEnter()
	{
		if (IsFinalRound && BossUnit != null)
		{
			float percent = (float)BossUnit.HP / (float)BossUnit.HPMax;
			if (!properties.playedClimaxUI && percent <= 0.3f)
			{
				properties.playedClimaxUI = true;
				yield return StartCoroutine(uiGame.ShowCritialPointExceed());
			}
		}

		// The enemy-turn banner appears only when the previous turn was not also a mob's.
		if (db.PreviousTurnType != GameTurnType.Mob)
		{
			yield return StartCoroutine(uiGame.PlayUIAnimation(UIGame.UIAnimationType.NextTurnEnemy, true));
		}

		List<Unit> mobUnitList = EntityManager.MobUnitList;
		for (int i = 0; i < mobUnitList.Count; i++)
		{
			Unit unit = mobUnitList[i];
			if (unit.IsAlive && unit.IsMob && unit.Mob.enableAttack)
			{
				AttackUnit = unit;
				break;
			}
		}
		AttackUnit.Attacker = true;
		AttackUnit.feedbackData.Reset();

		yield return null;

		Vector3 direction;
		AttackUnit.Mob.Act(EntityManager.ActiveUnitList, out direction);

		if (IsMultiPlay)
		{
			if (IsHost)
			{
				AttackUnit.Mob.RenewMobActiveSkillData();

				StartCoroutine(CachedGameSocketManager.CallGameShootingMobUnit(AttackUnit, direction));
			}
		}
		else
		{
			AttackUnit.Mob.RenewMobActiveSkillData();
		}
		yield return StartCoroutine(ShootMobUnit(AttackUnit, direction));
	}
	#endregion EnemyAttackState

	#region MoveState
	/// <summary>
	/// Runs one shot until everything stops. The first step lines up the replay state at tick 0.
	/// Each frame then waits out any hit-stop (up to 0.15 s), fires pending mob skills, handles a
	/// tap as an ultimate or active skill, and checks whether the attack has ended. The state moves
	/// to KillUnitState 0.5 s after the attack ends.
	/// </summary>
	[Beebyte.Obfuscator.SkipRename]
	IEnumerator MoveStateEnter()
	{
		tick = 0;
		sendReplay = false;
		touchArrow.End();
		if (AttackUnit.IsUser)
		{
			AttackUnit.AnimationControl.PlayRun();
		}
		else
		{
			if (AttackUnit.Mob.CurrentMobPattern == MobPattern.SlingShot)
			{
				AttackUnit.AnimationControl.PlayRun();
			}
		}
		properties.stiffenAction = false;

		bool useSkill = false;
		float delayTime = 0.15f;
		float currentTime = 0f;

		//[Replay] First frame replay setting
		if (IsMultiPlay)
		{
			// For a user shot, the live shooter records the tick-0 snapshot of all units. A
			// replaying client instead applies the first snapshot if its tick is 0, so both sides
			// start from the same positions.
			if (!replayMode)
			{
				if (tick == 0)
				{
					if(AttackUnit.IsUser)
					{
						RoomJsonReplayTickData data = new RoomJsonReplayTickData();
						data.tick = 0;
						data.RecordUserUnitList(EntityManager.UserUnitList);
						data.RecordMobUnitList(EntityManager.MobUnitList);
						replay.replayTickDataList.Add(data);
					}
				}
			}
			else
			{
				if (replay.replayTickDataList.Count > 0)
				{
					RoomJsonReplayTickData redata = replay.replayTickDataList[0];
					if (redata.tick == 0)
					{
						for (int i = 0; i < 4 && i < redata.userUnitList.Count && i < EntityManager.UserUnitList.Count; i++)
						{
							RoomJsonDataUserUnit unitData = redata.userUnitList[i];
							Unit unit = EntityManager.UserUnitList[i];
							unit.CenterPosition = (Vector3)unitData.p;
							unit.Direction = (Vector3)unitData.d;
							unit.CurrentMoveSpeed = unitData.speed;
							unit.currentMoveDistance = unitData.dist;
						}
						for (int i = 0; i < redata.mobUnitList.Count && i < EntityManager.MobUnitList.Count; i++)
						{
							RoomJsonDataMobUnit unitData = redata.mobUnitList[i];
							Unit unit = EntityManager.MobUnitList[i];
							unit.CenterPosition = (Vector3)unitData.p;
							unit.Direction = (Vector3)unitData.d;
							unit.CurrentMoveSpeed = unitData.speed;
							unit.currentMoveDistance = unitData.dist;
							unit.SetHP(unitData.hp);
						}
						replay.replayTickDataList.RemoveAt(0);
					}
				}
			}
		}
		while (true)
		{
			updateMove = false;

			// Hit-stop: the pause lasts while stiffenAction is set, for up to delayTime. A tap
			// made during the pause is kept in useSkill and acted on afterwards.
			while (properties.stiffenAction && currentTime <= delayTime)
			{
				if (!useSkill)
				{
					if (UICamera.isOverUI == false)
					{
						useSkill = Input.GetMouseButtonDown(0);
					}
				}
				currentTime += Time.deltaTime;
				yield return null;
			}

			properties.stiffenAction = false;
			currentTime = 0f;

			// Mob skills fire at most once per shot: the enable flag is cleared before each skill
			// runs, and its tick is stored in the replay.
			if (AttackUnit.IsMob)
			{
				if(AttackUnit.Mob.EnableMobActiveSkill)
				{
					if (AttackUnit.Mob.IsActiveSkillPattern)
					{
						AttackUnit.Mob.EnableMobActiveSkill = false;
						replay.ultimateSkillTick = tick;
						yield return StartCoroutine(UseMobActiveSkill(AttackUnit));
					}
				}
				if(AttackUnit.Mob.EnableMobUltimateSkill)
				{
					// A mob's ultimate fires for the ultimate-stand pattern, or once the mob has
					// hit something during this shot.
					if (AttackUnit.Mob.CurrentMobPattern == MobPattern.UltimateStand ||
						AttackUnit.feedbackData.AccumulatedHitCount > 0)
					{
						AttackUnit.Mob.EnableMobUltimateSkill = false;
						replay.ultimateSkillTick = tick;
						yield return StartCoroutine(UseUltimateSkill());
					}
				}
			}

			if (UICamera.isOverUI == false)
			{
				if (AttackUnit.IsUltimateSkillOn)
				{
					// A tap while the user's ultimate is ready sends the replay early, covering
					// the shot up to this tick, and marks it as sent before the ultimate plays.
					if (useSkill || Input.GetMouseButtonDown(0))
					{
						if (AttackUnit.IsUser)
						{
							replay.ultimateSkillTick = tick;
							sendReplay = true;
							if (IsMultiPlay)
							{
								if (IsHost)
								{
									StartCoroutine(CachedGameSocketManager.CallGameReplayDataToGuest(replay));
								}
								else
								{
									StartCoroutine(CachedGameSocketManager.CallGameReplayDataToHost(replay));
								}
							}
							yield return StartCoroutine(UseUltimateSkill());
						}
					}
				}
			}
			// Replaying clients do not read local taps for active skills; remote skills come from
			// the replay ticks.
			if (!replayMode)
			{
				if (UICamera.isOverUI == false)
				{
					if (useSkill || Input.GetMouseButtonDown(0))
					{
						StartCoroutine(UseUserActiveSkill(AttackUnit));
					}
				}
			}

			updateMove = true;

			// CheckEndAttack requires every skill to have finished, no living unit to be moving,
			// and the attacker's attack count to be zero. Units with auto active skill fire it
			// before the state ends.
			if (CheckEndAttack())
			{
				if (replayMode == false && attackUnit.IsUser)
				{
					if (attackUnit.User.AutoActiveSkill)
					{
						StartCoroutine(UseUserActiveSkill(attackUnit));
					}
				}
				yield return new WaitForSeconds(0.5f);
				ChangeState(GameState.KillUnitState);
				break;
			}

			if (properties.stiffenAction)
			{
				currentTime = 0;
			}

			yield return null;
		}
	}

	/// <summary>
	/// One fixed physics step of a shot; it is skipped entirely during hit-stop. Unless an ultimate
	/// is playing, it checks skill hits, updates skill objects, moves units, finds and resolves
	/// unit collisions, reflects units off walls, moves movable skill objects and applies item
	/// pickups. Replaying clients then overwrite units with this tick's snapshot and fire the
	/// remote user's skills at their recorded ticks.
	/// </summary>
	[Beebyte.Obfuscator.SkipRename]
	IEnumerator MoveStateFixedUpdateCoroutine()
	{
		List<Unit> activeUnitList = EntityManager.ActiveUnitList;
		List<Unit> userUnitList = EntityManager.UserUnitList;
		List<SkillObject> skillObjectList = EntityManager.SkillObjectList;

		if (properties.stiffenAction)
		{
			yield break;
		}
		tick++;
		if (updateMove && !ultimateSkillMode)
		{
			properties.stiffenAction = SkillManager.CheckForCollisionUltimateSkill(activeUnitList);
			properties.stiffenAction = SkillManager.CheckForCollisionActiveSkill(activeUnitList);
			properties.stiffenAction = SkillManager.CheckForCollisionMobActiveSkill(activeUnitList);
			properties.stiffenAction = SkillManager.CheckForCollisionMobUltimateSkill(activeUnitList);
			CheckSkillObjectCollision();
			KillSkillObject();
			for (int i = 0; i < activeUnitList.Count; i++)
			{
				Unit unit = activeUnitList[i];
				unit.collisionWall = false;
				unit.UpdateUnit();
			}

			CheckForCollision();
			ResolveCollisions();

			for (int i = 0; i < activeUnitList.Count; i++)
			{
				Unit unit = activeUnitList[i];
				CheckForCollisionWall(unit);
			}

			for (int i = 0; i < skillObjectList.Count; i++)
			{
				SkillObject so = skillObjectList[i];
				IMovableSkillObject movableSkillObject = so as IMovableSkillObject;
				if (movableSkillObject != null)
				{
					movableSkillObject.UpdateMove(Time.fixedDeltaTime);
				}
			}

			List<GameItemObject> gameItemList = EntityManager.GameItemList;
			// Items are walked backwards because used items are removed during the loop, and an
			// item stops colliding once one unit has used it.
			for (int i = gameItemList.Count - 1; i >= 0; i--)
			{
				GameItemObject item = gameItemList[i];
				for (int j = 0; j < userUnitList.Count; j++)
				{
					Unit unit = userUnitList[j];
					if (item.Used == false)
					{
						if (unit.IsAlive)
						{
							float distance = Vector3.Distance(item.transform.position, unit.CenterPosition);
							if (distance <= (item.Radius + unit.Radius))
							{
								item.OnUnitCollision(unit);
							}
						}
					}
				}
				if (item.Used == true)
				{
					EntityManager.RemoveItem(item);
					item.Kill();
				}
			}
		}

		if (IsMultiPlay)
		{
			if (replayMode)
			{
				if (replay.replayTickDataList.Count > 0)
				{
					RoomJsonReplayTickData redata = replay.replayTickDataList[0];
					// Snapshots must arrive in tick order: only the front snapshot is checked, and
					// it is applied when its tick equals the current step.
					if (redata.tick == tick)
					{
						for (int i = 0; i < 4 && i < redata.userUnitList.Count && i < EntityManager.UserUnitList.Count; i++)
						{
							RoomJsonDataUserUnit unitData = redata.userUnitList[i];
							Unit unit = EntityManager.UserUnitList[i];
							unit.CenterPosition = (Vector3)unitData.p;
							unit.Direction = (Vector3)unitData.d;
							unit.CurrentMoveSpeed = unitData.speed;
							unit.currentMoveDistance = unitData.dist;
						}
						for (int i = 0; i < redata.mobUnitList.Count && i < EntityManager.MobUnitList.Count; i++)
						{
							RoomJsonDataMobUnit unitData = redata.mobUnitList[i];
							Unit unit = EntityManager.MobUnitList[i];
							unit.CenterPosition = (Vector3)unitData.p;
							unit.Direction = (Vector3)unitData.d;
							unit.CurrentMoveSpeed = unitData.speed;
							unit.currentMoveDistance = unitData.dist;
							unit.SetHP(unitData.hp);
						}
						replay.replayTickDataList.Remove(redata);
					}
				}
				if (IsUserTurn)
				{
					if (IsMultiPlay && ActiveUnit.OwnerUserOid != MyUserOid)
					{
						if (replay.activeSkillTick == tick)
						{
							AttackUnit.CurrentMoveSpeed = 0f;
							AttackUnit.currentMoveDistance = 0f;
							AttackUnit.User.UseActiveSkill();
							ClearUnitCollisionList(AttackUnit);
						}
						if (replay.ultimateSkillTick == tick)
						{
							StartCoroutine(UseUltimateSkill());
						}
					}
				}
			}
		}
		yield break;
	}

	/// <summary>
	/// Wraps up a shot one frame after MoveState ends. It zeroes SP spent on an ultimate, clears
	/// the attack type, applies turn-end buffs, awards SP for multi-kills and combos, and settles
	/// the replay. In cooperative play the replaying side applies the final snapshot and results,
	/// while the shooter records the end state and sends the replay unless the ultimate already
	/// sent it.
	/// </summary>
	[Beebyte.Obfuscator.SkipRename]
	IEnumerator MoveStateExit()
	{
		yield return null;

		if (AttackUnit.IsUser)
		{
			if (AttackUnit.IsUltimateSkillOn)
			{
				AttackUnit.User.SP = 0;
			}
		}

		AttackUnit.ResetAttackType();

		if (IsUserTurn)
		{
			List<Unit> activeUnitList = EntityManager.ActiveUnitList;
			for (int i = 0; i < activeUnitList.Count; ++i)
			{
				activeUnitList[i].CheckBuffState();
				activeUnitList[i].CheckTurnBuff();
				EntityManager.RemoveDamageLineObject();
			}
		}

		int killCount = AttackUnit.feedbackData.KillCount;
		// Multi-kill bonuses: 2 to 5 kills in one shot give every living team member the matching
		// SP setting; any other count gives nothing.
		if (killCount == 2)
		{
			StartCoroutine(UserTeamSpUp(GameSettings.Get().skillPointSettings.MultiKill_2));
		}
		else if (killCount == 3)
		{
			StartCoroutine(UserTeamSpUp(GameSettings.Get().skillPointSettings.MultiKill_3));
		}
		else if (killCount == 4)
		{
			StartCoroutine(UserTeamSpUp(GameSettings.Get().skillPointSettings.MultiKill_4));
		}
		else if (killCount == 5)
		{
			StartCoroutine(UserTeamSpUp(GameSettings.Get().skillPointSettings.MultiKill_5));
		}

		if (AttackUnit.IsUser && IsUserTurn)
		{
			// Combo SP is the hit count times ComboBonus, truncated, so 7 hits × 1.5 gives 10.
			int comboSp = (int)(AttackUnit.feedbackData.AccumulatedHitCount * GameSettings.Get().skillPointSettings.ComboBonus);
			AttackUnit.User.SP += comboSp;
		}

		if (IsUserTurn)
		{
			ActiveUnit.CheckBuffStateMyTurnExit();
		}


		if (IsMultiPlay && IsUserTurn)
		{
			if (replayMode)
			{
				if (replay.replayTickDataList.Count > 0)
				{
					RoomJsonReplayTickData redata = replay.replayTickDataList.Find((RoomJsonReplayTickData r) =>
					{
						return r.tick == -1;
					});
					if (redata != null && redata.tick == -1)
					{
						for (int i = 0; i < 4 && i < redata.userUnitList.Count && i < EntityManager.UserUnitList.Count; i++)
						{
							RoomJsonDataUserUnit unitData = redata.userUnitList[i];
							Unit unit = EntityManager.UserUnitList[i];
							unit.CenterPosition = (Vector3)unitData.p;
							unit.Direction = (Vector3)unitData.d;
							unit.CurrentMoveSpeed = unitData.speed;
							unit.currentMoveDistance = unitData.dist;
						}
						for (int i = 0; i < redata.mobUnitList.Count && i < EntityManager.MobUnitList.Count; i++)
						{
							RoomJsonDataMobUnit unitData = redata.mobUnitList[i];
							Unit unit = EntityManager.MobUnitList[i];
							unit.CenterPosition = (Vector3)unitData.p;
							unit.Direction = (Vector3)unitData.d;
							unit.CurrentMoveSpeed = unitData.speed;
							unit.currentMoveDistance = unitData.dist;
							unit.SetHP(unitData.hp);
						}
						replay.replayTickDataList.Remove(redata);
					}
				}
				// When ultimateSkillTick is -1, the pooled HP, up to four SP values and the
				// attacker's hit and damage totals are taken from the shooter's record.
				if(replay.ultimateSkillTick == -1)
				{
					Unit.UserHP = replay.hp;
					for (int i = 0; replay.sp != null && i < 4 && i < replay.sp.Count() && i < EntityManager.UserUnitList.Count; i++)
					{
						EntityManager.UserUnitList[i].User.SP = replay.sp[i];
					}
					AttackUnit.feedbackData.AccumulatedHitCount = replay.hitCount;
					AttackUnit.feedbackData.AccumulatedSlingShotHitCount = replay.slingShotHitCount;
					AttackUnit.feedbackData.AccumulatedDamage = replay.totalDamage;
					AttackUnit.feedbackData.LuckPointDamage = replay.luckDamage;
				}
			}
			else
			{
				if (sendReplay == false)
				{
					RoomJsonReplayTickData replayData = new RoomJsonReplayTickData();
					replayData.tick = -1;
					replayData.RecordUserUnitList(EntityManager.UserUnitList);
					replayData.RecordMobUnitList(EntityManager.MobUnitList);
					replay.replayTickDataList.Add(replayData);
					StartCoroutine(replay.Record(EntityManager.UserUnitList, AttackUnit));
				}
			}
			if (sendReplay == false)
			{
				if (IsHost)
				{
					if (ActiveUnit.OwnerUserOid == MyUserOid)
					{
						StartCoroutine(CachedGameSocketManager.CallGameReplayDataToGuest(replay));
					}
				}
				else
				{
					if (ActiveUnit.OwnerUserOid == MyUserOid)
					{
						StartCoroutine(CachedGameSocketManager.CallGameReplayDataToHost(replay));
					}
				}
			}
			replay.Reset();
		}

		// A guest that has just shot also sends its end-of-attack snapshot, which the host waits
		// for in KillUnitStateEnter.
		if (IsMultiPlay && IsGuest && IsUserTurn && ActiveUnit.OwnerUserOid == MyUserOid)
		{
			RoomJsonAttackEndData attackEndData = new RoomJsonAttackEndData();
			StartCoroutine(attackEndData.Record(EntityManager.UserUnitList, EntityManager.MobUnitList, AttackUnit));
			StartCoroutine(CachedGameSocketManager.CallGameAttackEndData(attackEndData));
			yield return null;
		}

		int currentMobUnitCount = EntityManager.GetActiveMobUnitCount();
		StartCoroutine(uiGame.ShowFeedbackMultiKill(killCount, db.Record.currentTurnInRound, currentMobUnitCount));
		StartCoroutine(uiGame.GetUIUserUnit().UIUpdateSP());

		for (int i = 0; i < EntityManager.ActiveUnitList.Count; i++)
		{
			EntityManager.ActiveUnitList[i].ContactList.Clear();
		}

		replayMode = false;
	}
	#endregion MoveState

	#region KillUnitState
	/// <summary>
	/// Resolves deaths after a shot. In cooperative play the host first adopts a guest shooter's
	/// end snapshot (waiting up to 10 s), and the clients meet at the Kill checkpoint. It then
	/// shows the damage total and kills units: every alive mob if the round has ended, otherwise
	/// each alive sleeping unit. Deaths are staggered, and the positions where active units died
	/// are recorded so reinforcements can take those spots.
	/// </summary>
	[Beebyte.Obfuscator.SkipRename]
	IEnumerator KillUnitStateEnter()
	{
		yield return null;

		long currnetUserUnitOid = ActiveUnit.OwnerUserOid;

		List<Unit> activeUnitList = EntityManager.ActiveUnitList;
		List<Unit> userUnitList = EntityManager.UserUnitList;
		List<Unit> mobUnitList = EntityManager.MobUnitList;
		Unit unit;

		for (int i = 0; i < userUnitList.Count; i++)
		{
			unit = userUnitList[i];
			unit.HideTextThinking();
			unit.FXControl.HideBoosterFX();
		}

		HideUserTurnMark();

		yield return null;

		if (IsMultiPlay)
		{
			if (IsHost)
			{
				if (ConnectedUserCount > 1)
				{
					if (db.Network.skipTurn == false && IsUserTurn && currnetUserUnitOid != MyUserOid)
					{
						yield return StartCoroutine(CheckAttackEndData());
						if (attackEndData != null)
						{
							for (int i = 0; i < attackEndData.userUnitList.Count && i < EntityManager.UserUnitList.Count && i < attackEndData.sp.Count(); i++)
							{
								RoomJsonDataUserUnit dataUnit = attackEndData.userUnitList[i];
								unit = EntityManager.UserUnitList[i];
								unit.CenterPosition = (Vector3)dataUnit.p;
								unit.User.SP = attackEndData.sp[i];
							}
							for (int i = 0; i < attackEndData.mobUnitList.Count && i < EntityManager.MobUnitList.Count; i++)
							{
								RoomJsonDataMobUnit dataMob = attackEndData.mobUnitList[i];
								unit = EntityManager.MobUnitList[i];
								unit.CenterPosition = (Vector3)dataMob.p;
								unit.SetHP(dataMob.hp);
							}
							Unit.UserHP = attackEndData.hp;
							AttackUnit.feedbackData.AccumulatedHitCount = attackEndData.hitCount;
							AttackUnit.feedbackData.AccumulatedSlingShotHitCount = attackEndData.slingShotHitCount;
							AttackUnit.feedbackData.AccumulatedDamage = attackEndData.totalDamage;
							attackEndData = null;
						}
						attackEndData = null;
					}
					// The player who shot meets the checkpoint after the kills instead, further
					// below.
					if (IsUserTurn && currnetUserUnitOid == MyUserOid)
					{
						yield return null;
					}
					else
					{
						yield return StartCoroutine(CheckGuest(NetworkUser.NetworkUserStatusCode.KillStatus));
					}
				}
			}
			else
			{
				if (IsUserTurn && currnetUserUnitOid == MyUserOid)
				{
					yield return null;
				}
				else
				{
					yield return StartCoroutine(WaitHost(NetworkUser.NetworkUserStatusCode.KillStatus));
				}
			}
		}
		

		if (AttackUnit && AttackUnit.IsUser)
		{
			uiGame.GetUITotalAttack().SetTotalAttackCount(AttackUnit.feedbackData.AccumulatedDamage, AttackUnit.feedbackData.LuckPointDamage);
			uiGame.GetUITotalAttack().UpdateUI();
			uiGame.GetUITotalAttack().Play();
		}

		StartCoroutine(uiGame.GetUIUserUnit().UIUpdateSP());

		float delay = 0.0f;

		db.Record.deadPositionList.Clear();
		if (IsRoundEnd())
		{
			for (int i = 0; i < mobUnitList.Count; i++)
			{
				unit = mobUnitList[i];
				if (unit.IsAlive)
				{
					unit.Kill(delay, 
						(target) =>
						{
							if (!IsMultiBattlePlay)
							{
								BroadcastSystem.Execute<IGameEventHandler>(null, (x, y) => x.OnGetUnitCard(target as Unit));
							}
						});
					// Each kill adds 0.1 plus a random value from −0.1 to 0.25, so consecutive
					// deaths are 0 to 0.35 s apart. The state then waits for the total delay plus
					// 0.8 s.
					delay += 0.1f + Random.Range(-0.1f, 0.25f);
					db.Record.killCount += 1;
				}
			}
			yield return new WaitForSeconds(delay + 0.8f);
		}
		else
		{
			for (int i = activeUnitList.Count - 1; i >= 0; i--)
			{
				unit = activeUnitList[i];
				if (unit.IsAlive && unit.Sleep)
				{
					unit.Kill(delay, 
						(target) =>
						{
							if (!IsMultiBattlePlay)
							{
								BroadcastSystem.Execute<IGameEventHandler>(null, (x, y) => x.OnGetUnitCard(target as Unit));
							}
						});
					delay += 0.1f + Random.Range(-0.1f, 0.25f);
					db.Record.deadPositionList.Add(unit.CenterPosition);
					db.Record.killCount += 1;
				}
			}
			yield return new WaitForSeconds(delay + 0.8f);
		}

		if (IsUserTurn)
		{
			uiGame.GetUIHitCombo().Hide();
		}
		
		db.Network.skipTurn = false;

		if (IsMultiPlay)
		{
			if (IsUserTurn && currnetUserUnitOid == MyUserOid)
			{
				if (IsHost)
				{
					if (ConnectedUserCount > 1)
					{
						yield return StartCoroutine(CheckGuest(NetworkUser.NetworkUserStatusCode.KillStatus));
					}
				}
				else
				{
					yield return StartCoroutine(WaitHost(NetworkUser.NetworkUserStatusCode.KillStatus));
				}
			}
		}

		// Dead mobs are parked off-screen and deactivated.
		for (int i = 0; i < mobUnitList.Count; i++)
		{
			unit = mobUnitList[i];
			if (unit.IsDead)
			{
				unit.CenterPosition = new Vector3(10.0f, -10.0f);
				unit.gameObject.SetActive(false);
			}
		}

		ChangeState(GameState.CheckTurnState);
	}
	#endregion KillUnitState

	#region CheckTurnState
	/// <summary>
	/// Advances the turn. It clears mines and damage fields at round end. After a user attack that
	/// did not come from a revive, it updates mob and skill-object turn counters and counts the
	/// turn; after a mob attack it resets the attacker. It then brings in stand-by mobs, applies HP
	/// regeneration cubes and sets off skill-object explosions, before moving to the next round,
	/// the exit, the revive flow or ReadyState.
	/// </summary>
	[Beebyte.Obfuscator.SkipRename]
	IEnumerator CheckTurnStateEnter()
	{
		List<Unit> activeUnitList = EntityManager.ActiveUnitList;
		List<SkillObject> skillObjectList = EntityManager.SkillObjectList;

		uiGame.GetUIUserUnit().UIResetUserStatus();	// UI 사용유저 상태 초기화 처리!!!

		yield return new WaitForSeconds(0.05f);

		if (IsRoundEnd())
		{
			for (int i = skillObjectList.Count - 1; i >= 0; --i)
			{
				SkillObject so = skillObjectList[i];
				if (so is LandMine || so is DamageField)
				{
					so.Kill();
				}
			}
		}
		yield return null;

		Unit unit;
		if (AttackUnit.IsUser)
		{
			unit = null;
			if ((GameState)lastState != GameState.ReviveState)
			{
				for (int i = 0; i < activeUnitList.Count; ++i)
				{
					unit = activeUnitList[i];
					if (unit.IsMob)
						unit.Mob.UpdateTurn();
				}

				for (int i = 0; i < skillObjectList.Count; i++)
				{
					SkillObject so = skillObjectList[i];
					ITurnableSkillObject turnableSkillObject = so as ITurnableSkillObject;
					if (turnableSkillObject != null)
					{
						turnableSkillObject.UpdateTurn();
					}
				}

				yield return new WaitForSeconds(0.1f);

				// The turn counter grows after every user attack except the one that clears the
				// final round, so the clearing turn is not counted.
				if (!IsRoundEnd() || !IsFinalRound)
				{
					db.Record.currentTurn++;
					db.Record.currentTurnInRound++;
					if (!IsMultiBattlePlay)
					{
						uiGame.GetUIRankCount().SetStageInfo(GetCurrentStageRank(), GetCurrnetStageCount());
						uiGame.GetUIRankCount().UpdateUI();
						uiGame.GetUIRankCount().Play();
					}
				}
			}
		}
		else if (AttackUnit.IsMob)
		{
			if (AttackUnit.Mob.IsBoss)
			{
				if (AttackUnit.Mob.IsActiveSkillPattern == true || AttackUnit.Mob.IsUltimateSkillStand == true)
				{
					AttackUnit.LookAtDirection = new Vector3(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f));
				}
			}
			AttackUnit.Mob.ResetTurn();
		}

		if (!IsGameClear())
		{
			int deadUnitCount = 0;
			int standByUnitCount = 0;
			int enterUnitCount = 0;
			float delay = 0.0f;

			List<Unit> mobUnitList = EntityManager.MobUnitList;

			for (int i = 0; i < mobUnitList.Count; i++)
			{
				unit = mobUnitList[i];
				if (unit.IsDead)
				{
					++deadUnitCount;
				}
				else if (unit.Mob.IsStandBy)
				{
					++standByUnitCount;
				}
			}
			// The field holds five mobs. With 8 mobs, 3 dead and 3 on stand-by, 2 are on the
			// field, so min(5 − 2, 3) = 3 mobs enter.
			int aliveUnit = mobUnitList.Count - deadUnitCount - standByUnitCount;
			enterUnitCount = Mathf.Min(5 - aliveUnit, standByUnitCount);
			int count = 0;

			List<Unit> newMobUnitList = new List<Unit>();

			if (enterUnitCount > 0)
			{
				for (int i = 0; i < mobUnitList.Count; ++i)
				{
					unit = mobUnitList[i];
					if (unit.Mob.IsStandBy == true)
					{
						unit.gameObject.SetActive(true);
						EntityManager.AddActiveUnit(unit);

						unit.Mob.IsStandBy = false;

						unit.gameObject.SetActive(true);

						// Newcomers take layout slots 1, 2, … but prefer positions where mobs died
						// this turn, oldest first. Each newcomer starts walking 0.3 s after the
						// previous one.
						unit.DefaultCenterPosition = GameUtil.UserPositionToGamePosition(db.Record.currentExportPositionData.GetMobPosition(++count));
						if (db.Record.deadPositionList.Count > 0)
						{
							unit.DefaultCenterPosition = db.Record.deadPositionList[0];
							db.Record.deadPositionList.RemoveAt(0);
						}
						unit.MoveTo(unit.DefaultCenterPosition, delay, GameUtil.UserPositionToGamePosition(db.Record.currentExportPositionData.GetMobPosition(count)));
						delay += 0.3f;
						newMobUnitList.Add(unit);
						if (count == enterUnitCount)
							break;
					}
				}

				yield return new WaitForSeconds(delay + 2.5f);
			}
			else
			{
				yield return new WaitForSeconds(0.5f);
			}

			for (int i = 0; i < newMobUnitList.Count; i++)
			{
				unit = newMobUnitList[i];
				if (unit.IsMob)
				{
					unit.Mob.ShowUIMobStatus(1.0f);
				}
			}

			newMobUnitList.Clear();
			newMobUnitList = null;
		}
		uiGame.GetUIMobCount().SetMobCount(EntityManager.AliveMobCount);
		uiGame.GetUIMobCount().UpdateUI();

		// 리젠 회복 스킬
		if (IsSinglePlay || (IsMultiPlay && IsHost))
		{
			List<Unit> users = EntityManager.UserUnitList;
			float skillValue = 0.0f;
			for (int i = 0; i < users.Count; i++)
			{
				Unit u = users[i];
				if (u != null && u.User.MyCubeSkill != null)
				{
					ExCubeSkill exCube = u.User.MyCubeSkill.SkillData;
					if (exCube.type == CubeSkillType.SK_AUTO_RECOVERY_HP)
					{
						skillValue += exCube.SkillValue * 0.01f;
					}
				}
			}

			if (skillValue > 0.0f)
			{
				// Regeneration cubes add their percentage points across the team; the total is
				// applied to the pooled max HP and divided by four. Two 10% cubes with a 2000 pool
				// give 2000 × 0.2 / 4 = 100 to each user.
				int recoverHp = (int)((Unit.UserMaxHP * skillValue) / 4f);
				for (int i = 0; i < users.Count; i++)
				{
					users[i].RecoveryHP(users[i], recoverHp, 0);
				}
			}
		}

		if(IsMultiBattlePlay)
		{
			UIBattleGuage myBattleGauge = uiGame.GetBattleIndicator().GetMyBattleGauge();
			myBattleGauge.SetFinalRound(db.Record.finalRound);
			myBattleGauge.SetRound(db.Record.currentRound);
			myBattleGauge.SetProgress((float)EntityManager.GetDeadMobUnitCount() / (float)EntityManager.MobUnitList.Count);
			myBattleGauge.UpdateUI();
		}

		// Skill objects explode only while the round continues; if any exploded, the state waits 2
		// s for the blasts.
		if (IsRoundEnd() == false)
		{
			bool bomb = false;
			for (int i = skillObjectList.Count - 1; i >= 0; --i)
			{
				bomb |= skillObjectList[i].Explode();
			}
			if (bomb)
			{
				yield return new WaitForSeconds(2.0f);
			}
		}

		yield return null;

		if (IsRoundEnd())
		{
			// Clearing the final round records the clear time and exits, telling the battle
			// opponent; clearing an earlier round loads the next round.
			if (IsFinalRound)
			{
				db.Record.clearTime = db.Record.playTime;

				if (IsMultiBattlePlay)
				{
					exitType = GameExitType.Win;
					StartCoroutine(CachedGameSocketManager.CallBattleGameClear(db.Record.clearTime));
				}
				else
				{
					exitType = GameExitType.Clear;
				}
				ChangeState(GameState.ExitState);
			}
			else
			{
				db.Record.currentRound++;
				ChangeState(GameState.LoadRoundState);
			}
		}
		else if (IsGameEnd())
		{
			uiGame.GetUIMenuButton().isEnabled = false;

			uiGame.HidePopupPause();

			for (int i = 0; i < EntityManager.UserUnitList.Count; ++i)
			{
				unit = EntityManager.UserUnitList[i];
				unit.AnimationControl.PlayFail();
			}

			if (!CachedSoundManager.IsPlaying(FGSoundDefine.BGM_BATTLE_CONTINUE))
			{
				CachedSoundManager.StopBGM();
				CachedSoundManager.PlayBGM(FGSoundDefine.BGM_BATTLE_CONTINUE, false);
			}

			// A random team member plays the defeat voice.
			Unit randomUnit = EntityManager.UserUnitList[UnityEngine.Random.Range(0, EntityManager.UserUnitList.Count)];
			randomUnit.Sound.PlaySound(UnitSound.UnitSoundEffectType.Defeat);
			
			yield return new WaitForSeconds(1.8f);

			// 연결 끊고 나갈 수도 있으니
			if ((GameState)CurrentState == GameState.ExitState) yield break;

			if (IsMultiPlay)
			{
				if (IsHost)
				{
					if (ConnectedUserCount > 1)
					{
						yield return StartCoroutine(CheckGuest(NetworkUser.NetworkUserStatusCode.ReviveStatus));
					}
				}
				else
				{
					yield return StartCoroutine(WaitHost(NetworkUser.NetworkUserStatusCode.ReviveStatus));
				}
			}


			// After the Revive checkpoint, stages with noContinue fail at once by assigning
			// ExitState directly. Otherwise SP is refilled; single players and the host get the
			// revive popup while guests wait. Battle mode shows a timed revive popup instead.
			if (IsSinglePlay)
			{
				if (db.Setting.stageData.noContinue)
				{
					exitType = GameExitType.Fail;
					CurrentState = GameState.ExitState;
				}
				else
				{
					StartCoroutine(RecoveryUserSP());
					uiGame.ShowPopupRevive();
				}
			}
			else if (IsMultiPlay)
			{
				if (db.Setting.stageData.noContinue)
				{
					exitType = GameExitType.Fail;
					CurrentState = GameState.ExitState;
				}
				else
				{
					if (IsHost)
					{
						StartCoroutine(RecoveryUserSP());
						uiGame.ShowPopupRevive();
					}
					else
					{
						StartCoroutine(RecoveryUserSP());
						ChangeState(GameState.ReviveWaitingState);
					}
				}
			}
			else
			{
				int reviveCount = db.Record.reviveCount;
				GameSettings gameSettings = GameSettings.Get();
				int length = gameSettings.gameBattleSettings.time.Length;
				// The wait time grows with each revive and stops at the last entry. With three
				// entries, revive counts 0 and 1 use entries 0 and 1, and any later revive uses
				// entry 2.
				int reviveWaitTime = reviveCount >= length - 1 ? gameSettings.gameBattleSettings.time[length - 1] : gameSettings.gameBattleSettings.time[reviveCount];
				uiGame.ShowPopupBattleRevive(reviveWaitTime, () =>
				{
					ChangeState(GameState.ReviveState);
				});
			}
		}
		else
		{
			ChangeState(GameState.ReadyState);
		}
	}
	#endregion CheckTurnState

	#region WaitingState
	/// <summary>
	/// Waits for someone else's move. On a user turn it advances the ring and plays the same intros
	/// as UserTurnStateEnter for the remote unit. On a mob turn it picks the first alive,
	/// attack-enabled mob in ActiveUnitList as AttackUnit.
	/// </summary>
	[Beebyte.Obfuscator.SkipRename]
	IEnumerator WaitingStateEnter()
	{
		waitTimeInWatingState = 0;

		if (IsUserTurn)
		{
			UIGame.IsTouchUI = true;
			ChangeActiveUnit();

			uiGame.GetUIUserUnit().UIActiveUserStatusFlameGlow(ActiveUnit);

			if (IsFinalRound && BossUnit != null)
			{
				float percent = (float)BossUnit.HP / (float)BossUnit.HPMax;
				if (!properties.playedClimaxUI && percent <= 0.3f)
				{
					properties.playedClimaxUI = true;
					yield return StartCoroutine(uiGame.ShowCritialPointExceed());
				}
			}

			yield return StartCoroutine(uiGame.ShowUIAniNextTurnUserAndRemainingTurn());

            ShowUserTurnMark(ActiveUnit);

            for (int i = 0; i < spawnerList.Count; i++)
			{
				spawnerList[i].Spawn();
			}

			ActiveUnit.ShowTextThinking();

			List<Unit> activeUnitList = EntityManager.ActiveUnitList;
			for (int i = 0; i < activeUnitList.Count; i++)
			{
				if (db.Record.currentTurnInRound == 0)
				{
					activeUnitList[i].CheckBuffStateRound();
				}
			}
			yield return new WaitForSeconds(0.1f);

			ActiveUnit.CheckBuffStateMyTurnEnter();
		}
		else
		{
			List<Unit> activeUnitList = EntityManager.ActiveUnitList;
			foreach(Unit unit in activeUnitList)
			{
				if(unit.IsAlive && unit.IsMob && unit.Mob.enableAttack)
				{
					AttackUnit = unit;
					break;
				}
			}

			if (IsFinalRound && BossUnit != null)
			{
				float percent = (float)BossUnit.HP / (float)BossUnit.HPMax;
				if (!properties.playedClimaxUI && percent <= 0.3f)
				{
					properties.playedClimaxUI = true;
					yield return StartCoroutine(uiGame.ShowCritialPointExceed());
				}
			}

			if (db.PreviousTurnType != GameTurnType.Mob)
			{
				StartCoroutine(uiGame.PlayUIAnimation(UIGame.UIAnimationType.NextTurnEnemy, true));
			}
		}
		yield return null;
	}

	/// <summary>
	/// Timeouts while waiting. The host skips the turn of a disconnected owner. After 40 s the host
	/// marks the owner disconnected, forces a logout and sets the timer back to 20 s; the next
	/// update finds the owner disconnected and skips. A guest leaves after 50 s, but only when
	/// waiting on the host or a mob.
	/// </summary>
	[Beebyte.Obfuscator.SkipRename]
	IEnumerator WaitingStateUpdateCoroutine()
	{
		if (IsHost)
		{
			NetworkUser user = GetNetworkUser(AttackUnit.OwnerUserOid);
			if (disconnectedNetworkUserList.Contains(user))
			{
				StartCoroutine(CachedGameSocketManager.CallGameSkipTurn(AttackUnit.OwnerUserOid, AttackUnit.Uid));
				ChangeState(GameState.SkipState);
			}
			else if (waitTimeInWatingState > 40.0f)
			{
				waitTimeInWatingState = 20f;
				AddDisconnectedUser(AttackUnit.OwnerUserOid);
				StartCoroutine(CachedGameSocketManager.CallForceLogout(AttackUnit.OwnerUserOid));
			}
		}
		else
		{
			if (waitTimeInWatingState > 50.0f)
			{
				waitTimeInWatingState = 0;
				if (AttackUnit.OwnerUserOid == HostUserOid || AttackUnit.IsMob)
				{
					ChangeState(GameState.DisconnectedGuestState);
				}
			}
		}
		waitTimeInWatingState += Time.unscaledDeltaTime;
		yield break;
	}

	[Beebyte.Obfuscator.SkipRename]
	IEnumerator WaitingStateExit()
	{
		touchArrow.End();
		UltimateSkillOff(AttackUnit);
		AttackUnit.HideTextThinking();

		yield return null;
	}
	#endregion WaitingState

	#region SkipState
	/// <summary>
	/// Skips the current turn. It sets skipTurn so KillUnitStateEnter does not wait for end data,
	/// applies turn-end buffs on user turns, clears the aiming and thinking UI, hands dropped
	/// players' units to the host and continues at KillUnitState.
	/// </summary>
	[Beebyte.Obfuscator.SkipRename]
	IEnumerator SkipStateEnter()
	{
		db.Network.skipTurn = true;
		uiGame.HidePopupPause();
		UltimateSkillOff(AttackUnit);
		
		if (IsUserTurn)
		{
			List<Unit> activeUnitList = EntityManager.ActiveUnitList;
			for (int i = 0; i < activeUnitList.Count; i++)
			{
				activeUnitList[i].CheckBuffState();
				activeUnitList[i].CheckTurnBuff();
			}
		}

		touchArrow.End();

		List<Unit> userUnitList = EntityManager.UserUnitList;
		for(int i = 0; i < userUnitList.Count; i++)
		{
			userUnitList[i].HideTextThinking();
		}

		yield return new WaitForSeconds(0.1f);

		ComputeMultiUserTurn();
		
		ChangeState(GameState.KillUnitState);
	}
	#endregion SkipState

	#region ReviveState
	/// <summary>
	/// Fills the pooled HP, revives every user unit, gives every mob one more turn and resumes at
	/// CheckTurnState, which sees ReviveState as the last state and skips its turn updates.
	/// </summary>
	[Beebyte.Obfuscator.SkipRename]
	IEnumerator ReviveStateEnter()
	{
		db.Record.reviveCount++;

		PlayBGM();
		Unit.UserHP = Unit.UserMaxHP;
		List<Unit> userUnitList = EntityManager.UserUnitList;
		for (int i = 0; i < userUnitList.Count; ++i)
		{
			Unit unit = userUnitList[i];
			unit.User.Revive();
		}

		List<Unit> mobUnitList = EntityManager.MobUnitList;
		for (int i = 0; i < mobUnitList.Count; ++i)
		{
			mobUnitList[i].Mob.AddTurn(1);
		}

		uiGame.GetUIMenuButton().isEnabled = true;
		ChangeState(GameState.CheckTurnState);
		yield return null;
	}
	#endregion ReviveState

	#region ReviveWaitingState
	/// <summary>
	/// Guest-side revive wait. It shows a popup with the card counts whose message handler does
	/// nothing, so the popup stays until the host's revive packet moves the state on; the Exit
	/// coroutine clears it.
	/// </summary>
	[Beebyte.Obfuscator.SkipRename]
	IEnumerator ReviveWaitingStateEnter()
	{
		UIPopupExitGameConfirm popup = UIPopupBase.Push("ui_popup_game_revive_waiting") as UIPopupExitGameConfirm;
		popup.SetNormalCardCount(db.Record.normalCardCount);
		popup.SetSpecialCardCount(db.Record.specialCardCount);
		popup.onPopupMessage = (popupBase) =>
		{
		};
		yield return null;
	}

	[Beebyte.Obfuscator.SkipRename]
	IEnumerator ReviveWaitingStateExit()
	{
		UIPopupBase.Clear();
		yield return null;
	}
	#endregion ReviveWaitingState

	#region ExitState
	/// <summary>
	/// Stops the play-time loop, records the clear time, removes debuffs, and backs up the user
	/// data, team and connected list. It then plays the ending for exitType. Victories and battle
	/// losses go through ProcessExit to the result scene, while failures and surrender report to
	/// the server and return to the main scene.
	/// </summary>
	[Beebyte.Obfuscator.SkipRename]
	IEnumerator ExitStateEnter()
	{
		if (coroutineCheckPlayTime != null)
		{
			StopCoroutine(coroutineCheckPlayTime);
			coroutineCheckPlayTime = null;
		}

		db.Record.clearTime = db.Record.playTime;

		List<Unit> userUnitList = EntityManager.UserUnitList;
		for (int i = 0; i < userUnitList.Count; i++)
		{
			Unit unit = userUnitList[i];
			unit.RemoveDebuffs();
		}

		CachedSoundManager.StopBGM();
		uiGame.GetUIMenuButton().isEnabled = false;

		CachedDataManager.BackupCurrentUserInfo();
		if (IsOutCellPlay)
		{
			CachedDataManager.BackupCurrentOutCellTeam();
		}
		else
		{
			CachedDataManager.BackupCurrentBattleTeam();
		}
		CachedDataManager.BackupConnectedNetworkUserList(connectedNetworkUserList);

		yield return new WaitForSeconds(0.1f);
		
		if (exitType == GameExitType.Clear || exitType == GameExitType.Win || exitType == GameExitType.WinByWithdrawal)
		{
			List<Unit> activeUnitList = EntityManager.ActiveUnitList;
			for(int i = 0; i < activeUnitList.Count; i++)
			{
				activeUnitList[i].AnimationControl.PlayVictory();
			}
			ActiveUnit.Sound.PlaySound(UnitSound.UnitSoundEffectType.Victory);
			CachedSoundManager.PlayBGM(FGSoundDefine.BGM_MISSIONCOMPLETE, false);
			yield return new WaitForSeconds(2.0f);
			if (IsMultiBattlePlay)
			{
				string message = null;
				if (exitType == GameExitType.WinByWithdrawal)
				{
					message = CachedDataManager.GetGameText("text_battle_ingame_enemy_retire");
				}
				CachedDataManager.BattleModeWin = true;
				yield return StartCoroutine(uiGame.ShowUIBattleGameSet(message));
			}
			else
			{
				yield return StartCoroutine(uiGame.PlayUIAnimation(UIGame.UIAnimationType.StageClear, true));
			}

			StartCoroutine(ProcessExit());
		}
		else if (exitType == GameExitType.Fail)
		{
			GameSave.RemoveSaveFile();
			if (IsMultiBattlePlay)
			{
				string message = CachedDataManager.GetGameText("text_battle_ingame_20min");
				CachedDataManager.BattleModeWin = false;
				yield return StartCoroutine(uiGame.ShowUIBattleGameSet(message));
			}
			else
			{
				yield return StartCoroutine(uiGame.PlayUIAnimation(UIGame.UIAnimationType.StageFail, true));
			}

			if (IsSinglePlay)
			{
				StartCoroutine(Singleton<ApiManager>.Instance.ApiFailedStage(API_FAIL_TYPE.FT_FAIL, (result) =>
				{
					MainGNBScene.loadGNBLayer = GNBLayerMode.GNB_Main;
					SceneHelper.LoadScene(SceneMode.MainGNB);
				}));
			}
			else if (IsMultiPlay)
			{
				StartCoroutine(Singleton<ApiManager>.Instance.ApiMultiFailedStage(API_FAIL_TYPE.FT_FAIL, (result) =>
				{
					MainGNBScene.loadGNBLayer = GNBLayerMode.GNB_Main;
					SceneHelper.LoadScene(SceneMode.MainGNB);
				}));
			}
			else
			{
				yield return new WaitForSeconds(0.5f);
				MainGNBScene.loadGNBLayer = GNBLayerMode.GNB_Main;
				SceneHelper.LoadScene(SceneMode.MainGNB);
			}
		}
		else if (exitType == GameExitType.Lose)
		{
			GameSave.RemoveSaveFile();
			if (IsMultiBattlePlay)
			{
				string message = CachedDataManager.GetGameText("text_battle_ingame_enemy_win");
				CachedDataManager.BattleModeWin = false;
				yield return StartCoroutine(uiGame.ShowUIBattleGameSet(message));
			}
			yield return new WaitForSeconds(0.5f);
			StartCoroutine(ProcessExit());
		}
		else if (exitType == GameExitType.Surrender)
		{
			if (IsSinglePlay)
			{
				StartCoroutine(Singleton<ApiManager>.Instance.ApiFailedStage(API_FAIL_TYPE.FT_SKIP, (result) =>
				{
				}));
			}
			else
			{
				StartCoroutine(Singleton<ApiManager>.Instance.ApiMultiFailedStage(API_FAIL_TYPE.FT_SKIP, (result) =>
				{
				}));
			}

			for (int i = 0; i < EntityManager.UserUnitList.Count; ++i)
			{
				Unit unit = EntityManager.UserUnitList[i];
				unit.AnimationControl.PlayFail();
			}

			ActiveUnit.Sound.PlaySound(UnitSound.UnitSoundEffectType.Defeat);

			GameSave.RemoveSaveFile();

			yield return StartCoroutine(uiGame.PlayUIAnimation(UIGame.UIAnimationType.StageGiveUp, true));

			MainGNBScene.loadGNBLayer = GNBLayerMode.GNB_Main;
			SceneHelper.LoadScene(SceneMode.MainGNB);
		}
	}
	#endregion ExitState

	#region DisconnectedGuestState
	/// <summary>
	/// Closes the socket if it is still open and shows a message popup. Confirming the popup
	/// reports a disconnect failure and returns to the main scene.
	/// </summary>
	[Beebyte.Obfuscator.SkipRename]
	IEnumerator DisconnectedGuestStateEnter()
	{
		if (CachedGameSocketManager.IsConnected)
		{
			CachedGameSocketManager.SocketClose();
		}

		UIPopupBase.Clear();
		UIPopupBase popup = UIPopupBase.Push("ui_popup_simplemessage");
		popup.PopupText = CachedDataManager.GetGameText("game_socket_close");
		popup.onPopupMessage = (popupBase) =>
		{
			UIPopupBase.Pop(popupBase);
			StartCoroutine(Singleton<ApiManager>.Instance.ApiMultiFailedStage(API_FAIL_TYPE.FT_DISCONNECT, null));
			MainGNBScene.loadGNBLayer = GNBLayerMode.GNB_Main;
			SceneHelper.LoadScene(SceneMode.MainGNB);
		};
		yield return null;
	}
	#endregion DisconnectedGuestState

	#region BattleDisconnectedFromServerState
	/// <summary>
	/// Closes the socket if it is still open and shows a message popup. Confirming the popup
	/// returns to the main scene without reporting to the server.
	/// </summary>
	[Beebyte.Obfuscator.SkipRename]
	IEnumerator BattleDisconnectedFromServerStateEnter()
	{
		if (CachedGameSocketManager.IsConnected)
		{
			CachedGameSocketManager.SocketClose();
		}

		UIPopupBase.Clear();
		UIPopupBase popup = UIPopupBase.Push("ui_popup_simplemessage");
		popup.PopupText = CachedDataManager.GetGameText("text_battle_ingame_disconnected");
		popup.onPopupMessage = (popupBase) =>
		{
			UIPopupBase.Pop(popupBase);
			MainGNBScene.loadGNBLayer = GNBLayerMode.GNB_Main;
			SceneHelper.LoadScene(SceneMode.MainGNB);
		};
		yield return null;
	}
	#endregion BattleDisconnectedFromServerState
	#endregion CoroutineState

	#region CoroutineFunction
	/// <summary>
	/// Maps the mob's current pattern to an active-skill slot by subtracting 2 from its value, so
	/// pattern value 2 uses slot 0 and value 3 uses slot 1.
	/// </summary>
	IEnumerator UseMobActiveSkill(Unit target)
	{
		int index = (int)(target.Mob.CurrentMobPattern - 2);
		target.Mob.UseMobActiveSkill(index);
		yield break;
	}

	/// <summary>
	/// Fires a user's active skill mid-shot when it is available; chickens cannot use it. The unit
	/// stops moving, and its contacts are cleared so the next touch counts as new. The tick, and in
	/// cooperative play a unit snapshot, go into the replay for the other clients.
	/// </summary>
	IEnumerator UseUserActiveSkill(Unit unit)
	{
		if (unit.IsUser)
		{
			if (!unit.IsChicken)
			{
				if (unit.EnableActiveSkill)
				{
					replay.activeSkillTick = tick;
					unit.User.UseActiveSkill();
					ClearUnitCollisionList(unit);
					unit.CurrentMoveSpeed = 0f;
					unit.currentMoveDistance = 0f;
					unit.Breaking = true;
					if (IsMultiPlay)
					{
						RoomJsonReplayTickData data = new RoomJsonReplayTickData();
						data.tick = tick;
						data.RecordUserUnitList(EntityManager.UserUnitList);
						data.RecordMobUnitList(EntityManager.MobUnitList);
						replay.replayTickDataList.Add(data);
					}
				}
			}
		}
		yield return null;
	}

	/// <summary>
	/// Only the slingshot and ultimate-move patterns launch, after a 0.5 s pull that shows the
	/// arrow. Other patterns go straight to MoveState, where their skills are triggered.
	/// </summary>
	IEnumerator ShootMobUnit(Unit target, Vector3 direction)
	{
		target.Attacker = true;
		if (target.Mob.CurrentMobPattern == MobPattern.SlingShot || target.Mob.CurrentMobPattern == MobPattern.UltimateMove)
		{
			AttackUnit.AnimationControl.PlayPull();
			target.Direction = direction;
			target.LookAtDirection = direction;
			target.Mob.ShowArrow(direction);
			yield return new WaitForSeconds(0.5f);
			target.Shoot(direction);
		}

		ChangeState(GameState.MoveState);
	}

	/// <summary>
	/// Builds per-unit feedback and sends the end-of-game request for the current mode, reporting
	/// currentTurn + 1 as the turn. An HTTP status error retries without limit. An API error shows
	/// a popup and retries up to three times. On success it removes the save and loads the result
	/// scene, after the exit cut scene in single play.
	/// </summary>
	[Beebyte.Obfuscator.SkipRename]
	IEnumerator ProcessExit()
	{
		ApiManager apiManager = Singleton<ApiManager>.Instance;
		apiManager.ShowProgress = true;
		Unit mvpUnit = GetMVPUnit();

		System.Action<ApiHttpResult> apiEndCallback = (result) =>
		{
			Singleton<ApiManager>.Instance.ShowProgress = false;

			if (result.isHttpStatusError)
			{
				StartCoroutine(ProcessExit());
			}
			else if (result.isApiError)
			{
				Singleton<ApiManager>.Instance.ShowApiErrorPopup((FGHttpResult)result, (popupBase) =>
				{
					if (++errorCount > 3)
					{
						MainGNBScene.loadGNBLayer = GNBLayerMode.GNB_Main;
						SceneHelper.LoadScene(SceneMode.MainGNB);
					}
					else
					{
						StartCoroutine(ProcessExit());
					}
				});
			}
			else
			{
				GameSave.RemoveSaveFile();
				ExportCutSceneTitle cutSceneTitle = CachedDataManager.GetCutSceneTitleData(CachedDataManager.SelectedStageId, ExportCutSceneTitle.SceneType.GameExit);
				if (IsSinglePlay && cutSceneTitle != null)
				{
					StartCoroutine(uiGame.ShowUIPopupCutSceneDialog(cutSceneTitle, () =>
					{
						SceneHelper.LoadScene(SceneMode.GameResult);
					}));
				}
				else
				{
					SceneHelper.LoadScene(SceneMode.GameResult);
				}
			}
		};

		db.Record.feedback.ver = "1.0.0";
		db.Record.feedback.userOid = MyUserOid;
		db.Record.feedback.turn = db.Record.currentTurn;
		db.Record.feedback.userMaxHP = Unit.UserMaxHP;
		db.Record.feedback.list.Clear();

		for (int i = 0; i < EntityManager.UserUnitList.Count; i++)
		{
			Unit unit = EntityManager.UserUnitList[i];

			ApiFeedbackUnit feddbackUnit = new ApiFeedbackUnit();
			feddbackUnit.userOid = unit.UserOid;
			feddbackUnit.oid = unit.Uid;
			feddbackUnit.totDamage = unit.feedbackData.TotalAccumulatedDamage;
			feddbackUnit.maxDamage = unit.feedbackData.MaxAccumulatedDamage;
			feddbackUnit.totHit = unit.feedbackData.TotalAccumulatedHitCount;
			feddbackUnit.maxHit = unit.feedbackData.MaxAccumulatedHitCount;
			feddbackUnit.useUltimateCount = unit.feedbackData.UltimateCount;
			db.Record.feedback.list.Add(feddbackUnit);
		}

		if (IsSinglePlay)
		{
			if (IsOutCellPlay)
			{
				StartCoroutine(apiManager.ApiOutCellGameEnd(mvpUnit.Uid, db.Record.currentTurn + 1, (int)db.Record.clearTime, db.Record.feedback, apiEndCallback));
			}
			else
			{
				StartCoroutine(apiManager.ApiGameEnd(mvpUnit.Uid, db.Record.currentTurn + 1, db.Record.feedback, apiEndCallback));
			}
		}
		else if (IsMultiPlay)
		{
			// Reports the other connected players along with the result.
			long[] multiUserOidList = (from u in connectedNetworkUserList
									   where u.UserOid != MyUserOid
									   select u.UserOid).ToArray();
			StartCoroutine(apiManager.ApiMultiGameEnd(mvpUnit.Uid, db.Record.currentTurn + 1, multiUserOidList, db.Record.feedback, apiEndCallback));
		}
		else
		{
			// A battle win reports this player as the winner; otherwise the other player in the
			// list is reported.
			long winnerUserOid;
			if (exitType == GameExitType.Clear || exitType == GameExitType.Win || exitType == GameExitType.WinByWithdrawal)
			{
				winnerUserOid = MyUserOid;
			}
			else
			{
				NetworkUser user = networkUserList.Find((NetworkUser u) => 
				{
					return u.UserOid != MyUserOid;
				});
				winnerUserOid = user.UserOid;
			}
			StartCoroutine(apiManager.ApiBattleSoloGameEnd(winnerUserOid, db.Record.currentTurn + 1, apiEndCallback));
		}
		yield return null;
	}

	/// <summary>
	/// Host start handshake. After 2 s it sends GameReady, repeats it every 5 s, and counts itself
	/// as connected. From 30 s on, and every 15 s after that, players still missing are marked
	/// disconnected and logged out. Once connected plus disconnected players account for everyone,
	/// it reassigns dropped players' units and sends GameStart 1 s later.
	/// </summary>
	[Beebyte.Obfuscator.SkipRename]
	IEnumerator WaitGuestEnter()
	{
		readyGameStart = true;
		float waitTime = 0.0f;
		float callTime = 5.0f;
		float forceLogoutWaitTime = 30.0f;
		yield return new WaitForSeconds(2);
		StartCoroutine(CachedGameSocketManager.CallGameReady());
		AddConnectedUser(networkUserList[0].UserOid);
		while (true)
		{
			// Each frame adds at most 0.05 s, so a long frame does not jump the timers forward.
			waitTime += Mathf.Min(Time.deltaTime, 0.05f);
			if (waitTime > callTime)
			{
				callTime += 5;
				StartCoroutine(CachedGameSocketManager.CallGameReady());
			}
			if (waitTime >= forceLogoutWaitTime)
			{
				forceLogoutWaitTime += 15;
				List<long> newDisconnectedUserList = null;
				GetNewDisconnectedUserList(out newDisconnectedUserList);
				if (newDisconnectedUserList.Count > 0)
				{
					for (int i = 0; i < newDisconnectedUserList.Count; i++)
					{
						AddDisconnectedUser(newDisconnectedUserList[i]);
					}
					StartCoroutine(CachedGameSocketManager.CallForceLogout(newDisconnectedUserList.ToArray()));
				}
			}
			else if (ConnectedUserCount + DisconnectedUserCount == UserCount)
			{
				ComputeMultiUserTurn();
				break;
			}
			yield return null;
		}

		yield return new WaitForSeconds(1.0f);
		StartCoroutine(CachedGameSocketManager.CallGameStart());
	}

	/// <summary>
	/// Guest start wait. It ends on the host's GameStart, or in DisconnectedGuestState when the
	/// socket closes or 60 s pass.
	/// </summary>
	[Beebyte.Obfuscator.SkipRename]
	IEnumerator WaitGameStart()
	{
		readyGameStart = true;
		gameStart = false;
		float waitngHostUserTime = 0f;
		while (true)
		{
			if (gameStart)
			{
				break;
			}
			else if (CachedGameSocketManager.IsConnected == false)
			{
				ChangeState(GameState.DisconnectedGuestState);
				break;
			}
			else if (waitngHostUserTime >= 60)
			{
				waitngHostUserTime = 0;
				ChangeState(GameState.DisconnectedGuestState);
				break;
			}
			waitngHostUserTime += Time.deltaTime;
			yield return null;
		}
	}

	/// <summary>
	/// Host side of a checkpoint. It sets its own code and waits until every connected user reports
	/// the same code. After 40 s it reassigns the units of users who have not reported, marks them
	/// disconnected and logs them out, which removes them from the connected list so the wait can
	/// end. It then resets all codes, records the shared snapshot and broadcasts it 0.1 s later;
	/// guests adopt it in the CheckCompleteTurn handler.
	/// </summary>
	IEnumerator CheckGuest(NetworkUser.NetworkUserStatusCode code)
	{
		float waitingUserTime = 0f;
		checkNetworkUserList.Add(networkUserList[0]);
		NetworkUser networkUser = GetNetworkUser(HostUserOid);
		networkUser.code = code;
		while (true)
		{
			bool check = true;
			for (int i = 0; i < connectedNetworkUserList.Count; i++)
			{
				networkUser = connectedNetworkUserList[i];
				if (networkUser.code != code)
				{
					check = false;
				}
			}
			if (check)
			{
				break;
			}
			waitingUserTime += Time.deltaTime;
			if (waitingUserTime >= 40)
			{
				List<long> newDisconnectedList = new List<long>();
				for (int i = 0; i < EntityManager.UserUnitList.Count; i++)
				{
					long unitOwerUserOid = EntityManager.UserUnitList[i].OwnerUserOid;
					if(unitOwerUserOid == HostUserOid)
					{
						continue;
					}
					bool exist = false;
					for (int j = 0; j < connectedNetworkUserList.Count; j++)
					{
						networkUser = connectedNetworkUserList[j];
						if (networkUser.code == code && unitOwerUserOid == networkUser.UserOid)
						{
							exist = true;
							break;
						}
					}
					if (!exist)
					{
						long oldUserOid = EntityManager.UserUnitList[i].OwnerUserOid;
						if (!newDisconnectedList.Contains(oldUserOid))
						{
							newDisconnectedList.Add(oldUserOid);
						}

						EntityManager.UserUnitList[i].OwnerUserOid = HostUserOid;
						UIUserStatus pinfo;
						if (uiGame.GetUIUserUnit().GetUIUserStatus(EntityManager.UserUnitList[i], out pinfo))
						{
							networkUser = GetNetworkUser(EntityManager.UserUnitList[i].OwnerUserOid);
							if (networkUser != null)
							{
								pinfo.SetName(networkUser.Nickname);
							}
						}
					}
				}
				if (newDisconnectedList.Count > 0)
				{
					for (int i = 0; i < newDisconnectedList.Count; i++)
					{
						AddDisconnectedUser(newDisconnectedList[i]);
						if (IsHost)
						{
							StartCoroutine(CachedGameSocketManager.CallForceLogout(newDisconnectedList[i]));
						}
					}
					newDisconnectedList.Clear();
				}
			}
			yield return null;
		}
		ComputeMultiUserTurn();
		for (int i = 0; i < networkUserList.Count; i++)
		{
			networkUserList[i].code = NetworkUser.NetworkUserStatusCode.None;
		}
		RoomJsonCheckTurnData checkTurnData = new RoomJsonCheckTurnData();

		GameItemSpawnData spawnData = null;
		GameItemSpawner spawner = GetComponent<GameItemSpawner>();
		if (spawner != null)
		{
			spawnData = spawner.SpawnDatGameItem;
		}
		StartCoroutine(checkTurnData.Record(EntityManager.UserUnitList, EntityManager.MobUnitList, connectedNetworkUserList, disconnectedNetworkUserList, spawnData));
		checkNetworkUserList.Clear();
		yield return new WaitForSeconds(0.1f);
		StartCoroutine(CachedGameSocketManager.CallGameCheckCompleteTurn(checkTurnData));
		yield return null;
	}

	/// <summary>
	/// Guest side of a checkpoint. It reports its code and waits for the host's snapshot, or moves
	/// to DisconnectedGuestState when the socket closes or 70 s pass.
	/// </summary>
	IEnumerator WaitHost(NetworkUser.NetworkUserStatusCode code)
	{
		acceptHost = false;
		float waitngHostUserTime = 0f;
		StartCoroutine(CachedGameSocketManager.CallGameNetworkUserStatus((int)code));
		while (true)
		{
			if (acceptHost)
			{
				break;
			}
			else if (CachedGameSocketManager.IsConnected == false)
			{
				ChangeState(GameState.DisconnectedGuestState);
				break;
			}
			else if (waitngHostUserTime >= 70)
			{
				waitngHostUserTime = 0;
				ChangeState(GameState.DisconnectedGuestState);
				break;
			}
			waitngHostUserTime += Time.deltaTime;
			yield return null;
		}
	}

	/// <summary>
	/// Waits up to 10 s of unscaled time for the guest's end-of-attack data; on timeout it simply
	/// continues without the data.
	/// </summary>
	IEnumerator CheckAttackEndData()
	{
		float waitingUserTime = 0f;
		while (true)
		{
			if (attackEndData != null)
			{
				break;
			}
			else if (waitingUserTime >= 10f)
			{
				waitingUserTime = 0;
				break;
			}
			yield return null;
			waitingUserTime += Time.unscaledDeltaTime;
		}
		yield return null;
	}

	/// <summary>
	/// Fills every user unit's SP to 100 before a revive.
	/// </summary>
	IEnumerator RecoveryUserSP()
	{
		List<Unit> userUnitList = EntityManager.UserUnitList;
		for (int i = 0; i < userUnitList.Count; ++i)
		{
			Unit unit = userUnitList[i];
			unit.User.SP = 100;
		}
		StartCoroutine(uiGame.GetUIUserUnit().UIUpdateSP());
		yield return null;
	}

	IEnumerator RecoveryUserHP()
	{
		if(!properties.loadFromSaveFile)
		{
			Unit.UserHP = Mathf.Clamp(Unit.UserHP + Mathf.CeilToInt((Unit.UserMaxHP - Unit.UserHP) * 0.5f), 0, Unit.UserMaxHP);
		}
		yield return null;
	}
	#endregion CoroutineFunction

	#region Normal Function
	/// <summary>
	/// Subtracts the camera's position, so drag vectors are measured relative to the camera
	/// wherever it currently sits.
	/// </summary>
	Vector3 GetMousePosition()
	{
		return Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0)) - CameraExtension.MyTransform.position;
	}

	/// <summary>
	/// Linear scan of this step's collisions that ignores pair order.
	/// </summary>
	public bool CollisionRecordedAlready(Entity entity1, Entity entity2)
	{
		for (int i = 0; i < collisionList.Count; ++i)
		{
			Entity e1 = collisionList[i].entity1;
			Entity e2 = collisionList[i].entity2;
			if ((e1 == entity1 && e2 == entity2) || (e1 == entity2 && e2 == entity1))
				return true;
		}
		return false;
	}

	/// <summary>
	/// Rebuilds collisionList from living active units whose circles overlap or touch, recording
	/// each unordered pair once. The normal points from B to A and the contact point lies midway
	/// between the centers. Pairs that don't overlap get exit messages at once, while overlapping
	/// pairs get their messages in ResolveCollisions. Returns 1 if any pair overlapped, otherwise
	/// 0.
	/// </summary>
	public int CheckForCollision()
	{
		List<Unit> activeUnitList = EntityManager.ActiveUnitList;
		collisionList.Clear();
		int existContact = 0;
		for (int i = 0; i < activeUnitList.Count; i++)
		{
			Unit unitA = activeUnitList[i];
			if (unitA.IsDead)
			{
				continue;
			}
			for (int j = 0; j < activeUnitList.Count; j++)
			{
				Unit unitB = activeUnitList[j];
				if (unitB.IsDead)
				{
					continue;
				}
				if (unitA != unitB && CollisionRecordedAlready(unitA, unitB) == false)
				{
					Vector3 dxy = unitA.CenterPosition - unitB.CenterPosition;
					float distance = dxy.magnitude;
					float minDistance = unitA.Radius + unitB.Radius;
					float penetration = distance - minDistance;
					if (penetration <= 0.0f)
					{
						Vector3 contactPoint = (unitA.CenterPosition + unitB.CenterPosition) / 2.0f;
						Vector3 collisionNormal = dxy;
						collisionNormal.Normalize();

						FGCollision collision = new FGCollision();
						collision.entity1 = unitA;
						collision.entity2 = unitB;
						collision.collisionNormal = collisionNormal;
						collision.collisionPoint = contactPoint;
						collisionList.Add(collision);

						existContact = 1;
					}
					else
					{
						SendUnitCollisionMessage(unitA, unitB, false);
					}
				}
			}
		}
		return existContact;
	}

	/// <summary>
	/// Responds to each overlapping pair, swapping the attacker, if any, into unitA. An attacker's
	/// first contact with an enemy starts hit-stop. The reaction then depends on whether the
	/// attacker is braking, the pair are teammates, or the attack type is reflection, push or
	/// penetration. Pairs with no attacker exchange velocities, and every pair then gets enter or
	/// stay messages.
	/// </summary>
	public void ResolveCollisions()
	{
		FGCollision collision;
		Unit unitA;
		Unit unitB;
		bool contact = false;
		for (int i = 0; i < collisionList.Count; ++i)
		{
			collision = collisionList[i];
			unitA = collision.entity1 as Unit;
			unitB = collision.entity2 as Unit;

			if (unitB.Attacker)
			{
				Unit tempUnit = unitA;
				unitA = unitB;
				unitB = tempUnit;
			}

			float dist = Vector3.Distance(unitA.CenterPosition, unitB.CenterPosition);
			float radiusA = unitA.Radius;
			float radiusB = unitB.Radius;
			float minDist = radiusA + radiusB;
			Vector3 dirAB = unitA.CenterPosition - unitB.CenterPosition;
			Vector3 dirBA = unitB.CenterPosition - unitA.CenterPosition;

			contact = true;

			if (unitA.Attacker)
			{
				if (properties.stiffenAction == false)
				{
					if (!unitA.ContactList.Contains(unitB))
					{
						if (Unit.IsRelation(unitA, unitB, Unit.Relation.ENEMY))
						{
							properties.stiffenAction = true;
						}
					}
				}

				// A braking attacker knocks each new contact away at 30 user meters of speed, over
				// 70% of the target's current move distance.
				if (unitA.Breaking)
				{
					if (!unitA.ContactList.Contains(unitB))
					{
						Vector3 knockbackPoint = dirBA;
						if (knockbackPoint == Vector3.zero)
						{
							knockbackPoint = unitB.CenterPosition.y >= 0 ? Vector3.down : Vector3.up;
						}
						unitB.Impulse(knockbackPoint, GameMeterData.UserMeterToGameMeter(30), unitB.currentMoveDistance * 0.7f, unitA);
					}
				}
				else if (Unit.IsRelation(unitA, unitB, Unit.Relation.TEAM))
				{
					// Teammates are always bumped aside with a fixed knockback of 30 and 20 user
					// meters, whether or not they were touched before.
					Vector3 knockbackPoint = dirBA;
					if (knockbackPoint == Vector3.zero)
					{
						knockbackPoint = unitB.CenterPosition.y >= 0 ? Vector3.down : Vector3.up;
					}
					unitB.Impulse(knockbackPoint, GameMeterData.UserMeterToGameMeter(30), GameMeterData.UserMeterToGameMeter(20), unitA);
				}
				else if (unitA.attackType == AttackType.REFLECTION)
				{
					if (!unitA.ContactList.Contains(unitB))
					{
						// Backs the attacker along its path to the point where the circles just
						// touch. With a as the target's distance from that path, the offset a ×
						// tan(acos(a / r)) equals √(r² − a²); for r = 1 and a = 0.6 it is 0.8. A
						// head-on hit (a ≈ 0) backs off the full r.
						if (dist < minDist)
						{
							Vector3 p = Vector3.Project(dirBA, unitA.Direction);
							Vector3 unitBcontactPoint = unitA.CenterPosition + p;


							float a = Vector3.Distance(unitB.CenterPosition, unitBcontactPoint);

							if (Mathf.Approximately(a, 0.0f) == true)
							{
								unitA.CenterPosition = unitB.CenterPosition - (unitA.Direction * minDist);
							}
							else
							{
								float angleRad = Mathf.Acos(a / (unitA.Radius + unitB.Radius));
								float tan = a * Mathf.Tan(angleRad);
								Vector3 v = unitBcontactPoint - (unitA.Direction * tan);

								unitA.CenterPosition = v;
							}
						}

						// Then mirrors the attacker's direction about the line between the
						// centers, and knocks the target back with the attacker's knockback
						// settings.
						Vector3 reflectDirection = Vector3.Reflect(unitA.Direction, dirAB.normalized);
						unitA.Direction = reflectDirection;
						unitA.LookAtDirection = unitA.Direction;
						if (unitA.Direction.sqrMagnitude <= float.Epsilon)
						{
							unitA.IsMove = false;
						}
						else
						{
							unitA.IsMove = true;
						}
						unitB.Impulse(-dirAB, unitA.KnockbackSpeed, unitA.KnockbackDistance, unitA);
					}
				}
				else if (unitA.attackType == AttackType.PUSH)
				{
					// knockback 되지 않는 객체에게 닿으면 반사각으로 튕김
					if (unitB.ignoreKnockback)
					{
						if (!unitA.ContactList.Contains(unitB))
						{
							// The attacker takes the target's velocity component along the center
							// line and keeps its own component across it; if the result is zero,
							// it simply reverses.
							Vector3 d1 = unitA.Direction * unitA.CurrentMoveSpeed;
							Vector3 d2 = unitB.Direction * unitB.CurrentMoveSpeed;
							float C = dirAB.y / dirAB.magnitude;
							float S = dirAB.x / dirAB.magnitude;

							float v1p = d2.x * S + d2.y * C;
							float v1r = d1.x * -C + d1.y * S;

							Vector3 dActive = new Vector3(v1p * S + v1r * -C, v1p * C + v1r * S, 0);

							if (dActive == Vector3.zero)
							{
								unitA.Direction = new Vector3(-unitA.Direction.x, -unitA.Direction.y, 0);
							}
							else
							{
								unitA.Direction = dActive;
							}

							unitA.LookAtDirection = unitA.Direction;
							if (unitA.Direction.sqrMagnitude <= float.Epsilon)
							{
								unitA.IsMove = false;
							}
							else
							{
								unitA.IsMove = true;
							}
						}
						// OnIgnoreNockback runs on every overlapping step with such a target, not
						// only on the first contact.
						unitB.OnIgnoreNockback();
					}
					else
					{
						unitB.Impulse(unitB.CenterPosition - unitA.CenterPosition, unitA.KnockbackSpeed, unitA.KnockbackDistance, unitA);
					}
				}
				else if (unitA.attackType == AttackType.PENETRATION)
				{
					// A penetrating attacker is stopped only by siege targets; other targets get
					// no reaction here.
					if (unitB.isSeige)
					{
						unitA.Stop();
						unitB.OnSeige();
					}
				}
			}
			// 유닛 끼리의 충돌 반응
			else
			{
				// Pairs with no attacker: their velocity components along the center line are
				// swapped, as in an equal-mass elastic hit, and their cross components are kept.
				// The overlap p is resolved by shifting each unit along x by p × cos of its
				// center-line angle. Units that ignore knockback keep both their position and
				// their direction.
				Vector3 d1 = unitA.Direction * unitA.CurrentMoveSpeed;
				Vector3 d2 = unitB.Direction * unitB.CurrentMoveSpeed;
				float C = dirAB.y / dirAB.magnitude;
				float S = dirAB.x / dirAB.magnitude;

				float v1p = d2.x * S + d2.y * C;
				float v2p = d1.x * S + d1.y * C;
				float v1q = d1.x * -C + d1.y * S;
				float v2q = d2.x * -C + d2.y * S;

				Vector3 dA = new Vector3(v1p * S + v1q * -C, v1p * C + v1q * S);
				Vector3 dB = new Vector3(v2p * S + v2q * -C, v2p * C + v2q * S);

				float p = radiusA + radiusB - dist;
				if (p > float.Epsilon)
				{
					float angleAB = Mathf.Atan2(dirAB.y, dirAB.x);
					float angleBA = Mathf.Atan2(-dirAB.y, -dirAB.x);
					if (!unitA.ignoreKnockback)
					{
						unitA.CenterPosition = new Vector3(unitA.CenterPosition.x + (p * Mathf.Cos(angleAB)), unitA.CenterPosition.y, 0);
					}
					if (!unitB.ignoreKnockback)
					{
						unitB.CenterPosition = new Vector3(unitB.CenterPosition.x + (p * Mathf.Cos(angleBA)), unitB.CenterPosition.y, 0);
					}
				}
				if (dA != Vector3.zero || dB != Vector3.zero)
				{
					if (!unitA.ignoreKnockback)
					{
						unitA.Direction = dA;
					}
					if (!unitB.ignoreKnockback)
					{
						unitB.Direction = dB;
					}
				}
			}
			SendUnitCollisionMessage(unitA, unitB, contact);
		}
	}

	/// <summary>
	/// Treats each wall as an infinite line and projects the unit's center onto it. Contact means
	/// the center is within one radius of the line or already behind wall.normal. A stopped unit is
	/// nudged 0.05 along the normal. A moving unit heading into the wall, or any moving unit when
	/// checkDirection is false, is backed out along its own path and reflected, with FX and the
	/// unit's wall callback.
	/// </summary>
	public void CheckForCollisionWall(Unit unit, bool checkDirection = true, bool showFx = true)
	{
		Wall wall = null;
		for (int i = 0; i < walls.Length; i++)
		{
			wall = walls[i];

			Vector3 desireLine = unit.CenterPosition - wall.transform.position;
			Vector3 wallLine = wall.line;
			Vector3 lineFrom = Vector3.Dot(desireLine, wallLine) * wallLine;
			Vector3 desireLinePosition = wall.transform.position + lineFrom;

			float distance = Vector3.Distance(desireLinePosition, unit.CenterPosition) - unit.Radius;
			Vector3 collisionLine = unit.CenterPosition - desireLinePosition;

			if (distance <= 0 || Vector3.Dot(collisionLine, wall.normal) < 0)
			{
				unit.collisionWall = true;

				if (unit.CurrentMoveSpeed == 0)
				{
					Vector3 v = wall.normal * 0.05f;
					unit.CenterPosition = unit.CenterPosition + v;
					// Reflects the direction across the wall as d + 2(−d·n)n, so with n = (0, 1) a
					// direction of (1, −1) becomes (1, 1).
					unit.Direction = unit.Direction + Vector3.Dot(-unit.Direction, wall.normal) * wall.normal * 2;
				}
				else
				{
					float dot = Vector3.Dot(unit.Direction, wall.normal);
					if (!checkDirection || dot < 0)
					{
						float d = -distance;
						float cos = Vector3.Dot(-unit.Direction.normalized, wall.normal);
						Vector3 v;
						if (Mathf.Approximately(cos, 0f))
						{
							v = wall.normal * 0.05f;
						}
						else
						{
							// Backing up by depth ÷ cos along the reversed direction puts the
							// circle back on the wall line, so a depth of 0.1 at cos 0.5 moves the
							// unit 0.2. A path almost parallel to the wall (cos ≈ 0) just nudges
							// the unit 0.05 along the normal.
							v = ((wall.normal * d).magnitude / cos) * -unit.Direction.normalized;
						}

						unit.CenterPosition = unit.CenterPosition + v;
						unit.Direction = unit.Direction + Vector3.Dot(-unit.Direction, wall.normal) * wall.normal * 2;

						if (showFx)
						{
							FXData fx = FXManager.Instance.ActivateFX("ef_fence_hit", unit.CenterPosition - (wall.normal * unit.Radius), true);
							fx.gameObject.transform.localRotation = Quaternion.FromToRotation(Vector3.up, wall.normal);
						}

						StartCoroutine(unit.OnWallCollision());
					}
				}
			}
		}
	}

	/// <summary>
	/// Snaps each active unit that overlaps or has passed a wall to exactly one radius out along
	/// the normal, without changing its direction. Returns whether any unit was moved.
	/// ProcessPenetration uses it between its separation passes.
	/// </summary>
	public bool ResolveWallCollisions()
	{
		bool contactCount = false;
		List<Unit> activeUnitList = EntityManager.ActiveUnitList;
		Unit unit = null;
		Wall wall = null;

		// 유닛의 위치를 벽으로 이동시킴
		for (int i = 0; i < activeUnitList.Count; i++)
		{
			unit = activeUnitList[i];

			for (int j = 0; j < walls.Length; j++)
			{
				wall = walls[j];

				Vector3 desireLine = unit.CenterPosition - wall.transform.position;
				Vector3 wallLine = wall.line;
				Vector3 lineFrom = Vector3.Dot(desireLine, wallLine) * wallLine;
				Vector3 desireLinePosition = wall.transform.position + lineFrom;

				float distance = Vector3.Distance(desireLinePosition, unit.CenterPosition);
				float radius = unit.Radius;
				float p = distance - radius;

				Vector3 collisionLine = unit.CenterPosition - desireLinePosition;
				if (p < 0 || Vector3.Dot(collisionLine, wall.normal) <= 0)
				{
					unit.CenterPosition = desireLinePosition + (wall.normal * radius);
					contactCount = true;
				}
			}
		}
		return contactCount;
	}

	/// <summary>
	/// It is the mobs' turn while any alive active mob still has enableAttack set, and the users'
	/// turn otherwise.
	/// </summary>
	public void ComputeGameTurn()
	{
		List<Unit> activeUnitList = EntityManager.ActiveUnitList;
		bool existMob = false;
		for (int i = 0; i < activeUnitList.Count; i++)
		{
			Unit unit = activeUnitList[i];
			if (unit.IsMob && unit.IsAlive && unit.Mob.enableAttack)
			{
				db.CurrentTurnType = GameTurnType.Mob;
				existMob = true;
				break;
			}
		}
		if (!existMob)
		{
			db.CurrentTurnType = GameTurnType.User;
		}
	}
	#endregion Normal Function

	#region Attack Function
	public bool CheckEndAttack()
	{
		bool isFinish = true;

		if (SkillManager.GetActiveSkillCount() > 0 || SkillManager.GetUltimateSkillCount() > 0 ||
			SkillManager.GetMobActiveSkillCount() > 0 || SkillManager.GetMobUltimateSkillCount() > 0)
		{
			isFinish = false;
		}

		List<Unit> activeUnitList = EntityManager.ActiveUnitList;
		for (int i = 0; i < activeUnitList.Count; ++i)
		{
			Unit unit = activeUnitList[i];
			if (unit.IsDead)
			{
				continue;
			}

			if (unit.IsMove == true)
			{
				isFinish = false;
			}
		}

		if (AttackUnit.currentAttackCount > 0)
		{
			isFinish = false;
		}

		return isFinish;
	}

	/// <summary>
	/// Removes the unit from each contact's list and clears its own list, so the next touch with
	/// any of them counts as a new contact, firing Enter again along with a new hit-stop or
	/// knockback.
	/// </summary>
	private void ClearUnitCollisionList(Unit unit)
	{
		List<Unit> unitList = unit.ContactList;
		for (int i = 0; i < unitList.Count; ++i)
		{
			unitList[i].ContactList.Remove(unit);
		}
		unitList.Clear();
	}

	/// <summary>
	/// Keeps ContactList symmetric and turns contact changes into callbacks. A new contact is added
	/// and fires Enter, a continuing one fires Stay, and a lost one is removed and fires Exit, with
	/// each side handled separately.
	/// </summary>
	private void SendUnitCollisionMessage(Unit unitA, Unit unitB, bool isContact)
	{
		List<Unit> unitListA = unitA.ContactList;
		List<Unit> unitListB = unitB.ContactList;

		if (isContact)
		{
			// unitA가 이미 접촉 상태
			if (unitListA.Contains(unitB))
			{
				StartCoroutine(unitA.OnUnitCollisionStay(unitB));
			}
			// unitA가 접촉되지 않았던 유닛이라면
			else
			{
				unitListA.Add(unitB);
				StartCoroutine(unitA.OnUnitCollisionEnter(unitB));
			}

			// unitB가 이미 접촉 상태
			if (unitListB.Contains(unitA))
			{
				StartCoroutine(unitB.OnUnitCollisionStay(unitA));
			}
			// unitB가 접촉되지 않았던 유닛이라면
			else
			{
				unitListB.Add(unitA);
				StartCoroutine(unitB.OnUnitCollisionEnter(unitA));
			}
		}
		else
		{
			// unitA가 이미 접촉 상태
			if (unitListA.Contains(unitB))
			{
				unitListA.Remove(unitB);
				StartCoroutine(unitA.OnUnitCollisionExit(unitB));
			}

			// unitB가 이미 접촉 상태
			if (unitListB.Contains(unitA))
			{
				unitListB.Remove(unitA);
				StartCoroutine(unitB.OnUnitCollisionExit(unitA));
			}
		}
	}

	/// <summary>
	/// Adds the value to the SP of every living user unit.
	/// </summary>
	public IEnumerator UserTeamSpUp(int value)
	{
		List<Unit> userUnitList = EntityManager.UserUnitList;
		for (int i = 0; i < userUnitList.Count; i++)
		{
			if (userUnitList[i] != null && userUnitList[i].IsAlive)
			{
				userUnitList[i].User.SP += value;
			}
		}
		yield return null;
	}

	/// <summary>
	/// Gives the target unit the turn FX and hides the ready FX on every other user unit.
	/// </summary>
	void ShowUserTurnMark(Unit targetUnit)
	{
		List<Unit> userUnitList = EntityManager.UserUnitList;
		for (int i = 0; i < userUnitList.Count; ++i)
		{
			Unit unit = userUnitList[i];
			if (unit == targetUnit)
			{
				unit.ShowFXTargetCircle();
				unit.ShowFXReadyStandard();
			}
			else
			{
				unit.HideFXReadyStandard();
			}
		}
	}

	void HideUserTurnMark()
	{
		List<Unit> userUnitList = EntityManager.UserUnitList;
		for (int i = 0; i < userUnitList.Count; ++i)
		{
			Unit unit = userUnitList[i];
			unit.HideFXTargetCircle();
			unit.HideFXReadySkill();
			unit.HideFXReadyStandard();
		}
	}

	void ReadyUnits()
	{
		List<Unit> activeUnitList = EntityManager.ActiveUnitList;
		for (int i = 0; i < activeUnitList.Count; i++)
		{
			Unit unit = activeUnitList[i];
			unit.Ready();
		}
	}

	/// <summary>
	/// The same enter, stay and exit bookkeeping, applied to skill objects against active units.
	/// Once an object is marked die it stops scanning units, and KillSkillObject removes it right
	/// after this pass.
	/// </summary>
	void CheckSkillObjectCollision()
	{
		List<Unit> activeUnitList = EntityManager.ActiveUnitList;
		List<SkillObject> skillObjectList = EntityManager.SkillObjectList;
		for (int i = 0; i < skillObjectList.Count; ++i)
		{
			SkillObject so = skillObjectList[i];
			List<Unit> contactList = so.contactUnitList;
			for (int j = 0; j < activeUnitList.Count; ++j)
			{
				Unit unit = activeUnitList[j];
				if (Entity.IsCollision(unit, so))
				{
					if (contactList.Contains(unit))
					{
						StartCoroutine(so.OnUnitCollisionStay(unit));
					}
					else
					{
						contactList.Add(unit);
						StartCoroutine(so.OnUnitCollisionEnter(unit));
					}
				}
				else
				{
					if (contactList.Contains(unit))
					{
						contactList.Remove(unit);
						StartCoroutine(so.OnUnitCollisionExit(unit));
					}
				}
				if (so.die)
				{
					break;
				}
			}
		}
	}

	void KillSkillObject()
	{
		List<SkillObject> skillObjectList = EntityManager.SkillObjectList;
		for (int i = skillObjectList.Count - 1; i >= 0; --i)
		{
			SkillObject so = skillObjectList[i];
			if (so.die)
				so.Kill();
		}
	}

	/// <summary>
	/// Ultimate cut-in and execution, shared by users, mobs and replays. It dims the other units,
	/// zooms in and plays the cut-in and animation, zooms out after 0.7 s, then waits for the
	/// animation length (at least 2 s) minus 1 s. With a 1.5 s animation that length becomes 2.0,
	/// so the waits are 0.7 s and 1.0 s. The skill then fires, and its collisions are polled every
	/// fixed update until no user or mob ultimate remains, while ultimateSkillMode blocks the
	/// regular step.
	/// </summary>
	IEnumerator UseUltimateSkill()
	{
		ultimateSkillMode = true;
		FadeToBGMVolume(0.5f, 0.3f);
		ClearUnitCollisionList(AttackUnit);
		AttackUnit.Breaking = true;
		FXManager.Instance.ActivateFX("ef_dust", AttackUnit.BottomPosition, true);
		CameraExtension.ZoomCamera(((Transform)AttackUnit.transform).position, 2.0f, 0.3f, 0.3f, Holoville.HOTween.EaseType.EaseOutQuad, Holoville.HOTween.EaseType.EaseOutQuad);
		gameBackground.ShowBackgroundBlack();
		for (int i = 0; i < EntityManager.ActiveUnitList.Count; i++)
		{
			Unit u = EntityManager.ActiveUnitList[i];
			if (u != AttackUnit)
			{
				u.AnimationControl.SetColor(new Color(0.2f, 0.2f, 0.2f), 0.5f);
			}
		}
		AttackUnit.Sound.PlaySound(UnitSound.UnitSoundEffectType.UltimateSkill);
		yield return StartCoroutine(uiGame.ShowCutInUltimate(AttackUnit));
		AttackUnit.AnimationControl.PlayUltimate();
		yield return null;

		float animationTime = AttackUnit.AnimationControl.GetCurrentAnimationLength();
		if (animationTime < 2.0f)
		{
			animationTime = 2.0f;
		}
		yield return new WaitForSeconds(0.7f);
		CameraExtension.ZoomCamera(Vector3.zero, 1.0f, 0.2f, 0.2f, Holoville.HOTween.EaseType.EaseOutQuad, Holoville.HOTween.EaseType.EaseOutQuad);
		yield return new WaitForSeconds(animationTime - 1.0f);
		for (int i = 0; i < EntityManager.ActiveUnitList.Count; i++)
		{
			Unit u = EntityManager.ActiveUnitList[i];
			if (u != AttackUnit)
			{
				u.AnimationControl.SetColor(new Color(1f, 1f, 1f), 0.3f);
			}
		}
		FadeToBGMVolume(0.5f, 1.0f);

		if (AttackUnit.IsUser)
		{
			StartCoroutine(AttackUnit.User.UseUltimateSkill());
		}
		else
		{
			StartCoroutine(AttackUnit.Mob.UseUltimateSkill());
		}

		while (true)
		{
			SkillManager.CheckForCollisionUltimateSkill(EntityManager.ActiveUnitList);
			SkillManager.CheckForCollisionMobUltimateSkill(EntityManager.ActiveUnitList);
			if (SkillManager.GetUltimateSkillCount() == 0 && SkillManager.GetMobUltimateSkillCount() == 0)
				break;
			yield return new WaitForFixedUpdate();
		}



		AttackUnit.AnimationControl.PlayIdle();

		if (AttackUnit.IsUser)
		{
			AttackUnit.User.CheckUltimateSecondaryEffect();
		}
		if (AttackUnit.IsMob)
		{
			AttackUnit.Mob.CheckMobUltimateSecondaryEffect();
		}

		gameBackground.HideBackgroundBlack();
		ultimateSkillMode = false;
	}

	/// <summary>
	/// Launch shared by local and replayed user shots: marks the attacker, shoots it, and plays the
	/// booster FX and sound.
	/// </summary>
	void ShootUnit(Unit unit, Vector3 direction)
	{
		unit.Attacker = true;
		unit.Shoot(direction);
		unit.FXControl.ShowBoosterFX();
		CachedSoundManager.PlayEFT(FGSoundDefine.EFFECT_SLINGSHOT_SHOOTING);
	}

	/// <summary>
	/// Counts play time in unscaled seconds. Battle mode fails at 20 × 60 = 1200 s by assigning
	/// ExitState directly, which also ends the loop.
	/// </summary>
	IEnumerator CheckPlayTime()
	{
		while (true)
		{
			db.Record.playTime += Time.unscaledDeltaTime;
			if (IsMultiBattlePlay && db.Record.playTime >= 20 * 60)
			{
				exitType = GameExitType.Fail;
				CurrentState = GameState.ExitState;
				yield break;
			}

			yield return null;
		}
	}

	/// <summary>
	/// Timing-shot UI appears only for user attackers whose character has a nonzero timing_tick.
	/// </summary>
	public void ActiveTimingShot(bool isUsing = true)
	{
		if (AttackUnit.IsUser == false || AttackUnit.userCharacter.timing_tick == 0)
		{
			return;
		}
		uiGame.ActiveTimingShotUI(isUsing, AttackUnit);
	}

	public IEnumerator ActiveTimingShotWithDelay(float delay, bool isActive)
	{
		yield return new WaitForSeconds(delay);
		ActiveTimingShot(isActive);
	}

	/// <summary>
	/// Reads the timing as a whole percent, so 0.87 becomes 87, and compares it with the perfect
	/// threshold first and then the good one. Each grade slows time, plays its banner and runs that
	/// grade's ability skills; below good, only the UI animation is stopped.
	/// </summary>
	public void ApplyTimingValue()
	{
		uiGame.StopTimingShotUIAnimation();
		if (AttackUnit.IsUser == false || AttackUnit.userCharacter.timing_tick == 0)
		{
			return;
		}
		int result = (int)(uiGame.GetTiming() * 100);

		if (result >= GameSettings.Get().timingShotSettings.perfectEffect)
		{
			Singleton<TimeManager>.Instance.StartTimeScaleTimingShot();
			StartCoroutine(uiGame.PlayUIAnimation(UIGame.UIAnimationType.TimingShot, false));
			for (int i = 0; i < AttackUnit.User.timingPerfectSkill.Length; i++)
			{
				AbilitySkill skill = AttackUnit.User.timingPerfectSkill[i];
				if (skill != null)
				{
					skill.Execute();
				}
			}
		}
		else if (result >= GameSettings.Get().timingShotSettings.goodEffect)
		{
			Singleton<TimeManager>.Instance.StartTimeScaleTimingShot();
			StartCoroutine(uiGame.PlayUIAnimation(UIGame.UIAnimationType.TimingShot80, false));
			for (int i = 0; i < AttackUnit.User.timingGoodSkill.Length; i++)
			{
				AbilitySkill skill = AttackUnit.User.timingGoodSkill[i];
				if (skill != null)
				{
					skill.Execute();
				}
			}
		}
	}

	/// <summary>
	/// Cube skills applied at each round start. Element HP cuts add up per element (indexed by
	/// Element − 1 across five elements), boss cuts add up together, and SP recovery adds raw
	/// points. Each matching alive mob's HP drops to at most HPMax × (1 − cut): a boss at 900/1000
	/// with a 20% cut ends at 800, while one already at 700 stays there. The affected mobs are then
	/// shown.
	/// </summary>
	public IEnumerator ApplyRoundCubeEffect()
	{
		List<Unit> userList = EntityManager.UserUnitList;
		float[] elementDeHp = new float[5];	// 유저의 첫 턴부터 적용시킴
		float bossDeHp = 0;
		int recoverSp = 0;	// 회복형은 적용방식이 다름

		for (int i = 0; i < 5; i++)
		{
			elementDeHp[i] = 0.0f;
		}

		for (int i = 0; i < userList.Count; i++)
		{
			Unit unit = userList[i];
			if (unit != null && unit.User.MyCubeSkill != null)
			{
				ExCubeSkill exCube = unit.User.MyCubeSkill.SkillData;
				if(exCube.type == CubeSkillType.SK_ELEMENT_DE_HP && exCube.SkillTarget > 0)
				{
					elementDeHp[exCube.SkillTarget - 1] += exCube.SkillValue * 0.01f;
				}
				if (exCube.type == CubeSkillType.SK_BOSS_DE_HP)
				{
					bossDeHp += exCube.SkillValue * 0.01f;
				}
				if (exCube.type == CubeSkillType.SK_AUTO_RECOVERY_SP)
				{
					recoverSp += exCube.SkillValue;
				}
			}
		}

		List<Unit> mobList = EntityManager.MobUnitList;
		List<Unit> targetList = new List<Unit>();

		for (int i = 0; i < mobList.Count; i++)
		{
			Unit unit = mobList[i];
			if (unit.IsAlive == false)
			{
				continue;
			}
			if (unit.Mob.IsBoss)
			{
				if (bossDeHp > 0)
				{
					targetList.Add(unit);
					unit.SetHP(Mathf.Min(unit.HP, (int)(unit.HPMax * (1 - bossDeHp))));
				}
			}
			else if (elementDeHp[(int)unit.Element - 1] > 0)
			{
				targetList.Add(unit);
				unit.SetHP(Mathf.Min(unit.HP, (int)(unit.HPMax * (1 - elementDeHp[(int)unit.Element - 1]))));
			}
		}

		if(recoverSp > 0)
		{
			for (int i = 0; i < userList.Count; i++)
			{
				userList[i].User.RecoverySP(recoverSp);
			}
		}

		// 연출화면 보여주기
		yield return StartCoroutine(uiGame.ShowUIRoundCubeEffect(targetList));
		yield break;
	}
	#endregion Attack Function
}
