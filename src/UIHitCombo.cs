/*
 * Shows a sliding combo counter. SetHitCount records a new count and marks it dirty, and UpdateUI
 * applies it later: the label text is written, the panel slides in when the count reaches 1, and
 * the label pulses. All three tweens are built once in Awake, kept alive and replayed with
 * Restart.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class UIHitCombo : MonoBehaviour
{
	public int hitCount;

	[SerializeField]
	private UILabel hitCountLabel;

	[SerializeField]
	private UISprite hitSprite;

	private bool isDirty;

	Tweener tweenMoveShow;

	Tweener tweenMoveHide;

	Sequence tweenScale;

	Transform myTransform;

	void Awake()
	{
		myTransform = transform;

		// Show slides from x=-510 to x=-320; Hide does the reverse. Each is built, kept after
		// completion and completed at once, so neither one plays when it is created.
		tweenMoveShow = HOTween.To(myTransform, 0.2f, new TweenParms().Prop("localPosition", new Vector3(-320f, 300f)).Ease(EaseType.EaseOutBack));
		tweenMoveShow.autoKillOnComplete = false;
		tweenMoveShow.Complete();

		tweenMoveHide = HOTween.To(myTransform, 0.2f, new TweenParms().Prop("localPosition", new Vector3(-510f, 300f)).Ease(EaseType.EaseInBack));
		tweenMoveHide.autoKillOnComplete = false;
		tweenMoveHide.Complete();

		// The pulse scales the label to 2x and back to 1x, 0.1s each.
		tweenScale = new Sequence();
		tweenScale.Append(HOTween.To(hitCountLabel.cachedTransform, 0.1f, new TweenParms().Prop("localScale", new Vector3(2, 2))));
		tweenScale.Append(HOTween.To(hitCountLabel.cachedTransform, 0.1f, new TweenParms().Prop("localScale", Vector3.one)));
		tweenScale.autoKillOnComplete = false;

		// Starts the panel off-screen at the hidden position with the label at normal scale.
		myTransform.localPosition = new Vector3(-510f, 300f);
		hitCountLabel.cachedTransform.localScale = Vector3.one;
	}

	void OnDestroy()
	{
		tweenMoveShow.Kill();
		tweenMoveHide.Kill();
		tweenScale.Kill();
	}

	void Reset()
	{
		hitCount = 0;
		hitCountLabel.text = "0";
	}

	public void Show()
	{
		myTransform.localPosition = new Vector3(-510f, 300f);
		tweenMoveShow.Restart();
	}

	public void Hide()
	{
		tweenMoveHide.Restart();
		// Zeroing the count without marking it dirty makes the next SetHitCount(1) count as a
		// change, so the panel slides in again.
		hitCount = 0;
	}

	public void Scale(){
		hitCountLabel.transform.localScale = Vector3.one;
		tweenScale.Restart();
	}

	public void SetHitCount(int value)
	{
		if (this.hitCount != value)
		{
			this.hitCount = value;
			this.isDirty = true;
		}
	}

	public void UpdateUI()
	{
		if (isDirty)
		{
			isDirty = false;
			this.hitCountLabel.text = hitCount.ToString();

			if (hitCount == 1) {
				Show();
			}
			// The pulse runs on every applied change, including the one that shows the panel.
			Scale();
		}
	}
}
