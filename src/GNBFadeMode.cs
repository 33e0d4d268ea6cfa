/// <summary>
/// Transition styles numbered 0–5: three entering modes, then three matching exits.
/// </summary>
public enum GNBFadeMode
{
	FadeIn,
	SlideInLeft,
	SlideInRight,
	FadeOut,
	SlideOutLeft,
	SlideOutRight,
}
