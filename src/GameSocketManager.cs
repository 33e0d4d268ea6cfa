using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using SocketCommon;
using MultiPlayMessage;

/// <summary>
/// Multiplayer socket client: one TCP connection at a time, to the co-op room server, the
/// one-on-one matchmaking (ante) server or the battle server. A background thread connects and
/// reads packets; Update hands them, in the order they came, to the registered handlers on the
/// main thread (the handlers start coroutines). On connect it raises a SystemPacket with
/// SystemPacket.Code.SOCKET_OPEN; when the connection fails or ends, by SocketClose or from the
/// other side, it raises one ErrorPacket. The Call coroutines send the requests and the room
/// messages (RoomJson in a RoomJsonData_Req; the server hands each to the others in the room).
/// </summary>
public class GameSocketManager : Singleton<GameSocketManager>
{
	public delegate void EventPacketHandler(PacketBase packet);

	/// <summary>
	/// errorcode of the ErrorPacket raised here; the handlers show 0 to 3 as the generic network
	/// error.
	/// </summary>
	const int ERROR_CONNECT_FAIL = 1;
	const int ERROR_DISCONNECTED = 2;
	const int ERROR_SOCKET_CLOSE = 3;

	/// <summary>
	/// Loginreason and ForceLogout_Reqreason sent; the servers do not tell reasons apart.
	/// </summary>
	const short REASON_NORMAL = 0;

	List<EventPacketHandler> packetHandlerList = new List<EventPacketHandler>();

	/// <summary>
	/// Filled by the socket thread and emptied by Update. socketLock also guards currentState and
	/// connected.
	/// </summary>
	Queue<PacketBase> receivedPacketQueue = new Queue<PacketBase>();
	object socketLock = new object();

	/// <summary>
	/// The connection in use, open or still connecting; null when there is none. A socket thread
	/// whose connection is no longer this one drops what it reads, so a closed connection raises
	/// nothing more.
	/// </summary>
	StateObject currentState;
	bool connected;

	public long HostUserOid { get; set; }

	public long MyUserOid
	{
		get
		{
			return (long)Singleton<AppManager>.Instance.userInfo.user_oid;
		}
	}

	public bool IsConnected
	{
		get
		{
			lock (socketLock)
			{
				return connected;
			}
		}
	}

	#region MonoBehaviour

	void Update()
	{
		List<PacketBase> packetList;
		lock (socketLock)
		{
			if (receivedPacketQueue.Count == 0)
			{
				return;
			}
			packetList = new List<PacketBase>(receivedPacketQueue);
			receivedPacketQueue.Clear();
		}

		for (int i = 0; i < packetList.Count; i++)
		{
			EventPacketHandler[] handlers = packetHandlerList.ToArray();
			for (int j = 0; j < handlers.Length; j++)
			{
				// A handler removed by an earlier one while this packet is handed out does not get
				// it.
				if (packetHandlerList.Contains(handlers[j]))
				{
					handlers[j](packetList[i]);
				}
			}
		}
	}

	void OnDestroy()
	{
		StateObject state;
		lock (socketLock)
		{
			state = currentState;
			currentState = null;
			connected = false;
			receivedPacketQueue.Clear();
		}
		if (state != null)
		{
			CloseSocket(state.workSocket);
		}
	}

	#endregion

	#region Handler

	public void AddPacketHandler(EventPacketHandler handler)
	{
		packetHandlerList.Add(handler);
	}

	public void RemovePacketHandler(EventPacketHandler handler)
	{
		packetHandlerList.Remove(handler);
	}

	public void ClearHandler()
	{
		packetHandlerList.Clear();
	}

	#endregion

	#region Socket

	/// <summary>
	/// Connects to the co-op room server that the room create or join API answered.
	/// </summary>
	public void SocketOpen()
	{
		ApiMultiRoomKey roomKey = Singleton<DataManager>.Instance.multiRoomKey;
		SocketOpen(roomKey.gameserver_addr, roomKey.gameserver_port);
	}

	/// <summary>
	/// Connects to ip (an address or a host name) and port on a background thread. A connection
	/// still in use is dropped without an ErrorPacket.
	/// </summary>
	public void SocketOpen(string ip, int port)
	{
		StateObject state = new StateObject();
		state.workSocket = new Socket(SocketType.Stream, ProtocolType.Tcp);
		state.workSocket.NoDelay = true;

		StateObject oldState;
		lock (socketLock)
		{
			oldState = currentState;
			currentState = state;
			connected = false;
		}
		if (oldState != null)
		{
			CloseSocket(oldState.workSocket);
		}

		Thread socketThread = new Thread(() => SocketThread(state, ip, port));
		socketThread.IsBackground = true;
		socketThread.Start();
	}

	/// <summary>
	/// Closes the connection, open or connecting; an ErrorPacket follows the packets already
	/// received.
	/// </summary>
	public void SocketClose()
	{
		StateObject state;
		lock (socketLock)
		{
			state = currentState;
		}
		if (state != null)
		{
			CloseConnection(state, ERROR_SOCKET_CLOSE, "socket closed");
		}
	}

	void SocketThread(StateObject state, string ip, int port)
	{
		Socket socket = state.workSocket;
		try
		{
			socket.Connect(ip, port);
		}
		catch (Exception e)
		{
			CloseConnection(state, ERROR_CONNECT_FAIL, e.Message);
			return;
		}

		lock (socketLock)
		{
			if (currentState != state)
			{
				return;
			}
			connected = true;
			SystemPacket systemPacket = new SystemPacket();
			systemPacket.MakeSystemPacket(SystemPacket.Code.SOCKET_OPEN);
			receivedPacketQueue.Enqueue(systemPacket);
		}

		try
		{
			byte[] header = new byte[FGSocketBufferExtensions.HEADER_SIZE];
			while (ReceiveAll(socket, header, 0, header.Length))
			{
				int packetSize = header.GetPacketSize();
				byte[] packetBytes = new byte[packetSize];
				Buffer.BlockCopy(header, 0, packetBytes, 0, header.Length);
				if (!ReceiveAll(socket, packetBytes, header.Length, packetSize - header.Length))
				{
					break;
				}

				PacketBase packet = CreatePacket(state, packetBytes, packetSize);
				lock (socketLock)
				{
					if (currentState != state)
					{
						return;
					}
					receivedPacketQueue.Enqueue(packet);
				}
			}
			CloseConnection(state, ERROR_DISCONNECTED, "closed by the server");
		}
		catch (Exception e)
		{
			CloseConnection(state, ERROR_DISCONNECTED, e.Message);
		}
	}

	/// <summary>
	/// False when the other side closed the connection first.
	/// </summary>
	static bool ReceiveAll(Socket socket, byte[] buffer, int offset, int size)
	{
		while (size > 0)
		{
			int readSize = socket.Receive(buffer, offset, size, SocketFlags.None);
			if (readSize == 0)
			{
				return false;
			}
			offset += readSize;
			size -= readSize;
		}
		return true;
	}

	/// <summary>
	/// Makes the packet class the handlers cast the command code to; a code with a header only
	/// (the login answer 1001015 and 1003002, the room broken 1001012, the logout) is a PacketBase.
	/// </summary>
	static PacketBase CreatePacket(StateObject state, byte[] packetBytes, int packetSize)
	{
		PacketBase packet;
		switch (packetBytes.GetCmdCode())
		{
		case CommandCode.ERROR:
			packet = new ErrorPacket(state, packetBytes, packetSize);
			break;
		case CommandCode.SYSTEM:
			packet = new SystemPacket(state, packetBytes, packetSize);
			break;
		case CommandCode.MULTI_ROOM_JOIN:
			packet = new RoomJoin_Ack(state, packetBytes, packetSize);
			break;
		case CommandCode.MULTI_ROOM_OUT:
			packet = new RoomOut_Ack(state, packetBytes, packetSize);
			break;
		case CommandCode.MULTI_ROOM_JSON_DATA:
			packet = new RoomJsonData_Ack(state, packetBytes, packetSize);
			break;
		case (uint)MULTIPLAY_SOCKET_PROTOCOL.RESPONSE_GAME_MESSAGE_TO_HOST:
			packet = new RoomJsonData_Req(state, packetBytes, packetSize);
			break;
		case (uint)AnteServerPacketProtocolEnum.AnteRoomJoin_Ack:
			packet = new AnteRoomJoin_Ack(state, packetBytes, packetSize);
			break;
		case (uint)AnteServerPacketProtocolEnum.AnteRoomMatchOK_Ack:
			packet = new AnteRoomMatchOK_Ack(state, packetBytes, packetSize);
			break;
		case (uint)AnteServerPacketProtocolEnum.OvsoBattleRoomJoin_Ack:
			packet = new OvsoBattleRoomJoin_Ack(state, packetBytes, packetSize);
			break;
		default:
			packet = new PacketBase(state, packetBytes, packetSize);
			break;
		}
		packet.ReadReceivedPacket();
		return packet;
	}

	/// <summary>
	/// Ends the connection if it is still the one in use, raising the ErrorPacket.
	/// </summary>
	void CloseConnection(StateObject state, int errorcode, string errorstring)
	{
		lock (socketLock)
		{
			if (currentState != state)
			{
				return;
			}
			currentState = null;
			connected = false;
			ErrorPacket errorPacket = new ErrorPacket();
			errorPacket.MakeErrorPacket(errorcode, errorstring);
			receivedPacketQueue.Enqueue(errorPacket);
		}
		CloseSocket(state.workSocket);
	}

	/// <summary>
	/// Shuts the connection down first, so that the server reads its end rather than a reset.
	/// </summary>
	static void CloseSocket(Socket socket)
	{
		try
		{
			socket.Shutdown(SocketShutdown.Both);
		}
		catch (SocketException)
		{
			// Not connected (yet, or any more): there is nothing to shut down.
		}
		socket.Close();
	}

	/// <summary>
	/// Sends on the open connection; with none the packet is dropped.
	/// </summary>
	void SendPacket(PacketBase packet)
	{
		StateObject state;
		lock (socketLock)
		{
			if (!connected)
			{
				return;
			}
			state = currentState;
		}

		try
		{
			byte[] buffer = packet.rawPacket.GetBuffer();
			int size = packet.rawPacket.packedSize;
			int sentSize = 0;
			while (sentSize < size)
			{
				sentSize += state.workSocket.Send(buffer, sentSize, size - sentSize, SocketFlags.None);
			}
		}
		catch (Exception e)
		{
			CloseConnection(state, ERROR_DISCONNECTED, e.Message);
		}
	}

	/// <summary>
	/// A room message for everyone else in the room.
	/// </summary>
	void SendRoomJson(RoomJsonDataType type, string data)
	{
		RoomJsonData_Req packet = new RoomJsonData_Req();
		packet.MakeRoomJsonData_Req(new RoomJson(type, data).Serialize());
		SendPacket(packet);
	}

	/// <summary>
	/// A room message for everyone else in the room, its data the object as compressed JSON.
	/// </summary>
	void SendRoomJsonObject(RoomJsonDataType type, object data)
	{
		SendRoomJson(type, JsonHelper.SerializeObjectWithCompression<object>(data));
	}

	/// <summary>
	/// A room message for the room's host only.
	/// </summary>
	void SendRoomJsonToHost(RoomJsonDataType type, string data)
	{
		RoomJsonData_Req packet = new RoomJsonData_Req();
		packet.MakeRoomJsonDataToHost_Req(new RoomJson(type, data).Serialize());
		SendPacket(packet);
	}

	#endregion

	#region Login and rooms

	void SendLogin()
	{
		AnteServerLogin_Req packet = new AnteServerLogin_Req();
		packet.MakeLogin_Req(REASON_NORMAL, MyUserOid);
		SendPacket(packet);
	}

	/// <summary>
	/// Login to the co-op room server or the battle server; answered with 1001015.
	/// </summary>
	public IEnumerator CallGameLogin()
	{
		SendLogin();
		yield break;
	}

	/// <summary>
	/// Login to the ante server after waitTime seconds; answered with 1003002.
	/// </summary>
	public IEnumerator CallAnteServerLogin(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);

		SendLogin();
	}

	public IEnumerator CallRoomCreateOwner()
	{
		RoomJoin_Req packet = new RoomJoin_Req();
		packet.MakeRoomCreateOwner_Req(MyUserOid, Singleton<DataManager>.Instance.multiRoomKey.room_key);
		SendPacket(packet);
		yield break;
	}

	public IEnumerator CallRoomJoin()
	{
		RoomJoin_Req packet = new RoomJoin_Req();
		packet.MakeRoomJoin_Req(MyUserOid, Singleton<DataManager>.Instance.multiRoomKey.room_key);
		SendPacket(packet);
		yield break;
	}

	public IEnumerator CallAnteRoomJoin()
	{
		AnteRoomJoin_Req packet = new AnteRoomJoin_Req();
		packet.MakeLogin_Req(MyUserOid, Singleton<DataManager>.Instance.battleAnteKey.room_key);
		SendPacket(packet);
		yield break;
	}

	public IEnumerator CallBattleRoomJoin()
	{
		DataManager dataManager = Singleton<DataManager>.Instance;
		OvsoBattleRoomJoin_Req packet = new OvsoBattleRoomJoin_Req();
		packet.MakeRoomJoin_Req(MyUserOid, dataManager.battleRoomKey.room_key, dataManager.battleAnteKey.room_key);
		SendPacket(packet);
		yield break;
	}

	public IEnumerator CallForceLogout(long userOid)
	{
		return CallForceLogout(new long[] { userOid });
	}

	public IEnumerator CallForceLogout(long[] userOids)
	{
		for (int i = 0; i < userOids.Length; i++)
		{
			AnteServerForceLogout_Req packet = new AnteServerForceLogout_Req();
			packet.MakeForceLogout_Req(REASON_NORMAL, userOids[i]);
			SendPacket(packet);
		}
		yield break;
	}

	#endregion

	#region Room messages (loading)

	public IEnumerator CallEnterLoadingScene()
	{
		SendRoomJson(RoomJsonDataType.RoomJsonData_EnterLoadingScene, null);
		yield break;
	}

	/// <summary>
	/// The host's game and loot data for the guests.
	/// </summary>
	public IEnumerator CallLoadGameScene()
	{
		DataManager dataManager = Singleton<DataManager>.Instance;
		RoomJsonInitGameData initGameData = new RoomJsonInitGameData();
		initGameData.gameDataList = dataManager.GameDataList;
		initGameData.lootDataList = dataManager.LootDataList;
		SendRoomJsonObject(RoomJsonDataType.RoomJsonData_LoadGameScene, initGameData);
		yield break;
	}

	#endregion

	#region Room messages (game)

	public IEnumerator CallGameReady()
	{
		SendRoomJson(RoomJsonDataType.RoomJsonData_GameReady, null);
		yield break;
	}

	public IEnumerator CallGameStart()
	{
		SendRoomJson(RoomJsonDataType.RoomJsonData_GameStart, null);
		yield break;
	}

	/// <summary>
	/// The data is the oid itself, not compressed JSON.
	/// </summary>
	public IEnumerator CallGameEnterComplete()
	{
		SendRoomJson(RoomJsonDataType.RoomJsonData_GameEnterComplete, MyUserOid.ToString());
		yield break;
	}

	public IEnumerator CallGamePause()
	{
		SendRoomJson(RoomJsonDataType.RoomJsonData_GamePause, null);
		yield break;
	}

	public IEnumerator CallGameResume()
	{
		SendRoomJson(RoomJsonDataType.RoomJsonData_GameResume, null);
		yield break;
	}

	public IEnumerator CallGameRevive()
	{
		SendRoomJson(RoomJsonDataType.RoomJsonData_GameRevive, null);
		yield break;
	}

	public IEnumerator CallGameEnd(int gameEndType)
	{
		RoomJsonDataGameEnd data = new RoomJsonDataGameEnd();
		data.exitType = gameEndType;
		SendRoomJsonObject(RoomJsonDataType.RoomJsonData_GameEnd, data);
		yield break;
	}

	public IEnumerator CallGameSkipTurn(long userOid, long unitUid)
	{
		RoomJsonDataSkip data = new RoomJsonDataSkip();
		data.userOid = userOid;
		data.unitUid = unitUid;
		SendRoomJsonObject(RoomJsonDataType.RoomJsonData_GameSkipTurn, data);
		yield break;
	}

	/// <summary>
	/// Tells the host that this player's unit does nothing this turn; the host answers with the
	/// skip for everyone.
	/// </summary>
	public IEnumerator CallGameNoAction(long unitUid)
	{
		RoomJsonDataSkip data = new RoomJsonDataSkip();
		data.userOid = MyUserOid;
		data.unitUid = unitUid;
		SendRoomJsonObject(RoomJsonDataType.RoomJsonData_GameNoAction, data);
		yield break;
	}

	/// <summary>
	/// The host's mob shot, with the extra data of each of the mob's active skill slots (null for
	/// an empty slot) so the guests use the same.
	/// </summary>
	public IEnumerator CallGameShootingMobUnit(Unit unit, Vector3 direction)
	{
		RoomJsonGameShootingMobUnit data = new RoomJsonGameShootingMobUnit();
		data.entityId = unit.entityId;
		data.uid = unit.Uid;
		data.direction = new Vector2Serialize(direction);
		data.skill = new List<RoomJsonGameUseMobActiveSkill>();

		MobActiveSkill[] mobActiveSkillList = unit.Mob.MyMobActiveSkillList;
		for (int i = 0; i < mobActiveSkillList.Length; i++)
		{
			RoomJsonGameUseMobActiveSkill useSkill = null;
			if (mobActiveSkillList[i])
			{
				useSkill = new RoomJsonGameUseMobActiveSkill();
				useSkill.entityId = unit.entityId;
				useSkill.uid = mobActiveSkillList[i].Uid;
				useSkill.exDataList = mobActiveSkillList[i].exDataList;
			}
			data.skill.Add(useSkill);
		}

		SendRoomJsonObject(RoomJsonDataType.RoomJsonData_GameShootingMobUnit, data);
		yield break;
	}

	public IEnumerator CallGameUnitUltimate(Unit unit, bool enable)
	{
		RoomJsonUnitUltimate data = new RoomJsonUnitUltimate();
		data.userOid = MyUserOid;
		data.unitOid = unit.Uid;
		data.enable = enable;
		SendRoomJsonObject(RoomJsonDataType.RoomJsonData_GameUnitUltimate, data);
		yield break;
	}

	/// <summary>
	/// The pull of this player's slingshot: shown while enable, and shot when shoot.
	/// </summary>
	public IEnumerator CallGameUnitTouchArrowData(Vector3 direction, bool enable = true, bool shoot = false)
	{
		RoomJsonUnitToucheArrowData data = new RoomJsonUnitToucheArrowData();
		data.userOid = MyUserOid;
		data.enable = enable;
		data.shoot = shoot;
		data.direction = new Vector2Serialize(direction);
		SendRoomJsonObject(RoomJsonDataType.RoomJsonData_GameUnitToucheArrow, data);
		yield break;
	}

	public IEnumerator CallGameAttackEndData(RoomJsonAttackEndData attackEndData)
	{
		SendRoomJsonObject(RoomJsonDataType.RoomJsonData_GameAttackEndData, attackEndData);
		yield break;
	}

	public IEnumerator CallGameCheckCompleteTurn(RoomJsonCheckTurnData checkTurnData)
	{
		SendRoomJsonObject(RoomJsonDataType.RoomJsonData_GameCheckCompleteTurn, checkTurnData);
		yield break;
	}

	/// <summary>
	/// A guest's shot, to the host only; the host passes it on to the guests with
	/// CallGameReplayDataToGuest.
	/// </summary>
	public IEnumerator CallGameReplayDataToHost(RoomJsonReplay replay)
	{
		SendRoomJsonToHost(RoomJsonDataType.RoomJsonData_GameReplay_ToHost, JsonHelper.SerializeObjectWithCompression<RoomJsonReplay>(replay));
		yield break;
	}

	public IEnumerator CallGameReplayDataToGuest(RoomJsonReplay replay)
	{
		SendRoomJsonObject(RoomJsonDataType.RoomJsonData_GameReplay, replay);
		yield break;
	}

	public IEnumerator CallEmojiMessage(int emojiId)
	{
		RoomJsonEmojiMessage data = new RoomJsonEmojiMessage();
		data.userOid = MyUserOid;
		data.emojiId = emojiId;
		SendRoomJsonObject(RoomJsonDataType.RoomJsonData_EmojiMessage, data);
		yield break;
	}

	public IEnumerator CallGameNetworkUserStatus(int code)
	{
		RoomJsonDataReady data = new RoomJsonDataReady();
		data.userOid = MyUserOid;
		data.code = code;
		SendRoomJsonObject(RoomJsonDataType.RoomJsonData_GameNetworkUserStatus, data);
		yield break;
	}

	#endregion

	#region Room messages (one-on-one battle)

	public IEnumerator CallBattleIndicator(int finalRound, int currentRound, int maxMobCount, int deadMobCount, float progress)
	{
		RoomJsonBattleIndicator data = new RoomJsonBattleIndicator();
		data.finalRound = finalRound;
		data.currentRound = currentRound;
		data.maxMobCount = maxMobCount;
		data.deadMobCount = deadMobCount;
		data.progress = progress;
		SendRoomJsonObject(RoomJsonDataType.RoomJsonData_BattleIndicator, data);
		yield break;
	}

	public IEnumerator CallBattleSendBomb()
	{
		SendRoomJson(RoomJsonDataType.RoomJsonData_BattleSendBomb, null);
		yield break;
	}

	/// <summary>
	/// This player's bomb count; bombExplosion when the bombs were spent.
	/// </summary>
	public IEnumerator CallBattleBombCount(int bombCount, bool bombExplosion = false)
	{
		RoomJsonBattleIndicator data = new RoomJsonBattleIndicator();
		data.bombCount = bombCount;
		data.bombExplosion = bombExplosion;
		SendRoomJsonObject(RoomJsonDataType.RoomJsonData_BattleBombCount, data);
		yield break;
	}

	public IEnumerator CallBattleEnterFinalRound(int bossHP)
	{
		RoomJsonBattleIndicator data = new RoomJsonBattleIndicator();
		data.bossHP = bossHP;
		SendRoomJsonObject(RoomJsonDataType.RoomJsonData_BattleEnterFinalRound, data);
		yield break;
	}

	public IEnumerator CallBattleBossHP(int bossHP)
	{
		RoomJsonBattleIndicator data = new RoomJsonBattleIndicator();
		data.bossHP = bossHP;
		SendRoomJsonObject(RoomJsonDataType.RoomJsonData_BattleBossHP, data);
		yield break;
	}

	public IEnumerator CallBattleGameClear(float clearTime)
	{
		RoomJsonBattleGameClear data = new RoomJsonBattleGameClear();
		data.clearTime = clearTime;
		SendRoomJsonObject(RoomJsonDataType.RoomJsonData_BattleGameClear, data);
		yield break;
	}

	#endregion
}
