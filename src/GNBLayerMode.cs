using System;

/// <summary>
/// Marked Flags, yet the values are plain sequential numbers, not single bits.
/// </summary>
[Flags]
[Beebyte.Obfuscator.Skip]
public enum GNBLayerMode
{
	/// <summary>
	/// Each value names one screen layer; the summary gives its layer class.
	/// </summary>
	GNB_None = 0,

	/// <summary>
	/// Main tab screens take 1 to 6.
	/// </summary>
	GNB_Main = 1,
	GNB_Unit = 2,
	GNB_Shop = 3,
	GNB_Gacha = 4,
	GNB_Friend = 5,
	GNB_Menu = 6,

	/// <summary>
	/// LayerAchievement
	/// </summary>
	Achievement = 7,
	/// <summary>
	/// LayerAchievementComplete
	/// </summary>
	AchievementComplete = 8,
	/// <summary>
	/// LayerPostBoxList
	/// </summary>
	PostBoxList = 9,

	/// <summary>
	/// LayerGamePlay_Mode_Select
	/// </summary>
	GamePlay_Mode_Select = 10,
	/// <summary>
	/// LayerGamePlay_Type_Select
	/// </summary>
	GamePlay_Type_Select = 11,
	/// <summary>
	/// LayerBattle_Shop
	/// </summary>
	Battle_Shop = 12,

	/// <summary>
	/// LayerQuest_Act
	/// </summary>
	Quest_Act = 13,
	/// <summary>
	/// LayerQuest_Special
	/// </summary>
	Quest_Special = 14,
	/// <summary>
	/// LayerQuest_Stage
	/// </summary>
	Quest_Stage = 15,
	/// <summary>
	/// LayerQuest_Helper
	/// </summary>
	Quest_Helper = 16,
	/// <summary>
	/// LayerQuest_Team
	/// </summary>
	Quest_Team = 17,
	/// <summary>
	/// LayerQuest_TeamSetting
	/// </summary>
	Quest_TeamSetting = 18,
	/// <summary>
	/// LayerQuest_TeamSelect
	/// </summary>
	Quest_TeamSelect = 19,
	/// <summary>
	/// LayerQuest_EpisodeAllList
	/// </summary>
	Quest_EpisodeAllList = 20,
	/// <summary>
	/// LayerQuest_EpisodeCharacterList
	/// </summary>
	Quest_EpisodeCharacterList = 21,

	/// <summary>
	/// LayerOutCell_TowerList
	/// </summary>
	OutCell_Tower_List = 22,
	/// <summary>
	/// LayerOutCell_Ranking
	/// </summary>
	OutCell_Ranking = 23,
	/// <summary>
	/// LayerOutCell_Team
	/// </summary>
	OutCell_Team = 24,
	/// <summary>
	/// LayerOutCell_TeamSetting
	/// </summary>
	OutCell_TeamSetting = 25,
	/// <summary>
	/// LayerCube_UnitSelectList
	/// </summary>
	Cube_UnitSelectList = 26,

	/// <summary>
	/// LayerMulti_SelectTeam
	/// </summary>
	Multi_SelectTeam = 27,
	/// <summary>
	/// LayerMulti_TeamUnitSelect
	/// </summary>
	Multi_TeamUnitSelect = 28,
	/// <summary>
	/// LayerMulti_RoomWaiting
	/// </summary>
	Multi_RoomWaiting = 29,
	/// <summary>
	/// LayerMulti_RoomList
	/// </summary>
	Multi_RoomList = 30,
	/// <summary>
	/// LayerBattle_SelectTeam
	/// </summary>
	Battle_SelectTeam = 31,
	/// <summary>
	/// LayerBattle_TeamUnitSelect
	/// </summary>
	Battle_TeamUnitSelect = 32,
	/// <summary>
	/// LayerUnit_Team
	/// </summary>
	Unit_Team = 33,
	/// <summary>
	/// LayerUnit_UpgradeList
	/// </summary>
	Unit_UpgradeList = 34,
	/// <summary>
	/// LayerUnit_OverLevelList
	/// </summary>
	Unit_OverLevelList = 35,
	/// <summary>
	/// LayerUnit_EvolutionList
	/// </summary>
	Unit_EvolutionList = 36,
	/// <summary>
	/// LayerUnit_MutationList
	/// </summary>
	Unit_MutationList = 37,
	/// <summary>
	/// LayerUnit_Collection
	/// </summary>
	Unit_Collection = 38,
	/// <summary>
	/// LayerUnit_List
	/// </summary>
	Unit_List = 39,
	/// <summary>
	/// LayerUnit_Sell
	/// </summary>
	Unit_Sell = 40,
	/// <summary>
	/// LayerUnit_Sphere
	/// </summary>
	Unit_Sphere = 41,
	/// <summary>
	/// LayerUnit_Select
	/// </summary>
	Unit_Select = 42,
	/// <summary>
	/// LayerUnit_Upgrade
	/// </summary>
	Unit_Upgrade = 43,
	/// <summary>
	/// LayerUnit_ListUpgradeMat
	/// </summary>
	Unit_ListUpgradeMat = 44,
	/// <summary>
	/// LayerUnit_OverLevelUpgrade
	/// </summary>
	Unit_OverLevelUpgrade = 45,
	/// <summary>
	/// LayerUnit_EvolutionUpgrade
	/// </summary>
	Unit_EvolutionUpgrade = 46,
	/// <summary>
	/// LayerUnit_MutationUpgrade
	/// </summary>
	Unit_MutationUpgrade = 47,
	/// <summary>
	/// LayerUnit_UnitBook
	/// </summary>
	Unit_UnitBook = 48,
	/// <summary>
	/// LayerUnit_Team_Emblem
	/// </summary>
	Unit_TeamEmblem = 49,
	/// <summary>
	/// LayerUnit_Mini_Novel_List
	/// </summary>
	Unit_MiniNovel = 50,
	/// <summary>
	/// LayerUnit_Mini_Novel_Team
	/// </summary>
	Unit_MiniNovelTeam = 51,
	/// <summary>
	/// LayerLuckSphereList
	/// </summary>
	Unit_LuckSphereList = 52,
	/// <summary>
	/// LayerLuckSphereChange
	/// </summary>
	Unit_LuckSphereChange = 53,
	/// <summary>
	/// LayerUnit_SelectCubeBase
	/// </summary>
	Unit_SelectCubeBase = 54,
	/// <summary>
	/// LayerUnit_CubeChange
	/// </summary>
	Unit_CubeChange = 55,
	/// <summary>
	/// LayerUnit_CubeList
	/// </summary>
	Unit_CubeList = 56,
	/// <summary>
	/// LayerUnit_SelectAttachCube
	/// </summary>
	Unit_SelectAttachCube = 57,
	/// <summary>
	/// LayerEmblem_Info
	/// </summary>
	Emblem_Info = 58,
	/// <summary>
	/// LayerShop_CrystalBuy
	/// </summary>
	Shop_CrystalBuy = 59,
	/// <summary>
	/// LayerShop_PackageBuy
	/// </summary>
	Shop_PackageBuy = 60,
	/// <summary>
	/// LayerMenu_Notification
	/// </summary>
	Menu_Notification = 61,
	/// <summary>
	/// LayerMenu_Option
	/// </summary>
	Menu_Option = 62,
	/// <summary>
	/// LayerOption_Sound
	/// </summary>
	Option_Sound = 63,
	/// <summary>
	/// LayerOption_Production
	/// </summary>
	Option_Production = 64,
	/// <summary>
	/// LayerOption_Game
	/// </summary>
	Option_Game = 65,
	/// <summary>
	/// LayerGift
	/// </summary>
	Menu_SpecialGift = 66,
	/// <summary>
	/// LayerHelp
	/// </summary>
	Menu_Help = 67,
	/// <summary>
	/// LayerMenu_UserInfo
	/// </summary>
	Menu_UserInfo = 68,
	/// <summary>
	/// LayerUserInfo_Profile
	/// </summary>
	UserInfo_Profile = 69,
	/// <summary>
	/// LayerUserInfo_Purchase_Info
	/// </summary>
	UserInfo_Purchase_Info = 70,
	/// <summary>
	/// LayerUserInfo_Battle_Record
	/// </summary>
	UserInfo_Battle_Record = 71,
	/// <summary>
	/// LayerMenu_Customer_Center
	/// </summary>
	Menu_Customer_Center = 72,
	/// <summary>
	/// LayerMenu_DataBackup
	/// </summary>
	Menu_DataBackup = 73,
	/// <summary>
	/// LayerBackUp
	/// </summary>
	Menu_Backup = 74,
	/// <summary>
	/// LayerMenu_Etc
	/// </summary>
	Menu_Etc = 75,

	/// <summary>
	/// LayerFriend_Invite
	/// </summary>
	Friend_Invite = 76,
	/// <summary>
	/// LayerFriend_Search
	/// </summary>
	Friend_Search = 77,
	/// <summary>
	/// LayerFriend_List
	/// </summary>
	Friend_List = 78,
	/// <summary>
	/// LayerFriend_Request_List
	/// </summary>
	Friend_Request_List = 79,
}
