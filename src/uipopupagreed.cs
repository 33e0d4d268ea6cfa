/*
 * Consent popup for the game service terms and the privacy policy. OnAwake collects an agree and a
 * deny toggle from each section and grays the OK button. OnStart opens a native web view per
 * section, placed by GetScreenMargins over that section's body sprite. Toggle changes recolor OK
 * through CheckAgreedCount, and OnClickOK confirms only when both agree toggles are on, otherwise
 * it shows a toast.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIPopupAgreed : UIPopupBase 
{
	public string notice_id{ get; set; }
	
	[SerializeField]
	private List<UIToggle> agreedToggle;
	private List<UIToggle> denialToggle;

	private Transform transRoot;
	private UISprite ui_body_privacy;
	private UISprite ui_body_game_service;
	private UISprite btn_ok;
	private WebViewObject webViewObject;
	private WebViewObject webViewObject2;

	private string game_service_url = "http://cs.game.example/Help/Terms";
	private string privacy_url = "http://cs.game.example/Help/Privacy";

	public static UIPopupAgreed Push()
	{
		UIPopupBase popup = UIPopupBase.Push("ui_popup_agreed");
		return (UIPopupAgreed)popup;
	}

	protected override void OnAwake()
	{
		transRoot = transform;
		ui_body_game_service = transRoot.FindChild("game_service").GetComponent<UISprite>();
		ui_body_privacy = transRoot.FindChild("privacy").GetComponent<UISprite>();

		agreedToggle = new List<UIToggle>();
		UIToggle toggle = ui_body_game_service.transform.FindChild("btn_true").GetComponent<UIToggle>();
		agreedToggle.Add(toggle);
		toggle = ui_body_privacy.transform.FindChild("btn_true").GetComponent<UIToggle>();
		agreedToggle.Add(toggle);

		denialToggle = new List<UIToggle>();
		 toggle = ui_body_game_service.transform.FindChild("btn_false").GetComponent<UIToggle>();
		denialToggle.Add(toggle);
		toggle = ui_body_privacy.transform.FindChild("btn_false").GetComponent<UIToggle>();
		denialToggle.Add(toggle);

		btn_ok = transRoot.FindChild("btn_ok").GetComponent<UISprite>();
		FGEventListener.Get(btn_ok.gameObject).onClick = OnClickOK;
		// Starts gray until ToggleValueChange finds enough toggles on.
		btn_ok.color = Color.gray;
	}

	protected override void OnStart()
	{
		Vector4 margin = GetScreenMargins(ui_body_game_service);
		// Each web view lives on a new root GameObject, not under this popup, which is why
		// OnDestroy destroys both explicitly.
		webViewObject = new GameObject("WebViewNotice").AddComponent<WebViewObject>();
		webViewObject.Init(null);
		webViewObject.LoadURL(game_service_url);
		webViewObject.SetVisibility(true);
		webViewObject.SetMargins((int)margin.x, (int)margin.y, (int)margin.z, (int)margin.w);

		margin = GetScreenMargins(ui_body_privacy);
		webViewObject2 = new GameObject("WebViewNotice2").AddComponent<WebViewObject>();
		webViewObject2.Init(null);
		webViewObject2.LoadURL(privacy_url);
		webViewObject2.SetVisibility(true);
		webViewObject2.SetMargins((int)margin.x, (int)margin.y, (int)margin.z, (int)margin.w);
	}

	public override bool  OnKeyBack()
	{
		return false;
	}

	// false : count가 2 미만일 때, true : count가 2개 이상일 때
	private bool CheckAgreedCount(bool all_agreed=false)
	{
		// With the default argument, agree and deny toggles count alike, so any two toggles that
		// are on pass; with all_agreed true only agree toggles count, and since there are two,
		// both must be on. Example: game service agree plus privacy deny gives 2 by default but 1
		// with all_agreed.
		int count = 0;
		for (int i = 0; i < agreedToggle.Count; i++)
		{
			if (agreedToggle[i].value)
			{
				count++;
			}
		}

		if (all_agreed == false)
		{
			for (int i = 0; i < denialToggle.Count; i++)
			{
				if (denialToggle[i].value)
				{
					count++;
				}
			}
		}

		if (count >= 2)
		{
			return true;
		}

		return false;
	}

	public void ToggleValueChange()
	{
		if (CheckAgreedCount() == true)
		{
			btn_ok.color = Color.white;
		}
		else
		{
			btn_ok.color = Color.gray;
		}
	}
	
	private void OnClickOK()
	{
		// Ignores the click while OK is gray or before both web views exist; the sound plays only
		// after these checks.
		if (CheckAgreedCount() == false)
		{
			return;
		}

		if (webViewObject == null)
		{
			return;
		}

		if (webViewObject2 == null)
		{
			return;
		}

		OnPopupBtnSound();

		// Answered but not fully agreed: show the need-agreed toast and keep the popup open.
		if (CheckAgreedCount (true) == false)
		{
			PopupNeedAgreed();
			return;
		}

		OnPopupOk();
	}
	
	private void OnDestroy()
	{
		if (webViewObject != null)
		{
			Destroy(webViewObject.gameObject);
			Destroy(webViewObject2.gameObject);
			webViewObject = null;
			webViewObject2 = null;
		}
	}

	private void PopupNeedAgreed()
	{
		string msg = Singleton<AppManager>.Instance.GetSystemText("need_agreed_msg");
		UIToastMessage.ShowMessage(msg, UIToastMessage.AlignMode.Center);
	}
	
	private Vector4 GetScreenMargins(UISprite _bgSprite)
	{
		// Converts the sprite's bounds, taken relative to transRoot, into pixel margins from the
		// screen edges: offsets from the screen center scaled by screen height over 1136, plus 2.
		// Example on a 640x1136 screen, ratio 1: an x minimum of -200 after the aspect division
		// gives a left margin of 320 - 200 + 2 = 122. The result is ordered left, top, right,
		// bottom for SetMargins.
		float _screenWidth = Screen.width, _screenHeight = Screen.height;
		float width = _screenWidth * 0.5f , height = _screenHeight * 0.5f;
		
		float ratio = _screenHeight / 1136f;
		
		Bounds _bounds = _bgSprite.CalculateBounds(transRoot);
		float aspectRatio = CameraResolution.GetAspectScreen();
		Vector2 min = _bounds.min/aspectRatio;
		Vector2 max = _bounds.max/aspectRatio;
		
		float _marginG = width + (min.x * ratio)+2;
		float _marginL = width - (max.x * ratio)+2;
		float _marginT = height - (_bounds.max.y * ratio)+2;
		float _marginB = height + (_bounds.min.y * ratio)+2;
		
		return new Vector4(_marginG, _marginT, _marginL, _marginB);
	}

}
