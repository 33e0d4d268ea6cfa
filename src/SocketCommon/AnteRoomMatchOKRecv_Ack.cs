/*
 * Packs and unpacks an acknowledgement carrying a player OID and a short result value under
 * AnteRoomMatchOKRecv_Ack. Its body layout is the same as AnteRoomJoin_Ack, but it uses a
 * different protocol code. MakeLogin_Ack is its builder.
 */
namespace SocketCommon
{
	public class AnteRoomMatchOKRecv_Ack : PacketBase
	{
		public long playeroid;
		public short resultinfo;

		public AnteRoomMatchOKRecv_Ack() : base () { }

		public AnteRoomMatchOKRecv_Ack( StateObject _so, byte[] _buffer, int _readsize ) : base ( _so, _buffer, _readsize ) { }

		public void MakeLogin_Ack (
			long _playeroid,		short _resultinfo		)
		{
			// This code is the only thing that tells this packet apart from AnteRoomJoin_Ack,
			// whose body is packed identically.
			InitPackingPacket ( (uint) AnteServerPacketProtocolEnum.AnteRoomMatchOKRecv_Ack );
			playeroid = _playeroid;
			resultinfo = _resultinfo;

			ConvertClassToByte ( );
		}

		protected override byte[] ConvertClassToByte ( )
		{
			FGSocketBuffer buffer = rawPacket.GetBuffer ( );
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
