/*
 * Shows the stage rank sprite and a count beside it. SetStageInfo records changes, UpdateUI
 * applies the text and sprite and flags which animations are due, and Play then runs those
 * entrance animations. Because of this, UpdateUI must run before Play for a change to animate.
 * Both sequences are built once in Awake and replayed with Restart.
 */
using UnityEngine;
using Holoville.HOTween;

public class UIRankCount : MonoBehaviour
{
	[SerializeField]
	private UISprite spriteRank;
	[SerializeField]
	private TweenAlpha spriteRankTween;
	[SerializeField]
	private TweenAlpha redTween;
	[SerializeField]
	private UILabel labelRankCount;
	[SerializeField]
	private UIWidget labelContainer;
	private bool isDirtyRank;
	private bool isDirtyCount;
	private bool isDirtyRankAnimation;
	private bool isDirtyCountAnimation;

	[SerializeField]
	private int rankCount;
	[SerializeField]
	private StageRank stageRank;

	Sequence tweenCount;
	Sequence tweenRank;

	void Awake () {
		// Starts at S, so a first SetStageInfo with S does not mark the rank dirty.
		stageRank = StageRank.S;

		tweenCount = new Sequence();
		// Count entrance: the container scales to 1x and fades in over 0.3s; Play sets the 2x,
		// transparent start state.
		tweenCount.Insert(0f, HOTween.To(labelContainer.gameObject.transform, 0.3f, new TweenParms().Prop("localScale", new Vector3(1f, 1f, 1f)).Ease(EaseType.EaseInCubic)));
		tweenCount.Insert(0f, HOTween.To(labelContainer, 0.3f, new TweenParms().Prop("alpha", 1f).Ease(EaseType.EaseInCubic)));
		tweenCount.autoKillOnComplete = false;

		tweenRank = new Sequence();
		// Rank entrance: the sprite scales to 0.9x and fades in over 0.3s, starting from 1.5x and
		// transparent.
		tweenRank.Insert(0f, HOTween.To(spriteRank.gameObject.transform, 0.3f, new TweenParms().Prop("localScale", new Vector3(0.9f, 0.9f, 1f)).Ease(EaseType.EaseInCubic)));
		tweenRank.Insert(0f, HOTween.To(spriteRank, 0.3f, new TweenParms().Prop("alpha", 1f).Ease(EaseType.EaseInCubic)));
		tweenRank.autoKillOnComplete = false;
	}

	void OnDestroy() {
		tweenCount.Kill();
		tweenRank.Kill();
	}
	
	public void SetStageInfo(StageRank rank, int count)
	{
		if (stageRank != rank)
		{
			stageRank = rank;
			isDirtyRank = true;
		}

		if (rankCount != count)
		{
			rankCount = count;
			isDirtyCount = true;
		}
	}

	public void UpdateUI()
	{
		if (isDirtyCount)
		{
			isDirtyCount = false;
			isDirtyCountAnimation = true;
			labelRankCount.text = rankCount.ToString();

			// The blink is used only when the count is 5 or less and the rank comes after S in
			// StageRank.
			if(rankCount <= 5 && stageRank > StageRank.S) {
				// 0.1s per count, limited to 0.2 to 0.5s; for example, 5 gives 0.5s, 3 gives 0.3s,
				// and 1 or 0 gives 0.2s.
				float duration = Mathf.Clamp(0.1f * rankCount, 0.2f, 0.5f);
				spriteRankTween.enabled = true;
				spriteRankTween.duration = duration;
				spriteRankTween.to = duration;
				
				if(rankCount == 5) {
					redTween.enabled = true;
				}
			} else {
				spriteRankTween.enabled = false;
			}
		}

		if (isDirtyRank)
		{
			isDirtyRank = false;
			isDirtyRankAnimation = true;
			spriteRank.spriteName = SpriteNameHelper.GetStageRankNameSmall(stageRank);
			spriteRank.MakePixelPerfect();
		}
	}

	public void Play()
	{
		if (isDirtyCountAnimation)
		{
			isDirtyCountAnimation = false;
			labelContainer.gameObject.transform.localScale = new Vector3(2f, 2f, 1f);
			labelContainer.alpha = 0f;
			tweenCount.Restart();
		}

		if (isDirtyRankAnimation)
		{
			isDirtyRankAnimation = false;
			spriteRank.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
			spriteRank.alpha = 0f;
			tweenRank.Restart();
		}
	}
}
