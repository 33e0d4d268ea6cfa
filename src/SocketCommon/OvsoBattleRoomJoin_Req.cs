/*
 * Packs and unpacks the request to join a battle room, carrying UserOID, OvsoBattleRoomKey and
 * AnteRoomKey under OvsoBattleRoomJoin_Req. MakeRoomJoin_Req assigns and packs them in that order,
 * and ConvertByteToClass extracts them in the same order.
 */
namespace SocketCommon
{
	public class OvsoBattleRoomJoin_Req : PacketBase
	{
		public long		UserOID;
		/// <summary>
		/// Unlike the string fields in the other packets here, these two have no string.Empty
		/// initializer, so they are null until assigned.
		/// </summary>
		public string	OvsoBattleRoomKey;
		public string	AnteRoomKey;


		public OvsoBattleRoomJoin_Req() : base () { }

		public OvsoBattleRoomJoin_Req( StateObject _so, byte[] _buffer, int _readsize ) : base ( _so, _buffer, _readsize ) { }

		public void MakeRoomJoin_Req(
			long _useroid
			, string _ovsoBattleroomkey
			, string _anteRoomKey)
		{
			InitPackingPacket((uint)AnteServerPacketProtocolEnum.OvsoBattleRoomJoin_Req);
			UserOID					= _useroid;
			OvsoBattleRoomKey		= _ovsoBattleroomkey;
			AnteRoomKey				= _anteRoomKey;
			
			ConvertClassToByte ( );
		}

		protected override byte[] ConvertClassToByte ( )
		{
			FGSocketBuffer buffer = rawPacket.GetBuffer ( );
			// Two strings follow the long, so their relative order decides which key lands in
			// which field on receipt.
			buffer.PackToBuffer ( UserOID );
			buffer.PackToBuffer ( OvsoBattleRoomKey );
			buffer.PackToBuffer ( AnteRoomKey );
			
			buffer.PackHeaderToBuffer ( this );

			return (byte[]) (object) buffer;
		}

		protected override void ConvertByteToClass ( byte[] readbuffer, int readsize )
		{
			PreConvertByteToClassBase ( readbuffer, readsize );

			int offset = 0;
			FGSocketBuffer buffer = rawPacket.GetBuffer ( );

			buffer.ExtractHeaderFromBuffer ( this, ref offset );

			buffer.ExtractFromBuffer ( ref UserOID );
			buffer.ExtractFromBuffer ( ref OvsoBattleRoomKey );
			buffer.ExtractFromBuffer ( ref AnteRoomKey );
			
		}
	}
}
