//------------------------------------------------------------------------------
// DataManager.cs
//------------------------------------------------------------------------------
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Holds the client's game data in one singleton: static tables deserialized from JSON export
/// files, the player's units, cubes, teams, friends and novel progress received from the server,
/// and per-session choices such as the selected play mode and stage. LoadData starts the per-area
/// loader coroutines one after another, a tenth of a second apart, and sets loadedData once all
/// have been started; most lookups then search those lists linearly or with LINQ and assume the
/// table is loaded. Seven battle teams and seven out-cell teams are created by LoadCharacterData
/// and filled by LoadBattleTeam and LoadOutCellTeam, which resolve unit uids through the player's
/// unit list, so that list has to be loaded first. "New" badge flags for units, friends, friend
/// requests, achievements and novels live in dictionaries that their Save methods serialize to
/// encrypted player prefs, and several setters raise AppManager change events so listening screens
/// can refresh.
/// </summary>
public class DataManager : Singleton<DataManager>
{
	/*
		데이터 매니져
	유저정보, 유닛정보, 지역정보 등
	모든 데이터를 가지고 있다.
	*/

	public const int MaxUserCharacterOfTeam = 4;
	/// <summary>
	/// Index into a save's userUnitDataList that CreateHelperDataFromSaveGame reads the helper unit
	/// from.
	/// </summary>
	public const int FriendIndex = 3;
	/// <summary>
	/// Caps how many uids SetUserCharacter(int, long[]) examines; later entries of a longer array
	/// are ignored.
	/// </summary>
	public const int MaxUserCharacterOfBattle = 4;
	/// <summary>
	/// Size of both team arrays, and so the valid index range 0 to 6 checked by GetBattleTeamIndex
	/// and GetOutCellTeamIndex.
	/// </summary>
	public const int MaxBattleTeam = 7;

	// Server data
	public List<long> disconnectedUserList;

	/// <summary>
	/// Replaced item by item in BackupConnectedNetworkUserList; the list object itself stays the
	/// same, so a reference from GetNetworkUserList sees later backups.
	/// </summary>
	public List<NetworkUser> networkUserList;

	/// <summary>
	/// Backing value of currentBattleTeam; it starts at 0, so the first team counts as current
	/// until LoadBattleTeam finds a team flagged in use.
	/// </summary>
	private int currentBattleTeamIndex;
	/// <summary>
	/// Backing value of currentOutCellTeam, starting at 0 in the same way as the battle team index.
	/// </summary>
	private int currentOutCellTeamIndex;

	// Web Api data
	public List<ApiUnitTeam> unitTeamList;
	/// <summary>
	/// Server out-cell team list read by LoadOutCellTeam; its slotnum values are 1-based.
	/// </summary>
	public List<ApiOutCellTeam> outCellUnitTeamList;

	/// <summary>
	/// Team table loaded from the language-suffixed team export file; GetTeamDataById and
	/// EmblemObjectSetting read from it.
	/// </summary>
	[SerializeField] private List<ExTeamData> teamDataList;


	[SerializeField]
	// Export Data
	private List<ExCharacterData> characterDataList;
	[SerializeField]
	private List<ExCharacterText> characterTextList;
	[SerializeField]
	private List<ExCharacterResourceData> characterResourceDataList;
	[SerializeField]
	private List<ExCharacterSoundData> characterSoundDataList;
	[SerializeField]
	private List<ExCharacterStatData> characterStatDataList;
	[SerializeField]
	private List<ExMobStatData> mobStatDataList;
	[SerializeField]
	private List<ExBoostStatData> boostStatDataList;

	[SerializeField]
	private List<ExLoadingCharacterData> loadingCharactertDataList;



	/// <summary>
	/// The player's owned units; GetUserCharacter resolves team slots against this list by uid, so
	/// teams can only hold units present here.
	/// </summary>
	[SerializeField]
	// Local save data
	private List<UserCharacter> userCharacterList;

	[SerializeField]
	private List<ApiCubeData> userCubeList;

	/// <summary>
	/// Created with MaxBattleTeam empty slots by the constructor; the BattleTeam objects are only
	/// built in LoadCharacterData, and until then every element is null.
	/// </summary>
	[SerializeField]
	private BattleTeam[] battleTeamList;

	[SerializeField]
	private OutCellTeam[] outCellTeamList;

	/// <summary>
	/// Snapshot built by the BattleTeam copy constructor in BackupCurrentBattleTeam, kept apart
	/// from the live teams.
	/// </summary>
	[SerializeField]
	private BattleTeam battleTeamBackupData;

	[SerializeField]
	private OutCellTeam outCellTeamBackupData;

	/// <summary>
	/// Unit uid to "still new" flag: true means the badge shows, false means the unit has been
	/// seen. Saved under the NewChracterInfo prefs key.
	/// </summary>
	[SerializeField]
	private Dictionary<long, bool> newUnitDataDic; // key,new??

	[SerializeField]
	private List<ApiEpisodeData> episodeList;

	[SerializeField]
	private List<ExCubePiece> cubepieceList;

	[SerializeField]
	private List<ExCubeUpgradeCost> cubeUpgradeCostList;

	[SerializeField]
	private List<ExCubeStage> cubeStageList;

	/// <summary>
	/// Emoji table; not marked for serialization, and filled only by LoadEmojiData.
	/// </summary>
	private List<ExportEmojiData> exportEmojiList;

	/// <summary>
	/// Event UI entries grouped by their gnb layer value, built up by LoadEventData.
	/// </summary>
	[SerializeField]
	private Dictionary<GNBLayerMode, List<ExportEventAssetUI>> exportAssetUIDic;

	[SerializeField]
	private List<ExportEventAssetBG> exportAssetBGList;

	[SerializeField]
	private List<ApiUserFriend> userFriendList;

	/// <summary>
	/// Per-friend flags kept in newFriendDataDic and serialized to prefs; a fresh instance means
	/// not a favorite and still new.
	/// </summary>
	public class FriendInfo
	{
		public bool MyFavorites = false;
		public bool New = true;
	}

	/// <summary>
	/// Keyed by friend_oid; rebuilt from the server friend list in SetUserFriendList so it tracks
	/// only current friends.
	/// </summary>
	[SerializeField]
	private Dictionary<long, FriendInfo> newFriendDataDic; // key,new??

	[SerializeField]
	private List<ApiUserFriend> userFriendRequestList;

	/// <summary>
	/// Friend request oid to "still new" flag, saved under its own prefs key separately from the
	/// friend flags.
	/// </summary>
	[SerializeField]
	private Dictionary<long, bool> newFriendRequestDataDic; // key,new??

	/// <summary>
	/// Helper candidates from the server; IsNewFriendCheck reads it without a null check, so it
	/// must be set before that call.
	/// </summary>
	[SerializeField]
	private List<ApiUserFriend> userHelperList;

	[SerializeField]
	private GameSettings gameSettings;

	public int mvpUnitIndex;

	// 끊김 재접속에 사용({Packet} reqPlayerReady Request_Flag:2)
	public int userCoin;
	public int userExp;
	public List<UserCharacter> newUnitList;

	/// <summary>
	/// Backing list for collectionList; starts empty from the constructor.
	/// </summary>
	[SerializeField]
	private List<ApiCollectionData> collectionDataList;
	public List<ApiCollectionData> collectionList
	{
		get {
			return collectionDataList;
		}
		// Assigning the list rebuilds the novel unlock table through NovelCollectCompare before
		// the change event is raised, so listeners already see updated novel flags.
		// NovelCollectCompare reads the novel and character tables, so they must be loaded before
		// this setter runs.
		set {
			collectionDataList = value;

			NovelCollectCompare();

			AppManager.OnChangeExecute(ApiChangeEventType.CollectionList);
		}
	}

	/// <summary>
	/// Achievement index to "new" flag; it stays null until LoadAchievementList creates or restores
	/// it, and ADDAchievementDic needs it to exist.
	/// </summary>
	public Dictionary<int, bool> AchievementDicList; // key , new??

	public Dictionary<string, bool> AchievementWeeklyDicList; // key , new??

	[SerializeField]
	private List<ExportUserRank> userRankDataList; //유저레벨 경험치 데이타

	[SerializeField]
	private List<ExportUnitLevelExp> unitLevelExpDataList; //캐릭터레벨 경험치 데이타

	[SerializeField]
	private List<ExportUnitUltimateLevelExp> unitUltimateLevelExpDataList; //어빌리티 경험치 테이블

	[SerializeField]
	private List<ExportUnitLevelStat> unitLevelStatDataList; // 유닛등급별 레벨에 따른상승 스텟 테이블

	[SerializeField]
	private List<ExportSatkStat> satkStatList; // 특수공격 스탯

	/*
	 * multi data
	 */

	[SerializeField]
	private ApiMultiRoomKey multiRoomKeyData;

	[SerializeField]
	private MultiRoomSetting multiRoomSettingData;
	[SerializeField]
	private SocketCommon.MultiGameRoomStruct multiGameRoomInfo;

	/// <summary>
	/// Four room slots rebuilt by SetMultiGameRoomInfo; present players are packed from slot 0 and
	/// the remaining slots are null.
	/// </summary>
	[SerializeField]
	private MultiRoomCharacter[] roomCharacterList;

	/// <summary>
	/// Shared multiplayer team created lazily by CreateMultiBattleTeam with index -1 and reused on
	/// later calls.
	/// </summary>
	[SerializeField]
	private BattleTeam multiBattleTeam;

	/*
	 * multi battle data
	 */
	[SerializeField]
	private ApiBattleAnteKey battleAnteKeyData;

	[SerializeField]
	private ApiBattleRoomKey battleRoomKeyData;

	/// <summary>
	/// Owner oid taken from the last one-versus-one room join acknowledgement.
	/// </summary>
	private long multiBattleHostOid;
	private SocketCommon.OVsOGameRoomPlayerStruct multiBattleHostPlayerData;
	private SocketCommon.OVsOGameRoomPlayerStruct multiBattleGuestPlayerData;

	/// <summary>
	/// Teams built lazily from the host and guest player data; SetBattleSoloRoomInfo resets both to
	/// null so they are rebuilt for the new room.
	/// </summary>
	private BattleTeam multiBattleHostTeam;
	private BattleTeam multiBattleGuestTeam;

	/*
	 * novel data
	 * 
	 */

	[SerializeField]
	private List<ExportNovelTeam> novelTeamList;
	[SerializeField]
	private List<ExportNovelPerson> novelPersonList;
	[SerializeField]
	private List<ExportNovelPage> novelPageList;
	[SerializeField]
	private List<ExportTextData> novelPersonTextList;

	[SerializeField]
	private PrefsNovelUserInfo novelUserInfo;

	[SerializeField]
	private bool checkNewNovel;

	/*
	 * outcell ranking
	 */

	[SerializeField]
	private List<ApiOutCellRankingInfo> outcellRankingList;
	[SerializeField]
	private List<ApiOutCellRankingInfo> outcellRankingListLastWeek;

	[SerializeField]
	private ApiOutCellRankingInfo outcellMyRanking;
	[SerializeField]
	private ApiOutCellRankingInfo outcellMyRankingLastWeek;

	[SerializeField]
	private List<ApiOutCellRankingLineInfo> outcellRankingLineList;
	[SerializeField]
	private List<ApiOutCellRankingLineInfo> outcellRankingLineListLastWeek;

	/*
	 * AssetBundle data
	 * 
	 */

	[Serializable]
	public class DMSkill
	{
		[SerializeField]
		public List<ExActiveSkill> activeSkillDataList;
		[SerializeField]
		public List<ExUltimateSkill> ultimateSkillDataList;
		[SerializeField]
		public List<ExMobUltimateSkill> mobUltimateSkillDataList;
		[SerializeField]
		public List<ExAbilitySkill> abilitySkillDataList;
		[SerializeField]
		public List<ExMobActiveSkill> mobActiveSkillDataList;
		[SerializeField]
		public List<ExMobAbilitySkill> mobAbilitySkillDataList;
		[SerializeField]
		public List<ExActiveSkillInfo> activeSkillInfoDataList;
		[SerializeField]
		public List<ExUltimateSkillInfo> ultimateSkillInfoDataList;
		[SerializeField]
		public List<ExMobActiveSkillInfo> mobActiveSkillInfoDataList;
		[SerializeField]
		public List<ExMobUltimateSkillInfo> mobUltimateSkillInfoDataList;
		[SerializeField]
		public List<ExEmblemData> emblemDataList;

		[SerializeField]
		public List<ExCubeSkill> cubeSkillDataList;

		[SerializeField]
		public List<ExIconSkill> iconSkillDataList;
		[SerializeField]
		public List<ExSkillText> activeSkillTextDataList;
		[SerializeField]
		public List<ExSkillText> ultimateSkillTextDataList;
		[SerializeField]
		public List<ExSkillText> abilitySkillTextDataList;
		[SerializeField]
		public List<ExSkillText> emblemSkillTextDataList;
		[SerializeField]
		public List<ExSkillText> cubeSkillTextDataList;
	}

	/// <summary>
	/// Container for every skill table; the constructor creates it empty and LoadSkillData assigns
	/// each list.
	/// </summary>
	[SerializeField]
	private DMSkill skill;

	/*
	 * Stage data 
	*/

	[SerializeField] private List<ExportTextData> areaTextList;
	[SerializeField] private List<ExportTextData> chapterTextList;
	[SerializeField] private List<ExportChapterBossInfoData> chapterBossInfoList;
	[SerializeField] private List<ExportTextData> stageTextList;

	[SerializeField] private List<ExAreaData> areaDataList;
	[SerializeField] private List<ExChapterData> chapterDataList;
	[SerializeField] private List<ExStageData> stageDataList;

	[SerializeField] private List<ExEpisodeStage> episodeStageDataList;
	[SerializeField] private List<ExOutCellStage> outCellStageDataList;

	[SerializeField] private List<ExRoundData> roundDataList;

	[SerializeField] private List<ApiSpecialDungeon> specialDungeonList;
	/// <summary>
	/// Time of the last SetSpecialDungeonList call; CheckSpecialEventRefesh measures elapsed time
	/// against it. Before any call it holds the DateTime default value.
	/// </summary>
	private DateTime cachedSpecialDungeonTime;

	[SerializeField] private List<ApiSpecialDungeon> standardDungeonList;

	[SerializeField] private List<ExMobEntry> mobEntryList;
	[SerializeField] private List<ExPosition> positionDataList;
	[SerializeField] private List<ExPattern> patternDataList;
	[SerializeField] private List<ExResBg> resourceBgDataList;

	/// <summary>
	/// Stage id to local play count; created or restored by StagePlayCountLoad at the end of
	/// LoadStageData and written back only by StagePlayCountSave.
	/// </summary>
	private Dictionary<int, int> stagePlayCount;

	private List<ExGameItemData> gameItemDataList;
	private List<ExGameItemInfoData> gameItemInfoDataList;
	/// <summary>
	/// Battle effect rows whose name and description are filled in from the separate text table
	/// during LoadStageData.
	/// </summary>
	public List<ExGameBattleEffectData> gameBattleEffectDataList;
	private List<ExGameBattleEffectInfoData> gameBattleEffectInfoDataList;
	private List<ExGameItemBombInfoData> gameItemBombInfoDataList;

	/* stage modes */
	[SerializeField] private GamePlayMode selectedPlayMode;

	[SerializeField] private SingleModeType selectedMode;
	[SerializeField] private int selectedAreaId;
	[SerializeField] private int selectedChapterId;
	[SerializeField] private int selectedStageId;
	[SerializeField] private ApiSpecialDungeon selectedEventDungeon;
	/* reward */
	[SerializeField] private ApiGameClearResult lastClearResult;

	[SerializeField] private ApiChapterReward chapterReward;
	[SerializeField] private ApiChapterReward episodePointReward;

	[SerializeField] private ApiEpisodeData episodeData;

	[SerializeField] private ApiRelationshipReward relationshipReward;
	[SerializeField] private ApiOutCellRankingLineInfo myOutCellLineRank;

	[SerializeField] private ApiEquipEmblem gameEmblemData;

	[SerializeField] private ObscuredLong gameDataIndex;
	[SerializeField] private List<ApiGameData> gameDataList;
	[SerializeField] private List<List<ApiLootData>> lootDataList;
	[SerializeField] private ApiClearGameLootData clearLootData;

	[SerializeField] private List<ApiBonusGameLootData> bonusGameLootDataList;

	private List<ApiClearOutCell> outCellClearList;

	/// <summary>
	/// Cursor into the shuffled tip list used by GetRandomGameTipData; wraps back to 0 at the end.
	/// </summary>
	private int currentGameTip;
	private int currentGameBattleTip;

	[SerializeField] private List<ExportGameTip> exportGameTipList;
	[SerializeField] private List<ExportGameTip> exportGameBattleTipList;


	/// <summary>
	/// Game text keyed by name; ToDictionary throws if two rows share a name, so names in the
	/// export must be unique.
	/// </summary>
	[SerializeField] private Dictionary<string, ExportGameText> exportGameTextDic;
	[SerializeField] private Dictionary<int, ExportSkilText> exportSkillTextDic;

	// system data
	// 서버에서 내려오는 text, 번역 파일 없음
	[SerializeField] private Dictionary<int, ExportServerText> exportServerTextDic;

	// story data

	[SerializeField] private List<ExportCutSceneTitle> exportCutSceneTitleList;
	[SerializeField] private List<ExportCutSceneWord> exportCutSceneWordList;

	//table data
	[SerializeField] private List<ExportUnitGradeCost> unitGradeCostDataList;
	[SerializeField] private List<ExportUnitEvolution> unitEvolutionDataList;
	[SerializeField] private List<ExportUnitMutation> unitMutationDataList;
	[SerializeField] private List<ExportUnitOverLevel> unitOverLevelDataList;
	[SerializeField] private List<ExportUnitLuckSphere> luckSphereDataList;
	[SerializeField] private List<ExportCubeCostData> cubeCostDataList;

	/// <summary>
	/// Set by LoadData after every loader has been started; both LoadData overloads skip all
	/// loading when it is already true.
	/// </summary>
	public bool loadedData;
	/// <summary>
	/// Matches the ten progress callbacks that LoadData(Action&lt;int&gt;) reports, numbered 1
	/// through 10.
	/// </summary>
	public int allBundleCount;

	/// <summary>
	/// Creates the containers that must exist before any loader or server update runs; the team
	/// arrays are sized here but hold nulls until LoadCharacterData builds the teams.
	/// </summary>
	public DataManager()
	{
		userCharacterList = new List<UserCharacter>();
		userCubeList = new List<ApiCubeData>();
		battleTeamList = new BattleTeam[MaxBattleTeam];
		outCellTeamList = new OutCellTeam[MaxBattleTeam];

		newUnitDataDic = new Dictionary<long, bool>();

		episodeList = new List<ApiEpisodeData>();

		exportAssetUIDic = new Dictionary<GNBLayerMode, List<ExportEventAssetUI>>();

		newFriendDataDic = new Dictionary<long, FriendInfo>();
		newFriendRequestDataDic = new Dictionary<long, bool>();
		newUnitList = new List<UserCharacter>();
		collectionDataList = new List<ApiCollectionData>();
		//MultiRoomSetting
		multiRoomSettingData = new MultiRoomSetting();

		// Four slots for multiplayer room characters, matching the loop bounds used by
		// SetMultiGameRoomInfo and CreateMultiBattleTeam.
		roomCharacterList = new MultiRoomCharacter[4];

		skill = new DMSkill();

		exportGameTextDic = new Dictionary<string, ExportGameText>();
		exportSkillTextDic = new Dictionary<int, ExportSkilText>();
		exportServerTextDic = new Dictionary<int, ExportServerText>();

		allBundleCount = 10;

		disconnectedUserList = new List<long>();

		networkUserList = new List<NetworkUser>();
	}

	public ApiUserInfo BackupUserInfo { get; set; }

	/// <summary>
	/// Keeps whatever Clone() returns for the current user info in BackupUserInfo, so the backup is
	/// a separate object from AppManager's live info.
	/// </summary>
	public void BackupCurrentUserInfo()
	{
		BackupUserInfo = AppManager.Instance.userInfo.Clone();
	}

	public void BackupConnectedNetworkUserList(List<NetworkUser> list)
	{
		// Clearing and refilling the existing list, instead of assigning the argument, keeps
		// references handed out earlier valid.
		networkUserList.Clear();
		networkUserList.AddRange(list);
	}

	public List<NetworkUser> GetNetworkUserList()
	{
		return networkUserList;
	}

	public int currentBattleTeam
	{
		get {
			return currentBattleTeamIndex;
		}
		// Moves the in-use flag: the team at the old index is marked unused, then the new one
		// marked used. Switching from 2 to 5 clears team 2 and sets team 5; an index outside 0 to
		// 6 yields null and that side is skipped, but the value is stored anyway, and
		// GetCurrentBattleTeam indexes the array with it directly.
		set {
			BattleTeam currentTeam = GetBattleTeamIndex(currentBattleTeamIndex);
			if (currentTeam != null)
			{
				currentTeam.SetUnitTeamUsed(false);
			}
			currentBattleTeamIndex = value;
			currentTeam = GetBattleTeamIndex(currentBattleTeamIndex);
			if (currentTeam != null)
			{
				currentTeam.SetUnitTeamUsed(true);
			}
		}
	}

	public int currentOutCellTeam
	{
		get {
			return currentOutCellTeamIndex;
		}
		// Same in-use handover as currentBattleTeam, applied to the out-cell teams through
		// SetOutCellTeamUsed.
		set {
			OutCellTeam outCellTeam = GetOutCellTeamIndex(currentOutCellTeamIndex);
			if (outCellTeam != null)
			{
				outCellTeam.SetOutCellTeamUsed(false);
			}
			currentOutCellTeamIndex = value;
			outCellTeam = GetOutCellTeamIndex(currentOutCellTeamIndex);
			if (outCellTeam != null)
			{
				outCellTeam.SetOutCellTeamUsed(true);
			}
		}
	}

	// Data loader

	public IEnumerator LoadCharacterData()
	{
		// Loads the team, character, text, resource, sound and stat tables, then builds the team
		// objects. Files wrapped in LanguageAppendPrefix are picked per language; the rest are
		// shared by every language.
		string textData = ResourceHelper.LoadJsonData(AppManager.LanguageAppendPrefix("ExportTeam"));
		teamDataList = JsonHelper.DeserializeObject<List<ExTeamData>>(textData);

		textData = ResourceHelper.LoadJsonData("ExportCharacter");
		characterDataList = JsonHelper.DeserializeObject<List<ExCharacterData>>(textData);

		textData = ResourceHelper.LoadJsonData(AppManager.LanguageAppendPrefix("ExportCharacterText"));
		characterTextList = JsonHelper.DeserializeObject<List<ExCharacterText>>(textData);

		textData = ResourceHelper.LoadJsonData("ExportCharacterResource");
		characterResourceDataList = JsonHelper.DeserializeObject<List<ExCharacterResourceData>>(textData);

		textData = ResourceHelper.LoadJsonData("ExportCharacterSound");
		characterSoundDataList = JsonHelper.DeserializeObject<List<ExCharacterSoundData>>(textData);

		textData = ResourceHelper.LoadJsonData("ExportCharacterStat");
		characterStatDataList = JsonHelper.DeserializeObject<List<ExCharacterStatData>>(textData);

		textData = ResourceHelper.LoadJsonData("ExportMobStat");
		mobStatDataList = JsonHelper.DeserializeObject<List<ExMobStatData>>(textData);

		textData = ResourceHelper.LoadJsonData("ExportBoostStat");
		// Only the boost stat table is optional here; when its text is empty the list keeps its
		// previous value.
		if (!string.IsNullOrEmpty(textData))
		{
			boostStatDataList = JsonHelper.DeserializeObject<List<ExBoostStatData>>(textData);
		}

		// Replaces every team slot with a fresh team carrying its own index. LoadBattleTeam and
		// LoadOutCellTeam skip null slots, so calling them before this step fills no team.
		for (int i = 0; i < MaxBattleTeam; ++i)
		{
			BattleTeam bt = new BattleTeam(i);
			battleTeamList[i] = bt;
			OutCellTeam ot = new OutCellTeam(i);
			outCellTeamList[i] = ot;
		}

		// Restores saved new-unit flags; with no saved text the constructor's empty dictionary
		// stays.
		LoadNewUnitDataList();
		yield break;
	}

	public BattleTeam GetCurrentBattleTeam()
	{
		// Indexes the array without the range check that GetBattleTeamIndex performs.
		return battleTeamList[this.currentBattleTeam];
	}

	public OutCellTeam GetCurrentOutCellTeam()
	{
		return outCellTeamList[this.currentOutCellTeam];
	}

	public BattleTeam GetBattleTeam()
	{
		// Only MultiMode uses the shared multiplayer team; single mode, multi battle mode and any
		// other value fall back to the current single-player team.
		switch (SelectedPlayMode)
		{
			case GamePlayMode.SingleMode:
				return GetCurrentBattleTeam();

			case GamePlayMode.MultiMode:
				return GetMultiBattleTeam();

			case GamePlayMode.MultiBattleMode:
				return GetCurrentBattleTeam();

		}

		return GetCurrentBattleTeam();

	}

	public BattleTeam GetBattleTeamIndex(int index)
	{
		// Returns null for an index outside 0 to MaxBattleTeam - 1, which lets callers skip bad
		// server slot numbers instead of throwing.
		if (0 <= index && index < DataManager.MaxBattleTeam)
		{
			return battleTeamList[index];
		}

		return null;
	}

	public OutCellTeam GetOutCellTeamIndex(int index)
	{
		if (0 <= index && index < DataManager.MaxBattleTeam)
		{
			return outCellTeamList[index];
		}

		return null;
	}

	public BattleTeam[] GetBattleTeamList()
	{
		return battleTeamList;
	}

	public OutCellTeam[] GetOutCellTeamList()
	{
		return outCellTeamList;
	}

	public void LoadBattleTeam()
	{
		// Rebuilds the battle teams from the server team list; the player's unit list must already
		// be loaded because each slot is resolved by uid.
		if (unitTeamList == null)
		{
			return;
		}
		for (int i = 0; i < unitTeamList.Count; ++i)
		{
			ApiUnitTeam teamInfo = unitTeamList[i];
			if (teamInfo == null)
			{
				continue;
			}
			// Server slot numbers are 1-based: slotnum 1 maps to index 0, and slotnum 8 maps to 7,
			// which GetBattleTeamIndex rejects, so that entry is skipped.
			int index = teamInfo.slotnum - 1;
			BattleTeam bt = GetBattleTeamIndex(index);
			if (bt != null)
			{
				if (teamInfo.is_use)
				{
					// Selecting through the property also updates the in-use flags; if several
					// entries have is_use set, the last one in the list wins.
					currentBattleTeam = index;
				}

				bt.SetUnitTeam(teamInfo);
				// Only slots 0 to 2 are set here, from leader, unit1 and unit2; an unknown uid
				// yields null and empties that slot, and slot 3 keeps what it had.
				bt.SetUserCharacter(0, GetUserCharacter(teamInfo.leader));
				bt.SetUserCharacter(1, GetUserCharacter(teamInfo.unit1));
				bt.SetUserCharacter(2, GetUserCharacter(teamInfo.unit2));
			}
		}
	}

	public void LoadOutCellTeam()
	{
		// Out-cell counterpart of LoadBattleTeam, with four member slots taken from leader and
		// unit1 to unit3.
		if (outCellUnitTeamList == null)
		{
			return;
		}
		for (int i = 0; i < outCellUnitTeamList.Count; ++i)
		{
			ApiOutCellTeam otTeamInfo = outCellUnitTeamList[i];
			if (otTeamInfo == null)
			{
				continue;
			}
			int index = otTeamInfo.slotnum - 1;
			OutCellTeam ot = GetOutCellTeamIndex(index);
			if (ot != null)
			{
				if (otTeamInfo.is_use)
				{
					currentOutCellTeam = index;
				}

				ot.SetOutCellTeam(otTeamInfo);
				ot.SetUserCharacter(0, GetUserCharacter(otTeamInfo.leader));
				ot.SetUserCharacter(1, GetUserCharacter(otTeamInfo.unit1));
				ot.SetUserCharacter(2, GetUserCharacter(otTeamInfo.unit2));
				ot.SetUserCharacter(3, GetUserCharacter(otTeamInfo.unit3));
			}
		}
	}

	public void BackupCurrentBattleTeam()
	{
		// Goes through GetBattleTeam, so in multiplayer mode the shared multiplayer team is copied
		// instead of the current single-player team.
		battleTeamBackupData = new BattleTeam(GetBattleTeam());
	}

	public void BackupCurrentOutCellTeam()
	{
		// Always copies the current out-cell team; there is no mode switch as in
		// BackupCurrentBattleTeam.
		outCellTeamBackupData = new OutCellTeam(GetCurrentOutCellTeam());
	}

	public BattleTeam GetBattleTeamBackupData()
	{
		return battleTeamBackupData;
	}

	public OutCellTeam GetOutCellTeamBackupData()
	{
		return outCellTeamBackupData;
	}

	public void SetUserCharacter(int battleTeamIndex, int characterIndex, long uid)
	{
		// A positive uid that is not in the player's unit list leaves the slot unchanged; zero or
		// a negative uid clears the slot.
		if (uid > 0)
		{
			UserCharacter uc = GetUserCharacter(uid);
			if (uc != null)
			{
				battleTeamList[battleTeamIndex].SetUserCharacter(characterIndex, uc);
			}
		}
		else
		{
			battleTeamList[battleTeamIndex].SetUserCharacter(characterIndex, null);
		}
	}

	public void SetOutCellUserCharacter(int outCellTeamIndex, int characterIndex, long uid)
	{
		// Same rule as SetUserCharacter, applied to the out-cell team array.
		if (uid > 0)
		{
			UserCharacter uc = GetUserCharacter(uid);
			if (uc != null)
			{
				outCellTeamList[outCellTeamIndex].SetUserCharacter(characterIndex, uc);
			}
		}
		else
		{
			outCellTeamList[outCellTeamIndex].SetUserCharacter(characterIndex, null);
		}
	}

	public void SetFriendCharacter(UserCharacter uc)
	{
		// Puts the same helper unit into every battle team; a null argument is ignored, so this
		// cannot clear the helper, and out-cell teams are not touched.
		if (uc != null)
		{
			for (int i = 0; i < MaxBattleTeam; ++i)
			{
				battleTeamList[i].SetFriendCharacter(uc);
			}
		}
	}

	public void SetUserCharacter(int battleTeamIndex, long[] uids)
	{
		// Packs found units into consecutive slots: uids {10, 99, 12} with 99 unknown put unit 10
		// in slot 0 and unit 12 in slot 1; slots after the last placed unit keep their old
		// contents.
		UserCharacter uc = null;
		int index = 0;
		for (int i = 0; i < uids.Length && i < MaxUserCharacterOfBattle; ++i)
		{
			uc = GetUserCharacter(uids[i]);
			if (uc != null)
			{
				battleTeamList[battleTeamIndex].SetUserCharacter(index, uc);
				index++;
			}
		}
	}

	public UserCharacter GetUserCharacter(long uid)
	{
		// Linear search returning the first unit whose uid matches, or null when none does.
		UserCharacter uc = null;
		for (int i = 0; i < userCharacterList.Count; ++i)
		{
			if (userCharacterList[i].uid == uid)
			{
				uc = userCharacterList[i];
				break;
			}
		}
		return uc;
	}

	public void LoadUserCharacterList(List<ApiUserUnit> unitList)
	{
		// get user character list
		userCharacterList.Clear();
		// Rebuilds the unit list from scratch; AddUserCharacter flags each unit not yet in
		// newUnitDataDic as new and saves.
		if (unitList != null)
		{
			for (int i = 0; i < unitList.Count; ++i)
			{
				AddUserCharacter(unitList[i]);
			}
		}

		// Prunes flags of units that are no longer owned, so the new-unit count only covers the
		// current list.
		DeleteNewUnitData();
	}

	public void UpdateUserCharacterList(List<ApiUserUnit> unitList)
	{
		// Merges a partial server list: existing units are updated in place and only units not
		// seen before are collected in newUnitList. Unlike LoadUserCharacterList it removes
		// nothing, and the argument must not be null.
		newUnitList.Clear();

		ApiUserUnit apiUserUnit = null;
		UserCharacter userCharacter = null;
		bool isNew;

		for (int i = 0; i < unitList.Count; ++i)
		{
			apiUserUnit = unitList[i];
			userCharacter = UpdateUserCharacter(apiUserUnit, out isNew);
			if (isNew)
			{
				newUnitList.Add(userCharacter);
			}
		}
	}

	public UserCharacter AddUserCharacter(ApiUserUnit userUnit)
	{
		UserCharacter uc = null;
		if (userUnit != null)
		{
			// Every added unit goes through AddNewUnitData, which marks it new only if its uid has
			// no flag yet and then saves prefs.
			uc = new UserCharacter(userUnit);
			userCharacterList.Add(uc);
			AddNewUnitData(uc.uid);
		}
		return uc;
	}

	public UserCharacter AddUserCharacterTest(ApiUserUnit userUnit)
	{
		// Adds the unit without touching the new-unit flags, unlike AddUserCharacter.
		if (userUnit == null)
		{
			return null;
		}


		UserCharacter uc = null;
		if (userUnit != null)
		{
			uc = new UserCharacter(userUnit);
			userCharacterList.Add(uc);
		}
		return uc;
	}

	public UserCharacter UpdateUserCharacter(ApiUserUnit userUnit, out bool isNew)
	{
		isNew = false;
		if (userUnit == null)
		{
			return null;
		}

		// Matches the server's unit_oid against the local uid; a miss adds the unit and reports it
		// through isNew.
		UserCharacter uc = GetUserCharacter(userUnit.unit_oid);
		if (uc != null)
		{
			uc.SetApiUserUnit(userUnit);
		}
		else
		{
			isNew = true;
			uc = AddUserCharacter(userUnit);
		}

		return uc;
	}

	public void UpdateUserCharacterUnit(UserCharacter userCharacter, ApiUserUnit userUnit)
	{
		if (userCharacter != null && userUnit != null)
		{
			// The old uid is marked seen before the server data is applied, because after
			// SetApiUserUnit the character may answer with a different uid.
			long oldUid = userCharacter.uid;
			ReadNewUnitData(oldUid);

			userCharacter.SetApiUserUnit(userUnit);

			long newOid = userCharacter.uid;
			// Only when the uid changed: the new uid is marked seen too, and the character is set
			// again into each battle and out-cell team it reports membership of, at the position
			// that team returns for it.
			if (oldUid != newOid)
			{
				ReadNewUnitData(newOid);

				if (userCharacter.hasBattleTeam())
				{
					for (int i = 0; i < MaxBattleTeam; ++i)
					{
						if (userCharacter.IsBattleTeamIndex(i))
						{
							BattleTeam bt = GetBattleTeamIndex(i);
							int index = bt.GetTeamPosition(userCharacter);
							bt.SetUserCharacter(index, userCharacter);
						}
					}
				}

				if (userCharacter.hasOutCellTeam())
				{
					for (int i = 0; i < MaxBattleTeam; ++i)
					{
						if (userCharacter.IsOutCellTeamIndex(i))
						{
							OutCellTeam ot = GetOutCellTeamIndex(i);
							int index = ot.GetTeamPosition(userCharacter);
							ot.SetUserCharacter(index, userCharacter);
						}
					}
				}
			}
		}
	}

	public List<UserCharacter> GetUserCharacterList()
	{
		return userCharacterList;
	}

	public List<UserCharacter> GetUserCharacterListById(int id)
	{
		// Returns a new list on each call, so removing items from the result does not change the
		// owned units.
		return userCharacterList.Where(a => a.char_id == id).ToList();
	}

	public void DeleteUserCharacter(long uid)
	{
		// Marks the uid seen (which saves and raises the change event) and removes only the first
		// matching unit; the flag entry itself stays until DeleteNewUnitData prunes it.
		for (int i = 0; i < userCharacterList.Count; ++i)
		{
			if (userCharacterList[i].uid == uid)
			{
				ReadNewUnitData(userCharacterList[i].uid);
				userCharacterList.RemoveAt(i);
				break;
			}
		}
	}

	public void DeleteUserCharacterList(long[] uids)
	{
		// Each uid is removed in turn; uids not in the list are ignored.
		for (int i = 0; i < uids.Length; ++i)
		{
			DeleteUserCharacter(uids[i]);
		}
	}

	// export data

	public ExCharacterText GetExCharacterTextByID(int find_id)
	{
		// Linear Find; returns null when no text row has the id.
		return characterTextList.Find(a => a.id == find_id);
	}

	public List<ExCharacterData> GetExCharacterList()
	{
		return characterDataList;
	}

	public ExCharacterData GetExportCharacter(int id)
	{
		// Returns the first character row with this char_id, or null.
		var character = characterDataList.Find(c => c.char_id == id);

		return character;
	}

	public ExCharacterData GetExportCharacter(int personId, CharacterGrade grade)
	{
		ExCharacterData character = null;
		// Looks a character up by person and grade; the first matching row in file order wins.
		for (int i = 0; i < characterDataList.Count; ++i)
		{
			if (characterDataList[i].personId == personId && characterDataList[i].grade == grade)
			{
				character = characterDataList[i];
				break;
			}
		}
		return character;
	}


	public ExCharacterData GetExportCharacterByResourceName(string name)
	{
		// Two steps: the resource row whose resCharacter equals the name gives a char_id, which is
		// then looked up in the character table; no match at either step gives null.
		ExCharacterResourceData resData = null;
		for (int i = 0; i < characterResourceDataList.Count; ++i)
		{
			if (characterResourceDataList[i].resCharacter == name)
			{
				resData = characterResourceDataList[i];
				break;
			}
		}

		if (resData != null)
		{
			return GetExportCharacter(resData.char_id);
		}

		return null;
	}

	public ExCharacterResourceData GetResourceDataByCharacterId(int characterId)
	{
		// SingleOrDefault returns null when nothing matches but throws if two rows share the
		// char_id, so the resource table must hold at most one row per character.
		var resources = from r in characterResourceDataList
		                where r.char_id == characterId
		                select r;
		return resources.SingleOrDefault();
	}

	public ExCharacterSoundData GetSoundDataById(int sound_id)
	{
		// Same single-row rule: duplicate sound ids make SingleOrDefault throw.
		var resources = from r in characterSoundDataList
		                where r.id == sound_id
		                select r;
		return resources.SingleOrDefault();
	}

	public ExCharacterStatData GetStatDataByCharacterId(int characterId)
	{

		// One stat row per characterId is expected; duplicates throw.
		var status = from c in characterStatDataList
		             where c.characterId == characterId
		             select c;
		return status.SingleOrDefault();
	}

	public ExMobStatData GetMobStatDataById(int id)
	{

		return mobStatDataList.Find(m => m.id == id);
	}

	public ExTeamData GetTeamDataById(int id)
	{
		// Team ids must be unique in the team table, since SingleOrDefault throws on duplicates.
		var teams = from t in teamDataList
		            where t.id == id
		            select t;
		return teams.SingleOrDefault();
	}

	public List<ExTeamData> GetTeamDataList()
	{
		return teamDataList;
	}

	public ExBoostStatData GetBoostStatDataByCharacterId(int characterId)
	{
		// A character with no boost row gets ExBoostStatData.defaultData, so callers receive a
		// non-null value when the table is loaded.
		ExBoostStatData data = boostStatDataList.Find(b => b.characterId == characterId);
		return data == null ? ExBoostStatData.defaultData : data;
	}

	public int GetLoadingCharacterId()
	{
		// Deals loading-screen characters like a shuffled deck: the table is loaded and shuffled
		// when empty, then each call takes and removes the front entry. With three rows, three
		// calls give three different ids and the fourth reloads and reshuffles; 0 comes back when
		// the file has no text.
		int id = 0;
		if (loadingCharactertDataList == null || loadingCharactertDataList.Count == 0)
		{
			string textData = ResourceHelper.LoadJsonData("ExportLoadingCharacter");
			if (!string.IsNullOrEmpty(textData))
			{
				loadingCharactertDataList = JsonHelper.DeserializeObject<List<ExLoadingCharacterData>>(textData);
				loadingCharactertDataList.Shuffle();
			}
		}

		if (loadingCharactertDataList != null && loadingCharactertDataList.Count > 0)
		{
			id = loadingCharactertDataList[0].char_id;
			loadingCharactertDataList.RemoveAt(0);
		}
		return id;
	}

	public void LoadNewUnitDataList()
	{
		// Saved flags replace the whole dictionary; without saved text the existing dictionary
		// stays.
		string textData = AppManager.GetPlayerPrefsCrypt("NewChracterInfo");

		if (!string.IsNullOrEmpty(textData))
		{
			newUnitDataDic = JsonHelper.DeserializeObject<Dictionary<long, bool>>(textData);
		}
	}

	public void SaveNewUnitDataList()
	{
		// Each save writes the whole dictionary and raises the NewUnitData change event.
		string textData = JsonHelper.SerializeObject(newUnitDataDic);
		AppManager.SetPlayerPrefsCrypt("NewChracterInfo", textData);

		AppManager.OnChangeExecute(ApiChangeEventType.NewUnitData);
	}

	public bool AddNewUnitData(long new_character_uid)
	{
		// Adds a true flag only for an unknown uid and returns the current flag, so a unit already
		// marked seen keeps false and returns false.
		if (!newUnitDataDic.ContainsKey(new_character_uid))
		{
			newUnitDataDic.Add(new_character_uid, true);
			SaveNewUnitDataList();
		}

		return newUnitDataDic[new_character_uid];
	}

	public bool IsNewUnitData(long new_character_uid)
	{
		// A uid with no entry counts as new and returns true.
		if (newUnitDataDic.ContainsKey(new_character_uid))
		{
			return newUnitDataDic[new_character_uid];
		}

		return true;
	}

	public void ReadNewUnitData(long new_character_uid)
	{
		// Stores false for the uid, adding it when absent; prefs are written and the event raised
		// on every call, even when the flag was already false.
		if (newUnitDataDic.ContainsKey(new_character_uid))
		{
			if (newUnitDataDic[new_character_uid])
			{
				newUnitDataDic[new_character_uid] = false;
			}
		}
		else
		{
			newUnitDataDic.Add(new_character_uid, false);
		}

		SaveNewUnitDataList();
	}

	public void DeleteNewUnitData()
	{
		// Rebuilds the flag dictionary keeping only uids present in the unit list; Dictionary.Add
		// throws on a repeated key, so uids in the list must be unique.
		var localIdList = new Dictionary<long, bool>();
		for (int i = 0; i < userCharacterList.Count; ++i)
		{
			if (newUnitDataDic.ContainsKey(userCharacterList[i].uid))
			{
				localIdList.Add(userCharacterList[i].uid, newUnitDataDic[userCharacterList[i].uid]);
			}
		}

		newUnitDataDic = localIdList;

		SaveNewUnitDataList();
	}

	public int AmountNewUnitCount()
	{
		// Counts uids whose flag is still true.
		var newIdList = from a in newUnitDataDic where a.Value == true select a;

		return newIdList.Count();
	}

	public void UnitListRefresh(DelegateVoid complete = null)
	{
		// Requests the unit list with the progress indicator shown. On success the battle teams
		// are rebuilt and the completion runs; on failure the error popup's callback calls this
		// method again with the same completion, retrying until it succeeds or the popup is
		// dismissed some other way.
		ApiManager.Instance.ShowProgress = true;

		StartCoroutine(ApiManager.Instance.ApiGetUnitList(
			new VoidHttpResult(
				resultList =>
				{
					ApiManager.Instance.ShowProgress = false;

					if (resultList.isSuccess)
					{
						LoadBattleTeam();

						if (complete != null)
						{
							complete();
						}
					}
					else
					{
						ApiManager.Instance.ShowApiErrorPopup(resultList, popupBase => { UnitListRefresh(complete); });
					}
				}
			)
		)
		);
	}

	public void CubeListRefresh(DelegateVoid complete = null)
	{
		// Same request, progress and retry pattern as UnitListRefresh, without rebuilding any
		// teams.
		ApiManager.Instance.ShowProgress = true;

		StartCoroutine(ApiManager.Instance.ApiGetCubeList(
			new VoidHttpResult(
				resultList =>
				{
					ApiManager.Instance.ShowProgress = false;

					if (resultList.isSuccess)
					{
						if (complete != null)
						{
							complete();
						}
					}
					else
					{
						ApiManager.Instance.ShowApiErrorPopup(resultList, popupBase => { CubeListRefresh(complete); });
					}
				}
			)
		)
		);
	}

	// cube data

	public void LoadCubeList(List<ApiCubeData> cubeList)
	{
		// Replaces the contents while keeping the same list object that GetCubeDataList hands out.
		userCubeList.Clear();
		userCubeList.AddRange(cubeList);
	}

	public List<ApiCubeData> GetCubeDataList()
	{
		return userCubeList;
	}

	public void AddCubeData(ApiCubeData cubeData)
	{
		userCubeList.Add(cubeData);
	}

	public void DeleteCubeDataByUid(long uid)
	{
		// Matches cube_id against the given uid; SingleOrDefault throws when two cubes share it,
		// and a missing cube is ignored.
		var resources = from r in userCubeList
		                where r.cube_id == uid
		                select r;
		var dataList = resources.SingleOrDefault();

		if (dataList != null)
		{
			userCubeList.Remove(dataList);
		}
	}

	// episode data
	public void LoadEpisodeList(List<ApiEpisodeData> _episodeList)
	{
		// Replaces the contents and raises the EpisodeList change event; a null argument would
		// throw in AddRange.
		episodeList.Clear();
		episodeList.AddRange(_episodeList);

		AppManager.OnChangeExecute(ApiChangeEventType.EpisodeList);
	}

	public List<ApiEpisodeData> GetEpisodeList()
	{
		return episodeList;
	}

	public List<ApiEpisodeData> GetEpisodeListByPersonID(int person_id)
	{
		// FindAll returns a new list of every episode for the person.
		List<ApiEpisodeData> dataList = episodeList.FindAll(a => a.person_id == person_id);

		return dataList;
	}

	public ApiEpisodeData GetEpisodeDataByStageID(int stage_id)
	{
		// At most one episode per stage_id is expected; duplicates throw in SingleOrDefault.
		var teams = from a in episodeList
		            where a.stage_id == stage_id
		            select a;

		ApiEpisodeData data = teams.SingleOrDefault();

		return data;
	}

	public void SetEpisodeData(int unit_index)
	{
		// Takes the unit's first episode stage (no 1) and, for every stage in its chapter's list,
		// adds a placeholder episode with clear_point 0 when none exists for that stage id. A unit
		// without an episode stage row is ignored.
		var data = GetExportEpisodeStageData(unit_index, 1);
		if (data == null)
		{
			return;
		}

		for (int i = 0; i < data.ChapterData.stageDataList.Count; i++)
		{
			var teams = from a in episodeList
			            where a.stage_id == data.ChapterData.stageDataList[i].id
			            select a;

			ApiEpisodeData apiEpisode = teams.SingleOrDefault();
			if (apiEpisode == null)
			{
				apiEpisode = new ApiEpisodeData();
				apiEpisode.person_id = unit_index;
				apiEpisode.stage_id = data.ChapterData.stageDataList[i].id;
				apiEpisode.clear_point = 0;

				episodeList.Add(apiEpisode);
			}
		}
	}

	public void SetEpisodeData(ApiEpisodeData _episode)
	{
		// Updates the clear points and novel flag of an existing episode, or adds the given object
		// itself; the change event is raised only when the novel is open.
		var teams = from a in episodeList
		            where a.stage_id == _episode.stage_id
		            select a;

		ApiEpisodeData apiEpisode = teams.SingleOrDefault();
		if (apiEpisode == null)
		{
			episodeList.Add(_episode);
		}
		else
		{
			apiEpisode.clear_point = _episode.clear_point;
			apiEpisode.is_open_nobel = _episode.is_open_nobel;
		}

		if (_episode.is_open_nobel)
		{
			AppManager.OnChangeExecute(ApiChangeEventType.EpisodeList);
		}
	}

	// cube data
	public IEnumerator LoadCubeData()
	{
		// Each cube table is optional: an empty file leaves the previous list in place.
		string textData = ResourceHelper.LoadJsonData("ExportCubePiece");
		if (!string.IsNullOrEmpty(textData))
		{
			cubepieceList = JsonHelper.DeserializeObject<List<ExCubePiece>>(textData);
		}

		textData = ResourceHelper.LoadJsonData("ExportCubeUpgradeCost");
		if (!string.IsNullOrEmpty(textData))
		{
			cubeUpgradeCostList = JsonHelper.DeserializeObject<List<ExCubeUpgradeCost>>(textData);
		}

		textData = ResourceHelper.LoadJsonData("ExportCubeStage");
		if (!string.IsNullOrEmpty(textData))
		{
			cubeStageList = JsonHelper.DeserializeObject<List<ExCubeStage>>(textData);
		}

		yield break;
	}

	public List<ExCubePiece> GetCubePieceDataList()
	{
		return cubepieceList;
	}

	public int GetExportPieceChangeNeedCount(CubeElement element, CharacterGrade grade)
	{
		// There is no null check, so a missing row for the element and grade pair throws when
		// change_count is read.
		ExCubePiece data = cubepieceList.Find(a => a.element == element && a.grade == grade);

		return data.change_count;
	}

	public ExCubePiece GetExportCubePieceDataByPieceID(int id)
	{
		ExCubePiece data = cubepieceList.Find(a => a.id == id);

		return data;
	}

	public ExCubeUpgradeCost GetExportCubeUpgradeCostData(int grade, int upgrade_value)
	{
		ExCubeUpgradeCost data = cubeUpgradeCostList.Find(a => a.grade == grade && a.upgrade_value == upgrade_value);

		return data;
	}

	public List<ExCubeStage> GetExportCubeStageByElement(int element)
	{
		// Returns the stages of one element ordered by their no value, ascending.
		List<ExCubeStage> data = cubeStageList.FindAll(a => a.element == element).OrderBy(a => a.no).ToList();

		return data;
	}

	// emoji data

	public IEnumerator LoadEmojiData()
	{
		string textData = ResourceHelper.LoadJsonData("ExportEmojiData");
		exportEmojiList = JsonHelper.DeserializeObject<List<ExportEmojiData>>(textData);

		yield break;
	}

	public List<ExportEmojiData> GetEmojiDataList()
	{
		return exportEmojiList;
	}

	public ExportEmojiData GetEmojiDataById(int id)
	{
		var emoji = from item in exportEmojiList
		            where item.id == id
		            select item;

		return emoji.SingleOrDefault();
	}

	// event data

	public IEnumerator LoadEventData()
	{
		// Appends rows to per-layer lists, creating a list the first time a layer appears; the
		// dictionary is not cleared first, so loading twice would duplicate entries.
		string textData = ResourceHelper.LoadJsonData("ExportEventAssetUI");
		if (!string.IsNullOrEmpty(textData))
		{
			var eventAssetUIList = JsonHelper.DeserializeObject<List<ExportEventAssetUI>>(textData);

			for (int i = 0; i < eventAssetUIList.Count; i++)
			{
				ExportEventAssetUI eventAssetUI = eventAssetUIList[i];
				if (!exportAssetUIDic.ContainsKey(eventAssetUI.gnb))
				{
					exportAssetUIDic.Add(eventAssetUI.gnb, new List<ExportEventAssetUI>());
				}

				exportAssetUIDic[eventAssetUI.gnb].Add(eventAssetUI);
			}
		}

		yield break;
	}

	public List<ExportEventAssetUI> GetEventAssetUIList(GNBLayerMode layerMode)
	{
		// Returns null for a layer with no event entries.
		if (exportAssetUIDic.ContainsKey(layerMode))
		{
			return exportAssetUIDic[layerMode];
		}

		return null;
	}

	public List<ExportEventAssetBG> GetEventAssetBGList()
	{
		return exportAssetBGList;
	}


	// Friend

	public IEnumerator LoadFriendData()
	{
		// Restores the saved friend and friend request flags; the friend lists themselves arrive
		// later from the server.
		LoadNewFriendDataList();
		LoadNewFriendRequestDataList();
		yield break;
	}

	public void SetUserFriendList(List<ApiUserFriend> dataList)
	{
		// Rebuilds the flags for exactly the given friends: known friends keep their saved
		// FriendInfo, others get a fresh one (new, not favorite), and flags of friends no longer
		// listed are dropped. A repeated friend_oid throws in Add.
		var localList = new Dictionary<long, FriendInfo>();
		for (int i = 0; i < dataList.Count; ++i)
		{
			localList.Add(dataList[i].friend_oid, GetNewFriendData(dataList[i].friend_oid));
		}

		newFriendDataDic = localList;

		SaveNewFriendDataList();

		userFriendList = dataList;

		AppManager.OnChangeExecute(ApiChangeEventType.NewFriendData);
	}

	public List<ApiUserFriend> GetUserFriendList()
	{
		return userFriendList;
	}

	public void SetFriendRequestAgree(long friendOid)
	{
		// Moves the accepted request into the friend list and records the friend as already seen.
		// SingleOrDefault gives null when no request matches, and Add throws if the friend already
		// has a flag entry.
		var teams = from a in userFriendRequestList
		            where a.friend_oid == friendOid
		            select a;

		ApiUserFriend data = teams.SingleOrDefault();
		userFriendList.Add(data);
		userFriendRequestList.Remove(data);
		newFriendDataDic.Add(friendOid, new FriendInfo {MyFavorites = false, New = false});
		SaveNewFriendDataList();

		newFriendRequestDataDic.Remove(friendOid);
		SaveNewFriendRequestDataList();

		AppManager.OnChangeExecute(ApiChangeEventType.NewFriendData);
	}

	public void SetUserFriendRequestList(List<ApiUserFriend> dataList)
	{
		// Same rebuild as SetUserFriendRequestList's friend counterpart: known requests keep their
		// saved flag, unknown ones start as new (true).
		var localList = new Dictionary<long, bool>();
		for (int i = 0; i < dataList.Count; ++i)
		{
			localList.Add(dataList[i].friend_oid, GetNewFriendRequest(dataList[i].friend_oid));
		}

		newFriendRequestDataDic = localList;

		SaveNewFriendRequestDataList();

		userFriendRequestList = dataList;

		AppManager.OnChangeExecute(ApiChangeEventType.NewFriendData);
	}

	public List<ApiUserFriend> GetUserFriendRequestList()
	{
		return userFriendRequestList;
	}

	public void SetUserHelperList(List<ApiUserFriend> dataList)
	{
		userHelperList = dataList;
	}

	public List<ApiUserFriend> GetUserHelperList()
	{
		return userHelperList;
	}

	public ApiUserFriend GetUserHelper(long friendOid)
	{
		// Returns null when the helper list is not set or holds no helper with that oid.
		if (userHelperList == null)
		{
			return null;
		}

		var find = userHelperList.Find(h => h.friend_oid == friendOid);
		if (find == null)
		{
			return null;
		}

		return find;
	}

	public bool RemoveUserHelperData(long friendOid)
	{
		// Removes only the first helper with the oid and reports whether one was removed.
		if (userHelperList != null)
		{
			for (int i = 0; i < userHelperList.Count; ++i)
			{
				if (userHelperList[i].friend_oid == friendOid)
				{
					userHelperList.RemoveAt(i);
					return true;
				}
			}
		}
		return false;
	}

	public ApiUserFriend GetUserFriend(long userOid)
	{
		// Null when the friend list is unset or no friend matches; a repeated friend_oid throws in
		// SingleOrDefault.
		if (userFriendList == null)
		{
			return null;
		}

		var find = from h in userFriendList
		           where h.friend_oid == userOid
		           select h;
		return find.SingleOrDefault();
	}

	// NewData

	public void LoadNewFriendDataList()
	{
		// Saved flags replace the dictionary only when saved text exists.
		string textData = AppManager.GetPlayerPrefsCrypt("NewFriendInfo");

		if (!string.IsNullOrEmpty(textData))
		{
			newFriendDataDic = JsonHelper.DeserializeObject<Dictionary<long, FriendInfo>>(textData);
		}
	}

	public void SaveNewFriendDataList()
	{
		string textData = JsonHelper.SerializeObject(newFriendDataDic);
		AppManager.SetPlayerPrefsCrypt("NewFriendInfo", textData);
	}

	public bool AddNewFriendData(long new_friend_oid)
	{
		// Adds a fresh FriendInfo for an unknown oid and returns its New flag; unlike the Read
		// methods this does not save prefs.
		if (!newFriendDataDic.ContainsKey(new_friend_oid))
		{
			newFriendDataDic.Add(new_friend_oid, new FriendInfo());
		}

		return newFriendDataDic[new_friend_oid].New;
	}

	public bool IsNewFriendDicData(long new_friend_oid)
	{
		// An oid with no entry counts as new.
		if (newFriendDataDic.ContainsKey(new_friend_oid))
		{
			return newFriendDataDic[new_friend_oid].New;
		}

		return true;
	}

	public bool IsNewFriendCheck(long new_friend_oid)
	{
		DataManager dm = DataManager.Instance;

		// A tracked friend is not new. Otherwise the helper list decides: a matching helper with
		// any status other than None is not new, while a helper with status None, or an oid not
		// among the helpers, is new.
		if (newFriendDataDic.ContainsKey(new_friend_oid) == true)
		{
			return false;
		}

		for (int i = 0; i < dm.userHelperList.Count; i++)
		{
			if (dm.userHelperList[i].friend_oid == new_friend_oid)
			{
				if (dm.userHelperList[i].status != FriendStatus.None)
				{
					return false;
				}

				return true;
			}
		}

		return true;
	}

	public FriendInfo GetNewFriendData(long new_friend_oid)
	{
		// Returns the stored object itself, so changes to it show up in the dictionary; for an
		// unknown oid a fresh object is returned without being stored.
		if (newFriendDataDic.ContainsKey(new_friend_oid))
		{
			return newFriendDataDic[new_friend_oid];
		}

		return new FriendInfo();
	}

	bool GetNewFriendRequest(long friend_oid)
	{
		// Unknown request oids count as new, matching IsNewFriendRequestData.
		if (newFriendRequestDataDic.ContainsKey(friend_oid))
		{
			return newFriendRequestDataDic[friend_oid];
		}
		return true;
	}

	public void ReadNewFriendData(long new_friend_oid)
	{
		// Saves and raises the change event only when the flag actually flips from new to seen.
		if (newFriendDataDic.ContainsKey(new_friend_oid))
		{
			if (newFriendDataDic[new_friend_oid].New)
			{
				newFriendDataDic[new_friend_oid].New = false;
				SaveNewFriendDataList();

				AppManager.OnChangeExecute(ApiChangeEventType.NewFriendData);
			}
		}
	}

	public bool FavoriteFriendData(long new_friend_oid)
	{
		// Toggles the favorite flag, saves, and returns the new state; an untracked friend returns
		// false without change.
		if (newFriendDataDic.ContainsKey(new_friend_oid))
		{
			newFriendDataDic[new_friend_oid].MyFavorites = !newFriendDataDic[new_friend_oid].MyFavorites;
			SaveNewFriendDataList();
			return newFriendDataDic[new_friend_oid].MyFavorites;
		}

		return false;
	}

	public void DeleteNewFriendData(long friend_oid)
	{
		newFriendDataDic.Remove(friend_oid);

		SaveNewFriendDataList();
	}

	public int AmountNewFriendCount()
	{
		var newFriendList = from a in newFriendDataDic where a.Value.New == true select a;

		return newFriendList.Count();
	}

	public void LoadNewFriendRequestDataList()
	{
		string textData = AppManager.GetPlayerPrefsCrypt("NewFriendRequestInfo");

		if (!string.IsNullOrEmpty(textData))
		{
			newFriendRequestDataDic = JsonHelper.DeserializeObject<Dictionary<long, bool>>(textData);
		}
	}

	public void SaveNewFriendRequestDataList()
	{
		string textData = JsonHelper.SerializeObject(newFriendRequestDataDic);
		AppManager.SetPlayerPrefsCrypt("NewFriendRequestInfo", textData);
	}

	public bool AddNewFriendRequestData(long new_friend_oid)
	{
		// Adds a true flag for an unknown request and returns the current flag; prefs are not
		// written here.
		if (!newFriendRequestDataDic.ContainsKey(new_friend_oid))
		{
			newFriendRequestDataDic.Add(new_friend_oid, true);
		}

		return newFriendRequestDataDic[new_friend_oid];
	}

	public bool IsNewFriendRequestData(long new_friend_oid)
	{
		if (newFriendRequestDataDic.ContainsKey(new_friend_oid))
		{
			return newFriendRequestDataDic[new_friend_oid];
		}

		return true;
	}

	public void ReadNewFriendRequestData(long new_friend_oid)
	{
		// Marks a request seen, saving and raising the event only when it was still new.
		if (newFriendRequestDataDic.ContainsKey(new_friend_oid) && newFriendRequestDataDic[new_friend_oid])
		{
			newFriendRequestDataDic[new_friend_oid] = false;
			SaveNewFriendRequestDataList();

			AppManager.OnChangeExecute(ApiChangeEventType.NewFriendData);
		}
	}

	public void DeleteNewFriendRequestData(long friend_oid)
	{
		newFriendRequestDataDic.Remove(friend_oid);

		SaveNewFriendRequestDataList();
	}

	public int AmountNewFriendRequestCount()
	{
		// Counts requests still flagged new.
		var newFriendRequestList = from a in newFriendRequestDataDic
		                           where a.Value == true
		                           select a;

		return newFriendRequestList.Count();
	}

	public void CreateHelperDataFromSaveGame(GameSaveData saveData)
	{
		// Rebuilds the helper from a save: the unit at FriendIndex becomes the friend character in
		// every battle team, and the saved helper becomes the only entry of the helper list.
		ApiUserUnit apiHelperUnit = new ApiUserUnit(saveData.userUnitDataList[FriendIndex]);

		UserCharacter helperUnit = new UserCharacter(apiHelperUnit);
		SetFriendCharacter(helperUnit);

		List<ApiUserFriend> apiUserFriendList = new List<ApiUserFriend>();
		ApiUserFriend helper = new ApiUserFriend(saveData.helper);
		apiUserFriendList.Add(helper);
		SetUserHelperList(apiUserFriendList);
	}

	public bool BattleModeWin { get; set; }

	// settings

	public IEnumerator LoadGameSettings()
	{
		// Loads the settings asset from a Resources folder; a missing asset leaves gameSettings
		// null.
		gameSettings = Resources.Load<GameSettings>("GameSettings");

		yield break;
	}

	public GameSettings GetGameSettings()
	{
		return gameSettings;
	}

	public CollectionState GetCollectionState(int char_id)
	{
		// One collection row per unit is expected; duplicates throw, and an unknown char_id gives
		// CollectionState.None.
		var result = from c in collectionList
		             where c.unit_table_index == char_id
		             select c;

		ApiCollectionData data = result.SingleOrDefault();

		if (data != null)
		{
			return data.unit_state;
		}

		return CollectionState.None;
	}

	//Collection
	public void LoadAchievementList()
	{
		// Ensures both achievement dictionaries exist, then replaces each with its saved version
		// when saved text is present.
		if (AchievementDicList == null)
		{
			AchievementDicList = new Dictionary<int, bool>();
		}

		string arrayString = AppManager.GetPlayerPrefsCrypt("AchievementList");
		if (!string.IsNullOrEmpty(arrayString))
		{
			AchievementDicList = JsonHelper.DeserializeObject<Dictionary<int, bool>>(arrayString);
		}

		if (AchievementWeeklyDicList == null)
		{
			AchievementWeeklyDicList = new Dictionary<string, bool>();
		}

		arrayString = AppManager.GetPlayerPrefsCrypt("AchievementWeeklyList");
		if (!string.IsNullOrEmpty(arrayString))
		{
			AchievementWeeklyDicList = JsonHelper.DeserializeObject<Dictionary<string, bool>>(arrayString);
		}
	}

	public void SaveAchievementDic()
	{
		// Serializes both dictionaries; the weekly one is created empty first if still null, so
		// saving never writes a null weekly table.
		string textData = JsonHelper.SerializeObject(AchievementDicList);
		AppManager.SetPlayerPrefsCrypt("AchievementList", textData);

		if (AchievementWeeklyDicList == null)
		{
			AchievementWeeklyDicList = new Dictionary<string, bool>();
		}

		textData = JsonHelper.SerializeObject(AchievementWeeklyDicList);
		AppManager.SetPlayerPrefsCrypt("AchievementWeeklyList", textData);
	}

	public bool ADDAchievementDic(int _index)
	{
		// Adds a true flag only for an unknown index and returns the current flag; nothing is
		// saved here.
		if (!AchievementDicList.ContainsKey(_index))
		{
			AchievementDicList.Add(_index, true);
		}

		return AchievementDicList[_index];
	}

	public IEnumerator LoadUnitLevelData()
	{
		// Loads the level, experience and stat tables; only the special attack stat file is
		// checked, and only for null, before deserializing.
		string textData = ResourceHelper.LoadJsonData("ExportUserRank");
		userRankDataList = JsonHelper.DeserializeObject<List<ExportUserRank>>(textData);

		textData = ResourceHelper.LoadJsonData("ExportUnitLevelExp");
		unitLevelExpDataList = JsonHelper.DeserializeObject<List<ExportUnitLevelExp>>(textData);

		textData = ResourceHelper.LoadJsonData("ExportUnitUltimateLevelExp");
		unitUltimateLevelExpDataList = JsonHelper.DeserializeObject<List<ExportUnitUltimateLevelExp>>(textData);

		textData = ResourceHelper.LoadJsonData("ExportUnitLevelStat");
		unitLevelStatDataList = JsonHelper.DeserializeObject<List<ExportUnitLevelStat>>(textData);

		textData = ResourceHelper.LoadJsonData("ExportSatkStat");
		if (textData != null)
		{
			satkStatList = JsonHelper.DeserializeObject<List<ExportSatkStat>>(textData);
		}

		yield break;
	}

	public ExportUserRank GetUserRankLevel(int userLevel)
	{
		ExportUserRank data = null;
		if (userRankDataList != null)
		{
			// Returns null when the rank table is not loaded or has no row for the level.
			data = userRankDataList.Find(a => a.level == userLevel);
		}

		return data;
	}

	public ExportUserRank GetUserRankLevelMax()
	{
		// Sorts by level descending and takes the first row, so the highest level row is returned.
		var last = from a in userRankDataList orderby a.level descending select a;

		return last.FirstOrDefault();
	}

	public ExportUnitLevelExp GetUnitLevelExp(int unitLevel, CharacterGrade grade)
	{
		// Level 0 has no experience row and returns null.
		if (unitLevel == 0)
		{
			return null;
		}

		ExportUnitLevelExp data = unitLevelExpDataList.Find(a => a.grade == grade && a.level == unitLevel);

		return data;
	}

	public ExportUnitLevelExp FindUnitLevelExpByExp(int findExp, CharacterGrade grade)
	{
		// Takes the first row in file order for the grade whose next_exp exceeds the experience:
		// with rows 100, 250 and 450, an experience of 180 gives the 250 row. This relies on rows
		// being in ascending order, and experience at or above the last next_exp gives null.
		ExportUnitLevelExp data = unitLevelExpDataList.Find(a => a.grade == grade && a.next_exp > findExp);

		return data;
	}

	public ExportUnitLevelExp FindUnitMaxLevel(CharacterGrade grade)
	{
		// The last row for the grade in file order is treated as the maximum level.
		ExportUnitLevelExp data = unitLevelExpDataList.FindLast(a => a.grade == grade);

		return data;
	}

	public ExportUnitUltimateLevelExp GetUnitUltimateLevelExp(int skillLevel, CharacterGrade grade)
	{
		// Skill level 0 has no experience row and returns null.
		if (skillLevel == 0)
		{
			return null;
		}

		ExportUnitUltimateLevelExp data =
			unitUltimateLevelExpDataList.Find(a => a.grade == grade && a.level == skillLevel);

		return data;
	}

	public ExportUnitUltimateLevelExp FindUnitUltimateLevelExpByExp(int findExp, CharacterGrade grade)
	{
		// Same ascending-row search as FindUnitLevelExpByExp, over the ultimate skill table.
		ExportUnitUltimateLevelExp data = unitUltimateLevelExpDataList.Find(a => a.grade == grade && a.next_exp > findExp);

		return data;
	}

	public ExportUnitUltimateLevelExp FindUnitUltimateLevelExpByUnlockLucky(int lucky, CharacterGrade grade)
	{
		// Sorts the grade's rows by level descending and returns the first whose unlock_lucky is
		// within reach: thresholds 0, 10 and 20 for levels 1 to 3 give level 2 for a lucky value
		// of 15. A value below every threshold returns null.
		var sort =
			unitUltimateLevelExpDataList.Where(a => a.grade == grade).OrderByDescending(a => a.level).ToList();

		return sort.Find(a => a.unlock_lucky <= lucky);
	}

	public ExportUnitLevelStat GetUnitLevelStat(int unitLevel, CharacterGrade grade, CharacterJob job)
	{
		// A job value of 0 returns null before searching.
		if (job == 0)
		{
			return null;
		}

		ExportUnitLevelStat data = unitLevelStatDataList.Find(i => i.level == unitLevel && i.grade == grade && i.job == job);

		return data;
	}

	public ExportSatkStat GetSatkStat(int satkGroupId, int lucky)
	{
		// The special attack table is optional, so a missing table returns null instead of
		// throwing.
		if (satkStatList == null)
		{
			return null;
		}

		ExportSatkStat data = satkStatList.Find(a => a.satk_group_id == satkGroupId && a.lv == lucky);

		return data;
	}

	/*
	 *	MultiGameData
	 *
	 */


	public ApiMultiRoomKey multiRoomKey
	{
		get {
			return multiRoomKeyData;
		}
		set {
			multiRoomKeyData = value;
		}
	}

	public string multiChannelID
	{
		get {
			// Uses the platform uid as the channel id only when a platform is set and the uid is
			// positive; every other case falls back to "1".
			if (multiRoomSetting.platform_type != GamePlatform.None && (multiRoomSetting.platform_uid > 0))
			{
				return multiRoomSetting.platform_uid.ToString();
			}

			return "1";
		}
	}

	public MultiRoomSetting multiRoomSetting
	{
		get {
			return multiRoomSettingData;
		}
		set {
			multiRoomSettingData = value;
		}
	}

	public MultiRoomCharacter[] RoomCharacterList
	{
		get {
			return roomCharacterList;
		}
	}

	public int GetMultiPlayerCount
	{
		get {
			// Counts occupied room slots; since SetMultiGameRoomInfo packs players from slot 0,
			// this is also the index of the first empty slot.
			int count = 0;
			for (int i = 0; i < roomCharacterList.Length; ++i)
			{
				if (roomCharacterList[i] != null)
				{
					count++;
				}
			}
			return count;
		}
	}

	public void SetMultiGameRoomInfo(SocketCommon.MultiGameRoomStruct gameRoomInfo)
	{
		// Clears all four slots and refills them from players whose oid is not 0, packing them to
		// the front: oids [5, 0, 7, null] become slots [5, 7, empty, empty]. At most four players
		// may have a nonzero oid, since a fifth would index past the array.
		multiGameRoomInfo = gameRoomInfo;

		for (int i = 0; i < roomCharacterList.Length; ++i)
		{
			roomCharacterList[i] = null;
		}

		if (multiGameRoomInfo != null)
		{
			int roomIndex = 0;
			for (int i = 0; i < multiGameRoomInfo.PlayerList.Length; ++i)
			{
				SocketCommon.MultiGameRoomPlayerStruct roomPlayer = multiGameRoomInfo.PlayerList[i];
				if (roomPlayer != null)
				{
					if (roomPlayer.RoomPlayer_oid != 0)
					{
						roomCharacterList[roomIndex] = new MultiRoomCharacter(roomPlayer);
						roomIndex++;
					}
				}
			}
		}
	}

	public SocketCommon.MultiGameRoomStruct GetMultiGameRoomInfo()
	{
		return multiGameRoomInfo;
	}

	public void RemoveMultiRoomPlayer(long player_oid)
	{
		// Removes a player by zeroing its oid and units in the room data, then rebuilds the slots
		// so the remaining players move forward; with no room data the rebuild only empties every
		// slot.
		if (multiGameRoomInfo != null)
		{
			for (int i = 0; i < multiGameRoomInfo.PlayerList.Length; ++i)
			{
				SocketCommon.MultiGameRoomPlayerStruct roomPlayer = multiGameRoomInfo.PlayerList[i];
				if (roomPlayer != null)
				{
					if (roomPlayer.RoomPlayer_oid == player_oid)
					{
						roomPlayer.RoomPlayer_oid = 0;
						roomPlayer.RoomPlayer_Unit1 = null;
						roomPlayer.RoomPlayer_Unit2 = null;
					}
				}
			}
		}

		SetMultiGameRoomInfo(multiGameRoomInfo);
	}

	public MultiRoomCharacter GetRoomCharacterIndex(int index)
	{
		// Returns null for an index outside the four slots, as well as for an empty slot.
		if (index >= 0 && index < roomCharacterList.Length)
		{
			return roomCharacterList[index];
		}
		return null;
	}

	public MultiRoomCharacter GetRoomCharacterByOid(long oid)
	{
		// Linear search over occupied slots by room player oid.
		for (int i = 0; i < roomCharacterList.Length; ++i)
		{
			if (roomCharacterList[i] != null && roomCharacterList[i].roomPlayer.RoomPlayer_oid == oid)
			{
				return roomCharacterList[i];
			}
		}
		return null;
	}

	public BattleTeam GetMultiBattleTeam()
	{
		return multiBattleTeam;
	}

	public BattleTeam CreateMultiBattleTeam()
	{
		// Clears all slots, then puts each present player's first unit in the slot matching that
		// player's room position. Second units fill the remaining slots: with two players, slots 2
		// and 3 take the second units of players 0 and 1; with three, slot 3 takes player 0's
		// second unit; with four, no second unit is used.
		if (multiBattleTeam == null)
		{
			multiBattleTeam = new BattleTeam(-1);
		}
		for (int i = 0; i < MaxUserCharacterOfTeam; ++i)
		{
			multiBattleTeam.SetUserCharacter(i, null);
		}

		int teamCount = 0;
		for (int i = 0; i < roomCharacterList.Length; ++i)
		{
			MultiRoomCharacter roomChar = roomCharacterList[i];
			if (roomChar != null)
			{
				multiBattleTeam.SetUserCharacter(i, roomChar.characterUnit1);
				teamCount++;
			}
			else
			{
				multiBattleTeam.SetUserCharacter(i, null);
			}
		}

		if (teamCount == 2)
		{
			multiBattleTeam.SetUserCharacter(2, roomCharacterList[0].characterUnit2);
			multiBattleTeam.SetUserCharacter(3, roomCharacterList[1].characterUnit2);
		}
		else if (teamCount == 3)
		{
			multiBattleTeam.SetUserCharacter(3, roomCharacterList[0].characterUnit2);
		}

		return multiBattleTeam;
	}

	/*
	 * MultiBattleData
	 */
	public ApiBattleAnteKey battleAnteKey
	{
		get {
			return battleAnteKeyData;
		}
		set {
			battleAnteKeyData = value;
		}
	}

	public ApiBattleRoomKey battleRoomKey
	{
		get {
			return battleRoomKeyData;
		}
		set {
			battleRoomKeyData = value;
		}
	}

	public long MultiBattleHostOid
	{
		get {
			return multiBattleHostOid;
		}
	}

	public SocketCommon.OVsOGameRoomPlayerStruct MultiBattleHostPlayer
	{
		get {
			return multiBattleHostPlayerData;
		}
	}

	public SocketCommon.OVsOGameRoomPlayerStruct MultiBattleGuestPlayer
	{
		get {
			return multiBattleGuestPlayerData;
		}
	}

	public int MultiBattlePlayerCount
	{
		get {
			// Counts host and guest only when present with a positive oid, giving 0, 1 or 2.
			int count = 0;
			if (multiBattleHostPlayerData != null && multiBattleHostPlayerData.RoomPlayer_oid > 0)
			{
				count++;
			}
			if (multiBattleGuestPlayerData != null && multiBattleGuestPlayerData.RoomPlayer_oid > 0)
			{
				count++;
			}
			return count;
		}
	}

	public void SetBattleSoloRoomInfo(SocketCommon.OvsoBattleRoomJoin_Ack battleRoomInfo)
	{
		// Stores the new room's players and drops the cached teams so the next Get call rebuilds
		// them from the new data.
		multiBattleHostOid = battleRoomInfo.RoomOwner_oid;
		multiBattleHostPlayerData = battleRoomInfo.MasterPlayer;
		multiBattleGuestPlayerData = battleRoomInfo.CounterPlayer;

		multiBattleHostTeam = null;
		multiBattleGuestTeam = null;
	}

	public BattleTeam GetMultiBattleHostTeamData()
	{
		// Built lazily from the host player; when the player data is null the result stays null
		// and the build is retried on the next call.
		if (multiBattleHostTeam == null)
		{
			multiBattleHostTeam = CreateMultiBattleHostTeam(multiBattleHostPlayerData);
		}
		return multiBattleHostTeam;
	}

	public BattleTeam GetMultiBattleGuestTeamData()
	{
		// Guest team uses the same builder as the host team, with the guest player data.
		if (multiBattleGuestTeam == null)
		{
			multiBattleGuestTeam = CreateMultiBattleHostTeam(multiBattleGuestPlayerData);
		}
		return multiBattleGuestTeam;
	}

	private BattleTeam CreateMultiBattleHostTeam(SocketCommon.OVsOGameRoomPlayerStruct roomPlayer)
	{
		// Each of the four slots holds a character built from the matching unit info, tagged with
		// the room player's oid.
		BattleTeam team = null;
		if (roomPlayer != null)
		{
			team = new BattleTeam(-1);

			long user_oid = roomPlayer.RoomPlayer_oid;
			team.SetUserCharacter(0, CreateMultiBattleUserCharacter(user_oid, roomPlayer.RoomPlayer_Unit1));
			team.SetUserCharacter(1, CreateMultiBattleUserCharacter(user_oid, roomPlayer.RoomPlayer_Unit2));
			team.SetUserCharacter(2, CreateMultiBattleUserCharacter(user_oid, roomPlayer.RoomPlayer_Unit3));
			team.SetUserCharacter(3, CreateMultiBattleUserCharacter(user_oid, roomPlayer.RoomPlayer_Unit4));
		}
		return team;
	}

	private UserCharacter CreateMultiBattleUserCharacter(long user_oid,
		SocketCommon.OVsOGameRoomPlayerUnitInfoStruct _roomPlayer)
	{
		// Unit infos that are null or have a table index of 0 or less give null, leaving that slot
		// empty. Total experience and the ultimate skill are narrowed to int in the copy.
		UserCharacter userCharacter = null;
		if (_roomPlayer != null && _roomPlayer.unit_table_index > 0)
		{
			ApiUserUnit userUnit = new ApiUserUnit()
			{
				unit_oid = _roomPlayer.unit_oid,
				unit_id = _roomPlayer.unit_table_index,
				user_oid = user_oid,
				unit_level = _roomPlayer.unit_level,
				unit_total_exp = (int)_roomPlayer.unit_total_exp,
				level_upgrade = _roomPlayer.unit_level_upgrade,
				boost_attack = _roomPlayer.boost_attack,
				boost_distance = _roomPlayer.boost_distance,
				boost_hp = _roomPlayer.boost_hp,
				unit_luck_point = _roomPlayer.unit_luck_point,
				ultimateskill_uid = (int)_roomPlayer.ultimateskill,
				ultimateskill_exp = _roomPlayer.ultimateskill_exp,

				unit_equip_cubeid = _roomPlayer.unit_equip_cubeid
			};

			userCharacter = new UserCharacter(userUnit);
		}

		return userCharacter;
	}

	/*
	 * Novel data
	 * 
	 */

	public bool CheckNewNovel
	{
		get {
			return checkNewNovel;
		}
		set {
			checkNewNovel = value;
		}
	}

	public IEnumerator LoadNovelExportData()
	{
		// Loads the novel tables and links them: teams sorted by no, persons with a None type
		// dropped, then each team gets its persons and each person its pages, ordered by no and
		// page. Missing team, person or page files become empty lists, and the saved reader state
		// is restored last.
		string textData = ResourceHelper.LoadJsonData("ExportNovelTeam");
		novelTeamList = JsonHelper.DeserializeObject<List<ExportNovelTeam>>(textData);

		if (novelTeamList == null)
		{
			novelTeamList = new List<ExportNovelTeam>();
		}
		else
		{
			novelTeamList = novelTeamList.OrderBy(a => a.no).ToList();
		}
		textData = ResourceHelper.LoadJsonData("ExportNovelPerson");
		novelPersonList = JsonHelper.DeserializeObject<List<ExportNovelPerson>>(textData);

		if (novelPersonList == null)
		{
			novelPersonList = new List<ExportNovelPerson>();
		}
		else
		{
			novelPersonList = novelPersonList.Where(a => a.novel_type != NovelType.None).ToList();
		}

		textData = ResourceHelper.LoadJsonData(AppManager.LanguageAppendPrefix("ExportNovelPersonText"));
		novelPersonTextList = JsonHelper.DeserializeObject<List<ExportTextData>>(textData);

		textData = ResourceHelper.LoadJsonData("ExportNovelPage");
		novelPageList = JsonHelper.DeserializeObject<List<ExportNovelPage>>(textData);
		if (novelPageList == null)
		{
			novelPageList = new List<ExportNovelPage>();
		}

		for (int i = 0; i < novelTeamList.Count; ++i)
		{
			List<ExportNovelPerson> personList = GetNovelPersonListByTeamId(novelTeamList[i].team_id);
			novelTeamList[i].exNovelPersonList = personList;
			for (int n = 0; n < personList.Count; ++n)
			{
				personList[n].exNovelPageList = GetNovelPageListByGroupId(personList[n].pidx);
			}
		}

		ReadNovelUserInfo();

		yield break;
	}

	public void NovelEpisodeCompare()
	{
		// Rebuilds the unlocked-novel table from episode data: only Show-type persons qualify,
		// either unconditionally when person_id is 0 or when the person has an episode with the
		// novel opened. Saved progress is kept for qualifying persons; new ones start at page 0
		// flagged new, and persons that no longer qualify lose their entry.
		Dictionary<int, PrefsNovelUserParam> tempDic = new Dictionary<int, PrefsNovelUserParam>();

		List<ApiEpisodeData> episodeList = GetEpisodeList();
		for (int i = 0; i < novelPersonList.Count; ++i)
		{
			ExportNovelPerson exNovelPerson = novelPersonList[i];
			//쇼타입이 아니면 처리안함.
			if (exNovelPerson.novel_type != NovelType.Show)
			{
				continue;
			}

			if (exNovelPerson.person_id == 0)
			{
				//무조건 등록
				PrefsNovelUserParam userParam = GetNovelUserParam(exNovelPerson.pidx);
				if (userParam == null)
				{
					userParam = new PrefsNovelUserParam();
					userParam.pidx = exNovelPerson.pidx;
					userParam.is_new = true;
					userParam.page = 0;
				}
				tempDic.Add(exNovelPerson.pidx, userParam);
			}
			else
			{
				ApiEpisodeData episode = episodeList.Find(a => a.is_open_nobel == true && a.person_id == exNovelPerson.person_id);
				if (episode != null)
				{
					PrefsNovelUserParam userParam = GetNovelUserParam(exNovelPerson.pidx);
					if (userParam == null)
					{
						userParam = new PrefsNovelUserParam();
						userParam.pidx = exNovelPerson.pidx;
						userParam.is_new = true;
						userParam.page = 0;
					}
					tempDic.Add(exNovelPerson.pidx, userParam);
				}
			}
		}

		novelUserInfo.dic_user = tempDic;

		// The unlocked count stored last time is compared with the new count: stored 3 and now 5
		// sets the new-novel flag, equal or fewer clears it, and with no stored count the flag
		// keeps its value. The new count is then stored and the reader state saved.
		string checkString = AppManager.GetPlayerPrefsCrypt("NewNovelCheck");
		if (!string.IsNullOrEmpty(checkString))
		{
			if (int.Parse(checkString) < novelUserInfo.dic_user.Count)
			{
				checkNewNovel = true;
			}
			else
			{
				checkNewNovel = false;
			}
		}

		AppManager.SetPlayerPrefsCrypt("NewNovelCheck", novelUserInfo.dic_user.Count.ToString());

		SaveNovelUserInfo();
	}

		public void NovelCollectCompare()
		{
			// Same rebuild as NovelEpisodeCompare, but a person qualifies when the player has
			// collected a character of that person whose team exists in the novel team table.
			Dictionary<int, PrefsNovelUserParam> tempDic = new Dictionary<int, PrefsNovelUserParam>();

			List<ApiCollectionData> collection_list = collectionList.FindAll(c => c.unit_state == CollectionState.Get);
			// Each collected row matching a character is removed from the working list, so one
			// collection entry can make at most one character qualify.
			List<ExCharacterData> character_list = GetExCharacterList().FindAll(match => {
				//존재하지않는 팀인지 체크한다
				if(novelTeamList.Find(a=>a.team_id==match.teamId)==null)
				{
					return false;
				}

				for (int j = 0; j < collection_list.Count; j++)
				{
					if (collection_list[j].unit_table_index == match.char_id)
					{
						collection_list.RemoveAt(j);
						return true;
					}
				}

				return false;
			});

		for (int i = 0; i < novelPersonList.Count; ++i)
		{
			ExportNovelPerson exNovelPerson = novelPersonList[i];
			//쇼타입이 아니면 처리안함.
			if (exNovelPerson.novel_type != NovelType.Show)
			{
				continue;
			}

			if (exNovelPerson.person_id == 0)
			{
				//무조건 등록
				PrefsNovelUserParam userParam = GetNovelUserParam(exNovelPerson.pidx);
				if (userParam == null)
				{
					userParam = new PrefsNovelUserParam();
					userParam.pidx = exNovelPerson.pidx;
					userParam.is_new = true;
					userParam.page = 0;
				}
				// Add throws on a repeated pidx, so pidx values among Show-type persons must be
				// unique.
				tempDic.Add(exNovelPerson.pidx, userParam);
			}
			else
			{
				ExCharacterData data = character_list.Find(c => c.personId == exNovelPerson.person_id);
				if (data != null)
				{
					PrefsNovelUserParam userParam = GetNovelUserParam(exNovelPerson.pidx);
					if (userParam == null)
					{
						userParam = new PrefsNovelUserParam();
						userParam.pidx = exNovelPerson.pidx;
						userParam.is_new = true;
						userParam.page = 0;
					}
					tempDic.Add(exNovelPerson.pidx, userParam);
				}
			}
		}

		novelUserInfo.dic_user = tempDic;

		string checkString = AppManager.GetPlayerPrefsCrypt("NewNovelCheck");
		if (!string.IsNullOrEmpty(checkString))
		{
			if (int.Parse(checkString) < novelUserInfo.dic_user.Count)
			{
				checkNewNovel = true;
			}
			else
			{
				checkNewNovel = false;
			}
		}

		AppManager.SetPlayerPrefsCrypt("NewNovelCheck", novelUserInfo.dic_user.Count.ToString());

		SaveNovelUserInfo();
	}

	private void ReadNovelUserInfo()
	{
		// Restores the reader state, or starts a fresh one when nothing is saved; the compare
		// methods and every novel lookup need this object.
		string textData = AppManager.GetPlayerPrefsCrypt("NovelUserInfo");
		if (!string.IsNullOrEmpty(textData))
		{
			novelUserInfo = JsonHelper.DeserializeObject<PrefsNovelUserInfo>(textData);
		}
		else
		{
			novelUserInfo = new PrefsNovelUserInfo();
		}
	}

	public void SaveNovelUserInfo()
	{
		string textData = JsonHelper.SerializeObject(novelUserInfo);
		AppManager.SetPlayerPrefsCrypt("NovelUserInfo", textData);
	}

	public void DeleteNovelUserInfoTest()
	{
		// Empties the history and unlock table and saves the empty state.
		novelUserInfo.history.Clear();
		novelUserInfo.dic_user.Clear();
		SaveNovelUserInfo();
	}

	// ExportNovelTeam

	public ExportNovelTeam GetNovelTeamById(int team_id)
	{
		// Team ids must be unique in the novel team table, since SingleOrDefault throws on
		// duplicates.
		var teams = from a in novelTeamList
		            where a.team_id == team_id
		            select a;

		return teams.SingleOrDefault();
	}

	public List<ExportNovelTeam> GetNovelTeamList()
	{
		return novelTeamList;
	}

	// ExportNovelPerson

	public ExportNovelPerson GetNovelPersonByIdx(int pidx)
	{
		var persons = from a in novelPersonList where a.pidx == pidx select a;

		return persons.SingleOrDefault();
	}

	public ExportNovelPerson GetNovelPersonByData(int team_id, int person_id)
	{
		var persons = from a in novelPersonList where a.team_id == team_id && a.person_id == person_id select a;

		return persons.SingleOrDefault();
	}

	public List<ExportNovelPerson> GetNovelPersonListByTeamId(int team_id)
	{
		// Returns the team's persons ordered by no; LoadNovelExportData stores this list on each
		// team.
		var persons = from a in novelPersonList where a.team_id == team_id orderby a.no select a;
		return persons.ToList();
	}

	public ExportTextData GetNovelPersonTextById(int find_id)
	{
		return novelPersonTextList.Find(a => a.id == find_id);
	}

	public List<ExportNovelPage> GetNovelPageListByGroupId(int pidx)
	{
		// Returns the person's pages ordered by page number.
		var pages = from a in novelPageList where a.pidx == pidx orderby a.page select a;
		return pages.ToList();
	}

	public void AddNovelPersonHistory(int pidx)
	{
		// Keeps the three most recent persons, newest first: with history [4, 7, 9], adding 9
		// gives [9, 4, 7], and adding 2 then gives [2, 9, 4].
		novelUserInfo.history.Remove(pidx);
		novelUserInfo.history.Insert(0, pidx);
		while (novelUserInfo.history.Count > 3)
		{
			novelUserInfo.history.RemoveAt(3);
		}
	}

	public List<int> GetNovelPersonHistoryList()
	{
		return novelUserInfo.history;
	}

	public PrefsNovelUserParam GetNovelUserParam(int pidx)
	{
		// Null for persons not in the unlock table.
		if (novelUserInfo.dic_user.ContainsKey(pidx))
		{
			return novelUserInfo.dic_user[pidx];
		}
		return null;
	}

	public int GetNovelNewCount()
	{
		// Counts unlocked novels still flagged new.
		return novelUserInfo.dic_user.Where(a => a.Value.is_new == true).ToList().Count;
	}

	public PrefsNovelUserParam AddNewNovel(int pidx)
	{
		// Adds an entry flagged new at page 0 only when the pidx is absent and returns it; an
		// existing entry gives null. Nothing is saved here.
		PrefsNovelUserParam result = null;
		if (!novelUserInfo.dic_user.ContainsKey(pidx))
		{
			result = new PrefsNovelUserParam();
			result.is_new = true;
			result.page = 0;
			novelUserInfo.dic_user.Add(pidx, result);
		}

		return result;
	}

	public PrefsNovelUserParam AddNewNovel(int team_id, int person_id)
	{
		PrefsNovelUserParam result = null;
		// Resolves the person by team and person id first; an unknown person or an already
		// unlocked one gives null.
		ExportNovelPerson novel = GetNovelPersonByData(team_id, person_id);
		if (novel != null && !novelUserInfo.dic_user.ContainsKey(novel.pidx))
		{
			result = new PrefsNovelUserParam();
			result.is_new = true;
			result.page = 0;
			novelUserInfo.dic_user.Add(novel.pidx, result);
		}

		return result;
	}

	public bool ReadNovelNewLabel(int pidx)
	{
		// Clears the new flag and stores the current unlock count, so the next compare only flags
		// novels unlocked after this point; the reader state itself is not saved here.
		if (novelUserInfo.dic_user.ContainsKey(pidx))
		{
			novelUserInfo.dic_user[pidx].is_new = false;
			AppManager.SetPlayerPrefsCrypt("NewNovelCheck", novelUserInfo.dic_user.Count.ToString());
			return true;
		}

		return false;
	}

	public int GetNovelPage(int pidx)
	{
		// Returns -1 for a novel that is not unlocked, distinct from page 0.
		if (novelUserInfo.dic_user.ContainsKey(pidx))
		{
			return novelUserInfo.dic_user[pidx].page;
		}
		else
		{
			return -1;
		}
	}

	public bool SetNovelPage(int pidx, int page_num)
	{
		// Only unlocked novels can have their page set; others return false.
		if (novelUserInfo.dic_user.ContainsKey(pidx))
		{
			novelUserInfo.dic_user[pidx].page = page_num;
			return true;
		}
		return false;
	}

	/*
	 * outcell ranking
	 */


	public List<ApiOutCellRankingInfo> OutCellRankingList
	{
		get {
			return outcellRankingList;
		}
		set {
			outcellRankingList = value;
		}
	}

	public List<ApiOutCellRankingInfo> OutCellRankingListLastWeek
	{
		get {
			return outcellRankingListLastWeek;
		}
		set {
			outcellRankingListLastWeek = value;
		}
	}

	public ApiOutCellRankingInfo OutCellMyRanking
	{
		get {
			return outcellMyRanking;
		}
		set {
			outcellMyRanking = value;
		}
	}

	public ApiOutCellRankingInfo OutCellMyRankingLastWeek
	{
		get {
			return outcellMyRankingLastWeek;
		}
		set {
			outcellMyRankingLastWeek = value;
		}
	}

	public List<ApiOutCellRankingLineInfo> OutCellRankingLineList
	{
		get {
			return outcellRankingLineList;
		}
		set {
			outcellRankingLineList = value;
		}
	}

	public ApiOutCellRankingLineInfo GetMyOutCellRankingLine()
	{
		// Finds the current user's row by user_oid; null when the list is unset or has no such
		// row, and a duplicate row throws.
		ApiOutCellRankingLineInfo result = null;
		if (outcellRankingLineList != null)
		{
			result = outcellRankingLineList.Where(a => a.user_id == AppManager.Instance.userInfo.user_oid).SingleOrDefault();
		}

		return result;
	}

	public List<ApiOutCellRankingLineInfo> OutCellRankingLineListLastWeek
	{
		get {
			return outcellRankingLineListLastWeek;
		}
		set {
			outcellRankingLineListLastWeek = value;
		}
	}

	// skill data
	public IEnumerator LoadSkillData()
	{
		// Loads every skill, skill info and skill text table into the skill container; the text
		// tables are chosen by language.
		string textData = null;

		textData = ResourceHelper.LoadJsonData("ExportActiveSkill");
		skill.activeSkillDataList = JsonHelper.DeserializeObject<List<ExActiveSkill>>(textData);

		textData = ResourceHelper.LoadJsonData("ExportUltimateSkill");
		skill.ultimateSkillDataList = JsonHelper.DeserializeObject<List<ExUltimateSkill>>(textData);

		textData = ResourceHelper.LoadJsonData("ExportMobUltimateSkill");
		skill.mobUltimateSkillDataList = JsonHelper.DeserializeObject<List<ExMobUltimateSkill>>(textData);

		textData = ResourceHelper.LoadJsonData("ExportAbilitySkill");
		skill.abilitySkillDataList = JsonHelper.DeserializeObject<List<ExAbilitySkill>>(textData);

		textData = ResourceHelper.LoadJsonData("ExportMobActiveSkill");
		skill.mobActiveSkillDataList = JsonHelper.DeserializeObject<List<ExMobActiveSkill>>(textData);

		textData = ResourceHelper.LoadJsonData("ExportMobAbilitySkill");
		skill.mobAbilitySkillDataList = JsonHelper.DeserializeObject<List<ExMobAbilitySkill>>(textData);

		textData = ResourceHelper.LoadJsonData("ExportActiveSkillInfo");
		skill.activeSkillInfoDataList = JsonHelper.DeserializeObject<List<ExActiveSkillInfo>>(textData);

		textData = ResourceHelper.LoadJsonData("ExportUltimateSkillInfo");
		skill.ultimateSkillInfoDataList = JsonHelper.DeserializeObject<List<ExUltimateSkillInfo>>(textData);

		textData = ResourceHelper.LoadJsonData("ExportMobActiveSkillInfo");
		skill.mobActiveSkillInfoDataList = JsonHelper.DeserializeObject<List<ExMobActiveSkillInfo>>(textData);

		textData = ResourceHelper.LoadJsonData("ExportMobUltimateSkillInfo");
		skill.mobUltimateSkillInfoDataList = JsonHelper.DeserializeObject<List<ExMobUltimateSkillInfo>>(textData);

		textData = ResourceHelper.LoadJsonData("ExportEmblem");
		skill.emblemDataList = JsonHelper.DeserializeObject<List<ExEmblemData>>(textData);

		textData = ResourceHelper.LoadJsonData("ExportCubeSkill");
		skill.cubeSkillDataList = JsonHelper.DeserializeObject<List<ExCubeSkill>>(textData);

		textData = ResourceHelper.LoadJsonData("ExportIconSkill");
		skill.iconSkillDataList = JsonHelper.DeserializeObject<List<ExIconSkill>>(textData);

		textData = ResourceHelper.LoadJsonData(AppManager.LanguageAppendPrefix("ExportActiveSkillText"));
		skill.activeSkillTextDataList = JsonHelper.DeserializeObject<List<ExSkillText>>(textData);

		textData = ResourceHelper.LoadJsonData(AppManager.LanguageAppendPrefix("ExportUltimateSkillText"));
		skill.ultimateSkillTextDataList = JsonHelper.DeserializeObject<List<ExSkillText>>(textData);

		textData = ResourceHelper.LoadJsonData(AppManager.LanguageAppendPrefix("ExportAbilitySkillText"));
		skill.abilitySkillTextDataList = JsonHelper.DeserializeObject<List<ExSkillText>>(textData);

		textData = ResourceHelper.LoadJsonData(AppManager.LanguageAppendPrefix("ExportEmblemSkillText"));
		skill.emblemSkillTextDataList = JsonHelper.DeserializeObject<List<ExSkillText>>(textData);

		textData = ResourceHelper.LoadJsonData(AppManager.LanguageAppendPrefix("ExportCubeSkillText"));
		skill.cubeSkillTextDataList = JsonHelper.DeserializeObject<List<ExSkillText>>(textData);

		textData = null;

		yield break;
	}

	public ExActiveSkill GetExportActiveSkillByUid(int uid)
	{
		// Both uid 0 and the uid that SkillManager maps id 0 to are treated as no skill.
		if (uid == 0 || uid == SkillManager.GetActiveSkillUid(0))
		{
			return null;
		}

		ExActiveSkill data = skill.activeSkillDataList.Find(s => s.Uid == uid);

		return data;
	}

	public ExActiveSkill GetExportActiveSkill(int id)
	{
		// An id of 0 means no skill; other ids are turned into a uid by SkillManager before the
		// search.
		if (id == 0)
		{
			return null;
		}
		return GetExportActiveSkillByUid(SkillManager.GetActiveSkillUid(id));
	}

	public ExUltimateSkill GetExportUltimateSkillDataByUid(int uid)
	{
		ExUltimateSkill data = skill.ultimateSkillDataList.Find(s => s.Uid == uid);
		return data;
	}

	public ExUltimateSkill GetExportUltimateSkillData(int id, int level)
	{
		if (id == 0)
		{
			return null;
		}

		// Id 0 means no skill; the level is part of the uid SkillManager computes.
		return GetExportUltimateSkillDataByUid(SkillManager.GetUltimateSkillUid(id, level));
	}

	public ExAbilitySkill GetExportAbilitySkillByUid(int uid)
	{
		ExAbilitySkill data = skill.abilitySkillDataList.Find(s => s.Uid == uid);
		return data;
	}

	public ExAbilitySkill GetExportAbilitySkill(int id)
	{
		if (id == 0)
		{
			return null;
		}
		return GetExportAbilitySkillByUid(SkillManager.GetAbilitySkillUid(id));
	}

	public ExMobActiveSkill GetExportMobActiveSkillDataByUid(int uid)
	{
		ExMobActiveSkill data = skill.mobActiveSkillDataList.Find(s => s.Uid == uid);
		return data;
	}

	public ExMobActiveSkill GetExportMobActiveSkillData(int id)
	{
		if (id == 0)
		{
			return null;
		}

		return GetExportMobActiveSkillDataByUid(SkillManager.GetMobActiveSkillUid(id));
	}

	public ExMobUltimateSkill GetExportMobUltimateSkillDataByUid(int uid)
	{
		ExMobUltimateSkill data = skill.mobUltimateSkillDataList.Find(s => s.Uid == uid);
		return data;
	}

	public ExMobUltimateSkill GetExportMobUltimateSkillData(int id)
	{
		if (id == 0)
		{
			return null;
		}

		return GetExportMobUltimateSkillDataByUid(SkillManager.GetMobUltimateSkillUid(id));
	}

	public ExMobAbilitySkill GetExportMobAbilitySkillByUid(int uid)
	{
		ExMobAbilitySkill data = skill.mobAbilitySkillDataList.Find(s => s.Uid == uid);

		return data;
	}

	public ExMobAbilitySkill GetExportMobAbilitySkillData(int id)
	{
		if (id == 0)
		{
			return null;
		}

		return GetExportMobAbilitySkillByUid(SkillManager.GetMobAbilitySkillUid(id));
	}

	public ExEmblemData GetEmblemDataByUid(int uid)
	{
		ExEmblemData result = skill.emblemDataList.Find(e => e.Uid == uid);
		return result;
	}

	public ExEmblemData GetEmblemDataByTeamId(int teamId, CharacterGrade grade)
	{
		// Matches the emblem's Level field against the numeric grade value.
		ExEmblemData result = skill.emblemDataList.Find(e => e.teamId == teamId && e.Level == (int)grade); //임시로 쓰는 Level 
		return result;
	}

	public ExCubeSkill GetExportCubeSkillByUid(int uid)
	{
		ExCubeSkill result = skill.cubeSkillDataList.Find(s => s.Uid == uid);
		return result;
	}

	public ExCubeSkill GetExportCubeSkill(int id, int level, int grade)
	{
		// Ids of 0 or below mean no cube skill.
		if (id <= 0)
		{
			return null;
		}
		return GetExportCubeSkillByUid(SkillManager.GetCubeSkillUid(id, level, grade));
	}

	public List<ExCubeSkill> GetExportCubeSkillList()
	{
		return skill.cubeSkillDataList;
	}

	public void EmblemObjectSetting(GameObject _emblemObj, int emblemId, bool nameEnable = false)
	{
		// The emblem id is also used as the team id for the name, so a team row must exist for it.
		// Ids 99 and 98 get no texture.
		string teamName = Singleton<DataManager>.Instance.GetTeamDataById(emblemId).Name;
		UITexture tex = _emblemObj.GetComponent<UITexture>();
		if (emblemId != 99 && emblemId != 98)
		{
			tex.mainTexture = ResourceHelper.LoadEmblemImage(SpriteNameHelper.GetEmblemTextureName(emblemId));
		}
		else
		{
			tex.mainTexture = null;
		}
		UILabel nameLabel = _emblemObj.FindChildGameObject("name").GetComponent<UILabel>();
		nameLabel.gameObject.SetActive(nameEnable);
		_emblemObj.transform.FindChild("ui_bg").gameObject.SetActive(nameEnable);

		if (nameEnable)
		{
			// Names longer than four characters are cut and marked: "ABCDEF" shows as "ABCD..".
			if (teamName.Length > 4)
			{
				nameLabel.text = string.Format("{0}..", teamName.Substring(0, 4));
			}
			else
			{
				nameLabel.text = teamName;
			}
		}
	}

	// SkillInfo
	public ExActiveSkillInfo GetActiveSkillInfo(int id)
	{
		// Id 0 returns null without searching; the other skill info getters follow the same rule.
		if (id == 0)
		{
			return null;
		}
		ExActiveSkillInfo result = skill.activeSkillInfoDataList.Find(s => s.id == id);
		return result;
	}

	public ExUltimateSkillInfo GetUltimateSkillInfo(int id)
	{
		if (id == 0)
		{
			return null;
		}
		ExUltimateSkillInfo result = skill.ultimateSkillInfoDataList.Find(s => s.id == id);
		return result;
	}

	public ExMobActiveSkillInfo GetMobActiveSkillInfo(int id)
	{
		if (id == 0)
		{
			return null;
		}
		ExMobActiveSkillInfo result = skill.mobActiveSkillInfoDataList.Find(s => s.id == id);
		return result;
	}

	public ExMobUltimateSkillInfo GetMobUltimateSkillInfo(int id)
	{
		if (id == 0)
		{
			return null;
		}
		ExMobUltimateSkillInfo result = skill.mobUltimateSkillInfoDataList.Find(s => s.id == id);
		return result;
	}

	public string GetIconSkillName(int id)
	{
		// A missing icon row gives an empty string, not null.
		ExIconSkill result = skill.iconSkillDataList.Find(i => i.id == id);
		if (result == null)
		{
			return string.Empty;
		}
		return result.name;
	}

	public ExSkillText GetActiveSkillText(int id)
	{
		var data = skill.activeSkillTextDataList.Find(d => d.id == id);
		if (data == null)
		{
			return null;
		}

		return data;
	}

	public ExSkillText GetUltimateSkillText(int id)
	{
		var data = skill.ultimateSkillTextDataList.Find(d => d.id == id);
		if (data == null)
		{
			return null;
		}

		return data;
	}

	public ExSkillText GetAbilitySkillText(int id)
	{
		var data = skill.abilitySkillTextDataList.Find(d => d.id == id);
		if (data == null)
		{
			return null;
		}

		return data;
	}

	public ExSkillText GetEmblemSkillText(int id)
	{
		ExSkillText data = skill.emblemSkillTextDataList.Find(d => d.id == id);
		if (data == null)
		{
			return null;
		}

		return data;
	}

	public ExSkillText GetCubeSkillText(int id)
	{
		var data = skill.cubeSkillTextDataList.Find(d => d.id == id);
		if (data == null)
		{
			return null;
		}

		return data;
	}

	/*
	*	Stage
	*/
	public DateTime CachedSpecialDungeonTime { get { return cachedSpecialDungeonTime; } set { cachedSpecialDungeonTime = value; } }
	public bool IsTutorialMode { get; set; }
	public bool LineTimeLine { get; set; }

	/// <summary>
	/// The selected play mode steers GetBattleTeam and the IsSinglePlay, IsMultiPlay and
	/// IsMultiBattlePlay checks.
	/// </summary>
	public GamePlayMode SelectedPlayMode
	{
		get {
			return selectedPlayMode;
		}
		set {
			selectedPlayMode = value;
		}
	}

	public bool IsSinglePlay
	{
		get {
			return SelectedPlayMode == GamePlayMode.SingleMode;
		}
	}

	public bool IsMultiPlay
	{
		get {
			return SelectedPlayMode == GamePlayMode.MultiMode;
		}
	}

	public bool IsMultiBattlePlay
	{
		get {
			return SelectedPlayMode == GamePlayMode.MultiBattleMode;
		}
	}

	public bool IsHost { get; set; }

	/// <summary>
	/// Derived from IsHost, so a player is always exactly one of host or guest.
	/// </summary>
	public bool IsGuest
	{
		get {
			return !IsHost;
		}
	}

	/* stage modes */
	public SingleModeType SelectedMode
	{
		get {
			return selectedMode;
		}
		set {
			selectedMode = value;
		}
	}

	public int SelectedAreaId
	{
		get {
			return selectedAreaId;
		}
		set {
			selectedAreaId = value;
		}
	}

	public int SelectedChapterId
	{
		get {
			return selectedChapterId;
		}
		set {
			selectedChapterId = value;
		}
	}

	public int SelectedStageId
	{
		get {
			return selectedStageId;
		}
		set {
			selectedStageId = value;
		}
	}

	public ApiSpecialDungeon SelectedEventDungeon
	{
		get
		{
			return selectedEventDungeon;
		}
		set
		{
			selectedEventDungeon = value;
		}
	}

	public int NowEventAP(int costAp)
	{
		// Halves the cost, rounding up, only while the selected event dungeon is open, with both
		// ends of the window included: a cost of 7 gives 3 + 1 = 4 and a cost of 6 gives 3.
		if (selectedEventDungeon != null)
		{
			DateTime now = TimeManager.Instance.Now;
			if (selectedEventDungeon.start_date <= now && selectedEventDungeon.close_date >= now)
			{
				if (selectedEventDungeon.is_half_stamina)
				{
					return costAp / 2 + costAp % 2;
				}
				else
				{
					return costAp;
				}
			}
		}

		return costAp;
	}

	public string NowEventType()
	{
		// Gives a sprite name for event types 1 to 3 while the event is open; any other type, a
		// closed event or no selection returns null.
		if (selectedEventDungeon != null)
		{
			DateTime now = TimeManager.Instance.Now;
			if (selectedEventDungeon.start_date <= now && selectedEventDungeon.close_date >= now)
			{
				switch (selectedEventDungeon.is_event)
				{
					case 1:
						return "icon_event_unit";
					case 2:
						return "icon_event_exp";
					case 3:
						return "icon_event_coin";
				}
			}
		}
		return null;
	}

	/* sample data */
	public ApiGameClearResult LastClearResult
	{
		get {
			return lastClearResult;
		}
		// The result is stored in every case, but a guest in multiplayer does not update the stage
		// clear state from it.
		set {
			lastClearResult = value;

			if (IsMultiPlay && IsGuest)
			{
				return;
			}

			if (lastClearResult != null)
			{
				SetStageClearUpdate(lastClearResult.stage_id, lastClearResult.stage_clear_rank);
			}
		}
	}

	public ApiChapterReward ChapterReward
	{
		get {
			return chapterReward;
		}
		set {
			chapterReward = value;
		}
	}

	public ApiChapterReward EpisodePointReward
	{
		get {
			return episodePointReward;
		}
		set {
			episodePointReward = value;
		}
	}

	public ApiEpisodeData EpisodeData
	{
		get {
			return episodeData;
		}
		set {
			episodeData = value;
		}
	}

	public ApiRelationshipReward RelationshipReward
	{
		get {
			return relationshipReward;
		}
		set {
			relationshipReward = value;
		}
	}

	public ApiOutCellRankingLineInfo MyOutCellLineRank
	{
		get {
			// Looked up lazily from the ranking line list; a null result is looked up again on the
			// next read.
			if (myOutCellLineRank == null)
			{
				myOutCellLineRank = GetMyOutCellRankingLine();
			}
			return myOutCellLineRank;
		}
		set {
			myOutCellLineRank = value;
		}
	}

	public ApiEquipEmblem GameEmblemData
	{
		get {
			return gameEmblemData;
		}
		set {
			gameEmblemData = value;
		}
	}

	public ObscuredLong GameDataIndex
	{
		get {
			return gameDataIndex;
		}
		set {
			gameDataIndex = value;
		}
	}

	public List<ApiGameData> GameDataList
	{
		get {
			return gameDataList;
		}
		set {
			gameDataList = value;
		}
	}

	public List<List<ApiLootData>> LootDataList
	{
		get {
			return lootDataList;
		}
		set {
			lootDataList = value;
		}
	}

	public ApiClearGameLootData ClearLootData
	{
		get {
			return clearLootData;
		}
		set {
			clearLootData = value;
		}
	}

	public List<ApiBonusGameLootData> BonusGameLootDataList
	{
		get {
			return bonusGameLootDataList;
		}
		set {
			bonusGameLootDataList = value;
		}
	}

	public ApiBonusGameLootData BonusGameLootData
	{
		get {
			// Reads the first element, so the list must be set and non-empty.
			return bonusGameLootDataList[0];
		}
		set {
			// Setting replaces the whole list with a new one holding only this value.
			bonusGameLootDataList = new List<ApiBonusGameLootData>();
			bonusGameLootDataList.Add(value);
		}
	}


	// stage continues

	public IEnumerator LoadStageData()
	{
		// Loads the stage text and tables, then links them: stages to their unlock target,
		// chapters to their stages and areas to their chapters. Finally it selects the first area,
		// chapter and stage of standard mode and restores play counts.
		string textData = ResourceHelper.LoadJsonData(AppManager.LanguageAppendPrefix("ExportAreaText"));
		areaTextList = JsonHelper.DeserializeObject<List<ExportTextData>>(textData);

		textData = ResourceHelper.LoadJsonData(AppManager.LanguageAppendPrefix("ExportChapterText"));
		chapterTextList = JsonHelper.DeserializeObject<List<ExportTextData>>(textData);

		textData = ResourceHelper.LoadJsonData(AppManager.LanguageAppendPrefix("ExportChapterBossInfo"));
		// The boss info file is optional and only checked for null.
		if (textData != null)
		{
			chapterBossInfoList = JsonHelper.DeserializeObject<List<ExportChapterBossInfoData>>(textData);
		}

		textData = ResourceHelper.LoadJsonData(AppManager.LanguageAppendPrefix("ExportStageText"));
		stageTextList = JsonHelper.DeserializeObject<List<ExportTextData>>(textData);

		textData = ResourceHelper.LoadJsonData("ExportArea");
		areaDataList = JsonHelper.DeserializeObject<List<ExAreaData>>(textData);

		textData = ResourceHelper.LoadJsonData("ExportChapter");
		chapterDataList = JsonHelper.DeserializeObject<List<ExChapterData>>(textData);

		textData = ResourceHelper.LoadJsonData("ExportStage");
		stageDataList = JsonHelper.DeserializeObject<List<ExStageData>>(textData);

		textData = ResourceHelper.LoadJsonData("ExportEpisodeStage");
		episodeStageDataList = JsonHelper.DeserializeObject<List<ExEpisodeStage>>(textData);

		textData = ResourceHelper.LoadJsonData("ExportTowerStage");
		// The tower stage file is optional; an empty file leaves the out-cell stage list
		// unchanged.
		if (!string.IsNullOrEmpty(textData))
		{
			outCellStageDataList = JsonHelper.DeserializeObject<List<ExOutCellStage>>(textData);
		}

		textData = ResourceHelper.LoadJsonData("ExportRound");
		roundDataList = JsonHelper.DeserializeObject<List<ExRoundData>>(textData);

		textData = ResourceHelper.LoadJsonData("ExportResBG");
		resourceBgDataList = JsonHelper.DeserializeObject<List<ExResBg>>(textData);

		textData = ResourceHelper.LoadJsonData("ExportPosition");
		positionDataList = JsonHelper.DeserializeObject<List<ExPosition>>(textData);

		textData = ResourceHelper.LoadJsonData("ExportPattern");
		patternDataList = JsonHelper.DeserializeObject<List<ExPattern>>(textData);

		textData = ResourceHelper.LoadJsonData("ExportMobEntry");
		mobEntryList = JsonHelper.DeserializeObject<List<ExMobEntry>>(textData);

		textData = ResourceHelper.LoadJsonData("ExportGameItem");
		gameItemDataList = JsonHelper.DeserializeObject<List<ExGameItemData>>(textData);

		textData = ResourceHelper.LoadJsonData("ExportGameItemInfo");
		gameItemInfoDataList = JsonHelper.DeserializeObject<List<ExGameItemInfoData>>(textData);

		textData = ResourceHelper.LoadJsonData("ExportGameBattleEffect");
		gameBattleEffectDataList = JsonHelper.DeserializeObject<List<ExGameBattleEffectData>>(textData);

		textData = ResourceHelper.LoadJsonData(AppManager.LanguageAppendPrefix("ExportGameBattleEffectText"));
		List<ExGameBattleEffectTextData> gameBattleItemTextDataList = JsonHelper.DeserializeObject<List<ExGameBattleEffectTextData>>(textData);

		// Copies each effect's name and description from the text row with its textId. A matched
		// row is removed, so every textId must have its own row; a missing row makes the property
		// read throw.
		for (int i = 0; i < gameBattleEffectDataList.Count; i++)
		{
			ExGameBattleEffectData battleItemData = gameBattleEffectDataList[i];
			var battleItemTextData = gameBattleItemTextDataList.Find(d => d.id == battleItemData.textId);
			battleItemData.name = battleItemTextData.name;
			battleItemData.description = battleItemTextData.description;
			gameBattleItemTextDataList.Remove(battleItemTextData);
		}
		gameBattleItemTextDataList = null;

		textData = ResourceHelper.LoadJsonData("ExportGameBattleEffectInfo");
		gameBattleEffectInfoDataList = JsonHelper.DeserializeObject<List<ExGameBattleEffectInfoData>>(textData);

		textData = ResourceHelper.LoadJsonData("ExportGameItemBombInfo");
		gameItemBombInfoDataList = JsonHelper.DeserializeObject<List<ExGameItemBombInfoData>>(textData);

		/* redirect */
		// stage
		for (int i = 0; i < stageDataList.Count; i++)
		{
			// Stages with an unlock id of 0 get no unlock target.
			if (stageDataList[i].unlockStageId != 0)
			{
				ExStageData d = GetStageDataById(stageDataList[i].unlockStageId);
				stageDataList[i].unlockTarget = d;
			}
		}

		// chapter
		for (int i = 0; i < chapterDataList.Count; i++)
		{
			// Stage lists are attached in descending no order, as GetStageDataListByChaperId
			// returns them.
			chapterDataList[i].stageDataList = GetStageDataListByChaperId(chapterDataList[i].id);
		}

		// area
		for (int i = 0; i < areaDataList.Count; i++)
		{
			areaDataList[i].chapterDataList = GetChapterDataListByAreaId(areaDataList[i].id);
		}

		// Requires area no 1 of standard mode, its chapter no 1 and that chapter's stage no 1 to
		// exist; otherwise reading id throws.
		SelectedMode = SingleModeType.Standard;
		SelectedAreaId = GetAreaData(selectedMode, 1).id;
		SelectedChapterId = GetChapterData(selectedAreaId, 1).id;
		SelectedStageId = GetStageData(selectedChapterId, 1).id;

		StagePlayCountLoad();

		yield break;
	}

	public PrefsStageInfo PrefsStageDataLoad()
	{
		// Returns saved stage positions, or a fresh record pointing at standard mode's first area,
		// chapter and stage. The fresh record is not saved here.
		PrefsStageInfo prefsStageInfo = null;
		string textData = AppManager.GetPlayerPrefsCrypt("UserStageInfo");

		if (!string.IsNullOrEmpty(textData))
		{
			/* load */
			prefsStageInfo = JsonHelper.DeserializeObject<PrefsStageInfo>(textData);
		}
		else
		{
			/* make */
			prefsStageInfo = new PrefsStageInfo();
			prefsStageInfo.stage_mode = SingleModeType.Standard;

			PrefsStageData prefsStageData = new PrefsStageData();

			prefsStageData.act_id = GetAreaData(prefsStageInfo.stage_mode, 1).id;
			prefsStageData.chapter_id = GetChapterData(prefsStageData.act_id, 1).id;
			prefsStageData.stage_id = GetStageData(prefsStageData.chapter_id, 1).id;

			prefsStageInfo.stage_data.Add(prefsStageInfo.stage_mode, prefsStageData);
		}

		return prefsStageInfo;
	}

	public PrefsStageInfo PrefsStageDataSave()
	{
		// Records the current selection for the current mode: saved entries of other modes are
		// kept, the entry for this mode is added or overwritten, and the whole record is written
		// back.
		PrefsStageData prefsStageData = new PrefsStageData();

		prefsStageData.act_id = SelectedAreaId;
		prefsStageData.chapter_id = SelectedChapterId;
		prefsStageData.stage_id = SelectedStageId;

		PrefsStageInfo prefsStageInfo = PrefsStageDataLoad();
		prefsStageInfo.stage_mode = SelectedMode;

		if (!prefsStageInfo.stage_data.ContainsKey(SelectedMode))
		{
			prefsStageInfo.stage_data.Add(SelectedMode, prefsStageData);
		}
		else
		{
			prefsStageInfo.stage_data[SelectedMode] = prefsStageData;
		}

		string textData = JsonHelper.SerializeObject(prefsStageInfo);

		AppManager.SetPlayerPrefsCrypt("UserStageInfo", textData);

		return prefsStageInfo;
	}

	public void StagePlayCountLoad()
	{
		// Starts with an empty count table when nothing is saved.
		string textData = AppManager.GetPlayerPrefsCrypt("StagePlayInfo");
		if (string.IsNullOrEmpty(textData))
		{
			stagePlayCount = new Dictionary<int, int>();
		}
		else
		{
			stagePlayCount = JsonHelper.DeserializeObject<Dictionary<int, int>>(textData);
		}
	}

	public void StagePlayCountSave()
	{
		string textData = JsonHelper.SerializeObject(stagePlayCount);
		AppManager.SetPlayerPrefsCrypt("StagePlayInfo", textData);
	}

	public int GetStagePlayCount(int stage_id)
	{
		// Returns -1 for a stage never counted, so 0 is not used as "never played".
		if (stagePlayCount.ContainsKey(stage_id))
		{
			return stagePlayCount[stage_id];
		}
		return -1;
	}

	public int StagePlayCountIncrease(int stage_id)
	{
		// A first play stores and returns 1, and later plays add one; counts are only persisted by
		// StagePlayCountSave.
		int playCount = 1;
		if (!stagePlayCount.ContainsKey(stage_id))
		{
			stagePlayCount.Add(stage_id, playCount);
		}
		else
		{
			playCount = stagePlayCount[stage_id] + 1;
			stagePlayCount[stage_id] = playCount;
		}

		return playCount;
	}

	public ExportTextData GetAreaTextById(int find_id)
	{
		return areaTextList.Find(a => a.id == find_id);
	}

	public ExportTextData GetChapterTextById(int find_id)
	{
		return chapterTextList.Find(a => a.id == find_id);
	}

	public ExportChapterBossInfoData GetChapterBossInfoByID(int find_id)
	{
		if (chapterBossInfoList == null)
		{
			return null;
		}

		return chapterBossInfoList.Find(a => a.chapter_ID == find_id);
	}

	public ExportTextData GetStageTextById(int find_id)
	{
		return stageTextList.Find(a => a.id == find_id);
	}

	public List<ExAreaData> GetAreaDataList()
	{
		return areaDataList;
	}

	public List<ExAreaData> GetAreaDataListByMode(SingleModeType mode)
	{
		// Areas of the mode sorted by no, ascending.
		var result = areaDataList.Where(a => a.mode == mode).OrderBy(a => a.no);
		return result.ToList();
	}

	public ExAreaData GetAreaDataById(int id)
	{
		var result = from a in areaDataList where a.id == id select a;
		return result.SingleOrDefault();
	}

	public ExAreaData GetAreaData(SingleModeType mode, int no)
	{
		var area = from a in areaDataList where a.mode == mode && a.no == no select a;
		return area.SingleOrDefault();
	}

	public List<ExChapterData> GetChapterDataList()
	{
		return chapterDataList;
	}

	public List<ExChapterData> GetChapterDataListByAreaId(int areaId)
	{
		// Chapters are returned in descending no order.
		var result = from c in chapterDataList where c.areaId == areaId orderby c.no descending select c;
		return result.ToList();
	}

	public ExChapterData GetChapterDataById(int id)
	{
		var result = from c in chapterDataList where c.id == id select c;
		return result.SingleOrDefault();
	}

	public ExChapterData GetChapterData(int areaId, int no)
	{
		// Expects one chapter per area and no; duplicates throw in SingleOrDefault.
		var result = from c in chapterDataList where c.areaId == areaId && c.no == no select c;
		return result.SingleOrDefault();
	}

	public void SetSpecialDungeonList(List<ApiSpecialDungeon> specialList)
	{
		// The cache time is recorded even when the list is null.
		cachedSpecialDungeonTime = TimeManager.Instance.Now;
		specialDungeonList = specialList;

		if (specialDungeonList == null)
		{
			return;
		}

		for (int i = 0; i < specialDungeonList.Count; ++i)
		{
			specialDungeonList[i].targetChapter = GetChapterDataById(specialDungeonList[i].chapter_id);
		}

		// Sort order: higher sort_idx first, then the earlier close_date, then the higher
		// chapter_id. Two events with sort_idx 2 closing on different days put the sooner-closing
		// one first.
		specialDungeonList.Sort((a, b) =>
		{
			int result = b.sort_idx.CompareTo(a.sort_idx);
			if (result == 0)
			{
				result = a.close_date.CompareTo(b.close_date);
				if (result == 0)
				{
					result = b.chapter_id.CompareTo(a.chapter_id);
				}
			}
			return result;
		});
	}

	public List<ApiSpecialDungeon> GetSpecialDungeonSortList()
	{
		return specialDungeonList;
	}

	public bool CheckSpecialEventRefesh()
	{
		// True once five minutes have passed since the cache, or when the current minute is a
		// multiple of five different from the cached minute: cached at 10:03 and now 10:05 gives
		// true after two minutes. Before any list is set the cached time is the DateTime default,
		// so the span is huge and this is true.
		DateTime now = TimeManager.Instance.Now;
		TimeSpan timeSpan = now - cachedSpecialDungeonTime;

		if (timeSpan.TotalMinutes >= 5)
		{
			return true;
		}

		int remS = now.Minute % 5;
		if (remS == 0 && now.Minute != cachedSpecialDungeonTime.Minute)
		{
			return true;
		}

		return false;
	}

	public void SetStandardDungeonList(List<ApiSpecialDungeon> standardList)
	{
		// Links each standard dungeon to its chapter; unlike the special list it is neither
		// timestamped nor sorted.
		standardDungeonList = standardList;

		if (standardDungeonList == null)
		{
			return;
		}

		for (int i = 0; i < standardDungeonList.Count; ++i)
		{
			standardDungeonList[i].targetChapter = GetChapterDataById(standardDungeonList[i].chapter_id);
		}
	}

	public List<ApiSpecialDungeon> GetStandardDungeonList()
	{
		return standardDungeonList;
	}

	// other

	public void SetClearStageList(List<ApiClearStage> clearList)
	{
		// Applies server clears directly, setting rank as given, without the unlock flags that
		// SetStageClearUpdate raises.
		if (clearList == null)
		{
			return;
		}

		for (int i = 0; i < clearList.Count; ++i)
		{
			ApiClearStage clearStage = clearList[i];
			SetStageClearById(clearStage.stage_id, clearStage.stage_rank);
		}
	}

	public void SetStageClearById(int stage_id, StageRank clear_rank)
	{
		// Unknown stage ids are ignored.
		ExStageData stageData = GetStageDataById(stage_id);
		if (stageData != null)
		{
			stageData.IsClear = true;
			stageData.ClearRank = clear_rank;
		}
	}

	public void SetStageClearUpdate(int stage_id, StageRank clear_rank)
	{
		// On a stage's first clear, every area holding a stage unlocked by it is flagged as newly
		// unlocked unless it was already open.
		ExStageData stageData = GetStageDataById(stage_id);

		if (stageData != null)
		{
			if (!stageData.IsClear)
			{
				List<ExStageData> unlockData = GetStageDataUnlockIdList(stageData.id);
				for (int i = 0; i < unlockData.Count; i++)
				{
					ExAreaData unlockArea = GetAreaDataById(unlockData[i].AreaID);
					if (unlockArea != null)
					{
						if (!unlockArea.IsUnlock)
							unlockArea.IsNewUnlock = true;
					}
				}
			}

			stageData.IsClear = true;
			// Keeps the best rank by enum value; clearing again with a lower rank leaves the
			// stored rank.
			if (stageData.ClearRank < clear_rank)
			{
				stageData.ClearRank = clear_rank;
			}
		}
	}

	public List<ExStageData> GetStageDataList()
	{
		return stageDataList;
	}

	public List<ExStageData> GetStageDataListByChaperId(int chapterId)
	{
		// Stages of a chapter in descending no order.
		var result = from s in stageDataList where s.chapterId == chapterId orderby s.no descending select s;
		return result.ToList();
	}

	public ExStageData GetStageDataById(int id)
	{
		ExStageData result = stageDataList.Find(s => s.id == id);

		return result;
	}
	public List<ExStageData> GetStageDataUnlockIdList(int id)
	{
		// Every stage whose unlock requirement is the given stage id.
		var result = from s in stageDataList where s.unlockStageId == id select s;
		return result.ToList();
	}

	public ExStageData GetStageData(int chapterId, int no)
	{
		// One stage per chapter and no is expected; duplicates throw.
		var result = from s in stageDataList where s.chapterId == chapterId && s.no == no select s;
		return result.SingleOrDefault();
	}

	public List<ExEpisodeStage> GetExportEpisodeStageDataList()
	{
		return episodeStageDataList;
	}

	public List<ExEpisodeStage> GetExportEpisodeUnitList()
	{
		// Rows with no 1 stand for the first episode stage of each unit.
		var sort = from s in episodeStageDataList where s.no == 1 select s;
		return sort.ToList();
	}

	public ExEpisodeStage GetExportEpisodeStageData(int unit_id, int no = 1)
	{
		// Returns the unit's episode stage with the given no, default 1.
		var unit = from s in episodeStageDataList where s.unlock_unit_id == unit_id && s.no == no select s;

		return unit.SingleOrDefault();
	}

	public ExEpisodeStage GetExportEpisodeStageByStageID(int stage_id)
	{
		var a = from s in episodeStageDataList where s.stage_id == stage_id  select s;

		return a.SingleOrDefault();
	}

	public List<ExEpisodeStage> GetExportEpisodeStageListByUnitID(int unit_id )
	{
		var a = from s in episodeStageDataList where s.unlock_unit_id == unit_id  select s;

		return a.ToList();
	}

	public ExRoundData GetRoundDataById(int id)
	{
		var round = from r in roundDataList where r.id == id select r;

		return round.SingleOrDefault();
	}

	public List<ExRoundData> GetRoundDataListByStageId(int stageId)
	{
		var rounds = from r in roundDataList where r.stageId == stageId select r;

		return rounds.ToList();
	}

	public ExGameItemData GetGameItemDataById(int gameItemId)
	{
		return gameItemDataList.Find(i => i.id == gameItemId);
	}

	public List<ExGameItemInfoData> GetGameItemInfoDataListById(int gameItemInfoId)
	{
		return gameItemInfoDataList.FindAll(i => i.id == gameItemInfoId);
	}

	public ExGameBattleEffectData GetGameBattleEffectDataById(int gameBattleItemId)
	{
		return gameBattleEffectDataList.Find(i => i.id == gameBattleItemId);
	}

	public List<ExGameBattleEffectInfoData> GetGameBattleEffectInfoDataList()
	{
		return gameBattleEffectInfoDataList;
	}

	public List<ExGameBattleEffectInfoData> GetGameBattleEffectInfoDataListById(int id)
	{
		return gameBattleEffectInfoDataList.FindAll(i => i.id == id);
	}

	public List<ExGameItemBombInfoData> GetGameItemBombInfoDataList()
	{
		return gameItemBombInfoDataList;
	}

	public ExPattern GetExportPattern(int patternId)
	{
		return patternDataList.Find(p => p.id == patternId);
	}

	public ExMobEntry GetExportMobEntry(int mobEntryId)
	{
		return mobEntryList.Find(m => m.id == mobEntryId);
	}

	public ExMobEntry GetExportMobEntryByRoundData(ExRoundData roundData)
	{
		// Each nonzero entry gets the same weight of 100, so every listed mob entry is equally
		// likely.
		RandomSelect<int> select = new RandomSelect<int>();
		for (int i = 0; i < roundData.mobEntryIdList.Length; ++i)
		{
			if (roundData.mobEntryIdList[i] != 0)
			{
				select.Add(100.0f, roundData.mobEntryIdList[i]);
			}
		}
		int id = select.GetItem();
		return GetExportMobEntry(id);
	}

	public ExPosition GetExportPosition(int positionId)
	{
		ExPosition result = null;
		for (int i = 0; i < positionDataList.Count; ++i)
		{
			if (positionDataList[i].id == positionId)
			{
				result = positionDataList[i];
				break;
			}
		}
		return result;
	}

	public ExPosition GetExportPositionByRoundData(ExRoundData roundData)
	{
		// Equal weights again, over the round's nonzero position ids.
		RandomSelect<int> select = new RandomSelect<int>();
		for (int i = 0; i < roundData.positionIdList.Length; ++i)
		{
			if (roundData.positionIdList[i] != 0)
			{
				select.Add(100.0f, roundData.positionIdList[i]);
			}
		}
		return GetExportPosition(select.GetItem());
	}

	public int GetMaxRound()
	{
		return gameDataList.Count;
	}

	public ApiGameData GetGameData(int round)
	{
		// Rounds are 1-based: round 1 reads index 0, and a round of 0 or past the list count
		// returns null.
		if (round < 1 || round > gameDataList.Count)
		{
			return null;
		}
		return gameDataList[round - 1];
	}

	public ExResBg GetResBgDataByResourceBgId(int resourceBgId)
	{
		return resourceBgDataList.Find(b => b.id == resourceBgId);
	}

	public List<ApiClearOutCell> OutCellClearList
	{
		get {
			return outCellClearList;
		}
		set {
			outCellClearList = value;
		}
	}

	public bool GetOutCellClearDataByID(int id)
	{
		// True when any clear record has the stage id; an unset list returns false.
		if (outCellClearList != null)
		{
			for (int i = 0; i < outCellClearList.Count; ++i)
			{
				if (outCellClearList[i].stage_id == id)
				{
					return true;
				}
			}
		}

		return false;
	}

	public void UpdateOutCellClearData(ApiClearOutCell clearData)
	{
		// Replaces the record with the same stage id or appends a new one; the list must already
		// be set.
		for (int i = 0; i < outCellClearList.Count; ++i)
		{
			if (outCellClearList[i].stage_id == clearData.stage_id)
			{
				outCellClearList[i] = clearData;
				return;
			}
		}
		outCellClearList.Add(clearData);
	}

	public List<ExOutCellStage> OutCellStageDataList()
	{
		return outCellStageDataList;
	}

	public ExOutCellStage GetOutCellStageDataByID(int stage_id)
	{
		// Stage ids must be unique in the out-cell stage table.
		var a = from stage in outCellStageDataList
	                where stage.stage_id == stage_id
	                select stage;

		ExOutCellStage data = a.SingleOrDefault();

		return data;
	}

	public string GetActChapterStageNoByStageID(int stage_id)
	{
		// Joins area, chapter and stage numbers with no separator: 1, 2 and 3 give "123". The
		// stage id must exist, or reading its chapterId throws.
		ExStageData stageData = GetStageDataById(stage_id);
		ExChapterData chapterData = GetChapterDataById(stageData.chapterId);
		ExAreaData areaData = GetAreaDataById(stageData.AreaID);

		return string.Format("{0}{1}{2}", areaData.no, chapterData.no, stageData.no);
	}

	public void LoadSystemServerTextData()
	{
		// Loaded from Resources during Init so server messages can be shown before the main load;
		// LoadGameTextData later replaces the table with its own copy when that file has text.
		string path = AppManager.LanguageAppendPrefix(AppManager.ResSystemDataPath + "ExportServerText");
		TextAsset asset = Resources.Load<TextAsset>(path);
		if (asset != null)
		{
			string data = asset.text;
			if (!string.IsNullOrEmpty(data))
			{
				List<ExportServerText> serverTextList = JsonHelper.DeserializeObject<List<ExportServerText>>(data);
				exportServerTextDic = serverTextList.ToDictionary(i => i.code);
			}
		}

		Resources.UnloadAsset(asset);
		asset = null;
	}

	public IEnumerator LoadGameTextData()
	{
		// Text tables keyed by name or code throw on duplicate keys; the tip lists are shuffled
		// once at load.
		string textData = ResourceHelper.LoadJsonData(AppManager.LanguageAppendPrefix("ExportGameText"));
		if (!string.IsNullOrEmpty(textData))
		{
			List<ExportGameText> gameTextList = JsonHelper.DeserializeObject<List<ExportGameText>>(textData);
			exportGameTextDic = gameTextList.ToDictionary(i => i.name);
		}

		textData = ResourceHelper.LoadJsonData(AppManager.LanguageAppendPrefix("ExportGameTip"));
		if (!string.IsNullOrEmpty(textData))
		{
			exportGameTipList = JsonHelper.DeserializeObject<List<ExportGameTip>>(textData);
			exportGameTipList.Shuffle();
		}

		textData = ResourceHelper.LoadJsonData(AppManager.LanguageAppendPrefix("ExportGameBattleTip"));
		if (!string.IsNullOrEmpty(textData))
		{
			exportGameBattleTipList = JsonHelper.DeserializeObject<List<ExportGameTip>>(textData);
			exportGameBattleTipList.Shuffle();
		}

		textData = ResourceHelper.LoadJsonData(AppManager.LanguageAppendPrefix("ExportServerText"));
		if (!string.IsNullOrEmpty(textData))
		{
			List<ExportServerText> serverTextList = JsonHelper.DeserializeObject<List<ExportServerText>>(textData);
			exportServerTextDic = serverTextList.ToDictionary(i => i.code);
		}

		textData = ResourceHelper.LoadJsonData("ExportCutSceneTitle");
		if (!string.IsNullOrEmpty(textData))
		{
			exportCutSceneTitleList = JsonHelper.DeserializeObject<List<ExportCutSceneTitle>>(textData);
		}

		textData = ResourceHelper.LoadJsonData(AppManager.LanguageAppendPrefix("ExportCutSceneWord"));
		if (!string.IsNullOrEmpty(textData))
		{
			exportCutSceneWordList = JsonHelper.DeserializeObject<List<ExportCutSceneWord>>(textData);
		}

		yield break;
	}

	public ExportGameTip GetRandomGameTipData()
	{
		// Cycles through the shuffled tips in order rather than picking at random each time: with
		// three tips the indices run 0, 1, 2, 0.
		if (exportGameTipList == null || exportGameTipList.Count == 0)
		{
			return null;
		}

		if (currentGameTip >= exportGameTipList.Count)
		{
			currentGameTip = 0;
		}

		return exportGameTipList[currentGameTip++];
	}

	public ExportGameTip GetRandomGameBattleTipData()
	{
		// Same cycling as GetRandomGameTipData, with its own cursor over the battle tips.
		if (exportGameBattleTipList == null || exportGameBattleTipList.Count == 0)
		{
			return null;
		}

		if (currentGameBattleTip >= exportGameBattleTipList.Count)
		{
			currentGameBattleTip = 0;
		}

		return exportGameBattleTipList[currentGameBattleTip++];
	}

	public string GetGameText(string key)
	{
		// Null, empty or unknown keys give an empty string.
		if (string.IsNullOrEmpty(key))
		{
			return string.Empty;
		}
		if (exportGameTextDic.ContainsKey(key))
		{
			return exportGameTextDic[key].Text;
		}
		return string.Empty;
	}

	public string GetSkillText(int id)
	{
		// Unknown ids return null, unlike GetGameText which returns an empty string.
		if (exportSkillTextDic.ContainsKey(id))
		{
			return exportSkillTextDic[id].Text;
		}
		return null;
	}

	public string GetServerText(int code, string default_text)
	{
		// The caller's default text is returned when the code has no entry.
		if (exportServerTextDic.ContainsKey(code))
		{
			return exportServerTextDic[code].Text;
		}
		return default_text;
	}

	public ExportCutSceneTitle GetCutSceneTitleData(int stage_id, ExportCutSceneTitle.SceneType sceneType)
	{
		// One cut scene title per stage and scene type is expected; duplicates throw.
		var result = from i in exportCutSceneTitleList where i.stage_id == stage_id && i.scene_type == sceneType select i;

		return result.SingleOrDefault();
	}

	public ExportCutSceneTitle GetCutSceneTitleDataById(int cutscene_id)
	{
		var result = from i in exportCutSceneTitleList where i.cutscene_id == cutscene_id select i;

		return result.SingleOrDefault();
	}

	public List<ExportCutSceneWord> GetCutSceneWordListById(int cutscene_id)
	{
		var result = from i in exportCutSceneWordList where i.cutscene_id == cutscene_id select i;
		return result.ToList();
	}

	public IEnumerator LoadUnitCostData()
	{
		// Loads the grade cost, evolution, mutation, over-level, luck sphere and cube cost tables
		// without empty-text checks.
		string textData = ResourceHelper.LoadJsonData("ExportUnitGradeCost");
		unitGradeCostDataList = JsonHelper.DeserializeObject<List<ExportUnitGradeCost>>(textData);

		textData = ResourceHelper.LoadJsonData("ExportUnitEvolution");
		unitEvolutionDataList = JsonHelper.DeserializeObject<List<ExportUnitEvolution>>(textData);

		textData = ResourceHelper.LoadJsonData("ExportUnitMutation");
		unitMutationDataList = JsonHelper.DeserializeObject<List<ExportUnitMutation>>(textData);

		textData = ResourceHelper.LoadJsonData("ExportUnitOverLevel");
		unitOverLevelDataList = JsonHelper.DeserializeObject<List<ExportUnitOverLevel>>(textData);

		textData = ResourceHelper.LoadJsonData("ExportUnitLuckSphere");
		luckSphereDataList = JsonHelper.DeserializeObject<List<ExportUnitLuckSphere>>(textData);

		textData = ResourceHelper.LoadJsonData("ExportCube");
		cubeCostDataList = JsonHelper.DeserializeObject<List<ExportCubeCostData>>(textData);

		yield break;
	}

	public ExportUnitGradeCost GetUnitGradeCost(CharacterGrade grade)
	{
		// The grade value minus one, clamped to rows 0 to 3: grade 1 reads row 0, grade 6 reads
		// row 3, and grade 0 also reads row 0. The table must hold at least four rows in grade
		// order.
		int index = (int)grade - 1;
		index = Mathf.Clamp(index, 0, 3);
		return unitGradeCostDataList[index];
	}

	public ExportUnitEvolution GetUnitEvolution(int evolution_id)
	{
		var unit = from u in unitEvolutionDataList
                       where u.evolution_id == evolution_id
                       select u;

		return unit.SingleOrDefault();
	}

	public List<ExportUnitMutation> GetUnitMutationList(int mutation_id)
	{
		var unit = from u in unitMutationDataList
                       where u.mutation_id == mutation_id
                       select u;

		return unit.ToList();
	}

	public ExportUnitMutation GetUnitMutationByNo(int table_no)
	{
var unit = from u in unitMutationDataList
                       where u.no == table_no
                       select u;

		return unit.SingleOrDefault();
	}

	public List<ExportUnitMutation> GetUnitMutationByMaterialID(int material_id)
	{
		// Collects mutations where any material belongs to the same person as the given character,
		// keeping only the first row per resulting unit. Every material id must resolve to a
		// character row, and so must the argument.
		ExCharacterData ec = GetExportCharacter(material_id);

		List<ExportUnitMutation> list = new List<ExportUnitMutation>();

		for (int i = 0; i < unitMutationDataList.Count; ++i)
		{
			for (int n = 0; n < unitMutationDataList[i].mat_unit_id.Length ; n++)
			{
				ExCharacterData ed = GetExportCharacter(unitMutationDataList[i].mat_unit_id[n]);
				if (ed.personId == ec.personId && list.Where(a => a.mut_unit_id == unitMutationDataList[i].mut_unit_id).SingleOrDefault() == null)
				{
					list.Add(unitMutationDataList[i]);
				}
			}
		}
		return list;
	}

	public ExportUnitOverLevel GetUnitOverLevel(int overlevel_id, int level_upgrade)
	{
		var result = from u in unitOverLevelDataList
                         where u.overlevel_id == overlevel_id && u.level_upgrade == level_upgrade
                         select u;

		return result.SingleOrDefault();
	}

	public ExportUnitLuckSphere GetLuckSphereByID(int char_id)
	{
		// The luck sphere is matched on sphere_id using the character id.
		var result = from u in luckSphereDataList
                         where u.sphere_id == char_id
                         select u;

		return result.SingleOrDefault();
	}

	public ExportCubeCostData GetCubeCostData(int element, int luck_point)
	{
		// One cost row per element and luck value is expected.
		var result = from u in cubeCostDataList
                         where u.met_element == element && u.met_luckvalue == luck_point
                         select u;

		return result.SingleOrDefault();
	}

	public int GetNeedCubeMinLucky()
	{
		// The first row in file order with usedby set gives the minimum luck; 0 when no row is
		// marked.
		for (int i = 0; i < cubeCostDataList.Count; ++i)
		{
			if (cubeCostDataList[i].usedby == true)
			{
				return cubeCostDataList[i].met_luckvalue;
			}
		}

		return 0;
	}

	// data loader
	public override void Init()
	{
		// Runs the server text load right away, ahead of the coroutine-driven main load.
		gameObject.name = "DataManager";
		LoadSystemServerTextData();
	}

	public IEnumerator LoadData()
	{
		// Each loader contains only a final yield break, so StartCoroutine runs it to completion
		// before returning; the waits only spread the work over frames, eleven waits adding up to
		// at least 1.1 seconds.
		if (!loadedData)
		{
			/* collection */
			StartCoroutine(LoadUnitLevelData());
			yield return new WaitForSeconds(0.1f);

			StartCoroutine(LoadUnitCostData());
			yield return new WaitForSeconds(0.1f);

			StartCoroutine(LoadSkillData());
			yield return new WaitForSeconds(0.1f);

			StartCoroutine(LoadCharacterData());
			yield return new WaitForSeconds(0.1f);

			/* matching */
			StartCoroutine(LoadStageData());
			yield return new WaitForSeconds(0.1f);

			/* setting */
			StartCoroutine(LoadEmojiData());
			yield return new WaitForSeconds(0.1f);

			/* lobby */
			StartCoroutine(LoadGameTextData());
			yield return new WaitForSeconds(0.1f);

			/* social */
			StartCoroutine(LoadFriendData());
			yield return new WaitForSeconds(0.1f);

			StartCoroutine(LoadNovelExportData());
			yield return new WaitForSeconds(0.1f);

			StartCoroutine(LoadEventData());
			yield return new WaitForSeconds(0.1f);

			StartCoroutine(LoadCubeData());
			yield return new WaitForSeconds(0.1f);

			loadedData = true;
		}

		yield break;
	}

	public IEnumerator LoadData(Action<int> callback)
	{
		// Reports progress 1 through 10 as the first ten loaders start, matching allBundleCount;
		// the cube data loader that follows reports no progress.
		if (!loadedData)
		{
			int loadBundleCount = 1;
			/* collection */
			StartCoroutine(LoadUnitLevelData());
			callback(loadBundleCount++);
			yield return new WaitForSeconds(0.1f);

			StartCoroutine(LoadUnitCostData());
			callback(loadBundleCount++);
			yield return new WaitForSeconds(0.1f);

			StartCoroutine(LoadSkillData());
			callback(loadBundleCount++);
			yield return new WaitForSeconds(0.1f);

			StartCoroutine(LoadCharacterData());
			callback(loadBundleCount++);
			yield return new WaitForSeconds(0.1f);

			/* matching */
			StartCoroutine(LoadStageData());
			callback(loadBundleCount++);
			yield return new WaitForSeconds(0.1f);

			/* setting */
			StartCoroutine(LoadEmojiData());
			callback(loadBundleCount++);
			yield return new WaitForSeconds(0.1f);

			/* lobby */
			StartCoroutine(LoadGameTextData());
			callback(loadBundleCount++);
			yield return new WaitForSeconds(0.1f);

			/* social */
			StartCoroutine(LoadFriendData());
			callback(loadBundleCount++);
			yield return new WaitForSeconds(0.1f);

			StartCoroutine(LoadNovelExportData());
			callback(loadBundleCount++);
			yield return new WaitForSeconds(0.1f);

			StartCoroutine(LoadEventData());
			callback(loadBundleCount++);
			yield return new WaitForSeconds(0.1f);

			StartCoroutine(LoadCubeData());
			yield return new WaitForSeconds(0.1f);

			loadedData = true;
		}

		yield break;
	}

	public void ClearGameData()
	{
		// Clears and unsets the round data, so GameDataList must be set again before GetMaxRound
		// or GetGameData is called.
		if (GameDataList != null)
		{
			GameDataList.Clear();
			GameDataList = null;
		}

		if (LootDataList != null)
		{
			LootDataList.Clear();
			LootDataList = null;
		}
	}
}
