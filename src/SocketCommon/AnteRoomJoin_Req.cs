/*
 * Packs and unpacks the request carrying a player OID and an ante-room key under AnteRoomJoin_Req.
 * MakeLogin_Req builds it, and ConvertByteToClass reads it back.
 */
namespace SocketCommon
{
	public class AnteRoomJoin_Req : PacketBase
	{
		public long playeroid;
		/// <summary>
		/// This field starts as string.Empty, so it is never null until something assigns it.
		/// </summary>
		public string anteroomkey = string.Empty;

		public AnteRoomJoin_Req() : base () { }

		public AnteRoomJoin_Req( StateObject _so, byte[] _buffer, int _readsize ) : base ( _so, _buffer, _readsize ) { }

		public void MakeLogin_Req (
			long _playeroid,		string _anteroomkey		)
		{
			InitPackingPacket ( (uint) AnteServerPacketProtocolEnum.AnteRoomJoin_Req );
			playeroid = _playeroid;
			anteroomkey = _anteroomkey;

			ConvertClassToByte ( );
		}

		protected override byte[] ConvertClassToByte ( )
		{
			FGSocketBuffer buffer = rawPacket.GetBuffer ( );
			// The long comes before the string, and ConvertByteToClass extracts them in this
			// order.
			buffer.PackToBuffer ( playeroid );
			buffer.PackToBuffer ( anteroomkey );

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
			buffer.ExtractFromBuffer ( ref anteroomkey );

		}
	}
}
