/// <summary>
/// Social action kinds with fixed numeric codes from 0 to 7.
/// </summary>
[Beebyte.Obfuscator.Skip]
public enum LINE_SOCIAL_TYPE
{
	SEND_INVITE = 0,
	ACCEPT_INVITE = 1,
	SHOW_OFF = 2,
	HELP_FRIEND = 3,
	GET_HELP = 4,
	SEND_PRESENT = 5,
	RECEIVE_PRESENT = 6,
	TIMELINE = 7,
}
