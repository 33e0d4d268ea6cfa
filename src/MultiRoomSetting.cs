/// <summary>
/// Multiplayer room settings: a password flag and text, and a platform type and uid. Each is parsed
/// from strings with fallback values instead of exceptions.
/// </summary>
[System.Serializable]
public class MultiRoomSetting
{
    public bool password_used;     // 비밀번호를 사용하는가?
    public string password_value;  // 비밀번호 문자열
    public GamePlatform platform_type;   // 게임플랫폼타입
    public long platform_uid;           // 게임 플랫폼 고유 OID

    public MultiRoomSetting()
    { }

    
    /// <summary>
    /// Returns a number from 0 to 9999, or 99999 when the password is unused, unparsable or out of
    /// range; for example, "0042" gives 42 and "12345" gives 99999.
    /// </summary>
    public int GetPasswordNumber()
    {
        int passwordNumber = 99999;
        if (password_used)
        {
            // A failed TryParse writes 0, so 99999 has to be restored.
            if (!int.TryParse(password_value, out passwordNumber)) passwordNumber = 99999;
            if (passwordNumber < 0 || 9999 < passwordNumber) passwordNumber = 99999;
        }
		return passwordNumber;
    }

    public void SetPlatformInit()
	{
		platform_uid = 0;
		platform_type = GamePlatform.None;
	}

    public void SetFlatformType(string str_flatform)
    {
        // The comparison is exact and case-sensitive; null or any other text gives None.
        if (string.Equals(str_flatform, "line")) platform_type = GamePlatform.Line;
        else platform_type = GamePlatform.None;
    }

	public void SetFlatformUid(string str_uid)
	{
        platform_uid = 0;
        long.TryParse(str_uid, out platform_uid);
	}
}
