/*
 * Packs and unpacks the request that carries serverInfoJsonArray, an FGStringArray, under
 * Agent_GameServerStart_Req. Both constructors give the field an empty array when it is unset, and
 * ConvertByteToClass repeats that check before extracting.
 */
namespace SocketCommon
{
	public class Agent_GameServerStart_Req : PacketBase
	{
		public FGStringArray serverInfoJsonArray;

		public Agent_GameServerStart_Req() : base () 
		{
			if ( serverInfoJsonArray == null )
			{
				serverInfoJsonArray = new FGStringArray();
			}
		}

		public Agent_GameServerStart_Req( StateObject _so, byte[] _buffer, int _readsize ) : base ( _so, _buffer, _readsize )
		{
			if ( serverInfoJsonArray == null )
			{
				serverInfoJsonArray = new FGStringArray();
			}
		}

		public void MakeAgent_GameServerStart_Req (
			FGStringArray _serverInfoJsonArray		)
		{
			InitPackingPacket ( (uint) AgentPacketProtocol.Agent_GameServerStart_Req );
			serverInfoJsonArray = _serverInfoJsonArray;

			ConvertClassToByte ( );
		}

		protected override byte[] ConvertClassToByte ( )
		{
			FGSocketBuffer buffer = rawPacket.GetBuffer ( );
			buffer.PackToBuffer ( serverInfoJsonArray );

			buffer.PackHeaderToBuffer ( this );

			return (byte[]) (object) buffer;
		}

		protected override void ConvertByteToClass ( byte[] readbuffer, int readsize )
		{
			PreConvertByteToClassBase ( readbuffer, readsize );

			int offset = 0;
			FGSocketBuffer buffer = rawPacket.GetBuffer ( );

			// This check is repeated here because the public field can become null after
			// construction, for example when MakeAgent_GameServerStart_Req is given null. With the
			// check in place, the extract call always receives an instance to fill.
			if ( serverInfoJsonArray == null )
			{
				serverInfoJsonArray = new FGStringArray();
			}

			buffer.ExtractHeaderFromBuffer ( this, ref offset );

			buffer.ExtractFromBuffer ( ref serverInfoJsonArray );

		}
	}
}
