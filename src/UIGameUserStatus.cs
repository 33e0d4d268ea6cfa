/*
 * Positions a player unit's status widget above that unit and shows its active-skill icons. Owner
 * should be set before Start, because Start reads the skill data and starts the per-frame follow
 * loop. The Owner setter also passes the unit to the status-effect widget, and the add and remove
 * calls are forwarded to it.
 */
using UnityEngine;
using System.Collections;

public class UIGameUserStatus : MonoBehaviour
{
	[SerializeField]
	protected Unit owner;
	[SerializeField]
	private UIUnitGameStatusEffect uiUnitGameStatusEffect;

	[SerializeField]
	private UISprite uiSpriteIconActiveSkill;
	[SerializeField]
	private UISprite uiSpriteIconActiveSkill_2;

	private static readonly Vector3 offset = new Vector3(0f, -0.4f, 0f);
	private Vector3 targetOldPosition = Vector3.zero;

	public Unit Owner
	{
		get
		{
			return this.owner;
		}
		set
		{
			this.owner = value;
			this.uiUnitGameStatusEffect.Owner = owner;
		}
	}

	void Start()
	{
		uiSpriteIconActiveSkill.spriteName = owner.User.MySkillData.ActiveSkillData.SkillInfo.IconName;
		uiSpriteIconActiveSkill.MakePixelPerfect();
		// The second icon and its alpha and scale tweens are turned on only when the user has a
		// dual active skill.
		if(owner.User.MyDualActiveSkill != null) {
			uiSpriteIconActiveSkill_2.gameObject.SetActive(true);
			uiSpriteIconActiveSkill_2.spriteName = owner.User.MySkillData.DualActiveSkillData.SkillInfo.IconName;
			uiSpriteIconActiveSkill_2.MakePixelPerfect();
			uiSpriteIconActiveSkill_2.gameObject.GetComponent<TweenAlpha>().enabled = true;
			uiSpriteIconActiveSkill_2.gameObject.GetComponent<TweenScale>().enabled = true;
		} else {
			uiSpriteIconActiveSkill_2.gameObject.SetActive(false);
		}

		StartCoroutine(this.UpdatePosition());
	}

	IEnumerator UpdatePosition()
	{
		while (true)
		{
			// Follows CenterPosition, 0.4 world units lower, each frame after rendering.
			this.transform.position = GameUtil.worldToUIPoint(this.owner.CenterPosition + offset);
			this.targetOldPosition = this.transform.position;

			yield return new WaitForEndOfFrame();
		}
	}

	public void AddGameStatusEffect(GameStatusEffectType type)
	{
		uiUnitGameStatusEffect.AddGameStatusEffect(type);
	}

	public void RemoveGameStatusEffect(GameStatusEffectType type)
	{
		uiUnitGameStatusEffect.RemoveGameStatusEffect(type);
	}

	public void SetActiveUISpriteIconActiveSkill(bool value){
		uiSpriteIconActiveSkill.gameObject.SetActive(value);
		// The second icon can only be visible together with the first and when a dual skill
		// exists; otherwise it is hidden.
		if(value && this.owner.User.MyDualActiveSkill != null) {
			uiSpriteIconActiveSkill_2.gameObject.SetActive(true);
		} else {
			uiSpriteIconActiveSkill_2.gameObject.SetActive(false);
		}
	}
}
