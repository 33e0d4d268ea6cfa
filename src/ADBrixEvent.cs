/// <summary>
/// ADBrix events are sent by their member name in lower case, so the names must not be renamed.
/// </summary>
[Beebyte.Obfuscator.Skip]
public enum ADBrixEvent
{
	START_APPLICATION,
	LOGIN_GUEST,
	LOGIN_COMPLETE,
	MAKE_NAME,
	PROLOGUE_COMPLETE,
	TUTORIAL_FAIL,
	VISIT_GACHA,
	GACHA_SINGLE,
	GACHA_10,
	GACHA_VIP,
	PURCHASE_COMPLETE,
}
