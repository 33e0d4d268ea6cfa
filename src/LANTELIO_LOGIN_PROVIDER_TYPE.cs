/// <summary>
/// Login provider kinds with fixed numeric codes 0 through 3.
/// </summary>
[Beebyte.Obfuscator.Skip]
public enum LANTELIO_LOGIN_PROVIDER_TYPE
{
	LANTELIO = 0,
	FACEBOOK = 1,
	GOOGLE = 2,
	GUEST = 3,
}
