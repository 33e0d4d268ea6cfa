/// <summary>
/// Character info operations with fixed codes: GET 0, UPDATE 1, DELETE 2.
/// </summary>
[Beebyte.Obfuscator.Skip]
public enum GrowthyCharInfoStat
{
	GET = 0,
	UPDATE = 1,
	DELETE = 2,
}
