using System;
using System.Buffers.Binary;
using System.Text;

namespace SocketCommon
{
	/// <summary>
	/// Pack and extract methods of FGSocketBuffer (a packet's byte array; see FGSocketBuffer.cs).
	/// Wire format, all numbers little-endian:
	///   header: int size of the whole packet in bytes (header included), uint cmdCode;
	///   body: the fields in the order the packet class packs them, with no gap or tag:
	///     short 2 bytes, int 4 bytes, long 8 bytes;
	///     string: int byte count, then that many bytes of UTF-8 (count -1 for null);
	///     FGStringArray: int count (-1 for null), then each string;
	///     FGServerInfoList: int count (-1 for null), then each FGServerInfo
	///       (string serverID, int currentServerCPU, currentServerRam, currentServerRoomNum, currentServerUserNum);
	///     a room or player struct: its fields in declaration order (see the methods below).
	/// Packing writes at RawPacket.packedSize, extracting reads at RawPacket.readOffset, so the fields
	/// must be extracted in the order they were packed. Extracting into a field that holds null
	/// makes the object first (an FGStringArray or FGServerInfoList packed as null comes back null);
	/// a room or player struct packed must not be null.
	/// </summary>
	public static class FGSocketBufferExtensions
	{
		/// <summary>
		/// int size and uint cmdCode.
		/// </summary>
		public const int HEADER_SIZE = 8;

		/// <summary>
		/// Size of the whole packet, read from its header (the first HEADER_SIZE bytes are enough).
		/// </summary>
		public static int GetPacketSize(this FGSocketBuffer buffer)
		{
			return BinaryPrimitives.ReadInt32LittleEndian(new ReadOnlySpan<byte>(buffer, 0, 4));
		}

		/// <summary>
		/// Command code of the packet, read from its header.
		/// </summary>
		public static uint GetCmdCode(this FGSocketBuffer buffer)
		{
			return BinaryPrimitives.ReadUInt32LittleEndian(new ReadOnlySpan<byte>(buffer, 4, 4));
		}

		/// <summary>
		/// Packed after the body, so the size written is that of the whole packet.
		/// </summary>
		public static void PackHeaderToBuffer(this FGSocketBuffer buffer, PacketBase packet)
		{
			RawPacket rawPacket = RawPacket.Find(buffer);
			BinaryPrimitives.WriteInt32LittleEndian(new Span<byte>(buffer, 0, 4), rawPacket.packedSize);
			BinaryPrimitives.WriteUInt32LittleEndian(new Span<byte>(buffer, 4, 4), packet.cmdCode);
		}

		/// <summary>
		/// Reads the command code into the packet and moves offset, and the extract position, past
		/// the header.
		/// </summary>
		public static void ExtractHeaderFromBuffer(this FGSocketBuffer buffer, PacketBase packet, ref int offset)
		{
			packet.cmdCode = BinaryPrimitives.ReadUInt32LittleEndian(new ReadOnlySpan<byte>(buffer, offset + 4, 4));
			offset += HEADER_SIZE;
			RawPacket.Find(buffer).readOffset = offset;
		}

		#region short, int, long, string

		/// <summary>
		/// The next size bytes to pack into; the pack position moves past them.
		/// </summary>
		static Span<byte> PackSpan(FGSocketBuffer buffer, int size)
		{
			RawPacket rawPacket = RawPacket.Find(buffer);
			Span<byte> span = new Span<byte>(buffer, rawPacket.packedSize, size);
			rawPacket.packedSize += size;
			return span;
		}

		/// <summary>
		/// The next size bytes to extract; the extract position moves past them.
		/// </summary>
		static ReadOnlySpan<byte> ExtractSpan(FGSocketBuffer buffer, int size)
		{
			RawPacket rawPacket = RawPacket.Find(buffer);
			ReadOnlySpan<byte> span = new ReadOnlySpan<byte>(buffer, rawPacket.readOffset, size);
			rawPacket.readOffset += size;
			return span;
		}

		public static void PackToBuffer(this FGSocketBuffer buffer, short value)
		{
			BinaryPrimitives.WriteInt16LittleEndian(PackSpan(buffer, 2), value);
		}

		public static void ExtractFromBuffer(this FGSocketBuffer buffer, ref short value)
		{
			value = BinaryPrimitives.ReadInt16LittleEndian(ExtractSpan(buffer, 2));
		}

		public static void PackToBuffer(this FGSocketBuffer buffer, int value)
		{
			BinaryPrimitives.WriteInt32LittleEndian(PackSpan(buffer, 4), value);
		}

		public static void ExtractFromBuffer(this FGSocketBuffer buffer, ref int value)
		{
			value = BinaryPrimitives.ReadInt32LittleEndian(ExtractSpan(buffer, 4));
		}

		public static void PackToBuffer(this FGSocketBuffer buffer, long value)
		{
			BinaryPrimitives.WriteInt64LittleEndian(PackSpan(buffer, 8), value);
		}

		public static void ExtractFromBuffer(this FGSocketBuffer buffer, ref long value)
		{
			value = BinaryPrimitives.ReadInt64LittleEndian(ExtractSpan(buffer, 8));
		}

		public static void PackToBuffer(this FGSocketBuffer buffer, string value)
		{
			if (value == null)
			{
				buffer.PackToBuffer(-1);
				return;
			}

			byte[] bytes = Encoding.UTF8.GetBytes(value);
			buffer.PackToBuffer(bytes.Length);
			bytes.CopyTo(PackSpan(buffer, bytes.Length));
		}

		public static void ExtractFromBuffer(this FGSocketBuffer buffer, ref string value)
		{
			int length = 0;
			buffer.ExtractFromBuffer(ref length);
			if (length < 0)
			{
				value = null;
				return;
			}

			value = Encoding.UTF8.GetString(ExtractSpan(buffer, length));
		}

		#endregion

		#region FGStringArray, FGServerInfoList

		/// <summary>
		/// The count packed is that of stringList; stringNum is set again by Add on extract.
		/// </summary>
		public static void PackToBuffer(this FGSocketBuffer buffer, FGStringArray value)
		{
			if (value == null)
			{
				buffer.PackToBuffer(-1);
				return;
			}

			buffer.PackToBuffer(value.stringList.Count);
			for (int i = 0; i < value.stringList.Count; i++)
			{
				buffer.PackToBuffer(value.stringList[i]);
			}
		}

		/// <summary>
		/// Reads into the array in the field, made first when the field is null.
		/// </summary>
		public static void ExtractFromBuffer(this FGSocketBuffer buffer, ref FGStringArray value)
		{
			int count = 0;
			buffer.ExtractFromBuffer(ref count);
			if (count < 0)
			{
				value = null;
				return;
			}

			if (value == null)
			{
				value = new FGStringArray();
			}
			value.Clear();
			for (int i = 0; i < count; i++)
			{
				string str = null;
				buffer.ExtractFromBuffer(ref str);
				value.Add(str);
			}
		}

		/// <summary>
		/// The count packed is that of serverInfoList; serverInfoListNum is set to it on extract.
		/// </summary>
		public static void PackToBuffer(this FGSocketBuffer buffer, FGServerInfoList value)
		{
			if (value == null)
			{
				buffer.PackToBuffer(-1);
				return;
			}

			buffer.PackToBuffer(value.serverInfoList.Count);
			for (int i = 0; i < value.serverInfoList.Count; i++)
			{
				FGServerInfo info = value.serverInfoList[i];
				buffer.PackToBuffer(info.serverID);
				buffer.PackToBuffer(info.currentServerCPU);
				buffer.PackToBuffer(info.currentServerRam);
				buffer.PackToBuffer(info.currentServerRoomNum);
				buffer.PackToBuffer(info.currentServerUserNum);
			}
		}

		public static void ExtractFromBuffer(this FGSocketBuffer buffer, ref FGServerInfoList value)
		{
			int count = 0;
			buffer.ExtractFromBuffer(ref count);
			if (count < 0)
			{
				value = null;
				return;
			}

			if (value == null)
			{
				value = new FGServerInfoList();
			}
			value.serverInfoList.Clear();
			for (int i = 0; i < count; i++)
			{
				FGServerInfo info = new FGServerInfo();
				buffer.ExtractFromBuffer(ref info.serverID);
				buffer.ExtractFromBuffer(ref info.currentServerCPU);
				buffer.ExtractFromBuffer(ref info.currentServerRam);
				buffer.ExtractFromBuffer(ref info.currentServerRoomNum);
				buffer.ExtractFromBuffer(ref info.currentServerUserNum);
				value.serverInfoList.Add(info);
			}
			value.serverInfoListNum = count;
		}

		#endregion

		#region Co-op room (MultiGameRoomStruct)

		/// <summary>
		/// long RoomOwner_oid, string RoomOwner_Nickname, int RoomOwner_UnittableIndex,
		/// int RoomOwner_TeamEmblem, string Channel_ID, int Roompasswd_Num, int RoomState,
		/// string RoomKey, int GameStageId, string ServerIPaddr, int ServerPort,
		/// int player count, then each MultiGameRoomPlayerStruct.
		/// </summary>
		public static void PackToBuffer(this FGSocketBuffer buffer, MultiGameRoomStruct value)
		{
			buffer.PackToBuffer(value.RoomOwner_oid);
			buffer.PackToBuffer(value.RoomOwner_Nickname);
			buffer.PackToBuffer(value.RoomOwner_UnittableIndex);
			buffer.PackToBuffer(value.RoomOwner_TeamEmblem);
			buffer.PackToBuffer(value.Channel_ID);
			buffer.PackToBuffer(value.Roompasswd_Num);
			buffer.PackToBuffer(value.RoomState);
			buffer.PackToBuffer(value.RoomKey);
			buffer.PackToBuffer(value.GameStageId);
			buffer.PackToBuffer(value.ServerIPaddr);
			buffer.PackToBuffer(value.ServerPort);

			buffer.PackToBuffer(value.PlayerList.Length);
			for (int i = 0; i < value.PlayerList.Length; i++)
			{
				buffer.PackToBuffer(value.PlayerList[i]);
			}
		}

		/// <summary>
		/// Reads into the room in the field, made first when the field is null; the player list is
		/// made anew with the count received.
		/// </summary>
		public static void ExtractFromBuffer(this FGSocketBuffer buffer, ref MultiGameRoomStruct value)
		{
			if (value == null)
			{
				value = new MultiGameRoomStruct();
			}

			buffer.ExtractFromBuffer(ref value.RoomOwner_oid);
			buffer.ExtractFromBuffer(ref value.RoomOwner_Nickname);
			buffer.ExtractFromBuffer(ref value.RoomOwner_UnittableIndex);
			buffer.ExtractFromBuffer(ref value.RoomOwner_TeamEmblem);
			buffer.ExtractFromBuffer(ref value.Channel_ID);
			buffer.ExtractFromBuffer(ref value.Roompasswd_Num);
			buffer.ExtractFromBuffer(ref value.RoomState);
			buffer.ExtractFromBuffer(ref value.RoomKey);
			buffer.ExtractFromBuffer(ref value.GameStageId);
			buffer.ExtractFromBuffer(ref value.ServerIPaddr);
			buffer.ExtractFromBuffer(ref value.ServerPort);

			int count = 0;
			buffer.ExtractFromBuffer(ref count);
			value.PlayerList = new MultiGameRoomPlayerStruct[count];
			for (int i = 0; i < count; i++)
			{
				buffer.ExtractFromBuffer(ref value.PlayerList[i]);
			}
		}

		/// <summary>
		/// long RoomPlayer_oid, string RoomPlayer_Nickname, RoomPlayer_Unit1, RoomPlayer_Unit2,
		/// int RoomPlayer_TeamEmblem.
		/// </summary>
		static void PackToBuffer(this FGSocketBuffer buffer, MultiGameRoomPlayerStruct value)
		{
			buffer.PackToBuffer(value.RoomPlayer_oid);
			buffer.PackToBuffer(value.RoomPlayer_Nickname);
			buffer.PackToBuffer(value.RoomPlayer_Unit1);
			buffer.PackToBuffer(value.RoomPlayer_Unit2);
			buffer.PackToBuffer(value.RoomPlayer_TeamEmblem);
		}

		static void ExtractFromBuffer(this FGSocketBuffer buffer, ref MultiGameRoomPlayerStruct value)
		{
			if (value == null)
			{
				value = new MultiGameRoomPlayerStruct();
			}

			buffer.ExtractFromBuffer(ref value.RoomPlayer_oid);
			buffer.ExtractFromBuffer(ref value.RoomPlayer_Nickname);
			buffer.ExtractFromBuffer(ref value.RoomPlayer_Unit1);
			buffer.ExtractFromBuffer(ref value.RoomPlayer_Unit2);
			buffer.ExtractFromBuffer(ref value.RoomPlayer_TeamEmblem);
		}

		/// <summary>
		/// long unit_oid, int unit_table_index, long unit_total_exp, int unit_level,
		/// int unit_awake_level, int unit_level_upgrade, int unit_luck_point, int boost_attack,
		/// int boost_distance, int boost_hp, long ultimateskill, int ultimateskill_exp,
		/// int unit_equip_cubeid.
		/// </summary>
		static void PackToBuffer(this FGSocketBuffer buffer, MultiGameRoomPlayerUnitInfoStruct value)
		{
			buffer.PackToBuffer(value.unit_oid);
			buffer.PackToBuffer(value.unit_table_index);
			buffer.PackToBuffer(value.unit_total_exp);
			buffer.PackToBuffer(value.unit_level);
			buffer.PackToBuffer(value.unit_awake_level);
			buffer.PackToBuffer(value.unit_level_upgrade);
			buffer.PackToBuffer(value.unit_luck_point);
			buffer.PackToBuffer(value.boost_attack);
			buffer.PackToBuffer(value.boost_distance);
			buffer.PackToBuffer(value.boost_hp);
			buffer.PackToBuffer(value.ultimateskill);
			buffer.PackToBuffer(value.ultimateskill_exp);
			buffer.PackToBuffer(value.unit_equip_cubeid);
		}

		static void ExtractFromBuffer(this FGSocketBuffer buffer, ref MultiGameRoomPlayerUnitInfoStruct value)
		{
			if (value == null)
			{
				value = new MultiGameRoomPlayerUnitInfoStruct();
			}

			buffer.ExtractFromBuffer(ref value.unit_oid);
			buffer.ExtractFromBuffer(ref value.unit_table_index);
			buffer.ExtractFromBuffer(ref value.unit_total_exp);
			buffer.ExtractFromBuffer(ref value.unit_level);
			buffer.ExtractFromBuffer(ref value.unit_awake_level);
			buffer.ExtractFromBuffer(ref value.unit_level_upgrade);
			buffer.ExtractFromBuffer(ref value.unit_luck_point);
			buffer.ExtractFromBuffer(ref value.boost_attack);
			buffer.ExtractFromBuffer(ref value.boost_distance);
			buffer.ExtractFromBuffer(ref value.boost_hp);
			buffer.ExtractFromBuffer(ref value.ultimateskill);
			buffer.ExtractFromBuffer(ref value.ultimateskill_exp);
			buffer.ExtractFromBuffer(ref value.unit_equip_cubeid);
		}

		#endregion

		#region One-on-one battle player (OVsOGameRoomPlayerStruct)

		/// <summary>
		/// long RoomPlayer_oid, string RoomPlayer_Nickname, int lancode, RoomPlayer_Unit1 to
		/// RoomPlayer_Unit4, int RoomPlayer_TeamEmblem, int OvsoBattleHiddenScore,
		/// int OvsoBattleScoreGrade, int OvsoBattleScore, int OvsoBattleTotalRecord,
		/// int OvsoBattleWinRecord, int OvsoBattleLoseRecord, int OvsoBattleDrawRecord.
		/// </summary>
		public static void PackToBuffer(this FGSocketBuffer buffer, OVsOGameRoomPlayerStruct value)
		{
			buffer.PackToBuffer(value.RoomPlayer_oid);
			buffer.PackToBuffer(value.RoomPlayer_Nickname);
			buffer.PackToBuffer(value.lancode);
			buffer.PackToBuffer(value.RoomPlayer_Unit1);
			buffer.PackToBuffer(value.RoomPlayer_Unit2);
			buffer.PackToBuffer(value.RoomPlayer_Unit3);
			buffer.PackToBuffer(value.RoomPlayer_Unit4);
			buffer.PackToBuffer(value.RoomPlayer_TeamEmblem);
			buffer.PackToBuffer(value.OvsoBattleHiddenScore);
			buffer.PackToBuffer(value.OvsoBattleScoreGrade);
			buffer.PackToBuffer(value.OvsoBattleScore);
			buffer.PackToBuffer(value.OvsoBattleTotalRecord);
			buffer.PackToBuffer(value.OvsoBattleWinRecord);
			buffer.PackToBuffer(value.OvsoBattleLoseRecord);
			buffer.PackToBuffer(value.OvsoBattleDrawRecord);
		}

		/// <summary>
		/// Reads into the player in the field, made first when the field is null.
		/// </summary>
		public static void ExtractFromBuffer(this FGSocketBuffer buffer, ref OVsOGameRoomPlayerStruct value)
		{
			if (value == null)
			{
				value = new OVsOGameRoomPlayerStruct();
			}

			buffer.ExtractFromBuffer(ref value.RoomPlayer_oid);
			buffer.ExtractFromBuffer(ref value.RoomPlayer_Nickname);
			buffer.ExtractFromBuffer(ref value.lancode);
			buffer.ExtractFromBuffer(ref value.RoomPlayer_Unit1);
			buffer.ExtractFromBuffer(ref value.RoomPlayer_Unit2);
			buffer.ExtractFromBuffer(ref value.RoomPlayer_Unit3);
			buffer.ExtractFromBuffer(ref value.RoomPlayer_Unit4);
			buffer.ExtractFromBuffer(ref value.RoomPlayer_TeamEmblem);
			buffer.ExtractFromBuffer(ref value.OvsoBattleHiddenScore);
			buffer.ExtractFromBuffer(ref value.OvsoBattleScoreGrade);
			buffer.ExtractFromBuffer(ref value.OvsoBattleScore);
			buffer.ExtractFromBuffer(ref value.OvsoBattleTotalRecord);
			buffer.ExtractFromBuffer(ref value.OvsoBattleWinRecord);
			buffer.ExtractFromBuffer(ref value.OvsoBattleLoseRecord);
			buffer.ExtractFromBuffer(ref value.OvsoBattleDrawRecord);
		}

		/// <summary>
		/// The same thirteen fields as MultiGameRoomPlayerUnitInfoStruct, so it goes on the wire as
		/// one.
		/// </summary>
		static void PackToBuffer(this FGSocketBuffer buffer, OVsOGameRoomPlayerUnitInfoStruct value)
		{
			MultiGameRoomPlayerUnitInfoStruct unit = new MultiGameRoomPlayerUnitInfoStruct();
			unit.SetUnitInfo(value.unit_oid, value.unit_table_index, value.unit_total_exp, value.unit_level, value.unit_awake_level, value.unit_level_upgrade, value.unit_luck_point, value.boost_attack, value.boost_distance, value.boost_hp, value.ultimateskill, value.ultimateskill_exp, value.unit_equip_cubeid);
			buffer.PackToBuffer(unit);
		}

		static void ExtractFromBuffer(this FGSocketBuffer buffer, ref OVsOGameRoomPlayerUnitInfoStruct value)
		{
			if (value == null)
			{
				value = new OVsOGameRoomPlayerUnitInfoStruct();
			}

			MultiGameRoomPlayerUnitInfoStruct unit = null;
			buffer.ExtractFromBuffer(ref unit);
			value.SetUnitInfo(unit.unit_oid, unit.unit_table_index, unit.unit_total_exp, unit.unit_level, unit.unit_awake_level, unit.unit_level_upgrade, unit.unit_luck_point, unit.boost_attack, unit.boost_distance, unit.boost_hp, unit.ultimateskill, unit.ultimateskill_exp, unit.unit_equip_cubeid);
		}

		#endregion
	}
}
