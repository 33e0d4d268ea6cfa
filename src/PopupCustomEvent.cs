/*
 * Forwards a UI event to the enclosing UIPopupBase as an OnMessageParam call with the preset msg,
 * param and obj, and does nothing if none is found.
 */
using UnityEngine;

public class PopupCustomEvent : MonoBehaviour
{
	public UIPopupBase popupBase;
	public UIPopupMsg msg = UIPopupMsg.Custom;
	public int param;
	public object obj;

	void Start()
	{
		if (popupBase == null)
		{
			popupBase = this.GetComponentInParent<UIPopupBase>();
		}
	}
	
	public void OnPopupCustomEvent()
	{
		if (popupBase == null)
		{
			return;
		}

		popupBase.OnMessageParam(msg, param, obj);
	}
}
