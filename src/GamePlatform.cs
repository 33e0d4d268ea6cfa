/// <summary>
/// Platform choice; None is the default zero value, Line the alternative.
/// </summary>
public enum GamePlatform
{
	None,
	Line,
}
