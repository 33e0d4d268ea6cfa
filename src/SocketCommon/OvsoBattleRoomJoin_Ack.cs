/*
 * Packs and unpacks the reply to a battle-room join under OvsoBattleRoomJoin_Ack. It carries the
 * room owner's OID, a stage ID, and two OVsOGameRoomPlayerStruct entries for the master and
 * counter player. MakeRoomJoin_Ack assigns all four fields and packs them. ConvertByteToClass
 * first makes sure both player fields hold objects, then reads the header and the four fields in
 * packing order.
 */
namespace SocketCommon
{
	public class OvsoBattleRoomJoin_Ack : PacketBase
	{
		public long		RoomOwner_oid;
		public int		GameStageId;
		/// <summary>
		/// These two fields have no initializer and no constructor sets them, so they stay null
		/// until MakeRoomJoin_Ack or ConvertByteToClass assigns them.
		/// </summary>
		public OVsOGameRoomPlayerStruct	MasterPlayer;
		public OVsOGameRoomPlayerStruct	CounterPlayer;


		public OvsoBattleRoomJoin_Ack() : base () { }

		public OvsoBattleRoomJoin_Ack( StateObject _so, byte[] _buffer, int _readsize ) : base ( _so, _buffer, _readsize ) { }

		public void MakeRoomJoin_Ack(
			long _roomOwner_oid
			, int _GameStageId
			, OVsOGameRoomPlayerStruct _masterPlayer
			, OVsOGameRoomPlayerStruct _counterPlayer)
		{
			InitPackingPacket((uint)AnteServerPacketProtocolEnum.OvsoBattleRoomJoin_Ack);
			RoomOwner_oid			= _roomOwner_oid;
			GameStageId				= _GameStageId;
			MasterPlayer			= _masterPlayer;
			CounterPlayer			= _counterPlayer;
			
			ConvertClassToByte ( );
		}

		protected override byte[] ConvertClassToByte ( )
		{
			FGSocketBuffer buffer = rawPacket.GetBuffer ( );
			buffer.PackToBuffer ( RoomOwner_oid );
			buffer.PackToBuffer ( GameStageId );
			buffer.PackToBuffer ( MasterPlayer );
			buffer.PackToBuffer ( CounterPlayer );
			
			buffer.PackHeaderToBuffer ( this );

			return (byte[]) (object) buffer;
		}

		protected override void ConvertByteToClass ( byte[] readbuffer, int readsize )
		{
			PreConvertByteToClassBase ( readbuffer, readsize );

			int offset = 0;
			FGSocketBuffer buffer = rawPacket.GetBuffer ( );
			// Ensures the extract calls below each receive an object to fill for the master and
			// counter player.
			if ( MasterPlayer == null )
			{
				MasterPlayer = new OVsOGameRoomPlayerStruct();
			}
			if ( CounterPlayer == null )
			{
				CounterPlayer = new OVsOGameRoomPlayerStruct();
			}

			buffer.ExtractHeaderFromBuffer ( this, ref offset );

			buffer.ExtractFromBuffer ( ref RoomOwner_oid );
			buffer.ExtractFromBuffer ( ref GameStageId );
			buffer.ExtractFromBuffer ( ref MasterPlayer );
			buffer.ExtractFromBuffer ( ref CounterPlayer );
			
		}

	}
}
