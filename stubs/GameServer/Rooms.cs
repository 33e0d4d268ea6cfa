// Stand-in for the game's server: the TCP servers of multiplayer on 127.0.0.1, with the project's own packet
// classes (SocketCommon) for the framing: the co-op room server, the 1v1 matchmaking (ante) server and the 1v1
// battle server. Each has its own port; the API answers give the address and port (ApiMulti.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using MultiPlayMessage;
using Newtonsoft.Json.Linq;
using SocketCommon;

namespace GameServer
{
    // Rules of the socket servers (each packet and each close is handled under the server's lock, in order):
    //  - A connection is quiet until the client's login (AnteServerLogin_Req), answered with a header-only packet:
    //    1001015 on the room and battle servers, 1003002 on the matchmaking server. A refusal is an ErrorPacket whose
    //    code is one of the server texts (ExportServerText), which the client shows.
    //  - Co-op room: the owner opens the room ROOM_CREATE made (1001015 with its key) and each guest that ROOMJOIN let
    //    in joins it (1001008); after each, everyone in the room gets the room (RoomJoin_Ack: owner, stage, key, this
    //    server's address and port, the players in the order they came, each with its team's leader and second unit).
    //    Four players at most; no joining once MULTI_GAME_START has been called. A room message (1001010) goes to
    //    everyone else in the room, one for the host (1001011) to the owner only, as 1001010; never back to the
    //    sender. A force-logout (1003007) of a player in the sender's room sends that player 1001003 and closes it.
    //    A guest's close sends RoomOut_Ack (1001013) to the rest and frees its seat; the owner's close breaks the room:
    //    1001012 to the rest, and the room is gone.
    //  - Matchmaking: a join (1003003) with the player's own OVSO_ANTEROOM_JOIN key waits in line; the two players who
    //    have waited longest (not the same account) are paired into a new battle room, the first as its owner, and
    //    each gets AnteRoomMatchOK_Ack (1003005: its ante key, the battle key). A bad key is refused with 1003004.
    //    A close leaves the line.
    //  - Battle: each of the two joins (1003103) with the battle key; once both are in, both get OvsoBattleRoomJoin_Ack
    //    (1003104: owner, the battle stage, both players with their three team units and the helper, score, tier and
    //    record). Room messages are relayed as in a co-op room; a close sends RoomOut_Ack to the other.
    public partial class Server
    {
        /// <summary>The address every socket server listens on and the API answers.</summary>
        public const string SocketAddress = "127.0.0.1";

        public SocketListener RoomServer { get; private set; }
        public SocketListener AnteServer { get; private set; }
        public SocketListener BattleServer { get; private set; }

        /// <summary>The lock the API calls run under; the socket servers take it too.</summary>
        internal object Gate { get { return gate; } }

        private readonly Dictionary<string, CoopRoom> coopRooms = new Dictionary<string, CoopRoom>();
        private readonly Dictionary<string, AnteEntry> anteEntries = new Dictionary<string, AnteEntry>();
        private readonly List<Peer> anteQueue = new List<Peer>();
        private readonly Dictionary<string, BattleRoom> battleRooms = new Dictionary<string, BattleRoom>();
        private long nextKey;

        private void StartSockets()
        {
            RoomServer = new SocketListener(this, OnRoomPacket, OnRoomClosed);
            AnteServer = new SocketListener(this, OnAntePacket, OnAnteClosed);
            BattleServer = new SocketListener(this, OnBattlePacket, OnBattleClosed);
        }

        private void StopSockets()
        {
            foreach (var s in new[] { RoomServer, AnteServer, BattleServer })
            {
                if (s != null)
                    s.Stop();
            }
        }

        private string NewKey(string kind)
        {
            return kind + Interlocked.Increment(ref nextKey);
        }

        /// <summary>A header-only packet (the login answers, the room broken, the logout).</summary>
        private static PacketBase Notice(uint code)
        {
            var packet = new PacketBase();
            packet.MakePacket(code);
            return packet;
        }

        private static PacketBase Error(int code, string text)
        {
            var packet = new ErrorPacket();
            packet.MakeErrorPacket(code, text);
            return packet;
        }

        /// <summary>A player's unit as the co-op room packets carry it; an empty one for no unit.</summary>
        private MultiGameRoomPlayerUnitInfoStruct RoomUnit(Account account, long unitOid)
        {
            var info = new MultiGameRoomPlayerUnitInfoStruct();
            SetUnit(account, unitOid, info.SetUnitInfo);
            return info;
        }

        /// <summary>The same for the 1v1 battle packets.</summary>
        private OVsOGameRoomPlayerUnitInfoStruct BattleUnit(Account account, long unitOid)
        {
            var info = new OVsOGameRoomPlayerUnitInfoStruct();
            SetUnit(account, unitOid, info.SetUnitInfo);
            return info;
        }

        /// <summary>Gives the account's unit to a packet's SetUnitInfo; nothing for no unit.</summary>
        private static void SetUnit(Account account, long unitOid, Action<long, int, long, int, int, int, int, int, int, int, long, int, int> set)
        {
            var u = account == null ? null : account.List("unit_tbl").FirstOrDefault(x => (long)x["unit_oid"] == unitOid);
            if (u != null)
                set((long)u["unit_oid"], (int)u["unit_table_index"], (long)u["unit_total_exp"], (int)u["unit_level"], (int?)u["unit_awake_level"] ?? 0,
                    (int)u["unit_level_upgrade"], (int)u["unit_luck_point"], (int)u["boost_attack"], (int)u["boost_distance"], (int)u["boost_hp"],
                    (long)u["ultimateskill"], (int)u["ultimateskill_exp"], (int)u["unit_equip_cubeid"]);
        }

        private static JObject Deck(Account account, long deckOid)
        {
            return (JObject)account.List("deck_tbl").FirstOrDefault(d => (long)d["deck_oid"] == deckOid);
        }

        #region Co-op room server

        /// <summary>A co-op room: made by ROOM_CREATE, opened by its owner on the socket, joined after ROOMJOIN.</summary>
        public class CoopRoom
        {
            public string Key;
            public long Owner;
            public int StageId;
            public int Password;
            public string Channel;
            public bool Playing;
            /// <summary>The team each player named in ROOM_CREATE / ROOMJOIN.</summary>
            public readonly Dictionary<long, long> Decks = new Dictionary<long, long>();
            /// <summary>The players on the socket, the owner first, in the order they came.</summary>
            public readonly List<Peer> Peers = new List<Peer>();
            /// <summary>MULTI_GAME_START's game data, made once so every player plays the same rounds.</summary>
            public JObject Game;

            public bool Open { get { return Peers.Count > 0 && Peers[0].Oid == Owner; } }
        }

        public IEnumerable<CoopRoom> CoopRooms { get { return coopRooms.Values; } }

        private MultiGameRoomStruct RoomStruct(CoopRoom room)
        {
            var owner = Store.Find(room.Owner);
            var ownerDeck = Deck(owner, room.Decks[room.Owner]);
            var s = new MultiGameRoomStruct
            {
                RoomOwner_oid = room.Owner,
                RoomOwner_Nickname = (string)owner.User["nickname"],
                RoomOwner_UnittableIndex = RoomUnit(owner, (long)ownerDeck["leader"]).unit_table_index,
                Channel_ID = room.Channel,
                Roompasswd_Num = room.Password,
                RoomState = room.Playing ? 2 : 1,
                RoomKey = room.Key,
                GameStageId = room.StageId,
                ServerIPaddr = SocketAddress,
                ServerPort = RoomServer.Port,
            };
            for (int i = 0; i < room.Peers.Count; i++)
            {
                var account = Store.Find(room.Peers[i].Oid);
                var deck = Deck(account, room.Decks[account.Oid]);
                var player = s.PlayerList[i];
                player.RoomPlayer_oid = account.Oid;
                player.RoomPlayer_Nickname = (string)account.User["nickname"];
                player.RoomPlayer_Unit1 = RoomUnit(account, (long)deck["leader"]);
                player.RoomPlayer_Unit2 = RoomUnit(account, (long)deck["unit1"]);
            }
            return s;
        }

        private void SendRoom(CoopRoom room)
        {
            var ack = new RoomJoin_Ack();
            ack.MakeRoomJoin_Ack(RoomStruct(room));
            foreach (var p in room.Peers)
                p.Send(ack);
        }

        /// <summary>Ends a room: its other players hear that it broke (1001012) and it is no longer listed.</summary>
        private void BreakRoom(CoopRoom room, Peer leaving)
        {
            coopRooms.Remove(room.Key);
            foreach (var p in room.Peers.Where(p => p != leaving))
            {
                p.Room = null;
                p.Send(Notice(CommandCode.MULTI_ROOM_BROKEN));
            }
            room.Peers.Clear();
        }

        private void OnRoomPacket(Peer peer, PacketBase packet)
        {
            if (packet is AnteServerLogin_Req login)
            {
                peer.Oid = login.playeroid;
                peer.Send(Notice(CommandCode.MULTI_ROOM_CREATE_OWNER));
                return;
            }
            if (peer.Oid == 0)
            {
                peer.Send(Error(ErrorRoomClosed, "not logged in"));
                return;
            }
            var room = peer.Room as CoopRoom;
            switch (packet)
            {
                case RoomJoin_Req join:
                {
                    CoopRoom target;
                    coopRooms.TryGetValue(join.roomkey, out target);
                    string refused = null;
                    if (target == null)
                    {
                        peer.Send(Error(ErrorNoRoom, "no such room"));
                        return;
                    }
                    if (room != null)
                        refused = "already in a room";
                    else if (join.cmdCode == CommandCode.MULTI_ROOM_CREATE_OWNER && target.Owner != peer.Oid)
                        refused = "not the room's owner";
                    else if (join.cmdCode == CommandCode.MULTI_ROOM_JOIN && (!target.Open || target.Playing || !target.Decks.ContainsKey(peer.Oid)))
                        refused = "the room is not open to you";
                    else if (target.Peers.Count >= 4)
                        refused = "the room is full";
                    if (refused != null)
                    {
                        peer.Send(Error(ErrorRoomClosed, refused));
                        return;
                    }
                    if (join.cmdCode == CommandCode.MULTI_ROOM_CREATE_OWNER)
                        target.Peers.Insert(0, peer);
                    else
                        target.Peers.Add(peer);
                    peer.Room = target;
                    SendRoom(target);
                    return;
                }
                default:
                    if (room != null)
                        InRoom(peer, room.Peers, room.Owner, packet);
                    return;
            }
        }

        /// <summary>A room message or a force-logout, alike in a co-op room and a 1v1 battle: a message goes to everyone
        /// else in the room, or to the room's owner (host) only; never back to the sender. A logout closes that player.</summary>
        private static void InRoom(Peer peer, List<Peer> peers, long host, PacketBase packet)
        {
            switch (packet)
            {
                case RoomJsonData_Req json:
                {
                    var ack = new RoomJsonData_Ack();
                    ack.MakeRoomJsonData_Ack(json.jsonData);
                    foreach (var p in peers)
                    {
                        bool toHost = json.cmdCode == (uint)MULTIPLAY_SOCKET_PROTOCOL.RESPONSE_GAME_MESSAGE_TO_HOST;
                        if (p != peer && (!toHost || p.Oid == host))
                            p.Send(ack);
                    }
                    return;
                }
                case AnteServerForceLogout_Req logout:
                {
                    var target = peers.FirstOrDefault(p => p.Oid == logout.playeroid && p != peer);
                    if (target != null)
                    {
                        target.Send(Notice((uint)MULTIPLAY_SOCKET_PROTOCOL.RESPONSE_LOGOUT));
                        target.Close();
                    }
                    return;
                }
            }
        }

        private void OnRoomClosed(Peer peer)
        {
            var room = peer.Room as CoopRoom;
            if (room == null)
                return;
            peer.Room = null;
            if (peer.Oid == room.Owner)
            {
                BreakRoom(room, peer);
                return;
            }
            room.Peers.Remove(peer);
            room.Decks.Remove(peer.Oid);
            SendOut(room.Peers, peer.Oid);
        }

        /// <summary>A player gone from a room or a battle: RoomOut_Ack (1001013) to the rest.</summary>
        private static void SendOut(List<Peer> peers, long oid)
        {
            var ack = new RoomOut_Ack();
            ack.MakeRoomOut_Ack(oid);
            foreach (var p in peers)
                p.Send(ack);
        }

        #endregion

        #region 1v1 matchmaking (ante) server

        /// <summary>A player's entry into matchmaking: OVSO_ANTEROOM_JOIN's team, then the battle room it was paired into.</summary>
        public class AnteEntry
        {
            public string Key;
            public long Oid;
            public long DeckOid;
            public long AssistantOid;
            public long AssistUnitOid;
            public string BattleKey;
        }

        private void OnAntePacket(Peer peer, PacketBase packet)
        {
            switch (packet)
            {
                case AnteServerLogin_Req login:
                    peer.Oid = login.playeroid;
                    peer.Send(Notice(1003002));
                    return;
                case AnteRoomJoin_Req join:
                {
                    AnteEntry entry;
                    anteEntries.TryGetValue(join.anteroomkey, out entry);
                    if (peer.Oid == 0 || entry == null || entry.Oid != peer.Oid || entry.BattleKey != null || anteQueue.Contains(peer))
                    {
                        var refused = new AnteRoomJoin_Ack();
                        refused.MakeLogin_Ack(join.playeroid, 1);
                        peer.Send(refused);
                        return;
                    }
                    peer.Room = entry;
                    // Matchmaking pairs the two players who have waited longest.
                    var other = anteQueue.FirstOrDefault(p => p.Oid != peer.Oid);
                    if (other == null)
                    {
                        anteQueue.Add(peer);
                        return;
                    }
                    anteQueue.Remove(other);
                    Pair(other, peer);
                    return;
                }
            }
        }

        /// <summary>Two players matched: a battle room for them, the first to wait as its owner, and the match to both.</summary>
        private void Pair(Peer first, Peer second)
        {
            var master = (AnteEntry)first.Room;
            var counter = (AnteEntry)second.Room;
            var room = new BattleRoom { Key = NewKey("battle"), Master = master, Counter = counter, StageId = BattleStageId() };
            battleRooms[room.Key] = room;
            master.BattleKey = counter.BattleKey = room.Key;
            foreach (var p in new[] { first, second })
            {
                var ok = new AnteRoomMatchOK_Ack();
                ok.MakeLogin_Ack(((AnteEntry)p.Room).Key, room.Key);
                p.Send(ok);
            }
        }

        private void OnAnteClosed(Peer peer)
        {
            anteQueue.Remove(peer);
        }

        #endregion

        #region 1v1 battle server

        /// <summary>A 1v1 battle: the two matched players, the owner (master) first.</summary>
        public class BattleRoom
        {
            public string Key;
            public AnteEntry Master;
            public AnteEntry Counter;
            public int StageId;
            public readonly List<Peer> Peers = new List<Peer>();
            /// <summary>OVSO_GAME_START's game data, made once so both players race the same rounds.</summary>
            public JObject Game;
            /// <summary>The players whose OVSO_GAME_END has been settled.</summary>
            public readonly List<long> Ended = new List<long>();
        }

        private OVsOGameRoomPlayerStruct BattlePlayer(AnteEntry entry)
        {
            var account = Store.Find(entry.Oid);
            var deck = Deck(account, entry.DeckOid);
            var record = OvsoRecord(account);
            var assistant = Store.Find(entry.AssistantOid);
            return new OVsOGameRoomPlayerStruct
            {
                RoomPlayer_oid = account.Oid,
                RoomPlayer_Nickname = (string)account.User["nickname"],
                RoomPlayer_Unit1 = BattleUnit(account, (long)deck["leader"]),
                RoomPlayer_Unit2 = BattleUnit(account, (long)deck["unit1"]),
                RoomPlayer_Unit3 = BattleUnit(account, (long)deck["unit2"]),
                RoomPlayer_Unit4 = BattleUnit(assistant, entry.AssistUnitOid),
                OvsoBattleScoreGrade = (int)account.User["ovsobattlescoregrade"],
                OvsoBattleScore = (int)account.User["ovsobattlescore"],
                OvsoBattleTotalRecord = (int)record["total"],
                OvsoBattleWinRecord = (int)record["win"],
                OvsoBattleLoseRecord = (int)record["lose"],
                OvsoBattleDrawRecord = (int)record["draw"],
            };
        }

        private void OnBattlePacket(Peer peer, PacketBase packet)
        {
            if (packet is AnteServerLogin_Req login)
            {
                peer.Oid = login.playeroid;
                peer.Send(Notice(CommandCode.MULTI_ROOM_CREATE_OWNER));
                return;
            }
            var room = peer.Room as BattleRoom;
            switch (packet)
            {
                case OvsoBattleRoomJoin_Req join:
                {
                    BattleRoom target;
                    battleRooms.TryGetValue(join.OvsoBattleRoomKey ?? "", out target);
                    if (peer.Oid == 0 || room != null || target == null || (target.Master.Oid != peer.Oid && target.Counter.Oid != peer.Oid)
                        || target.Peers.Any(p => p.Oid == peer.Oid))
                    {
                        peer.Send(Error(ErrorNotMatched, "not in this battle"));
                        return;
                    }
                    target.Peers.Add(peer);
                    peer.Room = target;
                    // Answered once both players are in.
                    if (target.Peers.Count < 2)
                        return;
                    var ack = new OvsoBattleRoomJoin_Ack();
                    ack.MakeRoomJoin_Ack(target.Master.Oid, target.StageId, BattlePlayer(target.Master), BattlePlayer(target.Counter));
                    foreach (var p in target.Peers)
                        p.Send(ack);
                    return;
                }
                default:
                    if (room != null)
                        InRoom(peer, room.Peers, room.Master.Oid, packet);
                    return;
            }
        }

        private void OnBattleClosed(Peer peer)
        {
            var room = peer.Room as BattleRoom;
            if (room == null)
                return;
            peer.Room = null;
            room.Peers.Remove(peer);
            SendOut(room.Peers, peer.Oid);
        }

        #endregion
    }

    /// <summary>One client connection to a socket server: who logged in on it and the room it is in.</summary>
    public class Peer
    {
        public long Oid;
        public object Room;
        internal readonly Socket Socket;
        private int closed;

        internal Peer(Socket socket)
        {
            Socket = socket;
        }

        public void Send(PacketBase packet)
        {
            try
            {
                Socket.Send(packet.rawPacket.GetBuffer(), 0, packet.rawPacket.packedSize, SocketFlags.None);
            }
            catch (Exception)
            {
                // A connection already gone: its reader reports the close.
            }
        }

        public void Close()
        {
            if (Interlocked.Exchange(ref closed, 1) != 0)
                return;
            try
            {
                Socket.Shutdown(SocketShutdown.Both);
            }
            catch (SocketException)
            {
            }
            Socket.Close();
        }
    }

    /// <summary>A TCP listener on 127.0.0.1 (a free port) reading the project's packets; every packet and every
    /// close is handled under the server's lock, one at a time.</summary>
    public class SocketListener
    {
        public int Port { get; private set; }

        private readonly TcpListener listener;
        private readonly object gate;
        private readonly Action<Peer, PacketBase> onPacket;
        private readonly Action<Peer> onClosed;
        private readonly List<Peer> peers = new List<Peer>();
        private volatile bool stopped;

        public SocketListener(Server server, Action<Peer, PacketBase> onPacket, Action<Peer> onClosed)
        {
            gate = server.Gate;
            this.onPacket = onPacket;
            this.onClosed = onClosed;
            listener = new TcpListener(IPAddress.Parse(Server.SocketAddress), 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            stopped = true;
            listener.Stop();
            lock (gate)
            {
                foreach (var p in peers.ToList())
                    p.Close();
            }
        }

        private void Accept()
        {
            while (!stopped)
            {
                Socket socket;
                try
                {
                    socket = listener.AcceptSocket();
                }
                catch (Exception)
                {
                    return;
                }
                socket.NoDelay = true;
                var peer = new Peer(socket);
                lock (gate)
                    peers.Add(peer);
                new Thread(() => Read(peer)) { IsBackground = true }.Start();
            }
        }

        private void Read(Peer peer)
        {
            var state = new StateObject { workSocket = peer.Socket };
            try
            {
                var header = new byte[FGSocketBufferExtensions.HEADER_SIZE];
                while (ReceiveAll(peer.Socket, header, 0, header.Length))
                {
                    int size = header.GetPacketSize();
                    var bytes = new byte[size];
                    Buffer.BlockCopy(header, 0, bytes, 0, header.Length);
                    if (!ReceiveAll(peer.Socket, bytes, header.Length, size - header.Length))
                        break;
                    var packet = Decode(state, bytes, size);
                    lock (gate)
                        onPacket(peer, packet);
                }
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
            }
            peer.Close();
            lock (gate)
            {
                peers.Remove(peer);
                onClosed(peer);
            }
        }

        private static bool ReceiveAll(Socket socket, byte[] buffer, int offset, int size)
        {
            while (size > 0)
            {
                int read = socket.Receive(buffer, offset, size, SocketFlags.None);
                if (read == 0)
                    return false;
                offset += read;
                size -= read;
            }
            return true;
        }

        /// <summary>The packet class of a request by its command code, read with the project's own code.</summary>
        private static PacketBase Decode(StateObject state, byte[] bytes, int size)
        {
            PacketBase packet;
            switch (bytes.GetCmdCode())
            {
                case (uint)AnteServerPacketProtocolEnum.AnteServerLogin_Req:
                    packet = new AnteServerLogin_Req(state, bytes, size);
                    break;
                case CommandCode.MULTI_ROOM_CREATE_OWNER:
                case CommandCode.MULTI_ROOM_JOIN:
                    packet = new RoomJoin_Req(state, bytes, size);
                    break;
                case CommandCode.MULTI_ROOM_JSON_DATA:
                case (uint)MULTIPLAY_SOCKET_PROTOCOL.RESPONSE_GAME_MESSAGE_TO_HOST:
                    packet = new RoomJsonData_Req(state, bytes, size);
                    break;
                case (uint)AnteServerPacketProtocolEnum.AnteServerForceLogout_Req:
                    packet = new AnteServerForceLogout_Req(state, bytes, size);
                    break;
                case (uint)AnteServerPacketProtocolEnum.AnteRoomJoin_Req:
                    packet = new AnteRoomJoin_Req(state, bytes, size);
                    break;
                case (uint)AnteServerPacketProtocolEnum.OvsoBattleRoomJoin_Req:
                    packet = new OvsoBattleRoomJoin_Req(state, bytes, size);
                    break;
                default:
                    packet = new PacketBase(state, bytes, size);
                    break;
            }
            packet.ReadReceivedPacket();
            return packet;
        }
    }
}
