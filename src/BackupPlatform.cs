/// <summary>
/// Account backup platform, sent to the server as the int backup_platform. The platform choice
/// popup returns the value as its custom param, so its buttons follow this order from 0.
/// </summary>
public enum BackupPlatform
{
	Google,
	Facebook,
	GameCenter,
}
