/*
 * Runs the title screen as a state machine over State. A background tap starts loading, and
 * OnBaseStateResult then moves CurrentState from each step's success flag and error code through
 * version check, login, resource update, asset bundles, user info and game data to ExitState,
 * sending failures to NetworkErrorState. Buttons open Google Play Games or Game Center
 * achievements, log out, or start a transfer. Account restore runs through chained popups: sign in
 * to a platform, find an account by typed user ID or from a server list, then confirm in
 * PopupRestoreIDConfirm, which stores SaveUserID. The field restore_platform is shared by every
 * restore step and decides which platform's identity each lookup uses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using pbg;
using UnityEngine;

/// <summary>
/// Relies on IntroBase for CurrentState, SaveUserID, the buttons, the background and the sound,
/// native, API and app managers used throughout.
/// </summary>
public class IntroBaseGlobal : IntroBase 
{
	[Beebyte.Obfuscator.SkipAttribute]
	public enum State
	{
		StartState,
		ConditionsAgreedState,		
		TouchScreenState,
		TransferState,
		LoadingState,
		LoginStartState,
		CreateAccountState,		
		RestoreBackupState,
		RestoreLoginState,
		VersionCheckState,
		NewVersionState,
		ResourceUpdateState,
		AssetBundleLoadState,
		LoadUserInfoState,
		LoadGameDataState,
		CheckSaveGameState,
		CompleteState,
		NetworkErrorState,
		ExitState,
	}
	private static Action<bool> pendingCallback;
	/// <summary>
	/// Holds the platform chosen for restore across several popups and callbacks.
	/// RestorePlatformSelected overwrites it, and otherwise it stays Google, which the transfer
	/// path through PopupRestoreEnterID then uses.
	/// </summary>
	[SerializeField]private BackupPlatform restore_platform = BackupPlatform.Google;	
	protected override void OnAwake() 
	{
		base.OnAwake();
		btn_google.gameObject.SetActive(true);		
		btn_gamecenter.gameObject.SetActive(false);
		btn_transfer.gameObject.SetActive(false);
		// Logout is offered only when a user ID is already saved.
		btn_logout.gameObject.SetActive(SaveUserID > 0);
		FGEventListener.Get(btn_google.gameObject).onClick = OnClickBtnGoogle;		
		FGEventListener.Get(btn_gamecenter.gameObject).onClick = OnClickBtnGameCenter;
		FGEventListener.Get(btn_transfer.gameObject).onClick = OnClickBtnTransfer;
		FGEventListener.Get(btn_logout.gameObject).onClick = OnClickBtnLogout;
		FGEventListener.Get(ui_background.gameObject).onClick = OnClickTitleBackground;
		// OnBaseStateResult moves StartState on to TouchScreenState.
		CurrentState = State.StartState;
	}
	
	protected override void OnBackKey()
	{
		// The back key opens the exit popup only while the title screen waits for a tap; it is
		// ignored in every other state.
		if(CurrentState.Equals(State.TouchScreenState))
		{
			Singleton<AppManager>.Instance.ExitGamePopup();
		}
	}
	
	/// <summary>
	/// Receives the result of the current step and picks the next state from CurrentState alone.
	/// States without a branch here, such as TouchScreenState or the restore states, are left
	/// unchanged and are moved on by the click and popup handlers. Example: in VersionCheckState,
	/// success with code 0 goes to LoginStartState, success with any other code goes to
	/// NewVersionState, and failure goes to NetworkErrorState.
	/// </summary>
	protected override void OnBaseStateResult(bool is_success, int error_code)
	{
		if(CurrentState.Equals(State.StartState))
		{
			CurrentState = State.TouchScreenState;
		}
		else if(CurrentState.Equals(State.LoadingState))
		{
			CurrentState = State.VersionCheckState;
		}
		else if(CurrentState.Equals(State.LoginStartState))
		{
			if(is_success)
			{
				// On a successful login, code 1007 leads to account creation; any other code,
				// including 0, continues to the resource update.
				if(error_code == 1007)
				{
					CurrentState = State.CreateAccountState;
				}
				else
				{
					CurrentState = State.ResourceUpdateState;
				}
			}
			else
			{
				CurrentState = State.NetworkErrorState;
			}
		}
		else if(CurrentState.Equals(State.CreateAccountState))
		{
			// Account creation must both succeed and return code 0 to continue; anything else
			// offers restoring a backup.
			if(is_success && (error_code == 0))
			{
				CurrentState = State.ResourceUpdateState;
			}
			else
			{
				CurrentState = State.RestoreBackupState;
			}
		}
		else if(CurrentState.Equals(State.VersionCheckState))
		{
			if(is_success)
			{
				if(error_code == 0)
				{
					CurrentState = State.LoginStartState;				
				}
				else
				{
					CurrentState = State.NewVersionState;
				}
			}
			else
			{
				CurrentState = State.NetworkErrorState;			
			}
		}
		else if(CurrentState.Equals(State.ResourceUpdateState))
		{
			if(is_success)
			{
				CurrentState = State.AssetBundleLoadState;			
			}
			else
			{
				CurrentState = State.NetworkErrorState;						
			}
		}
		else if(CurrentState.Equals(State.AssetBundleLoadState))
		{
			// Asset bundle loading moves on whatever is_success says.
			CurrentState = State.LoadUserInfoState;
		}
		else if(CurrentState.Equals(State.LoadUserInfoState))
		{
			if(is_success)
			{
				// In this step code 1, not 1007, leads back to account creation.
				if(error_code == 1)
				{
					CurrentState = State.CreateAccountState;				
				}
				else
				{
					CurrentState = State.LoadGameDataState;
				}
			}
			else
			{
				CurrentState = State.NetworkErrorState;			
			}
		}
		else if(CurrentState.Equals(State.LoadGameDataState))
		{			
			// Game data loading and the save check also ignore the flag and code.
			CurrentState = State.CheckSaveGameState;
		}
		else if(CurrentState.Equals(State.CheckSaveGameState))
		{
			CurrentState = State.ExitState;
		}
	}

	public void OnDestroy()
	{
	}
    
	void OnClickTitleBackground()
	{
		// Taps count only on the title screen, so further taps after loading has started do
		// nothing.
		if(!CurrentState.Equals(State.TouchScreenState)) return;
		soundManager.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);		
		CurrentState = State.LoadingState;
	}
	
	void OnClickBtnGoogle()
	{
		soundManager.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		// When already signed in, the achievements UI opens and its logout flag dims the button.
		// Otherwise a sign-in is tried and its result sets the tint.
		if(nativeManager.GPGSIsAuthenticated())
		{
			nativeManager.GPGSAchievementsUIShow((bool is_logout) => {
				SetGoogleAchevieEnable(!is_logout);
			});
		}
		else
		{
			nativeManager.GPGSLogin((bool is_success) => {
				SetGoogleAchevieEnable(is_success);
			}, false);
		}
	}

	void OnClickBtnGameCenter()
	{
		soundManager.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);		
		if(nativeManager.IsGameCenterLogIn())
		{
			nativeManager.ShowGameCenterAchievementsUI();
		}
		else
		{
			// The sign-in callback is empty, so nothing changes here after a Game Center login.
			nativeManager.GameCenterAuthenticate((bool is_login) => {
			}, false);
		}
	}
    
	void OnClickBtnLogout()
	{
		// OK clears the saved user ID, signs out and reloads the logo scene; Cancel only closes
		// the popup.
		UIPopupBase popup = UIPopupBase.Push(UIPopupPrefab.OkCancel);
		popup.PopupText = appManager.GetSystemText("logout_popup_msg");
		popup.onPopupMessage = delegate(UIPopupBase popupBase) {
			UIPopupBase.Pop(popupBase);
			if(popupBase.popupParam.msg == UIPopupMsg.Ok)
			{
				appManager.saveUserID = 0;
				appManager.UserLogout();
				SceneHelper.LoadScene(SceneMode.Logo);
			}
		};
	}
	
	void OnClickBtnTransfer()
	{
		// A click while in TransferState first drops back to the title state, so the restore popup
		// can be offered again. In any other state besides the title screen the click does
		// nothing.
		if(CurrentState.Equals(State.TransferState))
		{
			CurrentState = State.TouchScreenState;
		}
		
		if(!CurrentState.Equals(State.TouchScreenState)) return;

		soundManager.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		
		UIPopupBase popup = GetPopupRestore();
		popup.onPopupMessage = delegate(UIPopupBase popupBase) {
			UIPopupBase.Pop(popupBase);
			if(popupBase.popupParam.msg == UIPopupMsg.Ok)
			{
				CurrentState = State.TransferState;
			}
		};
	}

	void SetGoogleAchevieEnable(bool is_enbale)
	{
		// Full tint when enabled, and flat gray with 130 on each channel when not. Each channel is
		// divided by 255 because Color takes values from 0 to 1.
		btn_google.color = is_enbale ? new Color(178f/255f, 203f/255f, 57f/255f) : new Color(130f/255f, 130f/255f, 130f/255f);
	}

	void SetGameCenterIconEnable(bool is_enable)
	{
	}
	
	[Beebyte.Obfuscator.SkipRenameAttribute]
	protected IEnumerator ConditionsAgreedStateEnter()
	{
		ConditionsAgreedCheck();
		yield return null;
	}

	void ConditionsAgreedCheck()
	{
		string savedAgreeDate = null;
		// Whether or not a stored value is found, the state moves on to TouchScreenState.
		savedAgreeDate = AppManager.GetPublicPrefsCrypt("GameAgree");

		if(string.IsNullOrEmpty(savedAgreeDate))
		{
		}
		CurrentState = State.TouchScreenState;
    }
    
    /// <summary>
    /// Both handlers play the touch sound and open a web view of an ApiManager URL under a
    /// localized title.
    /// </summary>
    void ClickPrecaution()
    {
		soundManager.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		AppManager.WebViewSettting(ApiManager.UrlAgreement, appManager.GetSystemText("terms_of_use"), "00CCFF", 25, null);
    }
    
    void ClickPersonal()
    {
		soundManager.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		AppManager.WebViewSettting(ApiManager.UrlPrivacy, appManager.GetSystemText("personal_law"), "00CCFF", 25, null);
	}

	[Beebyte.Obfuscator.SkipRenameAttribute]
	protected override IEnumerator TouchScreenStateEnter()
	{
		transGroup.gameObject.SetActive(true);

		// The Google button tint follows the current sign-in. The base title-screen coroutine is
		// started separately, so this one ends at once while the base one keeps running.
		SetGoogleAchevieEnable(nativeManager.GPGSIsAuthenticated());
		StartCoroutine(base.TouchScreenStateEnter());
		yield break;
	}
	
	[Beebyte.Obfuscator.SkipRenameAttribute]
	IEnumerator TransferStateEnter()
	{
		// Transfer needs a Google sign-in first. If sign-in fails, a popup appears whose OK
		// returns to the title screen. A successful restore goes to LoadingState, and from there
		// the normal version check follows.
		if(nativeManager.GPGSIsAuthenticated())
		{
			PopupRestoreEnterID(State.LoadingState, State.TouchScreenState);
		}
		else
		{
			this.nativeManager.GPGSLogin((bool is_success) => {
				if(!is_success)
				{
					UIPopupBase popup = UIPopupBase.Push("ui_popup_common_ok");
					popup.PopupText = appManager.GetSystemText("backup_restore_fail");
					popup.onPopupMessage = delegate(UIPopupBase popupBase) {
						UIPopupBase.Pop(popupBase);
						CurrentState = State.TouchScreenState;
					};
				}
				else
				{
					PopupRestoreEnterID(State.LoadingState, State.TouchScreenState);
				}
			}, false);
		}
		yield break;
	}
	
	/// <summary>
	/// Asks for a user ID, looks up that user for the current restore_platform identity, and passes
	/// a match to PopupRestoreIDConfirm. The entry popup stays open on invalid input and on HTTP
	/// status errors. It closes on Cancel, on a missing account email, or once the search answers.
	/// Example: "7" fails the two-digit rule and the popup stays, while "12345" is searched as user
	/// 12345.
	/// </summary>
	void PopupRestoreEnterID(State successState, State failState, bool bg_alpha = true)
	{
		UIPopupCommonTitle popup = UIPopupBase.Push("ui_popup_restore_id") as UIPopupCommonTitle;
		popup.popupTween = UIPopupTween.None;
		popup.BGEnable = bg_alpha;
		popup.PopupTitle = appManager.GetSystemText("enter_id");
		popup.PopupText = string.Empty;
		popup.PopupDesc = appManager.GetSystemText("text_enter_number");
		popup.onPopupMessage = delegate(UIPopupBase popupBase) {
			if(popupBase.popupParam.msg == UIPopupMsg.Cancel)
			{
				UIPopupBase.Pop(popupBase);
				CurrentState = failState;
				return;
			}
			
			string search_user_oid_str = popupBase.PopupText;
			// At least two digits, digits only; a failing entry keeps the popup open with its text
			// cleared, as does a number too large for a long.
			long search_user_oid;
			if(!Regex.IsMatch(search_user_oid_str, @"^[0-9]{2,}$") || !long.TryParse(search_user_oid_str, out search_user_oid))
			{
				string message = appManager.GetSystemText("text_enter_number");
				UIToastMessage.ShowMessage(message, UIToastMessage.AlignMode.Top, 2);
				popup.PopupText = string.Empty;
				return;
			}
			
			// Shared by all three platforms. When no email comes back, a failure popup appears,
			// and its OK closes both popups and sets failState.
			Action<BackupPlatform, string, string> action_backup = delegate(BackupPlatform platform, string email, string sub_id) {
				string account_id = email;
				string account_id_sub = sub_id;
				if(string.IsNullOrEmpty(account_id))
				{
					UIPopupBase popupMsg = UIPopupBase.Push("ui_popup_common_ok");
					popupMsg.PopupText = appManager.GetSystemText("backup_restore_fail");
					popupMsg.onPopupMessage = delegate(UIPopupBase popupBase2) {
						UIPopupBase.Pop(popupBase);
						UIPopupBase.Pop(popupBase2);
						CurrentState = failState;
					};
					return;
				}
				
				apiManager.ShowProgress = true;
				StartCoroutine(apiManager.ApiBackupUserSearch(platform, search_user_oid, account_id, account_id_sub,
					delegate(ApiUserSearchInfo userSearch, ApiHttpResult result) {						
						apiManager.ShowProgress = false;
						// After an HTTP status error nothing is closed and the state stays the
						// same, so the ID popup is still up for another try.
						if(result.isHttpStatusError) return;
						UIPopupBase.Pop(popupBase);
						
						if(result.isApiError || userSearch == null)
						{
							UIPopupBase popupFail = UIPopupBase.Push(UIPopupPrefab.Ok);
							popupFail.BGEnable = bg_alpha;
							popupFail.PopupText = appManager.GetSystemText("restore_match_fail");
							popupFail.onPopupMessage = delegate(UIPopupBase popupBase2) {
								UIPopupBase.Pop(popupBase2);
								CurrentState = failState;
							};
							return;
						}
						
						// Only what the confirm popup shows is copied: the found user's ID,
						// nickname, and level as rank.
						ApiRestoreAccountInfo restore_info = new ApiRestoreAccountInfo();
						restore_info.user_oid = userSearch.user_oid;
						restore_info.nickname = userSearch.nickname;
						restore_info.rank = userSearch.user_level;
						PopupRestoreIDConfirm(successState, failState, account_id, account_id_sub, restore_info, bg_alpha);
					}));
				};
			
			if(restore_platform == BackupPlatform.Google)
			{
				// Google delivers the email in a callback and reads the account ID directly.
				// Facebook fetches the profile first and then reads email and ID from
				// nativeManager. Game Center uses one ID as both values.
				nativeManager.GPGSAccountEmail((string email) => {					
					action_backup(restore_platform, email, nativeManager.GPGSAccountID());
				});
			}
			else if(restore_platform == BackupPlatform.Facebook)
			{
				apiManager.ShowProgress = true;
				nativeManager.FBGetUserProfile((bool is_success) => {
					apiManager.ShowProgress = false;
					action_backup(restore_platform, nativeManager.FBUserEmail, nativeManager.FBUserID);
				});
			}
			else if(restore_platform == BackupPlatform.GameCenter)
			{
				string id_str = nativeManager.GetGameCenterID();
				if(id_str != null)
				{
					action_backup(restore_platform, id_str, id_str);
				}
			}
		};
	}

	/// <summary>
	/// Final step of both restore paths. No sends the flow to failState. Yes restores through
	/// restore_platform, not through a platform argument, and the popup closes on any reply. An
	/// HTTP error goes to failState, an API error first shows the server error popup, and success
	/// stores SaveUserID before setting successState.
	/// </summary>
	void PopupRestoreIDConfirm(State successState, State failState, string account_id, string account_id_sub, ApiRestoreAccountInfo restore_info, bool bg_alpha = false)
	{		
		UIPopupBase popup = UIPopupBase.Push("ui_popup_title_ok_cancel");
		popup.popupTween = UIPopupTween.Tween;
		popup.BGEnable = bg_alpha;
		popup.PopupTitle = appManager.GetSystemText("restore_confirm_title");
		popup.PopupText = string.Format(appManager.GetSystemText("restore_confirm_msg"), restore_info.user_oid, restore_info.nickname, restore_info.rank);
		// Labels are found by child path, so the prefab needs btn_ok/Label and btn_cancel/Label
		// each with a UILabel; otherwise this throws a NullReferenceException.
		popup.transform.FindChild("btn_ok/Label").GetComponent<UILabel>().text = appManager.GetSystemText("btn_yes");
		popup.transform.FindChild("btn_cancel/Label").GetComponent<UILabel>().text = appManager.GetSystemText("btn_no");
		
		popup.onPopupMessage = delegate (UIPopupBase popupBase) {
			if(popupBase.popupParam.msg == UIPopupMsg.Cancel)
			{
				UIPopupBase.Pop(popupBase);
				CurrentState = failState;
				return;
			}
			
			apiManager.ShowProgress = true;
			StartCoroutine(apiManager.ApiAccountRestore(restore_platform, restore_info.user_oid, account_id, account_id_sub, 
				delegate(ApiHttpResult result) {
					apiManager.ShowProgress = false;
					
					UIPopupBase.Pop(popupBase);
					if(result.isHttpStatusError)
					{
						CurrentState = failState;
						return;
					}
					
					if(result.isApiError)
					{
						apiManager.ShowApiErrorPopup(result, delegate(UIPopupBase popupFail) {
							CurrentState = failState;
						});
						return;
					}
					
					SaveUserID = restore_info.user_oid;
					// 복구 완료. 게임시작
					CurrentState = successState;
				}));
		};
	}
	
	[Beebyte.Obfuscator.SkipRenameAttribute]
	IEnumerator RestoreBackupStateEnter()
	{
		// Cancel returns to account creation, and OK goes on to the platform choice. Any other
		// reply only closes the popup.
		UIPopupBase popup = GetPopupRestore();
		popup.BGEnable = false;
		popup.onPopupMessage = delegate(UIPopupBase popupBase) {
			UIPopupBase.Pop(popupBase);
			if(popupBase.popupParam.msg == UIPopupMsg.Cancel)
			{
				CurrentState = State.CreateAccountState;
			}			
			else if(popupBase.popupParam.msg == UIPopupMsg.Ok)
			{
				RestorePlatformSelected();
			}
		};
		yield break;
	}
	
	void RestorePlatformSelected()
	{
		UIPopupBase popup = UIPopupBase.Push("ui_popup_platform_choice");
		// The Game Center choice is hidden. A Custom reply carries the chosen BackupPlatform in
		// param; any other reply returns to account creation.
		Transform trans = popup.transform.FindChild("btn_group/btn_gamecenter");
		trans.gameObject.SetActive(false);
		popup.PopupTitle = appManager.GetSystemText("select_login_platform");
		popup.onPopupMessage = delegate (UIPopupBase popupBase) {
			UIPopupBase.Pop(popupBase);
			if(popupBase.popupParam.msg == UIPopupMsg.Custom)
			{	
				restore_platform = (BackupPlatform)popupBase.popupParam.param;
				CurrentState = State.RestoreLoginState;
			}
			else
			{
				CurrentState = State.CreateAccountState;
			}
		};
	}
		
	[Beebyte.Obfuscator.SkipRenameAttribute]
	IEnumerator RestoreLoginStateEnter()
	{
		// Signs in to the chosen platform when needed, and each branch ends in
		// RestoreLoginPlatform with whether it worked. The Google branch checks authentication
		// again and does not trust the callback flag.
		if(restore_platform == BackupPlatform.Google)
		{
			if(nativeManager.GPGSIsAuthenticated())
			{
				RestoreLoginPlatform(true);
			}
			else
			{
				nativeManager.GPGSLogin((bool is_success) => {
					RestoreLoginPlatform(nativeManager.GPGSIsAuthenticated());
				}, false);
			}
		}
		else if(restore_platform == BackupPlatform.Facebook)
		{
			if(nativeManager.FBIsLoggedIn)
			{
				RestoreLoginPlatform(true);
			}
			else
			{
				nativeManager.FBLoginWithReadPermissions((bool is_success) => {
					RestoreLoginPlatform(is_success);
				}, null);
			}
		}
		else if(restore_platform == BackupPlatform.GameCenter)
		{
			nativeManager.GameCenterAuthenticate((bool is_success) => {
				RestoreLoginPlatform(is_success);
			}, false);
		}
		yield break;
	}
	
	void RestoreLoginPlatform(bool is_login)
	{
		// A failed sign-in shows the restore failure popup, and its OK goes back to account
		// creation.
		if(!is_login)
		{
			UIPopupBase popupMsg = UIPopupBase.Push("ui_popup_common_ok");
			popupMsg.PopupText = appManager.GetSystemText("backup_restore_fail");
			popupMsg.onPopupMessage = delegate(UIPopupBase popupBase) {
				UIPopupBase.Pop(popupBase);
				CurrentState = State.CreateAccountState;
			};
			return;
		}
		
		// Reads the platform's email and ID the same way as the ID-entry flow, then asks the
		// server for the backup accounts tied to them.
		if(restore_platform == BackupPlatform.Google)
		{
			nativeManager.GPGSAccountEmail((string email) => {
				RestorePlatformAccountList(restore_platform, email, nativeManager.GPGSAccountID());
			});
		}
		else if(restore_platform == BackupPlatform.Facebook)
		{
			nativeManager.FBGetUserProfile((bool is_success) => {
				RestorePlatformAccountList(restore_platform, nativeManager.FBUserEmail, nativeManager.FBUserID);
			});
		}
		else if(restore_platform == BackupPlatform.GameCenter)
		{
			string id_str = nativeManager.GetGameCenterID();
			if(id_str != null)
			{
				RestorePlatformAccountList(restore_platform, id_str, id_str);
			}
		}
	}
	
	void RestorePlatformAccountList(BackupPlatform platform, string platform_id, string platform_sub)
	{
		apiManager.ShowProgress = true;
		// An HTTP error returns straight to account creation, while an API error or a null list
		// shows the server error popup first. Otherwise the player picks from the list, and OK
		// confirms the pick through PopupRestoreIDConfirm with LoginStartState on success and
		// CreateAccountState on No or failure.
		StartCoroutine(apiManager.ApiBackupAccountList(platform, platform_id, platform_sub,
			delegate(List<ApiRestoreAccountInfo> restoreAccountList, ApiHttpResult result) {
				apiManager.ShowProgress = false;
				
				if(result.isHttpStatusError)
				{
					CurrentState = State.CreateAccountState;
					return;
				}
				
				if(result.isApiError || restoreAccountList == null)
				{
					apiManager.ShowApiErrorPopup(result, delegate(UIPopupBase popupFail) {
						CurrentState = State.CreateAccountState;
					});
					return;
				}
				
				UIPopupRestoreList popup = UIPopupBase.Push("ui_popup_restore_list") as UIPopupRestoreList;
				popup.SetRestoreListData(restoreAccountList);
				popup.onPopupMessage = delegate(UIPopupBase popupBase) {
					UIPopupBase.Pop(popupBase);
					if(popupBase.popupParam.msg != UIPopupMsg.Ok)
					{
						CurrentState = State.CreateAccountState;
						return;
					}
					
					PopupRestoreIDConfirm(State.LoginStartState, State.CreateAccountState, platform_id, platform_sub, popup.SelectedInfo);
				};
			}));
	}
}
