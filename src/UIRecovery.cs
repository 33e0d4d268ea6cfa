/*
 * Plays a floating recovery text: SetText fills the label through a format string, and Play moves
 * the widget up while fading the label out, then kills the attached effect.
 */
using UnityEngine;
using System;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class UIRecovery : MonoBehaviour {

	public UILabel target;
	public FXData targetFX;

	public string format;

	public void SetText(string text) {
		target.text = String.Format(format, text);
	}

	public void Play() {
		target.alpha = 1;
		Sequence sequence= new Sequence ();
		// The true flag makes the move relative, 80 units up from where the widget is, over 1.5s,
		// at the same time as the fade.
		sequence.Append(HOTween.To(this.transform, 1.5f, new TweenParms().Prop("localPosition",  new Vector3(0f, 80f, 0f), true)));
		sequence.Insert(0, HOTween.To(target, 1.5f, new TweenParms().Prop("alpha", 0f)));

		sequence.AppendCallback(() => {
			targetFX.Kill();
		});

		sequence.Play();
	}
}
