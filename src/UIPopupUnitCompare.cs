/*
 * Shows two units side by side, prev in the violet panel and after in the blue one, with cancel
 * and ok buttons. SetUnitInfo just assigns each panel's character. Each button plays the touch
 * sound and then passes control to the base popup's cancel or ok handling.
 */
using System;
using UnityEngine;

public class UIPopupUnitCompare : UIPopupBase
{
	private UIUnitInfo unit_prev;

	private UIUnitInfo unit_after;

	protected override void OnAwake()
	{
		Transform transforms = base.transform;
		this.unit_prev = transforms.FindChild("ui_unit_info_violet").GetComponent<UIUnitInfo>();
		this.unit_after = transforms.FindChild("ui_unit_info_blue").GetComponent<UIUnitInfo>();
		FGEventListener.Get(((Component)transforms.FindChild("btn_cancel")).gameObject).onClick = new Action(this.OnClickCancel);
		FGEventListener.Get(((Component)transforms.FindChild("btn_ok")).gameObject).onClick = new Action(this.OnClickOk);
	}

	public void SetUnitInfo(UserCharacter prev, UserCharacter after)
	{
		this.unit_prev.userCharacter = prev;
		this.unit_after.userCharacter = after;
	}

	private void OnClickCancel()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		this.OnPopupCancel();
	}

	private void OnClickOk()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		this.OnPopupOk();
	}
}
