using System;

/// <summary>
/// Percent added to slingshot damage per hit, by attack type; a negative value takes that much
/// away per hit instead. [sic] The class name is spelled as its callers spell it.
/// </summary>
[Serializable]
public class AttakcTypeBonusSettings
{
	public float reflectionTypeBonus;
	public float pushTypeBonus;
	public float penetrationTypeBonus;
}
