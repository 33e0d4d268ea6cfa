/// <summary>
/// Item outcome codes: three success tiers, then FAIL and DESTRUCTION.
/// </summary>
[Beebyte.Obfuscator.Skip]
public enum LINE_ITEM_RESULT
{
	SUCCESS = 0,
	GREAT_SUCCESS = 1,
	FANTASTIC_SUCCESS = 2,
	FAIL = 3,
	DESTRUCTION = 4,
}
