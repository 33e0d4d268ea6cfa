/*
 * A plain serializable record of the user, session key, device and push setting.
 */
using System;

[Serializable]
public class ApiSession
{
	public long user_oid;
	public long sessionkey;
	public string device_id;
	public bool pushonoff;
}
