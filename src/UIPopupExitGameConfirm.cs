/*
 * Confirms leaving a game, with labels for normal and special card counts.
 */
using System;
using ExtensionMethods;
using UnityEngine;

public class UIPopupExitGameConfirm : UIPopupCommon
{
	public UILabel labelCardNormal;
	public UILabel labelCardSpecial;

	/// <summary>
	/// When true, no OkCancel buttons are set and the back key does not cancel. It is read in
	/// OnAwake, so it must be set beforehand.
	/// </summary>
	public bool waitingMode = false;

	protected override void OnAwake()
	{
		base.OnAwake();
		
		if (!waitingMode)
		{
			SetButtonType(UIPopupButtonType.OkCancel);
		}
    }

    protected override void OnStart()
    {
    	if (PopupTag == "ui_popup_game_revive")
		{
			UILabel countLabel = GameObjectExtension.FindComponentInChildren<UILabel>(this.gameObject, "ui_text");
			string tempText = Singleton<DataManager>.Instance.GetGameText("text_game_continue_decision");
			// For the revive popup, the user's cash is formatted into the localized text. This
			// step is skipped when the text is missing or empty.
			if (tempText != null && !System.String.IsNullOrEmpty(tempText))
			{
				tempText = string.Format(tempText, Singleton<AppManager>.Instance.userInfo.cash);
				
				countLabel.text = tempText;
			}
		}
    }


	public override bool OnKeyBack()
	{
		if (!waitingMode)
		{
			OnPopupCancel();
		}
		// Returns true even in waiting mode.
		return true;
	}
	
	public static UIPopupBase Push()
	{
		return UIPopupBase.Push("ui_popup_exit_game_confirm");
	}
	
	public void SetNormalCardCount(int count)
	{
		labelCardNormal.text = string.Format("x{0}", count);
	}
	
	public void SetSpecialCardCount(int count)
	{
		labelCardSpecial.text = string.Format("x{0}", count);
	}
}
