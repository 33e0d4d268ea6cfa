/*
 * Packs and unpacks a command request under Agent_GameServerCMD_Req that names a list of server
 * IDs and carries one command code.
 */
namespace SocketCommon
{
	public class Agent_GameServerCMD_Req : PacketBase
	{
		/// <summary>
		/// This field has no initializer. Both constructors give it an empty FGStringArray when it
		/// is still null, so a packet built without MakeAgent_GameServerCMD_Req still has an array
		/// to pack.
		/// </summary>
		public FGStringArray serverIDArray;
		public int AgentCMDCode;

		public Agent_GameServerCMD_Req() : base () 
		{
			AgentCMDCode = 0;
			if ( serverIDArray == null )
			{
				serverIDArray = new FGStringArray();
			}			
		}

		public Agent_GameServerCMD_Req( StateObject _so, byte[] _buffer, int _readsize ) : base ( _so, _buffer, _readsize )
		{
			AgentCMDCode = 0;
			if ( serverIDArray == null )
			{
				serverIDArray = new FGStringArray();
			}
		}

		public void MakeAgent_GameServerCMD_Req (
			FGStringArray _serverIDArray		
			,int _CMDCode
			)
		{
			InitPackingPacket ( (uint) AgentPacketProtocol.Agent_GameServerCMD_Req );
			serverIDArray = _serverIDArray;
			AgentCMDCode = _CMDCode;

			ConvertClassToByte ( );
		}

		protected override byte[] ConvertClassToByte ( )
		{
			FGSocketBuffer buffer = rawPacket.GetBuffer ( );
			// The array goes first and the command code after it. The extract calls in
			// ConvertByteToClass follow the same order.
			buffer.PackToBuffer ( serverIDArray );
			buffer.PackToBuffer ( AgentCMDCode );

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
			buffer.ExtractFromBuffer ( ref AgentCMDCode );

		}
	}
}
