/*
 * Runs end-to-end multiplayer tests with two clients on one server: a Game in this process and a
 * SecondPlayer, which is a separate host process connected to the first game's server port. Each
 * player is scripted with text commands (click, wait, drag, show, send), and the tests assert on
 * the text dumps that show returns and on the accounts in the server's store. Both interleaves the
 * players by sending the second player's batch, running the first player's commands here, and then
 * reading the second player's output. Every Send must be paired with a Read before the next Send,
 * or the two batches' outputs would run together.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using GameServer;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Covers cooperative rooms, the host leaving mid-battle, the 1v1 duel and the battle shop.
    /// State in this process (GameManager.Instance, EntityManager, FindObjectOfType) always belongs
    /// to the in-process player; the other player is seen only through its show output.
    /// </summary>
    public class MultiTests
    {
        #region The jobs, with a second player in another host process

        private const string Title = "UI Root/ui_global_navigation/ui_gnb_title";
        private const string Password = Title + "/ui_pattern/ui_password_setting";
        private const string Pad = "UI Root/ui_popup_password_setting_root/ui_popup_password_setting";
        private const string Waiting = "UI Root/ui_multi_room_waiting";
        /// <summary>
        /// "(Clone)" names the first instantiated room entry, so a show of this path answers "no
        /// object" when the list is empty.
        /// </summary>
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
            // The four back taps empty any digits already on the pad before the new ones go in.
            // Each character becomes a button name: "1234" gives btn_1, btn_2, btn_3 and btn_4, so
            // four digits make 2 + 4 + 4 + 2 = 12 commands.
            return new[] { "click " + Password + "/btn_password", "wait 1" }
                .Concat(Enumerable.Repeat("click " + Pad + "/ui_number_pad/btn_back", 4))
                .Concat(digits.Select(d => "click " + Pad + "/ui_number_pad/btn_" + d))
                .Concat(new[] { "click " + Pad + "/btn_ok", "wait 1" }).ToArray();
        }

        [Fact]
        public void CoopTheHostsLockedRoomIsJoinedWithItsPasswordAndBothClearTheStage()
        {
            // The guest connects to the host's server port. The inner using disposes the guest
            // process first, while the host's server is still running.
            using (var host = Game.AtMain("cohost"))
            using (var guest = new SecondPlayer(host.Host.Server.Port))
            {
                // The guest reaches the main screen before the host opens its room, so it can
                // search the list as soon as the room exists.
                guest.Run(Game.NewGuest("coguest"));
                guest.WaitFor("UI Root/ui_gnb_main");

                host.Run(ToHostTeam.Concat(SetPassword("1234")).ToArray());
                Assert.Contains("ui_password \"1234\"", host.Host.Show(Password));
                // Starting from the team screen opens the waiting room, with the host in slot 0.
                host.Run("click UI Root/ui_multi_team/btn_start", "wait 2");
                Assert.Contains("ui_name \"cohost\"", host.Host.Show(Waiting + "/ui_player_list/ui_player0"));

                // The guest searches with the wrong password, 4321, and the locked room must not
                // appear in the list.
                guest.Run(ToGuestTeam.Concat(SetPassword("4321")).Concat(new[] { "click UI Root/ui_multi_team/btn_start", "wait 2" }).ToArray());
                Assert.StartsWith("no object", guest.Run("show " + RoomItem));
                // The guest backs out from the title bar, enters the right password and searches
                // again; this time the host's room is listed.
                guest.Run(new[] { "click " + Title + "/ui_title_sub/btn_back", "wait 2" }.Concat(SetPassword("1234"))
                    .Concat(new[] { "click UI Root/ui_multi_team/btn_start", "wait 2" }).ToArray());
                Assert.Contains("ui_user_name \"cohost\"", guest.Run("show " + RoomItem));
                guest.Run("click " + RoomItem, "wait 2");
                // The host runs frames of its own so that the guest's join is processed before the
                // host's slot 1 is shown.
                host.Run("wait 1");
                Assert.Contains("ui_name \"coguest\"", host.Host.Show(Waiting + "/ui_player_list/ui_player1"));
                Assert.Contains("ui_name \"cohost\"", guest.Run("show " + Waiting + "/ui_player_list/ui_player0"));

                // The host clicks start and waits 15 seconds while the guest waits the same 15
                // seconds in its own process.
                Both(host, new[] { "click " + Waiting + "/btn_start", "wait 15" }, guest, "wait 15");
                Assert.NotNull(GameManager.Instance);
                // While the guest's unit acts, the host opens the emoji box and taps an emoji: it shows over the host's status on both screens.
                Both(host, new[] { "drag 300 700 320 450", "wait 12" }, guest, "wait 12");
                Assert.Contains("frameGlow", host.Host.Show("GameManager/UI/ui_user_unit/status_1"));
                const string emoji = "GameManager/uiEmojiControl";
                host.Run("click " + emoji + "/ui_container/btn_arrow", "wait 1");
                Assert.True(GameManager.Instance.uiGame.GetEmojiControl().IsOpenEmojiBox);
                Assert.Contains("item_3", host.Host.Show(emoji));
                host.Run("click " + emoji + "/ui_container/ui_scroll/ui_grid/item_1");
                // The emoji slot must sit one unit above status_0 on the y axis, compared to 3
                // decimal places.
                var status = host.Host.Find("GameManager/UI/ui_user_unit/status_0").transform.position;
                Assert.Equal(status.y + 1f, host.Host.Find(emoji + "/emoji_slot_0").transform.position.y, 3);
                // The short wait gives the emoji message time to reach the guest before its show.
                Assert.Contains("emoji_slot_0", guest.Run("wait 0.3", "show " + emoji));
                // Once its animation has ended on both screens, the host sends a second one.
                Assert.DoesNotContain("emoji_slot_0", Both(host, new[] { "wait 2" }, guest, "wait 2", "show " + emoji));
                Assert.DoesNotContain("emoji_slot_0", host.Host.Show(emoji));
                host.Run("click " + emoji + "/ui_container/ui_scroll/ui_grid/item_2");
                Assert.Contains("emoji_slot_0", host.Host.Show(emoji));
                Assert.Contains("emoji_slot_0", guest.Run("wait 0.3", "show " + emoji));
                // Each plays its own units' turns (the other's drag does nothing); the host moves the mobs.
                for (int turn = 0; turn < 20 && UnityEngine.Object.FindObjectOfType(typeof(MVPUIManager)) == null; turn++)
                    Both(host, new[] { "drag 300 700 320 450", "wait 8" }, guest, "drag 300 700 320 450", "wait 8");
                Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(MVPUIManager)));
                // Both tap through the result's screens back to the main screen; the lucky bonus has a row for each player.
                var toBonus = new[] { "wait 3", "click UI Root/ui_game_result", "wait 1", "click UI Root/ui_game_result", "wait 3",
                    "click UI Root/ui_mission_rank", "wait 1", "click UI Root/ui_mission_rank", "wait 3" };
                // The same taps work for both players because their result screens are the same up
                // to the bonus.
                Both(host, toBonus, guest, toBonus);
                Assert.Contains("name \"coguest\"", host.Host.Show("UI Root/ui_quest_bonus/window/lucky_bonus/2p"));
                var toMain = new[] { "click UI Root/ui_quest_bonus", "wait 1", "click UI Root/ui_quest_bonus", "wait 3",
                    "click UI Root/ui_friend_multi/window/btn_confirm", "wait 1" };
                Both(host, toMain, guest, toMain);
                host.WaitFor("UI Root/ui_gnb_main");
                guest.WaitFor("UI Root/ui_gnb_main");
                // Each player's log must be free of exceptions; each reads its own player.log in
                // its own data directory.
                QuestTests.NoExceptions(host.DataDir);
                QuestTests.NoExceptions(guest.DataDir);

                // Both accounts live on the host's server, so each must have an S clear of the
                // stage and no multi_game entry left, and the room list must be empty.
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
            // The roles are swapped: the in-process game is the guest, so the effect of the other
            // process ending can be observed here.
            using (var guest = Game.AtMain("leftgst"))
            {
                using (var host = new SecondPlayer(guest.Host.Server.Port))
                {
                    host.Run(Game.NewGuest("lefthost"));
                    host.WaitFor("UI Root/ui_gnb_main");
                    host.Run(ToHostTeam.Concat(new[] { "click UI Root/ui_multi_team/btn_start", "wait 2" }).ToArray());
                    guest.Run(ToGuestTeam.Concat(new[] { "click UI Root/ui_multi_team/btn_start", "wait 2", "click " + RoomItem, "wait 2" }).ToArray());
                    Assert.Contains("ui_name \"lefthost\"", guest.Host.Show(Waiting + "/ui_player_list/ui_player0"));
                    // Send returns at once, so the host presses start while the guest runs its
                    // 16-second wait.
                    host.Send("wait 1", "click " + Waiting + "/btn_start", "wait 15");
                    guest.Run("wait 16");
                    // Reading consumes the host's batch output before the using block closes its
                    // input and ends the process.
                    host.Read();
                    Assert.NotNull(GameManager.Instance);
                }
                // The host's process has ended: the room is broken and the guest cannot go on.
                guest.Run("wait 2");
                Assert.Contains("연결이 종료되었습니다.", guest.Host.Show("UI Root/ui_popup_simplemessage_root"));
                // The send command calls the popup's OnPopupOk handler directly instead of
                // clicking a button.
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
        /// <summary>The first bomb of the second player's gauge, which both screens show.</summary>
        private const string Bomb = "GameManager/UI/uiBattleIndicator/battle_gauge_1/bomb_slot/ef_round_gauge_bomb_0";
        private const string Sp = "GameManager/UI/ui_user_unit/status_0/ui_sp_1st_progress_bar";

        /// <summary>
        /// Takes the number after "ui_sp_1st_progress_bar =" from a show dump:
        /// "ui_sp_1st_progress_bar =0.8" gives 0.8. InvariantCulture keeps "." as the decimal point
        /// under any locale. With no match, the group is empty and double.Parse throws a
        /// FormatException.
        /// </summary>
        private static double SpValue(string shown)
        {
            return double.Parse(System.Text.RegularExpressions.Regex.Match(shown, "ui_sp_1st_progress_bar =([0-9.]+)").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
        }

        [Fact]
        public void DuelTheFirstPlayerBuysTheEmptyPassBothAreMatchedAndTheFirstToClearWinsATier()
        {
            // The data directories outlive the first using block so both players can be restarted
            // from their saved accounts.
            string firstDir, secondDir;
            using (var first = Game.AtMain("duel1"))
            using (var second = new SecondPlayer(first.Host.Server.Port))
            {
                second.Run(Game.NewGuest("duel2"));
                second.WaitFor("UI Root/ui_gnb_main");
                // 1v1 opens at appConfig.battle_rank_limit (rank 5): both are made rank 5, the first with no battle pass left.
                foreach (var account in first.Host.Server.Store.Accounts)
                    account.User["user_level"] = 5;
                // Only duel1's pass is emptied; both accounts were raised to rank 5 by the loop
                // above.
                var pass = Account(first, "duel1").User;
                pass["battle_pass"] = 0;
                pass["last_battlepass_check_time"] = DateTime.Now.AddHours(1);
                // The store is saved before the games close, so the restarted clients load the
                // edited accounts.
                first.Host.Server.Store.Save();
                firstDir = first.DataDir;
                secondDir = second.DataDir;
            }
            // Reopening an existing data directory logs the same account back in through the intro
            // screen.
            using (var first = new Game(firstDir))
            {
                first.Run("wait 5", "click UI Root/ui_intro/ui_background");
                first.WaitFor("UI Root/ui_gnb_main");
                // Passing secondDir makes the second process log in as duel2 again rather than as
                // a new guest.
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
                    // After the purchase, the pass count is 5 and crystals have dropped to 90.
                    Assert.Equal(5, (int)Account(first, "duel1").User["battle_pass"]);
                    Assert.Equal(90, (int)Account(first, "duel1").User["cash"]);

                    first.Run("click UI Root/ui_battle_team/btn_start", "wait 2");
                    Assert.NotNull(first.Host.Find("UI Root/ui_popup_battle_search_root"));
                    // The first player is already searching, so it waits while the second presses
                    // start, and both are matched within the 15 seconds.
                    Both(first, new[] { "wait 15" }, second, "click UI Root/ui_battle_team/btn_start", "wait 15");
                    Assert.NotNull(GameManager.Instance);
                    // Both race the same stage; the first to clear it wins. The first aims at a battle box until it hits one;
                    // the second shoots only once, to reach the next turn where the bomb it was sent goes off.
                    bool sent = false;
                    for (int turn = 0; turn < 20 && UnityEngine.Object.FindObjectOfType(typeof(MVPUIManager)) == null; turn++)
                    {
                        // EntityManager belongs to this process, so the box found is one on the
                        // first player's board.
                        var box = EntityManager.GameItemList.OfType<GameBattleItem>().FirstOrDefault();
                        if (sent || box == null)
                        {
                            Both(first, new[] { "drag 300 700 320 450", "wait 8" }, second, "wait 8");
                            continue;
                        }
                        // This is the direction from the attacking unit's center to the box,
                        // scaled to 200. The drag pulls back the opposite way: aim (0, 200) gives
                        // "drag 360 800 360 600". Invariant formatting keeps "." in any fractional
                        // coordinates.
                        var aim = (box.transform.position - EntityManager.AttackUnit.CenterPosition).normalized * 200f;
                        first.Run(FormattableString.Invariant($"drag 360 800 {360 - aim.x} {800 - aim.y}"));
                        // Polls for up to 16 half-seconds, 8 seconds, until the bomb slot shows
                        // "@create".
                        for (int t = 0; t < 16 && !sent; t++)
                        {
                            Both(first, new[] { "wait 0.5" }, second, "wait 0.5");
                            sent = first.Host.Show(Bomb).Contains("@create");
                        }
                        // A miss goes on to the next turn, which aims again at whatever box
                        // remains.
                        if (!sent)
                            continue;
                        // The shooter sees "bomb sent", the other "bomb received"; both show the bomb on the second's gauge.
                        Assert.Contains("폭탄을 보냈습니다.", first.Host.Show("GameManager/uiBattleText"));
                        Assert.Contains("폭탄을 받았습니다.", second.Run("show GameManager/uiBattleText"));
                        Assert.Contains("@create", second.Run("show " + Bomb));
                        // At the second's next turn the bomb goes off: its effect shows and halves its units' SP; the first's gauge empties.
                        second.Run("drag 300 700 320 450");
                        string effect = "";
                        // Polls for up to 60 half-seconds, 30 seconds. Each round's guest output
                        // holds both the effect popup and the SP bar, and the loop ends once
                        // Label_01 appears.
                        for (int t = 0; t < 60 && !effect.Contains("Label_01"); t++)
                            effect = Both(first, new[] { "wait 0.5" }, second, "wait 0.5", "show UI Root/UI Top Panel/ef_round_debuff_boom(Clone)", "show " + Sp);
                        Assert.Contains("Label_01 \"SP 감소\"", effect);
                        string after = Both(first, new[] { "wait 2" }, second, "wait 2", "show " + Sp);
                        // SP two seconds later must be half the value read while the effect was
                        // shown, to 2 decimals: 0.8 must become 0.4.
                        Assert.Equal(SpValue(effect) / 2, SpValue(after), 2);
                        Assert.DoesNotContain("@create", first.Host.Show(Bomb));
                    }
                    // This fails if the first player never hit a box within the 20 turns.
                    Assert.True(sent);
                    Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(MVPUIManager)));
                    // Both tap through the result (the winner's tier-up and helper too) back to the main screen.
                    Both(first, new[] { "wait 5", "click UI Root/ui_result_battle", "wait 2", "click UI Root/ui_tier_up", "wait 3",
                        "click UI Root/ui_friend/window/btn_red", "wait 1" },
                        second, "wait 5", "click UI Root/ui_result_battle", "wait 1");
                    first.WaitFor("UI Root/ui_gnb_main");
                    second.WaitFor("UI Root/ui_gnb_main");
                    QuestTests.NoExceptions(first.DataDir);
                    QuestTests.NoExceptions(second.DataDir);

                    // Both accounts are read from the first player's server, where both logged in.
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

        /// <summary>
        /// UnitTests.AtMain applies the setup to the account in the store before the player logs
        /// in, so the screens show rank 5 and 150 battle money.
        /// </summary>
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
                // Counts only lines that are exactly the item's name once trimmed; the list must
                // have 6 entries.
                Assert.Equal(6, list.Split('\n').Count(l => l.Trim() == "ui_battleshop_item(Clone)"));
                Assert.Contains("name \"아린\"", list);
                Assert.Contains("value \"1,000\"", list);
                Assert.DoesNotContain("슬라임", list);

                // Clicks the button of the first listed item; its price popup must show 100.
                game.Run("click UI Root/ui_battle_shop/ui_list/ui_scroll/contents/ui_battleshop_item(Clone)/btn", "wait 1");
                Assert.Contains("ui_coin_value \"100\"", game.Host.Show("UI Root/ui_popup_battleShop_Purchase_root"));
                game.Run("click UI Root/ui_popup_battleShop_Purchase_root/ui_popup_battleShop_Purchase/btn_ok", "wait 1");
                Assert.Contains("교환했습니다.", game.Host.Show(Ok));
                game.Run("click " + Ok + "/btn_ok", "wait 1");
                // 150 minus 100 leaves 50, both on the shop screen and in the store.
                Assert.Contains("battle_money \"50\"", game.Host.Show("UI Root/ui_battle_shop"));
                var account = Account(game, "shopper");
                Assert.Equal(50, (int)account.User["battle_money"]);
                // After the purchase, the account holds two units with this table index.
                Assert.Equal(2, account.List("unit_tbl").Count(u => (int)u["unit_table_index"] == 1001));
            }
        }

        /// <summary>
        /// Single throws if no account, or more than one, has the nickname.
        /// </summary>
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
    }

    /// <summary>
    /// A second player: another host process (`dotnet Host.dll --server 127.0.0.1:PORT --data DIR`) on the first game's
    /// server, driven through its standard input. Each batch of commands ends with a show of an object that is not
    /// there, whose "no object" line marks the end of the batch's output.
    /// </summary>
    public sealed class SecondPlayer : IDisposable
    {
        /// <summary>
        /// An object path looked up by show after each batch; its "no object at" reply marks where
        /// the batch's output ends.
        /// </summary>
        private const string Marker = "__end_of_batch__";
        private readonly Process process;
        public readonly string DataDir;

        /// <summary>
        /// Without a directory, each player gets a new temp directory named with a 32-digit GUID.
        /// </summary>
        public SecondPlayer(int port, string dataDir = null)
        {
            DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
            var start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
            };
            // Host.dll is loaded from the test assembly's output directory. ArgumentList quotes
            // each argument separately, so paths with spaces pass intact.
            foreach (var arg in new[] { Path.Combine(AppContext.BaseDirectory, "Host.dll"), "--server", "127.0.0.1:" + port, "--data", DataDir })
                start.ArgumentList.Add(arg);
            // Input and output are redirected, but error output is not, so the child's stderr is
            // not captured.
            process = Process.Start(start);
        }

        /// <summary>Starts the commands and returns at once; Read waits for them.</summary>
        public void Send(params string[] commands)
        {
            foreach (var command in commands)
                process.StandardInput.WriteLine(command);
            // The marker show runs after every command, so its reply can only come once the batch
            // is done.
            process.StandardInput.WriteLine("show " + Marker);
            // Without the flush, the commands could stay buffered and Read would wait forever.
            process.StandardInput.Flush();
        }

        /// <summary>The output of the commands sent, once they have run.</summary>
        public string Read()
        {
            // Collects lines until the marker's reply and trims the trailing line break. If output
            // ends first, the process has exited, and the output so far plus the log tail go into
            // the exception.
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

        /// <summary>
        /// Run is Send then Read, so the call blocks until the batch has run in the other process.
        /// </summary>
        public string Run(params string[] commands)
        {
            Send(commands);
            return Read();
        }

        /// <summary>Runs frames until the object at the path is shown, at most the given game time.</summary>
        public void WaitFor(string path, float seconds = 60f)
        {
            // Each round runs 0.5 seconds of the other process's game time, so the default 60
            // means at most 120 rounds. An empty reply or "no object" counts as not shown.
            for (float t = 0; t < seconds; t += 0.5f)
            {
                string shown = Run("wait 0.5", "show " + path);
                if (shown.Length > 0 && !shown.StartsWith("no object"))
                    return;
            }
            // On timeout, a show with no path dumps the whole scene, and the log tail is appended.
            throw new TimeoutException("the second player never showed " + path + "\n" + Run("show") + Log());
        }

        private string Log()
        {
            // Returns at most the last 3000 characters: a log of 5000 characters starts at 2000. A
            // missing file gives an empty string.
            string file = Path.Combine(DataDir, "player.log");
            string log = File.Exists(file) ? File.ReadAllText(file) : "";
            return log.Substring(Math.Max(0, log.Length - 3000));
        }

        public void Dispose()
        {
            // Closing input ends the command stream. The process gets 30 seconds to exit before it
            // is killed. DataDir is left on disk.
            process.StandardInput.Close();
            if (!process.WaitForExit(30000))
                process.Kill();
            process.Dispose();
        }
    }
}
