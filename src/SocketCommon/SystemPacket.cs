namespace SocketCommon
{
	/// <summary>
	/// Notice about the connection itself, raised by GameSocketManager: int msgcode.
	/// </summary>
	public class SystemPacket : PacketBase
	{
		/// <summary>
		/// msgcode values.
		/// </summary>
		public static class Code
		{
			/// <summary>
			/// The connection is open; the login is sent next.
			/// </summary>
			public const int SOCKET_OPEN = 3;
		}

		public int msgcode;

		public SystemPacket() : base () { }

		public SystemPacket( StateObject _so, byte[] _buffer, int _readsize ) : base ( _so, _buffer, _readsize ) { }

		public void MakeSystemPacket (
			int _msgcode		)
		{
			InitPackingPacket ( CommandCode.SYSTEM );
			msgcode = _msgcode;

			ConvertClassToByte ( );
		}

		protected override byte[] ConvertClassToByte ( )
		{
			FGSocketBuffer buffer = rawPacket.GetBuffer ( );
			buffer.PackToBuffer ( msgcode );

			buffer.PackHeaderToBuffer ( this );

			return (byte[]) (object) buffer;
		}

		protected override void ConvertByteToClass ( byte[] readbuffer, int readsize )
		{
			PreConvertByteToClassBase ( readbuffer, readsize );

			int offset = 0;
			FGSocketBuffer buffer = rawPacket.GetBuffer ( );

			buffer.ExtractHeaderFromBuffer ( this, ref offset );

			buffer.ExtractFromBuffer ( ref msgcode );
		}
	}
}
