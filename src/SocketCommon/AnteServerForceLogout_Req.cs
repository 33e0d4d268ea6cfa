/*
 * Packs and unpacks a request under AnteServerForceLogout_Req that carries a short reason value
 * and a player OID. MakeForceLogout_Req stores _reason in ForceLogout_Reqreason along with the
 * OID, then packs both.
 */
namespace SocketCommon
{
	public class AnteServerForceLogout_Req : PacketBase
	{
		public short ForceLogout_Reqreason;
		public long playeroid;

		public AnteServerForceLogout_Req() : base () { }

		public AnteServerForceLogout_Req( StateObject _so, byte[] _buffer, int _readsize ) : base ( _so, _buffer, _readsize ) { }

		public void MakeForceLogout_Req ( 
			short _reason,		long _playeroid		)
		{
			InitPackingPacket ( (uint) AnteServerPacketProtocolEnum.AnteServerForceLogout_Req );
			ForceLogout_Reqreason = _reason;
			playeroid = _playeroid;

			ConvertClassToByte ( );
		}

		protected override byte[] ConvertClassToByte ( )
		{
			FGSocketBuffer buffer = rawPacket.GetBuffer ( );
			// The reason comes first, then the OID. ConvertByteToClass reads a short and then a
			// long, in the same order.
			buffer.PackToBuffer ( ForceLogout_Reqreason );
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

			buffer.ExtractFromBuffer ( ref ForceLogout_Reqreason );
			buffer.ExtractFromBuffer ( ref playeroid );

		}
	}
}
