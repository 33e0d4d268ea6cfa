/// <summary>
/// Which part of the server data changed; AppManager.OnChangeExecute passes it to every listener.
/// </summary>
public enum ApiChangeEventType
{
	UserInfo,
	NewUnitData,
	NewFriendData,
	EventData,
	PostDataList,
	AchievementList,
	CollectionList,
	EpisodeList,
}
