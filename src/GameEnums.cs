/*
 * Game-wide enumerations: skill, mob and stage kinds, native and room message codes, server
 * choices, sort options and popup settings. Most members carry explicit numbers, so code that
 * stores or exchanges these as integers depends on those numbers staying fixed. Some are bit flags
 * meant to be combined with bitwise OR. Several start at 1, so their default value 0 matches no
 * named member.
 */
using System;


/// <summary>
/// Each member carries a StringValue attribute with a text key; skill ids run 6001 to 6012, with
/// None at 0 below that range.
/// </summary>
public enum MobActiveSkillType
{
		[StringValue ("None")]
		None = 0,
		[StringValue ("MobActiveSkillAttack")]
		ScopeAttack = 6001,
		[StringValue ("MobActiveSkillRecovery")]
		ScopeRecovery = 6002,
		[StringValue ("MobActiveSkillDiffusion")]
		Diffusion = 6003,
		[StringValue ("MobActiveSkillTracking")]
		Tracking = 6004,
		[StringValue ("MobActiveSkillWave")]
		Wave = 6005,
		[StringValue ("MobActiveSkillLandMine")]
		LandMine = 6006,
		[StringValue ("MobActiveSkillMortalWound")]
		MortalWound = 6007,
		[StringValue ("MobActiveSkillDamageField")]
		DamageField = 6008,
		[StringValue ("MobActiveSkillAttack")]
		WormHole = 6009,
		[StringValue ("MobActiveSkillSuicideAttack")]
		SuicideAttack = 6010,
		[StringValue ("MobActiveSkillPoison")]
		Poison = 6011,
		[StringValue ("MobActiveSkillShield")]
		Shield = 6012,
}

public enum MobPattern
{
		StandBy = 0,
		SlingShot = 1,
		Active_01 = 2,
		Active_02 = 3,
		Active_03 = 4,
		Active_04 = 5,
		UltimateMove = 6,
		UltimateStand = 7,
}

/// <summary>
/// Codes sit in numeric bands by prefix: 100s for push and Google items, 200s for Lantelio, 1000s
/// for purchases and invites, 2000 for the back action. Casting an unlisted int gives an unnamed
/// value, not an exception.
/// </summary>
public enum NativeMessageType
{
		System = 1,
		PushToken = 100,
		GoogleAcountSign = 110,
		GoogleAchievement = 111,
		LantelioLogin = 200,
		LantelioTransferAcount = 201,
		LantelioTokenCheck = 202,
		LantelioTransferComplete = 203,
		InAppPurchase = 1000,
		InAppPurchaseQuery = 1001,
		InviteEmail = 1100,
		InvitePhoneNumber = 1200,
		LayerBackAction = 2000,
}

public enum NovelType
{
		None = 0,
		Show = 1,
		Preparing = 2,
}

[Beebyte.Obfuscator.Skip]
public enum PartyTrackEvent
{
		Flow_01_Splash = 66192,
		Flow_02_sdk_Login = 66193,
		Flow_03_Download = 66194,
		Flow_04_Game_Login = 66195,
		Flow_05_Nickname = 66196,
		Flow_06_Prologue = 66197,
		Flow_07_Tutorial_Skip = 66198,
		Flow_08_Tutorial_Start = 66199,
		Flow_09_Tutorial_End = 66200,
		Mode_Standard = 66201,
		Mode_Special = 66202,
		Mode_Story = 66203,
		Mode_Outcell = 66204,
		Gacha_Premium = 66205,
		Gacha_Fix_Limited = 66206,
		Gacha_Event_Main = 66207,
		Gacha_Event_Sub = 66208,
		Gacha_Vip = 66209,
		Inventory = 66210,
		AP_Charge = 66211,
		Battle_Ticket = 66212,
}

[Beebyte.Obfuscator.Skip]
public enum PlatformType : byte
{
		/// <summary>
		/// The enum is stored in a byte and starts at 1, so default(PlatformType) is 0 and matches
		/// no member.
		/// </summary>
		account_none = 1,
		account_gamecenter = 2,
		account_lantelio = 3,
		account_guest = 4,
		account_google = 5,
}

[Beebyte.Obfuscator.Skip]
public enum PushPlatformType : byte
{
		/// <summary>
		/// Zero is push_none, so an unset field of this type reads as no push platform.
		/// </summary>
		push_none = 0,
		push_apple = 1,
		push_google = 2,
}

[Beebyte.Obfuscator.Skip]
public enum ResultState
{
		/// <summary>
		/// Values rise from None at 0 to Fantastic at 3.
		/// </summary>
		None = 0,
		Success = 1,
		Great = 2,
		Fantastic = 3,
}

public enum RewardType
{
		NONE = 0,
		CRYSTAL = 1,
		GOLD = 2,
		FRIENDPOINT = 3,
		AP = 4,
		NOBLE = 5,
		UNIT = 6,
		Gacha = 999,
}

/// <summary>
/// Message kinds are numbered in bands: 1 to 3 scene loading, 11 to 23 ready, start and replay, 110
/// to 191 in-turn actions and pause, 200 to 210 battle state, then 400, 500 to 501 and 999.
/// </summary>
public enum RoomJsonDataType
{
		RoomJsonData_EnterLoadingScene = 1,
		RoomJsonData_EnterGameScene = 2,
		RoomJsonData_LoadGameScene = 3,
		RoomJsonData_GameReady = 11,
		RoomJsonData_GameStart = 12,
		RoomJsonData_GameEnterComplete = 20,
		RoomJsonData_GameReplay_ToHost = 21,
		RoomJsonData_GameReplay = 22,
		RoomJsonData_GameAttackEndData = 23,
		RoomJsonData_GameNoAction = 110,
		RoomJsonData_GameSkipTurn = 111,
		RoomJsonData_GameUnitToucheArrow = 112,
		RoomJsonData_GameUnitUltimate = 113,
		RoomJsonData_GameShootingMobUnit = 121,
		RoomJsonData_GameUseMobActiveSkill = 125,
		RoomJsonData_GameCheckCompleteTurn = 150,
		RoomJsonData_GameNetworkUserStatus = 151,
		RoomJsonData_GamePause = 190,
		RoomJsonData_GameResume = 191,
		RoomJsonData_BattleIndicator = 200,
		RoomJsonData_BattleSendBomb = 201,
		RoomJsonData_BattleBombCount = 202,
		RoomJsonData_BattleEnterFinalRound = 203,
		RoomJsonData_BattleBossHP = 204,
		RoomJsonData_BattleGameClear = 210,
		RoomJsonData_EmojiMessage = 400,
		RoomJsonData_GameEnd = 500,
		RoomJsonData_GameRevive = 501,
		RoomJsonData_GameTest = 999,
}

[Beebyte.Obfuscator.Skip]
public enum SceneMode
{
		Logo = 0,
		Intro = 1,
		MainGNB = 2,
		LoadingUI = 3,
		Game = 4,
		GameResult = 5,
		Prologue = 6,
}

[Beebyte.Obfuscator.Skip]
public enum ServerType
{
		LannoviaDevServer = 0,
		LannoviaAWSServer = 1,
		GlobalDevServer = 2,
		GlobalRealServer = 3,
		KrDevServer = 4,
		LannoviaGlobalServer = 5,
		RealServer = 6,
		StagingServer = 7,
		LineLanServer = 8,
		KoreaDevServer = 9,
		KoreaRealServer = 10,
		ChinaDevServer = 11,
		ChinaRealServer = 12,
}

[Beebyte.Obfuscator.Skip]
public enum SingleModeType
{
		/// <summary>
		/// Numbering starts at 1, so 0 names no mode.
		/// </summary>
		Standard = 1,
		Special = 2,
		Episode = 3,
		OutCell = 4,
}

/// <summary>
/// Bit flags: each member is a distinct power of two, so directions combine. For example, ANGLE_TOP
/// | ANGLE_LEFT is 1 + 8 = 9, and a bitwise AND with one member tests for it.
/// </summary>
[Flags]
public enum SkillKnockbackDirectionType
{
		NONE = 0,
		ANGLE_TOP = 1,
		ANGLE_RIGHT = 2,
		ANGLE_BOTTOM = 4,
		ANGLE_LEFT = 8,
		FROM_ME = 16,
		TO_ME = 32,
		MY_DIRECTION = 64,
}

public enum SkillScopeType
{
		NONE = 0,
		CIRCLE = 1,
		DONUT = 2,
		RECT_VERTICAL = 3,
		RECT_HORIZONTAL = 4,
		CROSS = 5,
		SALTIRE = 6,
		SQUARE = 7,
		DIAMOND = 8,
		WHOLE = 9,
		RING = 10,
		CIRCULAR_SECTOR = 11,
}

public enum SkillSecondaryEffect
{
		NONE = 0,
		HP_RECOVERY = 1,
		SP_RECOVERY = 2,
		MOVE_RECOVERY = 3,
		FAINTING = 4,
		SILENCE = 5,
		WOUND = 6,
		ATTACK_UP = 7,
		ATTACK_DOWN = 8,
		MOVE_UP = 9,
		MOVE_DOWN = 10,
		POISONING = 11,
		BARRIER = 12,
		BARRIER_SHOT = 13,
		BARRIER_SKILL = 14,
		MOVE_N_REFLECTION = 15,
		MOVE_N_PUSH = 16,
		MOVE_N_PENETRATION = 17,
}

/// <summary>
/// Bit flags with no zero member: TARGET_TEAM | TARGET_ENEMY is 6, and the default value 0 has no
/// name.
/// </summary>
[Flags]
public enum SkillTargetType
{
		TARGET_ME = 1,
		TARGET_TEAM = 2,
		TARGET_ENEMY = 4,
}

[Serializable]
public enum StageEventType
{
		NONE = 0,
		ADD_EVENT_REWARD = 1,
		UNIT_EXP_DOUBLE = 2,
		COIN_DOUBLE = 3,
}

[Beebyte.Obfuscator.Skip]
public enum StageRank
{
		/// <summary>
		/// Ranks rise from C at 1 to S at 4, so comparing values orders them; None at 0 is below
		/// all.
		/// </summary>
		None = 0,
		C = 1,
		B = 2,
		A = 3,
		S = 4,
}

[Beebyte.Obfuscator.Skip]
public enum StageType
{
		STORY_ONLY = 0,
		BATTLE_SCENE = 1,
}

public enum TeamList
{
		/// <summary>
		/// Teams 1 to 10 are contiguous; NPC and the two species members sit apart at 80, 98 and
		/// 99.
		/// </summary>
		BlackSheep = 1,
		BlackCat = 2,
		Akaki = 3,
		LaPlace = 4,
		GrayDog = 5,
		WhiteVipers = 6,
		TeamRoid = 7,
		KomaInu = 8,
		KaienGuard = 9,
		ManaHaim = 10,
		NPC = 80,
		HumanDimensionSpecies = 98,
		CreatureDimensionSpecies = 99,
}

public enum TutorialEvent
{
		GNBSceneLoad = 0,
		GameSceneLoad = 1,
		Prologue = 2,
		TutorialSave = 3,
}

public enum UIPopupButtonType
{
		None = 0,
		Ok = 1,
		OkCancel = 2,
}

public enum UIPopupMsg
{
		Ok = 0,
		Cancel = 1,
		Custom = 2,
}

public enum UIPopupPrefab
{
		Ok = 0,
		OkCancel = 1,
}

public enum UIPopupTween
{
		None = 0,
		Tween = 1,
}

public enum UnitSortBy
{
		OrderBy = 0,
		OrderByDescending = 1,
}

/// <summary>
/// Powers of two without the Flags attribute: values still combine by OR, e.g. FIRE | WATER is 6,
/// but ToString then prints the number. ALL is its own bit 1, not the union of the others.
/// </summary>
public enum UnitSortElement
{
		ALL = 1,
		FIRE = 2,
		WATER = 4,
		TREE = 8,
		LIGHT = 16,
		DARK = 32,
}

/// <summary>
/// Same layout as UnitSortElement: R | SSR is 4 + 16 = 20, and ALL is again bit 1.
/// </summary>
public enum UnitSortGrade
{
		ALL = 1,
		N = 2,
		R = 4,
		SR = 8,
		SSR = 16,
}

public enum UnitSortMode
{
		Level = 0,
		HP = 1,
		Attack = 2,
		Speed = 3,
		Awake = 4,
		Acquire = 5,
		No = 6,
		Element = 7,
		Grade = 8,
		Team = 9,
		Class = 10,
		Mutation = 11,
		Lucky = 12,
		AttackType = 13,
		Login = 14,
}
