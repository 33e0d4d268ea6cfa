/*
 * Packs and unpacks the acknowledgement of a game-server start, carrying one server ID under
 * Agent_GameServerStart_Ack. MakeAgent_GameServerStart_Ack sets the ID and packs it, and
 * ConvertByteToClass restores it after reading the header.
 */
namespace SocketCommon
{
	public class Agent_GameServerStart_Ack : PacketBase
	{
		public string serverID = string.Empty;

		public Agent_GameServerStart_Ack() : base () { }

		public Agent_GameServerStart_Ack( StateObject _so, byte[] _buffer, int _readsize ) : base ( _so, _buffer, _readsize ) { }

		public void MakeAgent_GameServerStart_Ack (
			string _serverID		)
		{
			InitPackingPacket ( (uint) AgentPacketProtocol.Agent_GameServerStart_Ack );
			serverID = _serverID;

			ConvertClassToByte ( );
		}

		protected override byte[] ConvertClassToByte ( )
		{
			FGSocketBuffer buffer = rawPacket.GetBuffer ( );
			// This is the only body field. PackHeaderToBuffer runs after it, and the reader takes
			// the header before extracting this string.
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
