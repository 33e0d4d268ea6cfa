using UnityEngine;

/// <summary>
/// The action of one banner. The banner lists set action and action_uri when they build the
/// banner, and a tap on the centred banner runs it.
/// </summary>
public class UIBannerAction : MonoBehaviour
{
	public BannerAction action;
	public string action_uri;

	/// <summary>
	/// Runs the action the same way the other banners do; an action that cannot be carried out
	/// does nothing.
	/// </summary>
	public void OnActionExecute()
	{
		AppManager.BannerActionHandle(action, action_uri);
	}
}
