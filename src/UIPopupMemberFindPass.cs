/*
 * Form for requesting a password email. Both buttons play the click sound and report to
 * onClickButton, with 0 for cancel and 1 for send. ID and Email read null when their input is
 * unassigned.
 */
using System;
using UnityEngine;

public class UIPopupMemberFindPass : UIPopupBase
{

	
	[SerializeField] private UIInput input_id;
	[SerializeField] private UIInput input_email;
	
	public System.Action<UIPopupMemberFindPass, int> onClickButton;

	public string ID { get { return input_id != null ? input_id.value : null; } }
	public string Email { get { return input_email != null ? input_email.value : null; } }
	
	public void OnClickCancel()
	{
		OnPopupBtnSound();
		if(onClickButton != null)
		{
			onClickButton(this, 0);
		}
	}
	
	public void OnClickSendEmail()
	{
		OnPopupBtnSound();
		if(onClickButton != null)
		{
			onClickButton(this, 1);
		}
	}
}
