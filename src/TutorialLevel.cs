/// <summary>
/// user_tbl.tutorial_level: -1 for an account that has not started, 0 once it has, and MAX when
/// every tutorial step is done (ApiUserInfo.IsTutorialComplete).
/// </summary>
public class TutorialLevel
{
	public const int MAX = 7;
}
