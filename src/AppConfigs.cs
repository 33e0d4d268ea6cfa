using UnityEngine;

/// <summary>
/// The app settings with their version. AppManager starts from InitConfigKorea and replaces the
/// whole set with the ExportAppConfigs table once that table's acv is higher, so the defaults keep
/// acv 0.
/// </summary>
public class AppConfigs : ScriptableObject
{
	public int acv;
	public AppConfig appConfig;
}
