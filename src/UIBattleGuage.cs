/*
 * Drives a round-progress gauge with a moving thumb, divider lines between rounds, a boss gauge
 * and three bomb-slot animations. SetFinalRound, SetRound and SetProgress only store values.
 * UpdateUI turns them into a fill amount and moves the thumb to the fill edge, so it has to be
 * called after they change. The bomb methods share bombCount and set the same four Animator
 * booleans on each slot. Awake finds the child sprites and slot objects by path, so those children
 * must exist before any other call.
 */
using Holoville.HOTween;
using System;
using UnityEngine;

[Serializable]
public class UIBattleGuage : MonoBehaviour
{
	private UISprite gaugeBossBack;

	private UISprite gaugeBoss;

	private UISprite gauge;

	private UISprite boss;

	[SerializeField]
	private UISprite dummy;

	[SerializeField]
	private Transform thumb;

	private int finalRound;

	private int currentRound;

	private float progress;

	public int bombCount;

	[SerializeField]
	private GameObject[] bombsGo = new GameObject[3];

	private void Awake()
	{
		this.gaugeBossBack = base.gameObject.FindComponentInChildren<UISprite>("battle_guage_boss_back");
		this.gaugeBoss = base.gameObject.FindComponentInChildren<UISprite>("battle_guage_boss");
		this.gauge = base.gameObject.FindComponentInChildren<UISprite>("battle_guage");
		this.boss = base.gameObject.FindComponentInChildren<UISprite>("boss");
		this.boss.gameObject.SetActive(false);
		for (int i = 0; i < 3; i++)
		{
			string path = string.Format("bomb_slot/ef_round_gauge_bomb_{0}", i);
			this.bombsGo[i] = base.gameObject.FindChildGameObject(path);
		}
	}

	public void SetFinalRound(int value)
	{
		// Only a changed round count draws lines. Divider count is value minus 2, so 5 rounds draw
		// 3 lines and 2 or fewer draw none.
		if (this.finalRound != value)
		{
			this.finalRound = value;
			this.MakeLine(value - 2);
			this.thumb.gameObject.SetActive(true);
		}
	}

	public void SetRound(int value)
	{
		this.currentRound = value;
	}

	public void SetProgress(float value)
	{
		this.progress = value;
	}

	public void UpdateUI()
	{
		// Each round owns 1/(finalRound-1) of the bar. With finalRound 5, round 3 at progress 0.5
		// gives 0.25*2 + 0.25*0.5 = 0.625 before clamping.
		float roundFill = 1f / (float)(this.finalRound - 1);
		float fill = roundFill * (float)(this.currentRound - 1) + roundFill * this.progress;
		fill = Mathf.Clamp01(fill);
		this.gauge.fillAmount = fill;
		Vector3[] localCorners = this.gauge.localCorners;
		Vector4 border = this.gauge.border;
		// Insets the gauge corners by 5 units horizontally. Corners 0 and 1 share one side and
		// corners 2 and 3 the other, which the midpoints below rely on.
		localCorners[0].x = localCorners[0].x + 5f;
		localCorners[1].x = localCorners[1].x + 5f;
		localCorners[2].x = localCorners[2].x - 5f;
		localCorners[3].x = localCorners[3].x - 5f;
		// Above 0.8 the thumb path is raised 4 units. Between 0.75 and 0.8 the lift ramps
		// linearly, so fill 0.775 gives ratio 0.5 and lift 2.
		if (this.gauge.fillAmount > 0.8f)
		{
			localCorners[0].y = localCorners[0].y + 4f;
			localCorners[1].y = localCorners[1].y + 4f;
			localCorners[2].y = localCorners[2].y + 4f;
			localCorners[3].y = localCorners[3].y + 4f;
		}
		else if (this.gauge.fillAmount > 0.75f)
		{
			float rampRatio = 1f - (0.8f - this.gauge.fillAmount) / 0.05f;
			float lift = Mathf.Lerp(0f, 4f, rampRatio);
			localCorners[0].y = localCorners[0].y + lift;
			localCorners[1].y = localCorners[1].y + lift;
			localCorners[2].y = localCorners[2].y + lift;
			localCorners[3].y = localCorners[3].y + lift;
		}
		Transform cachedTransform = this.gauge.cachedTransform;
		for (int i = 0; i < 4; i++)
		{
			// Corners are converted to world space so SetThumbPosition can map them into the
			// thumb's parent space.
			localCorners[i] = cachedTransform.TransformPoint(localCorners[i]);
		}
		Vector3 a = Vector3.Lerp(localCorners[0], localCorners[1], 0.5f);
		Vector3 b = Vector3.Lerp(localCorners[2], localCorners[3], 0.5f);
		// The thumb sits at the first edge midpoint when fill is 1 and at the opposite one when
		// fill is 0. Fill 0.625 puts it 0.375 of the way from the first.
		Vector3 worldPos = Vector3.Lerp(a, b, 1f - this.gauge.fillAmount);
		this.SetThumbPosition(worldPos);
	}

	public void SetBombCount(int value, bool mine)
	{
		// Values above 3 show three bombs and negatives show none. bombCount itself is not changed
		// here.
		int shownCount = Mathf.Clamp(value, 0, 3);
		for (int i = 0; i < 3; i++)
		{
			bool created = i < shownCount;
			bool removed = !created;
			Animator bombAnimator = this.bombsGo[i].gameObject.GetComponent<Animator>();
			bombAnimator.SetBool("create", created);
			bombAnimator.SetBool("mine", mine);
			bombAnimator.SetBool("explosion", false);
			bombAnimator.SetBool("remove", removed);
		}
	}

	public void AddBomb(bool mine)
	{
		if (this.bombCount >= 3)
		{
			return;
		}
		this.bombCount++;
		// Every slot up to the new count is set again, so all shown bombs take the latest mine
		// value.
		for (int i = 0; i < this.bombCount; i++)
		{
			Animator bombAnimator = this.bombsGo[i].gameObject.GetComponent<Animator>();
			bombAnimator.SetBool("create", true);
			bombAnimator.SetBool("explosion", false);
			bombAnimator.SetBool("remove", false);
			bombAnimator.SetBool("mine", mine);
		}
	}

	public void RemoveBomb(bool mine)
	{
		if (this.bombCount <= 0)
		{
			return;
		}
		this.bombCount--;
		// After the decrement, bombCount indexes the highest filled slot; going from 2 removes
		// slot 1.
		Animator bombAnimator = this.bombsGo[this.bombCount].gameObject.GetComponent<Animator>();
		bombAnimator.SetBool("create", false);
		bombAnimator.SetBool("explosion", false);
		bombAnimator.SetBool("remove", true);
		bombAnimator.SetBool("mine", mine);
	}

	public void ExplosionBomb()
	{
		// All three slots get the explosion flag, even if fewer bombs were shown.
		this.bombCount = 0;
		for (int i = 0; i < 3; i++)
		{
			Animator bombAnimator = this.bombsGo[i].gameObject.GetComponent<Animator>();
			bombAnimator.SetBool("create", false);
			bombAnimator.SetBool("mine", true);
			bombAnimator.SetBool("explosion", true);
			bombAnimator.SetBool("remove", false);
		}
	}

	public void ShowBossGauge()
	{
		this.boss.gameObject.SetActive(true);
		this.gaugeBoss.fillAmount = 0f;
		HOTween.To(this.gaugeBoss, 0.8f, new TweenParms().Prop("fillAmount", 1f));
		Vector3 localPosition = this.boss.transform.localPosition;
		// The boss icon starts 300 units to the right and tweens back to its saved position over
		// 0.4 seconds. Meanwhile the boss fill grows from 0 to 1 over 0.8 seconds.
		this.boss.transform.localPosition = this.boss.transform.localPosition + new Vector3(300f, 0f, 0f);
		HOTween.To(this.boss.transform, 0.4f, new TweenParms().Prop("localPosition", localPosition));
	}

	public void SetBossGauge(float value)
	{
		this.gaugeBoss.fillAmount = value;
	}

	private void MakeLine(int lineCount)
	{
		if (lineCount <= 0)
		{
			return;
		}
		float startX = 52f;
		// The 212-unit span is split into lineCount+1 gaps starting at x 52. With 3 lines the
		// spacing is 53, so lines sit at 105, 158 and 211.
		float lineSpacing = 212f / (float)(lineCount + 1);
		for (int i = 0; i < lineCount; i++)
		{
			GameObject line = new GameObject("line", new Type[]
			{
				typeof(UISprite)
			});
			line.transform.parent = base.gameObject.transform;
			line.transform.Reset();
			line.layer = base.gameObject.layer;
			UISprite lineSprite = line.GetComponent<UISprite>();
			// Each line copies the atlas and sprite of the serialized dummy sprite, which must be
			// assigned.
			lineSprite.atlas = this.dummy.atlas;
			lineSprite.spriteName = this.dummy.spriteName;
			lineSprite.depth = 49;
			lineSprite.pivot = UIWidget.Pivot.Bottom;
			lineSprite.MakePixelPerfect();
			int lineNumber = i + 1;
			float xPosition = startX + lineSpacing * (float)lineNumber;
			lineSprite.gameObject.transform.SetLocalPosition(xPosition, -15f, 0f);
		}
	}

	protected void SetThumbPosition(Vector3 worldPos)
	{
		Transform parent = this.thumb.parent;
		if (parent != null)
		{
			worldPos = parent.InverseTransformPoint(worldPos);
			// Rounded to whole units in parent space. It is written only when it moves by more
			// than 0.001, so an unchanged position is not reassigned.
			worldPos.x = Mathf.Round(worldPos.x);
			worldPos.y = Mathf.Round(worldPos.y);
			worldPos.z = 0f;
			if (Vector3.Distance(this.thumb.localPosition, worldPos) > 0.001f)
			{
				this.thumb.localPosition = worldPos;
			}
		}
		else if (Vector3.Distance(this.thumb.position, worldPos) > 1E-05f)
		{
			this.thumb.position = worldPos;
		}
	}
}
