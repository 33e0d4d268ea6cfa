/*
 * Wraps one multiplayer room player's data and lazily builds up to two UserCharacter objects from
 * its unit entries. The constructor stores the data through LoadCharacterData, which clears both
 * cached characters whenever the data object changes. Each getter then builds its character on
 * first access through CreateUserCharacter and keeps it.
 */
using UnityEngine;
using System;
using SocketCommon;

[Serializable]
public class MultiRoomCharacter
{
	[SerializeField]
	private MultiGameRoomPlayerStruct roomPlayerData;
	public MultiGameRoomPlayerStruct roomPlayer { get { return roomPlayerData; } }
	public long Oid	{ get { return roomPlayer.RoomPlayer_oid; } }
	public string NickName { get { return roomPlayer.RoomPlayer_Nickname; } }

	// cache data
	[SerializeField]
	private UserCharacter userCharacter1st;
	public UserCharacter characterUnit1
	{
		get
		{
			// When CreateUserCharacter returns null, the cache stays null and the next access
			// tries again.
			if(userCharacter1st == null && roomPlayerData != null)
			{
				userCharacter1st = CreateUserCharacter(roomPlayerData.RoomPlayer_oid, roomPlayerData.RoomPlayer_Unit1);
			}

			return userCharacter1st;
		}
	}

	private UserCharacter userCharacter2nd;
	public UserCharacter characterUnit2
	{
		get
		{
			if(userCharacter2nd == null && roomPlayerData != null)
			{
				userCharacter2nd = CreateUserCharacter(roomPlayerData.RoomPlayer_oid, roomPlayerData.RoomPlayer_Unit2);
			}
			
			return userCharacter2nd;
		}
	}

	public MultiRoomCharacter(MultiGameRoomPlayerStruct _roomPlayer)
	{
		LoadCharacterData(_roomPlayer);
	}

	void LoadCharacterData(MultiGameRoomPlayerStruct _roomPlayer)
	{
		// Passing null leaves roomPlayerData null, so both getters then return null.
		if(roomPlayerData != _roomPlayer)
		{
			this.userCharacter1st = null;
			this.userCharacter2nd = null;
			roomPlayerData = _roomPlayer;
		}
	}
	
	UserCharacter CreateUserCharacter(long user_oid, MultiGameRoomPlayerUnitInfoStruct _roomPlayer)
	{
		UserCharacter uc = null;
		// Builds a character only for a positive user oid, a non-null unit entry and a positive
		// unit_table_index, and otherwise returns null.
		if(user_oid > 0 && _roomPlayer != null && _roomPlayer.unit_table_index > 0)
		{
			uc = new UserCharacter(new ApiUserUnit{
				unit_oid		= _roomPlayer.unit_oid,
				unit_id			= _roomPlayer.unit_table_index,
				user_oid		= user_oid,
				unit_level		= _roomPlayer.unit_level,
				unit_total_exp	= (int)_roomPlayer.unit_total_exp,
				level_upgrade	= _roomPlayer.unit_level_upgrade,
				boost_attack	= _roomPlayer.boost_attack,
				boost_distance	= _roomPlayer.boost_distance,
				boost_hp		= _roomPlayer.boost_hp,
				unit_luck_point	= _roomPlayer.unit_luck_point,
				ultimateskill_uid	= (int) _roomPlayer.ultimateskill,
				ultimateskill_exp	= _roomPlayer.ultimateskill_exp,
				unit_equip_cubeid	= _roomPlayer.unit_equip_cubeid
			});
		}
		return uc;
	}
}
