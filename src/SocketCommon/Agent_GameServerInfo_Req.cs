/*
 * Packs and unpacks a request for game-server information, naming the servers as an FGStringArray
 * of IDs under Agent_GameServerInfo_Req. MakeAgent_GameServerInfo_Req packs the list, and
 * ConvertByteToClass reads it back after the header.
 */
namespace SocketCommon
{
	public class Agent_GameServerInfo_Req : PacketBase
	{
		public FGStringArray serverIDArray;

		public Agent_GameServerInfo_Req() : base () 
		{
			if ( serverIDArray == null )
			{
				serverIDArray = new FGStringArray();
			}
		}

		/// <summary>
		/// The receiving constructor passes the socket state, the buffer and the byte count to the
		/// base. It then makes sure serverIDArray is not null.
		/// </summary>
		public Agent_GameServerInfo_Req( StateObject _so, byte[] _buffer, int _readsize ) : base ( _so, _buffer, _readsize )
		{
			if ( serverIDArray == null )
			{
				serverIDArray = new FGStringArray();
			}
		}

		public void MakeAgent_GameServerInfo_Req (
			FGStringArray _serverIDArray		)
		{
			InitPackingPacket ( (uint) AgentPacketProtocol.Agent_GameServerInfo_Req );
			serverIDArray = _serverIDArray;

			ConvertClassToByte ( );
		}

		protected override byte[] ConvertClassToByte ( )
		{
			FGSocketBuffer buffer = rawPacket.GetBuffer ( );
			buffer.PackToBuffer ( serverIDArray );

			buffer.PackHeaderToBuffer ( this );

			return (byte[]) (object) buffer;
		}

		protected override void ConvertByteToClass ( byte[] readbuffer, int readsize )
		{
			PreConvertByteToClassBase ( readbuffer, readsize );

			int offset = 0;
			FGSocketBuffer buffer = rawPacket.GetBuffer ( );

			buffer.ExtractHeaderFromBuffer ( this, ref offset );

			buffer.ExtractFromBuffer ( ref serverIDArray );

		}
	}
}
