namespace SocketCommon
{
	/// <summary>
	/// The co-op room as it now is (CommandCode.MULTI_ROOM_JOIN): MultiGameRoomStruct mgrs, with its
	/// four player slots (an empty slot has RoomPlayer_oid 0).
	/// </summary>
	public class RoomJoin_Ack : PacketBase
	{
		/// <summary>
		/// Null until the make method or the extract sets it.
		/// </summary>
		public MultiGameRoomStruct mgrs;

		public RoomJoin_Ack() : base () { }

		public RoomJoin_Ack( StateObject _so, byte[] _buffer, int _readsize ) : base ( _so, _buffer, _readsize ) { }

		public void MakeRoomJoin_Ack (
			MultiGameRoomStruct _mgrs		)
		{
			InitPackingPacket ( CommandCode.MULTI_ROOM_JOIN );
			mgrs = _mgrs;

			ConvertClassToByte ( );
		}

		protected override byte[] ConvertClassToByte ( )
		{
			FGSocketBuffer buffer = rawPacket.GetBuffer ( );
			buffer.PackToBuffer ( mgrs );

			buffer.PackHeaderToBuffer ( this );

			return (byte[]) (object) buffer;
		}

		protected override void ConvertByteToClass ( byte[] readbuffer, int readsize )
		{
			PreConvertByteToClassBase ( readbuffer, readsize );

			int offset = 0;
			FGSocketBuffer buffer = rawPacket.GetBuffer ( );

			buffer.ExtractHeaderFromBuffer ( this, ref offset );

			// The room is made by the extract when the field is still null.
			buffer.ExtractFromBuffer ( ref mgrs );
		}
	}
}
