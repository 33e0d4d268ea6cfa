/*
 * Tests the menu tab by driving its UI with host commands, then checking both the client's
 * singletons and the account the server stores. AtMenu brings a new guest to the menu tab. Again
 * disposes a game and starts a new one on the same data folder, so options, tokens and the saved
 * user must carry over to the next start. Buttons the code hides are reached by sending their
 * handler's message directly with "send". The restore test copies the server's store file into a
 * new folder, so the server keeps its accounts on a device without the player's own files.
 */
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>The menu: options, user info, account transfer and sign-out, logout, backup and the
    /// restore at the title, help.</summary>
    public class MenuTests
    {
        /// <summary>
        /// The menu tab's buttons, addressed by index (btn_01 options, btn_03 help, btn_04 user
        /// info).
        /// </summary>
        private const string Menu = "UI Root/ui_gnb_menu/ui_list/btn_group/";
        /// <summary>
        /// The user-info screen's buttons: profile, purchase info, battle record and the account
        /// button.
        /// </summary>
        private const string UserInfo = "UI Root/ui_menu_userinfo/btn_group/";
        private const string Profile = "UI Root/ui_userinfo_profile/";

        /// <summary>A new guest on the menu tab.</summary>
        private static Game AtMenu(string nickname)
        {
            // PastEntryPopups clears the notice and attendance popups, which would otherwise cover
            // the menu button.
            var game = Game.AtMain(nickname);
            game.PastEntryPopups();
            game.Run("click UI Root/ui_global_navigation/ui_gnb_bottom/btn_menu", "wait 2");
            return game;
        }

        /// <summary>The same player started again: the title, a tap, the main screen.</summary>
        private static Game Again(Game game)
        {
            // The folder is read before Dispose, because the next game must start on it.
            string dir = game.DataDir;
            // The old host is stopped before a new one starts on the same folder.
            game.Dispose();
            var again = new Game(dir);
            // The title's background is tapped after the intro has had time to show.
            again.Run("wait 5", "click UI Root/ui_intro/ui_background");
            again.WaitFor("UI Root/ui_gnb_main");
            again.PastEntryPopups();
            return again;
        }

        private static long Me
        {
            // Read anew on each use, so it follows the account that is logged in at that moment.
            get { return Singleton<AppManager>.Instance.userInfo.user_oid; }
        }

        [Fact]
        public void OptionsAreSavedAndComeBackAtTheNextStart()
        {
            // Not in a using block, because Again replaces the game; the finally disposes
            // whichever one is current.
            var game = AtMenu("alpha");
            try
            {
                // The current option values are kept so the test can check that each click flips
                // them.
                bool upgradeSkip = Singleton<AppManager>.Instance.UpgradeSkip;
                bool gameOption = Singleton<AppManager>.Instance.GameOption;
                game.Run("click " + Menu + "btn_01", "wait 2", "click UI Root/ui_menu_option/btn_group/btn_00", "wait 2",
                    // the music slider: 400 wide at the screen's centre, 200 up; dragged to a fifth
                    "drag 360 840 240 840", "wait 1");
                // Checked to two decimals. The slider's left edge is at 360 − 200 = 160, and the
                // drag ends at 240: (240 − 160) / 400 = 0.2.
                Assert.Equal(0.2f, Singleton<FGSoundManager>.Instance.SoundBGMVolume, 2);
                Assert.Contains("sound =0.2", game.Host.Show("UI Root/ui_option_sound"));
                // to zero: the mute mark shows
                game.Run("drag 360 740 100 740", "wait 1");
                Assert.Equal(0f, Singleton<FGSoundManager>.Instance.SoundEffectVolume);
                Assert.Contains("mute_sound_effect", game.Host.Show("UI Root/ui_option_sound"));

                // The production and game option pages each have their first checkbox toggled and
                // then confirmed with OK.
                game.Run("click UI Root/ui_option_sound/btn_ok", "wait 2", "click UI Root/ui_menu_option/btn_group/btn_01", "wait 2",
                    "click UI Root/ui_option_production/btn_group/btn_00", "click UI Root/ui_option_production/btn_ok", "wait 2",
                    "click UI Root/ui_menu_option/btn_group/btn_02", "wait 2",
                    "click UI Root/ui_option_game/btn_group/btn_00", "click UI Root/ui_option_game/btn_ok", "wait 2");
                Assert.Equal(!upgradeSkip, Singleton<AppManager>.Instance.UpgradeSkip);
                Assert.Equal(!gameOption, Singleton<AppManager>.Instance.GameOption);

                // A new start on the same data; what was saved must be read back.
                game = Again(game);
                Assert.Equal(0.2f, Singleton<FGSoundManager>.Instance.SoundBGMVolume, 2);
                game.Run("click UI Root/ui_global_navigation/ui_gnb_bottom/btn_menu", "wait 2",
                    "click " + Menu + "btn_01", "wait 2", "click UI Root/ui_menu_option/btn_group/btn_01", "wait 2");
                // The production checkbox shows [x] when the upgrade-skip option is on.
                Assert.Contains("btn_00 " + (!upgradeSkip ? "[x]" : "[ ]"), game.Host.Show("UI Root/ui_option_production"));
                Assert.Equal(!gameOption, Singleton<AppManager>.Instance.GameOption);
            }
            finally
            {
                game.Dispose();
            }
        }

        [Fact]
        public void TheGreetingChangesAndATooShortOneIsTurnedAway()
        {
            using (var game = AtMenu("alpha"))
            {
                // Opens user info (btn_04), then the profile (btn_00).
                game.Run("click " + Menu + "btn_04", "wait 2", "click " + UserInfo + "btn_00", "wait 2");
                // The test reads this same object after each edit to see what the store holds.
                var user = game.Host.Server.Store.Find(Me).User;

                // one character: refused before any call with the rule's toast, the field goes back to the stored greeting
                game.Run("type " + Profile + "btn_greetings a", "wait 0.5");
                // The field shows empty, "<>", after the refusal.
                Assert.Contains("btn_greetings <>", game.Host.Show(Profile.TrimEnd('/')));
                Assert.Contains(Singleton<AppManager>.Instance.GetSystemText("comment_rule_text2"), game.Host.Show("UI Root/ui_toast_message"));
                // No confirm popup opened, so nothing was sent.
                Assert.Null(game.Host.Find("UI Root/ui_popup_common_OkCancel_root"));
                Assert.Equal("", (string)user["today_comment"]);

                // Valid text opens the confirm popup; OK sends it to the server.
                game.Run("type " + Profile + "btn_greetings 반갑습니다 친구해요", "wait 1",
                    "click UI Root/ui_popup_common_OkCancel_root/ui_popup_common_OkCancel/btn_ok", "wait 2");
                Assert.Equal("반갑습니다 친구해요", (string)user["today_comment"]);

                // the profile shows it when opened again
                game.Run("click UI Root/ui_global_navigation/ui_gnb_title/ui_title_sub/btn_back", "wait 2",
                    "click " + UserInfo + "btn_00", "wait 2");
                // Reopening the profile shows the saved greeting.
                Assert.Contains("greetings \"반갑습니다 친구해요\"", game.Host.Show(Profile + "userinfo"));
            }
        }

        [Fact]
        public void PurchaseInfoAndBattleRecordShowTheAccount()
        {
            using (var game = AtMenu("alpha"))
            {
                // 140 crystals held, 30 of them from a paid order: paid 30, free 110; with 20 held, paid 20, free 0
                var account = game.Host.Server.Store.Find(Me);
                var user = account.User;
                // The paid order below counts for 30 of these crystals.
                user["cash"] = 140;
                account.List("purchase_order_tbl").Add(new Newtonsoft.Json.Linq.JObject { ["order_no"] = "order-1", ["no"] = 1, ["price"] = "1100", ["status"] = "paid" });
                game.Run("click " + Menu + "btn_04", "wait 2", "click " + UserInfo + "btn_01", "wait 2");
                // Paid is min(30, 140) = 30, free is 140 − 30 = 110, and the total is 140.
                Assert.Contains("value1 \"30\"\n  value2 \"110\"\n  value3 \"140\"", game.Host.Show("UI Root/ui_userinfo_purchase_info"));
                user["cash"] = 20;
                game.Run("click UI Root/ui_userinfo_purchase_info/btn_ok", "wait 2", "click " + UserInfo + "btn_01", "wait 2");
                // Paid is capped by the crystals held: min(30, 20) = 20, so free is 0.
                Assert.Contains("value1 \"20\"\n  value2 \"0\"\n  value3 \"20\"", game.Host.Show("UI Root/ui_userinfo_purchase_info"));

                game.Run("click UI Root/ui_userinfo_purchase_info/btn_ok", "wait 2", "click " + UserInfo + "btn_02", "wait 2");
                string record = game.Host.Show("UI Root/ui_userinfo_battle_record");
                // A new account has logged in once.
                Assert.Contains("total_login_count \"1\"", record);
                // The record shows the account's gold with thousands separators.
                Assert.Contains("total_gold_amount \"" + ((long)user["game_money"]).ToString("N0") + "\"", record);
            }
        }

        [Fact]
        public void AGuestMovesToGoogleAndComesBackThroughSignInTokenCheckAndSignOut()
        {
            var game = AtMenu("alpha");
            try
            {
                // The oid is kept to check that signing in again reaches the same account.
                long oid = Me;
                game.Run("click " + Menu + "btn_04", "wait 2", "click " + UserInfo + "btn_03", "wait 1",
                    "click UI Root/ui_popup_login_choice_root/ui_popup_login_choice/btn_google", "wait 5");
                var platform = game.Host.Server.Store.Find(oid).Data["platform"];
                // The account's platform is now Google.
                Assert.Equal("account_google", (string)platform["account_platform"]);
                Assert.NotNull(game.Host.Find("UI Root/ui_intro"));
                // The title after the move shows a zero ID, so no user is saved there.
                Assert.Contains("ID:000,000,000", game.Host.Show("UI Root/ui_intro"));

                // signing in with Google finds the same account
                game.Run("click UI Root/ui_intro/ui_background", "wait 5",
                    "click UI Root/ui_popup_login_choice_root/ui_popup_login_choice/btn_google");
                game.WaitFor("UI Root/ui_gnb_main");
                // Signing in again reaches the same account.
                Assert.Equal(oid, Me);

                // the next start checks the saved token and logs straight in
                game = Again(game);
                Assert.Equal(oid, Me);

                // a linked account's button signs out to the title
                game.Run("click UI Root/ui_global_navigation/ui_gnb_bottom/btn_menu", "wait 2", "click " + Menu + "btn_04", "wait 2");
                // A linked account's button now shows the sign-out text.
                Assert.Contains(Singleton<AppManager>.Instance.GetSystemText("btn_signout"), game.Host.Show(UserInfo + "btn_03"));
                game.Run("click " + UserInfo + "btn_03", "wait 5");
                Assert.Contains("ID:000,000,000", game.Host.Show("UI Root/ui_intro"));
                // Signing out leaves no session.
                Assert.Null(Singleton<AppManager>.Instance.userSession);

                // a second guest on this device can't move to the Google account the first one holds
                game.Run("click UI Root/ui_intro/ui_background", "wait 5", "click UI Root/ui_popup_login_choice_root/ui_popup_login_choice/btn_guest", "wait 1",
                    "click UI Root/ui_popup_common_OkCancel_root/ui_popup_common_OkCancel/btn_ok", "wait 1",
                    "type UI Root/ui_popup_nickname_root/ui_popup_nickname/popupText beta", "click UI Root/ui_popup_nickname_root/ui_popup_nickname/btn_ok", "wait 1",
                    "click UI Root/ui_popup_common_OkCancel_root/ui_popup_common_OkCancel/btn_ok", "wait 20");
                game.WaitFor("UI Root/ui_gnb_main");
                game.PastEntryPopups();
                long second = Me;
                game.Run("click UI Root/ui_global_navigation/ui_gnb_bottom/btn_menu", "wait 2", "click " + Menu + "btn_04", "wait 2",
                    "click " + UserInfo + "btn_03", "wait 1", "click UI Root/ui_popup_login_choice_root/ui_popup_login_choice/btn_google", "wait 5");
                // The move is refused with the transfer-unavailable message.
                Assert.Contains(Singleton<DataManager>.Instance.GetGameText("transfer_unavailable"), game.Host.Show("UI Root/ui_popup_common_ok_root"));
                Assert.Equal(second, Me);
                // The second account keeps its platform and the player stays logged in as it.
                Assert.NotEqual("account_google", (string)game.Host.Server.Store.Find(second).Data["platform"]["account_platform"]);
                // The player log in the data folder is checked once the whole flow has run.
                QuestTests.NoExceptions(game.DataDir);
            }
            finally
            {
                game.Dispose();
            }
        }

        [Fact]
        public void LogoutLeavesForTheLogoWithoutTheSession()
        {
            using (var game = AtMenu("alpha"))
            {
                // the menu's logout button (btn_08) is hidden by the code; its handler is what it would run
                game.Run("send UI Root/ui_gnb_menu OnClickButton08");
                // The handler loads the Logo scene right away.
                Assert.Equal("Logo", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
                Assert.Null(Singleton<AppManager>.Instance.userSession);
                // The saved user is cleared as well as the session.
                Assert.Equal(0L, Singleton<AppManager>.Instance.saveUserID);
                // the title that follows has no saved user
                game.Run("wait 5");
                // The title shows a zero ID, as there is no saved user.
                Assert.Contains("ID:000,000,000", game.Host.Show("UI Root/ui_intro"));
            }
        }

        [Fact]
        public void ABackedUpAccountIsRestoredOnAFreshDevice()
        {
            // Declared outside the first game so their values reach the second one.
            string email, store;
            long oid;
            using (var game = AtMenu("alpha"))
            {
                oid = Me;
                // the data backup button (btn_07) is hidden by the code; its handler opens the backup screen
                game.Run("send UI Root/ui_gnb_menu OnClickButton07", "wait 2", "click UI Root/ui_menu_databackup/btn_group/btn_01", "wait 2",
                    "click UI Root/ui_popup_OkCancel_root/ui_popup_OkCancel/btn_ok", "wait 1",
                    "click UI Root/ui_popup_platform_choice_root/ui_popup_platform_choice/btn_group/btn_google", "wait 3");
                // Backing up with Google stores a restore id on the account; the second device
                // finds the account by it.
                var backup = game.Host.Server.Store.Find(oid).Data["backup"];
                email = (string)backup["account_restore_id"];
                // Choosing Google stores backup platform 0.
                Assert.Equal(0, (int)backup["backup_platform"]);
                Assert.Contains("game_id \"" + oid + "\"", game.Host.Show("UI Root/ui_popup_databackup_root"));
                Assert.Contains("platform_id \"" + email + "\"", game.Host.Show("UI Root/ui_popup_databackup_root"));
                // The store file is copied only after the first game is disposed.
                store = System.IO.Path.Combine(game.DataDir, "server-store.json");
            }

            // a new device with the same Google account, the server's accounts carried over
            string fresh = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-test-" + System.Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(fresh);
            // The new folder gets only the server's store, so the client starts as on a new
            // device.
            System.IO.File.Copy(store, System.IO.Path.Combine(fresh, "server-store.json"));
            using (var game = new Game(fresh))
            {
                // The new device signs in to Google with the same restore id.
                GooglePlayGames.PlayGamesPlatform.AccountEmail = email;
                // A new guest's steps up to, but not including, typing the nickname.
                var steps = Game.NewGuest("unused").TakeWhile(l => !l.StartsWith("type UI Root/ui_popup_nickname_root")).ToArray();
                game.Run(steps);
                // the nickname popup's restore button (hidden by the code) sends Custom
                game.Run("send UI Root/ui_popup_nickname_root/ui_popup_nickname OnPopupCustom 0", "wait 1",
                    "click UI Root/ui_popup_topBottom_OkCancel_root/ui_popup_topBottom_OkCancel/btn_ok", "wait 1",
                    "click UI Root/ui_popup_platform_choice_root/ui_popup_platform_choice/btn_group/btn_google", "wait 3");
                // The restore list shows the backed-up account by its nickname.
                Assert.Contains("nickname \"alpha\"", game.Host.Show("UI Root/ui_popup_restore_list_root"));
                // Ticks the account, confirms twice, then accepts the resource download.
                game.Run("click UI Root/ui_popup_restore_list_root/ui_popup_restore_list/ui_list/ui_scroll/ui_grid/ui_item(Clone)/checkbox/box",
                    "click UI Root/ui_popup_restore_list_root/ui_popup_restore_list/btn_ok", "wait 1",
                    "click UI Root/ui_popup_title_ok_cancel_root/ui_popup_title_ok_cancel/btn_ok", "wait 2",
                    // the new device downloads the game's resources first
                    "click UI Root/ui_popup_common_ok_root/ui_popup_common_ok/btn_ok");
                game.WaitFor("UI Root/ui_gnb_main");
                Assert.Equal(oid, Me);
                // The restored account is also the device's saved user.
                Assert.Equal(oid, Singleton<AppManager>.Instance.saveUserID);
            }
        }

        [Fact]
        public void HelpOpensTheHelpPageAndCompletesTheHelpMissionWithItsToast()
        {
            using (var game = AtMenu("alpha"))
            {
                // The help button (btn_03).
                game.Run("click " + Menu + "btn_03", "wait 2");
                // The help page opens in a web view.
                Assert.Contains("WebViewObject {http://help.example/Help}", game.Host.Show("UI Root/WebViewObject_root"));
                // Single throws unless exactly one HELP achievement exists; that one must now be
                // achieved.
                Assert.True(Singleton<AppManager>.Instance.achieveDataList.Single(a => a.location_value == "HELP").is_achieve);
                // The whole scene is dumped, since the toast's own path isn't used.
                Assert.Contains("ui_message \"도움말 보기\"", game.Host.Show(""));
            }
        }
    }
}
