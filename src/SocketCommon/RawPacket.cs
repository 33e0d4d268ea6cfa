using System;
using System.Runtime.CompilerServices;

namespace SocketCommon
{
	/// <summary>
	/// The bytes of one packet (its FGSocketBuffer) and the positions where the next field is packed
	/// and extracted. The FGSocketBuffer methods are handed only the byte array, so every buffer made
	/// here is registered against its RawPacket and Find looks it up again.
	/// </summary>
	public class RawPacket
	{
		/// <summary>
		/// Room for the biggest packet that can be packed, header included; a room JSON message is
		/// meant to stay under 10000 bytes.
		/// </summary>
		public const int MAX_PACKET_SIZE = 65536;

		static ConditionalWeakTable<byte[], RawPacket> rawPacketTable = new ConditionalWeakTable<byte[], RawPacket>();

		byte[] buffer;

		/// <summary>
		/// Bytes packed so far, header included; once the header is packed, the size of the packet.
		/// </summary>
		public int packedSize;

		/// <summary>
		/// Offset of the next field to extract.
		/// </summary>
		public int readOffset;

		public FGSocketBuffer GetBuffer()
		{
			return buffer;
		}

		/// <summary>
		/// Starts an empty buffer to pack into; the body starts after the header, which is packed
		/// last.
		/// </summary>
		public void InitPacking()
		{
			buffer = new byte[MAX_PACKET_SIZE];
			packedSize = FGSocketBufferExtensions.HEADER_SIZE;
			readOffset = 0;
			rawPacketTable.Add(buffer, this);
		}

		/// <summary>
		/// Takes a copy of the received bytes to extract from, from the start of the header.
		/// </summary>
		public void InitReading(byte[] readbuffer, int readsize)
		{
			buffer = new byte[readsize];
			Buffer.BlockCopy(readbuffer, 0, buffer, 0, readsize);
			packedSize = readsize;
			readOffset = 0;
			rawPacketTable.Add(buffer, this);
		}

		public static RawPacket Find(byte[] buffer)
		{
			RawPacket rawPacket;
			rawPacketTable.TryGetValue(buffer, out rawPacket);
			return rawPacket;
		}
	}
}
