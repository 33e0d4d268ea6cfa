/*
 * Shows the total attack and a separate satk figure, and Play slides the panel in, holds it, then
 * slides it out again. SetTotalAttackCount stores the figures and marks them dirty, and UpdateUI
 * writes the labels and shows the satk object only when satk is positive.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class UITotalAttack : MonoBehaviour {
	[SerializeField]
	private UILabel labelCount;
	[SerializeField]
	private UILabel labelSatk;
    [SerializeField]
    private GameObject satkObj;

	private long totalAttackCount;
	private long satkPoint;
	private bool isDirty;

	Sequence tweenMove;

	void Awake() {
		// The panel slides to x=-310, stays for 2s, then leaves to x=-520. The y is fixed at its
		// value in Awake, and the sequence is kept alive so that Play can restart it.
		tweenMove = new Sequence();
		tweenMove.Append(HOTween.To(transform, 0.2f,
			new TweenParms().Prop("localPosition", new Vector3(-310f, transform.localPosition.y)).Ease(EaseType.EaseOutBack)));
		tweenMove.AppendInterval(2f);
		tweenMove.Append(HOTween.To(transform, 0.2f,
			new TweenParms().Prop("localPosition", new Vector3(-520f, transform.localPosition.y)).Ease(EaseType.EaseInBack)));
		tweenMove.autoKillOnComplete = false;
	}

	void OnDestroy() {
		tweenMove.Kill();
	}

	public void SetTotalAttackCount(long value, long satk = 0)
	{
		// Any nonzero value marks the labels dirty; a zero value does so only while the stored
		// count is nonzero.
		if (this.totalAttackCount != value || value != 0)
		{
			// The main label shows the total minus satk; for example, 1500 with satk 300 shows
			// 1200 and 300.
			this.totalAttackCount = value - satk;
            satkPoint = satk;
			isDirty = true;
		}
	}

	public void UpdateUI()
	{
		if (isDirty)
		{
			isDirty = false;
			this.labelCount.text = this.totalAttackCount.ToString();
            this.labelSatk.text = this.satkPoint.ToString();
			if (satkPoint > 0) {
                satkObj.SetActive(true);
			} else {
                satkObj.SetActive(false);
			}
		}
	}

	public void Play() {
		tweenMove.Restart();
	}
}
