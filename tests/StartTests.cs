/*
 * Drives a new guest through the start of the game and checks the login screens. The first test
 * reaches the main screen, then opens a second Game on the first one's data directory and expects
 * the same account back. The second checks that the terms and the nickname rules refuse bad input
 * before any account exists. The third stops the server mid-login and checks that the popup's OK
 * retries once the server is back.
 */
using System.Linq;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        private const string Nickname = "UI Root/ui_popup_nickname_root/ui_popup_nickname";
        private const string Agreed = "UI Root/ui_popup_agreed_root/ui_popup_agreed/";

        /// <summary>NewGuest.txt leaves the prologue to play to its end, without its skip.</summary>
        [Fact]
        public void NewGuestReachesTheMainScreenAndLogsInAgainWithTheSavedId()
        {
            // Declared outside the first using block so that, after the first game is disposed,
            // the second Game can open the same directory and compare the account id.
            string dataDir;
            long oid;
            using (var game = Game.AtMain("용사"))
            {
                dataDir = game.DataDir;
                var account = game.Host.Server.Store.Accounts.Single();
                oid = account.Oid;
                Assert.Equal("용사", (string)account.User["nickname"]);
                string top = game.Host.Show("UI Root/ui_global_navigation/ui_gnb_top");
                Assert.Contains("ui_username \"용사\"", top);
                Assert.Contains("ui_rank_num \"1\"", top);
                Assert.Contains("ui_gold \"10,000\"", top);
                Assert.Contains("ui_cash \"100\"", top);
            }
            using (var game = new Game(dataDir))
            {
                // The returning player has no prologue here: a tap on the intro background is
                // followed straight by the main screen.
                game.Run("wait 5", "click UI Root/ui_intro/ui_background");
                game.WaitFor("UI Root/ui_gnb_main");
                Assert.Equal(oid, game.Host.Server.Store.Accounts.Single().Oid);
                Assert.Contains("ui_username \"용사\"", game.Host.Show("UI Root/ui_global_navigation/ui_gnb_top"));
            }
        }

        [Fact]
        public void TheTermsRefuseADisagreementAndTheNicknameRuleAnEmptyAndANineLetterName()
        {
            using (var game = new Game())
            {
                // Both agreed, then privacy disagreed: its agree is unticked and OK refuses.
                string[] guest = Game.NewGuest("x");
                game.Run(guest.Take(5).ToArray());
                game.Run("click " + Agreed + "privacy/btn_false", "click " + Agreed + "btn_ok", "wait 1");
                Assert.Null(game.Host.Find("UI Root/ui_popup_common_ok_root"));
                // Skip(4) starts again at index 4, the fifth step, which Take(5) already ran, and
                // goes nine steps on, up to the nickname popup used below.
                game.Run(guest.Skip(4).Take(9).ToArray());
                foreach (var name in new[] { "", "abcdefghi" })
                {
                    // Each name is typed and confirmed; both are refused with a toast and never
                    // reach the OK/Cancel confirmation.
                    game.Run("type " + Nickname + "/popupText " + name, "click " + Nickname + "/btn_ok", "wait 1");
                    Assert.Contains("ui_toast_message", game.Host.Show("UI Root"));
                    Assert.Null(game.Host.Find("UI Root/ui_popup_common_OkCancel_root"));
                }
                // A refused nickname leaves the server's store with no account at all.
                Assert.Empty(game.Host.Server.Store.Accounts);
                game.Run("type " + Nickname + "/popupText 용사", "click " + Nickname + "/btn_ok", "wait 1");
                Assert.Contains("'용사'", game.Host.Show("UI Root/ui_popup_common_OkCancel_root"));
            }
        }

        [Fact]
        public void AStoppedServerGivesTheConnectFailPopupAndOkRetries()
        {
            using (var game = new Game())
            {
                game.Run(Game.NewGuest("x").Take(8).ToArray());
                var server = game.Host.Server;
                server.Stop();
                game.Run("wait 3");
                string popup = game.Host.Show("UI Root");
                Assert.Contains("ui_popup_common_ok", popup);
                Assert.DoesNotContain("ui_popup_login_choice", popup);
                // Started again on the port it had, so that the client's retry reaches it.
                server.Start(server.Port);
                game.Run("click UI Root/ui_popup_common_ok_root/ui_popup_common_ok/btn_ok");
                game.WaitFor("UI Root/ui_popup_login_choice_root");
            }
        }
    }
}
