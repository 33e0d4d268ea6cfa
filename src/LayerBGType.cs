/// <summary>
/// Background kinds; None is -1, so BG_Main is 0 and default.
/// </summary>
public enum LayerBGType
{
	None = -1,

	BG_Main,
	BG_Quest,
	BG_Novel,
	BG_OutCell,
}
