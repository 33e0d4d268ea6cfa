using System;
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// IntroBaseChina
/// </summary>
public class IntroBaseChina : IntroBase
{
	[SerializeField]
	private string[] asset_name_list;

	// 회원가입 후 로그인 여부
	private bool auth_create_flow;

	#region Intro State Enum

	/// <summary>
	/// State
	/// </summary>
	[Beebyte.Obfuscator.Skip]
	public enum State
	{
		StartState,					// 시작
		TouchScreenState,			// 터치 대기
		GameVersionCheckState,		// 버전 체크
		AuthSignCheckState,			// 서버에 인증 로그인 확인
		AuthSignSelectState,		// 인증 로그인 선택
		PopupAuthSignInState,		// 로그인 팝업
		PopupAuthSignUpState,		// 회원가입 팝업
		PopupAuthFindPasswordState,	// 비밀번호 찾기 팝업
		AuthSignCompleteState,		// 인증 로그인 완료

		LoadingState,				// 로비 진입 대기
		LoginStartState,			// 로그인
		CreateAccountState,			// 계정 생성
		RestoreBackupState,			// 백업된 데이터 불러오기 여부
		RestoreLoginState,			// 백업 계정으로 로그인
		NewVersionState,			// 새버전 확인 팝업

		AssetBundleLoadState,		// 에셋번들 로드
		LoadUserInfoState,			// 서버 유저 정보 로드
		LoadGameDataState,			// 서버 게임 데이터 로드
		CheckSaveGameState,			// 세이브 데이터 체크
		CompleteState,				// 완료

		NetworkErrorState,			// 통신 에러
		ExitState,					// 로비 진입
	}

	#endregion // Intro State Enum

	#region MonoBehaviour

	/// <summary>
	/// OnAwake
	/// </summary>
	protected override void OnAwake()
	{
		// 베이스 호출
		base.OnAwake();

		// 구글로그인
		ui_user_id.gameObject.SetActive(false);
		btn_google.gameObject.SetActive(false);
		btn_gamecenter.gameObject.SetActive(false);

		// 로그아웃
		btn_transfer.gameObject.SetActive(false);
		btn_logout.gameObject.SetActive(false);

		// 타이틀
		FGEventListener.Get(ui_background.gameObject).onClick = OnClickTitleBackground;
		FGEventListener.Get(btn_login_gamecenter).onClick = OnClickBtnLoginGameCenter;
		FGEventListener.Get(btn_login_self).onClick = OnClickBtnLoginQUADEVAN;

		// 시작
		CurrentState = State.StartState;
	}

	/// <summary>
	/// OnBackKey
	/// </summary>
	protected override void OnBackKey()
	{
		// The back key only opens the exit popup on the title touch screen. In every other state
		// it is ignored, so popups and network calls are not interrupted.
		if (CurrentState.Equals(State.TouchScreenState))
		{
			// 종료 팝업
			appManager.ExitGamePopup();
		}
	}

	#endregion // MonoBehaviour

	#region State Step

	/// <summary>
	/// OnBaseStateResult
	/// </summary>
	/// <param name="_is_success"></param>
	/// <param name="_error_code"></param>
	protected override void OnBaseStateResult(bool _is_success, int _error_code)
	{
		if (CurrentState.Equals(State.StartState))
		{
			// 시작
			CurrentState = State.TouchScreenState;
		}
		else if (CurrentState.Equals(State.GameVersionCheckState))
		{
			// 버전 체크
			if (_is_success == true)
			{
				// On success, an error code of 0 means the client is current. Any other code shows
				// the new-version popup rather than an error.
				if (_error_code == 0)
				{
					// 최신 버전
					CurrentState = State.AuthSignCheckState;
				}
				else
				{
					// 새버전
					CurrentState = State.NewVersionState;
				}
			}
			else
			{
				// 통신 에러
				CurrentState = State.NetworkErrorState;
			}
		}
		else if (CurrentState.Equals(State.LoadingState))
		{
			// 로딩
			CurrentState = State.LoginStartState;
		}
		else if (CurrentState.Equals(State.LoginStartState))
		{
			// 최초 로그인
			if (_is_success == true)
			{
				// Code 1007 from the login step means the account has no data and must be created;
				// any other code on success goes on to loading.
				if (_error_code == 1007)
				{
					// 데이터 없음 : 계정 생성 플로우
					CurrentState = State.CreateAccountState;
				}
				else if(_is_success == true)
				{
					// 에셋번들, 게임데이터 로딩
					CurrentState = State.AssetBundleLoadState;
				}
			}
			else
			{
				// 통신 에러
				CurrentState = State.NetworkErrorState;
			}
		}
		else if (CurrentState.Equals(State.CreateAccountState))
		{
			// 계정 생성
			if (_is_success == true && _error_code == 0)
			{
				// 계정 생성후 에셋번들, 게임데이터 로딩
				CurrentState = State.AssetBundleLoadState;
			}
			else
			{
				// 에러
				CurrentState = State.RestoreBackupState;
			}
		}
		else if (CurrentState.Equals(State.AssetBundleLoadState))
		{
			// 에셋번들 로드
			CurrentState = State.LoadUserInfoState;
		}
		else if (CurrentState.Equals(State.LoadUserInfoState))
		{
			if (_is_success == true)
			{
				// Code 1 here means the server has no user record, which sends the flow back to
				// account creation before game data can load.
				if(_error_code == 1)
				{
					// 계정 생성 플로우
					CurrentState = State.CreateAccountState;
				}
				else
				{
					// 유저 로드 성공. 게임 데이터 로드
					CurrentState = State.LoadGameDataState;
				}					
			}
			else
			{
				// 통신 에러
				CurrentState = State.NetworkErrorState;
			}
		}
		else if (CurrentState.Equals(State.LoadGameDataState))
		{
			// 게임 데이터 로드
			CurrentState = State.CheckSaveGameState;
		}
		else if (CurrentState.Equals(State.CheckSaveGameState))
		{
			// 게임 데이터 로드 성공
			CurrentState = State.ExitState;
		}
	}

	#endregion // State Step

	#region MonoBehaviour

	/// <summary>
	/// OnDestroy
	/// </summary>
	public void OnDestroy()
	{
	}

	#endregion // MonoBehaviour

	#region BUTTON EVENT

	/// <summary>
	/// OnClickTitleBackground
	/// </summary>
	private void OnClickTitleBackground()
	{
		// Touches on the background are ignored outside the touch-wait state, so the version check
		// starts only once.
		if (CurrentState.Equals(State.TouchScreenState) == false) return;

		soundManager.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);

		// 버전체크
		CurrentState = State.GameVersionCheckState;
	}

	/// <summary>
	/// OnClickBtnLoginGameCenter
	/// </summary>
	private void OnClickBtnLoginGameCenter()
	{
		// Login buttons respond only while the sign-in choice is shown, which keeps repeated taps
		// from starting a second sign-in.
		if (CurrentState.Equals(State.AuthSignSelectState) == false) return;

		soundManager.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);

		// 로그인 실행
		Action exec_auth_login = () =>
		{
			string login_id = nativeManager.GetGameCenterID();
			apiManager.ShowProgress = true;
			nativeManager.AuthSignIn(AuthorizeType.GameCenter, login_id, null, (ApiHttpResult result) =>
			{
				apiManager.ShowProgress = false;

				// On a transport error, only the progress indicator is hidden. The state stays at
				// sign-in selection so the player can press again.
				if (result.isHttpStatusError == true)
				{
					// 통신 에러
					return;
				}

				// API 에러 처리
				if (result.isApiError == true)
				{
					apiManager.ShowApiErrorPopup(result, null);
					return;
				}

				// 로그인 성공 
				CurrentState = State.AuthSignCompleteState;
			});
		};


		// 로그인 여부
		if (nativeManager.IsGameCenterLogIn() == false)
		{
			// 게임센터 로그인 체크
			apiManager.ShowProgress = true;
			// If game-center sign-in is needed first, the progress indicator stays up across both
			// steps. It is hidden only on failure here or by the sign-in callback.
			nativeManager.GameCenterAuthenticate((bool is_success) =>
			{
				if (is_success == false)
				{
					apiManager.ShowProgress = false;

					// 로그인 실해시 팝업
					UIPopupBase popup = UIPopupBase.Push(UIPopupPrefab.Ok);
					popup.PopupText = dataManager.GetGameText("login_failed");
					popup.onPopupMessage = (UIPopupBase popupBase) =>
					{
						UIPopupBase.Pop(popupBase);
					};
				}
				else
				{
					exec_auth_login();
				}
			}, false);
		}
		else
		{
			exec_auth_login();
		}
	}

	/// <summary>
	/// OnClickBtnLoginQUADEVAN
	/// </summary>
	private void OnClickBtnLoginQUADEVAN()
	{
		if (CurrentState.Equals(State.AuthSignSelectState) == false) return;

		soundManager.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);

		// 로그인 팝업
		CurrentState = State.PopupAuthSignInState;
	}

	#endregion // BUTTON EVENT

	#region STATES

	/// <summary>
	/// TouchScreenStateEnter
	/// </summary>
	/// <returns></returns>
	[Beebyte.Obfuscator.SkipRename]
	protected override IEnumerator TouchScreenStateEnter()
	{
		transGroup.gameObject.SetActive(true);

		// The base enter routine runs as a separate coroutine after the transition group is shown,
		// and this one returns at once.
		StartCoroutine(base.TouchScreenStateEnter());
		
		yield break;

	}

	/// <summary>
	/// AuthSignCheckStateEnter
	/// </summary>
	/// <returns></returns>
	[Beebyte.Obfuscator.SkipRename]
	protected IEnumerator AuthSignCheckStateEnter()
	{
		ui_touch_screen.gameObject.SetActive(false);


		// 저장 token 여부 확인
		if (string.IsNullOrEmpty(nativeManager.AuthSignedToken))
		{
			// 로그인 선택
			CurrentState = State.AuthSignSelectState;
			yield break;
		}

		apiManager.ShowProgress = true;
		nativeManager.AuthRefresh((ApiHttpResult result) =>
		{
			apiManager.ShowProgress = false;

			// 통신 실패
			if (result.isHttpStatusError == true)
			{
				// 통신 에러
				CurrentState = State.NetworkErrorState;
				return;
			}

			// token 실패
			if (result.isApiError == true)
			{
				// 로그인 실패
				CurrentState = State.AuthSignSelectState;
				return;
			}

			// 로그인 성공
			CurrentState = State.AuthSignCompleteState;
		});

		yield break;
	}

	/// <summary>
	/// AuthSignSelectStateEnter
	/// </summary>
	/// <returns></returns>
	[Beebyte.Obfuscator.SkipRename]
	protected IEnumerator AuthSignSelectStateEnter()
	{
		btn_login_gamecenter.SetActive(false);
		btn_login_self.SetActive(true);

		// 위치조정
		btn_login_self.transform.SetLocalPositionY(-385f);

		yield break;
	}

	/// <summary>
	/// PopupAuthSignInStateEnter
	/// </summary>
	/// <returns></returns>
	[Beebyte.Obfuscator.SkipRename]
	protected IEnumerator PopupAuthSignInStateEnter()
	{
		// 팝업 출력
		UIPopupMemberLogin popup = (UIPopupMemberLogin)UIPopupBase.Push("ui_popup_member_login");

		// 팝업버튼
		popup.onClickButton = (UIPopupMemberLogin popup_auth, int param) =>
		{
			UIPopupMemberLogin.ButtonType button = (UIPopupMemberLogin.ButtonType)param;
			if (button == UIPopupMemberLogin.ButtonType.Login)
			{
				string id = popup_auth.ID;
				string password = popup_auth.Password;

				// ID 형식체크
				if (Regex.IsMatch(id, "^[a-zA-Z][a-zA-Z0-9]{3,11}$") == false)
				{
					string msg = appManager.GetSystemText("member_rule_id_msg");
					apiManager.ShowApiErrorPopup(-1, msg, null);
					return;
				}

				// 비밀번호 형식체크
				if (Regex.IsMatch(password, "^[a-zA-Z0-9!@#$%^&*()=+\\[\\]\\{\\},.;:<>/?_-]{6,12}$") == false)
				{
					string msg = appManager.GetSystemText("member_rule_pass_msg");
					apiManager.ShowApiErrorPopup(-1, msg, null);
					return;
				}

				// 로그인
				apiManager.ShowProgress = true;
				nativeManager.AuthSignIn(AuthorizeType.None, id, password, (ApiHttpResult result) =>
				{
					apiManager.ShowProgress = false;

					if (result.isHttpStatusError == true)
					{
						// 통신 에러
						return;
					}

					// API 에러 처리
					if (result.isApiError == true)
					{
						apiManager.ShowApiErrorPopup(result, null);
						return;
					}

					// 팝업 종료
					popup_auth.OnPopupCustom(param, null);
				});
			}
			else
			{
				// 팝업 종료
				popup_auth.OnPopupCustom(param, null);
			}
		};



		// Where the flow goes next depends on the button value the popup was closed with. Any
		// value not listed, such as close, returns to sign-in selection.
		popup.onPopupMessage = (UIPopupBase popupBase) =>
		{
			// 팝업 내리기
			UIPopupBase.Pop(popupBase);

			UIPopupMemberLogin.ButtonType button = (UIPopupMemberLogin.ButtonType)popupBase.popupParam.param;
			if (button == UIPopupMemberLogin.ButtonType.Login)
			{
				// 인증 로그인 완료
				CurrentState = State.AuthSignCompleteState;
			}
			else if (button == UIPopupMemberLogin.ButtonType.SignUp)
			{
				// 회원가입 팝업
				CurrentState = State.PopupAuthSignUpState;
			}
			else if (button == UIPopupMemberLogin.ButtonType.FindPassword)
			{
				// 비밀번호 찾기 팝업
				CurrentState = State.PopupAuthFindPasswordState;
			}
			else
			{
				// 로그인 선택
				CurrentState = State.AuthSignSelectState;
			}
		};

		yield break;
	}

	/// <summary>
	/// PopupAuthSignUpStateEnter
	/// </summary>
	/// <returns></returns>
	[Beebyte.Obfuscator.SkipRename]
	protected IEnumerator PopupAuthSignUpStateEnter()
	{
		// 팝업 출력
		UIPopupMemberSignup popup = (UIPopupMemberSignup)UIPopupBase.Push("ui_popup_member_signup");

		// 팝업버튼
		popup.onClickButton = (UIPopupMemberSignup popup_auth, int param) =>
		{
			// 회원가입 버튼
			if (param == 1)
			{
				string id = popup_auth.ID;
				string password = popup_auth.Password;
				string pass_confirm = popup_auth.PasswordConfirm;
				string email = popup_auth.Email;

				// ID 형식체크
				if (Regex.IsMatch(id, "^[a-zA-Z][a-zA-Z0-9]{3,11}$") == false)
				{
					string msg = appManager.GetSystemText("member_rule_id_msg");
					apiManager.ShowApiErrorPopup(-1, msg, null);
					return;
				}

				// 비밀번호 형식체크
				if (Regex.IsMatch(password, "^[a-zA-Z0-9!@#$%^&*()=+\\[\\]\\{\\},.;:<>/?_-]{6,12}$") == false)
				{
					string msg = appManager.GetSystemText("member_rule_pass_msg");
					apiManager.ShowApiErrorPopup(-1, msg, null);
					return;
				}

				// 비밀번호 2차 체크
				if (string.Equals(password, pass_confirm) == false)
				{
					string msg = appManager.GetSystemText("member_rule_pass_same_msg");
					apiManager.ShowApiErrorPopup(-1, msg, null);
					return;
				}

				// 이메일 형식체크
				if (Regex.IsMatch(email, "^[a-zA-Z][a-zA-Z0-9\\._-]+@([a-zA-Z0-9_-]+)(\\.[0-9a-zA-Z_-]+){1,2}$") == false)
				{
					string msg = appManager.GetSystemText("member_rule_email_msg");
					apiManager.ShowApiErrorPopup(-1, msg, null);
					return;
				}

				// 회원 가입
				apiManager.ShowProgress = true;
				nativeManager.AuthSignUp(AuthorizeType.None, id, password, email, (ApiHttpResult result) =>
				{
					apiManager.ShowProgress = false;

					if (result.isHttpStatusError == true)
					{
						// 통신 에러
						return;
					}

					// API 에러 처리
					if (result.isApiError == true)
					{
						apiManager.ShowApiErrorPopup(result, null);
						return;
					}
					
					// 로그인 플로우
					auth_create_flow = true;

					// 팝업 종료
					popup_auth.OnPopupCustom(param, null);
				});
			}
			else
			{
				// 팝업 종료
				popup_auth.OnPopupCustom(param, null);
			}
		};

		// 팝업 닫기 이벤트
		popup.onPopupMessage = (UIPopupBase popupBase) =>
		{
			// 팝업 내리기
			UIPopupBase.Pop(popupBase);

			// A value of 0 returns to the login popup. Any other value, reached only after a
			// successful sign-up or through the other buttons, is treated as sign-up complete.
			if (popupBase.popupParam.param == 0)
			{
				// 로그인 팝업
				CurrentState = State.PopupAuthSignInState;
			}
			else
			{
				// 회원가입 완료
				CurrentState = State.AuthSignCompleteState;
			}
		};

		yield break;
	}

	/// <summary>
	/// PopupAuthFindPasswordStateEnter
	/// </summary>
	/// <returns></returns>
	[Beebyte.Obfuscator.SkipRename]
	protected IEnumerator PopupAuthFindPasswordStateEnter()
	{
		// 팝업 출력
		UIPopupMemberFindPass popup = (UIPopupMemberFindPass)UIPopupBase.Push("ui_popup_member_find_pass");

		// 팝업버튼
		popup.onClickButton = (UIPopupMemberFindPass popup_auth, int param) =>
		{
			// 발송 버튼
			if (param == 1)
			{
				string id = popup_auth.ID;
				string email = popup_auth.Email;

				// ID 형식체크
				if (Regex.IsMatch(id, "^[a-zA-Z][a-zA-Z0-9]{3,11}$") == false)
				{
					string msg = appManager.GetSystemText("member_rule_id_msg");
					apiManager.ShowApiErrorPopup(-1, msg, null);
					return;
				}

				// 이메일 형식체크
				if (Regex.IsMatch(email, "^[a-zA-Z][a-zA-Z0-9\\._-]+@([a-zA-Z0-9_-]+)(\\.[0-9a-zA-Z_-]+){1,2}$") == false)
				{
					string msg = appManager.GetSystemText("member_rule_email_msg");
					apiManager.ShowApiErrorPopup(-1, msg, null);
					return;
				}

				// 비밀번호 찾기
				apiManager.ShowProgress = true;
				nativeManager.AuthSendPassword(AuthorizeType.None, id, email, (ApiHttpResult result) =>
				{
					apiManager.ShowProgress = false;

					if (result.isHttpStatusError == true)
					{
						// 통신 에러
						return;
					}

					// API 에러 처리
					if (result.isApiError == true)
					{
						apiManager.ShowApiErrorPopup(result, null);
						return;
					}

					// 팝업 출력
					UIPopupBase popup_ok = UIPopupBase.Push(UIPopupPrefab.Ok);
					popup_ok.PopupText = appManager.GetSystemText("send_complete");
					// The find-password popup closes only after the player dismisses the
					// confirmation, and closing it always returns to the login popup.
					popup_ok.onPopupMessage = (UIPopupBase popupBase) =>
					{
						// 팝업 내리기
						UIPopupBase.Pop(popupBase);

						// 팝업 종료
						popup_auth.OnPopupCustom(param, null);
					};
				});
			}
			else
			{
				// 팝업 종료
				popup_auth.OnPopupCustom(param, null);
			}
		};

		// 팝업 닫기 이벤트
		popup.onPopupMessage = (UIPopupBase popupBase) =>
		{
			// 팝업 내리기
			UIPopupBase.Pop(popupBase);

			// 로그인 팝업
			CurrentState = State.PopupAuthSignInState;
		};

		yield break;
	}

	/// <summary>
	/// AuthSignCompleteStateEnter
	/// </summary>
	/// <returns></returns>
	[Beebyte.Obfuscator.SkipRename]
	protected IEnumerator AuthSignCompleteStateEnter()
	{
		// The signed-in game ID is copied to both this intro and the app manager, because the
		// login step decides between account creation and a normal login by whether it is 0.
		SaveUserID = nativeManager.AuthSignedGameID;
		appManager.saveUserID = SaveUserID;

		// 계정 정보 로딩
		CurrentState = State.LoadingState;

		yield break;
	}

	/// <summary>
	/// LoginStartStateEnter
	/// </summary>
	/// <returns></returns>
	[Beebyte.Obfuscator.SkipRename]
	protected override IEnumerator LoginStartStateEnter()
	{
		// The short delay lets the loading screen show before the result is reported.
		yield return new WaitForSeconds(0.2f);

		// 회원가입 및 로그인으로 바로 들어올 경우는 저장된 데이터가 없는것이기 때문에 바로 생성 플로우로 이동
		if (this.auth_create_flow == true || SaveUserID == 0)
		{
			// A just-finished sign-up, or no saved user ID (0), means there is no server data yet,
			// so this reports code 1007 to send the flow straight to account creation instead of a
			// normal login.
			OnBaseStateResult(true, 1007);
		}
		else
		{
			OnBaseStateResult(true, 0);
		}

		yield break;
	}

	/// <summary>
	/// AssetBundleLoadStateEnter
	/// </summary>
	/// <returns></returns>
	[Beebyte.Obfuscator.SkipRename]
	protected override IEnumerator AssetBundleLoadStateEnter()
	{
		UIPopupBase popup = GetPopupLoading();
		popup.PopupText = appManager.GetSystemText("game_data_check");

		string key_res_version = FGCrypt.GetMD5HashString("ResVersion");
		string save_res_version = PlayerPrefs.GetString(key_res_version);
		// The cached bundle version is kept under an MD5-hashed key. When the stored value differs
		// from "1.0.0", including on first run when nothing is stored, the whole asset bundle
		// cache is cleared before the new version is saved.
		if (string.Equals(save_res_version, "1.0.0") == false)
		{
			// 저장된 버전이 변경되었을 경우는 캐시 데이터 삭제 후 버젼 저장
			Caching.CleanCache();
			PlayerPrefs.SetString(key_res_version, "1.0.0");
		}

		// 에셋번들 리스트
		string str_path = AppManager.ResSystemDataPath + "AssetNameList";
		TextAsset textAsset = Resources.Load<TextAsset>(str_path);
		if (textAsset != null)
		{
			// The file holds one bundle name per line. A trailing newline leaves an empty last
			// entry, and "\r\n" endings leave a '\r' on each name.
			asset_name_list = textAsset.text.Split('\n');

			// 에셋 리스트 로드
			int hash_res_version = "1.0.0".GetHashCode();
			yield return StartCoroutine(assetManager.LoadStreamingAssetBundleList(asset_name_list, hash_res_version));
		}

		// This runs even when the text asset failed to load, so textAsset may be null here.
		Resources.UnloadAsset(textAsset);

		popup.PopupText = appManager.GetSystemText("game_config_load");
		yield return new WaitForSeconds(0.2f);

		// XML 테이블 로딩
		dataManager.loadedData = false;
		yield return StartCoroutine(dataManager.LoadData());

		// 사운드 로딩
		soundManager.LoadSound(false);

		// 다국어 리소스 로드
		LanguageCode langCode = (LanguageCode)AppManager.LanguageType;
		UILocaleTexture.SetLanguageCode(langCode);
		UILocaleSprite.LoadLocaleAtlas(langCode);

		// 성공
		OnBaseStateResult(true, 0);
	}
	#endregion // STATES
}
