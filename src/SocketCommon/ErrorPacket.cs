namespace SocketCommon
{
	/// <summary>
	/// Error on the connection: int errorcode, string errorstring. Codes 0 to 3 are the client's
	/// own (see GameSocketManager) and are shown as the generic network error; a server's error
	/// uses a code above 3, and its errorstring is shown as it is.
	/// </summary>
	public class ErrorPacket : PacketBase
	{
		public int errorcode;
		public string errorstring = string.Empty;

		public ErrorPacket() : base () { }

		public ErrorPacket( StateObject _so, byte[] _buffer, int _readsize ) : base ( _so, _buffer, _readsize ) { }

		public void MakeErrorPacket (
			int _errorcode,		string _errorstring		)
		{
			InitPackingPacket ( CommandCode.ERROR );
			errorcode = _errorcode;
			errorstring = _errorstring;

			ConvertClassToByte ( );
		}

		protected override byte[] ConvertClassToByte ( )
		{
			FGSocketBuffer buffer = rawPacket.GetBuffer ( );
			buffer.PackToBuffer ( errorcode );
			buffer.PackToBuffer ( errorstring );

			buffer.PackHeaderToBuffer ( this );

			return (byte[]) (object) buffer;
		}

		protected override void ConvertByteToClass ( byte[] readbuffer, int readsize )
		{
			PreConvertByteToClassBase ( readbuffer, readsize );

			int offset = 0;
			FGSocketBuffer buffer = rawPacket.GetBuffer ( );

			buffer.ExtractHeaderFromBuffer ( this, ref offset );

			buffer.ExtractFromBuffer ( ref errorcode );
			buffer.ExtractFromBuffer ( ref errorstring );
		}
	}
}
