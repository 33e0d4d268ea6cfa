/// <summary>
/// How a stage ended without a clear, sent as the int quest_judge of SET_FAILED_STAGE and
/// SET_FAILED_STAGE_MULTI.
/// </summary>
public class API_FAIL_TYPE
{
	public const int FT_FAIL = 1;		// lost the stage
	public const int FT_SKIP = 2;		// gave up from the menu
	public const int FT_DISCONNECT = 3;	// left a multiplayer room by disconnecting
}
