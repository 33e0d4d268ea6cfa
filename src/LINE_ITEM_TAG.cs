/// <summary>
/// Item operation tags with fixed codes, CHANGE through SYNTHESIS, 0–4.
/// </summary>
[Beebyte.Obfuscator.Skip]
public enum LINE_ITEM_TAG
{
	CHANGE = 0,
	MUTAITON = 1,
	EVOLUTION = 2,
	REINFORCE = 3,
	SYNTHESIS = 4,
}
