/*
 * Builds and reads the acknowledgement packet that carries AgentMgrID. MakeAgent_Auth_Ack tags the
 * packet with the Agent_Auth_Ack protocol code, stores the ID and packs it. ConvertByteToClass
 * reads the same field back after extracting the header.
 */
namespace SocketCommon
{
	public class Agent_Auth_Ack : PacketBase
	{
		public string AgentMgrID = string.Empty;

		public Agent_Auth_Ack() : base () { }

		public Agent_Auth_Ack( StateObject _so, byte[] _buffer, int _readsize ) : base ( _so, _buffer, _readsize ) { }

		public void MakeAgent_Auth_Ack (
			string _Agent_Auth_Key,		string _AgentMgrID		)
		{
			InitPackingPacket ( (uint) AgentPacketProtocol.Agent_Auth_Ack );
			
			AgentMgrID = _AgentMgrID;

			ConvertClassToByte ( );
		}

		protected override byte[] ConvertClassToByte ( )
		{
			FGSocketBuffer buffer = rawPacket.GetBuffer ( );
			
			// The body is packed before the header. The reader extracts the header first and then
			// AgentMgrID.
			buffer.PackToBuffer ( AgentMgrID );

			buffer.PackHeaderToBuffer ( this );

			return (byte[]) (object) buffer;
		}

		protected override void ConvertByteToClass ( byte[] readbuffer, int readsize )
		{
			PreConvertByteToClassBase ( readbuffer, readsize );

			int offset = 0;
			FGSocketBuffer buffer = rawPacket.GetBuffer ( );

			buffer.ExtractHeaderFromBuffer ( this, ref offset );

			
			buffer.ExtractFromBuffer ( ref AgentMgrID );

		}
	}
}
