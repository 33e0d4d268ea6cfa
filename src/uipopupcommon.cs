/*
 * Basic message popup with a red and a yellow button, laid out by SetButtonType. Push opens the
 * ui_popup_common prefab in Ok mode.
 */
using UnityEngine;

public class UIPopupCommon : UIPopupBase 
{
	protected override void OnAwake()
	{
		Center = transform.FindChild("center").gameObject;
	}

	/// <summary>
	/// Ok hides the red button and centers the yellow one as confirm; OkCancel shows red as no at x
	/// -105 and yellow as yes at x 105. Each button keeps its y, and any other type leaves both
	/// buttons unchanged.
	/// </summary>
	public override void SetButtonType(UIPopupButtonType type)
	{
		Transform t1 = transform.FindChild("btn_pop_red");
		Transform t2 = transform.FindChild("btn_pop_yellow");
		
		UILocaleText label_no = t1.GetComponentInChildren<UILocaleText>();
		UILocaleText label_yes = t2.GetComponentInChildren<UILocaleText>();

		switch (type){
			case UIPopupButtonType.Ok :
				t1.gameObject.SetActive(false);
				t2.gameObject.SetActive(true);
				t2.localPosition = new Vector3(0, t2.localPosition.y, 0);
				label_yes.findKey = "btn_confirm";
				label_yes.ApplyLableValue();
				break;
			case UIPopupButtonType.OkCancel :
				t1.gameObject.SetActive(true);
				t2.gameObject.SetActive(true);
				t1.localPosition = new Vector3(-105, t1.localPosition.y, 0);
				t2.localPosition = new Vector3(105, t2.localPosition.y, 0);

				label_no.findKey = "btn_no";
				label_yes.findKey = "btn_yes";
				label_no.ApplyLableValue();
				label_yes.ApplyLableValue();
				break;
		}
	}
	
	public static UIPopupBase Push()
	{
		string resPath = "ui_popup_common";
		
		UIPopupBase popup = UIPopupBase.Push(resPath);
		popup.SetButtonType(UIPopupButtonType.Ok);
		
		return popup;
	}

	public override void OnPopupOk()
	{
		base.OnPopupOk();
	}
	
	public override void OnPopupCancel()
	{
		base.OnPopupCancel();
	}


}
