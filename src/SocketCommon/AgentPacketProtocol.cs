namespace SocketCommon
{
	/// <summary>
	/// Command codes of the game server agent's packets (the Agent_* classes). The client never
	/// sends or receives them; the values are chosen here.
	/// </summary>
	public enum AgentPacketProtocol : uint
	{
		Agent_Auth_Req = 1005001,
		Agent_Auth_Ack = 1005002,
		Agent_GameServerInfo_Req = 1005003,
		Agent_GameServerInfo_Ack = 1005004,
		Agent_GameServerStart_Req = 1005005,
		Agent_GameServerStart_Ack = 1005006,
		Agent_GameServerEnd_Req = 1005007,
		Agent_GameServerEnd_Ack = 1005008,
		Agent_GameServerReStart_Req = 1005009,
		Agent_GameServerReStart_Ack = 1005010,
		Agent_GameServerCMD_Req = 1005011,
		Agent_GameServerCMD_Ack = 1005012,
	}
}
