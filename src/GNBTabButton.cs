using UnityEngine;

/// <summary>
/// One tab of the bottom navigation bar. The prefab sets layerMode to the screen the tab opens;
/// UIGlobalNavigation handles the click and sets the badges and the focus.
/// </summary>
public class GNBTabButton : MonoBehaviour
{
	public System.Action<GNBTabButton> onClick;
	public GNBLayerMode layerMode;

	UILabel ui_notice_count;
	GameObject ui_notice_event;
	GameObject ui_focus;

	void Awake()
	{
		InitUI();
	}

	/// <summary>
	/// Safe to call again; the children are looked up once.
	/// </summary>
	void InitUI()
	{
		if (ui_notice_count != null)
		{
			return;
		}

		Transform trans = transform;
		ui_notice_count = trans.FindChild("notice_count").GetComponent<UILabel>();
		ui_notice_event = trans.FindChild("notice_event").gameObject;
		ui_focus = trans.FindChild("focus").gameObject;
	}

	public void SetNotiCount(int noti_count)
	{
		InitUI();
		// A count of zero or less hides the badge instead of showing "0".
		if (noti_count > 0)
		{
			ui_notice_count.gameObject.SetActive(true);
			ui_notice_count.text = string.Format("{0}", noti_count);
		}
		else
		{
			ui_notice_count.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Shows or hides the event mark, which says an event runs behind this tab.
	/// </summary>
	public void SetNotiEvent(bool is_event)
	{
		InitUI();
		ui_notice_event.SetActive(is_event);
	}

	public void SetTabFocus(bool is_focus)
	{
		InitUI();
		ui_focus.SetActive(is_focus);
	}

	/// <summary>
	/// NGUI delivers this click message. With no listener attached, the click is ignored.
	/// </summary>
	void OnClick()
	{
		if (onClick == null) return;
		onClick(this);
	}
}
