/*
 * Packs and unpacks the AnteServerLogin_Req packet: a short Loginreason and a player OID.
 * MakeLogin_Req sets them and packs them in that order, and ConvertByteToClass reads them back
 * after the header.
 */
namespace SocketCommon
{
	public class AnteServerLogin_Req : PacketBase
	{
		public short Loginreason;
		public long playeroid;

		public AnteServerLogin_Req() : base () { }

		public AnteServerLogin_Req( StateObject _so, byte[] _buffer, int _readsize ) : base ( _so, _buffer, _readsize ) { }

		public void MakeLogin_Req ( 
			short _reason,		long _playeroid		)
		{
			InitPackingPacket ( (uint) AnteServerPacketProtocolEnum.AnteServerLogin_Req );
			Loginreason = _reason;
			playeroid = _playeroid;

			ConvertClassToByte ( );
		}

		protected override byte[] ConvertClassToByte ( )
		{
			FGSocketBuffer buffer = rawPacket.GetBuffer ( );
			// The short goes first. The reader expects a short and then a long, so order and field
			// types must change together on both sides.
			buffer.PackToBuffer ( Loginreason );
			buffer.PackToBuffer ( playeroid );

			buffer.PackHeaderToBuffer ( this );

			return (byte[]) (object) buffer;
		}

		protected override void ConvertByteToClass ( byte[] readbuffer, int readsize )
		{
			PreConvertByteToClassBase ( readbuffer, readsize );

			int offset = 0;
			FGSocketBuffer buffer = rawPacket.GetBuffer ( );

			buffer.ExtractHeaderFromBuffer ( this, ref offset );

			buffer.ExtractFromBuffer ( ref Loginreason );
			buffer.ExtractFromBuffer ( ref playeroid );

		}
	}
}
