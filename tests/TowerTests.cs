/*
 * Runs the tower through its UI and checks both the screen and the server's store. AtTower logs a
 * guest in and opens the tower list, and a setup given to it changes the account before the second
 * login. OtherPlayer, FullTeam, PlayFloor and BeFriends call the server directly to build other
 * players and their results, so that the rankings have entries to order. PlayToResult and
 * TapThroughResult drive a battle and its result screens by UI steps. TowerWeek gives the expected
 * tower_id from the local date.
 */
using System;
using System.Linq;
using GameServer;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using static Tests.Game;

namespace Tests
{
    /// <summary>The tower: the floors, the tower team, a floor's run, the point draw, the rankings and the
    /// stamina recharge. Account state a new guest cannot reach at once (a fourth character, tower points, little
    /// stamina) is put into the server's store and the player logs in again, as a returning player.</summary>
    public class TowerTests
    {
        private const string List = "UI Root/ui_outcell_list";
        /// <summary>
        /// Floor rows repeat under one name, so a row is picked by its index after '#': Floor + "0"
        /// is the first row, Floor + "1" the second.
        /// </summary>
        private const string Floor = List + "/ui_list/ui_scroll/contents/ui_outcell_item(Clone)#";
        private const string Team = "UI Root/ui_outcell_team/";
        private const string TeamItem = Team + "ui_team/ui_scroll/ui_contents/item_0";
        /// <summary>
        /// Picker slots are addressed the same way, by index after '#'.
        /// </summary>
        private const string Picker = "UI Root/ui_unit_list/ui_list/ui_scroll/contents/ui_unit_slot#";
        private const string Ranking = "UI Root/ui_tower_rankinglist/";
        private const string RankingButton = "UI Root/ui_global_navigation/ui_gnb_title/ui_pattern/btn_ranking";
        private const string Confirm = "UI Root/ui_popup_common_OkCancel_root/ui_popup_common_OkCancel/";
        /// <summary>
        /// Stage ids of the first two floors, checked against the selected stage and passed to
        /// PlayFloor.
        /// </summary>
        private const int Floor1 = 4110101, Floor2 = 4110102;

        /// <summary>A new guest's account, changed by setup in the server's store, logged in again and on the tower list.</summary>
        private static Game AtTower(string nickname, Action<Server, Account> setup = null)
        {
            // UnitTests.AtMain also resets the unit sort statics and, when a setup is given, does
            // the save and the second login.
            var game = UnitTests.AtMain(nickname, setup);
            game.Run("click UI Root/ui_gnb_main/ui_group/ui_menu/btn_quest", "wait 2",
                "click UI Root/ui_game_play_mode/ui_mode/btn_single", "wait 2",
                "click UI Root/ui_game_play_mode/ui_type/btn_outcell", "wait 3");
            // Waits for the first floor row rather than only the list, so that rows exist before
            // the caller taps them.
            game.WaitFor(Floor + "0");
            return game;
        }

        /// <summary>Another player: a new account through the API, with a fourth character in its first tower team.</summary>
        private static Account OtherPlayer(Server server, string nickname)
        {
            // The server is called directly with ACCOUNT_CREATE; the account_tbl part of the
            // answer carries the new user_oid, which is then used to find the account in the
            // store.
            var session = (JObject)server.Call(new JObject { ["CMD"] = "ACCOUNT_CREATE", ["nickname"] = nickname, ["device_id"] = nickname,
                ["account_platform"] = "account_none", ["account_platform_Id"] = "" })["account_tbl"];
            var account = server.Store.Find((long)session["user_oid"]);
            FullTeam(server, account);
            return account;
        }

        /// <summary>A unit of character 1004 for the account, put in the fourth slot of its first tower team.</summary>
        private static void FullTeam(Server server, Account account)
        {
            var unit = server.AddUnit(account, 1004);
            // unit3 is the fourth slot, empty on a new guest's first tower team; the picker test
            // shows the start button stays disabled until it is filled.
            account.List("tower_deck_tbl")[0]["unit3"] = unit["unit_oid"];
        }

        /// <summary>One run of a floor through the API: start and clear it in so many turns and seconds.</summary>
        private static JObject PlayFloor(Server server, Account account, int stageId, int turns, int seconds)
        {
            // TOWER_GAME_START must succeed first: its gamedata_index ties the TOWER_GAME_END call
            // to this run, and the assert shows the server's err_msg when it fails.
            var start = Call(server, account, "TOWER_GAME_START", new JObject { ["stage_id"] = stageId, ["tower_deck_oid"] = account.List("tower_deck_tbl")[0]["deck_oid"] });
            Assert.True((bool)start["res_result"]["result"], (string)start["res_result"]["err_msg"]);
            // The team leader is sent as the MVP; turns and seconds are what separate two players
            // on the same floor in the ranking test.
            return Call(server, account, "TOWER_GAME_END", new JObject
            {
                ["mvp_unitoid"] = account.List("tower_deck_tbl")[0]["leader"],
                ["clear_turn_count"] = turns,
                ["clear_time"] = seconds,
                ["feedback"] = "{}",
                ["gamedata_index"] = start["gamedata_index"],
            });
        }

        /// <summary>This week's tower: weeks from Monday 2000-01-03, the first being 1.</summary>
        private static int TowerWeek()
        {
            var today = DateTime.Today;
            // DayOfWeek counts Sunday as 0, so (d + 6) % 7 is the number of days back to Monday: a
            // Sunday gives 6, a Wednesday (3) gives 2, a Monday gives 0.
            var monday = today.AddDays(-(((int)today.DayOfWeek + 6) % 7));
            // Whole weeks since Monday 2000-01-03, plus one: the Monday a week later gives 7 / 7 +
            // 1 = week 2.
            return (int)((monday - new DateTime(2000, 1, 3)).TotalDays / 7) + 1;
        }

        /// <summary>
        /// A request from a and an agree from b make the two friends; both calls must report
        /// success.
        /// </summary>
        private static void BeFriends(Server server, Account a, Account b)
        {
            Assert.True((bool)Call(server, a, "SET_FRIEND_REQUEST", new JObject { ["friend_oid"] = b.Oid })["res_result"]["result"]);
            Assert.True((bool)Call(server, b, "SET_FRIEND_AGREE", new JObject { ["friend_oid"] = a.Oid })["res_result"]["result"]);
        }

        [Fact]
        public void TheTowerListShowsTheWeeksFloorsWithOnlyTheFirstOpen()
        {
            using (var game = AtTower("tower1"))
            {
                string list = game.Host.Show(List);
                Assert.Contains("label_blue \"1f\"", list);
                Assert.Contains("label_red \"5f\"", list);
                Assert.Contains("reward_name \"골드\"", list);
                Assert.Contains("ui_lv \"Lv.0\"", list);
                Assert.Contains("ui_max_point \"/100\"", list);
                Assert.Contains("quest_icon_new", game.Host.Show(Floor + "0"));
                Assert.Contains("ui_lock", game.Host.Show(Floor + "1"));
                // Nothing is cleared yet, and the tower info holds a single tower whose id is this
                // week's number.
                Assert.Equal(0, Singleton<DataManager>.Instance.OutCellClearList.Count);
                Assert.Equal(TowerWeek(), Singleton<AppManager>.Instance.OutCellTowerInfo.Single().tower_id);

                // A locked floor takes no tap; the open one leads to its team.
                game.Run("click " + Floor + "1", "wait 2");
                Assert.Null(game.Host.Find("UI Root/ui_outcell_team"));
                game.Run("click " + Floor + "0", "wait 2");
                Assert.NotNull(game.Host.Find("UI Root/ui_outcell_team"));
                Assert.Equal(Floor1, Singleton<DataManager>.Instance.SelectedStageId);
            }
        }

        [Fact]
        public void TheUnitPickerFillsTheFourthSlotAndStartSavesTheTeamAndStartsTheFloor()
        {
            long fourth = 0;
            // The setup runs before the second login, so the added unit's oid is caught in fourth
            // for the checks below.
            using (var game = AtTower("tower2", (server, me) => fourth = (long)server.AddUnit(me, 1004)["unit_oid"]))
            {
                game.Run("click " + Floor + "0", "wait 2");
                var start = game.Host.Find(Team + "btn_start");
                // The start button's collider is off while the fourth slot is empty.
                Assert.False(start.GetComponent<BoxCollider2D>().enabled);
                game.Run("click " + TeamItem + "0/ui_unit_group/ui_unit_slot_03", "wait 2");
                // Counts the lines ending in ui_unit_slot in the shown tree: four, one per unit
                // the account has.
                Assert.Equal(4, game.Host.Show("UI Root/ui_unit_list/ui_list/ui_scroll/contents").Split("ui_unit_slot\n").Length - 1);
                // The picker lists the four units; the new one goes into the empty fourth slot.
                var slot = Enumerable.Range(0, 4).Select(i => game.Host.Find(Picker + i).GetComponent<UIUnitSlot>())
                    .Single(s => s.userCharacter.uid == fourth);
                // The slot is found by its unit's uid, not by its index, so it is clicked directly
                // through UICamera rather than by a path step.
                UICamera.Click(slot.gameObject);
                game.Run("wait 2");
                Assert.True(game.Host.Find(Team + "btn_start").GetComponent<BoxCollider2D>().enabled);

                var account = Me(game);
                // Stamina is read before the start so that its cost can be checked below: the
                // start takes 5.
                int energy = (int)account.User["last_energy"];
                game.Run("click " + Team + "btn_start", "wait 3");
                var team = account.List("tower_deck_tbl")[0];
                Assert.Equal(fourth, (long)team["unit3"]);
                Assert.True((bool)team["is_use"]);
                // The server keeps the running floor in the account's tower_game entry; its
                // gamedata_index must equal the client's, the one TOWER_GAME_END will carry.
                var run = (JObject)account.Data["tower_game"];
                Assert.Equal(Floor1, (int)run["stage_id"]);
                Assert.Equal((long)team["deck_oid"], (long)run["tower_deck_oid"]);
                Assert.Equal(energy - 5, (int)account.User["last_energy"]);
                Assert.Equal((long)run["gamedata_index"], (long)Singleton<DataManager>.Instance.GameDataIndex);
            }
        }

        [Fact]
        public void AUnitOfTheFourthSlotsCharacterIsTurnedAwayFromAnotherSlot()
        {
            long fourth = 0, twin = 0;
            using (var game = AtTower("tower10", (server, me) =>
            {
                fourth = (long)server.AddUnit(me, 1004)["unit_oid"];
                twin = (long)server.AddUnit(me, 1004)["unit_oid"];
            }))
            {
                game.Run("click " + Floor + "0", "wait 2");
                // The fourth slot first gets one 1004 unit, then slot 00 is offered its twin of
                // the same character; the picker has five slots here, one per unit.
                foreach (var (slot, unit) in new[] { ("03", fourth), ("00", twin) })
                {
                    game.Run("click " + TeamItem + "0/ui_unit_group/ui_unit_slot_" + slot, "wait 2");
                    UICamera.Click(Enumerable.Range(0, 5).Select(i => game.Host.Find(Picker + i).GetComponent<UIUnitSlot>())
                        .Single(s => s.userCharacter.uid == unit).gameObject);
                    game.Run("wait 2");
                }
                // The refusal is matched by the game's own text for text_same_unit rather than by
                // a literal.
                Assert.Contains(Singleton<DataManager>.Instance.GetGameText("text_same_unit"), game.Host.Show("UI Root/ui_popup_common_ok_root"));
            }
        }

        [Fact]
        public void PointsPastTheLastLevelFillEveryLevelUpToMax()
        {
            using (var game = AtTower("tower11", (server, me) => me.User["tower_point"] = 100000))
            {
                // The wait lets the list fill before it is read.
                game.Run("wait 10");
                string list = game.Host.Show(List);
                // 100000 points run past the last level: the level stops at 3 and the bound shows
                // MAX instead of a number.
                Assert.Contains("ui_lv \"Lv.3\"", list);
                Assert.Contains("ui_max_point \"MAX\"", list);
            }
        }

        /// <summary>Plays the battle as the other battle tests do (a flick up the screen each turn) until the result scene.</summary>
        private static void PlayToResult(Game game)
        {
            // Stops after 30 turns at most, or once an MVPUIManager exists in the result scene;
            // each turn flicks up the screen and then waits.
            for (int turn = 0; turn < 30 && UnityEngine.Object.FindObjectOfType(typeof(MVPUIManager)) == null; turn++)
                game.Run("drag 300 700 320 450", "wait 8");
            Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(MVPUIManager)));
        }

        /// <summary>Taps through the result's screens up to the floor-reward popup, then through that popup.</summary>
        private static string TapThroughResult(Game game)
        {
            const string reward = "UI Root/ui_popup_relationship_root/ui_popup_relationship";
            // At most 20 rounds: each taps the first active result screen found, in the order
            // listed, until the reward popup appears.
            for (int i = 0; i < 20 && game.Host.Find(reward) == null; i++)
            {
                var screen = new[] { "ui_game_result", "ui_mission_rank", "ui_quest_bonus", "ui_rank_up" }
                    .Select(n => game.Host.Find("UI Root/" + n)).FirstOrDefault(g => g != null && g.activeInHierarchy);
                if (screen != null)
                    UICamera.Click(screen);
                game.Run("wait 2");
            }
            // The popup's content is captured before it is tapped away, with up to 10 taps.
            string shown = game.Host.Show(reward);
            for (int i = 0; i < 10 && game.Host.Find(reward) != null; i++)
                game.Run("click " + reward, "wait 2");
            return shown;
        }

        [Fact]
        public void AFloorsRunClearsItPaysItsRewardRanksTheWeekAndOffersTheNextFloor()
        {
            // FullTeam fills the fourth slot, so the start button is enabled.
            using (var game = AtTower("tower8", (server, me) => FullTeam(server, me)))
            {
                var account = Me(game);
                long gold = (long)account.User["game_money"];
                game.Run("click " + Floor + "0", "wait 2", "click " + Team + "btn_start", "wait 8");
                // A GameManager instance shows the battle scene is loaded.
                Assert.NotNull(GameManager.Instance);
                PlayToResult(game);

                var clear = account.List("tower_dungeon_tbl").Single();
                Assert.Equal(Floor1, (int)clear["stage_id"]);
                Assert.Equal(TowerWeek(), (int)clear["tower_id"]);
                // The clear gives 50 tower points; the gold rises by 1050, the 1000 shown in the
                // reward popup and 50 more.
                Assert.Equal(50, (int)account.User["tower_point"]);
                Assert.Equal(gold + 1000 + 50, (long)account.User["game_money"]);
                Assert.Equal(1, (int)account.List("tower_ranking_tbl").Single()["high_stage_no"]);
                // The run entry is cleared once the floor ends.
                Assert.Null(account.Data["tower_game"]);
                Assert.Equal(1, Singleton<DataManager>.Instance.MyOutCellLineRank.rank);

                // TapThroughResult returns the reward popup's content, which shows the 1000 paid.
                Assert.Contains("count \"1000\"", TapThroughResult(game));
                game.Run("wait 3");
                // After the reward a popup offers floor 2; cancel goes back to the list, where
                // floor 1 shows cleared, floor 2 new, and the 50 points appear.
                Assert.Contains("label_blue \"2f\"", game.Host.Show("UI Root/ui_popup_next_outcell_root"));
                game.Run("click UI Root/ui_popup_next_outcell_root/ui_popup_next_outcell/btn_cancel", "wait 8");
                game.WaitFor(Floor + "0");
                Assert.Contains("quest_icon_clear", game.Host.Show(Floor + "0"));
                Assert.Contains("quest_icon_new", game.Host.Show(Floor + "1"));
                Assert.Contains("ui_get_point \"50\"", game.Host.Show(List));
            }
        }

        [Fact]
        public void PagesMoveRoundTheSevenTeamsAndResetEmptiesAnyTeamButTheFirst()
        {
            using (var game = AtTower("tower3"))
            {
                game.Run("click " + Floor + "0", "wait 2");
                var data = Singleton<DataManager>.Instance;
                var reset = game.Host.Find(Team + "btn_reset").GetComponent<BoxCollider2D>();
                // Seven teams, indexed 0 to 6, wrap round: left from 0 gives 6, and two rights
                // from 6 give 0, then 1.
                Assert.Equal(0, data.currentOutCellTeam);
                // Reset is disabled on the first team and enabled on the others.
                Assert.False(reset.enabled);
                game.Run("click " + Team + "ui_team/btns/btn_left", "wait 1");
                Assert.Equal(6, data.currentOutCellTeam);
                game.Run("click " + Team + "ui_team/btns/btn_right", "wait 1", "click " + Team + "ui_team/btns/btn_right", "wait 1");
                Assert.Equal(1, data.currentOutCellTeam);
                // The page dots are made again on each page change.
                string dots = game.Host.Show(Team + "ui_page_list");
                Assert.Contains("page_02_on", dots);
                // Seven dots, with page_02_on marking the second page, team index 1.
                Assert.Equal(7, dots.Split("\n  page_").Length - 1);
                Assert.True(reset.enabled);

                // Team 2 gets a unit through the picker, then reset empties it; leaving saves it and the team in use.
                game.Run("click " + TeamItem + "1/ui_unit_group/ui_unit_slot_00", "wait 2", "click " + Picker + "0", "wait 2");
                Assert.NotNull(data.GetOutCellTeamIndex(1).GetUserCharacter(0));
                game.Run("click " + Team + "btn_reset", "wait 1");
                Assert.Null(data.GetOutCellTeamIndex(1).GetUserCharacter(0));
                game.Run("click UI Root/ui_global_navigation/ui_gnb_title/ui_title_sub/btn_back", "wait 2");
                Assert.NotNull(game.Host.Find(List));
                var decks = Me(game).List("tower_deck_tbl");
                // After leaving, team 1 is saved empty (no leader) and marked in use, while team 0
                // keeps its leader but is no longer in use.
                Assert.Equal(0L, (long)decks[1]["leader"]);
                Assert.True((bool)decks[1]["is_use"]);
                Assert.False((bool)decks[0]["is_use"]);
                Assert.NotEqual(0L, (long)decks[0]["leader"]);
            }
        }

        [Fact]
        public void APickedCharacterAlreadyInTheTeamIsRefused()
        {
            // A second 1001 unit, the same character as the team's slot 0.
            using (var game = AtTower("tower4", (server, me) => server.AddUnit(me, 1001)))
            {
                game.Run("click " + Floor + "0", "wait 2", "click " + TeamItem + "0/ui_unit_group/ui_unit_slot_03", "wait 2");
                var team = Singleton<DataManager>.Instance.GetOutCellTeamIndex(0);
                // The picker's 1001 unit that is not the one already in slot 0.
                var twin = Enumerable.Range(0, 4).Select(i => game.Host.Find(Picker + i).GetComponent<UIUnitSlot>())
                    .Single(s => s.userCharacter.char_id == 1001 && s.userCharacter != team.GetUserCharacter(0));
                UICamera.Click(twin.gameObject);
                game.Run("wait 1");
                Assert.Contains("같은 유닛", game.Host.Show("UI Root/ui_popup_common_ok_root"));
                // The fourth slot stays empty after the refusal.
                Assert.Null(team.GetUserCharacter(3));
            }
        }

        [Fact]
        public void ThePointDrawSpendsTheLevelsPointsAndShowsTheUnit()
        {
            // 120 points: level 1 reached, with 20 over.
            using (var game = AtTower("tower5", (server, me) => me.User["tower_point"] = 120))
            {
                Assert.Contains("ui_lv \"Lv.1\"", game.Host.Show(List));
                game.Run("click " + List + "/btn_detail", "wait 1");
                string detail = game.Host.Show("UI Root/ui_popup_tower_point_reward_root");
                // Level 1's bound is 100 points; btn_right pages on to level 2's rewards.
                Assert.Contains("ui_point \"100pt\"", detail);
                Assert.Contains("item_2", detail);
                game.Run("click UI Root/ui_popup_tower_point_reward_root/ui_popup_tower_point_reward/btn_right", "wait 1");
                Assert.Contains("ui_lv \"Lv.2\"", game.Host.Show("UI Root/ui_popup_tower_point_reward_root"));
                game.Run("key escape", "wait 1");
                Assert.Null(game.Host.Find("UI Root/ui_popup_tower_point_reward_root"));

                int units = Me(game).List("unit_tbl").Count;
                game.Run("click " + List + "/btn_outcell_gacha", "wait 1", "click " + Confirm + "btn_ok", "wait 3");
                var account = Me(game);
                // The draw spends the level's 100 points: 120 - 100 = 20, and the client's user
                // info agrees with the store.
                Assert.Equal(20, (int)account.User["tower_point"]);
                Assert.Equal(units + 1, account.List("unit_tbl").Count);
                // The new unit is the last in unit_tbl, of character 1001 here.
                Assert.Equal(1001, (int)account.List("unit_tbl").Last()["unit_table_index"]);
                Assert.NotNull(game.Host.Find("UI Root/ui_popup_gacha_root"));
                Assert.Equal(20, (int)Singleton<AppManager>.Instance.userInfo.tower_point);
            }
        }

        [Fact]
        public void RankingsOrderThisAndLastWeekAndTheFriendsRankingHoldsOnlyFriends()
        {
            // Set inside the setup, before the login, so the ranking checks can compare their
            // oids.
            Account rival = null, friend = null;
            using (var game = AtTower("tower6", (server, me) =>
            {
                rival = OtherPlayer(server, "rival");
                friend = OtherPlayer(server, "friend");
                // The rival clears floors 1 and 2, the friend clears floor 1 in 4 turns and 90
                // seconds, and the guest plays nothing, so its own rank reads ---.
                PlayFloor(server, rival, Floor1, 5, 100);
                PlayFloor(server, rival, Floor2, 5, 100);
                PlayFloor(server, friend, Floor1, 4, 90);
                BeFriends(server, me, friend);
            }))
            {
                game.Run("click " + RankingButton, "wait 3");
                string week = game.Host.Show(Ranking + "ui_list");
                // Seha 5f, Yuri 3f, rival 2f, friend 1f in 4 turns, Mirae 1f in 6 turns.
                var names = new[] { "Seha", "Yuri", "rival", "friend", "Mirae" }.Select(n => week.IndexOf("\"" + n + "\"")).ToArray();
                Assert.DoesNotContain(-1, names);
                Assert.Equal(names.OrderBy(i => i), names);
                Assert.Contains("ui_myranking \"---\"", game.Host.Show(Ranking + "ui_top/ui_my_rank"));

                game.Run("click " + Ranking + "ui_top/ui_buttons/btn_rank_type/last", "wait 2");
                string last = game.Host.Show(Ranking + "ui_list");
                // Last week's list has those two in the other order and no rival, whose clears are
                // this week's.
                Assert.True(last.IndexOf("\"Yuri\"") < last.IndexOf("\"Seha\""));
                Assert.DoesNotContain("\"rival\"", last);

                game.Run("click " + Ranking + "ui_top/ui_buttons/btn_rank_type/now", "wait 2");
                game.Run("click " + Ranking + "ui_top/ui_buttons/btn_reward", "wait 1");
                string reward = game.Host.Show("UI Root/ui_popup_tower_rank_reward_root");
                Assert.Contains("rank_0 \"▶ 4~10위\"", reward);
                Assert.Contains("count \"x100\"", reward);
                game.Run("key escape", "wait 1");

                // The friends button is hidden in this version; its handler is reached as a wired button would call it.
                game.Run("send UI Root/ui_tower_rankinglist OnClickButtonLine", "wait 2");
                var lines = Singleton<DataManager>.Instance.OutCellRankingLineList;
                // Only the friend is listed, at rank 1, though the rival cleared more floors.
                Assert.Equal(new[] { friend.Oid }, lines.Select(l => (long)l.user_id));
                Assert.Equal(1, lines[0].rank);
                Assert.Contains("nickname \"friend\"", game.Host.Show(Ranking + "ui_list"));
                Assert.DoesNotContain("\"rival\"", game.Host.Show(Ranking + "ui_list"));
            }
        }

        [Fact]
        public void AFloorShortOfStaminaOffersTheRechargeWhichBuysAFullBar()
        {
            using (var game = AtTower("tower7", (server, me) =>
            {
                // 3 stamina, short of the 5 a floor start takes in the picker test.
                me.User["last_energy"] = 3;
                me.User["last_energy_check_time"] = DateTime.Now.AddSeconds(300);
            }))
            {
                int cash = (int)Me(game).User["cash"];
                game.Run("click " + Floor + "0", "wait 1");
                // The tap opens the shortage popup instead of the team screen.
                Assert.Null(game.Host.Find("UI Root/ui_outcell_team"));
                game.Run("click UI Root/ui_popup_stamina_lack_root/ui_popup_stamina_lack/btn_ok", "wait 2");
                var account = Me(game);
                // OK buys a full bar of 20 for 10 crystals; the client's user info shows the same
                // 20.
                Assert.Equal(20, (int)account.User["last_energy"]);
                Assert.Equal(cash - 10, (int)account.User["cash"]);
                Assert.Contains("AP를 회복했습니다.", game.Host.Show("UI Root/ui_popup_simplemessage_root"));
                Assert.Equal(20, (int)Singleton<AppManager>.Instance.userInfo.last_energy);
            }
        }

        [Fact]
        public void AFloorShortOfStaminaWithTooFewCrystalsOffersTheCrystalShopInstead()
        {
            using (var game = AtTower("tower9", (server, me) =>
            {
                me.User["last_energy"] = 3;
                me.User["last_energy_check_time"] = DateTime.Now.AddSeconds(300);
                // 9 crystals, one short of the 10 the recharge costs.
                me.User["cash"] = 9;
            }))
            {
                game.Run("click " + Floor + "0", "wait 1", "click UI Root/ui_popup_stamina_lack_root/ui_popup_stamina_lack/btn_ok", "wait 1");
                Assert.Contains("크리스탈이 부족합니다.", game.Host.Show("UI Root/ui_popup_common_OkCancel_root"));
                // OK on the shortage popup opens the crystal shop layer; stamina and crystals are
                // untouched.
                game.Run("click " + Confirm + "btn_ok", "wait 3");
                Assert.Equal(GNBLayerMode.Shop_CrystalBuy, UIGlobalNavigation.Instance.currentLayer.gnbLayerMode);
                Assert.Equal(3, (int)Me(game).User["last_energy"]);
                Assert.Equal(9, (int)Me(game).User["cash"]);
            }
        }
    }
}
