/*
 * Packs and unpacks a request to restart the game servers listed in serverIDArray, under
 * Agent_GameServerReStart_Req. Sending goes through MakeAgent_GameServerReStart_Req, and receiving
 * goes through ConvertByteToClass.
 */
namespace SocketCommon
{
	public class Agent_GameServerReStart_Req : PacketBase
	{
		public FGStringArray serverIDArray;

		/// <summary>
		/// Gives the field an empty array when nothing has set it yet, so serverIDArray is non-null
		/// once either constructor finishes.
		/// </summary>
		public Agent_GameServerReStart_Req() : base () 
		{
			if ( serverIDArray == null )
			{
				serverIDArray = new FGStringArray();
			}
		}

		public Agent_GameServerReStart_Req( StateObject _so, byte[] _buffer, int _readsize ) : base ( _so, _buffer, _readsize ) 
		{
			if ( serverIDArray == null )
			{
				serverIDArray = new FGStringArray();
			}
		}

		public void MakeAgent_GameServerReStart_Req (
			FGStringArray _serverIDArray		)
		{
			InitPackingPacket ( (uint) AgentPacketProtocol.Agent_GameServerReStart_Req );
			serverIDArray = _serverIDArray;

			ConvertClassToByte ( );
		}

		protected override byte[] ConvertClassToByte ( )
		{
			FGSocketBuffer buffer = rawPacket.GetBuffer ( );
			// The array is the whole body. The extract call below reads it back into the same
			// field.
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
