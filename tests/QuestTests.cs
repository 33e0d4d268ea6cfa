using System;
using System.Collections;
using System.IO;
using System.Linq;
using GameServer;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Story quests and the battle: act, chapter, stage, helper, team, LoadingUI, Game, GameResult.</summary>
    public class QuestTests
    {
        private const string Act = "UI Root/ui_quest_act/";
        private const string Stages = "UI Root/ui_quest_stage/ui_stage/ui_scroll/ui_grid/";
        private const string Helper = "UI Root/ui_quest_helper/ui_list/ui_scroll/ui_grid/ui_helper_unit(Clone)";
        private const string Team = "UI Root/ui_quest_team/";
        private const string OkCancel = "UI Root/ui_popup_common_OkCancel_root/ui_popup_common_OkCancel/";
        private const string Revive = "UI Root/ui_popup_game_revive_root/ui_popup_game_revive/";
        private const string Shot = "drag 300 700 320 450";
        private const int FirstStage = 1110101;
        private const int SecondStage = 1110102;

        /// <summary>Main screen -> quest -> single -> standard: the act carousel.</summary>
        private static readonly string[] ToActs =
        {
            "click UI Root/ui_gnb_main/ui_group/ui_menu/btn_quest", "wait 2",
            "click UI Root/ui_game_play_mode/ui_mode/btn_single", "wait 1",
            "click UI Root/ui_game_play_mode/ui_type/btn_standard", "wait 2",
        };

        /// <summary>ToActs, then the first act's first chapter: its stage list.</summary>
        private static readonly string[] ToChapter = ToActs.Concat(new[] { "click " + Act + "ui_chapter/ui_scroll/ui_grid/item_00", "wait 2" }).ToArray();

        /// <summary>
        /// A new guest on the main screen with another player on the server (the helper list lists other accounts);
        /// with a setup, the account is changed in the server's store and the player logs in again.
        /// </summary>
        private static Game AtMain(string nickname, Action<Server, Account> setup = null)
        {
            var game = Game.AtMain(nickname);
            var server = game.Host.Server;
            server.Call(new JObject { ["CMD"] = "ACCOUNT_CREATE", ["nickname"] = "helper", ["device_id"] = "helper" });
            if (setup != null)
            {
                string dir = game.DataDir;
                setup(server, server.Store.Accounts.Single(a => (string)a.User["nickname"] == nickname));
                server.Store.Save();
                game.Dispose();
                game = new Game(dir);
                game.Run("wait 5", "click UI Root/ui_intro/ui_background");
                game.WaitFor("UI Root/ui_gnb_main");
            }
            game.Run("wait 2");
            foreach (var ok in new[] { "UI Root/ui_popup_notice_root/ui_popup_notice/btn_ok", "UI Root/ui_popup_attendance_root/ui_popup_attendance/btn_ok" })
            {
                if (game.Host.Find(ok) != null)
                    game.Run("click " + ok, "wait 1");
            }
            return game;
        }

        private static Account Me(Game game)
        {
            return game.Host.Server.Store.Find(Singleton<AppManager>.Instance.userInfo.user_oid);
        }

        /// <summary>From the stage list: the stage, the first helper, the team screen's start; the battle is on.</summary>
        private static void StartStage(Game game, string stageItem)
        {
            game.Run("click " + Stages + stageItem, "wait 2", "click " + Helper, "wait 2", "click " + Team + "btn_start", "wait 8");
            Assert.NotNull(GameManager.Instance);
        }

        /// <summary>
        /// Shoots (pull back and release) until the condition holds, at most this many shots; with skills, a tap while
        /// the unit flies fires its active skill.
        /// </summary>
        private static void ShootUntil(Game game, Func<bool> done, int shots = 30, bool skills = false)
        {
            for (int i = 0; i < shots && !done(); i++)
            {
                if (skills)
                    game.Run(Shot, "wait 0.3", "drag 500 900 500 900", "wait 6");
                else
                    game.Run(Shot, "wait 6");
            }
            Assert.True(done(), "still not done after " + shots + " shots\n" + game.Host.Show(""));
        }

        private static bool Shows(Game game, string path)
        {
            var go = game.Host.Find(path);
            return go != null && go.activeInHierarchy;
        }

        /// <summary>The player's log has no exception in it.</summary>
        internal static void NoExceptions(string dataDir)
        {
            string log = File.ReadAllText(Path.Combine(dataDir, "player.log"));
            int at = log.IndexOf("[Exception]", StringComparison.Ordinal);
            Assert.True(at < 0, at < 0 ? "" : log.Substring(at, Math.Min(1500, log.Length - at)));
        }

        private static bool Cleared(Account account, int stageId)
        {
            return account.List("clearstage_tbl").Any(c => (int)c["stage_id"] == stageId);
        }

        [Fact]
        public void AStoryStageIsPlayedFromTheMainScreenToItsResultAndBack()
        {
            long extra = 0;
            using (var game = AtMain("hero", (server, me) =>
            {
                extra = (long)server.AddUnit(me, 1002)["unit_oid"];
                me.User["total_exp"] = 60;
            }))
            {
                var me = Me(game);
                game.Run(ToActs);
                Assert.Contains("ui_act_name \"시작의 숲\"", game.Host.Show(Act + "ui_act"));
                Assert.Contains("ui_name \"슬라임 소동\"", game.Host.Show(Act + "ui_chapter"));
                game.Run("click " + Act + "ui_chapter/ui_scroll/ui_grid/item_00", "wait 2");
                // The second stage stays locked (not listed) until the first is cleared.
                Assert.Contains("ui_stage_name \"숲의 입구\"", game.Host.Show(Stages + "item_01"));
                Assert.Null(game.Host.Find(Stages + "item_00"));
                game.Run("click " + Stages + "item_01", "wait 2");
                Assert.Contains("ui_nickname \"helper\"", game.Host.Show(Helper));
                game.Run("click " + Helper, "wait 2");

                // The team's second slot through the unit picker; the start saves the team (MAKE_TEAM).
                game.Run("click " + Team + "ui_team/ui_scroll/ui_contents/item_00/ui_unit_group/ui_unit_slot_01", "wait 2");
                game.Run("click " + UnitTests.SlotOf(game, UnitTests.List, extra), "wait 1",
                    "click UI Root/ui_popup_unit_compare_root/ui_popup_unit_compare/btn_ok", "wait 2");
                game.Run("click " + Team + "btn_start", "wait 8");
                Assert.Equal(extra, (long)me.List("deck_tbl").Single(d => (bool)d["is_use"])["unit1"]);
                Assert.NotNull(GameManager.Instance);
                Assert.True(File.Exists(Path.Combine(game.DataDir, GameSave.SaveFileName)));
                Assert.Equal(15, (int)me.User["last_energy"]);

                // The battle: shots, each with its unit's active skill (each character's is another kind), until the
                // result scene; its screens are tapped through.
                ShootUntil(game, () => UnityEngine.Object.FindObjectOfType(typeof(MVPUIManager)) != null, 30, true);
                game.Run("wait 3", "click UI Root/ui_game_result", "wait 1", "click UI Root/ui_game_result", "wait 3");
                var missionRank = game.Host.Show("UI Root/ui_mission_rank");
                Assert.Contains("total_coin \"50\"", missionRank);
                Assert.Contains("total_exp \"50\"", missionRank);
                Assert.Contains("rank_01 (rank_s)", missionRank);
                game.Run("click UI Root/ui_mission_rank", "wait 1", "click UI Root/ui_mission_rank", "wait 3");
                Assert.Contains("ui_unit_slot(Clone)", game.Host.Show("UI Root/ui_quest_bonus/window/quest_rewards/general"));
                game.Run("click UI Root/ui_quest_bonus", "wait 1", "click UI Root/ui_quest_bonus", "wait 3");
                // 60 + 50 experience reaches rank 2 (ExportUserRank: 100): the rank-up screen, one more AP.
                var rankUp = game.Host.Show("UI Root/ui_rank_up/window/contents");
                Assert.Contains("label_num \"2 [FD4F2A](+1)[-]\"", rankUp);
                Assert.Contains("label_num \"21 [FD4F2A](+1)[-]\"", rankUp);
                game.Run("click UI Root/ui_rank_up", "wait 1", "click UI Root/ui_rank_up", "wait 3");
                Assert.Contains("friend_name \"helper\"", game.Host.Show("UI Root/ui_friend"));
                game.Run("click UI Root/ui_friend/window/btn_red", "wait 4");
                Assert.Contains("다음 스테이지로", game.Host.Show(OkCancel + "popupText"));
                game.Run("click " + OkCancel + "btn_cancel", "wait 4");
                game.WaitFor("UI Root/ui_gnb_main");

                // The server's record: the clear and its rank, gold and experience, the loot cards, the first-clear
                // reward and the helper's friend points; the game is over and the save is gone.
                Assert.Equal("S", (string)me.List("clearstage_tbl").Single(c => (int)c["stage_id"] == FirstStage)["cleargrade"]);
                Assert.Equal(10050L, (long)me.User["game_money"]);
                Assert.Equal(110L, (long)me.User["total_exp"]);
                Assert.Equal(2, (int)me.User["user_level"]);
                Assert.Equal(5, (int)me.User["friendship_point"]);
                var chars = me.List("unit_tbl").Select(u => (int)u["unit_table_index"]).ToList();
                Assert.Equal(5, chars.Count(c => c == 9001));
                Assert.Equal(1, chars.Count(c => c == 9002));
                Assert.Equal(3, chars.Count(c => c == 1002));
                Assert.InRange((int)me.List("unit_tbl").Single(u => (long)u["unit_oid"] == extra)["unit_total_exp"], 100, 200);
                Assert.Null(me.Data["quest_game"]);
                Assert.False(File.Exists(Path.Combine(game.DataDir, GameSave.SaveFileName)));
                Assert.Contains("ui_gold \"10,050\"", game.Host.Show("UI Root/ui_global_navigation/ui_gnb_top"));
                NoExceptions(game.DataDir);
            }
        }

        [Fact]
        public void TooLittleStaminaOffersARechargeBoughtWithCrystals()
        {
            using (var game = AtMain("tired", (server, me) =>
            {
                me.User["last_energy"] = 2;
                me.User["last_energy_check_time"] = DateTime.Now.AddHours(1);
            }))
            {
                var me = Me(game);
                game.Run(ToChapter);
                game.Run("click " + Stages + "item_01", "wait 2");
                Assert.Null(game.Host.Find(Helper));
                game.Run("click UI Root/ui_popup_stamina_lack_root/ui_popup_stamina_lack/btn_ok", "wait 2");
                Assert.Contains("AP를 회복했습니다.", game.Host.Show("UI Root/ui_popup_simplemessage_root"));
                Assert.Equal(20, (int)me.User["last_energy"]);
                Assert.Equal(90, (int)me.User["cash"]);
                game.Run("click UI Root/ui_popup_simplemessage_root/ui_popup_simplemessage/btn_ok", "wait 1",
                    "click " + Stages + "item_01", "wait 2");
                Assert.Contains("ui_nickname \"helper\"", game.Host.Show(Helper));
            }
        }

        [Fact]
        public void PauseAndSurrenderEndTheStageWithNoClear()
        {
            using (var game = AtMain("quitter"))
            {
                var me = Me(game);
                game.Run(ToChapter);
                StartStage(game, "item_01");
                game.Run(Shot, "wait 6", "key escape", "wait 1");
                // The pause popup shows the stage's goals: S under its S-rank turns, A under +4, B under +8.
                string pause = game.Host.Show("UI Root/ui_popup_pause_root");
                Assert.Contains("objectS\n      Label \"10턴\"", pause);
                Assert.Contains("objectA\n      Label \"14턴\"", pause);
                Assert.Contains("objectB\n      Label \"18턴\"", pause);
                // The pause popup's exit asks again; its yes surrenders (SET_FAILED_STAGE) and goes back to the main screen.
                game.Run("click UI Root/ui_popup_pause_root/ui_popup_pause/btn_cancel", "wait 1",
                    "click UI Root/ui_popup_exit_game_confirm_root/ui_popup_exit_game_confirm/btn_pop_yellow", "wait 5");
                game.WaitFor("UI Root/ui_gnb_main");
                Assert.False(Cleared(me, FirstStage));
                Assert.Null(me.Data["quest_game"]);
                Assert.Equal(15, (int)me.User["last_energy"]);
                Assert.Equal(10000L, (long)me.User["game_money"]);
                Assert.Equal(3, me.List("unit_tbl").Count);
                NoExceptions(game.DataDir);
            }
        }

        [Fact]
        public void ALossOffersARevivePaidInCrystalsAndGivingUpFailsTheStage()
        {
            using (var game = AtMain("fallen", (server, me) => me.List("clearstage_tbl").Add(new JObject { ["stage_id"] = FirstStage, ["cleargrade"] = "S" })))
            {
                var me = Me(game);
                game.Run(ToChapter);
                Assert.Contains("ui_stage_name \"숲의 주인\"", game.Host.Show(Stages + "item_00"));
                StartStage(game, "item_00");
                // The second stage's boss hits hard: the team falls and the revive popup asks.
                ShootUntil(game, () => Shows(game, Revive + "btn_pop_yellow"), 12);
                Assert.Equal(0, Unit.UserHP);
                game.Run("click " + Revive + "btn_pop_yellow", "wait 3");
                Assert.Equal(95, (int)me.User["cash"]);
                Assert.Equal(Unit.UserMaxHP, Unit.UserHP);
                Assert.NotNull(me.Data["quest_game"]);

                ShootUntil(game, () => Shows(game, Revive + "btn_pop_red"), 12);
                // The boss's pattern (wait, ultimate, wait, its second active skill) has run its ultimate.
                Assert.True(EntityManager.MobUnitList.Any(m => m.Mob.IsBoss && m.feedbackData.UltimateCount > 0));
                game.Run("click " + Revive + "btn_pop_red", "wait 5");
                game.WaitFor("UI Root/ui_gnb_main");
                Assert.False(Cleared(me, SecondStage));
                Assert.Null(me.Data["quest_game"]);
                Assert.Equal(95, (int)me.User["cash"]);
                NoExceptions(game.DataDir);
            }
        }

        /// <summary>The damage of a unit's slingshot hit on this mob, through the game's rule (GameUtil).</summary>
        private static int SlingShotDamage(Unit attacker, Unit defender, bool backAttack)
        {
            int damage = 0;
            IEnumerator run = GameUtil.CalculateSlingShotAttackDamage(attacker, defender, backAttack, (total, luck) => damage = total);
            while (run.MoveNext())
            {
            }
            return damage;
        }

        [Fact]
        public void SlingShotDamageWeighsTheElementsTheBackAndTheCorners()
        {
            using (var game = AtMain("gunner"))
            {
                game.Run(ToChapter);
                StartStage(game, "item_01");
                var user = EntityManager.UserUnitList[0];
                var mob = EntityManager.MobUnitList[0];
                user.Element = CharacterElement.FIRE;
                mob.Element = CharacterElement.FIRE;
                int even = SlingShotDamage(user, mob, false);
                Assert.True(even > 10);
                // Fire beats tree (+50 %), loses to water (-50 %); light and dark beat each other.
                mob.Element = CharacterElement.TREE;
                Assert.InRange(SlingShotDamage(user, mob, false), even * 3 / 2 - 1, even * 3 / 2 + 1);
                mob.Element = CharacterElement.WATER;
                Assert.InRange(SlingShotDamage(user, mob, false), even / 2 - 1, even / 2 + 1);
                user.Element = CharacterElement.LIGHT;
                mob.Element = CharacterElement.DARK;
                Assert.InRange(SlingShotDamage(user, mob, false), even * 3 / 2 - 1, even * 3 / 2 + 1);
                user.Element = CharacterElement.FIRE;
                mob.Element = CharacterElement.FIRE;
                // A hit on the back adds the unit's back-attack bonus (50 %); each corner hit halves the damage.
                Assert.InRange(SlingShotDamage(user, mob, true), even * 3 / 2 - 1, even * 3 / 2 + 1);
                mob.beShotCountCorner = 1;
                Assert.InRange(SlingShotDamage(user, mob, false), even / 2 - 1, even / 2 + 1);
                mob.beShotCountCorner = 2;
                Assert.InRange(SlingShotDamage(user, mob, false), even / 4 - 1, even / 4 + 1);
                mob.beShotCountCorner = 20;
                Assert.Equal(1, SlingShotDamage(user, mob, false));
            }
        }

        [Fact]
        public void AMobPatternMergesItsWaitsKeepsAnOpeningActionAndLoops()
        {
            using (var game = AtMain("watcher"))
            {
                game.Run(ToChapter);
                StartStage(game, "item_01");
                var mob = EntityManager.MobUnitList[0].Mob;
                // Digits are turns to wait (the first one is left out), letters actions: A-D active skills, S the slingshot.
                mob.SetPattern("112S");
                Assert.Equal(new[] { 3, 1083 }, mob.CurrentPaturnList);
                Assert.Equal(MobPattern.StandBy, mob.CurrentMobPattern);
                Assert.False(mob.enableAttack);
                mob.UpdateTurn();
                mob.UpdateTurn();
                Assert.Equal(new[] { 1, 1083 }, mob.CurrentPaturnList);
                mob.UpdateTurn();
                // The last wait is done: the slingshot is up, and the pattern is appended again behind it.
                Assert.Equal(new[] { 1083, 3, 1083 }, mob.CurrentPaturnList);
                Assert.Equal(MobPattern.SlingShot, mob.CurrentMobPattern);
                Assert.True(mob.enableAttack);

                // An opening action runs once in front of the loop.
                mob.SetPattern("A12B");
                Assert.Equal(new[] { 1065, 3, 1066 }, mob.CurrentPaturnList);
                Assert.Equal(MobPattern.Active_01, mob.CurrentMobPattern);
                mob.ResetTurn();
                Assert.Equal(new[] { 3, 1066 }, mob.CurrentPaturnList);
            }
        }

        [Fact]
        public void AnUltimateIsSwitchedOnByTappingTheUnitsStatusWithFullSPAndFiresOnATapDuringTheShot()
        {
            using (var game = AtMain("striker"))
            {
                game.Run(ToChapter);
                StartStage(game, "item_01");
                var gm = GameManager.Instance;
                var unit = gm.ActiveUnit;
                Assert.Same(EntityManager.UserUnitList[0], unit);
                const string Status = "GameManager/UI/ui_user_unit/status_0";
                game.Run("click " + Status, "wait 1");
                Assert.False(unit.IsUltimateSkillOn);
                unit.User.SP = 100;
                game.Run("click " + Status, "wait 1");
                Assert.True(unit.IsUltimateSkillOn);
                // Pull back and release, then a tap while the unit flies.
                game.Run(Shot, "wait 0.3", "drag 500 900 500 900", "wait 8");
                Assert.Equal(1, unit.feedbackData.UltimateCount);
                Assert.InRange(unit.User.SP, 0, 99);
                Assert.False(unit.IsUltimateSkillOn);
                NoExceptions(game.DataDir);
            }
        }
    }
}
