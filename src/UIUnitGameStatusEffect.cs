/*
 * Shows one status icon for a unit at a time and cycles through every icon entry whose count is
 * above zero, fading each one in and out. AddGameStatusEffect and RemoveGameStatusEffect raise and
 * lower the counts on shared entries. Adding starts playback if nothing is running. Each finished
 * sequence calls PlayAnimation again, which picks the next entry by order and wraps back to the
 * lowest one. Setting Owner clears every count and replays the unit's buff list. The isPlay flag
 * stops a second sequence from starting while one runs, and Reset clears it and kills the running
 * tween.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class UIUnitGameStatusEffect : MonoBehaviour {
	
	// Members
	public UISprite sprite;
	public UISprite spriteBG;

	[SerializeField]
	public UnitStatusIconInfo currentAnimationIconInfo;

	/// <summary>
	/// The list is built lazily, the first time the property is read while the field is null. Its
	/// order values drive the cycling. Silence and Chicken share one entry, so both add to one
	/// count. Wound and Poison are separate entries that use the same sprite. Effect types with no
	/// entry are ignored by Add and Remove.
	/// </summary>
	public List<UnitStatusIconInfo> unitStateIconInfoList;
	public List<UnitStatusIconInfo> UnitStateIconInfoList {
		get {
			if (unitStateIconInfoList == null) {
				unitStateIconInfoList = new List<UnitStatusIconInfo>();
				unitStateIconInfoList.Add(new UnitStatusIconInfo { type = new GameStatusEffectType[] {GameStatusEffectType.Wound},      spriteName = "icon_secondary_3", order = 1 });
				unitStateIconInfoList.Add(new UnitStatusIconInfo { type = new GameStatusEffectType[] {GameStatusEffectType.Silence,GameStatusEffectType.Chicken}, spriteName = "icon_secondary_5", order = 2 });
				unitStateIconInfoList.Add(new UnitStatusIconInfo { type = new GameStatusEffectType[] {GameStatusEffectType.AttackUp}, spriteName = "icon_secondary_6", order = 3 });
				unitStateIconInfoList.Add(new UnitStatusIconInfo { type = new GameStatusEffectType[] {GameStatusEffectType.AttackDown},   spriteName = "icon_secondary_7", order = 4 });
				unitStateIconInfoList.Add(new UnitStatusIconInfo { type = new GameStatusEffectType[] {GameStatusEffectType.MoveUp},   spriteName = "icon_secondary_8", order = 5 });
				unitStateIconInfoList.Add(new UnitStatusIconInfo { type = new GameStatusEffectType[] {GameStatusEffectType.MoveDown}, spriteName = "icon_secondary_9", order = 6 });
				unitStateIconInfoList.Add(new UnitStatusIconInfo { type = new GameStatusEffectType[] {GameStatusEffectType.Poison},  spriteName = "icon_secondary_3", order = 7 });
				unitStateIconInfoList.Add(new UnitStatusIconInfo { type = new GameStatusEffectType[] {GameStatusEffectType.Barrier},  spriteName = "icon_barrier", order = 8 });
			}
			return unitStateIconInfoList;
		}
	}
	
	public Sequence tweener = null;
	public bool isPlay = false;
	
	private Unit owner = null;
	/// <summary>
	/// Reset runs before the buffs are replayed so that counts from an earlier owner or an earlier
	/// assignment are not doubled. The value must be non-null, because owner.buffList is read right
	/// away.
	/// </summary>
	public Unit Owner {
		set {
			owner = value;
			Reset();
			for (int i = 0; i < owner.buffList.Count; i++) {
				AddGameStatusEffect(owner.buffList[i].Type);
			}
		}
	}
	
	/// <summary>
	/// The count field holds how many active effects map to this entry, and the icon is shown only
	/// while it is above zero. The order field is the sort key, and lower values are shown first.
	/// </summary>
	public class UnitStatusIconInfo {
		public GameStatusEffectType[] type;
		public int count;
		public string spriteName;
		public int order;
	}
	
	// Methods
	void Awake() {
		sprite.spriteName = string.Empty;
	}
	
	public void OnEnable() {
		sprite.spriteName = string.Empty;
	}
	
	public void OnDisable() {
		Reset ();
	}
	
	/// <summary>
	/// Counts are cleared on the shared entry objects themselves. The tween is killed only while it
	/// is still running.
	/// </summary>
	public void Reset() {
		isPlay = false;
		currentAnimationIconInfo = null;

		for(int i = 0; i < UnitStateIconInfoList.Count; i++) {
			UnitStateIconInfoList[i].count = 0;
		}
		
		if(tweener != null && !tweener.isComplete) {
			tweener.Kill();
			tweener = null;
		}
		
		sprite.spriteName = string.Empty;
	}
	
	/// <summary>
	/// The first entry whose type array contains the type is chosen. Adding the same type twice
	/// raises the count twice. PlayAnimation returns at once if a sequence is already playing, so
	/// the new icon shows up only when that sequence ends and picks again.
	/// </summary>
	public void AddGameStatusEffect(GameStatusEffectType type) {
		UnitStatusIconInfo info = UnitStateIconInfoList.Find(x=> {
			for (int itr = 0; itr < x.type.Length; itr++) {
				if (x.type[itr] == type) {
					return true;
				}
			}

			return false;
		});

		if (info != null) {
			info.count++;
			PlayAnimation();
		}
	}

	/// <summary>
	/// The count is lowered but never goes below zero. The icon already on screen keeps playing,
	/// and an entry with a zero count is skipped at the next pick.
	/// </summary>
	public void RemoveGameStatusEffect(GameStatusEffectType type) {
		UnitStatusIconInfo info = UnitStateIconInfoList.Find(x=> {
			for (int itr = 0; itr < x.type.Length; itr++) {
				if (x.type[itr] == type) {
					return true;
				}
			}
			
			return false;
		});

		if (info != null) {
			info.count = Mathf.Max(0, info.count -= 1);
		}
	}
	
	/// <summary>
	/// Nothing starts while isPlay is set or while the object is inactive in the hierarchy. In that
	/// case the cycle stays stopped until something calls this method again.
	/// </summary>
	public void PlayAnimation() {
		if (isPlay == false && this.gameObject.activeInHierarchy) {
	
			// On a fresh start it takes the first entry in list order that has a positive count,
			// and the built-in list is already in ascending order.
			if (currentAnimationIconInfo == null) {

				List<UnitStatusIconInfo> test = UnitStateIconInfoList.FindAll(i => i.count > 0);

				if (test != null && test.Count > 0) {

					UnitStatusIconInfo info = test[0];
					
					currentAnimationIconInfo = info;
					
					sprite.gameObject.SetActive(true);
					if(spriteBG != null) {
						spriteBG.gameObject.SetActive(true);
					}
					
					sprite.spriteName = currentAnimationIconInfo.spriteName;
					isPlay = true;
					// The sequence runs for 1.5 s in total: alpha is set to 0, then a 0.1 s wait,
					// a 0.3 s fade in, a 0.7 s hold, a 0.3 s fade out and a 0.1 s wait. The end
					// callback then clears isPlay and calls PlayAnimation to pick the next icon.
					tweener = new Sequence();
					 
					TweenDelegate.TweenCallback tweenCallBack = () => {
						isPlay = true;
						sprite.alpha = 0.0f;
					};
					
					tweener.AppendCallback(tweenCallBack);
					tweener.AppendInterval(0.1f);
					tweener.Append(HOTween.To(sprite, 0.3f, new TweenParms().Prop("alpha", 1.0f)));
					tweener.AppendInterval(0.7f);
					tweener.Append(HOTween.To(sprite, 0.3f, new TweenParms().Prop("alpha", 0.0f)));
					tweener.AppendInterval(0.1f);
					
					TweenDelegate.TweenCallback endCallBack = () => {
						isPlay = false;
						this.PlayAnimation();
					};
					
					tweener.AppendCallback(endCallBack);
					tweener.Play();
				}
				else {
					
					// With no active entries, the sprite and its background are hidden.
					currentAnimationIconInfo = null;
					
					sprite.spriteName = string.Empty;
					sprite.gameObject.SetActive(false);
					if(spriteBG != null) {
						spriteBG.gameObject.SetActive(false);
					}
				}
			}
			else {
				// The inner loop does not depend on itr, so an entry matches when its count is
				// positive and its order is past the current one. An entry with an empty type
				// array never matches. Example: the current order is 3 and orders 1 and 5 have
				// counts, so 5 is picked. From 5 nothing is higher, so the fallback below picks
				// from orders 1 and 5, and after sorting it takes 1.
				List<UnitStatusIconInfo> test = UnitStateIconInfoList.FindAll(x=> {
					for (int itr = 0; itr < x.type.Length; itr++) {
						if (x.count > 0 && x.order > currentAnimationIconInfo.order) {
							return true;
						}
					}
					
					return false;
				});

				if (test == null || test.Count == 0) {
					test = UnitStateIconInfoList.FindAll(x=> {
						for (int itr = 0; itr < x.type.Length; itr++) {
							if (x.count > 0 && x.order <= currentAnimationIconInfo.order) {
								return true;
							}
						}
						
						return false;
					});
				}

				if (test != null && test.Count > 0) {
				
					// Sorting by order makes the lowest qualifying order the next icon. If only
					// the current entry is still active, it is shown again.
					test.Sort((a, b)=> {
						return a.order.CompareTo(b.order);
					});
					
					UnitStatusIconInfo info = test[0];
					
					currentAnimationIconInfo = info;
					
					sprite.gameObject.SetActive(true);
					if(spriteBG != null) {
						spriteBG.gameObject.SetActive(true);
					}
					
					sprite.spriteName = currentAnimationIconInfo.spriteName;
					isPlay = true;
					tweener = new Sequence();
					
					TweenDelegate.TweenCallback tweenCallBack = () => {
						isPlay = true;
						sprite.alpha = 0.0f;
					};
					
					tweener.AppendCallback(tweenCallBack);
					tweener.AppendInterval(0.1f);
					tweener.Append(HOTween.To(sprite, 0.3f, new TweenParms().Prop("alpha", 1.0f)));
					tweener.AppendInterval(0.7f);
					tweener.Append(HOTween.To(sprite, 0.3f, new TweenParms().Prop("alpha", 0.0f)));
					tweener.AppendInterval(0.1f);
					
					TweenDelegate.TweenCallback endCallBack = () => {
						isPlay = false;
						this.PlayAnimation();
					};
					
					tweener.AppendCallback(endCallBack);
					tweener.Play();
				}
				else {
					
					// Clearing currentAnimationIconInfo means the next AddGameStatusEffect begins
					// again from the first-pick branch.
					currentAnimationIconInfo = null;
					
					sprite.spriteName = string.Empty;
					sprite.gameObject.SetActive(false);
					if(spriteBG != null) {
						spriteBG.gameObject.SetActive(false);
					}
				}
			}
		}
	}
}
