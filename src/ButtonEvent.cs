/// <summary>
/// UI buttons that can complete an achievement. The member name is compared with the upper-case
/// location_value of the achievement, so the names must not be renamed.
/// </summary>
[Beebyte.Obfuscator.Skip]
public enum ButtonEvent
{
	MINI_NOVEL,
	HELP,
	FACEBOOK,
	MENU_DATABACKUP,
}
