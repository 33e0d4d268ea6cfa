/*
 * Packs and unpacks the notice that a player left a room, whose only body field is that player's
 * long id. MakeRoomOut_Ack sets the command and id, then packs; ConvertByteToClass reads the
 * header, then the id.
 */
namespace SocketCommon
{
	/// <summary>
	/// A player left the room (CommandCode.MULTI_ROOM_OUT): long playeroid.
	/// </summary>
	public class RoomOut_Ack : PacketBase
	{
		public long playeroid;

		public RoomOut_Ack() : base () { }

		public RoomOut_Ack( StateObject _so, byte[] _buffer, int _readsize ) : base ( _so, _buffer, _readsize ) { }

		public void MakeRoomOut_Ack (
			long _playeroid		)
		{
			InitPackingPacket ( CommandCode.MULTI_ROOM_OUT );
			playeroid = _playeroid;

			ConvertClassToByte ( );
		}

		protected override byte[] ConvertClassToByte ( )
		{
			FGSocketBuffer buffer = rawPacket.GetBuffer ( );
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

			// Must mirror the packing order in ConvertClassToByte; a new field goes in the same
			// place on both sides.
			buffer.ExtractFromBuffer ( ref playeroid );
		}
	}
}
