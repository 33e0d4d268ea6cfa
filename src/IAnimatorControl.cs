/*
 * Contract exposing an Animator plus paired pause and resume calls.
 */
using UnityEngine;

public interface IAnimatorControl
{
	Animator animator { get; }

	void PauseAnimator();
	void ResumeAnimator();
}
