/*
 * Packs and unpacks the acknowledgement that a game server was ended, carrying only its server ID
 * under Agent_GameServerEnd_Ack. MakeAgent_GameServerEnd_Ack sets the ID and packs it, and
 * ConvertByteToClass reads it back after the header.
 */
namespace SocketCommon
{
	public class Agent_GameServerEnd_Ack : PacketBase
	{
		public string serverID = string.Empty;

		public Agent_GameServerEnd_Ack() : base () { }

		public Agent_GameServerEnd_Ack( StateObject _so, byte[] _buffer, int _readsize ) : base ( _so, _buffer, _readsize ) { }

		public void MakeAgent_GameServerEnd_Ack (
			string _serverID		)
		{
			InitPackingPacket ( (uint) AgentPacketProtocol.Agent_GameServerEnd_Ack );
			serverID = _serverID;

			ConvertClassToByte ( );
		}

		protected override byte[] ConvertClassToByte ( )
		{
			FGSocketBuffer buffer = rawPacket.GetBuffer ( );
			// This is the single body field. The header is added only after it has been packed.
			buffer.PackToBuffer ( serverID );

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

		}
	}
}
