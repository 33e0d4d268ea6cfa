/*
 * Holds the user id, nickname and rank read from JSON for account restore.
 */
using UnityEngine;
using System;
using Newtonsoft.Json;

[Serializable]
public class ApiRestoreAccountInfo
{
	// ◆userOid
	[JsonProperty("user_oid")]	public long		user_oid;
	[JsonProperty("nickname")]	public string	nickname;
	[JsonProperty("rank")]		public int		rank;
}
