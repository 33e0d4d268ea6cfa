/*
 * A serializable record of one player in a multiplayer room. It is built from a room character,
 * which brings unit infos and characters, or from a bare room player entry, which leaves all four
 * null. Order, id and emblem are stored as anti-cheat obscured types and exposed as plain int and
 * long. Connection state is written through Connected and read through IsConnected.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using SocketCommon;
using System;
using UnityEngine;

[System.Serializable]
public class NetworkUser
{
	[SerializeField]
	ObscuredInt orderNo;
	[SerializeField]
	ObscuredLong roomPlayerOid;
	[SerializeField]
	string roomPlayerNickname;
	[SerializeField]
	ObscuredInt roomPlayerTeamEmblem;

	public MultiGameRoomPlayerUnitInfoStruct RoomPlayerUnit1;
	public MultiGameRoomPlayerUnitInfoStruct RoomPlayerUnit2;
	public UserCharacter userCharacter1st;
	public UserCharacter userCharacter2nd;

	[SerializeField]
	bool host;

	bool connected;
	public NetworkUserStatusCode code;

	public enum NetworkUserStatusCode
	{
		None = 0,
		ReadyStatus = 11,
		KillStatus = 12,
		ExitStatus = 13,
		ReviveStatus = 21,
		UnknownStatus = 9999
	}

	public NetworkUser (MultiRoomCharacter roomCharacter)
	{
		UserOid = roomCharacter.roomPlayer.RoomPlayer_oid;
		Nickname = roomCharacter.roomPlayer.RoomPlayer_Nickname;
		TeamEmblem = roomCharacter.roomPlayer.RoomPlayer_TeamEmblem;
		RoomPlayerUnit1 = roomCharacter.roomPlayer.RoomPlayer_Unit1;
		RoomPlayerUnit2 = roomCharacter.roomPlayer.RoomPlayer_Unit2;
		userCharacter1st = roomCharacter.characterUnit1;
		userCharacter2nd = roomCharacter.characterUnit2;
	}

	public  NetworkUser (OVsOGameRoomPlayerStruct roomPlayer)
	{
		UserOid = roomPlayer.RoomPlayer_oid;
		Nickname = roomPlayer.RoomPlayer_Nickname;
		TeamEmblem = roomPlayer.RoomPlayer_TeamEmblem;
		// Users built this way carry no unit or character data, so callers must handle null here.
		RoomPlayerUnit1 = null;
		RoomPlayerUnit2 = null;
		userCharacter1st = null;
		userCharacter2nd = null;
	}

	#region getter setter

	public int OrderNo {
		get { return orderNo; }
		set { orderNo = value; }
	}

	public long UserOid {
		get { return roomPlayerOid; }
		set { roomPlayerOid = value; }
	}

	public string Nickname {
		get { return roomPlayerNickname; }
		set { roomPlayerNickname = value; }
	}

	public int TeamEmblem {
		get { return roomPlayerTeamEmblem; }
		set { roomPlayerTeamEmblem = value; }
	}

	public bool IsHost {
		get { return host; }
		set { host = value; }
	}

	/// <summary>
	/// IsGuest is the inverse view of the host flag. Setting it to true clears host, so the two
	/// never disagree.
	/// </summary>
	public bool IsGuest {
		get { return !host; }
		set { host = !value; }
	}

	public bool Connected {
		set { connected = value; }
	}
	#endregion

	#region methods

	public bool IsConnected {
		get { return connected; }
	}

	#endregion
}
