namespace SocketCommon
{
	/// <summary>
	/// Request to open (host) or join (guest) a co-op room after the login: long playeroid,
	/// string roomkey (the key the room create or join API answered).
	/// </summary>
	public class RoomJoin_Req : PacketBase
	{
		public long playeroid;
		public string roomkey = string.Empty;

		public RoomJoin_Req() : base () { }

		public RoomJoin_Req( StateObject _so, byte[] _buffer, int _readsize ) : base ( _so, _buffer, _readsize ) { }

		/// <summary>
		/// The host opens the room under CommandCode.MULTI_ROOM_CREATE_OWNER.
		/// </summary>
		public void MakeRoomCreateOwner_Req (
			long _playeroid,		string _roomkey		)
		{
			InitPackingPacket ( CommandCode.MULTI_ROOM_CREATE_OWNER );
			playeroid = _playeroid;
			roomkey = _roomkey;

			ConvertClassToByte ( );
		}

		/// <summary>
		/// A guest joins the room under CommandCode.MULTI_ROOM_JOIN.
		/// </summary>
		public void MakeRoomJoin_Req (
			long _playeroid,		string _roomkey		)
		{
			InitPackingPacket ( CommandCode.MULTI_ROOM_JOIN );
			playeroid = _playeroid;
			roomkey = _roomkey;

			ConvertClassToByte ( );
		}

		protected override byte[] ConvertClassToByte ( )
		{
			FGSocketBuffer buffer = rawPacket.GetBuffer ( );
			buffer.PackToBuffer ( playeroid );
			buffer.PackToBuffer ( roomkey );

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
			buffer.ExtractFromBuffer ( ref roomkey );
		}
	}
}
