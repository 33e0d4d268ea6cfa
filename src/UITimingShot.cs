/*
 * Runs a timing gauge over a unit. Init must be called first because it looks up the arrow, gauge
 * and background children. SetActive(true, owner) moves the widget to the unit and starts three
 * endless linear or eased tweens that all share a period taken from the unit's timing_tick.
 * SetActive(false) kills any tweens still running and clears the owner. GetGaugeAmount reads the
 * current fill.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class UITimingShot : MonoBehaviour {
	private int tick;
	private GameObject arrow;
	private UISprite whiteBG;
	private UISprite gauge;

	public Unit owner;
	Tweener tweenGauge;
	Tweener tweenArrow;
	Tweener tweenWhite;

	public void Init() {
		arrow = transform.FindChild("arrow").gameObject;
		gauge = transform.FindChild("gauge").GetComponent<UISprite>();
		whiteBG = transform.FindChild("white_bg").GetComponent<UISprite>();
	}

	public void SetActive(bool isActive, Unit owner) {
		if(!isActive) {
			if(tweenGauge != null && tweenGauge.isComplete == false) {
				tweenGauge.Kill();
			}

			if(tweenArrow != null && tweenArrow.isComplete == false) {
				tweenArrow.Kill();
			}

			if(tweenWhite != null && tweenWhite.isComplete == false) {
				tweenWhite.Kill();
			}

			this.owner = null;
		}

		if(isActive && owner != null) {
			this.owner = owner;
			// tick is in milliseconds; for example, 800 gives a 0.8s cycle for each of the three
			// loops.
			tick = owner.userCharacter.timing_tick;
			transform.position = GameUtil.worldToUIPoint(owner.transform.position);
			gauge.fillAmount = 0f;
			arrow.transform.rotation = Quaternion.identity;
			whiteBG.alpha = 0f;

			tweenGauge = HOTween.To(gauge, (tick / 1000f), new TweenParms().Prop("fillAmount", 1f).Loops(-1).Ease(EaseType.Linear));
			// Relative -360 on z makes the arrow turn once clockwise per cycle.
			tweenArrow = HOTween.To(arrow.transform, (tick / 1000f), new TweenParms().Prop("rotation", new Vector3(0, 0, -360), true).Loops(-1).Ease(EaseType.Linear));
			tweenWhite = HOTween.To(whiteBG, (tick / 1000f), new TweenParms().Prop("alpha", 1f).Loops(-1).Ease(EaseType.EaseInQuad));
		}

		// Passing true with a null owner activates the widget without starting any tweens.
		this.gameObject.SetActive(isActive);
	}

	public void stop() {
		// Killing only the arrow and gauge freezes the fill value that GetGaugeAmount returns.
		if (tweenArrow == null || tweenGauge == null) {
			return;
		}

		tweenArrow.Kill();
		tweenGauge.Kill();
	}

	public float GetGaugeAmount() {
		return gauge.fillAmount;
	}
}
