namespace SocketCommon
{
	/// <summary>
	/// Command codes of the one-on-one matchmaking (ante) server and battle server. The codes the
	/// client receives are those its handlers switch on (src/UIBattleSelectTeam.cs); the request
	/// codes the code does not show are chosen here (marked "chosen"), and the server stand-in uses
	/// the same. Header-only codes of these servers, with no member here:
	///   1003002 ante server to client: the login is accepted, send AnteRoomJoin_Req.
	/// AnteServerLogin_Req is also the login to the co-op room server and to the battle server,
	/// which answer it with CommandCode.MULTI_ROOM_CREATE_OWNER (1001015, header only).
	/// </summary>
	public enum AnteServerPacketProtocolEnum : uint
	{
		/// <summary>
		/// Client to server, the login (chosen).
		/// </summary>
		AnteServerLogin_Req = 1003001,

		/// <summary>
		/// Client to ante server, join matchmaking with the ante room key (chosen).
		/// </summary>
		AnteRoomJoin_Req = 1003003,

		/// <summary>
		/// Ante server to client, the join is refused.
		/// </summary>
		AnteRoomJoin_Ack = 1003004,

		/// <summary>
		/// Ante server to client, a match is made: the ante and battle room keys.
		/// </summary>
		AnteRoomMatchOK_Ack = 1003005,

		/// <summary>
		/// Client to ante server, the match notice is received (chosen; the client does not send it).
		/// </summary>
		AnteRoomMatchOKRecv_Ack = 1003006,

		/// <summary>
		/// Client to server, log a player out of the room or match (chosen).
		/// </summary>
		AnteServerForceLogout_Req = 1003007,

		/// <summary>
		/// Client to battle server, join the battle room (chosen).
		/// </summary>
		OvsoBattleRoomJoin_Req = 1003103,

		/// <summary>
		/// Battle server to client, the battle room: owner, stage and both players.
		/// </summary>
		OvsoBattleRoomJoin_Ack = 1003104,
	}
}
