/*
 * Shows a notice web page in a native web view sized over the popup body. The URL is built from
 * notice_id in OnStart, so notice_id must be set between Push and the first frame. The view closes
 * through the OK button or through a "close" or "back" message from the page. OnKeyBack is
 * overridden to return false without closing anything.
 */
using UnityEngine;
using System;

using Mellador;

public class UIPopupNotice : UIPopupBase {
	Transform transRoot;

	UISprite ui_body_bg;

	public string notice_id { get; set; }

	WebViewObject webViewObject;
	[SerializeField] string notice_url;

	public static UIPopupBase Push() {
		UIPopupBase popup = UIPopupBase.Push("ui_popup_notice");
		return popup;

	}
	protected override void OnAwake()
	{ 
		transRoot = transform;
		ui_body_bg = transRoot.FindChild("ui_bg/body_bg").GetComponent<UISprite>();
		FGEventListener.Get(transRoot.FindChild("btn_ok").gameObject).onClick = OnClickOK;

	}
	protected override void OnStart()
	{
		Vector4 margins = GetScreenMargins();

		notice_url = ApiManager.GetNoticePageURL(notice_id);

		webViewObject = new GameObject("WebViewNotice").AddComponent<WebViewObject>();
		// Page messages "close" and "back" take the same path as the OK button.
		webViewObject.Init(
			msg => {
				if(msg.Equals("close") || msg.Equals("back")){
					OnClickOK();
				}			
			}
		);
		webViewObject.LoadURL(notice_url);
		webViewObject.SetVisibility(true);
		webViewObject.SetMargins((int)margins.x, (int)margins.y, (int)margins.z, (int)margins.w);

	}

	public override bool OnKeyBack()
	{
		return false;
	}
	
	void OnClickOK()
	{
		OnPopupBtnSound();

		if(webViewObject!= null)
		{
			// The web view lives on its own root GameObject, not under the popup, so it is
			// destroyed here before the popup closes. Nulling the field makes a second call skip
			// this step.
			Destroy(webViewObject.gameObject);
			webViewObject = null;

        }

        OnPopupOk();
	}

	/// <summary>
	/// Converts the body sprite's bounds to pixel margins against a 1136-pixel reference height,
	/// with each edge inset by 2 pixels. For example, at height 2272 the ratio is 2; with aspect 1
	/// and min.x of -300, left becomes width/2 - 600 + 2. Only x is divided by the aspect.
	/// </summary>
	private Vector4 GetScreenMargins()
	{
		int width = Screen.width;
		int height = Screen.height;
		
		float widthCenter = width * 0.5f;
		float heightCenter = height * 0.5f;
		float resolutionRatio = height / 1136f;

		Bounds ui_body_bg_bounds = ui_body_bg.CalculateBounds(transRoot);


		float aspect = CameraResolution.GetAspectScreen();
		Vector2 min = ui_body_bg_bounds.min / aspect;
		Vector2 max = ui_body_bg_bounds.max / aspect;
		float left   = widthCenter   + min.x * resolutionRatio + 2;
		float right  = widthCenter   - max.x * resolutionRatio + 2;
		float top    = heightCenter  - ui_body_bg_bounds.max.y * resolutionRatio + 2;
		float bottom = heightCenter  + ui_body_bg_bounds.min.y * resolutionRatio + 2;

		// Packed in the left, top, right, bottom order that SetMargins receives.
		return new Vector4(left, top, right, bottom);
	}
}
