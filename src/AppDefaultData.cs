using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Data the app needs before any asset bundle is downloaded: the title voice, the sounds the
/// intro plays and the platform achievement list. The sounds come from Resources/AppDefaultData;
/// AppManager fills the achievement lists itself.
/// </summary>
public class AppDefaultData : ScriptableObject
{
	public AudioClip defaultStartSound;
	public List<ExportSoundData> defaultSoundList = new List<ExportSoundData>();
	public List<AchieveConfig> googleAchieveList = new List<AchieveConfig>();
	public List<AchieveConfig> appleAchieveList = new List<AchieveConfig>();
}
