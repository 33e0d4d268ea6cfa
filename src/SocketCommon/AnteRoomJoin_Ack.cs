/*
 * Packs and unpacks the reply to a join-room request, holding a player OID and a short result
 * value under AnteRoomJoin_Ack. Its builder method is named MakeLogin_Ack.
 */
namespace SocketCommon
{
	public class AnteRoomJoin_Ack : PacketBase
	{
		public long playeroid;
		public short resultinfo;

		public AnteRoomJoin_Ack() : base () { }

		public AnteRoomJoin_Ack( StateObject _so, byte[] _buffer, int _readsize ) : base ( _so, _buffer, _readsize ) { }

		public void MakeLogin_Ack (
			long _playeroid,		short _resultinfo		)
		{
			InitPackingPacket ( (uint) AnteServerPacketProtocolEnum.AnteRoomJoin_Ack );
			playeroid = _playeroid;
			resultinfo = _resultinfo;

			ConvertClassToByte ( );
		}

		protected override byte[] ConvertClassToByte ( )
		{
			FGSocketBuffer buffer = rawPacket.GetBuffer ( );
			// The wire order is the long playeroid, then the short resultinfo. The extract calls
			// must keep the same order and the same types.
			buffer.PackToBuffer ( playeroid );
			buffer.PackToBuffer ( resultinfo );

			buffer.PackHeaderToBuffer ( this );

			return (byte[]) (object) buffer;
		}

		protected override void ConvertByteToClass ( byte[] readbuffer, int readsize )
		{
			PreConvertByteToClassBase ( readbuffer, readsize );

			int offset = 0;
			FGSocketBuffer buffer = rawPacket.GetBuffer ( );

			buffer.ExtractHeaderFromBuffer ( this, ref offset );

			buffer.ExtractFromBuffer ( ref playeroid );
			buffer.ExtractFromBuffer ( ref resultinfo );

		}
	}
}
