using System;

[Serializable]
public class GameEtcSettings
{
	/// <summary>
	/// One entry per CharacterSex; a unit turned into a chicken uses the entry of its sex.
	/// </summary>
	public GameDebuffChickenSettings[] debuffChickenSettings;
}
