/*
 * Tests the tutorial stage of a new account: during it, the premium single draw costs nothing,
 * each draw raises tutorial_level by one, and the entry notice stays away. The first test draws up
 * to TutorialLevel.MAX, then checks the usual prices and the return of the notice. The second logs
 * in again mid-tutorial and checks that the tutorial state holds.
 */
using System.Linq;
using GameServer;
using Xunit;

namespace Tests
{
    /// <summary>The prologue and the tutorial: a new account is in the tutorial from the prologue (tutorial_level 0)
    /// until its tutorial steps bring tutorial_level to TutorialLevel.MAX.</summary>
    public class TutorialTests
    {
        private const string List = "UI Root/ui_gnb_gacha/ui_list/";
        private const string Primium = "UI Root/ui_popup_primium(Clone)_root/ui_popup_primium(Clone)/";
        private const string Notice = "UI Root/ui_popup_notice_root/ui_popup_notice/btn_ok";

        /// <summary>
        /// The account is found by the nickname every test here uses.
        /// </summary>
        private static Account Me(Game game)
        {
            return game.Host.Server.Store.Accounts.Single(a => (string)a.User["nickname"] == "튜토");
        }

        /// <summary>A new guest on the main screen after the prologue; the notice of the entry shows once per start of the app.</summary>
        private static Game AtTutorial()
        {
            // The static is set back so that a notice already shown by an earlier test in the same
            // process does not count.
            MainGNBScene.is_notice_once = false;
            return Game.AtTutorial("튜토");
        }

        [Fact]
        public void TheTutorialDrawsAreFreeStepByStepUntilMaxAndThenTheMainScreenIsTheUsualOne()
        {
            using (var game = AtTutorial())
            {
                game.Run("wait 3");
                Assert.True(Singleton<DataManager>.Instance.IsTutorialMode);
                // Right after the prologue, tutorial_level is 1.
                Assert.Equal(1, (int)Me(game).User["tutorial_level"]);
                Assert.Null(game.Host.Find(Notice));

                game.Run("click UI Root/ui_global_navigation/ui_gnb_bottom/btn_gacha", "wait 2");
                // The VIP and friend draws are hidden during the tutorial.
                Assert.False(game.Host.Find(List + "ui_vip_gacha").activeSelf);
                Assert.False(game.Host.Find(List + "ui_friend_gacha").activeSelf);
                int units = Me(game).List("unit_tbl").Count;
                // Each free draw raises the level by one, from 2 up to MAX, and the price popup's
                // count shows 0.
                for (int level = 2; level <= TutorialLevel.MAX; level++)
                {
                    game.Run("click " + List + "ui_premium_gacha/btn_single", "wait 1");
                    Assert.Contains("[A9FE02]0[-]", game.Host.Show(Primium + "count"));
                    game.Run("click " + Primium + "btn_ok", "wait 2");
                    GachaTests.SkipToList(game);
                    Assert.Equal(level, (int)Me(game).User["tutorial_level"]);
                }
                // MAX - 1 draws of one unit each, and the crystals stay at 100.
                Assert.Equal(units + TutorialLevel.MAX - 1, Me(game).List("unit_tbl").Count);
                Assert.Equal(100, (int)Me(game).User["cash"]);
                Assert.False(Singleton<DataManager>.Instance.IsTutorialMode);

                // From MAX on the draws are the usual ones: the day's free draw, then 30 crystals, then the shortage popup
                // once, to the crystal shop.
                Me(game).User["cash"] = 40;
                // The day's free draw opens no price popup, so no count is found.
                game.Run("click " + List + "ui_premium_gacha/btn_single", "wait 1");
                Assert.Null(game.Host.Find(Primium + "count"));
                GachaTests.SkipToList(game);
                game.Run("click " + List + "ui_premium_gacha/btn_single", "wait 1");
                Assert.Contains("[A9FE02]30[-]", game.Host.Show(Primium + "count"));
                game.Run("click " + Primium + "btn_ok", "wait 2");
                GachaTests.SkipToList(game);
                // 40 - 30 = 10 crystals left, fewer than the next draw's 30.
                Assert.Equal(10, (int)Me(game).User["cash"]);
                game.Run("click " + List + "ui_premium_gacha/btn_single", "wait 1");
                // The next popup shows the 10 held; its OK leads to the crystal shop instead of a
                // draw.
                Assert.Contains("[FE842A]10", game.Host.Show(Primium + "value"));
                game.Run("click " + Primium + "btn_ok", "wait 2");
                Assert.Null(game.Host.Find(Primium + "count"));
                game.WaitFor("UI Root/ui_shop_crystal");
                // Draws after MAX leave the level at MAX.
                Assert.Equal(TutorialLevel.MAX, (int)Me(game).User["tutorial_level"]);

                // The main screen entered again is the usual one: the notice comes.
                UnityEngine.SceneManagement.SceneManager.LoadScene((int)SceneMode.MainGNB);
                game.Run("wait 1");
                game.WaitFor(Notice);
            }
        }

        [Fact]
        public void AReturningTutorialPlayerLogsInStraightToTheMainScreenStillInTheTutorial()
        {
            string dataDir;
            using (var game = AtTutorial())
                dataDir = game.DataDir;
            using (var game = new Game(dataDir))
            {
                game.Run("wait 5", "click UI Root/ui_intro/ui_background");
                game.WaitFor("UI Root/ui_gnb_main");
                // There is no prologue scene on the return, yet the tutorial mode and level 1 are
                // kept and the notice still stays away.
                Assert.Null(game.Host.Find("PrologueScene"));
                Assert.True(Singleton<DataManager>.Instance.IsTutorialMode);
                Assert.Equal(1, (int)Me(game).User["tutorial_level"]);
                game.Run("wait 3");
                Assert.Null(game.Host.Find(Notice));
            }
        }
    }
}
