using SocketCommon;

namespace MultiPlayMessage
{
	/// <summary>
	/// What the in-game packet handlers (src/GameManager.cs) compare cmdCode with, on the co-op
	/// room server and the battle server.
	/// </summary>
	public enum MULTIPLAY_SOCKET_PROTOCOL : uint
	{
		/// <summary>
		/// Server to client, header only: this player is logged out (after an
		/// AnteServerForceLogout_Req naming them); the connection ends after it. The code does not
		/// give the value; chosen here.
		/// </summary>
		RESPONSE_LOGOUT = 1001003,

		/// <summary>
		/// Client to server, RoomJsonData_Req: a room message for the room's host only, which the
		/// server hands on to the host as RoomJsonData_Ack under RESPONSE_GAME_MESSAGE_TO_GUEST. The
		/// code does not give the value; chosen here.
		/// </summary>
		RESPONSE_GAME_MESSAGE_TO_HOST = 1001011,

		/// <summary>
		/// Server to client, RoomJsonData_Ack: a room message from another player.
		/// </summary>
		RESPONSE_GAME_MESSAGE_TO_GUEST = CommandCode.MULTI_ROOM_JSON_DATA,

		/// <summary>
		/// Server to client, header only: the room is gone.
		/// </summary>
		RESPONSE_DESTROY_ROOM = CommandCode.MULTI_ROOM_BROKEN,

		/// <summary>
		/// Server to client, RoomOut_Ack: a player left.
		/// </summary>
		RESPONSE_EXIT_USER = CommandCode.MULTI_ROOM_OUT,
	}
}
