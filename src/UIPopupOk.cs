/// <summary>
/// The common popup with a single OK button ("ui_popup_common_ok", UIPopupPrefab.Ok).
/// </summary>
public class UIPopupOk : UIPopupBase
{
	protected override void OnAwake()
	{
		FGEventListener.Get(transform.FindChild("btn_ok").gameObject).onClick = OnClickOk;
	}

	private void OnClickOk()
	{
		OnPopupBtnSound();
		OnPopupOk();
	}
}
