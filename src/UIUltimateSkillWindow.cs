/*
 * Shows a sliding window with a unit's ultimate skill: its name, description, level and icon,
 * along with a unit slot. Awake finds the labels and the icon under the Container child.
 * SetUnitData fills them, Show slides the window in and fades it in, Hide fades it out, and
 * isUIView tracks which of the two was called last. The cancel button runs a caller-supplied
 * coroutine.
 */
using UnityEngine;
using System.Collections;
using System;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class UIUltimateSkillWindow : MonoBehaviour {
	private UILabel labelName;
	private UILabel labelDesc;
	private UILabel labelLevel;
	private UISprite iconSprite;

	public Func<IEnumerator> onClickCancel;
	/// <summary>
	/// Looks up the UIRect once, first on this object and then in its children, and caches it.
	/// </summary>
	public UIRect cachedRect {
		get {
			if (mRect == null) {
				mRect = GetComponent<UIRect>();
				if (mRect == null) {
					mRect = GetComponentInChildren<UIRect>();
				}
			}
			return mRect;
		}
	}

	public bool isUIView;
	public UIUnitSlot unitSlot;
	private UIRect mRect;

	Sequence tweenMove;
	
	public string SkillName {
		set {
			labelName.text = value;
		}
	}

	public string SkillDescription {
		set {
			labelDesc.text = value;
		}
	}

	public int SkillLevel {
		set {
			labelLevel.text = string.Format("[00DDFF]Lv[-] {0}", value);
		}
	}

	public string SkillIcon {
		set {
			iconSprite.spriteName = value;
		}
	}

	void Awake() {
		this.isUIView = false;
		var go = gameObject.FindChildGameObject("Container");
		// Child paths must exist under Container; otherwise these fields stay unset and the
		// setters fail.
		labelName = go.FindComponentInChildren<UILabel>("skill_name");
		labelDesc = go.FindComponentInChildren<UILabel>("skill_desc");
		labelLevel = go.FindComponentInChildren<UILabel>("skill_level");
		iconSprite = go.FindComponentInChildren<UISprite>("icon_ulti/icon");

		unitSlot.infoType = UIUnitSlot.InfoType.None;
	}

    public void SetUnitData(Unit unit)
    {
		// Fills the window only for user units that have ultimate skill data; for any other unit
		// the window keeps its previous contents.
		if (unit != null && unit.IsUser && unit.User.MySkillData.UltimateSkillData != null) {
			var data = unit.User.MySkillData.UltimateSkillData;
			this.SkillName = data.SkillName;
            this.SkillDescription = data.SkillDescription;

            this.SkillLevel = data.Level;
        	this.SkillIcon = data.SkillInfo.IconName;

			unitSlot.SetUserCharacter(unit.userCharacter, true);
		}
	}

	public void Show() {
		this.isUIView = true;
		// Starts 700 units to the right and transparent, then slides to x 0 over 0.15s while
		// fading in; y is kept.
		transform.localPosition = new Vector3(700, transform.localPosition.y, 0);
		cachedRect.alpha = 0;

		tweenMove = new Sequence();
		tweenMove.Append(HOTween.To(this.transform, 0.15f, new TweenParms().Prop("localPosition", new Vector3(0, transform.localPosition.y, 0))));
		tweenMove.Insert(0, HOTween.To(cachedRect, 0.15f, new TweenParms().Prop("alpha", 1f)));
		tweenMove.Play();
	}

	public void Hide() {
		this.isUIView = false;
		// If the slide is still running, it jumps to its end and the window is hidden at once;
		// otherwise it fades out over 0.1s.
		if(tweenMove != null && tweenMove.isComplete == false) {
			tweenMove.Complete();
			tweenMove = null;
			cachedRect.alpha = 0;
		} else {
			HOTween.To(cachedRect, 0.1f, new TweenParms().Prop("alpha", 0f));
		}
	}

	public void OnClickCancelButton() {
		if (this.onClickCancel != null) {
			// The delegate creates a new enumerator that runs as a coroutine on this component.
			this.StartCoroutine(this.onClickCancel());
		}
	}
}
