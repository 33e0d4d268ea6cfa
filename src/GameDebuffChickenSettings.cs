using System;

/// <summary>
/// What a unit of the given sex looks and sounds like while the chicken debuff holds it: the
/// character unit prefab and the voice keys for shoot, ready and shot.
/// </summary>
[Serializable]
public class GameDebuffChickenSettings
{
	public CharacterSex sex;
	public string resource;
	public string soundShoot;
	public string soundReady;
	public string soundShot;
}
