/*
 * Sign-up form that reports cancel as 0 and sign-up as 1 to onClickButton after the click sound.
 * Its getters return null for unassigned inputs.
 */
using System;
using UnityEngine;

public class UIPopupMemberSignup : UIPopupBase
{
	/// <summary>
	/// An ID must start with a letter and have 4 to 12 letters or digits. A password is 6 to 12
	/// letters, digits or listed symbols. An email starts with a letter and ends in one or two
	/// dot-separated suffixes.
	/// </summary>
	public const string PatternAuthID = "^[a-zA-Z][a-zA-Z0-9]{3,11}$";
	public const string PatternAuthPass = "^[a-zA-Z0-9!@#$%^&*()=+\\[\\]\\{\\},.;:<>/?_-]{6,12}$";
	public const string PatternAuthEmail = "^[a-zA-Z][a-zA-Z0-9\\._-]+@([a-zA-Z0-9_-]+)(\\.[0-9a-zA-Z_-]+){1,2}$";

	
	[SerializeField] private UIInput input_id;
	[SerializeField] private UIInput input_pass;
	[SerializeField] private UIInput input_pass2;
	[SerializeField] private UIInput input_email;
	
	public System.Action<UIPopupMemberSignup, int> onClickButton;

	public string ID { get { return input_id != null ? input_id.value : null; } }
	public string Password { get { return input_pass != null ? input_pass.value : null; } }
	public string PasswordConfirm { get { return input_pass2 != null ? input_pass2.value : null; } }
	public string Email { get { return input_email != null ? input_email.value : null; } }
	
	public void OnClickCancel()
	{
		OnPopupBtnSound();
		if(onClickButton != null)
		{
			onClickButton(this, 0);
		}
	}
	
	public void OnClickSignUp()
	{
		OnPopupBtnSound();
		if(onClickButton != null)
		{
			onClickButton(this, 1);
		}
	}
}
