namespace SocketCommon
{
	/// <summary>
	/// Base of every packet on the room, matchmaking and battle sockets: a header (size, cmdCode)
	/// and the fields the packet class packs after it (wire format in FGSocketBufferExtensions).
	/// A packet to send is made by its Make method, which calls InitPackingPacket and then
	/// ConvertClassToByte; the bytes to send are then rawPacket.GetBuffer() up to
	/// rawPacket.packedSize. A received packet is made with the receiving constructor, then
	/// ReadReceivedPacket reads it, once the constructor of the packet class has set its defaults.
	/// A PacketBase itself is a packet with a header only.
	/// </summary>
	public class PacketBase
	{
		public uint cmdCode;

		public RawPacket rawPacket;

		byte[] receivedBuffer;
		int receivedSize;

		public PacketBase()
		{
			rawPacket = new RawPacket();
		}

		public PacketBase(StateObject _so, byte[] _buffer, int _readsize)
		{
			rawPacket = new RawPacket();
			receivedBuffer = _buffer;
			receivedSize = _readsize;
		}

		/// <summary>
		/// Makes a packet with a header only, such as the room servers' notices.
		/// </summary>
		public void MakePacket(uint _cmdCode)
		{
			InitPackingPacket(_cmdCode);

			ConvertClassToByte();
		}

		/// <summary>
		/// Reads the bytes given to the receiving constructor into the fields.
		/// </summary>
		public void ReadReceivedPacket()
		{
			ConvertByteToClass(receivedBuffer, receivedSize);
		}

		protected void InitPackingPacket(uint _cmdCode)
		{
			cmdCode = _cmdCode;
			rawPacket.InitPacking();
		}

		protected void PreConvertByteToClassBase(byte[] readbuffer, int readsize)
		{
			rawPacket.InitReading(readbuffer, readsize);
		}

		protected virtual byte[] ConvertClassToByte()
		{
			FGSocketBuffer buffer = rawPacket.GetBuffer();

			buffer.PackHeaderToBuffer(this);

			return buffer;
		}

		protected virtual void ConvertByteToClass(byte[] readbuffer, int readsize)
		{
			PreConvertByteToClassBase(readbuffer, readsize);

			int offset = 0;
			FGSocketBuffer buffer = rawPacket.GetBuffer();

			buffer.ExtractHeaderFromBuffer(this, ref offset);
		}
	}
}
