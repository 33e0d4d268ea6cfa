/*
 * A generic notice popup with an optional subtitle and an OK button, a link button, or both,
 * chosen by NoticeType. OnAwake clears the texts and applies the OK-only layout, so callers set
 * the texts, UrlLink and type afterwards. The link button opens the URL and leaves the popup open;
 * only OK closes it.
 */
using UnityEngine;

using Mellador;

public class UIPopupNoticeView : UIPopupBase
{
	[SerializeField] protected UILabel popupTitleSub;
	UIToggle ui_toggle;

	Transform trans_btn_ok;
	Transform trans_btn_link;

	/// <summary>
	/// Returns null, or ignores the set, when no subtitle label is assigned.
	/// </summary>
	public virtual string PopupTitleSub
	{
		get {
			if (popupTitleSub == null) return null;
			return popupTitleSub.text;
		}

		set {
			if (popupTitleSub == null) return;
			popupTitleSub.text = value;
		}
	}

	string url_link;
	public string UrlLink
	{
		get {
			return url_link;
		}

		set {
			url_link = value;
		}
	}

	public enum NoticeType
	{
		BtnOk			=	0,
		BtnLink			=	1,
		BtnLinkOk		=	2,	
	}

	protected override void OnAwake() {
		Transform transRoot = this.transform;
		ui_toggle = transRoot.FindChild("btn_check").GetComponent<UIToggle>();

		trans_btn_ok = transRoot.FindChild("btn_ok");
		trans_btn_link = transRoot.FindChild("btn_link");

		FGEventListener.Get(trans_btn_ok.gameObject).onClick = OnClickBtnOK;
		FGEventListener.Get(trans_btn_link.gameObject).onClick = OnClickBtnLink;

		InitData();
		SetNoticeType(NoticeType.BtnOk);
	}

	private void InitData()
	{
		PopupTitle = null;
		PopupText = null;
		PopupTitleSub = null;
	}

	/// <summary>
	/// BtnLink shows only a centered link button. BtnLinkOk places the link and OK buttons 130
	/// units left and right of center. Any other value, BtnOk included, shows only a centered OK
	/// button.
	/// </summary>
	public void SetNoticeType(NoticeType type)
	{
		if (type == NoticeType.BtnLink)
		{
			trans_btn_link.gameObject.SetActive(true);
			trans_btn_link.localPosition = new Vector3(0.0f, 0.0f);
			trans_btn_ok.gameObject.SetActive(false);
		}
		else if(type == NoticeType.BtnLinkOk)
		{
			trans_btn_link.gameObject.SetActive(true);
			trans_btn_link.localPosition = new Vector3(-130.0f,0.0f);

			trans_btn_ok.gameObject.SetActive(true);
			trans_btn_ok.localPosition = new Vector3(130.0f, 0.0f);
		}
		else
		{
			trans_btn_link.gameObject.SetActive(false);
			trans_btn_ok.gameObject.SetActive(true);
			trans_btn_ok.localPosition = new Vector3(0.0f, 0.0f);
		}
	}

	void OnClickBtnOK()
	{
		OnPopupBtnSound();
		OnPopupOk();
	}

	void OnClickBtnLink()
	{
		OnPopupBtnSound();

		// A null or empty link plays only the sound, and the popup stays open either way.
		if (!string.IsNullOrEmpty(url_link))
		{
			AppManager.OpenURL(url_link);
		}
	}
}
