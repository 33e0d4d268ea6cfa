/// <summary>
/// Numbered 1 to 5 like CubeElement, so (int)element - 1 indexes five-slot arrays and a zeroed
/// field names no element.
/// </summary>
public enum CharacterElement
{
	FIRE = 1,
	WATER = 2,
	TREE = 3,
	LIGHT = 4,
	DARK = 5,
}
