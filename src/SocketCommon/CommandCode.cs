namespace SocketCommon
{
	/// <summary>
	/// Command codes of the co-op room server and the common ones (case labels on PacketBase.cmdCode).
	/// The battle server uses the same ERROR, SYSTEM, MULTI_ROOM_CREATE_OWNER, MULTI_ROOM_OUT and
	/// MULTI_ROOM_JSON_DATA; the login and the one-on-one codes are in AnteServerPacketProtocolEnum,
	/// and the in-game names of these codes, with the logout code, in MultiPlayMessage.MULTIPLAY_SOCKET_PROTOCOL.
	/// </summary>
	public static class CommandCode
	{
		/// <summary>
		/// ErrorPacket: sent by a server, and raised by GameSocketManager itself when its connection
		/// fails or closes.
		/// </summary>
		public const uint ERROR = 1001002;

		/// <summary>
		/// SystemPacket: raised by GameSocketManager itself (SystemPacket.Code.SOCKET_OPEN on connect).
		/// </summary>
		public const uint SYSTEM = 1002001;

		/// <summary>
		/// Server to client, header only: the login (AnteServerLogin_Req) is accepted. Client to
		/// server, RoomJoin_Req made by MakeRoomCreateOwner_Req: the host opens its room.
		/// </summary>
		public const uint MULTI_ROOM_CREATE_OWNER = 1001015;

		/// <summary>
		/// Client to server, RoomJoin_Req made by MakeRoomJoin_Req: a guest joins a room. Server to
		/// client, RoomJoin_Ack: the room as it now is, to everyone in it after each create or join.
		/// </summary>
		public const uint MULTI_ROOM_JOIN = 1001008;

		/// <summary>
		/// Server to client, header only: the room is gone (its host left).
		/// </summary>
		public const uint MULTI_ROOM_BROKEN = 1001012;

		/// <summary>
		/// Server to client, RoomOut_Ack: a player left the room.
		/// </summary>
		public const uint MULTI_ROOM_OUT = 1001013;

		/// <summary>
		/// Client to server, RoomJsonData_Req: a room message for everyone else in the room. Server to
		/// client, RoomJsonData_Ack: a room message from another player.
		/// </summary>
		public const uint MULTI_ROOM_JSON_DATA = 1001010;
	}
}
