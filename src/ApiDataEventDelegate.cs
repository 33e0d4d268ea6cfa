/// <summary>
/// Listener for AppManager.OnChangeExecute: told which part of the server data changed.
/// </summary>
public delegate void ApiDataEventDelegate(ApiChangeEventType eventType);
