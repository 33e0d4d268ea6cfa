/*
 * Drives one slot of the party status panel: the unit icon, skill element icons, an optional cube
 * icon, the SP gauge with its ultimate effect, a glow frame, and name and count labels. Setting
 * Owner fills the icons from the unit's data. Touch input is split by timing. OnPress starts a
 * coroutine that counts held time, and after 0.4 s it fires onPressItem with true. OnClick fires
 * onClickItem only if the press was shorter. Both delegates return coroutines, which are run on
 * this behaviour.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;

public class UIUserStatus : MonoBehaviour
{
	public int index = 0;
	
	public UITexture unit_icon;
	public UISprite grade_icon;
	public UISprite element_icon;
	public UISprite element_icon_2;		// 듀얼 액티브 스킬일 경우.

	public UISprite slotBg;

	public GameObject frameGlow;
	public GameObject frameGlowFX;
	public GameObject ultimate;
	public GameObject ultimateFX;
	public GameObject nameWindow;
	
	public UILabel labelName;
	public UILabel lableCount;

	public GameObject cube;

	public delegate IEnumerator OnClickItem(UIUserStatus uiUserStatus);
	public delegate IEnumerator OnPressItem(UIUserStatus uiUserStatus, bool isPressed);
	
	[SerializeField]
	private Unit owner;
	public Unit Owner {
		get {
			return owner;
		}
		// The value's User, skill data and userCharacter must be non-null. The second element icon
		// is shown, with its alpha and scale tweens enabled, only when the user has a dual active
		// skill. The cube icon gets an empty sprite when no cube skill is set.
		set {
			owner = value;

			unit_icon.mainTexture = ResourceHelper.LoadCharacterIcon( owner.resourceData.resIcon );

			element_icon.spriteName = owner.User.MySkillData.ActiveSkillData.SkillInfo.IconName;
			element_icon.MakePixelPerfect();

			if (owner.User.MyDualActiveSkill != null) {
				element_icon_2.gameObject.SetActive(true);
				element_icon_2.spriteName = owner.User.MySkillData.DualActiveSkillData.SkillInfo.IconName;
				element_icon_2.MakePixelPerfect();

				element_icon_2.gameObject.GetComponent<TweenAlpha>().enabled = true;
				element_icon_2.gameObject.GetComponent<TweenScale>().enabled = true;
			}
			else {
				element_icon_2.gameObject.SetActive(false);
			}

			// Cube
			if (owner.userCharacter.IsCubeAttachable) {
				cube.SetActive(true);

				UISprite cubeSprite = cube.FindComponentInChildren<UISprite>("cube_icon");

				if (owner.userCharacter.CubeSkillData != null) {
					cubeSprite.spriteName = SpriteNameHelper.GetCubeIconName(owner.userCharacter.CubeSkillData.CubeElement);
				}
				else {
					cubeSprite.spriteName = string.Empty;
				}
			}
		}
	}

	public UIProgressBar ui_sp_1st_progress_bar;
	public UIProgressBar ui_sp_2nd_progress_bar;
	
	[SerializeField]
	private int _unit_sp_value = 0;

	public OnClickItem onClickItem = null;
	public OnPressItem onPressItem = null;

	void Awake() {

		SetSpValue(_unit_sp_value);
	}

	/// <summary>
	/// These fields are shared by OnPress, CheckPressTime and OnClick to tell a tap from a hold.
	/// </summary>
	bool pressed = false;
	float pressedTime = 0f;
	Tweener tweener_sp;

	void OnClick() {

		if (onClickItem == null) return;

		// This 0.4 s threshold matches the one in CheckPressTime, so a press is handled either as
		// a click or as a long press.
		if (pressedTime < 0.4f) {

			StartCoroutine(onClickItem(this));
		}
	}

	void OnPress(bool isPressed) {

		pressed = isPressed;

		if (isPressed == true) {
			pressedTime = 0f;
			StartCoroutine(CheckPressTime());
		}
		else {
			// A release always sends onPressItem with false, so that delegate must be set before
			// any press ends.
			StartCoroutine(onPressItem(this, false));
			StopCoroutine(CheckPressTime());
		}

	}

	/// <summary>
	/// Adds Time.deltaTime once per frame while the press is held. It exits quietly on release, or
	/// fires the long press once when 0.4 s is reached.
	/// </summary>
	IEnumerator CheckPressTime() {

		while(true)
		{
			if (pressed == true) {
				if (pressedTime >= 0.4f) {
					StartCoroutine(onPressItem(this, true));
					yield break;
				}

				pressedTime += Time.deltaTime;
				yield return null;
			}
			else {
				yield break;
			}
		}
	}
	
	/// <summary>
	/// SP maps to the bar as value / 100, so 50 gives 0.5. At 100 or more the ultimate effect is
	/// shown. Zero sets the bar instantly, and any other value tweens over 0.5 s after the previous
	/// tween has been completed.
	/// </summary>
	public void SetSpValue(int sp_value, bool isAnimation = true) {
		_unit_sp_value = sp_value;

		if (tweener_sp != null && !tweener_sp.isComplete) {
			tweener_sp.Complete();
		}

		if (_unit_sp_value >= 100) {
			SetActiveUltimate(true);
		}
		else {
			SetActiveUltimate(false);
		}

		float value = (float)sp_value / 100;

		if (_unit_sp_value == 0) {
			ui_sp_1st_progress_bar.value = 0;
		}
		else {
			tweener_sp = HOTween.To(ui_sp_1st_progress_bar, 0.5f, new TweenParms().Prop("value", value));
		}
	}
	
	public void SetActiveFlameGlow(bool value) {
		frameGlow.SetActive(value);
		frameGlowFX.SetActive(value);
	
		// Turning the glow on picks a slot background by the owner's element, so Owner must
		// already be set. Turning it off restores the default background.
		if( value == true ) {
			string slotBgName = SpriteNameHelper.GetSlotBgName( Owner.Element );
			slotBg.spriteName = slotBgName; 
		}
		else {
			slotBg.spriteName = "slot_bg"; 
		}
	}
	
	public void SetActiveUltimate(bool value) {
		ultimate.SetActive(value);
		ultimateFX.SetActive(value);
	}
	
	public void SetActiveNameWindow(bool value) {
		
		nameWindow.SetActive(value);
	}
	
	public void SetName(string name) {
		if( string.IsNullOrEmpty(name) == true ) {
			labelName.gameObject.SetActive(false);
		}
		else {
			labelName.gameObject.SetActive(true);
			labelName.text = name;
		}
	}
	
	public void SetActiveLabelCount(bool value) {
		lableCount.gameObject.SetActive(value);
	}
	
	public void SetLabelCountValue(int value) {
		
		lableCount.text = value.ToString();
	}
}
