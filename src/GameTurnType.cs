/// <summary>
/// Whose turn it is, stored as int; None (0) is the default.
/// </summary>
public enum GameTurnType : int
{
	None,
	User,
	Mob,
};
