/*
 * Drives the overhead status widget of one enemy unit: its HP bar, element or boss icon, turn
 * counter, attack-pattern icon and status effects. Assigning TargetUnit is the entry point; it
 * copies the boss flag, element, max HP and HP from the unit, hands the unit to the status-effect
 * widget, and starts a coroutine that keeps the widget under the unit on screen. Afterwards
 * callers push changes through SetHP and SetTrunNumber, and each one runs its own HOTween
 * animation, which is kept in a field so that a newer change can finish it first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using Holoville.HOTween;

public class UIGameMobStatus : MonoBehaviour {
	/// <summary>
	/// Element-to-sprite tables built once in the static constructor; the Element setter indexes
	/// them directly, so an element without an entry throws KeyNotFoundException.
	/// </summary>
	public static Dictionary<CharacterElement, string> elementSpriteDic;
	public static Dictionary<CharacterElement, string> elementBossSpriteDic;

	/// <summary>
	/// Delayed tween that drains middleSprite toward the new HP ratio; SetHP completes it before
	/// starting another.
	/// </summary>
	Tweener hpTweener = null;
	/// <summary>
	/// Turn-number pop tween; it clears itself on completion and is killed in OnDisable.
	/// </summary>
	Tweener tweener = null;

	public float maxHP;
	public float currentHP;

	public UISlider uiSlider;
	public UILabel uiLabel;
	public UISprite middleSprite;
	public UISprite cachedElementSprite;
	public UISprite attackPattern;

	bool boss;

	[SerializeField]
	private CharacterElement element;
	private Vector3 targetOldPosition = Vector3.zero;
	[SerializeField]
	protected Unit targetUnit;
	/// <summary>
	/// Handle of the running UpdatePosition coroutine, so that retargeting can stop the previous
	/// one.
	/// </summary>
	private Coroutine positionRoutine = null;

	[SerializeField]
	private UIUnitGameStatusEffect uiUnitGameStatusEffect;

	public int currentTurnNumber = -1;

	static UIGameMobStatus() {
		if (elementSpriteDic == null) {
			elementSpriteDic = new Dictionary<CharacterElement, string>(5);
			elementSpriteDic[CharacterElement.FIRE] = "single_monster-turn-slot_fire";
			elementSpriteDic[CharacterElement.WATER] = "single_monster-turn-slot_water";
			elementSpriteDic[CharacterElement.TREE] = "single_monster-turn-slot_tree";
			elementSpriteDic[CharacterElement.LIGHT] = "single_monster-turn-slot_light";
			elementSpriteDic[CharacterElement.DARK] = "single_monster-turn-slot_night";
		}

		if (elementBossSpriteDic == null) {
			elementBossSpriteDic = new Dictionary<CharacterElement, string>(5);
			elementBossSpriteDic[CharacterElement.FIRE] = "icon_boss_f";
			elementBossSpriteDic[CharacterElement.WATER] = "icon_boss_w";
			elementBossSpriteDic[CharacterElement.TREE] = "icon_boss_t";
			elementBossSpriteDic[CharacterElement.LIGHT] = "icon_boss_l";
			elementBossSpriteDic[CharacterElement.DARK] = "icon_boss_n";
		}
	}

	public CharacterElement Element {
		get {
			return this.element;
		}
		set {
			this.element = value;
			// The boss flag chooses the table, which is why TargetUnit calls SetBoss before it
			// sets Element.
			var spriteName = boss ? elementBossSpriteDic[element] : elementSpriteDic[this.element];
			// The sprite is only changed and resized when the name actually differs.
			if(spriteName.Equals(cachedElementSprite.spriteName) == false) {
				cachedElementSprite.spriteName = spriteName;
				cachedElementSprite.MakePixelPerfect();
			}
		}
	}

	public Unit TargetUnit {
		get {
			return this.targetUnit;
		} set {
			this.targetUnit = value;
			// Stops the old follow coroutine first, so two loops never move the widget at once.
			if(positionRoutine != null) {
				this.StopCoroutine(positionRoutine);
				positionRoutine = null;
			}
			if(targetUnit != null) {
				// The order matters: the boss flag must be set before Element picks its sprite,
				// and targetUnit must already be assigned, because SetHP does nothing while it is
				// null.
				SetBoss(targetUnit.Mob.IsBoss);
				this.Element = targetUnit.Element;
				maxHP = targetUnit.HPMax;
				SetHP(targetUnit.HP);
				uiUnitGameStatusEffect.Owner = targetUnit;
				positionRoutine = this.StartCoroutine(this.UpdatePosition());
			}
		}
	}

	void Awake() {
		// Starting at 0 means a first SetTrunNumber(0) neither changes the label nor animates it.
		this.currentTurnNumber = 0;
		this.uiLabel.text = "0";
	}

	void OnDisable() {
		if(tweener != null) {
			tweener.Kill();
			tweener = null;
		}
	}
	void OnDestroy() {
		targetUnit = null;
		uiSlider = null;
		uiLabel = null;
	}

	IEnumerator UpdatePosition() {
		while(true) {
			if (this.targetOldPosition != this.targetUnit.transform.position) {
				// Projects a point 0.4 world units below the unit into UI space, once per frame
				// after rendering.
				this.transform.position = GameUtil.worldToUIPoint(this.targetUnit.transform.position + new Vector3(0f, -0.4f, 0f));
				this.targetOldPosition = this.transform.position;
			}
			yield return new WaitForEndOfFrame();
		}
	}
	public void SetTrunNumber(int turnNumber) {
		if(this.currentTurnNumber != turnNumber) {
			this.currentTurnNumber = turnNumber;
			this.uiLabel.text = turnNumber.ToString();

			// Completing the previous pop runs its OnComplete, which resets the scale, before the
			// new pop starts at 2x and eases back to 1x over 0.5s.
			if(tweener != null) {
				tweener.Complete();
			}
			uiLabel.transform.localScale = new Vector3(2f, 2f, 1f);
			tweener = HOTween.To(uiLabel.transform, 0.5f, new TweenParms().Prop("localScale", new Vector3(1f, 1f, 1f)).Ease(EaseType.EaseOutCubic).OnComplete(() => {
				this.uiLabel.transform.localScale = new Vector3(1f, 1f, 1f);
				tweener = null;
			}));
		}
	}

	public void SetHP(int hp) {
		if(targetUnit != null) {
			maxHP = targetUnit.HPMax;
			if(currentHP != hp) {
				// Finishes an unfinished drain so middleSprite snaps to the previous ratio before
				// animating to the new one.
				if(hpTweener != null && hpTweener.isComplete == false) {
					hpTweener.Complete();
				}

				currentHP = hp;
				
				// maxHP is a float, so this is real division; for example, 500 of 2000 HP gives
				// 0.25.
				float value = currentHP / maxHP;
				// A tiny nonzero ratio is raised to 0.002 so that a sliver stays visible; for
				// example, 1 of 1000 HP gives 0.001, which becomes 0.002, while exactly 0 stays
				// empty.
				if(value != 0 && value < 0.002f) {
					value = 0.002f;
				}

				uiSlider.value = value;

				// The slider jumps at once; the middle sprite follows after a 1s delay with the
				// unclamped ratio, which leaves a trailing damage segment.
				hpTweener = HOTween.To(middleSprite, 1f, new TweenParms().Prop("fillAmount", currentHP / maxHP).Delay(1f));
			}
		}
	}

	public void SetBoss(bool value) {
		boss = value;
		// The icon and the label are moved only when the flag is true; passing false only clears
		// the flag.
		if(boss) {
			cachedElementSprite.gameObject.transform.SetLocalPosition(-42, -4);
			uiLabel.gameObject.transform.SetLocalPosition(-13, -20);
		} 
	}

	public void SetAttackPatternSprite(string spriteName) {
		attackPattern.spriteName = spriteName;
	}

	public void AddGameStatusEffect(GameStatusEffectType type) {
		uiUnitGameStatusEffect.AddGameStatusEffect(type);
	}

	public void RemoveGameStatusEffect(GameStatusEffectType type) {
		uiUnitGameStatusEffect.RemoveGameStatusEffect(type);
	}

	public void ClearGameStatusEffect() {
		
	}
}
