/*
 * Runs the intro scene's startup as a state machine over the nested State enum, covering the title
 * screen, terms agreement, version and token checks, login or guest account creation, account
 * restore from a backup platform, data and bundle loading, and the hand-off to the prologue or
 * main scene. Entry coroutines either set CurrentState themselves or call OnBaseStateResult with a
 * success flag and error code, and that method picks the next state from the current one. Many
 * states only open a popup and return, so the popup callbacks make those transitions.
 * restore_platform is shared by the platform choice, platform login, account lookup and restore
 * calls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Holoville.HOTween;
using Lantelio.Sound;
using Lantelio.License;
using SimpleJSON;
using sw.mugshot;
using GameDBSchema;


public class IntroBaseKorea : IntroBase {

	[Beebyte.Obfuscator.Skip]
	public enum State {
		StartState,
		ConditionsAgreedState,
		TouchScreenState,
		GameAgreedState,
		TransferState,
		LoadingState,
		LantelioTokenCheckState,
		LoginStartState,
		LoginLantelioSDKState,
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

	/// <summary>
	/// Defaults to Google. RestorePlatformSelected overwrites it by casting the popup's param to
	/// BackupPlatform, and the restore login, lookup and restore calls all read it.
	/// </summary>
	[SerializeField]
	BackupPlatform restore_platform = BackupPlatform.Google;
	
	/// <summary>
	/// The base OnAwake runs first. The cached token is applied before any state can read it, then
	/// the button handlers are wired and the flow starts in StartState.
	/// </summary>
	protected override void OnAwake() 
	{
		base.OnAwake();

		// lantelio oauth accesstoken을 로컬에서 들고 있으면 SDK가 비동기로 초기화 되기 전까지 이 값을 사용
		string f_token = PlayerPrefs.GetString("lantelio_auth_accessToken");
		// The token is only copied when one is stored, so a first run keeps whatever the native
		// manager already holds and LantelioTokenCheckState will route to LoginStartState.
		if(!string.IsNullOrEmpty(f_token))
		{
			nativeManager.LantelioAuthAccessToken = f_token;
			nativeManager.LantelioProviderType = PlayerPrefs.GetString("lantelio_provider_type");
		}
		
		// GPGS 로그인일 경우 업적 버튼만 표시
		btn_google.gameObject.SetActive(true);
		btn_gamecenter.gameObject.SetActive(false);
		btn_transfer.gameObject.SetActive(false);
		btn_logout.gameObject.SetActive(SaveUserID > 0);

		btn_logout.gameObject.SetActive(false);
		
		// These assign onClick with "=", so the handler set here is the one each object keeps.
		FGEventListener.Get(btn_google.gameObject).onClick = OnClickBtnGoogle;
		FGEventListener.Get(btn_gamecenter.gameObject).onClick = OnClickBtnGameCenter;
		FGEventListener.Get(btn_transfer.gameObject).onClick = OnClickBtnTransfer;
		FGEventListener.Get(btn_logout.gameObject).onClick = OnClickBtnLogout;
		FGEventListener.Get(ui_background.gameObject).onClick = OnClickTitleBackground;

		CurrentState = State.StartState;
	}

	/// <summary>
	/// The back key opens the exit popup only on the title screen and is ignored in every other
	/// state.
	/// </summary>
	protected override void OnBackKey()
	{
		if (CurrentState.Equals(State.TouchScreenState))
			Singleton<AppManager>.Instance.ExitGamePopup();
	}

	/// <summary>
	/// Maps the current state and a result to the next state. A false flag leads to
	/// NetworkErrorState from LoginStartState, VersionCheckState, ResourceUpdateState and
	/// LoadUserInfoState. LoadingState, AssetBundleLoadState, LoadGameDataState and
	/// CheckSaveGameState advance whatever the flag is. States not listed here ignore the call.
	/// Example: in VersionCheckState, (true, 0) goes to LantelioTokenCheckState and (true, 3) goes
	/// to NewVersionState.
	/// </summary>
	protected override void OnBaseStateResult(bool is_success, int error_code) 
	{
		if (CurrentState.Equals(State.StartState)) {
			// 타이틀로 이동
			CurrentState = State.TouchScreenState;
			
		} else if (CurrentState.Equals(State.LoadingState)) {
			CurrentState = State.VersionCheckState;
			
		} else if (CurrentState.Equals(State.LoginStartState)) {
			// 로그인 성공
			if (is_success) {
				// 계정이 없을 경우
				if (error_code == 1007) {
					// LANTELIO 토큰이 없으면 생성 -- 게스트 계정
					if (string.IsNullOrEmpty(nativeManager.LantelioAuthAccessToken)) {
						CurrentState = State.LoginLantelioSDKState;
					}
					// LANTELIO SDK로 게스트 계정을 생성한 적이 있으면 연계만 하기
					else {
						CurrentState = State.CreateAccountState;
					}
				}
				// 계정 있음 -> 리소스 체크 후 게임으로 진입
				else {
					CurrentState = State.ResourceUpdateState;
				}
				
			} 
			// 로그인 실패
			else {
				CurrentState = State.NetworkErrorState;
			}
		} 
		// 계정생성
		else if (CurrentState.Equals(State.CreateAccountState)) {
			// 성공, 레코드 기록
			if (is_success && error_code == 0) {
				CurrentState = State.ResourceUpdateState;
			} 
			// 실패 (기존 계정 있음) -> 계정 복원 진행 
			else {
				CurrentState = State.RestoreBackupState;
			}
		} 
		// 리소스 체크: 버젼
		else if (CurrentState.Equals(State.VersionCheckState)) {
			if (is_success) {
				if (error_code == 0) {
					CurrentState = State.LantelioTokenCheckState;
				}
				else {
					CurrentState = State.NewVersionState;
				}
			}
			else {
				CurrentState = State.NetworkErrorState;
			}
		} 
		// 리소스 체크: 리소스 파일
		else if (CurrentState.Equals(State.ResourceUpdateState)) {
			if (is_success) {
				CurrentState = State.AssetBundleLoadState;
			} else {
				CurrentState = State.NetworkErrorState;
			}
		} 
		else if (CurrentState.Equals(State.AssetBundleLoadState)) {
			CurrentState = State.LoadUserInfoState;
		} 
		else if (CurrentState.Equals(State.LoadUserInfoState)) {
			if (is_success) {
				// 닉네임이 없으면 초기화필요
				if (error_code == 1) {
					CurrentState = State.CreateAccountState;
				}
				else {
					CurrentState = State.LoadGameDataState;
				}
			} else {
				CurrentState = State.NetworkErrorState;
			}
		} 
		else if (CurrentState.Equals(State.LoadGameDataState)) {
			CurrentState = State.CheckSaveGameState;
		} 
		else if (CurrentState.Equals(State.CheckSaveGameState)) {
			CurrentState = State.ExitState;
		}
	}
	
	public void OnDestroy() { }
	
	/// <summary>
	/// Taps count only in TouchScreenState. They play the voice and click sounds, send the
	/// start-application retention event, and then move on to the terms check.
	/// </summary>
	void OnClickTitleBackground() {
		
		if (!CurrentState.Equals(State.TouchScreenState)) 
			return;
		
		soundManager.PlayVoice(appManager.defaultStartSound, 1f);
		soundManager.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);

		nativeManager.ADBrixRetention(ADBrixEvent.START_APPLICATION);

		CurrentState = State.GameAgreedState;
	}
	
	/// <summary>
	/// Opens achievements when already authenticated and logs in otherwise. Both callbacks recolor
	/// the button to match the login result.
	/// </summary>
	void OnClickBtnGoogle() {
		soundManager.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);

		// 로그인 상태에서만 업적 메뉴 사용
		if (nativeManager.GPGSIsAuthenticated()) {
			nativeManager.GPGSAchievementsUIShow( (bool is_logout) => {
				// 메뉴 종료: 로그인 상태 종료
				SetGoogleAchevieEnable(!is_logout);
			});
		}
		// 로그인
		else {
			nativeManager.GPGSLogin( (bool is_success) => {
				SetGoogleAchevieEnable(is_success);
			}
			, false);
		}
	}
	
	/// <summary>
	/// Same pattern for Game Center, but the login callback result is discarded, so the button is
	/// not recolored.
	/// </summary>
	void OnClickBtnGameCenter() {

		soundManager.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);

		if (nativeManager.IsGameCenterLogIn())
			nativeManager.ShowGameCenterAchievementsUI();
		else
			nativeManager.GameCenterAuthenticate( (bool is_login) => { }, false );
	}
	
	/// <summary>
	/// Logout needs confirmation. OK logs the user out and loads the Logo scene; any other answer
	/// only closes the popup.
	/// </summary>
	void OnClickBtnLogout () {
		UIPopupBase popupBase = UIPopupBase.Push(UIPopupPrefab.OkCancel);
		popupBase.PopupText = appManager.GetSystemText("logout_popup_msg");
		popupBase.onPopupMessage = (UIPopupBase popup) => {
			UIPopupBase.Pop(popup);
			if (popup.popupParam.msg == UIPopupMsg.Ok)
			{
				appManager.UserLogout ();
				SceneHelper.LoadScene(SceneMode.Logo);
			}
		};
	}
	
	/// <summary>
	/// Pressing again while in TransferState first forces TouchScreenState so the restore popup can
	/// reopen. In any other state this handler returns without doing anything.
	/// </summary>
	void OnClickBtnTransfer () {
		
		// 대기상태에서 버튼 클릭: (준비상태 강제) -> 메뉴생성 
		if (CurrentState.Equals(State.TransferState)) {
			CurrentState = State.TouchScreenState;
		}
		
		// 타이틀 준비상태: 화면 클릭 -> 메뉴생성
		if (!CurrentState.Equals(State.TouchScreenState))
			return;
		
		soundManager.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		
		UIPopupBase popupBase = GetPopupRestore();
		popupBase.onPopupMessage = (UIPopupBase popup) => {
			UIPopupBase.Pop(popup);
			
			if (popup.popupParam.msg == UIPopupMsg.Ok)
			{
				CurrentState = State.TransferState;
			}
		};
	}

	/// <summary>
	/// Uses one fixed color when signed in and a grey with equal components when not.
	/// </summary>
	void SetGoogleAchevieEnable(bool is_enbale) {
		if (is_enbale) {
			btn_google.color = new Color(178/255f, 203/255f, 57/255f);
		}
		else {
			btn_google.color = new Color(130/255f, 130/255f, 130/255f);
		}
	}
	
	void SetGameCenterIconEnable(bool is_enable)
	{
	}
	
	[Beebyte.Obfuscator.SkipRename]
	protected override IEnumerator AssetBundleLoadStateEnter() {

		UIPopupGameLoad popup  = GetPopupLoading();
		popup.PopupText = appManager.GetSystemText("game_config_load");
		popup.SetTipPopup = true;
		
		yield return new WaitForSeconds(0.2f);
		
		// 게임 설정을 읽어옴
		appManager.UpdateAppConfigsData();
		
		// 초기화
		dataManager.loadedData = false;

		// 데이터 관리자, 서버에서 게임 에셋 데이터베이스를 내려 받음
		yield return StartCoroutine(dataManager.LoadData(
			(int count) => { popup.SetDownloadCount(count); }
		));
		
		// 오디오 
		soundManager.LoadSound(false);

		// The integer language type is cast directly, so its values must line up with
		// LanguageCode's numbering.
		LanguageCode langCode = (LanguageCode)AppManager.LanguageType;
		UILocaleTexture.SetLanguageCode(langCode);
		UILocaleSprite.LoadLocaleAtlas(langCode);

		// 다음단계로 진행합니다.
		popup.SetTipPopup = false;
		OnBaseStateResult(true, 0);
	}

	#region Conditions Agreed

	[Beebyte.Obfuscator.SkipRename]
	protected IEnumerator ConditionsAgreedStateEnter() {
		ConditionsAgreedCheck();
		yield return null;
	}

	void ConditionsAgreedCheck()
	{
		string s = AppManager.GetPublicPrefsCrypt("GameAgree");
		CurrentState = State.TouchScreenState;
	}

	/// <summary>
	/// Opens the terms-of-use URL in a web view titled with the localized text.
	/// </summary>
	void ClickPrecaution()
	{
		soundManager.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		AppManager.WebViewSettting(ApiManager.UrlAgreement, appManager.GetSystemText("terms_of_use"), "00CCFF", 25);
	}

	/// <summary>
	/// Opens the privacy URL the same way, titled with the localized personal-law text.
	/// </summary>
	void ClickPersonal()
	{
		soundManager.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		AppManager.WebViewSettting(ApiManager.UrlPrivacy, appManager.GetSystemText("personal_law"), "00CCFF", 25);
	}
	#endregion

	[Beebyte.Obfuscator.SkipRename]
	protected override IEnumerator TouchScreenStateEnter() {

		// 대기 터치그룹 표시, 업적 버튼 상태설정
		transGroup.gameObject.SetActive (true);
		SetGoogleAchevieEnable(nativeManager.GPGSIsAuthenticated());
		
		StartCoroutine(base.TouchScreenStateEnter());
		yield break;
	}
	
	[Beebyte.Obfuscator.SkipRename]
	protected override IEnumerator LoadingStateEnter() {

		// API 진행표시 막기
		apiManager.ShowProgress = false;
		
		// 타이틀 화면 삭제
		float delay = 1.2f;
		
		ParticlesAlpha[] ps = null;
		HOTween.To (ui_intro, delay, "alpha", 0f);
		ps = ui_intro.GetComponentsInChildren<ParticlesAlpha> (true);
		for (int i = 0; i < ps.Length; i++) {
			HOTween.To(ps[i], delay, "alpha", 0f);
		}
		
		yield return new WaitForSeconds(delay);
		ui_intro.gameObject.SetActive(false);
		// Alpha is restored after hiding so the panel is opaque again if it is reactivated.
		ui_intro.alpha = 1.0f;
		
		// 다음단계로 진행
		OnBaseStateResult(true, 0);
		yield break;
	}

	#region login_lantelio_sdk

	[Beebyte.Obfuscator.SkipRename]
	IEnumerator LoginLantelioSDKStateEnter()
	{
		UIPopupBase popup = UIPopupBase.Push("ui_popup_login_choice");
		popup.PopupTitle = appManager.GetSystemText("select_login_platform");
		popup.BGAlpha = 0;
		popup.IsKeyBackUsed = false;
		popup.onPopupMessage = (UIPopupBase popupBase) => {

			if (popupBase.popupParam.msg == UIPopupMsg.Custom)
			{
				UIPopupBase.Pop(popupBase);

				LANTELIO_LOGIN_PROVIDER_TYPE provider = LANTELIO_LOGIN_PROVIDER_TYPE.GUEST;

				switch(popupBase.popupParam.param)
				{
				case 1:
					provider = LANTELIO_LOGIN_PROVIDER_TYPE.GOOGLE;
					break;
				case 2:
					provider = LANTELIO_LOGIN_PROVIDER_TYPE.LANTELIO;
					break;
				case 3:
					// 게스트 로그인인 경우 알림창
					UIPopupBase agreedBase = UIPopupBase.Push(UIPopupPrefab.OkCancel);
					agreedBase.PopupText = appManager.GetSystemText("text_guest_agreed");
					agreedBase.onPopupMessage = (UIPopupBase agreedPopup) => {
						if (agreedPopup.popupParam.msg == UIPopupMsg.Ok)
						{
							nativeManager.ADBrixFirstTimeExperience(ADBrixEvent.LOGIN_GUEST);
							CurrentState = State.CreateAccountState;
						}
						else
						{
							CurrentState = State.LoginStartState;
						}
						UIPopupBase.Pop(agreedPopup);
					};
					return;
				}
			
				// On success, LoginStartState runs the server login again with the new token. On
				// failure, the saved user id is cleared, the user is logged out and the Intro
				// scene is reloaded.
				nativeManager.LantelioLoginOAuth(provider, (NativeMessage result) => {
					if (result.IsSuccess)
					{
		                // 로그인 정보 확인 -- 존재 하지 않음 -- 계정 생성 진행
		                CurrentState = State.LoginStartState;
					}
					// lantelioAuthAccessToken 발급 실패 시, 다시 시도해볼수 있게 다시 로그인 플로우 타게 수정
					else
					{
						SaveUserID = 0;
						appManager.UserLogout();
						SceneHelper.LoadScene(SceneMode.Intro);
					}
				});
			}
		};
		
		yield break;
	}
	
	#endregion
	
	[Beebyte.Obfuscator.SkipRename]
	protected override IEnumerator ExitStateEnter() 
	{
		float delay = 1.2f;
		
		soundManager.FadeToVolume(audio_id, delay, 0, 0);
		
		// 타이틀: 알파 변경
		HOTween.To (ui_main_title.GetComponent<UIPanel>(), delay, "alpha", 0f);
		
		// 타이틀: 스프라이트 알파변경
		SpriteRenderer[] sprites = ui_main_title.GetComponentsInChildren<SpriteRenderer> ();
		for (int i = 0; i < sprites.Length; i++) {
			// Color is a struct, so this changes a copy; the tween target differs from the current
			// color only in alpha.
			Color color = sprites[i].color;
			color.a = 0;
			HOTween.To(sprites[i], delay, "color", color);
		}
		
		// 타이틀: 파티클 알파변경
		ParticlesAlpha[] particlesAlpha = ui_main_title.GetComponentsInChildren<ParticlesAlpha>(true);
		for (int i = 0; i < particlesAlpha.Length; i++) {
			HOTween.To(particlesAlpha[i], delay, "alpha", 0f);
		}
		
		yield return new WaitForSeconds(delay);
		
		// Resource 캐시 클리어
		ResourceHelper.ClearCache();

		MainGNBScene.loadGNBLayer = GNBLayerMode.GNB_Main;
		// 튜토리얼 리딱의 프롤로그 조건 체크 -> 메시지 전달 -> 프롤로그 수행
		if (TutorialManager.SetEventMessage(TutorialEvent.Prologue)) 
		{
			Singleton<NativeManager>.Instance.PTSendEventType(PartyTrackEvent.Flow_06_Prologue);
			// 프롤로그 화면으로 이동 -> 게임 인게임으로 이동
			SceneHelper.LoadScene(SceneMode.Prologue);
		}
		else 
		{
			SceneHelper.LoadScene(SceneMode.MainGNB);
		}
	}


	#region LANTELIO

	[Beebyte.Obfuscator.SkipRename]
	IEnumerator LantelioTokenCheckStateEnter()
	{
		// 만약 토큰이 없다면 새로 로그인 
		if (string.IsNullOrEmpty(nativeManager.LantelioAuthAccessToken))
		{
			CurrentState = State.LoginStartState;
		}
		else
		{
			nativeManager.LantelioTokenCheck((NativeMessage result) => 
			{
				if (result.IsSuccess)
				{
					// 계정이 없을 경우 계정 생성으로 이동, reqInfo에 아이디가 저장된 상태임
					CurrentState = State.LoginStartState;
				}
				else
				{
					// lantelioAuthAccessToken 발급 실패 시, 다시 시도해볼수 있게 다시 로그인 플로우 타게 수정
					SaveUserID = 0;
					appManager.UserLogout();
					SceneHelper.LoadScene(SceneMode.Intro);
				}
			});
		}
		
		yield break;
	}
	
	#endregion
	
	#region repair

	#region Transfer

	[Beebyte.Obfuscator.SkipRename]
	IEnumerator TransferStateEnter()
	{
		// GPGS 로그인 상태
		if (nativeManager.GPGSIsAuthenticated())
		{
			PopupRestoreEnterID(State.LoadingState, State.TouchScreenState );
			yield break;
		}
		
		// 로그인 후 팝업창 선택
		nativeManager.GPGSLogin((bool is_success) => {

			if (!is_success)
			{
				UIPopupBase popup = UIPopupBase.Push ("ui_popup_common_ok");
				popup.PopupText = appManager.GetSystemText("backup_restore_fail");
				popup.onPopupMessage = (UIPopupBase popupBase) => {
					UIPopupBase.Pop(popupBase);
					CurrentState = State.TouchScreenState;
				};
				return;
			}
			
			PopupRestoreEnterID( State.LoadingState, State.TouchScreenState );
			
		}, false);
	}
	
	/// <summary>
	/// The user types an account number, the identity of restore_platform is fetched, the backup
	/// search API is called, and a match opens the confirm popup. Cancel goes to failState.
	/// bg_alpha also controls the background of the no-match popup. For Game Center with a null id
	/// nothing is called, so the popup stays open.
	/// </summary>
	void PopupRestoreEnterID(State successState, State failState, bool bg_alpha = true) {
		
		// account with pretty number select
		UIPopupCommonTitle popup = (UIPopupCommonTitle)UIPopupBase.Push("ui_popup_restore_id");
		popup.popupTween = UIPopupTween.None;
		popup.BGEnable = bg_alpha;
		popup.PopupTitle = appManager.GetSystemText("enter_id");
		popup.PopupText = string.Empty;
		popup.PopupDesc = appManager.GetSystemText("text_enter_number");
		popup.onPopupMessage = (UIPopupBase popupBase) => {
			if (popupBase.popupParam.msg == UIPopupMsg.Cancel)
			{
				UIPopupBase.Pop(popupBase);
				CurrentState = failState;
				return;
			}
			
			string s = popupBase.PopupText;
			// The input must be digits only, at least two of them. For example "7" or "12a" are
			// rejected and the field is cleared, as is a number too large for a long.
			long search_user_oid;
			if (!Regex.IsMatch(s, @"^[0-9]{2,}$") || !long.TryParse(s, out search_user_oid))
			{
				string msg = appManager.GetSystemText("text_enter_number");
				UIToastMessage.ShowMessage(msg, UIToastMessage.AlignMode.Top, 2f);
				popup.PopupText = string.Empty;
				return;
			}
			
			// Takes the platform, the primary account id and a sub id. An empty primary id shows a
			// failure popup whose OK closes both the ID popup and itself.
			System.Action<BackupPlatform, string, string> action_backup = (BackupPlatform platform, string email, string sub_id) => { 
				
				string account_id = email;
				string account_id_sub = sub_id;
				
				if (string.IsNullOrEmpty(account_id))
				{
					UIPopupBase restore_popup = UIPopupBase.Push ("ui_popup_common_ok");
					restore_popup.PopupText = appManager.GetSystemText("backup_restore_fail");
					restore_popup.onPopupMessage = (UIPopupBase restore_popup_base) => {
						UIPopupBase.Pop(popupBase); // id 팝업
						UIPopupBase.Pop(restore_popup_base); // restore 팝업
						CurrentState = failState;
					};
					return;
				}
				
				apiManager.ShowProgress = true;
				StartCoroutine(apiManager.ApiBackupUserSearch(platform, search_user_oid, account_id, account_id_sub, (ApiUserSearchInfo userSearch, ApiHttpResult result) => { 
					
					apiManager.ShowProgress = false;
					
					// An HTTP status error leaves the ID popup open and the state unchanged.
					if (result.isHttpStatusError) { 
						return;
					}
					
					UIPopupBase.Pop(popupBase); // close popup pretty number
					
					if (result.isApiError || userSearch == null) {
						
						UIPopupBase already_popup = UIPopupBase.Push(UIPopupPrefab.Ok);
						already_popup.BGEnable = bg_alpha;
						already_popup.PopupText = appManager.GetSystemText("restore_match_fail");
						already_popup.onPopupMessage = (UIPopupBase already_popup_base) => {
							UIPopupBase.Pop(already_popup_base); // close popup already
							CurrentState = failState;
						};
						return;
					}
					
					// user_level becomes rank, which fills the confirm message.
					ApiRestoreAccountInfo restoreInfo = new ApiRestoreAccountInfo();
					restoreInfo.user_oid = userSearch.user_oid;
					restoreInfo.nickname = userSearch.nickname;
					restoreInfo.rank = userSearch.user_level;
					
					PopupRestoreIDConfirm(successState, failState, account_id, account_id_sub, restoreInfo, bg_alpha);
				}));
			};
			
			if (restore_platform == BackupPlatform.Google)
			{
				nativeManager.GPGSAccountEmail((string email) => { 
					// Google passes the email and the GPGS account id. Facebook passes the email
					// and the user id. Game Center passes its id for both.
					action_backup.Invoke(restore_platform, email, nativeManager.GPGSAccountID());
				});
			}
			else if (restore_platform == BackupPlatform.Facebook)
			{
				apiManager.ShowProgress = true;
				nativeManager.FBGetUserProfile((bool is_success) => { 
					
					apiManager.ShowProgress = false;
					
					action_backup.Invoke(restore_platform, nativeManager.FBUserEmail, nativeManager.FBUserID);
				});
			}
			else if (restore_platform == BackupPlatform.GameCenter)
			{
				string game_center_id = nativeManager.GetGameCenterID();
				if (game_center_id != null)
				{
					action_backup.Invoke(restore_platform, game_center_id, game_center_id);
				}
			}
		};
	}
	
	/// <summary>
	/// The message is formatted with user oid, nickname and rank, and the buttons are relabeled
	/// yes/no. OK calls the restore API. An HTTP error goes quietly to failState, an API error
	/// shows the error popup first, and success stores the restored oid in SaveUserID and moves to
	/// successState.
	/// </summary>
	void PopupRestoreIDConfirm(State successState, State failState,  string account_id, string account_id_sub, ApiRestoreAccountInfo restore_info, bool bg_alpha = false)
	{
		UIPopupBase popupBase = UIPopupBase.Push("ui_popup_title_ok_cancel");
		popupBase.popupTween = UIPopupTween.Tween;
		popupBase.BGEnable = bg_alpha;
		popupBase.PopupTitle = appManager.GetSystemText("restore_confirm_title");
		popupBase.PopupText = string.Format (appManager.GetSystemText("restore_confirm_msg"), restore_info.user_oid, restore_info.nickname, restore_info.rank);
		popupBase.transform.FindChild("btn_ok/Label").GetComponent<UILabel>().text = appManager.GetSystemText("btn_yes");
		popupBase.transform.FindChild("btn_cancel/Label").GetComponent<UILabel>().text = appManager.GetSystemText("btn_no");
		popupBase.onPopupMessage = (UIPopupBase popup) => {
			if (popup.popupParam.msg == UIPopupMsg.Cancel)
			{
				UIPopupBase.Pop(popup);
				CurrentState = failState;
				return;
			}
			
			apiManager.ShowProgress = true;
			StartCoroutine(apiManager.ApiAccountRestore(restore_platform, restore_info.user_oid, account_id, account_id_sub, (ApiHttpResult result) => {
				apiManager.ShowProgress = false;
				UIPopupBase.Pop(popup);
				if (result.isHttpStatusError) {
					CurrentState = failState;
					return;
				}
				
				if (result.isApiError) {
					apiManager.ShowApiErrorPopup(result, (UIPopupBase popupFail) => {
						CurrentState = failState;
					});
					return;
				}

				SaveUserID = restore_info.user_oid;
				CurrentState = successState;
			}));
		};
	}
	
	#endregion
	
	[Beebyte.Obfuscator.SkipRename]
	IEnumerator RestoreBackupStateEnter()
	{
		// 팝업창
		UIPopupBase popup = GetPopupRestore();
		popup.BGEnable = false;
		popup.onPopupMessage = (UIPopupBase popupBase) => {
			UIPopupBase.Pop(popupBase);
			if (popupBase.popupParam.msg == UIPopupMsg.Cancel)
			{
				CurrentState = State.CreateAccountState;
			}
			else if (popupBase.popupParam.msg == UIPopupMsg.Ok)
			{
				RestorePlatformSelected();
			}
		};

		yield break;
	}
	
	void RestorePlatformSelected()
	{
		// The Game Center option is hidden here. A Custom result stores the platform and continues
		// to login; anything else creates a new account instead.
		UIPopupBase popup = UIPopupBase.Push("ui_popup_platform_choice");
		
		// gamecenter btn group 삭제요청 
		Transform gamecenter_btn = popup.transform.FindChild("btn_group/btn_gamecenter");
		gamecenter_btn.gameObject.SetActive(false);

		popup.PopupTitle = appManager.GetSystemText("select_login_platform");
		popup.onPopupMessage = (UIPopupBase popupBase) => {
			
			UIPopupBase.Pop(popupBase);
			
			if (popupBase.popupParam.msg == UIPopupMsg.Custom)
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

	[Beebyte.Obfuscator.SkipRename]
	IEnumerator RestoreLoginStateEnter()
	{
		if (restore_platform == BackupPlatform.Google)
		{
			if (nativeManager.GPGSIsAuthenticated())
			{
				RestoreLoginPlatform(true);
				yield break;
			}
			
			nativeManager.GPGSLogin((bool is_success) => {
				RestoreLoginPlatform(nativeManager.GPGSIsAuthenticated());
			}, false);
		}
		
		else if (restore_platform == BackupPlatform.Facebook)
		{
			if (nativeManager.FBIsLoggedIn)
			{
				RestoreLoginPlatform(true);
				yield break;
			}
			
			nativeManager.FBLoginWithReadPermissions((bool is_success) => {
				RestoreLoginPlatform(is_success);
			});
		}
		
		else if (restore_platform == BackupPlatform.GameCenter)
		{
			nativeManager.GameCenterAuthenticate((bool is_success) => {
				RestoreLoginPlatform(is_success);
			}, false);
			
		}
		
		yield break;
	}
	
	/// <summary>
	/// A failed login shows a popup that leads to account creation. Otherwise the platform identity
	/// is gathered the same way as for ID entry.
	/// </summary>
	void RestoreLoginPlatform(bool is_login)
	{
		if (!is_login)
		{
			UIPopupBase popup = UIPopupBase.Push ("ui_popup_common_ok");
			popup.PopupText = appManager.GetSystemText("backup_restore_fail");
			popup.onPopupMessage = (UIPopupBase popupBase) => {
				UIPopupBase.Pop(popupBase);
				CurrentState = State.CreateAccountState;
			};
			return;
		}
		
		if (restore_platform == BackupPlatform.Google)
		{
			nativeManager.GPGSAccountEmail((string email) => {
				RestorePlatformAccountList(restore_platform, email, nativeManager.GPGSAccountID());
			});
		}
		else if (restore_platform == BackupPlatform.Facebook)
		{
			nativeManager.FBGetUserProfile((bool is_success) => {
				RestorePlatformAccountList(restore_platform, nativeManager.FBUserEmail, nativeManager.FBUserID);
			});
		}
		else if (restore_platform == BackupPlatform.GameCenter)
		{
			string game_center_id = nativeManager.GetGameCenterID();
			if (game_center_id != null)
			{
				RestorePlatformAccountList(restore_platform, game_center_id, game_center_id);
			}
		}
	}
	
	/// <summary>
	/// Lists the backup accounts linked to the platform identity, and every error path goes to
	/// CreateAccountState. Confirming a listed account restores it and then returns to
	/// LoginStartState, so login runs again for the restored user.
	/// </summary>
	void RestorePlatformAccountList(BackupPlatform platform, string platform_id, string platform_sub)
	{
		apiManager.ShowProgress = true;
		StartCoroutine(apiManager.ApiBackupAccountList(platform, platform_id, platform_sub, (List<ApiRestoreAccountInfo> restoreAccountList, ApiHttpResult result) => { 
			apiManager.ShowProgress = false;
			if (result.isHttpStatusError) {
				CurrentState = State.CreateAccountState;
				return;
			}
			
			if (result.isApiError || restoreAccountList == null) {
				apiManager.ShowApiErrorPopup(result, (UIPopupBase popupFail) => { 
					CurrentState = State.CreateAccountState;
				});
				return;
			}
			
			UIPopupRestoreList popup = (UIPopupRestoreList)UIPopupBase.Push("ui_popup_restore_list");
			popup.SetRestoreListData(restoreAccountList);
			popup.onPopupMessage = (UIPopupBase popupBase) => {
				UIPopupBase.Pop(popupBase);
				if (popupBase.popupParam.msg != UIPopupMsg.Ok)
				{
					CurrentState = State.CreateAccountState;
				}
				else
				{
					PopupRestoreIDConfirm(State.LoginStartState, State.CreateAccountState, platform_id, platform_sub, popup.SelectedInfo);
				}
			};
		}));
	}
	#endregion
	

	[Beebyte.Obfuscator.SkipRename]
	IEnumerator GameAgreedStateEnter()
	{
		if (PlayerPrefs.GetString ("GameAgree") != "GameAgree")
		{
			// 최초 실행 팝업 생성
			UIPopupAgreed popupAgreed = UIPopupAgreed.Push();
			popupAgreed.IsKeyBackUsed = false;
			popupAgreed.onPopupMessage = (UIPopupBase popupBase) => {

				if(popupBase.popupParam.msg == UIPopupMsg.Ok)
				{
					// 동의를 함 PlayerPrefs에 저장 
					PlayerPrefs.SetString ("GameAgree", "GameAgree");
					UIPopupBase.Pop(popupBase);

					GameAgreedPopup();
				}

			};
		}
		else
		{
			// 동의를 이미 했기 때문에 다음 스테이트로 
			CurrentState = State.LoadingState;
		}

		yield return null;
	}

	// 게임 약관 & 동의 팝업
	void GameAgreedPopup () {
		string agreed_msg = appManager.GetSystemText("agreed_msg");
		System.DateTime date = Singleton<TimeManager>.Instance.Now;
		
		UIPopupBase popupBase = UIPopupBase.Push(UIPopupPrefab.Ok);
		popupBase.IsKeyBackUsed = false;
		popupBase.PopupText = string.Format(agreed_msg, date.Year, date.Month, date.Day);
		popupBase.onPopupMessage = (UIPopupBase popup) => {
			UIPopupBase.Pop(popup);
			CurrentState = IntroBaseKorea.State.LoadingState;
		};
	}
}
