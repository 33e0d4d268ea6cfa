/*
 * Drives the game client through its quest screens with clicks and waits. It checks both what the
 * screens show and what the server's account store holds afterwards. Each test starts from
 * AtModeScreen and chains the step helpers IntoBattle, ToEpisodeStages and PlayStory; each helper
 * ends on a wait so the next screen has loaded before the next click or assert. EventDungeon reads
 * the dungeon schedule straight from the server, so the banner's dates and the turn order can be
 * compared with it. The resume tests run two Game instances one after the other on one data
 * folder: the first is left in a battle, the second starts from what it saved.
 */
using System;
using System.Linq;
using GameServer;
using Newtonsoft.Json.Linq;
using Xunit;
using static Tests.Game;

namespace Tests
{
    /// <summary>Special and event dungeons, character episodes and the resume of a saved run.
    /// The server's event dungeons take turns: the first Special chapter (21101) is open, the next (21102) is listed
    /// before its turn.</summary>
    public class EpisodeTests
    {
        /// <summary>
        /// Scene paths the tests click and read; Special and Stages end in a slash so that a grid
        /// item's name can be appended.
        /// </summary>
        private const string Mode = "UI Root/ui_game_play_mode/";
        private const string Special = "UI Root/ui_quest_special/ui_chapter/ui_scroll/ui_grid/";
        private const string Stage = "UI Root/ui_quest_stage/ui_stage/ui_scroll/ui_grid/item_00";
        private const string Helper = "UI Root/ui_quest_helper/ui_list/ui_scroll/ui_grid/ui_helper_unit(Clone)";
        private const string Start = "UI Root/ui_quest_team/btn_start";
        private const string TeamItem = "UI Root/ui_quest_episode/ui_list/ui_table/ui_episode_team_item(Clone)";
        private const string ChapterItem = TeamItem + "/tween/items/ui_chapter_list/ui_scroll/contents/ui_episode_chapter_item(Clone)";
        private const string Stages = "UI Root/ui_episode_list/ui_stage/ui_scroll/ui_grid/";
        private const string CutScene = "UI Root/ui_popup_cutscene_root/ui_popup_cutscene";
        private const string StageClear = "UI Root/ui_ingame_ani_stage_clear(Clone)_root/ui_ingame_ani_stage_clear(Clone)";
        private const string PointPopup = "UI Root/ui_popup_episode_point_root/ui_popup_episode_point";
        private const string RewardPopup = "UI Root/ui_popup_relationship_root/ui_popup_relationship";
        private const string Ok = "UI Root/ui_popup_common_ok_root/ui_popup_common_ok/btn_ok";
        private const string OkCancel = "UI Root/ui_popup_common_OkCancel_root/ui_popup_common_OkCancel";

        /// <summary>A new guest past the entry popups, another account to help it, on the mode screen.</summary>
        private static Game AtModeScreen(string nickname)
        {
            var game = Game.AtMain(nickname);
            // The helper account is made by a direct server call rather than through the client,
            // with the guest's nickname plus 2 and the guest's device id, before the quest screen
            // is opened.
            game.Host.Server.Call(new JObject { ["CMD"] = "ACCOUNT_CREATE", ["nickname"] = nickname + "2", ["device_id"] = nickname });
            game.PastEntryPopups();
            game.Run("click UI Root/ui_gnb_main/ui_group/ui_menu/btn_quest", "wait 2");
            return game;
        }

        /// <summary>From a stage list: the stage, the helper, the team's start; the battle's loading.</summary>
        private static void IntoBattle(Game game, string stage)
        {
            // The waits give each screen time to load before the next click; the last one covers
            // the battle's loading, and callers still use WaitFor before checking the battle.
            game.Run("click " + stage, "wait 2", "click " + Helper, "wait 2", "click " + Start, "wait 3");
        }

        private static JObject EventDungeon(Game game, int chapterId)
        {
            var info = Call(game.Host.Server, Me(game), "GET_EVENT_INFORMATION2");
            // The special and the standard event tables are searched together, so a chapter may be
            // in either; Single throws when the id is in neither or appears twice, failing the
            // test at once.
            return info["special_dungeon_tbl"].Concat(info["event_standard_dungeon_tbl"]).OfType<JObject>().Single(d => (int)d["chapter_id"] == chapterId);
        }

        // ---- special and event dungeons

        [Fact]
        public void TheOpenSpecialDungeonsBannerLeadsIntoItsBattleAndTheListShowsTheNextToo()
        {
            using (var game = AtModeScreen("스페셜"))
            {
                // The open dungeon's start and close dates from the server are the values the
                // banner must print.
                var open = EventDungeon(game, 21101);
                string banner = game.Host.Show(Mode + "ui_event_banner");
                // Both dates are formatted as month/day hour:minute and joined by a tilde, the
                // exact text the banner's time label must contain.
                Assert.Contains(string.Format("time \"{0:MM/dd HH:mm}~{1:MM/dd HH:mm}\"", (DateTime)open["start_date"], (DateTime)open["close_date"]), banner);
                Assert.True(game.Host.Find("UI Root/ui_global_navigation/ui_gnb_bottom/btn_main/notice_event").activeSelf);

                game.Run("click " + Mode + "ui_mode/btn_single", "wait 1", "click " + Mode + "ui_type/btn_special", "wait 2");
                Assert.Contains("ui_chapter_name \"황금 슬라임의 둥지\"", game.Host.Show(Special + "item_00"));
                // Only the start of the time-left label is matched, up to its 28-day count, so
                // hours and minutes that change while the test runs do not matter.
                Assert.Contains("ui_event_time \"종료까지 28d", game.Host.Show(Special + "item_00"));
                Assert.Contains("ui_chapter_name \"그림자 슬라임의 동굴\"", game.Host.Show(Special + "item_01"));

                // Back to the main screen and the quest screen again, so the banner is tried from
                // a fresh mode screen rather than from the special list.
                game.Run("click UI Root/ui_global_navigation/ui_gnb_bottom/btn_main", "wait 2", "click UI Root/ui_gnb_main/ui_group/ui_menu/btn_quest", "wait 2",
                    "click " + Mode + "ui_event_banner", "wait 2");
                // The banner opens the open dungeon's stage list directly, with the gold slime
                // stage first.
                Assert.Contains("ui_stage_name \"황금 슬라임\"", game.Host.Show(Stage));
                game.Run("click UI Root/ui_quest_stage/ui_stage_info_bottom(Clone)/btn_more", "wait 1");
                Assert.Contains("name \"킹 슬라임\"", game.Host.Show("UI Root/ui_popup_special_info_small_root/ui_popup_special_info_small/ui_list"));
                game.Run("click UI Root/ui_popup_special_info_small_root/ui_popup_special_info_small/btn_ok", "wait 1");
                IntoBattle(game, Stage);
                game.WaitFor("GameManager");
                // The server holds the running game as quest_game with stage 2110101, and energy
                // fell from 20 to 12: this stage costs 8, against the 20 that a refused start
                // keeps in the next test.
                Assert.Equal(2110101, (int)Me(game).Data["quest_game"]["stage_id"]);
                Assert.Equal(12, (int)Me(game).User["last_energy"]);
            }
        }

        [Fact]
        public void ADungeonBeforeItsTurnIsRefusedAtTheStartAndTheStandardEventWaitsItsTurn()
        {
            using (var game = AtModeScreen("차례"))
            {
                var next = EventDungeon(game, 21102);
                // The second Special chapter starts later than now, yet the list shows it as
                // item_01, which is the case under test.
                Assert.True((DateTime)next["start_date"] > DateTime.Now);
                // The client's own data holds exactly one standard event, chapter 11101, also not
                // yet started; Single fails the test if there are none or several.
                var standard = Singleton<DataManager>.Instance.GetStandardDungeonList().Single();
                Assert.Equal(11101, standard.chapter_id);
                Assert.True(standard.start_date > DateTime.Now);

                game.Run("click " + Mode + "ui_mode/btn_single", "wait 1", "click " + Mode + "ui_type/btn_special", "wait 2",
                    "click " + Special + "item_01", "wait 2");
                IntoBattle(game, Stage);
                // The refusal only appears once the stage, helper and team screens have been
                // passed, so the whole UI tree is searched for the notice.
                Assert.Contains("지금은 열려 있지 않은 던전입니다.", game.Host.Show("UI Root"));
                game.Run("click " + Ok, "wait 3");
                game.WaitFor("UI Root/ui_gnb_main");
                // Nothing was started on the server: there is no quest_game, and energy is still
                // at its full 20.
                Assert.Null(Me(game).Data["quest_game"]);
                Assert.Equal(20, (int)Me(game).User["last_energy"]);
            }
        }

        // ---- character episodes

        /// <summary>The episode list, Arin's team and chapter, the stages of the chapter.</summary>
        private static void ToEpisodeStages(Game game)
        {
            game.Run("click " + Mode + "ui_mode/btn_single", "wait 1", "click " + Mode + "ui_type/btn_senario", "wait 2",
                "click " + TeamItem, "wait 1", "click " + ChapterItem, "wait 2");
        }

        [Fact]
        public void AStoryStagePlaysItsNameAndCutSceneThenPaysTheEpisodePointsAndTheReward()
        {
            using (var game = AtModeScreen("에피"))
            {
                ToEpisodeStages(game);
                string stages = game.Host.Show("UI Root/ui_episode_list");
                Assert.Contains("ui_stage_name \"블랙쉽의 아침\"", stages);
                // Before any play the chapter stands at 0% and the battle stage is not listed; it
                // appears only after the story stage is cleared, as the next test shows.
                Assert.Contains("value \"0%\"", stages);
                Assert.DoesNotContain("숲의 시험", stages);

                // The short wait catches the stage-name animation before the cut-scene replaces
                // it.
                game.Run("click " + Stages + "item_01", "wait 0.5");
                Assert.Contains("stage_name \"블랙쉽의 아침\"", game.Host.Show("UI Root/ui_ingame_ani_stage_name(Clone)_root"));
                // Each click on the cut-scene background moves it to its next line, so the two
                // asserted lines come one click apart.
                game.Run("wait 2", "click " + CutScene + "/ui_bg/ui_bg", "wait 1");
                Assert.Contains("ui_text \"오늘도 블랙쉽의 하루가 시작된다.\"", game.Host.Show(CutScene));
                game.Run("click " + CutScene + "/ui_bg/ui_bg", "wait 1");
                Assert.Contains("ui_text \"숲에 슬라임이 늘었다는 소문이 있어. 가 보자!\"", game.Host.Show(CutScene));
                game.Run("click " + CutScene + "/ui_bg/ui_bg", "wait 0.5");

                // The clear animation plays to its end by itself, then the points of SUBSCENARIO_GAME_END.
                Assert.NotNull(game.Host.Find(StageClear));
                // Up to 2 more seconds for the point popup that follows the clear animation.
                game.WaitFor(PointPopup, 2);
                string points = game.Host.Show(PointPopup);
                // The popup shows +100 episode points and a reward of 5; after the 5-second wait
                // it is clicked, and the reward popup repeats the x5.
                Assert.Contains("add_point \"+100\"", points);
                Assert.Contains("ui_reward_value \"x5\"", points);
                game.Run("wait 5", "click " + PointPopup, "wait 1");
                Assert.Contains("count \"x5\"", game.Host.Show(RewardPopup));
                game.Run("click " + RewardPopup, "wait 2");
                game.WaitFor("UI Root/ui_gnb_main");

                var me = Me(game);
                // Cash is 105 after the reward of 5, and energy is 17, which is 20 less the story
                // stage's 3; the stage is stored as cleared with grade S and 100 clear points, and
                // the top bar already shows the new cash.
                Assert.Equal(105, (int)me.User["cash"]);
                Assert.Equal(17, (int)me.User["last_energy"]);
                Assert.Equal("S", (string)me.List("clearstage_tbl").Single(c => (int)c["stage_id"] == 3110101)["cleargrade"]);
                Assert.Equal(100f, (float)me.List("episode_dungeon_tbl").Single(e => (int)e["stage_id"] == 3110101)["clear_point"]);
                Assert.Contains("ui_cash \"105\"", game.Host.Show("UI Root/ui_global_navigation/ui_gnb_top"));
            }
        }

        [Fact]
        public void AReplayPaysNoMoreTheBattleStageOpensAfterTheStoryAndGoesThroughTheQuestFlow()
        {
            using (var game = AtModeScreen("다시"))
            {
                ToEpisodeStages(game);
                PlayStory(game);
                // PlayStory ends with the point popup up, so the point and reward popups are
                // dismissed here one after the other.
                game.Run("click " + PointPopup, "wait 1", "click " + RewardPopup, "wait 2");
                game.WaitFor("UI Root/ui_gnb_main");

                // Again: the stage is at 100, so no point popup and no reward.
                game.Run("click UI Root/ui_gnb_main/ui_group/ui_menu/btn_quest", "wait 2");
                ToEpisodeStages(game);
                // On the second visit the story stage shows 100%.
                Assert.Contains("value \"100%\"", game.Host.Show(Stages + "item_01"));
                PlayStory(game);
                game.WaitFor("UI Root/ui_gnb_main");
                // A replay of a stage already at 100 goes back to the main screen without a point
                // popup; cash stays at 105, and energy falls again by the stage's 3, from 17 to
                // 14.
                Assert.Null(game.Host.Find(PointPopup));
                Assert.Equal(105, (int)Me(game).User["cash"]);
                Assert.Equal(14, (int)Me(game).User["last_energy"]);

                // The battle stage, open now, through the helper and the team into its battle.
                game.Run("click UI Root/ui_gnb_main/ui_group/ui_menu/btn_quest", "wait 2");
                ToEpisodeStages(game);
                // The battle stage now heads the list as item_00, though it was absent before the
                // story was cleared.
                Assert.Contains("ui_stage_name \"숲의 시험\"", game.Host.Show(Stages + "item_00"));
                IntoBattle(game, Stages + "item_00");
                game.WaitFor("GameManager");
                var quest = (JObject)Me(game).Data["quest_game"];
                // The accepted start is the chapter's second stage, 3110102, next to the story
                // stage's 3110101.
                Assert.Equal(3110102, (int)quest["stage_id"]);

                // Shots until the result; after its screens the episode points of GAME_END: the stage's 50, no reward yet.
                for (int i = 0; i < 30 && UnityEngine.Object.FindObjectOfType(typeof(MVPUIManager)) == null; i++)
                    game.Run("drag 300 700 320 450", "wait 6");
                // Each result screen is clicked twice with waits between, then btn_red on the
                // friend screen; the long last wait lets the point popup open.
                game.Run("wait 3", "click UI Root/ui_game_result", "wait 1", "click UI Root/ui_game_result", "wait 3",
                    "click UI Root/ui_mission_rank", "wait 1", "click UI Root/ui_mission_rank", "wait 3",
                    "click UI Root/ui_quest_bonus", "wait 1", "click UI Root/ui_quest_bonus", "wait 3",
                    "click UI Root/ui_friend/window/btn_red", "wait 8");
                string points = game.Host.Show(PointPopup);
                Assert.Contains("stage_name \"숲의 시험\"", points);
                Assert.Contains("rank_value \"50\"", points);
                // The bar stands at 0.5: 50 points against the 100 that the story stage reached.
                Assert.Contains("ui_progress =0.5", points);
                game.Run("click " + PointPopup, "wait 4");
                game.WaitFor("UI Root/ui_gnb_main");
                Assert.Equal(50f, (float)Me(game).List("episode_dungeon_tbl").Single(e => (int)e["stage_id"] == 3110102)["clear_point"]);
                Assert.Equal(10050L, (long)Me(game).User["game_money"]);  // the clear's gold; the episode's 500 comes at 100
            }
        }

        /// <summary>The story stage from its row to the end of its cut-scene and the clear animation (then SUBSCENARIO_GAME_END).</summary>
        private static void PlayStory(Game game)
        {
            // The longer first wait covers the stage-name animation; the four clicks step the
            // cut-scene through its lines, and the final 5 seconds cover the clear animation.
            game.Run("click " + Stages + "item_01", "wait 3");
            for (int i = 0; i < 4; i++)
                game.Run("click " + CutScene + "/ui_bg/ui_bg", "wait 1");
            game.Run("wait 5");
        }

        [Fact]
        public void TooLittleStaminaOffersTheRechargeWhichFillsItForCrystals()
        {
            using (var game = AtModeScreen("충전"))
            {
                // 4 AP and the point now due: the story stage (3) leaves 2, too little for it.
                Me(game).User["last_energy"] = 4;
                ToEpisodeStages(game);
                PlayStory(game);
                game.Run("click " + PointPopup, "wait 1", "click " + RewardPopup, "wait 2");
                game.WaitFor("UI Root/ui_gnb_main");
                game.Run("click UI Root/ui_gnb_main/ui_group/ui_menu/btn_quest", "wait 2");
                ToEpisodeStages(game);
                // With too little energy, this click brings the stamina-lack popup instead of the
                // cut-scene.
                game.Run("click " + Stages + "item_01", "wait 1");
                Assert.Null(game.Host.Find(CutScene));
                // Its OK buys the recharge: energy goes back to 20, and cash goes from 105 to 95,
                // ten less than the 105 the story's reward left.
                game.Run("click UI Root/ui_popup_stamina_lack_root/ui_popup_stamina_lack/btn_ok", "wait 2");
                Assert.Contains("AP를 회복했습니다.", game.Host.Show("UI Root/ui_popup_simplemessage_root"));
                Assert.Equal(20, (int)Me(game).User["last_energy"]);
                Assert.Equal(95, (int)Me(game).User["cash"]);
            }
        }

        // ---- saved-run resume

        /// <summary>Into the open special dungeon's battle; the game has saved its first round. Then the host quits.</summary>
        private static string QuitDuringABattle(string nickname)
        {
            string dataDir;
            using (var game = AtModeScreen(nickname))
            {
                // The data folder is read before the game is disposed, so a later Game can start
                // from the same one.
                dataDir = game.DataDir;
                // The banner leads straight to the open dungeon's stages, as in the first test.
                game.Run("click " + Mode + "ui_event_banner", "wait 2");
                IntoBattle(game, Stage);
                game.WaitFor("GameManager");
                // Ten seconds into the battle give the game time to save its first round; the
                // assert fails if no save exists by then.
                game.Run("wait 10");
                Assert.True(GameSave.Exists());
            }
            return dataDir;
        }

        [Fact]
        public void AfterAQuitTheNextStartAsksAndResumesTheSameRound()
        {
            string dataDir = QuitDuringABattle("이어");
            using (var game = new Game(dataDir))
            {
                // Clicking the intro goes on; with a save present, the game then asks in the
                // OK/Cancel popup whether to resume.
                game.Run("wait 5", "click UI Root/ui_intro/ui_background");
                game.WaitFor(OkCancel);
                Assert.Contains("진행 중인 게임이 있습니다.", game.Host.Show(OkCancel));
                GameSaveData save;
                // The save is read before OK, so its data index and round can be compared with
                // what the resumed battle loads.
                GameSave.Load(out save);
                game.Run("click " + OkCancel + "/btn_ok", "wait 3");
                game.WaitFor("GameManager");
                game.Run("wait 5");
                Assert.Equal(2110101, Singleton<DataManager>.Instance.SelectedStageId);
                Assert.Equal(save.GameDataIndex, (long)Singleton<DataManager>.Instance.GameDataIndex);
                Assert.Equal((int)save.currentRound, (int)GameDataBase.Instance.Record.currentRound);
                // Energy is 20 less only the first start's 8, so resuming charged nothing more;
                // the account is picked out of the store by its nickname.
                Assert.Equal(20 - 8, (int)game.Host.Server.Store.Accounts.Single(a => (string)a.User["nickname"] == "이어").User["last_energy"]);
            }
        }

        [Fact]
        public void DiscardingTheSavedRunDeletesItAndAGoneGameDeletesItToo()
        {
            string dataDir = QuitDuringABattle("버림");
            using (var game = new Game(dataDir))
            {
                game.Run("wait 5", "click UI Root/ui_intro/ui_background");
                game.WaitFor(OkCancel);
                // Cancel means discarding the run: the game goes to the main screen and the save
                // file is gone.
                game.Run("click " + OkCancel + "/btn_cancel", "wait 3");
                game.WaitFor("UI Root/ui_gnb_main");
                Assert.False(GameSave.Exists());
            }

            // The server no longer has the game (it failed): GET_GAME_START_DATA's error, then the save is gone.
            dataDir = QuitDuringABattle("실패");
            using (var game = new Game(dataDir))
            {
                // The account's quest_game is removed in the store before the intro is left, so
                // resuming asks the server for a game it no longer has.
                var me = game.Host.Server.Store.Accounts.Single(a => (string)a.User["nickname"] == "실패");
                me.Data.Remove("quest_game");
                game.Run("wait 5", "click UI Root/ui_intro/ui_background");
                game.WaitFor(OkCancel);
                game.Run("click " + OkCancel + "/btn_ok", "wait 3");
                // The server's error comes in the OK popup; after it the game returns to the main
                // screen with the save deleted.
                Assert.NotNull(game.Host.Find(Ok));
                game.Run("click " + Ok, "wait 3");
                game.WaitFor("UI Root/ui_gnb_main");
                Assert.False(GameSave.Exists());
            }
        }
    }
}
