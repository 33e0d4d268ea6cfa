/*
 * Presents gacha results one card at a time behind a white flash that fades out, then replaces
 * itself with a list popup of all pulled units. SetGachaList stores the results and VIP points and
 * shows the first card. Each OnClick scales in the next card from zero and counts it in
 * gachaCount. Once every card is counted, OnClick falls through to BtnSkipClick, which builds the
 * slot list, fills the VIP point panel and confirms this popup.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

public class UIPopupGachaIllust : UIPopupBase
{
	private UILabel ui_unit_name;
	private UILabel ui_unit_desc;
	private UISprite ui_unit_grade;
	private UIWidgetAlpha White_dot;

	private UITexture ui_illust;
	
	private UIPopupBase gachalistPopup;
	
	private Transform ui_bg;

	private List<UserCharacter> gachaList;
	
	private UserCharacter showUnit;
	
	private int gachaCount;

	private BoxCollider2D timeline;

	private int vip_point_gacha;
	private int vip_point_retake;

	protected override void OnAwake()
	{
		var trans = transform;
		
		ui_unit_name = trans.FindChild("ui_box/ui_name").GetComponent<UILabel>();
		ui_unit_desc = trans.FindChild("ui_box/ui_desc").GetComponent<UILabel>();
		ui_unit_grade = trans.FindChild("ui_box/ui_grade").GetComponent<UISprite>();
		White_dot = trans.FindChild("white_dot").GetComponent<UIWidgetAlpha>();
		// The white layer starts fully opaque, so the first card appears out of a white screen.
		White_dot.alpha = 1;
		ui_illust = trans.FindChild("ui_illust").GetComponent<UITexture>();
		ui_bg = trans.FindChild ("ui_bg");

		timeline = trans.FindChild ("ui_box/timeline").GetComponent <BoxCollider2D> ();

		FGEventListener.Get (trans.FindChild("btn_skip").gameObject).onClick = BtnSkipClick;
		FGEventListener.Get (timeline.gameObject).onClick = OnClickTimeLineBtn;

		timeline.gameObject.SetActive(false);
		trans.FindChild("ui_box/ui_text").gameObject.SetActive(false);
		trans.FindChild("ui_box/ui_icon").gameObject.SetActive(false);
	}

	protected override void OnStart()
	{
		var sequence = new Sequence();
		sequence.AppendInterval(0.2f);
		sequence.AppendCallback (() => {
			Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_GACHAR_RESULT);
		});
		sequence.Play();
		StartCoroutine(WhiteOut());
	}
	/// <summary>
	/// Each pass waits 0.01 s, takes 0.02 off the alpha and starts a fresh pass until alpha reaches
	/// 0. A fade from 1 therefore takes about 50 passes, each lasting at least one frame.
	/// </summary>
	IEnumerator WhiteOut(){
		yield return new WaitForSeconds (0.01f);
		White_dot.alpha -= 0.02f;
		if (White_dot.alpha > 0)
			StartCoroutine (WhiteOut ());
	}
	
	public void SetGachaList(List<UserCharacter> list, int vpoint_gacha, int vpoint_retake)
	{
		gachaList = list;
		
		vip_point_gacha = vpoint_gacha;
		vip_point_retake = vpoint_retake;
		
		// A null list shows nothing; an empty one goes straight to the list popup, because OnClick
		// finds gachaCount 0 not below Count 0.
		if(gachaList != null)
		{
			if(gachaList.Count > 0)
			{
				// The first card is set here and again by OnClick, which tweens it in from the
				// zero scale set below and moves gachaCount to 1.
				SetUnitData(gachaList[0]);
				ui_illust.transform.localScale = Vector3.zero;
		 	}

			OnClick();
		}
	}
	
	void SetUnitData(UserCharacter unit)
	{
		if(unit != null)
		{
			showUnit = unit;

			ui_unit_name.text = unit.Name;
		
			ui_unit_desc.text = unit.Info;
		
			ui_unit_grade.spriteName = SpriteNameHelper.GetGradeNameBigEX(unit.gradeEX);
			
			ui_unit_grade.MakePixelPerfect();
			ui_unit_grade.transform.localScale = new Vector3 (0.6f, 0.6f);

			// Only the background child named after the lowercase gradeEX stays visible.
			for(int i=0; i<ui_bg.childCount; i++)
				ui_bg.GetChild(i).gameObject.SetActive(false);
			ui_bg.FindChild(unit.gradeEX.ToString().ToLower()).gameObject.SetActive(true);

			Texture illust = ResourceHelper.LoadCharacterImage(unit.resImage);

			// A missing image leaves the illustration empty rather than keeping the previous
			// card's texture.
			if (illust != null)
			{
				ui_illust.mainTexture = ResourceHelper.LoadCharacterImage(unit.resImage);
			}
			else
			{
				ui_illust.mainTexture = null;
			}
			timeline.enabled = true;
		}
	}


	
	/// <summary>
	/// Cycles through all cards automatically. After delay, each card is set and held at zero scale
	/// for one frame, then tweened to full size over 0.2 s, with Interval seconds between cards.
	/// </summary>
	IEnumerator StartAnimation(float delay, float Interval)
	{
		if(delay > 0)
		{
			yield return new WaitForSeconds(delay);
		}
					
		int i = 0;
		while(i < gachaList.Count)
		{
			SetUnitData(gachaList[i]);
			
			Transform trans = ui_illust.transform;
			trans.localScale = Vector3.zero;
			
			yield return null;
			
			TweenParms param = new TweenParms();
			param.Prop("localScale", Vector3.one);
			param.Ease (EaseType.EaseInBack);
			HOTween.To (trans, 0.2f, param);
		
			yield return new WaitForSeconds(Interval);
			i++;
		}
		
		
	}
	private void OnClick()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		// gachaCount is the number of cards already shown, so it is also the index of the next
		// one.
		if(gachaCount < gachaList.Count)
		{
			SetUnitData(gachaList[gachaCount]);
			
			Transform trans = ui_illust.transform;
			trans.localScale = Vector3.zero;
			
			TweenParms param = new TweenParms();
			param.Prop("localScale", Vector3.one);
			param.Ease (EaseType.EaseInBack);
			HOTween.To (trans, 0.2f, param);

			gachaCount++;
		}
		else
		{
			BtnSkipClick();
		}
	}
	void BtnSkipClick(){
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		MainGNBScene.IsBackKeyCheck = true;

		Singleton<AppManager>.Instance.NoticeAchievementComplete();

		//보유유닛 리스트
		gachalistPopup = UIPopupBase.Push("ui_popup_gachalist");
		gachalistPopup.popupTween = UIPopupTween.None;
		FGEventListener.Get( gachalistPopup.transform.FindChild("bg").gameObject ).onClick = () =>
		{
			gachalistPopup.OnPopupCancel();
		};
		
		GameObject slotObject = ResourceHelper.LoadPrefab("prefabs/Unit/ui_unit_slot");
		
		Transform content = gachalistPopup.transform.FindChild("ui_scroll/contents");
		
		
		
		// One slot per result, in list order; the grid is repositioned once all slots are added.
		for(int i = 0; i < gachaList.Count; i++)
		{
			GameObject itemObject = NGUITools.AddChild(content.gameObject, slotObject);
			UIUnitSlot unitSlot = itemObject.GetComponent<UIUnitSlot>();
			
			unitSlot.onClick = OnPopupClick;
			unitSlot.onLongClick = OnPopupUnitDetail;
			unitSlot.showNewIcon = gachaList[i].IsNewUserCharacter();
			unitSlot.SetUserCharacter(gachaList[i], true);
			
		}
		content.GetComponent<UIGrid>().Reposition();
		
		//Vip포인트
		Transform ui_vip_point = gachalistPopup.transform.FindChild("ui_vip_point");
		// The VIP panel appears only when either amount is positive. The header shows their sum,
		// e.g. 5 and 3 give +8, +5 and +3.
		if (vip_point_gacha > 0 || vip_point_retake > 0){
			ui_vip_point.gameObject.SetActive(true);
			UILabel vip_point = ui_vip_point.FindChild("ui_vip_point").GetComponent<UILabel>();
			UILabel gacha_point = ui_vip_point.FindChild("ui_gacha_point").GetComponent<UILabel>();
			UILabel retake_point = ui_vip_point.FindChild("ui_retake_point").GetComponent<UILabel>();
			vip_point.text = string.Format("+{0}",vip_point_gacha+vip_point_retake);
			gacha_point.text = string.Format("+{0}",vip_point_gacha);
			retake_point.text = string.Format("+{0}",vip_point_retake);
		}else{
			ui_vip_point.gameObject.SetActive(false);			
		}

		gachalistPopup.onPopupMessage = (popupBase) =>
		{
			UIPopupBase.Pop(popupBase);
		};
		
		// This popup is confirmed only after the list popup has been pushed and wired.
		OnPopupOk();
	}
	/// <summary>
	/// Tapping a slot just closes the list; a long press opens the unit detail instead.
	/// </summary>
	private void OnPopupClick(UIUnitSlot _unitslot)
	{
		gachalistPopup.OnPopupCancel();
	}
	private void OnPopupUnitDetail(UIUnitSlot _unitslot)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		// A slot without a unit has nothing to show in detail.
		if(_unitslot.userCharacter == null)
		{
			return;
		}
		
		UIPopupUnitDetail popup = (UIPopupUnitDetail)UIPopupBase.Push("ui_popup_unit_detail");
		popup.SetButtonType(UIPopupButtonType.Ok);
		popup.BGAlpha = 1;
		popup.userCharacter = _unitslot.userCharacter;
		popup.onPopupMessage = (popupBase) =>
		{
			UIPopupBase.Pop(popupBase);
		};
	}

	void OnClickTimeLineBtn()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
	}

	void LinePopupConfirm(){
		UIPopupBase confirm = UIPopupBase.Push(UIPopupPrefab.Ok);
		confirm.PopupTextKey = "text_timeline_registered";
		confirm.onPopupMessage = (popupBase) => {
			UIPopupBase.Pop(popupBase);
		};
	}
}
