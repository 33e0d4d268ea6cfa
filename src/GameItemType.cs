/// <summary>
/// In-game item kinds; NONE is zero, so default values mean none.
/// </summary>
public enum GameItemType
{
	NONE = 0,

	HP = 1,
	SP = 2,
};
