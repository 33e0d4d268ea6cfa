/*
 * Builds the main menu layer: it wires numbered buttons to handler methods found by name, hides
 * several of them, and binds the coupon button directly to the coupon handler. Handlers play a
 * touch sound, then open web views, other layers or popups, log out, or toggle the Facebook login;
 * one button opens the fan page through an app scheme with a web fallback. The Facebook label is
 * set in Awake and updated after login or logout.
 */
using UnityEngine;
using System.Collections;
using Beebyte.Obfuscator;	

public class UIGNBMenu : UIGNBLayer
{
	Transform		btn_coupon;
	UILabel			fb_login_state;
	bool			leftApp = false;

	NativeManager	nativeManager;

	void Awake()
	{
		nativeManager = NativeManager.Instance;

		Transform trans = this.transform;
		btn_coupon = trans.FindChild("btn_coupon");
		
		FGEventListener.Get(btn_coupon.gameObject).onClick = OnClickButton06;

		Transform btn_group = trans.FindChild("ui_list/btn_group");
		// Every child of btn_group must be named btn_NN with NN from 00 upward, or FindChild
		// returns null.
		for( int i=0; i<btn_group.childCount; i++ )
		{
			// Two-digit index, so i = 3 gives "03", the child "btn_03" and the handler
			// "OnClickButton03".
			string temp = string.Format("{0:00}", i);
			
			Transform btn = btn_group.FindChild("btn_" + temp);
			GameObject gameObject = btn.gameObject;
			UIEventTrigger trigger = gameObject.AddComponent<UIEventTrigger>();
			// The handler is looked up by its name string, so each OnClickButtonNN method must
			// keep exactly that name.
			trigger.onClick.Add(new EventDelegate(this, "OnClickButton" + temp));

			if (i == 6)
			{
				gameObject.SetActive(false);
			}

			// Buttons 05 to 10 are hidden and only 00 to 04 and 11 and up stay visible; the coupon
			// and Facebook handlers are still reached through btn_coupon and FBLabelSetting.
			switch(i)
			{
			case 5:
			case 6:
			case 7:
			case 8:
			case 9:
			case 10:
				gameObject.SetActive(false);
				break;

			default:
				break;
			}

			if( temp == "09" )
			{
				// Button 09 carries the Facebook login label, which FBLabelSetting updates.
				fb_login_state = btn.FindChild("Label").GetComponent<UILabel>();
				
				FBLabelSetting();
			}
		}
	}

	void Start()
	{
		UIGlobalNavigation.Instance.ShowGNBTitleKey("text_menu", GNBTitleType.RootTitle, btn_coupon, new Vector3(-90.0f, 0.0f), -1);
	}

	/////////////////////////////////////////////////////

	[SkipRename]
	void OnClickButton00()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		// GNB_Notice
		AppManager.WebViewNotice();
	}
	
	[SkipRename]
	void OnClickButton01()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		// GNB_Option
		UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Menu_Option);
	}

	[SkipRename]
	void OnClickButton02()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		// GNB_Attendance
		UIPopupAttendance.ShowPopupAttendance();
	}
	
	[SkipRename]
	void OnClickButton03()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		// GNB_Guide
		AppManager.WebViewSettting( ApiManager.UrlHelpPage, Singleton<DataManager>.Instance.GetGameText("text_help"), "00CCFF", 30 );
		AppManager.OnEventButtonUI(ButtonEvent.HELP.ToString());
	}
	
	[SkipRename]
	void OnClickButton04()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		// UserInfo
		UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Menu_UserInfo);
	}
	
	[SkipRename]
	void OnClickButton05()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		// OPEN_2차창
		AppManager.WebViewSettting( ApiManager.CustomerCenterURL, Singleton<DataManager>.Instance.GetGameText("text_customer_center"), "00CCFF", 25 );
	}

	[SkipRename]
	void OnClickButton06()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		// OPEN_2차창
		AppManager.WebViewSettting( ApiManager.CouponURL, Singleton<DataManager>.Instance.GetGameText("text_coupon"), "00CCFF", 25, delegate() {
			Singleton<ApiManager>.Instance.ShowProgress = true;
			StartCoroutine(Singleton<ApiManager>.Instance.ApiPostBoxList(delegate(ApiHttpResult result) {
				Singleton<ApiManager>.Instance.ShowProgress = false;
			}));
			});
	}

	[SkipRename]
	void OnClickButton07()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Menu_DataBackup);
	}

	[SkipRename]
	void OnClickButton08()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		Singleton<FGSoundManager>.Instance.StopBGM();
		// Logs out and returns to the logo scene; the background music is stopped first.
		AppManager.Instance.UserLogout();
		SceneHelper.LoadScene(SceneMode.Logo);
	}
	
	[SkipRename]
	void OnClickButton09()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);

		if (nativeManager.FBIsLoggedIn == false)
		{
			// 새로운 로그인
			nativeManager.FBLoginWithReadPermissions (OnLogIn);
		}
		else
		{
			// 로그 아웃
			nativeManager.FBLogout ();
			// Passing true forces the login label, even if the login check still reports logged in
			// right after logout.
			FBLabelSetting (true);
		}
	}
	
	private void OnLogIn( bool is_success)
	{
		// Judges by the current login state, not by is_success.
		if (nativeManager.FBIsLoggedIn)
		{
			AppManager.OnEventButtonUI(ButtonEvent.FACEBOOK.ToString());
			FBLabelSetting ();
		}
		else
		{
			UIPopupBase PopupBase = UIPopupBase.Push("ui_popup_common_ok");
			PopupBase.PopupText = Singleton<DataManager>.Instance.GetGameText("text_login_failed");
			
			PopupBase.onPopupMessage = delegate(UIPopupBase popupBase)
			{
				UIPopupBase.Pop(popupBase);
			};
		}
	}

	[SkipRename]
	void OnClickButton10()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		StartCoroutine(FBFanPageLink());
	}
	
	[SkipRename]
	void OnClickButton11()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		// GNB_LantelioCommunity
		
		nativeManager.LantelioCommunity();
	}
	
	private IEnumerator FBFanPageLink()
	{
		AppConfig appConfig = AppManager.Instance.appConfig;
		// Tries the app scheme first; if the app is left within 0.5 seconds, OnApplicationPause
		// sets leftApp and the web page is skipped.
		Application.OpenURL(appConfig.fb_scheme_aos);
		yield return new WaitForSeconds(0.5f);
		
		if (leftApp)
		{
			// Resetting the flag lets the next tap test again.
			leftApp = false;
		}
		else
		{
			Application.OpenURL(appConfig.fb_page_url);
		}
	}
	
	private void OnApplicationPause()
	{
		// Unity calls this when the app pauses or resumes, so leftApp is set in either case.
		leftApp = true;
	}
	
	private void FBLabelSetting (bool OnClickLogOut = false)
	{
		string msgFaceBook;
		
		if (nativeManager.FBIsLoggedIn == true && OnClickLogOut == false)
		{
			msgFaceBook = Singleton<DataManager>.Instance.GetGameText ("btn_fb_logout");
			// Falls back to fixed English text when the game text has no entry for the key.
			if (string.IsNullOrEmpty(msgFaceBook))
			{
				msgFaceBook = "Facebook Logout";
			}
		}
		else
		{
			msgFaceBook = Singleton<DataManager>.Instance.GetGameText ("btn_fb_login");
			if (string.IsNullOrEmpty(msgFaceBook))
			{
				msgFaceBook = "Facebook Login";
			}
		}
		fb_login_state.text = msgFaceBook;
	}
}
