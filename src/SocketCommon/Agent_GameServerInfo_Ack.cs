/*
 * Packs and unpacks the reply that carries an FGServerInfoList under Agent_GameServerInfo_Ack. The
 * sender passes the list to MakeAgent_GameServerInfo_Ack, which packs it as the only body field.
 * The receiver gets it back in serverInfoList through ConvertByteToClass.
 */
namespace SocketCommon
{
	public class Agent_GameServerInfo_Ack : PacketBase
	{
		public FGServerInfoList serverInfoList;

		/// <summary>
		/// An empty list is created when the field is still null. As a result, serverInfoList is
		/// never null after either constructor has run.
		/// </summary>
		public Agent_GameServerInfo_Ack() : base () 
		{
			if ( serverInfoList == null )
			{
				serverInfoList = new FGServerInfoList();
			}
		}

		public Agent_GameServerInfo_Ack( StateObject _so, byte[] _buffer, int _readsize ) : base ( _so, _buffer, _readsize ) 
		{
			if ( serverInfoList == null )
			{
				serverInfoList = new FGServerInfoList();
			}
		}

		public void MakeAgent_GameServerInfo_Ack (
			FGServerInfoList _serverInfoList		)
		{
			InitPackingPacket ( (uint) AgentPacketProtocol.Agent_GameServerInfo_Ack );
			serverInfoList = _serverInfoList;

			ConvertClassToByte ( );
		}

		protected override byte[] ConvertClassToByte ( )
		{
			FGSocketBuffer buffer = rawPacket.GetBuffer ( );
			buffer.PackToBuffer ( serverInfoList );

			buffer.PackHeaderToBuffer ( this );

			return (byte[]) (object) buffer;
		}

		protected override void ConvertByteToClass ( byte[] readbuffer, int readsize )
		{
			PreConvertByteToClassBase ( readbuffer, readsize );

			int offset = 0;
			FGSocketBuffer buffer = rawPacket.GetBuffer ( );

			buffer.ExtractHeaderFromBuffer ( this, ref offset );

			buffer.ExtractFromBuffer ( ref serverInfoList );

		}
	}
}
