using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using GameServer;
using MultiPlayMessage;
using Newtonsoft.Json.Linq;
using SocketCommon;
using Xunit;

namespace Tests
{
    public class MultiTests
    {
        #region The server's rules, on the wire

        [Fact]
        public void RoomRelayNeverEchoesAndToHostReachesOnlyTheHost()
        {
            using (var server = new TestServer())
            {
                var host = server.NewPlayer("host");
                var guests = new[] { server.NewPlayer("guest1"), server.NewPlayer("guest2") };
                string key = host.OpenRoom(99999);
                foreach (var g in guests)
                    g.JoinRoom(key, 99999);
                host.Room.DrainAll();
                guests[0].Room.DrainAll();

                host.Room.Send(Json(CommandCode.MULTI_ROOM_JSON_DATA, "from host"));
                foreach (var g in guests)
                    Assert.Equal("from host", Assert.IsType<RoomJsonData_Ack>(g.Room.Receive()).jsonData);
                host.Room.NothingMore();

                guests[0].Room.Send(Json((uint)MULTIPLAY_SOCKET_PROTOCOL.RESPONSE_GAME_MESSAGE_TO_HOST, "to host"));
                var got = Assert.IsType<RoomJsonData_Ack>(host.Room.Receive());
                Assert.Equal((uint)MULTIPLAY_SOCKET_PROTOCOL.RESPONSE_GAME_MESSAGE_TO_GUEST, got.cmdCode);
                Assert.Equal("to host", got.jsonData);
                guests[0].Room.NothingMore();
                guests[1].Room.NothingMore();
            }
        }

        [Fact]
        public void AGuestLeavingFreesItsSlotAndTheHostLeavingBreaksTheRoom()
        {
            using (var server = new TestServer())
            {
                var host = server.NewPlayer("host");
                var stay = server.NewPlayer("stay");
                var leave = server.NewPlayer("leave");
                string key = host.OpenRoom(99999);
                stay.JoinRoom(key, 99999);
                leave.JoinRoom(key, 99999);
                host.Room.DrainAll();
                stay.Room.DrainAll();

                leave.Room.Dispose();
                Assert.Equal(leave.Oid, Assert.IsType<RoomOut_Ack>(host.Room.Receive()).playeroid);
                Assert.Equal(leave.Oid, Assert.IsType<RoomOut_Ack>(stay.Room.Receive()).playeroid);
                Assert.Equal(2, RoomList(stay, 99999).Single()["player_list"].Count(p => (long)p["player_oid"] != 0));

                host.Room.Dispose();
                Assert.Equal(CommandCode.MULTI_ROOM_BROKEN, stay.Room.Receive().cmdCode);
                Assert.Empty(RoomList(stay, 99999));
                Assert.Equal(Server.ErrorNoRoom, stay.CallError("ROOMJOIN", Join(stay, key, 99999)));
            }
        }

        [Fact]
        public void ALockedRoomIsListedAndJoinedOnlyWithItsPassword()
        {
            using (var server = new TestServer())
            {
                var host = server.NewPlayer("host");
                var guest = server.NewPlayer("guest");
                string key = host.OpenRoom(1234);

                Assert.Empty(RoomList(guest, 99999));
                Assert.Empty(RoomList(guest, 4321));
                Assert.Equal(key, (string)RoomList(guest, 1234).Single()["room_keyid"]);
                Assert.Equal(Server.ErrorPassword, guest.CallError("ROOMJOIN", Join(guest, key, 4321)));
                guest.JoinRoom(key, 1234);
            }
        }

        [Fact]
        public void MatchmakingPairsTheTwoWhoWaitedLongestAndTheBattleAnswersOnceBothAreIn()
        {
            using (var server = new TestServer())
            {
                var players = new[] { server.NewPlayer("first"), server.NewPlayer("second"), server.NewPlayer("third") };
                foreach (var p in players)
                    p.Queue();
                var firstMatch = Assert.IsType<AnteRoomMatchOK_Ack>(players[0].Ante.Receive());
                var secondMatch = Assert.IsType<AnteRoomMatchOK_Ack>(players[1].Ante.Receive());
                Assert.Equal(firstMatch.BattleRoomKey, secondMatch.BattleRoomKey);
                players[2].Ante.NothingMore();
                Assert.Equal(Server.ErrorNotMatched, players[2].CallError("OVSO_GAME_JOIN", new JObject { ["anteroomkey"] = players[2].AnteKey }));

                players[1].EnterBattle();
                players[1].Battle.NothingMore();
                players[0].EnterBattle();
                foreach (var p in players.Take(2))
                {
                    var room = Assert.IsType<OvsoBattleRoomJoin_Ack>(p.Battle.Receive());
                    Assert.Equal(players[0].Oid, room.RoomOwner_oid);
                    Assert.Equal(players[1].Oid, room.CounterPlayer.RoomPlayer_oid);
                }

                players[1].Battle.Dispose();
                Assert.Equal(players[1].Oid, Assert.IsType<RoomOut_Ack>(players[0].Battle.Receive()).playeroid);
            }
        }

        [Fact]
        public void EachPlayerSettlesTheirOwn1v1ResultOnce()
        {
            using (var server = new TestServer())
            {
                var winner = server.NewPlayer("winner");
                var loser = server.NewPlayer("loser");
                winner.Queue();
                loser.Queue();
                winner.Ante.Receive();
                loser.Ante.Receive();
                foreach (var p in new[] { winner, loser })
                {
                    p.BattleKey = (string)p.Call("OVSO_GAME_JOIN", new JObject { ["anteroomkey"] = p.AnteKey })["ovsobattleroomkey"];
                    p.Call("OVSO_GAME_END", new JObject { ["winner_user_oid"] = winner.Oid, ["clear_turn_count"] = 3, ["anteroomkey"] = p.AnteKey, ["ovsobattleroomkey"] = p.BattleKey });
                }

                var rule = Server.BattleModeInfo();
                var won = server.Server.Store.Find(winner.Oid).User;
                Assert.Equal((int)rule["battle_win_point"], (int)won["ovsobattlescore"]);
                Assert.Equal((int)rule["battle_reward_ap"], (int)won["battle_money"]);
                Assert.Equal((int)BattleTierGrade.BRONZE, (int)won["ovsobattlescoregrade"]);
                var lost = server.Server.Store.Find(loser.Oid).User;
                Assert.Equal(0, (int)lost["ovsobattlescore"]);
                Assert.Equal(0, (int)lost["battle_money"]);
                Assert.Equal((int)BattleTierGrade.NONE, (int)lost["ovsobattlescoregrade"]);
                Assert.Equal(Server.ErrorNotMatched, winner.CallError("OVSO_GAME_END",
                    new JObject { ["winner_user_oid"] = winner.Oid, ["clear_turn_count"] = 3, ["anteroomkey"] = winner.AnteKey, ["ovsobattleroomkey"] = winner.BattleKey }));
            }
        }

        private static RoomJsonData_Req Json(uint code, string data)
        {
            var packet = new RoomJsonData_Req();
            if (code == CommandCode.MULTI_ROOM_JSON_DATA)
                packet.MakeRoomJsonData_Req(data);
            else
                packet.MakeRoomJsonDataToHost_Req(data);
            return packet;
        }

        private static JArray RoomList(TestPlayer player, int password)
        {
            var list = player.Call("ROOMLIST", new JObject { ["channel_id"] = "1", ["roompasswd"] = password });
            return (JArray)list["room_tbl"];
        }

        private static JObject Join(TestPlayer player, string key, int password)
        {
            return new JObject { ["deck_oid"] = player.DeckOid, ["channel_id"] = "1", ["roompasswd"] = password, ["roomkey"] = key };
        }

        #endregion
    }

    /// <summary>A server stand-in of its own (no game), for the rules of the socket servers.</summary>
    public sealed class TestServer : IDisposable
    {
        public readonly Server Server;

        public TestServer()
        {
            Server = new Server(Server.FindRoot(AppContext.BaseDirectory), null);
            Server.Start(0);
        }

        /// <summary>A new account with a session, as ACCOUNT_CREATE makes it.</summary>
        public TestPlayer NewPlayer(string nickname)
        {
            var session = Api(new JObject { ["CMD"] = "ACCOUNT_CREATE", ["nickname"] = nickname, ["device_id"] = nickname, ["account_platform"] = "guest", ["account_platform_Id"] = nickname });
            return new TestPlayer(this, (long)session["account_tbl"]["user_oid"], (long)session["account_tbl"]["sessionkey"]);
        }

        /// <summary>One API call, encrypted as the client's FGCrypt does, under the server's lock.</summary>
        public JObject Api(JObject request)
        {
            string answer = Server.Api(FGCrypt.AesEncryptBase64(request.ToString(), FGCrypt.ENCRYPTAPIKEY));
            return JObject.Parse(FGCrypt.AesDecryptBase64(answer, FGCrypt.DECRYPTAPIKEY));
        }

        public void Dispose()
        {
            Server.Stop();
        }
    }

    /// <summary>A player of a TestServer: API calls with its session, and its connections to the socket servers.</summary>
    public sealed class TestPlayer
    {
        public readonly long Oid;
        public readonly long DeckOid;
        public PacketClient Room, Ante, Battle;
        public string AnteKey, BattleKey;
        private readonly TestServer server;
        private readonly long session;

        public TestPlayer(TestServer server, long oid, long session)
        {
            this.server = server;
            Oid = oid;
            this.session = session;
            DeckOid = (long)server.Server.Store.Find(oid).List("deck_tbl").First(d => (bool)d["is_use"])["deck_oid"];
        }

        public JObject Call(string cmd, JObject fields)
        {
            var answer = CallAnswer(cmd, fields);
            Assert.True((bool)answer["res_result"]["result"], cmd + ": " + answer["res_result"]);
            return answer;
        }

        public int CallError(string cmd, JObject fields)
        {
            var answer = CallAnswer(cmd, fields);
            Assert.False((bool)answer["res_result"]["result"], cmd + " succeeded");
            return (int)answer["res_result"]["err_code"];
        }

        private JObject CallAnswer(string cmd, JObject fields)
        {
            fields["CMD"] = cmd;
            fields["user_oid"] = Oid;
            fields["sessionkey"] = session;
            return server.Api(fields);
        }

        /// <summary>ROOM_CREATE, then the room opened on the room server as the host does.</summary>
        public string OpenRoom(int password)
        {
            var answer = Call("ROOM_CREATE", new JObject { ["deck_oid"] = DeckOid, ["stage_id"] = 1110101, ["channel_id"] = "1", ["roompasswd"] = password });
            Room = Login((int)answer["gameserverport"], CommandCode.MULTI_ROOM_CREATE_OWNER);
            var open = new RoomJoin_Req();
            open.MakeRoomCreateOwner_Req(Oid, (string)answer["roomkey"]);
            Room.Send(open);
            Assert.IsType<RoomJoin_Ack>(Room.Receive());
            return (string)answer["roomkey"];
        }

        /// <summary>ROOMJOIN, then the join on the room server as a guest does.</summary>
        public void JoinRoom(string key, int password)
        {
            var answer = Call("ROOMJOIN", new JObject { ["deck_oid"] = DeckOid, ["channel_id"] = "1", ["roompasswd"] = password, ["roomkey"] = key });
            Room = Login((int)answer["gameserverport"], CommandCode.MULTI_ROOM_CREATE_OWNER);
            var join = new RoomJoin_Req();
            join.MakeRoomJoin_Req(Oid, key);
            Room.Send(join);
            var room = Assert.IsType<RoomJoin_Ack>(Room.Receive());
            Assert.Contains(room.mgrs.PlayerList, p => p.RoomPlayer_oid == Oid);
        }

        /// <summary>OVSO_ANTEROOM_JOIN, then the matchmaking server's login and join.</summary>
        public void Queue()
        {
            var answer = Call("OVSO_ANTEROOM_JOIN", new JObject { ["stage_id"] = 0, ["assistant_oid"] = 0, ["assistunit_oid"] = 0, ["deck_oid"] = DeckOid, ["channel_id"] = "0", ["anteroompasswd"] = 0 });
            AnteKey = (string)answer["anteroomkey"];
            Ante = Login((int)answer["corserverport"], 1003002);
            var join = new AnteRoomJoin_Req();
            join.MakeLogin_Req(Oid, AnteKey);
            Ante.Send(join);
        }

        /// <summary>OVSO_GAME_JOIN, then the battle server's login and join.</summary>
        public void EnterBattle()
        {
            var answer = Call("OVSO_GAME_JOIN", new JObject { ["anteroomkey"] = AnteKey });
            BattleKey = (string)answer["ovsobattleroomkey"];
            Battle = Login((int)answer["ovsobattleserverport"], CommandCode.MULTI_ROOM_CREATE_OWNER);
            var join = new OvsoBattleRoomJoin_Req();
            join.MakeRoomJoin_Req(Oid, BattleKey, AnteKey);
            Battle.Send(join);
        }

        private PacketClient Login(int port, uint answer)
        {
            var client = new PacketClient(port);
            var login = new AnteServerLogin_Req();
            login.MakeLogin_Req(0, Oid);
            client.Send(login);
            Assert.Equal(answer, client.Receive().cmdCode);
            return client;
        }
    }

    /// <summary>A connection to a socket server, framed and read with the project's own packet classes.</summary>
    public sealed class PacketClient : IDisposable
    {
        private readonly Socket socket;

        public PacketClient(int port)
        {
            socket = new Socket(SocketType.Stream, ProtocolType.Tcp);
            socket.Connect(Server.SocketAddress, port);
        }

        public void Send(PacketBase packet)
        {
            socket.Send(packet.rawPacket.GetBuffer(), 0, packet.rawPacket.packedSize, SocketFlags.None);
        }

        /// <summary>The next packet, waiting at most the given time (null when none came).</summary>
        public PacketBase Receive(int milliseconds = 5000)
        {
            socket.ReceiveTimeout = milliseconds;
            var header = new byte[FGSocketBufferExtensions.HEADER_SIZE];
            try
            {
                Fill(header, 0, header.Length);
            }
            catch (SocketException e) when (e.SocketErrorCode == SocketError.TimedOut)
            {
                return null;
            }
            int size = header.GetPacketSize();
            var bytes = new byte[size];
            Buffer.BlockCopy(header, 0, bytes, 0, header.Length);
            Fill(bytes, header.Length, size - header.Length);
            PacketBase packet;
            switch (bytes.GetCmdCode())
            {
                case CommandCode.ERROR: packet = new ErrorPacket(null, bytes, size); break;
                case CommandCode.MULTI_ROOM_JOIN: packet = new RoomJoin_Ack(null, bytes, size); break;
                case CommandCode.MULTI_ROOM_OUT: packet = new RoomOut_Ack(null, bytes, size); break;
                case CommandCode.MULTI_ROOM_JSON_DATA: packet = new RoomJsonData_Ack(null, bytes, size); break;
                case (uint)AnteServerPacketProtocolEnum.AnteRoomJoin_Ack: packet = new AnteRoomJoin_Ack(null, bytes, size); break;
                case (uint)AnteServerPacketProtocolEnum.AnteRoomMatchOK_Ack: packet = new AnteRoomMatchOK_Ack(null, bytes, size); break;
                case (uint)AnteServerPacketProtocolEnum.OvsoBattleRoomJoin_Ack: packet = new OvsoBattleRoomJoin_Ack(null, bytes, size); break;
                default: packet = new PacketBase(null, bytes, size); break;
            }
            packet.ReadReceivedPacket();
            return packet;
        }

        public void NothingMore()
        {
            var packet = Receive(300);
            Assert.True(packet == null, "unexpected packet " + (packet == null ? 0 : packet.cmdCode));
        }

        public void DrainAll()
        {
            while (Receive(300) != null)
            {
            }
        }

        private void Fill(byte[] buffer, int offset, int size)
        {
            while (size > 0)
            {
                int read = socket.Receive(buffer, offset, size, SocketFlags.None);
                if (read == 0)
                    throw new EndOfStreamException("closed by the server");
                offset += read;
                size -= read;
            }
        }

        public void Dispose()
        {
            socket.Shutdown(SocketShutdown.Both);
            socket.Close();
        }
    }
}
