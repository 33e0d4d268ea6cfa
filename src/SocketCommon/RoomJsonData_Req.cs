using MultiPlayMessage;

namespace SocketCommon
{
	/// <summary>
	/// A room message sent to the server: string jsonData, a RoomJson. Under
	/// CommandCode.MULTI_ROOM_JSON_DATA it goes to everyone else in the room; under
	/// MULTIPLAY_SOCKET_PROTOCOL.RESPONSE_GAME_MESSAGE_TO_HOST to the room's host only. Either way
	/// the server hands it on as a RoomJsonData_Ack.
	/// </summary>
	public class RoomJsonData_Req : PacketBase
	{
		public string jsonData = string.Empty;

		public RoomJsonData_Req() : base () { }

		public RoomJsonData_Req( StateObject _so, byte[] _buffer, int _readsize ) : base ( _so, _buffer, _readsize ) { }

		public void MakeRoomJsonData_Req (
			string _jsonData		)
		{
			InitPackingPacket ( CommandCode.MULTI_ROOM_JSON_DATA );
			jsonData = _jsonData;

			ConvertClassToByte ( );
		}

		public void MakeRoomJsonDataToHost_Req (
			string _jsonData		)
		{
			InitPackingPacket ( (uint) MULTIPLAY_SOCKET_PROTOCOL.RESPONSE_GAME_MESSAGE_TO_HOST );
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
