/*
 * Packs and unpacks the acknowledgement carrying two keys, AnteRoomKey and BattleRoomKey, under
 * AnteRoomMatchOK_Ack. MakeLogin_Ack assigns both and packs them, and ConvertByteToClass reads
 * them back.
 */
namespace SocketCommon
{
	public class AnteRoomMatchOK_Ack : PacketBase
	{
		public string AnteRoomKey = string.Empty;
		public string BattleRoomKey = string.Empty;

		public AnteRoomMatchOK_Ack() : base () { }

		public AnteRoomMatchOK_Ack( StateObject _so, byte[] _buffer, int _readsize ) : base ( _so, _buffer, _readsize ) { }

		public void MakeLogin_Ack (
			string _AnteRoomKey,		string _BattleRoomKey		)
		{
			InitPackingPacket ( (uint) AnteServerPacketProtocolEnum.AnteRoomMatchOK_Ack );
			AnteRoomKey = _AnteRoomKey;
			BattleRoomKey = _BattleRoomKey;

			ConvertClassToByte ( );
		}

		protected override byte[] ConvertClassToByte ( )
		{
			FGSocketBuffer buffer = rawPacket.GetBuffer ( );
			// Both fields are strings. Swapping their order on only one side would not fail, but
			// it would deliver each key in the other's field.
			buffer.PackToBuffer ( AnteRoomKey );
			buffer.PackToBuffer ( BattleRoomKey );

			buffer.PackHeaderToBuffer ( this );

			return (byte[]) (object) buffer;
		}

		protected override void ConvertByteToClass ( byte[] readbuffer, int readsize )
		{
			PreConvertByteToClassBase ( readbuffer, readsize );

			int offset = 0;
			FGSocketBuffer buffer = rawPacket.GetBuffer ( );

			buffer.ExtractHeaderFromBuffer ( this, ref offset );

			buffer.ExtractFromBuffer ( ref AnteRoomKey );
			buffer.ExtractFromBuffer ( ref BattleRoomKey );

		}
	}
}
