/*
 * Builds and reads the request packet carrying Agent_Auth_Key and AgentMgrID under the
 * Agent_Auth_Req protocol code. MakeAgent_Auth_Req must set both fields before packing, because
 * ConvertClassToByte writes whatever the fields hold at that moment.
 */
namespace SocketCommon
{
	public class Agent_Auth_Req : PacketBase
	{
		public string Agent_Auth_Key = string.Empty;
		public string AgentMgrID = string.Empty;

		public Agent_Auth_Req() : base () { }

		public Agent_Auth_Req( StateObject _so, byte[] _buffer, int _readsize ) : base ( _so, _buffer, _readsize ) { }

		public void MakeAgent_Auth_Req (
			string _Agent_Auth_Key,		string _AgentMgrID		)
		{
			InitPackingPacket ( (uint) AgentPacketProtocol.Agent_Auth_Req );
			Agent_Auth_Key = _Agent_Auth_Key;
			AgentMgrID = _AgentMgrID;

			ConvertClassToByte ( );
		}

		protected override byte[] ConvertClassToByte ( )
		{
			FGSocketBuffer buffer = rawPacket.GetBuffer ( );
			// The key goes first, then the ID. ConvertByteToClass extracts them in this same
			// order, so reordering only one side would swap the two strings on receipt.
			buffer.PackToBuffer ( Agent_Auth_Key );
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

			buffer.ExtractFromBuffer ( ref Agent_Auth_Key );
			buffer.ExtractFromBuffer ( ref AgentMgrID );

		}
	}
}
