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
    /// <summary>Story quests (job 7) and the battle: act, chapter, stage, helper, team, LoadingUI, Game, GameResult.</summary>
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

        /// <summary>Main screen -> quest -> single -> standard -> the first act's first chapter.</summary>
        private static readonly string[] ToChapter =
        {
            "click UI Root/ui_gnb_main/ui_group/ui_menu/btn_quest", "wait 2",
            "click UI Root/ui_game_play_mode/ui_mode/btn_single", "wait 1",
            "click UI Root/ui_game_play_mode/ui_type/btn_standard", "wait 2",
            "click " + Act + "ui_chapter/ui_scroll/ui_grid/item_00", "wait 2",
        };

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

        /// <summary>Shoots (pull back and release) until the condition holds, at most this many shots.</summary>
        private static void ShootUntil(Game game, Func<bool> done, int shots = 30)
        {
            for (int i = 0; i < shots && !done(); i++)
                game.Run(Shot, "wait 6");
            Assert.True(done(), "still not done after " + shots + " shots\n" + game.Host.Show(""));
        }

        private static bool Shows(Game game, string path)
        {
            var go = game.Host.Find(path);
            return go != null && go.activeInHierarchy;
        }

        private static bool Cleared(Account account, int stageId)
        {
            return account.List("clearstage_tbl").Any(c => (int)c["stage_id"] == stageId);
        }

        [Fact]
        public void AStoryStageIsPlayedFromTheMainScreenToItsResultAndBack()
        {
            long extra = 0;
            using (var game = AtMain("hero", (server, me) => extra = (long)server.AddUnit(me, 1002)["unit_oid"]))
            {
                var me = Me(game);
                game.Run(ToChapter);
                Assert.Contains("ui_act_name \"시작의 숲\"", game.Host.Show(Act + "ui_act"));
                // The second stage stays locked (not listed) until the first is cleared.
                Assert.Contains("ui_stage_name \"숲의 입구\"", game.Host.Show(Stages + "item_01"));
                Assert.Null(game.Host.Find(Stages + "item_00"));
                game.Run("click " + Stages + "item_01", "wait 2");
                Assert.Contains("ui_nickname \"helper\"", game.Host.Show(Helper));
                game.Run("click " + Helper, "wait 2");

                // The team's second slot through the unit picker; the start saves the team (MAKE_TEAM).
                game.Run("click " + Team + "ui_team/ui_scroll/ui_contents/item_00/ui_unit_group/ui_unit_slot_01", "wait 2");
                game.Run("click " + UnitTests.SlotOf(game, UnitTests.List, extra), "wait 2");
                game.Run("click " + Team + "btn_start", "wait 8");
                Assert.Equal(extra, (long)me.List("deck_tbl").Single(d => (bool)d["is_use"])["unit1"]);
                Assert.NotNull(GameManager.Instance);
                Assert.True(File.Exists(Path.Combine(game.DataDir, GameSave.SaveFileName)));
                Assert.Equal(15, (int)me.User["last_energy"]);

                // The battle: shots until the result scene; its screens are tapped through.
                ShootUntil(game, () => UnityEngine.Object.FindObjectOfType(typeof(MVPUIManager)) != null);
                game.Run("wait 3", "click UI Root/ui_game_result", "wait 1", "click UI Root/ui_game_result", "wait 3");
                var missionRank = game.Host.Show("UI Root/ui_mission_rank");
                Assert.Contains("total_coin \"50\"", missionRank);
                Assert.Contains("rank_01 (rank_s)", missionRank);
                game.Run("click UI Root/ui_mission_rank", "wait 1", "click UI Root/ui_mission_rank", "wait 3");
                Assert.Contains("ui_unit_slot(Clone)", game.Host.Show("UI Root/ui_quest_bonus/window/quest_rewards/general"));
                game.Run("click UI Root/ui_quest_bonus", "wait 1", "click UI Root/ui_quest_bonus", "wait 3");
                Assert.Contains("friend_name \"helper\"", game.Host.Show("UI Root/ui_friend"));
                game.Run("click UI Root/ui_friend/window/btn_red", "wait 4");
                Assert.Contains("다음 스테이지로", game.Host.Show(OkCancel));
                game.Run("click " + OkCancel + "btn_cancel", "wait 4");
                game.WaitFor("UI Root/ui_gnb_main");

                // The server's record: the clear and its rank, gold and experience, the loot cards, the first-clear
                // reward and the helper's friend points; the game is over and the save is gone.
                Assert.Equal("S", (string)me.List("clearstage_tbl").Single(c => (int)c["stage_id"] == FirstStage)["cleargrade"]);
                Assert.Equal(10050L, (long)me.User["game_money"]);
                Assert.Equal(50L, (long)me.User["total_exp"]);
                Assert.Equal(5, (int)me.User["friendship_point"]);
                var chars = me.List("unit_tbl").Select(u => (int)u["unit_table_index"]).ToList();
                Assert.Equal(5, chars.Count(c => c == 9001));
                Assert.Equal(1, chars.Count(c => c == 9002));
                Assert.Equal(3, chars.Count(c => c == 1002));
                Assert.All(me.List("unit_tbl").Where(u => (long)u["unit_oid"] == extra), u => Assert.True((int)u["unit_total_exp"] >= 100));
                Assert.Null(me.Data["quest_game"]);
                Assert.False(File.Exists(Path.Combine(game.DataDir, GameSave.SaveFileName)));
                Assert.Contains("ui_gold \"10,050\"", game.Host.Show("UI Root/ui_global_navigation/ui_gnb_top"));
            }
        }
    }
}
