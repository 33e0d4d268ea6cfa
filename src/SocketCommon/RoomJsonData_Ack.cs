namespace SocketCommon
{
	/// <summary>
	/// A room message from another player, as the server hands it on (CommandCode.MULTI_ROOM_JSON_DATA):
	/// string jsonData, a RoomJson ({"type": RoomJsonDataType as a number, "data": string}).
	/// </summary>
	public class RoomJsonData_Ack : PacketBase
	{
		public string jsonData = string.Empty;

		public RoomJsonData_Ack() : base () { }

		public RoomJsonData_Ack( StateObject _so, byte[] _buffer, int _readsize ) : base ( _so, _buffer, _readsize ) { }

		public void MakeRoomJsonData_Ack (
			string _jsonData		)
		{
			InitPackingPacket ( CommandCode.MULTI_ROOM_JSON_DATA );
			jsonData = _jsonData;

			ConvertClassToByte ( );
		}

		protected override byte[] ConvertClassToByte ( )
		{
			FGSocketBuffer buffer = rawPacket.GetBuffer ( );
			buffer.PackToBuffer ( jsonData );

			buffer.PackHeaderToBuffer ( this );

			return (byte[]) (object) buffer;
		}

		protected override void ConvertByteToClass ( byte[] readbuffer, int readsize )
		{
			PreConvertByteToClassBase ( readbuffer, readsize );

			int offset = 0;
			FGSocketBuffer buffer = rawPacket.GetBuffer ( );

			buffer.ExtractHeaderFromBuffer ( this, ref offset );

			buffer.ExtractFromBuffer ( ref jsonData );
		}
	}
}
