/// <summary>
/// Display state of a chapter, episode or special dungeon entry.
/// </summary>
public enum ChapterState
{
	None,
	New,
	Lock,
	Clear,
	Perfect,
}
