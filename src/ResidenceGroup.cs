/// <summary>
/// Age bracket for the monthly purchase limit. The value is the age bound itself: the age check
/// popup returns 16, 19 or 20 and the choice is stored as that number.
/// </summary>
public enum ResidenceGroup
{
	Under16 = 16,
	Under19 = 19,
	Over20 = 20,
}
