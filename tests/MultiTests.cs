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
        #region The jobs, with a second player in another host process

        private const string Title = "UI Root/ui_global_navigation/ui_gnb_title";
        private const string Password = Title + "/ui_pattern/ui_password_setting";
        private const string Pad = "UI Root/ui_popup_password_setting_root/ui_popup_password_setting";
        private const string Waiting = "UI Root/ui_multi_room_waiting";
        private const string RoomItem = "UI Root/ui_multi_room_list/ui_list/ui_scroll/ui_grid/ui_roomlist_item(Clone)";

        /// <summary>Main screen -> quest -> co-op: make a room -> story -> the first chapter's first stage (the list runs from the last) -> team.</summary>
        private static readonly string[] ToHostTeam =
        {
            "click UI Root/ui_gnb_main/ui_group/ui_menu/btn_quest", "wait 2",
            "click UI Root/ui_game_play_mode/ui_mode/btn_multi_make", "wait 2",
            "click UI Root/ui_game_play_mode/ui_type/btn_standard", "wait 2",
            "click UI Root/ui_quest_act/ui_chapter/ui_scroll/ui_grid/item_00", "wait 2",
            "click UI Root/ui_quest_stage/ui_stage/ui_scroll/ui_grid/item_01", "wait 2",
        };

        /// <summary>Main screen -> quest -> co-op: join -> team.</summary>
        private static readonly string[] ToGuestTeam =
        {
            "click UI Root/ui_gnb_main/ui_group/ui_menu/btn_quest", "wait 2",
            "click UI Root/ui_game_play_mode/ui_mode/btn_multi_join", "wait 2",
        };

        /// <summary>The team screen's password: the number pad cleared, four digits, OK (which also locks the room).</summary>
        private static string[] SetPassword(string digits)
        {
            return new[] { "click " + Password + "/btn_password", "wait 1" }
                .Concat(Enumerable.Repeat("click " + Pad + "/ui_number_pad/btn_back", 4))
                .Concat(digits.Select(d => "click " + Pad + "/ui_number_pad/btn_" + d))
                .Concat(new[] { "click " + Pad + "/btn_ok", "wait 1" }).ToArray();
        }

        [Fact]
        public void CoopTheHostsLockedRoomIsJoinedWithItsPasswordAndBothClearTheStage()
        {
            using (var host = Game.AtMain("cohost"))
            using (var guest = new SecondPlayer(host.Host.Server.Port))
            {
                guest.Run(Game.NewGuest("coguest"));
                guest.WaitFor("UI Root/ui_gnb_main");

                host.Run(ToHostTeam.Concat(SetPassword("1234")).ToArray());
                Assert.Contains("ui_password \"1234\"", host.Host.Show(Password));
                host.Run("click UI Root/ui_multi_team/btn_start", "wait 2");
                Assert.Contains("ui_name \"cohost\"", host.Host.Show(Waiting + "/ui_player_list/ui_player0"));

                guest.Run(ToGuestTeam.Concat(SetPassword("4321")).Concat(new[] { "click UI Root/ui_multi_team/btn_start", "wait 2" }).ToArray());
                Assert.StartsWith("no object", guest.Run("show " + RoomItem));
                guest.Run(new[] { "click " + Title + "/ui_title_sub/btn_back", "wait 2" }.Concat(SetPassword("1234"))
                    .Concat(new[] { "click UI Root/ui_multi_team/btn_start", "wait 2" }).ToArray());
                Assert.Contains("ui_user_name \"cohost\"", guest.Run("show " + RoomItem));
                guest.Run("click " + RoomItem, "wait 2");
                host.Run("wait 1");
                Assert.Contains("ui_name \"coguest\"", host.Host.Show(Waiting + "/ui_player_list/ui_player1"));
                Assert.Contains("ui_name \"cohost\"", guest.Run("show " + Waiting + "/ui_player_list/ui_player0"));

                Both(host, new[] { "click " + Waiting + "/btn_start", "wait 15" }, guest, "wait 15");
                Assert.NotNull(GameManager.Instance);
                // Each plays its own units' turns (the other's drag does nothing); the host moves the mobs.
                for (int turn = 0; turn < 20 && UnityEngine.Object.FindObjectOfType(typeof(MVPUIManager)) == null; turn++)
                    Both(host, new[] { "drag 300 700 320 450", "wait 8" }, guest, "drag 300 700 320 450", "wait 8");
                Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(MVPUIManager)));
                // Both tap through the result's screens back to the main screen; the lucky bonus has a row for each player.
                var toBonus = new[] { "wait 3", "click UI Root/ui_game_result", "wait 1", "click UI Root/ui_game_result", "wait 3",
                    "click UI Root/ui_mission_rank", "wait 1", "click UI Root/ui_mission_rank", "wait 3" };
                Both(host, toBonus, guest, toBonus);
                Assert.Contains("name \"coguest\"", host.Host.Show("UI Root/ui_quest_bonus/window/lucky_bonus/2p"));
                var toMain = new[] { "click UI Root/ui_quest_bonus", "wait 1", "click UI Root/ui_quest_bonus", "wait 3",
                    "click UI Root/ui_friend_multi/window/btn_confirm", "wait 1" };
                Both(host, toMain, guest, toMain);
                host.WaitFor("UI Root/ui_gnb_main");
                guest.WaitFor("UI Root/ui_gnb_main");
                QuestTests.NoExceptions(host.DataDir);
                QuestTests.NoExceptions(guest.DataDir);

                foreach (var account in host.Host.Server.Store.Accounts)
                {
                    Assert.Equal("S", (string)account.List("clearstage_tbl").Single(c => (int)c["stage_id"] == 1110101)["cleargrade"]);
                    Assert.Null(account.Data["multi_game"]);
                }
                Assert.Empty(host.Host.Server.CoopRooms);
            }
        }

        [Fact]
        public void CoopTheHostLeavingMidBattleGivesTheGuestTheDisconnectPopup()
        {
            using (var guest = Game.AtMain("leftgst"))
            {
                using (var host = new SecondPlayer(guest.Host.Server.Port))
                {
                    host.Run(Game.NewGuest("lefthost"));
                    host.WaitFor("UI Root/ui_gnb_main");
                    host.Run(ToHostTeam.Concat(new[] { "click UI Root/ui_multi_team/btn_start", "wait 2" }).ToArray());
                    guest.Run(ToGuestTeam.Concat(new[] { "click UI Root/ui_multi_team/btn_start", "wait 2", "click " + RoomItem, "wait 2" }).ToArray());
                    Assert.Contains("ui_name \"lefthost\"", guest.Host.Show(Waiting + "/ui_player_list/ui_player0"));
                    host.Send("wait 1", "click " + Waiting + "/btn_start", "wait 15");
                    guest.Run("wait 16");
                    host.Read();
                    Assert.NotNull(GameManager.Instance);
                }
                // The host's process has ended: the room is broken and the guest cannot go on.
                guest.Run("wait 2");
                Assert.Contains("연결이 종료되었습니다.", guest.Host.Show("UI Root/ui_popup_simplemessage_root"));
                guest.Run("send UI Root/ui_popup_simplemessage_root/ui_popup_simplemessage OnPopupOk", "wait 2");
                guest.WaitFor("UI Root/ui_gnb_main");
                Assert.Null(Account(guest, "leftgst").Data["multi_game"]);
                Assert.Empty(guest.Host.Server.CoopRooms);
            }
        }

        /// <summary>Main screen -> quest -> battle mode -> 1v1 -> the first helper -> team.</summary>
        private static readonly string[] ToDuelTeam =
        {
            "click UI Root/ui_gnb_main/ui_group/ui_menu/btn_quest", "wait 2",
            "click UI Root/ui_game_play_mode/ui_mode/btn_battle_mode", "wait 2",
            "click UI Root/ui_game_play_type/ui_type/btn_single", "wait 2",
            "click UI Root/ui_quest_helper/ui_list/ui_scroll/ui_grid/ui_helper_unit(Clone)", "wait 2",
        };

        private const string Ok = "UI Root/ui_popup_common_ok_root/ui_popup_common_ok";
        private const string OkCancel = "UI Root/ui_popup_common_OkCancel_root/ui_popup_common_OkCancel";

        [Fact]
        public void DuelTheFirstPlayerBuysTheEmptyPassBothAreMatchedAndTheFirstToClearWinsATier()
        {
            string firstDir, secondDir;
            using (var first = Game.AtMain("duel1"))
            using (var second = new SecondPlayer(first.Host.Server.Port))
            {
                second.Run(Game.NewGuest("duel2"));
                second.WaitFor("UI Root/ui_gnb_main");
                // 1v1 opens at appConfig.battle_rank_limit (rank 5): both are made rank 5, the first with no battle pass left.
                foreach (var account in first.Host.Server.Store.Accounts)
                    account.User["user_level"] = 5;
                var pass = Account(first, "duel1").User;
                pass["battle_pass"] = 0;
                pass["last_battlepass_check_time"] = DateTime.Now.AddHours(1);
                first.Host.Server.Store.Save();
                firstDir = first.DataDir;
                secondDir = second.DataDir;
            }
            using (var first = new Game(firstDir))
            {
                first.Run("wait 5", "click UI Root/ui_intro/ui_background");
                first.WaitFor("UI Root/ui_gnb_main");
                using (var second = new SecondPlayer(first.Host.Server.Port, secondDir))
                {
                    second.Run("wait 5", "click UI Root/ui_intro/ui_background");
                    second.WaitFor("UI Root/ui_gnb_main");
                    first.Run(ToDuelTeam);
                    second.Run(ToDuelTeam);
                    first.WaitFor("UI Root/ui_battle_team/btn_start");

                    first.Run("click UI Root/ui_battle_team/btn_start", "wait 1");
                    Assert.Contains("배틀 패스가 부족합니다.", first.Host.Show(OkCancel));
                    first.Run("click " + OkCancel + "/btn_ok", "wait 1");
                    Assert.Contains("배틀 패스를 충전했습니다.", first.Host.Show(Ok));
                    first.Run("click " + Ok + "/btn_ok", "wait 1");
                    Assert.Equal(5, (int)Account(first, "duel1").User["battle_pass"]);
                    Assert.Equal(90, (int)Account(first, "duel1").User["cash"]);

                    first.Run("click UI Root/ui_battle_team/btn_start", "wait 2");
                    Assert.NotNull(first.Host.Find("UI Root/ui_popup_battle_search_root"));
                    Both(first, new[] { "wait 15" }, second, "click UI Root/ui_battle_team/btn_start", "wait 15");
                    Assert.NotNull(GameManager.Instance);
                    // Both race the same stage; the first to clear it wins. The second player does not shoot.
                    for (int turn = 0; turn < 20 && UnityEngine.Object.FindObjectOfType(typeof(MVPUIManager)) == null; turn++)
                        Both(first, new[] { "drag 300 700 320 450", "wait 8" }, second, "wait 8");
                    Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(MVPUIManager)));
                    // Both tap through the result (the winner's tier-up and helper too) back to the main screen.
                    Both(first, new[] { "wait 5", "click UI Root/ui_result_battle", "wait 2", "click UI Root/ui_tier_up", "wait 3",
                        "click UI Root/ui_friend/window/btn_red", "wait 1" },
                        second, "wait 5", "click UI Root/ui_result_battle", "wait 1");
                    first.WaitFor("UI Root/ui_gnb_main");
                    second.WaitFor("UI Root/ui_gnb_main");
                    QuestTests.NoExceptions(first.DataDir);
                    QuestTests.NoExceptions(second.DataDir);

                    var winner = Account(first, "duel1");
                    var loser = Account(first, "duel2");
                    Assert.Equal(1, (int)winner.Data["ovso_record"]["win"]);
                    Assert.Equal(1, (int)loser.Data["ovso_record"]["lose"]);
                    Assert.Equal(100, (int)winner.User["ovsobattlescore"]);
                    Assert.Equal((int)BattleTierGrade.BRONZE, (int)winner.User["ovsobattlescoregrade"]);
                    Assert.Equal(100, (int)winner.User["battle_money"]);
                    Assert.Equal(0, (int)loser.User["ovsobattlescore"]);
                    Assert.Equal(4, (int)winner.User["battle_pass"]);
                }
            }
        }

        [Fact]
        public void BattleShopListsTheBookCharactersAndSellsOneForBattleMoney()
        {
            // The battle shop is behind the 1v1 screen (rank 5); battle money comes from 1v1 wins.
            using (var game = UnitTests.AtMain("shopper", (server, me) =>
            {
                me.User["user_level"] = 5;
                me.User["battle_money"] = 150;
            }))
            {
                game.Run("click UI Root/ui_gnb_main/ui_group/ui_menu/btn_quest", "wait 2", "click UI Root/ui_game_play_mode/ui_mode/btn_battle_mode", "wait 2");
                Assert.Contains("value \"150\"", game.Host.Show("UI Root/ui_game_play_type/btn_battle_shop"));
                game.Run("click UI Root/ui_game_play_type/btn_battle_shop", "wait 2");
                string list = game.Host.Show("UI Root/ui_battle_shop/ui_list");
                Assert.Equal(6, list.Split('\n').Count(l => l.Trim() == "ui_battleshop_item(Clone)"));
                Assert.Contains("name \"아린\"", list);
                Assert.Contains("value \"1,000\"", list);
                Assert.DoesNotContain("슬라임", list);

                game.Run("click UI Root/ui_battle_shop/ui_list/ui_scroll/contents/ui_battleshop_item(Clone)/btn", "wait 1");
                Assert.Contains("ui_coin_value \"100\"", game.Host.Show("UI Root/ui_popup_battleShop_Purchase_root"));
                game.Run("click UI Root/ui_popup_battleShop_Purchase_root/ui_popup_battleShop_Purchase/btn_ok", "wait 1");
                Assert.Contains("교환했습니다.", game.Host.Show(Ok));
                game.Run("click " + Ok + "/btn_ok", "wait 1");
                Assert.Contains("battle_money \"50\"", game.Host.Show("UI Root/ui_battle_shop"));
                var account = Account(game, "shopper");
                Assert.Equal(50, (int)account.User["battle_money"]);
                Assert.Equal(2, account.List("unit_tbl").Count(u => (int)u["unit_table_index"] == 1001));
            }
        }

        private static Account Account(Game game, string nickname)
        {
            return game.Host.Server.Store.Accounts.Single(a => (string)a.User["nickname"] == nickname);
        }

        /// <summary>Runs the first player's commands in this process while the second player runs its own.</summary>
        private static string Both(Game first, string[] firstCommands, SecondPlayer second, params string[] secondCommands)
        {
            second.Send(secondCommands);
            first.Run(firstCommands);
            return second.Read();
        }

        #endregion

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

        [Fact]
        public void TheBattleShopSellsOnlyForEnoughBattleMoney()
        {
            using (var server = new TestServer())
            {
                var player = server.NewPlayer("buyer");
                var goods = (JArray)player.Call("GAME_BATTLESHOP_GOODS", new JObject())["battle_shop_tbl"];
                var legend = goods.Single(g => (int)g["item_kind"] == 1041);
                server.Server.Store.Find(player.Oid).User["battle_money"] = (int)legend["item_price"] - 1;
                Assert.Equal(Server.ErrorBattleMoney, player.CallError("GAME_BATTLESHOP_PURCHASE", new JObject { ["goods_no"] = legend["no"] }));
                Assert.Equal(Server.ErrorNoGoods, player.CallError("GAME_BATTLESHOP_PURCHASE", new JObject { ["goods_no"] = -1 }));
                var account = server.Server.Store.Find(player.Oid);
                Assert.Equal((int)legend["item_price"] - 1, (int)account.User["battle_money"]);
                Assert.DoesNotContain(account.List("unit_tbl"), u => (int)u["unit_table_index"] == 1041);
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

    /// <summary>
    /// A second player: another host process (`dotnet Host.dll --server 127.0.0.1:PORT --data DIR`) on the first game's
    /// server, driven through its standard input. Each batch of commands ends with a show of an object that is not
    /// there, whose "no object" line marks the end of the batch's output.
    /// </summary>
    public sealed class SecondPlayer : IDisposable
    {
        private const string Marker = "__end_of_batch__";
        private readonly Process process;
        public readonly string DataDir;

        public SecondPlayer(int port, string dataDir = null)
        {
            DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
            var start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
            };
            foreach (var arg in new[] { Path.Combine(AppContext.BaseDirectory, "Host.dll"), "--server", "127.0.0.1:" + port, "--data", DataDir })
                start.ArgumentList.Add(arg);
            process = Process.Start(start);
        }

        /// <summary>Starts the commands and returns at once; Read waits for them.</summary>
        public void Send(params string[] commands)
        {
            foreach (var command in commands)
                process.StandardInput.WriteLine(command);
            process.StandardInput.WriteLine("show " + Marker);
            process.StandardInput.Flush();
        }

        /// <summary>The output of the commands sent, once they have run.</summary>
        public string Read()
        {
            var output = new System.Text.StringBuilder();
            string line;
            while ((line = process.StandardOutput.ReadLine()) != null)
            {
                if (line == "no object at " + Marker)
                    return output.ToString().TrimEnd();
                output.AppendLine(line);
            }
            throw new EndOfStreamException("the second player's host ended:\n" + output + Log());
        }

        public string Run(params string[] commands)
        {
            Send(commands);
            return Read();
        }

        /// <summary>Runs frames until the object at the path is shown, at most the given game time.</summary>
        public void WaitFor(string path, float seconds = 60f)
        {
            for (float t = 0; t < seconds; t += 0.5f)
            {
                string shown = Run("wait 0.5", "show " + path);
                if (shown.Length > 0 && !shown.StartsWith("no object"))
                    return;
            }
            throw new TimeoutException("the second player never showed " + path + "\n" + Run("show") + Log());
        }

        private string Log()
        {
            string file = Path.Combine(DataDir, "player.log");
            string log = File.Exists(file) ? File.ReadAllText(file) : "";
            return log.Substring(Math.Max(0, log.Length - 3000));
        }

        public void Dispose()
        {
            process.StandardInput.Close();
            if (!process.WaitForExit(30000))
                process.Kill();
            process.Dispose();
        }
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
