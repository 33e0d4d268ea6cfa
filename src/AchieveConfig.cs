using System;

/// <summary>
/// One platform achievement (Google Play Games or Game Center) and the condition that unlocks it,
/// e.g. StageClear with the stage id as atype_value.
/// </summary>
[Serializable]
public class AchieveConfig
{
	public enum AchieveType
	{
		StageClear = 1,
	}

	public string achieve_id;
	public AchieveType atype;
	public int atype_value;

	public AchieveConfig()
	{
	}

	/// <summary>
	/// Returns this entry, so a list can be filled with new AchieveConfig().Set(...).
	/// </summary>
	public AchieveConfig Set(string achieve_id, AchieveType atype, int atype_value)
	{
		this.achieve_id = achieve_id;
		this.atype = atype;
		this.atype_value = atype_value;
		return this;
	}
}
