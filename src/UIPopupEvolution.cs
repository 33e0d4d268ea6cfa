/*
 * Runs the evolution animation popup, driven by the Animator on the same object. SetEvolutionUnit
 * shows the previous image, the evolved character's name, description and grade, and up to four
 * material icons. The public methods SetEvolutionTextureChange, SetEvolutionBg and SetCloseAble
 * switch the image, reveal the grade backgrounds that act as the close target, and allow closing.
 * The skip button jumps to "ui_popup_evolution_02", as does the app's evolution-skip setting at
 * start. Closing outside tutorial mode for a non-material character offers to continue to the
 * upgrade screen.
 */
using System;
using System.Collections.Generic;
using ExtensionMethods;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;

// 진화 애니메이션
public class UIPopupEvolution : UIPopupBase
{
	// 멤버 변수 //-------------------------------
	private Transform trans;
	private UITexture 		character_img;
	/// <summary>
	/// Four icon textures, taken from "ui_object_01" to "ui_object_04" in that order.
	/// </summary>
	private List <UITexture> materials;
	private Transform evolution_bg;
	private Animator 		ani;
	private UserCharacter   evolutionUsercharacter;
	/// <summary>
	/// Set only by SetCloseAble; until then, taps on the grade background are ignored.
	/// </summary>
	private bool CLOSE = false;

	protected override void OnAwake()
	{
		
		trans          = transform;
		ani            = this.GetComponent<Animator>();
		character_img = trans.FindChild("character_img").GetComponent<UITexture>();
		
		materials = new List<UITexture>();
		
		for (int i = 0; i < 4; i++)
		{
			// i + 1 gives one-based names, so i = 0 finds "ui_object_01/ui_object_icon".
			UITexture temp  = trans.FindChild(string.Format("ui_object_{0:00}/ui_object_icon", i + 1)).GetComponent<UITexture>();
			materials.Add(temp);
		}
		
		evolution_bg = trans.FindChild("bg");
		
		
		//     skip 버튼 이벤트 리스너.
		UIEventListener.Get (trans.FindChild("btn_skip").gameObject).onClick = OnClickSkipBtn;
		
		UIEventListener.Get (trans.FindChild("ui_box/timeline").gameObject).onClick = OnClickTimeLineBtn;
		trans.FindChild("ui_box/timeline").gameObject.SetActive(false);
		trans.FindChild ("ui_box/ui_text").gameObject.SetActive (false);
		trans.FindChild ("ui_box/ui_icon").gameObject.SetActive (false);
	}
	
	protected override void OnStart()
	{
		
		int startOrder = 0;
		UIPanel panel = GetComponentInParent<UIPanel>();
		if (panel != null)
		{
			startOrder = panel.sortingOrder;
		}
		
		// Includes inactive children. Each effect renderer is moved to the default layer and
		// offset by the panel's order: panel 10 plus renderer 3 gives 13.
		var renderers = trans.FindChild("fx_group").GetComponentsInChildren<Renderer>(true);
		for (int i = 0; i < renderers.Length; i++)
		{
			renderers[i].sortingLayerID = 0;
			renderers[i].sortingOrder += startOrder;
		}
		if(Singleton<AppManager>.Instance.EvolutionSkip)
		{
			ani.Play("ui_popup_evolution_02");
		}
		
	}
	
	public void SetEvolutionUnit(UserCharacter prevUserCharacter, UserCharacter afterUserCharacter, List<UserCharacter> enchantList)
	{
		if (prevUserCharacter != null)
		{
			character_img.mainTexture = ResourceHelper.LoadCharacterImage(prevUserCharacter.resImage);
			character_img.MakePixelPerfect();
		}
		evolutionUsercharacter = afterUserCharacter;
		if (evolutionUsercharacter != null)
		{
			trans.FindChild("ui_box/ui_name").GetComponent<UILabel>().text = evolutionUsercharacter.Name;
			trans.FindChild("ui_box/ui_desc").GetComponent<UILabel>().text = evolutionUsercharacter.Info;
				
			UISprite grade = trans.FindChild("ui_box/ui_grade").GetComponent<UISprite>();
			grade.spriteName = SpriteNameHelper.GetGradeNameBigEX(evolutionUsercharacter.gradeEX);
			grade.MakePixelPerfect();
			// Scaled after MakePixelPerfect, which resets the sprite to its native size.
			grade.transform.localScale = new Vector3(0.6f, 0.6f);
			
		}
		
		if (enchantList != null)
		{
			for (int i = 0; i < materials.Count; i++)
			{
				// Slots beyond the list are hidden: two materials leave slots 3 and 4 off. A null
				// list leaves all four slots unchanged.
				if (enchantList.Count > i)
				{
					materials[i].mainTexture = ResourceHelper.LoadCharacterIcon(enchantList[i].resIcon);
				}
				else
				{
					materials[i].transform.parent.gameObject.SetActive(false);
				}
			}
		}
	
	}

	public void SetEvolutionTextureChange()
	{
		if(evolutionUsercharacter != null)
		{
			character_img.mainTexture = ResourceHelper.LoadCharacterImage(evolutionUsercharacter.resImage);
			character_img.MakePixelPerfect();
		}
	}

	public void SetEvolutionBg()
	{
		if(evolutionUsercharacter != null)
		{
			// Children are chosen by the lowercased enum names of gradeEX and grade. The grade
			// background then becomes the tap target for closing.
			GameObject bg = evolution_bg.FindChild(string.Format("text_img_{0}", evolutionUsercharacter.gradeEX.ToString().ToLower())).gameObject;
			bg.SetActive(true);
			
			bg = evolution_bg.FindChild(string.Format("bg_{0}", evolutionUsercharacter.grade.ToString().ToLower())).gameObject;
			bg.SetActive(true);
			UIEventListener.Get(bg).onClick = OnClickClosePopup;
			
			character_img.mainTexture = ResourceHelper.LoadCharacterImage(evolutionUsercharacter.resImage);
			character_img.MakePixelPerfect();
			for (int i = 0; i < materials.Count; i++)
			{
				materials[i].transform.parent.gameObject.SetActive(false);
			}
		}
	}
	
	private void OnClickSkipBtn (GameObject go)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		
		// skill 버튼 애니매이션 처리.
		ani.Play ("ui_popup_evolution_02");
		
		
	}
	
	private void OnClickTimeLineBtn (GameObject go)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
	}
	
	private void LinePopupConfirm()
	{
		UIPopupBase popup = UIPopupBase.Push(UIPopupPrefab.Ok);
		popup.PopupTextKey = "text_timeline_registered";
		// The Ok popup pops itself on any message.
		popup.onPopupMessage = delegate(UIPopupBase popupBase) {
			UIPopupBase.Pop (popupBase);
		};
	}
	
	public void SetCloseAble()
	{
		CLOSE = true;
	}
	
	private void OnClickClosePopup (GameObject go)
	{
		if (CLOSE)
		{
			Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
			Singleton<AppManager>.Instance.NoticeAchievementComplete();
			
			
			// Tutorial mode or material characters just close. Otherwise a yes/no popup asks: yes
			// loads the upgrade layer with the evolved character and closes this popup with
			// Cancel, no closes it with Ok, and either way the question popup is popped.
			if (Singleton<DataManager>.Instance.IsTutorialMode == false && evolutionUsercharacter.char_type != CharacterType.Material)
			{
				UIPopupBase popup = UIPopupBase.Push("ui_popup_common_OkCancel");
				popup.PopupTextKey = "text_unit_evolution_next_step";
				UILocaleText uiLabelOk = popup.transform.FindChild("btn_ok/Label").GetComponent<UILocaleText>();
				uiLabelOk.findKey = "btn_yes";
				uiLabelOk.ApplyLableValue();
				
				UILocaleText uiLabelCancel = popup.transform.FindChild("btn_cancel/Label").GetComponent<UILocaleText>();
				uiLabelCancel.findKey = "btn_no";
				uiLabelCancel.ApplyLableValue();
				
				popup.onPopupMessage = delegate(UIPopupBase popupBase) {
					if (popupBase.popupParam.msg == UIPopupMsg.Ok)
					{
						UIUpgradeUnit upgrade = (UIUpgradeUnit)UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Unit_Upgrade);
						upgrade.SetUpgradeUnit(evolutionUsercharacter, null);

						OnPopupCancel();
					}
					else if (popupBase.popupParam.msg == UIPopupMsg.Cancel)
					{
						OnPopupOk();
					}
					
					UIPopupBase.Pop (popupBase);
				};
			}
			else
			{
				OnPopupOk();
			}
		}
	}
}
