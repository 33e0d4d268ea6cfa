/*
 * Shows the result of a character mutation. SetMutationUnit fills in the pre-mutation image, the
 * new character's name, description and grade, and up to four material icons.
 * SetMutationTextureChange swaps in the new image. SetMutationBg reveals the grade-specific
 * background, hides the materials and wires the background tap. Taps on that background close the
 * popup only after SetCloseAble has set the CLOSE flag. Both the skip button and an EvolutionSkip
 * start jump the Animator to the same clip.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIPopupMutation : UIPopupBase {
	Transform trans;

	UITexture character_img;
	List<UITexture> materials;
	Transform mutation_bg;

	Animator ani;

	UserCharacter mutationUsercharacter;

	/// <summary>
	/// Set only by SetCloseAble; until then OnClickClosePopup ignores taps.
	/// </summary>
	bool CLOSE = false;

	protected override void OnAwake() {
		trans = transform;

		ani = trans.GetComponent<Animator>();

		character_img = trans.FindChild("character_img").GetComponent<UITexture>();
		materials = new List<UITexture>();
		// The "00" format builds the names ui_object_01 to ui_object_04, so i=0 finds
		// "ui_object_01/ui_object_icon"; the list always holds four icons in slot order.
		for(int i=0; i<4; i++) {
			UITexture material = trans.FindChild(string.Format("ui_object_{0:00}/ui_object_icon", i+1)).GetComponent<UITexture>();
			materials.Add(material);
		}
		mutation_bg = trans.FindChild("bg");

		UIEventListener.Get(trans.FindChild("btn_skip").gameObject).onClick = OnClickSkipBtn;
		UIEventListener.Get(trans.FindChild("ui_box/timeline").gameObject).onClick = OnClickTimeLineBtn;

		// These ui_box children start hidden, and nothing in this class shows them again.
		trans.FindChild("ui_box/timeline").gameObject.SetActive(false);
		trans.FindChild("ui_box/ui_text").gameObject.SetActive(false);
		trans.FindChild("ui_box/ui_icon").gameObject.SetActive(false);
	}

	protected override void OnStart() {
		int panelSortingOrder = 0;
		UIPanel parent = trans.GetComponentInParent<UIPanel>();
		if(parent != null) panelSortingOrder = parent.sortingOrder;

		// Passing true includes inactive renderers, so effects enabled later are shifted too. Each
		// renderer goes to the default sorting layer and is offset by the parent panel's order: a
		// panel at 10 and a renderer at 3 gives 13.
		Renderer[] renderers = trans.FindChild("fx_group").GetComponentsInChildren<Renderer>(true);
		for(int i=0; i<renderers.Length; i++) {
			renderers[i].sortingLayerID = 0;
			renderers[i].sortingOrder += panelSortingOrder;
		}

		//입력 완료된 경우 팝업 등장 연출 생략
		if(Singleton<AppManager>.Instance.EvolutionSkip) {
			// Same clip the skip button plays.
			ani.Play("ui_popup_mutation_02");
		}
	}

	/// <summary>
	/// Any argument may be null, and a null one leaves its part of the popup untouched. With two
	/// enchant entries, slots 0 and 1 get icons and slots 2 and 3 have their ui_object parent
	/// hidden. Entries past the fourth are ignored.
	/// </summary>
	public void SetMutationUnit(UserCharacter prevUserCharacter, UserCharacter afterUserCharacter, List<UserCharacter> enchantList) {
		if(prevUserCharacter != null) {
			character_img.mainTexture = ResourceHelper.LoadCharacterImage(prevUserCharacter.resImage);
			character_img.MakePixelPerfect();
		}

		// Kept for the later texture swap, the background reveal and the upgrade hand-off in
		// SetCloseAble.
		mutationUsercharacter = afterUserCharacter;

		if(mutationUsercharacter != null) {
			trans.FindChild("ui_box/ui_name").GetComponent<UILabel>().text = mutationUsercharacter.Name;
			trans.FindChild("ui_box/ui_desc").GetComponent<UILabel>().text = mutationUsercharacter.Info;

			UISprite grade = trans.FindChild("ui_box/ui_grade").GetComponent<UISprite>();
			grade.spriteName = SpriteNameHelper.GetGradeNameBigEX(mutationUsercharacter.gradeEX);
			grade.MakePixelPerfect();
			// Scaling after MakePixelPerfect shows the grade sprite at 60% of its native size.
			grade.transform.localScale = new Vector3(0.6f, 0.6f);
		}

		if(enchantList != null) {
			for(int i=0; i<materials.Count; i++) {
				if(enchantList.Count > i) {
					materials[i].mainTexture = ResourceHelper.LoadCharacterIcon(enchantList[i].resIcon);
				} else {
					materials[i].transform.parent.gameObject.SetActive(false);
				}
			}
		}
	}

	public void SetMutationTextureChange() {
		if(mutationUsercharacter != null) {
			character_img.mainTexture = ResourceHelper.LoadCharacterImage(mutationUsercharacter.resImage);
			character_img.MakePixelPerfect();
		}
	}

	public void SetMutationBg() {
		if(mutationUsercharacter != null) {
            GameObject go = null; 

            // Child names come from the lowercased enum names, so the bg prefab needs a matching
            // text_img_ and bg_ child for every grade value that can occur.
            go = mutation_bg.FindChild(string.Format("text_img_{0}", mutationUsercharacter.gradeEX.ToString().ToLower())).gameObject;
            go.SetActive(true);
            
            go = mutation_bg.FindChild(string.Format("bg_{0}", mutationUsercharacter.grade.ToString().ToLower())).gameObject;
			go.SetActive(true);
			// Only the revealed grade background gets the close handler, so the popup closes only
			// after this method and SetCloseAble have both run.
			UIEventListener.Get(go).onClick = OnClickClosePopup;

			character_img.mainTexture = ResourceHelper.LoadCharacterImage(mutationUsercharacter.resImage);
			character_img.MakePixelPerfect();
            
			for(int i=0; i<materials.Count; i++) {
				materials[i].transform.parent.gameObject.SetActive(false);
			}
		}
	}

	//스킵버튼
	void OnClickSkipBtn(GameObject go) {
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

		ani.Play("ui_popup_mutation_02");
	}

	//타임라인 등록
	void OnClickTimeLineBtn(GameObject go) {
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
	}

	void LinePopupConfirm() {
		UIPopupBase popup = UIPopupBase.Push(UIPopupPrefab.Ok);
		popup.PopupTextKey = "text_timeline_registered";
		
		popup.onPopupMessage = ((popupBase) => {
			UIPopupBase.Pop(popupBase);
		});
	}

	/// <summary>
	/// CLOSE is set first, so closing works even when no prompt is shown. The next-step prompt
	/// appears only outside tutorial mode and when the result is not a Material character.
	/// </summary>
	public void SetCloseAble() {
		CLOSE = true;
		if (!Singleton<DataManager>.Instance.IsTutorialMode && mutationUsercharacter.char_type != CharacterType.Material)
		{
			UIPopupBase popup = UIPopupBase.Push("ui_popup_common_OkCancel");
			popup.PopupTextKey = "text_unit_evolution_next_step";

			{
				// Relabels the shared OkCancel popup's buttons with the yes/no locale keys and
				// reapplies the text.
				UILocaleText	locale = popup.transform.FindChild("btn_ok/Label").GetComponent<UILocaleText>();
				locale.findKey = "btn_yes";
				locale.ApplyLableValue();
				locale = popup.transform.FindChild("btn_cancel/Label").GetComponent<UILocaleText>();
				locale.findKey = "btn_no";
				locale.ApplyLableValue();
			}

			popup.onPopupMessage = ((popupBase) => {
				// On Ok, opens the unit upgrade layer with the mutated character and closes this
				// popup through OnPopupCancel. On either answer the question popup is popped.
				if(popupBase.popupParam.msg == UIPopupMsg.Ok) {
					UIUpgradeUnit popupUpgradeUnit = UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Unit_Upgrade) as UIUpgradeUnit;
					popupUpgradeUnit.SetUpgradeUnit(mutationUsercharacter);
					OnPopupCancel();
				}
				UIPopupBase.Pop(popupBase);
			});
		}
	}

	void OnClickClosePopup(GameObject go) {
		if(CLOSE) {
			Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
			OnPopupOk();
		}
	}
}
