/*
 * Connects game code to the Android activity, the Adbrix analytics plugin, Google Play Games,
 * Unity's Social API and the game's server API, and stores the results in shared fields. Sign-in
 * state is kept in authorizeSign and saved as encrypted JSON in PlayerPrefs. Lantelio replies and
 * purchase replies come in through the public string entry points, which wrap the text in a
 * NativeMessage and route it by type. Lantelio calls share one callback slot, nativeCallback. A
 * purchase runs in a fixed order: a server order is created, the store buy is started, the native
 * reply comes back, and IAPExecuteResult reports the result and clears the in-flight state. Init
 * must run before any member that uses mainActivity.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using com.ootii.Cameras;
using com.ootii.Input;
using GooglePlayGames;
using GooglePlayGames.OurUtils;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;
using IgaworksUnityAOS;
using Obfuscator = Beebyte.Obfuscator;

public class NativeManager : Singleton<NativeManager>
{
    public const string TUNE_ADVERTISER_ID = "YOUR_TUNE_ADVERTISER_ID";
    public const string TUNE_CONVERSION_KEY = "YOUR_TUNE_CONVERSION_KEY";
    public const string TUNE_PACKAGE_NAME = "com.lantezo.LGINNOA";

    public const string TUNE_EVENT_REGISTRATION = "registration";
    public const string TUNE_EVENT_PURCHASE = "purchase";
    public const string TUNE_EVENT_INSTALL = "Install";
    public const string TUNE_EVENT_OPNE = "OPNE";
    public const string TUNE_EVENT_UPDATE = "Update";
    public const string TUNE_EVENT_FIRST_GACHA1 = "First_gacha1";
    public const string TUNE_EVENT_FIRST_GACHA10 = "First_gacha10";
    public const string TUNE_EVENT_INVITE_10 = "Invite_10";
    public const string TUNE_EVENT_INVITE_20 = "Invite_20";
    public const string TUNE_EVENT_INVITE_40 = "Invite_40";
    public const string TUNE_EVENT_INVITE_60 = "Invite_60";
    public const string TUNE_EVENT_READNOVEL = "read Novel";
    public const string TUNE_EVENT_PAYUSER = "Pay_User";
    public const string TUNE_EVENT_TUTORIAL_CLEAR = "tutorial_clear";
    public const string TUNE_EVENT_LEVEL5_CLEAR = "level5_clear";
    public const string TUNE_EVENT_LEVEL10_CLEAR = "level10_clear";
    public const string TUNE_EVENT_LEVEL30_CLEAR = "level30_clear";

    [SerializeField]
    bool adbrix_endsession = false;

    [SerializeField]
    AuthorizeSign authorizeSign;

    [SerializeField]
    string lantelio_auth_accessToken;
    [SerializeField]
    string lantelio_provider_type;
    [SerializeField]
    string lantelio_Id;
    [SerializeField]
    string lantelio_nickName;

    /// <summary>
    /// Single callback slot that each Lantelio call overwrites, so a reply from OnLantelioMessage
    /// or TransferApiProcess goes only to the most recent caller.
    /// </summary>
    Action<NativeMessage> nativeCallback;

    /// <summary>
    /// Non-null while a purchase is in flight; IAPBuyProcess refuses to start another until
    /// IAPExecuteResult sets it and iap_callback back to null.
    /// </summary>
    IAPResult iap_result;
    Action<IAPResult> iap_callback;

    /// <summary>
    /// Set in Init from UnityPlayer.currentActivity; every Android call in this class goes through
    /// it, so those calls require Init to have run first.
    /// </summary>
    AndroidJavaObject mainActivity;

    /// <summary>
    /// Filled lazily by GetPlatformID and then reused, so the stored prefs value is read at most
    /// once per instance.
    /// </summary>
    string device_id;
    string push_token;

    /// <summary>
    /// PlayerPrefs key for the saved sign-in record, computed once as the MD5 hash string of a
    /// fixed label; both load and save use it.
    /// </summary>
    public readonly string HASH_USERAUTHORIZESIGN = FGCrypt.GetMD5HashString("UserAuthorizeSign");

    /// <summary>
    /// Listeners that OnEventMessage calls in order; AddEventListener keeps each delegate in the
    /// list once.
    /// </summary>
    List<NativeMessageDelegate> messageList = new List<NativeMessageDelegate>();

    public ApiAccountDevice accountDeviceData = new ApiAccountDevice(); // 디바이스 보드 관련

    #region ADBrix
    [Obfuscator.SkipAttribute]
    void ADBrixInit()
    {
        IgaworksUnityPluginAOS.InitPlugin();
    }
    void ADBrixAwake()
    {
    }

    void ADBrixOnDisable()
    {
    }

    void mOnReceiveDeferredLink(string deeplink)
    {
    }

    [Obfuscator.SkipRename]
    public void HandleDidReceiveDeeplink(string deepLink)
    {
    }

    void ADBrixStart()
    {
        IgaworksUnityPluginAOS.Common.setDeferredLinkListener();
        // Deferred links from the plugin are delivered to mOnReceiveDeferredLink from here on.
        IgaworksUnityPluginAOS.OnReceiveDeferredLink = mOnReceiveDeferredLink;
    }

    /// <summary>
    /// Unity passes true when the app goes to the background, which ends the analytics session;
    /// false on resume starts a new session.
    /// </summary>
    void ADBrixOnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            ADBrixEndSession();
        }
        else
        {
            IgaworksUnityPluginAOS.Common.startSession();
        }
    }

    public void ADBrixFirstTimeExperience(string string_value)
    {
        IgaworksUnityPluginAOS.Adbrix.firstTimeExperience(string_value);
    }
    /// <summary>
    /// The enum name is lowercased before sending, e.g. ADBrixEvent.LOGIN_COMPLETE is sent as
    /// "login_complete".
    /// </summary>
    public void ADBrixFirstTimeExperience(ADBrixEvent _event)
    {
        string _eventString = "no_event";
        _eventString = _event.ToString().ToLower();
        IgaworksUnityPluginAOS.Adbrix.firstTimeExperience(_eventString);
    }
    /// <summary>
    /// Currency is fixed to KRW, so _price is reported as a won amount regardless of the store's
    /// currency.
    /// </summary>
    public void ADBrixInAppPurchasing(string _orderID, string _productID, string _productName, double _price, int _quantity)
    {
        // KRW = won, USD = dollar, EUR = euro, JPY = yen

        IgaworksUnityPluginAOS.Adbrix.purchase(_orderID, _productID, _productName, _price, _quantity, IgaworksUnityPluginAOS.Adbrix.Currency.KR_KRW);
    }
    public void ADBrixRetention(string string_value)
    {
        IgaworksUnityPluginAOS.Adbrix.retention(string_value);
    }
    /// <summary>
    /// Same lowercasing of the enum name as ADBrixFirstTimeExperience before the retention event is
    /// sent.
    /// </summary>
    public void ADBrixRetention(ADBrixEvent _event)
    {
        string _eventString = "no_event";
        _eventString = _event.ToString().ToLower();
        IgaworksUnityPluginAOS.Adbrix.retention(_eventString);
    }

    public void ADBrixEndSession()
    {
        IgaworksUnityPluginAOS.Common.endSession();
        
    }
    #endregion

    #region AUTH

    /// <summary>
    /// Becomes true only after a successful refresh, sign-in or sign-up callback; loading a saved
    /// record in AuthInit leaves it false.
    /// </summary>
    public bool IsAuthSigned { get; private set; }
    /// <summary>
    /// Returns AuthorizeType.None when no record is held; the sibling getters return null or 0 in
    /// the same case.
    /// </summary>
    public AuthorizeType AuthSignedType
    {
        get
        {
            AuthorizeType auth_type = AuthorizeType.None;
            if(authorizeSign != null)
            {
                auth_type = authorizeSign.auth_type;
            }
            return auth_type;
        }
    }
    public string AuthSignedID
    {
        get
        {
            string auth_id = null;
            if(authorizeSign != null)
            {
                auth_id = authorizeSign.auth_id;
            }
            return auth_id;
        }
    }
    public string AuthSignedToken
    {
        get
        {
            string token = null;
            if (authorizeSign != null)
            {
                token = authorizeSign.token;
            }
            return token;
        }
    }

    public long AuthSignedGameID
    {
        get
        {
            long user_oid = 0;
            if (authorizeSign != null)
            {
                user_oid = authorizeSign.user_oid;
            }
            return user_oid;
        }
    }

    /// <summary>
    /// Restores the saved record but does not mark the user as signed in; AuthRefresh has to
    /// confirm the token with the server first.
    /// </summary>
    void AuthInit()
    {
        IsAuthSigned = false;
        authorizeSign = AuthUserAuthorizeLoad();
    }

    /// <summary>
    /// Clears the flag and the record, then saves null so the encrypted value under
    /// HASH_USERAUTHORIZESIGN is overwritten.
    /// </summary>
    public void AuthSignOut()
    {
        IsAuthSigned = false;
        authorizeSign = null;
        AuthUserAuthorizeSave(authorizeSign);
    }

    /// <summary>
    /// With no record or an empty token, the user is signed out and the callback gets an
    /// ApiHttpResult with code -1 and no request is made. A GameCenter record also needs a current
    /// Social login with the same id. Otherwise the token is sent to the server, and on success the
    /// record is rebuilt with the new access_token and the session's user_oid.
    /// </summary>
    public void AuthRefresh(Action<ApiHttpResult> callback)
    {
        // Held in a local so the lambda still reads the old type and id after authorizeSign is
        // replaced.
        AuthorizeSign user_authrize = authorizeSign;
        if (user_authrize == null || string.IsNullOrEmpty(user_authrize.token))
        {
            AuthSignOut();

            if (callback != null) callback(new ApiHttpResult(null, null, -1));
            return;
        }

        if (user_authrize.auth_type == AuthorizeType.GameCenter)
        {
            // Example: saved auth_id "A" while Social.localUser.id is "B", or no Game Center login
            // at all, gives a sign-out and a -1 result.
            if (!IsGameCenterLogIn() || !string.Equals(GetGameCenterID(), user_authrize.auth_id))
            {
                AuthSignOut();

                if (callback != null) callback(new ApiHttpResult(null, null, -1));
                return;
            }
        }

        StartCoroutine(Singleton<ApiManager>.Instance.ApiAuthRefreshToken(user_authrize.token, (ApiHttpResult result) => {
            bool is_success = result.isSuccess;
            if (is_success)
            {
                authorizeSign = new AuthorizeSign();
                authorizeSign.auth_type = user_authrize.auth_type;
                // user_oid is taken from AppManager's current session at the time the response
                // arrives, not from the old record.
                authorizeSign.user_oid = Singleton<AppManager>.Instance.userSession.user_oid;
                authorizeSign.auth_id = user_authrize.auth_id;
                authorizeSign.token = result.json["access_token"].ToString();
                AuthUserAuthorizeSave(authorizeSign);
                // GameCenter maps to account_gamecenter and every other type to account_none; this
                // is set only when the refresh succeeds.
                SetPlatformType(authorizeSign.auth_type == AuthorizeType.GameCenter ? PlatformType.account_gamecenter : PlatformType.account_none);
            }
            // Set on failure too, so a failed refresh leaves IsAuthSigned false but keeps the old
            // record in authorizeSign.
            IsAuthSigned = is_success;

            if (callback != null) callback(result);
        }));
    }

    public void AuthSignIn(AuthorizeType auth_type, string auth_id, string auth_pw, Action<ApiHttpResult> callback)
    {
        // The platform type is set before the request, so it changes even if sign-in fails.
        SetPlatformType(auth_type == AuthorizeType.GameCenter ? PlatformType.account_gamecenter : PlatformType.account_none);
        StartCoroutine(Singleton<ApiManager>.Instance.ApiAuthSignIn(auth_id, auth_pw, (ApiHttpResult result) => {
            bool is_success = result.isSuccess;
            if (is_success)
            {
                authorizeSign = new AuthorizeSign();
                authorizeSign.auth_type = auth_type;
                authorizeSign.user_oid = Singleton<AppManager>.Instance.userSession.user_oid;
                authorizeSign.auth_id = auth_id;
                // A successful response must contain access_token; its absence would throw inside
                // the callback before IsAuthSigned is updated.
                authorizeSign.token = result.json["access_token"].ToString();
                AuthUserAuthorizeSave(authorizeSign);
            }
            IsAuthSigned = is_success;

            if (callback != null) callback(result);
        }));
    }

    public void AuthSignUp(AuthorizeType auth_type, string auth_id, string auth_pw, string email, Action<ApiHttpResult> callback)
    {
        SetPlatformType(auth_type == AuthorizeType.GameCenter ? PlatformType.account_gamecenter : PlatformType.account_none);
        StartCoroutine(Singleton<ApiManager>.Instance.ApiAuthSignUp(auth_id, auth_pw, email, (ApiHttpResult result) => {
            bool is_success = result.isSuccess;
            if (is_success)
            {
                authorizeSign = new AuthorizeSign();
                authorizeSign.auth_type = auth_type;
                // Unlike sign-in, a new sign-up record stores user_oid 0 instead of reading it
                // from the session.
                authorizeSign.user_oid = 0;
                authorizeSign.auth_id = auth_id;
                authorizeSign.token = result.json["access_token"].ToString();
                AuthUserAuthorizeSave(authorizeSign);
            }
            IsAuthSigned = is_success;

            if (callback != null) callback(result);
        }));
    }

    public void AuthSendPassword(AuthorizeType auth_type, string id, string email, Action<ApiHttpResult> callback)
    {
        if (callback != null) callback(new ApiHttpResult(null, null, -1));
    }

    /// <summary>
    /// Reads the Base64 text, AES-decrypts it with FGCrypt.CryptDataKey and deserializes the JSON;
    /// a missing or empty value returns null.
    /// </summary>
    AuthorizeSign AuthUserAuthorizeLoad()
    {
        AuthorizeSign user_authrize = null;
        string encrypt_base64_json = PlayerPrefs.GetString(HASH_USERAUTHORIZESIGN);
        if (!string.IsNullOrEmpty(encrypt_base64_json))
        {
            string origin_json = FGCrypt.AesDecryptBase64(encrypt_base64_json, FGCrypt.CryptDataKey);
            user_authrize = JsonHelper.DeserializeObject<AuthorizeSign>(origin_json);
        }
        return user_authrize;
    }

    /// <summary>
    /// Reverses the load: serialize, encrypt, Base64. A null record writes null under the same key.
    /// </summary>
    void AuthUserAuthorizeSave(AuthorizeSign user_authrize)
    {
        string encrypt_base64_json = null;
        if (user_authrize != null)
        {
            string origin_json = JsonHelper.SerializeObject(user_authrize);
            encrypt_base64_json = FGCrypt.AesEncryptBase64(origin_json, FGCrypt.CryptDataKey);             // 암호화
        }
        PlayerPrefs.SetString(HASH_USERAUTHORIZESIGN, encrypt_base64_json);
    }

    #endregion


    #region Android

    public string GetUrlScheme()
    {
        // Asks the Android activity directly, so this needs mainActivity to be set by Init.
        return mainActivity.Call<string>("GetUrlScheme");
    }


    #region GOOGLE_API

    public bool CallGoogleApiConnected()
    {
        return false;
    }
    public void CallGoogleAutoLogin()
    {
    }

    public void CallGoogleAcountLogin()
    {
    }

    public void CallGoogleAcountLogout()
    {
    }

    public string CallGoogleAccountID()
    {
        return string.Empty;
    }

    public void CallGoogleAchevieShow()
    {
    }

    public void CallGoogleAchevieUnlock(string achieve_id)
    {
    }

    #endregion

    #region 메일/ 문자 발송/ 폰번호/ 이메일 가져오기
    public void CallPhoneNumber()
    {
    }

    public void CallContactEmail()
    {
    }

    public void CallSendSMS(string phone_number, string send_text)
    {
    }

    public void CallSendEmail(string email_address, string send_text)
    {
    }
    #endregion

    #region 알람
    public void CallAlarmRegister(DateTime date, string title, string message)
    {
        // The local DateTime is converted to UTC before taking the Unix timestamp, so the alarm
        // time does not depend on the device time zone.
        long alarm_time = TimeManager.GetUnixTimestamp(date.ToUniversalTime());
        
        AndroidJavaClass alarm_receive = new AndroidJavaClass("com.lannovia.common.AlarmReceive");
        // The activity, 0, the timestamp, the title and the message go to a static Java method;
        // CallAlarmCancelAll passes the same 0.
        alarm_receive.CallStatic("setAlarmRegister", this.mainActivity, 0, alarm_time, title, message);
    }

    public void CallAlarmCancelAll()
    {
        AndroidJavaClass alarm_receive = new AndroidJavaClass("com.lannovia.common.AlarmReceive");
        alarm_receive.CallStatic("alarmCancel", this.mainActivity, 0);
    }
    #endregion

    #endregion

    #region FACEBOOK API

    public bool FBInitialized {
		get {
            return false;
		}
	}

	public bool FBIsLoggedIn{
		get {
            return false;
		}
	}

	public string FBClientToken{
		get {
            return null;
		}
	}

	/// <summary>
	/// These are set by callers outside this class; FBLogout resets both to null.
	/// </summary>
	public string FBUserID{get;set;}
	public string FBUserEmail{get;set;}

	void FBInit()
	{
	}

	public void FBLoginWithReadPermissions(Action<bool> callback = null, IEnumerable<string> permissions = null)
	{
        if (callback != null) callback(false);
    }

	public void FBLogout()
	{
		FBUserID = null;
		FBUserEmail = null;
	}

	public void FBGetUserProfile(Action<bool> callback)
	{
        if (callback != null) callback(false);
    }

	#endregion

	#region LANTELIO API

	/// <summary>
	/// These properties read and write the serialized fields that OnLantelioMessage also fills from
	/// native replies.
	/// </summary>
	public string  LantelioProviderType
	{
		set{lantelio_provider_type = value;}
		get{return lantelio_provider_type;}
	}

	public string LantelioAuthAccessToken
	{
		set{lantelio_auth_accessToken = value;}
		get{return lantelio_auth_accessToken;}
	}

	public string LantelioID
	{
		set{lantelio_Id = value;}
		get{return lantelio_Id;}
	}

	public string LantelioNickName
	{
		get{return lantelio_nickName;}
	}

	/// <summary>
	/// LANTELIO and GOOGLE send the uppercase enum name to Java and store it lowercased, e.g.
	/// GOOGLE sends "GOOGLE" and stores "google". Any other value stores "guest" and returns
	/// without a native call, so the stored callback is not called.
	/// </summary>
	[Obfuscator.SkipAttribute]
	public void LantelioLoginOAuth(LANTELIO_LOGIN_PROVIDER_TYPE _providerType , Action<NativeMessage> callback)
	{
		nativeCallback = callback;
		string _providerString = "guest";
		switch(_providerType)
		{
		case LANTELIO_LOGIN_PROVIDER_TYPE.LANTELIO:
			_providerString = LANTELIO_LOGIN_PROVIDER_TYPE.LANTELIO.ToString();
			lantelio_provider_type = _providerString.ToLower().ToString();
			break;
		case LANTELIO_LOGIN_PROVIDER_TYPE.GOOGLE:
			_providerString = LANTELIO_LOGIN_PROVIDER_TYPE.GOOGLE.ToString();			
			lantelio_provider_type = _providerString.ToLower().ToString();
			break;
		default:
			lantelio_provider_type = _providerString;
			return;
		}

		mainActivity.Call("lantelioOAuthLogin", _providerString);		
	}

	/// <summary>
	/// With no provider or token, the callback gets a message with param1 = 0 right away, so it
	/// must not be null. Otherwise the reply comes back as a LantelioTokenCheck message through
	/// OnLantelioMessage.
	/// </summary>
	[Obfuscator.SkipAttribute]
	public void LantelioTokenCheck(Action<NativeMessage> callback)
	{
		nativeCallback = callback;
		if(lantelio_provider_type == null || lantelio_auth_accessToken == null)
		{
			var msg = new NativeMessage();
			msg.param1 = 0;
			callback(msg);	
			return;
		}
	    mainActivity.Call("lantelioTokenCheck", lantelio_provider_type,lantelio_auth_accessToken);		
		
	}
	
	[Obfuscator.SkipAttribute]
	public void LantelioTransferAcount(LANTELIO_LOGIN_PROVIDER_TYPE _providerType, Action<NativeMessage> callback)
	{
		nativeCallback = callback;
		// Sends the provider's enum name and the current user_oid as text; the reply comes back as
		// a LantelioTransferAcount message.
		mainActivity.Call("LantelioTransferGuestAcount" ,_providerType.ToString(), Singleton<AppManager>.Instance.userInfo.user_oid.ToString());
	}

	/// <summary>
	/// Called once the server has accepted the transfer; the native reply is routed as
	/// LantelioTransferComplete and goes to nativeCallback.
	/// </summary>
	[Obfuscator.SkipAttribute]	
	void LantelioTransSuccess()
	{
		mainActivity.Call("LantelioTransferCompleteAcount");
	}
	
	[Obfuscator.SkipAttribute]
	public void LantelioCommunity()
	{

		// With no access token, an OkCancel popup is shown instead, and the user info menu opens
		// only when popupParam.msg is 0.
		if(string.IsNullOrEmpty(lantelio_auth_accessToken))
		{
			UIPopupBase popup = UIPopupBase.Push (UIPopupPrefab.OkCancel);
			popup.PopupText = Singleton<DataManager>.Instance.GetGameText("text_need_lantelio_login");			
			popup.onPopupMessage = delegate(UIPopupBase popupBase) {
				UIPopupBase.Pop(popupBase);
				if(popupBase.popupParam.msg == 0)
				{
					UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Menu_UserInfo);
				}
			};
		}
		else
			mainActivity.Call("lantelioCommunity" ,Singleton<AppManager>.Instance.userInfo.nickname.ToString());
	}


	/// <summary>
	/// Second step of an account transfer. The progress indicator is shown during the server call
	/// and hidden on either result. On success the native side is told to finish; on failure
	/// nativeCallback gets param1 = 0 with the server text in data.
	/// </summary>
	public void TransferApiProcess()
	{
		Singleton<ApiManager>.Instance.ShowProgress = true;

		StartCoroutine (Singleton<ApiManager>.Instance.ApiTransferGuestAcount ((ApiHttpResult result) => {
			Singleton<ApiManager>.Instance.ShowProgress = false;
			if (result.isSuccess)
            {
				LantelioTransSuccess();
            }
            else
            {
				NativeMessage result_return = new NativeMessage();
				result_return.param1 = 0;
				result_return.data = result.text;
                nativeCallback(result_return);
            }
		}));

	}


	#region AOS CORE CALL FUNCTION
	/// <summary>
	/// nativeCallback must already be set by a Lantelio call before any native reply arrives.
	/// </summary>
	void ReturnCallback(NativeMessage _result)
	{
		nativeCallback (_result);
	}
	[Obfuscator.SkipRename]
	public void OnLantelioMessage(string param)
	{
		OnLantelioMessage (new NativeMessage (param));
	}
	/// <summary>
	/// A login success parses access_token, provider_type, user_id and nickname, saves only the
	/// token and provider in PlayerPrefs, sends a first-time event, and calls back whatever the
	/// result. A transfer success holds its callback until the server step. A failed token check
	/// clears the token, so the next LantelioTokenCheck returns early. Other types are ignored.
	/// </summary>
	void OnLantelioMessage(NativeMessage eventParam)
	{
		if (eventParam.type == NativeMessageType.LantelioLogin) {
			if (eventParam.IsSuccess) {
				var json = JObject.Parse(eventParam.data);
				lantelio_auth_accessToken = json ["access_token"].ToString ();
				lantelio_provider_type = json ["provider_type"].ToString ();
				lantelio_Id = json ["user_id"].ToString ();
				lantelio_nickName = json ["nickname"].ToString();

				PlayerPrefs.SetString("lantelio_auth_accessToken",lantelio_auth_accessToken);
				PlayerPrefs.SetString("lantelio_provider_type",lantelio_provider_type);
				PlayerPrefs.Save();

				ADBrixFirstTimeExperience(ADBrixEvent.LOGIN_COMPLETE);
			}
			else{
			}
			ReturnCallback(eventParam);

		}else if(eventParam.type == NativeMessageType.LantelioTransferAcount)
		{
			if(eventParam.IsSuccess)
			{
                var json = JObject.Parse(eventParam.data);
                lantelio_provider_type = json["provider_type"].ToString();
                // The transfer reply's transfer_token takes the place of the access token, so
                // later Lantelio calls use it.
                lantelio_auth_accessToken = json["transfer_token"].ToString();
                lantelio_Id = json["user_id"].ToString();
                lantelio_nickName = json["nickname"].ToString();
				TransferApiProcess();
			}
			else
			{
				ReturnCallback(eventParam);
			}
		}
		else if(eventParam.type == NativeMessageType.LantelioTransferComplete)
		{
			ReturnCallback(eventParam);
		}
		else if(eventParam.type == NativeMessageType.LantelioTokenCheck)
		{
			if(eventParam.IsSuccess)
			{
				lantelio_Id = eventParam.data;
			}
			else
			{
				lantelio_auth_accessToken = null;
			}
			ReturnCallback(eventParam);
		}
		else
		{

		}
	}
	#endregion

	#endregion

	#region GooglePlayGameServices

	void GPGSInit()
	{
	}

	public bool GPGSIsAuthenticated()
	{
		return PlayGamesPlatform.Instance.IsAuthenticated();
	}

	public string GPGSAccountID()
	{
		if( GPGSIsAuthenticated() ) {
			// The cast relies on the Play Games platform's local user being a PlayGamesLocalUser.
			PlayGamesLocalUser localUser = (PlayGamesLocalUser)PlayGamesPlatform.Instance.localUser;
			return localUser.id;
		}
		return null;
	}

	public void GPGSAccountEmail(Action<string> callback)
	{
		if (GPGSIsAuthenticated() == false) {
            if (callback != null) callback(null);
			return;
		}

		// The email callback is moved onto Unity's main thread with RunOnGameThread before the
		// caller's callback runs.
		PlayGamesPlatform.Instance.GetUserEmail((status, email) => {
			PlayGamesHelperObject.RunOnGameThread(() => {
                if (callback != null) callback(email);
            });
        });
	}

    public string GPGSAccountName()
    {
        if (GPGSIsAuthenticated())
        {
            ILocalUser localUser = PlayGamesPlatform.Instance.localUser;
            return localUser.userName;
        }
        return null;
    }

    public void GPGSLogin(Action<bool> callback, bool silent = false)
    {
        // As with the email lookup, the result is sent on to the caller on the game thread.
        PlayGamesPlatform.Instance.Authenticate((bool is_success) => {
			PlayGamesHelperObject.RunOnGameThread(() => {
				if(callback != null) callback(is_success);
			});
		}, silent);
    }

    public void GPGSLogout()
    {
        PlayGamesPlatform.Instance.SignOut();
    }

    #region Achievement Function
    public void GPGSAchievementsUIShow(System.Action<bool> callback)
    {
        PlayGamesPlatform.Instance.ShowAchievementsUI((UIStatus status) => {
            // The callback gets true only for NotAuthorized, and false for every other status,
            // including other errors.
            bool is_not_authorized = status == UIStatus.NotAuthorized;
            if (callback != null) callback(is_not_authorized);
        });
    }

    public void GPGSAchievementUnlock(string achieve_id)
    {
        // Reporting 100.0 percent progress unlocks the achievement; no completion callback is
        // passed.
        PlayGamesPlatform.Instance.ReportProgress(achieve_id, 100.0, null);
    }

    /// <summary>
    /// The step count is added to an incremental achievement; no completion callback is passed.
    /// </summary>
    public void GPGSAchievementStep(string achieve_id, int step)
    {
        PlayGamesPlatform.Instance.IncrementAchievement(achieve_id, step, null);
    }
    #endregion

    #endregion

    #region Game Center [iOS]

	public bool IsGameCenterLogIn()
	{
        return Social.localUser.authenticated;
	}

    public void GameCenterAuthenticate(Action<bool> callback, bool silent = false)
	{
		// GetInt returns 0 when "gamecenter" was never saved, so a silent attempt on first launch
		// fails at once without a prompt. Every real attempt saves 1 or 0 for the next silent
		// check.
		if( silent && PlayerPrefs.GetInt("gamecenter") == 0 ) {
            if (callback != null) callback(false);
            return;
        }

        Social.localUser.Authenticate((bool is_login) => {
			PlayerPrefs.SetInt("gamecenter", is_login ? 1 : 0);

            if (callback != null) callback(is_login);
        });
	}

	public string GetGameCenterID()
	{
        if (IsGameCenterLogIn()) {
            return Social.localUser.id;
        }
		return null;
	}
		
	public void ShowGameCenterAchievementsUI()
	{
		// Does nothing when no Game Center user is logged in; the same guard applies to unlocking
		// below.
		if( IsGameCenterLogIn() ) {
            Social.ShowAchievementsUI();
		}
	}

	public void GameCenterAchieveUnlock(string achievementID)
	{
        if (IsGameCenterLogIn()) {
            Social.ReportProgress(achievementID, 100.0, null);
		}
	}

	#endregion


	#region IAP API [PC/Android/IOS]

	#region Common In App Purchase 
	[Obfuscator.SkipRename]
	public void OnPurchaseMessage(string param)
	{
		OnPurchaseMessage (new NativeMessage (param));
	}

	/// <summary>
	/// Only InAppPurchase messages are handled. A success carries the receipt in data. A failure
	/// with param2 == -1 reports ConsumeFail, and any other failure cancels the server order first.
	/// </summary>
	void OnPurchaseMessage(NativeMessage eventParam)
	{
		if (eventParam.type != NativeMessageType.InAppPurchase) {
			return;
		}


		if (eventParam.IsSuccess) {
			OnPurchaseSuccess(eventParam.data);
		}
		else
        {
            if (eventParam.param2 == -1)
            { IAPExecuteResult(IAPResult.Status.ConsumeFail, 0, null); }
            else
                OnPurchaseCancel();
		}
	}



	public void IAPInit()
	{
	}

	/// <summary>
	/// Needs a purchase in flight, because it writes into iap_result. The callback runs before the
	/// state is cleared, so starting a new purchase inside the callback still returns early.
	/// </summary>
	void IAPExecuteResult(IAPResult.Status _status, int error_code, string error_msg)
	{
		iap_result.status = _status;
		iap_result.error_code = error_code;
		iap_result.error_msg = error_msg;

        if(iap_callback != null)
		    iap_callback(iap_result);

		iap_result = null;
		iap_callback = null;
	}

	/// <summary>
	/// Returns without calling callBack while another purchase is in flight. The server order is
	/// created from product_data.no; an error reports OrderFail, and a success saves order_no and
	/// starts the store purchase with that order number as payload.
	/// </summary>
	public void IAPBuyProcess(IAPProductData product_data, Action<IAPResult> callBack)
	{
		if (iap_result != null)
			return;

		iap_result = new IAPResult();
		iap_result.product_data = product_data;
		iap_callback = callBack;

		ApiManager api_manager = Singleton<ApiManager>.Instance;
		StartCoroutine (api_manager.ApiPurchaseOrderCreate (iap_result.product_data.no,  (string order_no, ApiHttpResult result) => {
			
			if( result.isError ) {
				IAPExecuteResult(IAPResult.Status.OrderFail, result.errorCode, result.errorMsg);
				return;
			}
			
			if ( result.isSuccess ) {
				iap_result.product_data.order_no = order_no;
				IAPBuyItem(iap_result.product_data.product_id, order_no);
			}
		}));
	}	
	#endregion

	#region AOS_In App Purchase
	private void IAPBuyItem(string strProductId, string dev_payload)
	{
		// The store call is made on the Android UI thread through runOnUiThread, not on Unity's
		// thread.
		RunOnUiThread(() =>
		{
			MainActivity.Call("AndroidBuyItem", strProductId, dev_payload);
		});			
	}

	/// <summary>
	/// Every path reports Cancel. An HTTP status error reports at once, an API error first shows
	/// the error popup and reports when it is closed, and a clean cancel reports with code 0.
	/// </summary>
	void OnPurchaseCancel()
	{
		ApiManager api_manager = Singleton<ApiManager>.Instance;
		StartCoroutine (api_manager.ApiPurchaseOrderCancel (iap_result.product_data.order_no, (ApiHttpResult result) => {
			
			if( result.isHttpStatusError ) {
				IAPExecuteResult(IAPResult.Status.Cancel, result.errorCode, result.errorMsg);
				return;
			}
			
			if( result.isApiError ) {
				api_manager.ShowApiErrorPopup(result, (UIPopupBase popupBase) => {
					IAPExecuteResult(IAPResult.Status.Cancel, result.errorCode, result.errorMsg);
				});
				return;
			}
			
			IAPExecuteResult(IAPResult.Status.Cancel, 0, null);
		}));
	}

	/// <summary>
	/// Ignored when no purchase is in flight. The receipt is Base64-encoded by FGCrypt before it is
	/// attached to product_data for the caller.
	/// </summary>
	void OnPurchaseSuccess(string receipt_data)
	{
		if( iap_result == null )
			return;

		string enc_receipt_data = FGCrypt.Base64Encrypt (receipt_data);
        iap_result.product_data.receipt_data = enc_receipt_data;
		
		
		
		IAPExecuteResult (IAPResult.Status.Success, 0, null);
	}
	#endregion

	#endregion


	#region PartyTrack API [Android/IOS]

	void PTInit()
	{
	    
	}

	#region Common	
    public void PTSetConfigure(string keyname, string svalue)
    {
    }

    /// <summary>
    /// An unparsable price falls back to 0.0, e.g. "1.99" gives 1.99 and "abc" gives 0.0.
    /// </summary>
    public void PTSendPayment(string item_name, string item_price)
    {
        double d_value = 0.0;
        double.TryParse(item_price, out d_value);
        PTSendPayment(item_name, d_value);
    }

	public void PTSendPayment(string item_name, double item_price)
	{

	}

	public void PTSendEventID(int event_id)
	{

	}

	public void PTSendEventName(string event_name)
	{
	}

	public void PTSendEventCustom(string event_name, string event_value)
	{
		
	}

    public void PTSendEventCustom(string event_name, int event_value)
    {

    }

	public void PTSendEventType(PartyTrackEvent event_type)
	{
		PTSendEventID((int)event_type);
	}

	/// <summary>
	/// Sends the custom event under the enum's name first, then the numeric event id.
	/// </summary>
	public void PTSendEventType(PartyTrackEvent event_type, int event_value)
	{
		PTSendEventCustom(event_type.ToString(), event_value);
		PTSendEventID((int)event_type);
	}

	public void PTSendEventType(PartyTrackEvent event_type, string event_value)
	{
		PTSendEventCustom(event_type.ToString(), event_value);
		PTSendEventID((int)event_type);
    }
    
	#endregion
	#endregion

	#region Tune Api [Android/IOS]
	void TuneInit()
	{

	}

	public void OnTuneApplicationPause(bool pauseStatus)
	{

	}

	public void SetTuneDebugMode(bool is_debug)
	{
	}

	public void TuneSendEvent(string event_name)
	{

	}

	public void TuneSendEventLevel(int prev_level, int now_level)
	{ 
					
	}

	public void TuneSendEventInvite(int invite_count)
	{  
					
	}

	#endregion

	public AndroidJavaObject MainActivity
	{
		get{
			return mainActivity;
		}
	}

	//   - startup functions -
	public override void Init() 
	{
		// The current activity is read from UnityPlayer's static field; this must come before any
		// other member that calls into mainActivity.
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		mainActivity = jc.GetStatic<AndroidJavaObject> ("currentActivity");

		IAPInit ();
		GPGSInit ();

		ADBrixInit ();


		// Startup resets the account platform to account_none; the auth methods change it later.
		SetPlatformType (PlatformType.account_none);

        accountDeviceData.Init ();
    }

	void Awake()
	{
		ADBrixAwake ();
	}

	void OnDisable()
	{
		ADBrixOnDisable ();
	}

	void Start()
	{
		ADBrixStart ();
	}
	void OnApplicationPause(bool pauseStatus)
	{
		ADBrixOnApplicationPause (pauseStatus);
	}

    /// <summary>
    /// Adding a delegate that is already in the list does nothing, so a listener is never called
    /// twice for one message.
    /// </summary>
    public void AddEventListener(NativeMessageDelegate massageDelegate)
    {
        if (!messageList.Contains(massageDelegate)) {
            messageList.Add(massageDelegate);
        }
    }

    public void RemoveEventListener(NativeMessageDelegate massageDelegate)
    {
        messageList.Remove(massageDelegate);
    }

    public bool IsOnStart()
    {
		// Reads a Java field on the activity, so this also needs Init to have run.
		return mainActivity.Get<bool>("is_on_start");
    }


    void RunOnUiThread(DelegateVoid runnable)
    {
        // Wraps the delegate in an AndroidJavaRunnable so the activity can run it on its UI
        // thread.
        MainActivity.Call("runOnUiThread", new AndroidJavaRunnable(runnable));
    }

    #region Native Message Event
    [Obfuscator.SkipRename]
    public void OnEventMessage(string param)
    {
        OnEventMessage(new NativeMessage(param));
    }

    [Obfuscator.SkipRename]
    public void OnEventMessage(NativeMessage eventParam)
    {
        if (eventParam.type == NativeMessageType.PushToken)
        {
            if (eventParam.IsSuccess)
            {
                SetPushToken(eventParam.data);
            }
            return;
        }

        for (int i = 0; i < messageList.Count; ++i)
        {
            if (messageList[i] != null)
                messageList[i](eventParam);
        }
    }
    #endregion


    #region ACCOUNT DEVICE

    public void SetPlatformType(PlatformType type)
    {
        accountDeviceData.account_platform = type;
    }

    public PlatformType GetPlatformType()
    {
        return accountDeviceData.account_platform;
    }

    /// <summary>
    /// Lookup order is the cached field, then the encrypted public prefs "DeviceID", then
    /// SystemInfo.deviceUniqueIdentifier, which is saved on first use. A stored value therefore
    /// keeps being returned even if the identifier changes later.
    /// </summary>
    public string GetPlatformID()
    {
        if( string.IsNullOrEmpty(device_id) ) {
            device_id = AppManager.GetPublicPrefsCrypt("DeviceID");
            if (string.IsNullOrEmpty(device_id)) {
                device_id = SystemInfo.deviceUniqueIdentifier;  // 플랫폼 ID 저장방식 uuid --> deviceUniqueIdentifier
                AppManager.SetPublicPrefsCrypt("DeviceID", device_id);
            }
        }
        return device_id;
    }

    public string GetDeviceID()
    {
        // Read fresh on every call without caching, so it can differ from GetPlatformID once a
        // different identifier has been stored.
        return SystemInfo.deviceUniqueIdentifier;
    }

    // 푸시 플랫폼 타입 GCM / APNs
	public PushPlatformType GetPushPlatform()
    {
        // The same push platform is returned on every device.
        return PushPlatformType.push_google;
    }

	public string GetOSVersion()
	{
		return SystemInfo.operatingSystem;
	}

    public void SetPushToken(string token)
    {
        // Kept locally for GetPushToken and also passed to accountDeviceData.
        push_token = token;
        accountDeviceData.SetPushID(push_token);
    }

    public string GetPushToken()
    {
        return push_token;
    }

    public string GetDeviceModel()
    {
        return SystemInfo.deviceModel;
    }

    public string GetDisplaySize()
    {
        // Pixel size as width x height, e.g. "1080x1920".
        return string.Format("{0}x{1}", Screen.width, Screen.height);
    }
    #endregion
}

// AUTH

[System.Serializable]
public class AuthorizeSign
{
    /// <summary>
    /// Serializable because it is saved as encrypted JSON by AuthUserAuthorizeSave.
    /// </summary>
    public AuthorizeType auth_type;
    public string auth_id;
    public string token;
    public long user_oid;
}

/// <summary>
/// no is the server-side product number used to create the order, and product_id is the store item.
/// order_no and receipt_data are filled in while the purchase runs.
/// </summary>
public class IAPProductData
{
	public int no;
	public string product_id;
	public string price;

	public string order_no;
	public string receipt_data;

	public IAPProductData(int _no, string _product_id, string _price)
	{
		no = _no;
		product_id = _product_id;
		price = _price;
	}
}

/// <summary>
/// One instance is built per purchase by IAPBuyProcess and handed to the caller's callback with
/// status, error code, message and product data.
/// </summary>
public class IAPResult
{
	[Obfuscator.SkipAttribute]
	public enum Status
	{
		None,
		Success,
		Cancel,
		OrderFail,
        ConsumeFail,
		CompleteFail,
	}

	public Status status;
    public int error_code;
    public string error_msg;
    public IAPProductData product_data;
}
