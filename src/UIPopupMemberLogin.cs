/*
 * Login form whose four buttons each play the click sound and report to one onClickButton
 * callback, passing the ButtonType value as an int. ID and Password read null when their input is
 * unassigned.
 */
using System;
using UnityEngine;

public class UIPopupMemberLogin : UIPopupBase
{
	/// <summary>
	/// Handlers receive the values 0 to 3 in declaration order, so reordering these members changes
	/// what each number means.
	/// </summary>
	public enum ButtonType
	{
		Cancel,
		Login,
		SignUp,
		FindPassword,
	}

	
	[SerializeField] private UIInput input_id;
	[SerializeField] private UIInput input_pass;
	
	public System.Action<UIPopupMemberLogin, int> onClickButton;

	public string ID { get { return input_id != null ? input_id.value : null; } }
	public string Password { get { return input_pass != null ? input_pass.value : null; } }
	
	public void OnClickCancel()
	{
		OnPopupBtnSound();
		if(onClickButton != null)
		{
			onClickButton(this, (int)ButtonType.Cancel);
		}
	}
	
	public void OnClickLogin()
	{
		OnPopupBtnSound();
		if(onClickButton != null)
		{
			onClickButton(this, (int)ButtonType.Login);
		}
	}
	
	public void OnClickSignUp()
	{
		OnPopupBtnSound();
		if(onClickButton != null)
		{
			onClickButton(this, (int)ButtonType.SignUp);
		}
	}
	
	public void OnClickFindPassword()
	{
		OnPopupBtnSound();
		if(onClickButton != null)
		{
			onClickButton(this, (int)ButtonType.FindPassword);
		}
	}
}
