/// <summary>
/// Delegate types for callbacks: native messages, clicked tag and layer buttons, popups, and two
/// that receive an ApiHttpResult.
/// </summary>
public delegate void NativeMessageDelegate (NativeMessage messageParam);

public delegate void OnClickButtonTagID (UIButtonTagID button);

public delegate void OnClickLayerButton (GNBLayerButton button);

public delegate void PopupMessage (UIPopupBase popupBase);

public delegate void VoidAccountLogin (ApiHttpResult result);

public delegate void VoidHttpResult (ApiHttpResult result);
