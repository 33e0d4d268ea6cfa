/*
 * Packs and unpacks the acknowledgement of a game-server restart, holding one server ID under
 * Agent_GameServerReStart_Ack.
 */
namespace SocketCommon
{
	public class Agent_GameServerReStart_Ack : PacketBase
	{
		public string serverID = string.Empty;

		public Agent_GameServerReStart_Ack() : base () { }

		public Agent_GameServerReStart_Ack( StateObject _so, byte[] _buffer, int _readsize ) : base ( _so, _buffer, _readsize ) { }

		/// <summary>
		/// The method sets the protocol code first, then the ID, then packs. The packing call reads
		/// serverID, so the assignment must come before it.
		/// </summary>
		public void MakeAgent_GameServerReStart_Ack (
			string _serverID		)
		{
			InitPackingPacket ( (uint) AgentPacketProtocol.Agent_GameServerReStart_Ack );
			serverID = _serverID;

			ConvertClassToByte ( );
		}

		protected override byte[] ConvertClassToByte ( )
		{
			FGSocketBuffer buffer = rawPacket.GetBuffer ( );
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

			// serverID is overwritten with the extracted string.
			buffer.ExtractFromBuffer ( ref serverID );

		}
	}
}
