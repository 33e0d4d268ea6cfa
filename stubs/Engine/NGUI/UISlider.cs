// Stand-in for NGUI (UISlider), written from the project's callers.

// A progress bar the player drags (see UIProgressBar).
public class UISlider : UIProgressBar
{
}
