using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sits on an animated object; the animation clip calls OnAnimationEnd with an animation event at
/// its last frame, which runs every delegate in onAnimationEnd.
/// </summary>
public class AnimationEventTrigger : MonoBehaviour
{
	public List<EventDelegate> onAnimationEnd = new List<EventDelegate>();

	/// <summary>
	/// Called by name from the animation event, so the name must not be renamed.
	/// </summary>
	[Beebyte.Obfuscator.SkipRename]
	public void OnAnimationEnd()
	{
		EventDelegate.Execute(onAnimationEnd);
	}
}
