using System;
using UnityEngine;
using System.Collections.Generic;

namespace SocketCommon
{
	//----------------------------------------
	// string nameList 선언.
	[System.Serializable]//----------------------
	public class FGStringArray
	{
		/// <summary>
		/// Mirrors stringList.Count only when entries go through Add and Clear; writing to
		/// stringList directly leaves it stale.
		/// </summary>
		public int 					stringNum;		// 문자열 갯수
		public List<string> 		stringList;		// 케릭터 이름별 문자열 리스트
		
		public FGStringArray ()
		{
			stringNum = 0;
			
			// Field initializers run before the constructor body and stringList has none, so it is
			// always null here and this branch always creates a new list; the Clear branch never
			// runs.
			if (stringList == null)
				stringList = new List<string> ();
			else
				stringList.Clear ();
		}
		
		/// <summary>
		/// Keeps stringNum equal to stringList.Count after every add, e.g. three adds on a new
		/// instance give stringNum 3.
		/// </summary>
		public void Add(string str)
		{
			stringList.Add( str );
			stringNum = stringList.Count;
		}
		
		/// <summary>
		/// Resets the count together with the list so stringNum never reports entries that are
		/// gone.
		/// </summary>
		public void Clear()
		{
			stringList.Clear ();
			stringNum = 0;
		}
	}
	
	
	
	
	//-------------------------------------
	// Server List 관련.
	
	[System.Serializable]
	public class FGServerInfo
	{
		public string 	serverID;				// 서버 ID.
		public int		currentServerCPU;
		public int 		currentServerRam;
		public int 		currentServerRoomNum;
		public int		currentServerUserNum;
	}
	
	
	
	[System.Serializable]
	public class FGServerInfoList
	{
		/// <summary>
		/// Nothing in this class updates this count when serverInfoList changes, so whoever fills
		/// the list must set it as well.
		/// </summary>
		public int serverInfoListNum;
		public List<FGServerInfo> serverInfoList;
		
		public FGServerInfoList()
		{
			serverInfoListNum = 0;

			// serverInfoList has no initializer, so it is always null at this point and a new
			// empty list is always made.
			if (serverInfoList == null)
				serverInfoList		= new List<FGServerInfo>();
			else
				serverInfoList.Clear();
		}
		
	}
	
	
	
	
	
	//--------------------------------------------------------------
	//------------- Room Class Small Data --------------------------
	
	public class RoomInfoStruct
	{
		public long 				roomowner_oid;
		public string 				owner_nickname;
		public int 					owner_unit_table_index;
		public int 					owner_teamemblem;
		public string 				channel_info;

		public int 					roompasswd;	

		
		public int 					roomstate;
		
		public string 				room_keyid;
		public int 					stage_id;
		/// <summary>
		/// Fixed at four slots; the constructor fills each one, so no slot is null on a new
		/// instance.
		/// </summary>
		public RoomPlayerInfo[] 	player_list = new RoomPlayerInfo[4];

		public RoomInfoStruct()
		{
			roomowner_oid			= 0;
			owner_nickname			= string.Empty;
			owner_unit_table_index	= 0;
			owner_teamemblem		= 0;
			channel_info			= string.Empty;
			roompasswd				= 0;

			// Starts in state 1, matching the initializer of RoomState in the other room records.
			roomstate				= 1;

			room_keyid				= string.Empty; 
			stage_id				= 0;
			// The bound 4 must match the array length above, or the loop throws or leaves null
			// slots.
			for(int i=0; i<4; i++) 
			{
				RoomPlayerInfo t_player = new RoomPlayerInfo();
				player_list[i] = t_player;
			}
		}
	}	
	
	
	public class RoomPlayerInfo
	{
		public long player_oid;
		public string player_nickname;
		
		public int unit_table_index1;
		public int unit_table_index2;

		public int teamemblem;
		
		public RoomPlayerInfo()
		{
			player_oid      	= 0;
			player_nickname		= string.Empty;
	
			unit_table_index1 	= 0;
			unit_table_index2 	= 0;

			teamemblem			= 0;
		}
	}	
	
	
	
	
	//------------------------------------
	public class MultiGameRoomStruct
	{
		/// <summary>
		/// Extended room record; unlike RoomInfoStruct it also carries server address and port and
		/// full unit data for each player.
		/// </summary>
		public long 			RoomOwner_oid;		              // 방만든사람 번호
		public string 			RoomOwner_Nickname = string.Empty;    // 방만든사람 닉네임
		
		public int 				RoomOwner_UnittableIndex;      	  // 버만든 사람 대표 유닛(테이블인덱스값).
		public int 				RoomOwner_TeamEmblem;
		
		public string 			Channel_ID = string.Empty;		  // 채널번호 정보 (C1, C2, C3, ...)
		public int 				Roompasswd_Num;                   // 방이 비공개방이면 값을 가진다.
		
		/// <summary>
		/// Set to 1 here and never touched by the constructor, so a new room always starts in state
		/// 1.
		/// </summary>
		public int 				RoomState = 1;			  // 1 : wait    2 : play    3 : counter    4 : counterconfirm   5 : full(all ready)     6 : wait_hostmigration
		
		public string 			RoomKey = string.Empty;                   // 방key 정보..문자열2(공방속key)
		public int 				GameStageId;                   // 방에서 플레이 할 스테이지ID(게임스테이지테이블 인덱스값)
		
		/// <summary>
		/// Neither ServerIPaddr nor ServerPort is set by the constructor, so they stay null and 0
		/// until assigned.
		/// </summary>
		public string 			ServerIPaddr;                  // 이거는 임시로 넣어둔다. 방장의 IP 정보. 
		public int 				ServerPort;                    // 이거는 임시로 넣어둔다. 방장의 PORT 정보.
		
		public MultiGameRoomPlayerStruct[] PlayerList;      // 플레이어 정보 리스트 //최대4명
		
		//생성자
		public MultiGameRoomStruct()
		{
			RoomOwner_oid                       = 0;
			RoomOwner_Nickname		  	        = string.Empty;
			
			RoomOwner_UnittableIndex            = 0;
			RoomOwner_TeamEmblem                = 0;
			
			// The constructor replaces the empty-string initializers with these defaults, so a new
			// room never has an empty channel or key.
			Channel_ID 							= "DefaultChannel";
			Roompasswd_Num                      = 0;
			
			RoomKey                             = "DefaultRoomKey";
			GameStageId                         = 0;
			
			// Always four slots, each holding a fresh player whose two units are created too, so
			// callers can reach PlayerList[i].RoomPlayer_Unit1 without null checks.
			PlayerList                          = new MultiGameRoomPlayerStruct[4];
			for(int i=0; i<4; i++) 
			{
				MultiGameRoomPlayerStruct t_player = new MultiGameRoomPlayerStruct();
				PlayerList[i] = t_player;
			}
		}
	}	
	
	
	//------------------------------------
	[System.Serializable]
	public class MultiGameServerInfo
	{
		/// <summary>
		/// The constructor sets every field to the same values as the initializers and the default
		/// int values, so a new instance is empty either way.
		/// </summary>
		public string ServerInfo_UpdateLocalTime = string.Empty;
		public int Server_type;
		public int Server_kind;
		public int Server_groupindex;
		public string Server_ipaddr = string.Empty;
		public int Server_port;
		public int Server_roomnum;
		public int Server_usernum;
		
		public MultiGameServerInfo()
		{
			Server_type = 0;
			Server_kind = 0;
			Server_groupindex = 0;
			Server_ipaddr = string.Empty;
			Server_port = 0;
			Server_roomnum = 0;
			Server_usernum = 0;
			
			ServerInfo_UpdateLocalTime = string.Empty;
		}
	}
	
	
	/// <summary>
	/// Player in a multi-game room with exactly two unit records; both are made in the constructor
	/// and reused, never replaced, by the clear method.
	/// </summary>
	public class MultiGameRoomPlayerStruct
	{
		public long 	RoomPlayer_oid;		
		
		public string 	RoomPlayer_Nickname = string.Empty;
		public MultiGameRoomPlayerUnitInfoStruct RoomPlayer_Unit1;
		public MultiGameRoomPlayerUnitInfoStruct RoomPlayer_Unit2;
		
		public int 		RoomPlayer_TeamEmblem;
	
		
		//생성자
		public MultiGameRoomPlayerStruct()
		{
			RoomPlayer_oid = 0;
			RoomPlayer_Nickname 			= string.Empty;
			RoomPlayer_Unit1 				= new MultiGameRoomPlayerUnitInfoStruct();
			RoomPlayer_Unit2 				= new MultiGameRoomPlayerUnitInfoStruct();
			RoomPlayer_TeamEmblem			= 0;
		}
		
		//함수
		public void ClearMultiGameRoomPlayerStruct()
		{
			RoomPlayer_oid = 0;
			RoomPlayer_Nickname = string.Empty;
			RoomPlayer_Unit1.ClearMultiGameRoomPlayerUnitInfoStruct();
			RoomPlayer_Unit2.ClearMultiGameRoomPlayerUnitInfoStruct();
			RoomPlayer_TeamEmblem			= 0; 	
		}
	}
	
	
	//---------------------------------------
	public class MultiGameRoomPlayerUnitInfoStruct
	{
		public long unit_oid;				// 접속시 본사람이 가지고 있던 유닛의 oid값.
		
		public int unit_table_index;
		public long unit_total_exp;
		public int unit_level;
		
		public int unit_awake_level;		// 일깨우기 수치.
		public int unit_level_upgrade;		// 유닛 진화레벨.
		public int unit_luck_point;		// 유닛의 럭스 포인트.
		public int boost_attack;	// 유닛 공격 보정치.
		public int boost_distance;	// 유닛 사거리 보정치.
		public int boost_hp;		// 유닛 체력 보정치.
		
		public long ultimateskill;
		public int ultimateskill_exp;

		public int unit_equip_cubeid;
		
		
		//생성자
		public MultiGameRoomPlayerUnitInfoStruct()
		{
			
		}
		
		//함수
		public void ClearMultiGameRoomPlayerUnitInfoStruct()
		{
			unit_oid = 0;				// 접속시 본사람이 가지고 있던 유닛의 oid값.
			
			unit_table_index = 0;
			unit_total_exp = 0;
			unit_level = 0;
			
			unit_awake_level = 0;		// 일깨우기 수치.
			unit_level_upgrade = 0;		// 유닛 진화레벨.
			unit_luck_point = 0;		// 유닛의 럭스 포인트.
			boost_attack = 0;			// 유닛 공격 보정치.
			boost_distance = 0;			// 유닛 사거리 보정치.
			boost_hp = 0;				// 유닛 체력 보정치.
			
			ultimateskill = 0;
			ultimateskill_exp = 0;
			
			unit_equip_cubeid = 0;
		}
		
		
		/// <summary>
		/// Overwrites all thirteen fields at once; the argument order must match the field order
		/// shown, since most neighbours share a type and a swap would not be caught.
		/// </summary>
		public void SetUnitInfo(long _unit_oid, int _unit_table_index, long _unit_total_exp, int _unit_level, int _unit_awake_level, int _unit_level_upgrade, int _unit_luck_point, int _boost_attack, int _boost_distance, int _boost_hp, long _ultimateskill, int _ultimateskill_exp, int _unit_equip_cubeid)
		{
			unit_oid = _unit_oid;				// 접속시 본사람이 가지고 있던 유닛의 oid값.
			
			unit_table_index = _unit_table_index;
			unit_total_exp = _unit_total_exp;
			unit_level = _unit_level;
			
			unit_awake_level = _unit_awake_level;		// 일깨우기 수치.
			unit_level_upgrade = _unit_level_upgrade;		// 유닛 진화레벨.
			unit_luck_point = _unit_luck_point;		// 유닛의 럭스 포인트.
			boost_attack = _boost_attack;			// 유닛 공격 보정치.
			boost_distance = _boost_distance;			// 유닛 사거리 보정치.
			boost_hp = _boost_hp;				// 유닛 체력 보정치.
			
			ultimateskill = _ultimateskill;
			ultimateskill_exp = _ultimateskill_exp;
			
			unit_equip_cubeid = _unit_equip_cubeid;
		}
	}

	//------------------------------------
	public class OVsOGameRoomStruct
	{
		public long 			RoomOwner_oid;		              // 방만든사람 번호
		public string 			RoomOwner_Nickname = string.Empty;    // 방만든사람 닉네임

		public int 				RoomOwner_UnittableIndex;      	  // 버만든 사람 대표 유닛(테이블인덱스값).
		public int 				RoomOwner_TeamEmblem;
		
		public string 			Channel_ID = string.Empty;		  // 채널번호 정보 (C1, C2, C3, ...)
		public int 				Roompasswd_Num;                   // 방이 비공개방이면 값을 가진다.
		
		public int 				RoomState					= 1;			  // 1 : wait    2 : play    3 : counter    4 : counterconfirm   5 : full(all ready)     6 : wait_hostmigration
		/// <summary>
		/// Also starts at 1, so before any state change the previous and current states are equal.
		/// </summary>
		public int 				PreRoomState				= 1;
		
		public string 			AnteRoomKey = string.Empty;                   // 방key 정보..문자열2(공방속key)
		public string 			BattleRoomKey = string.Empty;
		public int 				GameStageId;                   // 방에서 플레이 할 스테이지ID(게임스테이지테이블 인덱스값)
		
		/// <summary>
		/// As in the multi-game room, the address and port are left null and 0 by the constructor.
		/// </summary>
		public string 			ServerIPaddr;                  // 이거는 임시로 넣어둔다. 방장의 IP 정보. 
		public int 				ServerPort;                    // 이거는 임시로 넣어둔다. 방장의 PORT 정보.
		
		public OVsOGameRoomPlayerStruct Player;              // 플레이어 정보 
		public OVsOGameRoomPlayerStruct CounterPlayer;      // 플레이어 정보 
			
		//생성자
		public OVsOGameRoomStruct()
		{
			RoomOwner_oid                       = 0;
			RoomOwner_Nickname		  	        = string.Empty;
			
			RoomOwner_UnittableIndex            = 0;
			RoomOwner_TeamEmblem                = 0; 
			
			Channel_ID 							= "DefaultChannel";
			Roompasswd_Num                      = 0;
			
			// Both keys start with the same default, so the two are not yet distinct on a new
			// room.
			AnteRoomKey                         = "DefaultRoomKey";
			BattleRoomKey						= "DefaultRoomKey";
			GameStageId                         = 0;
			
			// Both sides are created up front, so each room always has two non-null player
			// records, each with four units.
			Player                        		= new OVsOGameRoomPlayerStruct();
			CounterPlayer                     	= new OVsOGameRoomPlayerStruct();
		}
	}	
	
	
	//------------------------------------
	public class OVsOGameRoomPlayerStruct
	{
		public long 	RoomPlayer_oid;		
		
		public string 	RoomPlayer_Nickname = string.Empty;
		public int		lancode;
		public OVsOGameRoomPlayerUnitInfoStruct RoomPlayer_Unit1;
		public OVsOGameRoomPlayerUnitInfoStruct RoomPlayer_Unit2;
		public OVsOGameRoomPlayerUnitInfoStruct RoomPlayer_Unit3;
		public OVsOGameRoomPlayerUnitInfoStruct RoomPlayer_Unit4;
		
		public int 		RoomPlayer_TeamEmblem;
		public int 		OvsoBattleHiddenScore;
		public int 		OvsoBattleScoreGrade;
		public int 		OvsoBattleScore;
		public int 		OvsoBattleTotalRecord;		
		public int 		OvsoBattleWinRecord;		
		public int 		OvsoBattleLoseRecord;		
		public int 		OvsoBattleDrawRecord;
	
		//생성자
		public OVsOGameRoomPlayerStruct()
		{
			RoomPlayer_oid 					= 0;
			RoomPlayer_Nickname 			= string.Empty;
			lancode							= 0;
			RoomPlayer_Unit1 				= new OVsOGameRoomPlayerUnitInfoStruct();
			RoomPlayer_Unit2 				= new OVsOGameRoomPlayerUnitInfoStruct();
			RoomPlayer_Unit3 				= new OVsOGameRoomPlayerUnitInfoStruct();
			RoomPlayer_Unit4 				= new OVsOGameRoomPlayerUnitInfoStruct();
			RoomPlayer_TeamEmblem			= 0;	
			OvsoBattleHiddenScore			= 0;	
			OvsoBattleScoreGrade			= 0;	
			OvsoBattleScore					= 0;	
			OvsoBattleTotalRecord			= 0;	
			OvsoBattleWinRecord				= 0;	
			OvsoBattleLoseRecord			= 0;	
			OvsoBattleDrawRecord			= 0;
		}
		
		//함수
		public void ClearMultiGameRoomPlayerStruct()
		{
			RoomPlayer_oid 					= 0;
			RoomPlayer_Nickname 			= string.Empty;
			lancode							= 0;
			RoomPlayer_Unit1.ClearOVsOGameRoomPlayerUnitInfoStruct();
			RoomPlayer_Unit2.ClearOVsOGameRoomPlayerUnitInfoStruct();
			RoomPlayer_Unit3.ClearOVsOGameRoomPlayerUnitInfoStruct();
			RoomPlayer_Unit4.ClearOVsOGameRoomPlayerUnitInfoStruct();
			RoomPlayer_TeamEmblem			= 0; 	
			OvsoBattleHiddenScore			= 0;	
			OvsoBattleScoreGrade			= 0;	
			OvsoBattleScore					= 0;	
			OvsoBattleTotalRecord			= 0;	
			OvsoBattleWinRecord				= 0;	
			OvsoBattleLoseRecord			= 0;	
			OvsoBattleDrawRecord			= 0;
		}
	}
	
	
	//---------------------------------------
	public class OVsOGameRoomPlayerUnitInfoStruct
	{
		public long unit_oid;				// 접속시 본사람이 가지고 있던 유닛의 oid값.
		
		public int unit_table_index;
		public long unit_total_exp;
		public int unit_level;
		
		public int unit_awake_level;		// 일깨우기 수치.
		public int unit_level_upgrade;		// 유닛 진화레벨.
		public int unit_luck_point;		// 유닛의 럭스 포인트.
		public int boost_attack;	// 유닛 공격 보정치.
		public int boost_distance;	// 유닛 사거리 보정치.
		public int boost_hp;		// 유닛 체력 보정치.
		
		public long ultimateskill;
		public int ultimateskill_exp;

		public int unit_equip_cubeid;
		
		
		//생성자
		public OVsOGameRoomPlayerUnitInfoStruct()
		{
			
		}
		
		//함수
		public void ClearOVsOGameRoomPlayerUnitInfoStruct()
		{
			unit_oid = 0;				// 접속시 본사람이 가지고 있던 유닛의 oid값.
			
			unit_table_index = 0;
			unit_total_exp = 0;
			unit_level = 0;
			
			unit_awake_level = 0;		// 일깨우기 수치.
			unit_level_upgrade = 0;		// 유닛 진화레벨.
			unit_luck_point = 0;		// 유닛의 럭스 포인트.
			boost_attack = 0;			// 유닛 공격 보정치.
			boost_distance = 0;			// 유닛 사거리 보정치.
			boost_hp = 0;				// 유닛 체력 보정치.
			
			ultimateskill = 0;
			ultimateskill_exp = 0;
			
			unit_equip_cubeid = 0;
		}
		
		
		/// <summary>
		/// Same field-by-field overwrite as the multi-game unit; the parameters must be passed in
		/// the declared order.
		/// </summary>
		public void SetUnitInfo(long _unit_oid, int _unit_table_index, long _unit_total_exp, int _unit_level, int _unit_awake_level, int _unit_level_upgrade, 
		                        int _unit_luck_point, int _boost_attack, int _boost_distance, int _boost_hp, long _ultimateskill, int _ultimateskill_exp, 
		                        int _unit_equip_cubeid)
		{
			unit_oid = _unit_oid;				// 접속시 본사람이 가지고 있던 유닛의 oid값.
			
			unit_table_index = _unit_table_index;
			unit_total_exp = _unit_total_exp;
			unit_level = _unit_level;
			
			unit_awake_level = _unit_awake_level;		// 일깨우기 수치.
			unit_level_upgrade = _unit_level_upgrade;		// 유닛 진화레벨.
			unit_luck_point = _unit_luck_point;		// 유닛의 럭스 포인트.
			boost_attack = _boost_attack;			// 유닛 공격 보정치.
			boost_distance = _boost_distance;			// 유닛 사거리 보정치.
			boost_hp = _boost_hp;				// 유닛 체력 보정치.
			
			ultimateskill = _ultimateskill;
			ultimateskill_exp = _ultimateskill_exp;
			
			unit_equip_cubeid = _unit_equip_cubeid;
		}
	}
	
}
