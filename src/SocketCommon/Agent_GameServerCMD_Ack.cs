/*
 * Packs and unpacks the reply to a game-server command: the server ID, the command code and its
 * result code, tagged with Agent_GameServerCMD_Ack. The sender calls MakeAgent_GameServerCMD_Ack,
 * and the receiver reads the fields back in ConvertByteToClass after the header.
 */
namespace SocketCommon
{
	public class Agent_GameServerCMD_Ack : PacketBase
	{
		public int AgentCMDCode;
		public int AgentCMDCodeResult;
		public string serverID = string.Empty;

		public Agent_GameServerCMD_Ack() : base () { }

		public Agent_GameServerCMD_Ack( StateObject _so, byte[] _buffer, int _readsize ) : base ( _so, _buffer, _readsize ) { }

		public void MakeAgent_GameServerCMD_Ack (
			string _serverID		
			, int _AgentCMDCode
			, int _AgentCMDCodeResult			)
		{
			InitPackingPacket ( (uint) AgentPacketProtocol.Agent_GameServerCMD_Ack );
			serverID = _serverID;
			AgentCMDCode = _AgentCMDCode;
			AgentCMDCodeResult = _AgentCMDCodeResult;

			ConvertClassToByte ( );
		}

		protected override byte[] ConvertClassToByte ( )
		{
			FGSocketBuffer buffer = rawPacket.GetBuffer ( );
			// Field order here is the wire order: the string first, then the two ints. The extract
			// calls below match it one for one.
			buffer.PackToBuffer ( serverID );
			buffer.PackToBuffer ( AgentCMDCode );
			buffer.PackToBuffer ( AgentCMDCodeResult );

			buffer.PackHeaderToBuffer ( this );

			return (byte[]) (object) buffer;
		}

		protected override void ConvertByteToClass ( byte[] readbuffer, int readsize )
		{
			PreConvertByteToClassBase ( readbuffer, readsize );

			int offset = 0;
			FGSocketBuffer buffer = rawPacket.GetBuffer ( );

			buffer.ExtractHeaderFromBuffer ( this, ref offset );

			buffer.ExtractFromBuffer ( ref serverID );
			buffer.ExtractFromBuffer ( ref AgentCMDCode );
			buffer.ExtractFromBuffer ( ref AgentCMDCodeResult );
		}
	}
}
