/*
 * These xUnit tests cover the main screen's flows: home, notices, attendance, achievements, post
 * box, coupon page and the back key. NewStart clears the static notice-once flag so each start
 * shows the entry notice, and AtHome also dismisses that notice and the attendance popup that
 * follows it. Tests read and edit the server-side account through Me, imported with using static,
 * to set up stamina, finished missions or new mail and then check what the client shows. Layer
 * reads the current navigation layer so a test can assert where a button led. ClickCell finds list
 * cells by their title text because the cells all share one name.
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
    /// <summary>The main screen: home, notices, attendance, achievements, post box, coupon, exit.</summary>
    public class MainTests
    {
        private const string Main = "UI Root/ui_gnb_main/";
        private const string Top = "UI Root/ui_global_navigation/ui_gnb_top/";
        private const string Bottom = "UI Root/ui_global_navigation/ui_gnb_bottom/";
        private const string Notice = "UI Root/ui_popup_notice_root/ui_popup_notice/";
        private const string Attendance = "UI Root/ui_popup_attendance_root/ui_popup_attendance/";
        private const string Achievements = "UI Root/ui_gnb_achievement/";
        /// <summary>
        /// Points at the first cell whose name matches achieveItem(Clone); the cells share that
        /// name, so it reaches only the top of the list.
        /// </summary>
        private const string AchieveItem = Achievements + "ui_list/ui_scroll/contents/achieveItem(Clone)";
        private const string AchievePopup = "UI Root/ui_popup_achievement_root/ui_popup_achievement/";
        private const string PostList = "UI Root/ui_gnb_postbox/";
        private const string PostItems = PostList + "ui_list/ui_scroll/contents";
        private const string PostPopup = "UI Root/ui_popup_postbox_root/ui_popup_postbox/";
        /// <summary>
        /// The common confirm popup, used by the post box deletes and the quit question.
        /// </summary>
        private const string Confirm = "UI Root/ui_popup_common_OkCancel_root/ui_popup_common_OkCancel/";

        /// <summary>A new guest on the main screen, past the notice and attendance popups of the entry.</summary>
        private static Game AtHome(string nickname)
        {
            var game = NewStart(nickname);
            // The notice appears some time after entry, so the helper waits for its button before
            // clicking it and then the attendance popup.
            game.WaitFor(Notice + "btn_ok");
            game.Run("click " + Notice + "btn_ok", "wait 1", "click " + Attendance + "btn_ok", "wait 1");
            return game;
        }

        /// <summary>A new start of the app up to the main screen; the notice shows once per start of the app.</summary>
        private static Game NewStart(string nickname)
        {
            // A static flag survives from earlier tests in the same process; clearing it makes
            // this start show the entry notice again.
            MainGNBScene.is_notice_once = false;
            return Game.AtMain(nickname);
        }

        private static GNBLayerMode Layer
        {
            // The mode of the navigation's current layer, compared by tests after a button press
            // or the back key.
            get { return UIGlobalNavigation.Instance.currentLayer.gnbLayerMode; }
        }

        private static JObject Mail(Game game, string subject)
        {
            // OfType skips entries that are not objects; Single throws unless exactly one mail has
            // that subject.
            return Me(game).List("postbox_tbl").OfType<JObject>().Single(m => (string)m["subject"] == subject);
        }

        private static void ClickMail(Game game, string subject)
        {
            ClickCell(game, PostItems, subject);
        }

        /// <summary>The list's cell whose title is this (cells are named alike, so not by path).</summary>
        private static void ClickCell(Game game, string list, string subject)
        {
            // Walks the list's children in order and clicks the first cell whose title label
            // matches the subject exactly, then waits a second. If none matches, it throws so the
            // test fails at the missing cell.
            var contents = game.Host.Find(list).transform;
            for (int i = 0; i < contents.childCount; i++)
            {
                var cell = contents.GetChild(i).gameObject;
                if (cell.transform.FindChild("title").GetComponent<UILabel>().text == subject)
                {
                    UICamera.Click(cell);
                    game.Run("wait 1");
                    return;
                }
            }
            throw new InvalidOperationException("no cell " + subject);
        }

        // ---- home

        [Fact]
        public void HomeTurnsTheTeamOpensTheBannersAndTheCrystalShop()
        {
            using (var game = AtHome("home"))
            {
                // The first team member carries the leader mark. btn_right moves off it, and a
                // rightward drag of 100 pixels brings it back.
                Assert.Contains("ui_leader \"LEADER\"", game.Host.Show(Main + "ui_unit_info"));
                game.Run("click " + Main + "ui_group/ui_team/btn_right", "wait 2");
                Assert.DoesNotContain("\"LEADER\"", game.Host.Show(Main + "ui_unit_info"));
                game.Run("drag 360 640 460 640", "wait 2");
                Assert.Contains("ui_leader \"LEADER\"", game.Host.Show(Main + "ui_unit_info"));

                // A long press on the team opens the unit's detail.
                EngineHost.SetMouse(new Vector3(360, 640, 0), true);
                game.Host.Wait(1f);
                EngineHost.SetMouse(new Vector3(360, 640, 0), false);
                game.Run("wait 1");
                Assert.Contains("unit_name \"아린\"", game.Host.Show("UI Root/ui_popup_unit_detail_root"));
                game.Run("key escape", "wait 1");

                // GET_BANNER_LIST's main banners: the first tap centres a banner, the next runs it.
                string banners = Main + "ui_group/ui_banner/ui_scroll/ui_wrap/";
                // The first tap on banner_item0 only centres it and the second runs its action,
                // which leads to the achievement layer; escape returns home.
                game.Run("click " + banners + "banner_item0", "wait 1", "click " + banners + "banner_item0", "wait 2");
                Assert.Equal(GNBLayerMode.Achievement, Layer);
                game.Run("key escape", "wait 2");
                Assert.Equal(GNBLayerMode.GNB_Main, Layer);

                // The plus beside the crystal count opens the crystal shop.
                game.Run("click " + Top + "btn_cash_plus", "wait 2");
                Assert.Equal(GNBLayerMode.Shop_CrystalBuy, Layer);
            }
        }

        [Fact]
        public void StaminaTimerCountsDownAndRereadsUserInfoWhenThePointIsDue()
        {
            using (var game = AtHome("stamina"))
            {
                var user = Me(game).User;
                // One point short of full, with the next point due 30 seconds after now.
                user["last_energy"] = 19;
                user["last_energy_check_time"] = DateTime.Now.AddSeconds(30);  // the server's clock, which the client takes up
                // btn_3 opens the post box. Receiving the welcome mail makes the client take the
                // user row from the answer, and with it the edited stamina.
                game.Run("click " + Main + "ui_group/ui_menu/btn_3", "wait 2");
                ClickMail(game, "환영합니다");
                game.Run("click " + PostPopup + "btn_ok", "wait 3");  // the answer's user_tbl brings the spent stamina

                Assert.Contains("[A8FF00]19[-]", game.Host.Show(Top + "ui_act_gauge"));
                // The countdown shows a time under 30 seconds, in the 00:ss form with a tens digit
                // from 0 to 2.
                Assert.Matches("ui_time_text \"00:[0-2][0-9]\"", game.Host.Show(Top + "ui_act_gauge"));
                var asked = (DateTime)user["server_time"];

                // The server's clock stands still while the game's runs, so the server is given the point itself.
                user["last_energy"] = 20;
                // When the countdown runs out, the client asks for user info again. The server's
                // timestamp moves past the value saved above, and the gauge shows 20 and Max.
                game.Run("wait 30");
                Assert.True((DateTime)user["server_time"] > asked);  // USER_INFO read again
                Assert.Contains("ui_time_text \"Max\"", game.Host.Show(Top + "ui_act_gauge"));
                Assert.Contains("[A8FF00]20[-]", game.Host.Show(Top + "ui_act_gauge"));
            }
        }

        // ---- notices

        [Fact]
        public void NoticeOpensOnEntryThenAttendanceAndAgainFromTheMenuButton()
        {
            using (var game = NewStart("notice"))
            {
                game.WaitFor(Notice + "btn_ok");
                // The entry notice is loaded into a web view; attendance waits until the notice is
                // closed.
                Assert.Equal("http://help.example/Notice/KR/?p=3&n=", WebViewObject.LastUrl);
                Assert.Null(game.Host.Find(Attendance + "btn_ok"));

                game.Run("click " + Notice + "btn_ok", "wait 1");
                // Closing the notice leaves no live web view behind.
                Assert.Empty(WebViewObject.LiveViews);
                Assert.NotNull(game.Host.Find(Attendance + "btn_ok"));
                game.Run("click " + Attendance + "btn_ok", "wait 1");

                // Menu button btn_0 opens the notice again, so notice URLs have now been loaded
                // twice.
                game.Run("click " + Main + "ui_group/ui_menu/btn_0", "wait 1");
                Assert.NotNull(game.Host.Find(Notice + "btn_ok"));
                Assert.Equal(2, WebViewObject.LoadedUrls.Count(u => u.Contains("/Notice/")));
            }
        }

        [Fact]
        public void EnteringTheMainScreenAgainShowsTheNoticeNoMoreAndAttendanceOnlyWhenDue()
        {
            using (var game = AtHome("again"))
            {
                // Reloads the main scene in the same process; neither popup comes back, since the
                // notice-once flag and the attendance day are both still set.
                UnityEngine.SceneManagement.SceneManager.LoadScene((int)SceneMode.MainGNB);
                game.WaitFor("UI Root/ui_gnb_main");
                game.Run("wait 3");
                Assert.Null(game.Host.Find(Notice + "btn_ok"));
                Assert.Null(game.Host.Find(Attendance + "btn_ok"));

                // A day not yet shown (as after midnight): attendance again, still no notice.
                UIPopupAttendance.LastAttendanceDay = 0;
                UnityEngine.SceneManagement.SceneManager.LoadScene((int)SceneMode.MainGNB);
                game.WaitFor("UI Root/ui_gnb_main");
                game.Run("wait 3");
                Assert.Null(game.Host.Find(Notice + "btn_ok"));
                Assert.NotNull(game.Host.Find(Attendance + "btn_ok"));
            }
        }

        // ---- attendance

        [Fact]
        public void AttendanceCountsTheFirstDayMailsItsRewardAndShowsFromTheMenu()
        {
            using (var game = NewStart("attend"))
            {
                game.WaitFor(Notice + "btn_ok");
                game.Run("click " + Notice + "btn_ok", "wait 1");
                string popup = game.Host.Show(Attendance.TrimEnd('/'));
                Assert.Contains("title \"출석 체크\"", popup);
                Assert.Contains("day \"1\"", popup);
                // Day one's slot is checked and day two's is marked for tomorrow.
                Assert.True(game.Host.Find(Attendance + "rewards/item0/attendance_check").activeSelf);
                Assert.True(game.Host.Find(Attendance + "rewards/item1/tomorrow").activeSelf);
                // The day-one reward arrives as mail with attachment oid 1 and value 10.
                var mail = Mail(game, "출석 보상 1일차");
                Assert.Equal(1, (int)mail["attach_oid"]);
                Assert.Equal(10, (int)mail["attach_value"]);

                // After closing, the same popup opens from the bottom menu's btn_02 and still
                // shows day one.
                game.Run("click " + Attendance + "btn_ok", "wait 1", "click " + Bottom + "btn_menu", "wait 2",
                    "click UI Root/ui_gnb_menu/ui_list/btn_group/btn_02", "wait 1");
                Assert.Contains("day \"1\"", game.Host.Show(Attendance.TrimEnd('/')));
            }
        }

        // ---- achievements

        [Fact]
        public void AchievementsPayTheWeeklyUnitAndTheCrystalsAndListTheCompleted()
        {
            using (var game = AtHome("mission"))
            {
                // Unit count taken before the weekly reward, so the reward shows up as one more
                // unit.
                int units = Me(game).List("unit_tbl").Count;
                game.Run("click " + Main + "ui_group/ui_menu/btn_2", "wait 2");
                Assert.Contains("title \"이번 주 접속\"", game.Host.Show(AchieveItem));
                // Tapping the cell opens the mission popup, and its ok claims it; the reward unit
                // is a 1002 added at the end of the list.
                game.Run("click " + AchieveItem, "wait 1", "click " + AchievePopup + "btn_ok", "wait 3");
                Assert.Equal(units + 1, Me(game).List("unit_tbl").Count);
                Assert.Equal(1002, (int)Me(game).List("unit_tbl").Last()["unit_table_index"]);

                // The finished tab lists the unit-count mission; claiming it brings crystals to
                // 110, both on the account and in the top bar.
                game.Run("click " + Achievements + "ui_btn/finished", "wait 1");
                Assert.Contains("title \"유닛 3체 보유\"", game.Host.Show(AchieveItem));
                game.Run("click " + AchieveItem, "wait 1", "click " + AchievePopup + "btn_ok", "wait 3");
                Assert.Equal(110, (int)Me(game).User["cash"]);
                Assert.Contains("ui_cash \"110\"", game.Host.Show(Top.TrimEnd('/')));

                // btn_change switches to the completed layer, where both claimed missions show,
                // one per tab.
                game.Run("click UI Root/ui_global_navigation/ui_gnb_title/ui_pattern/btn_change", "wait 2");
                Assert.Equal(GNBLayerMode.AchievementComplete, Layer);
                Assert.Contains("title \"이번 주 접속\"", game.Host.Show(Achievements.TrimEnd('/')));
                game.Run("click " + Achievements + "ui_btn/finished", "wait 1");
                Assert.Contains("title \"유닛 3체 보유\"", game.Host.Show(Achievements.TrimEnd('/')));
            }
        }

        [Fact]
        public void AnAchievementNotYetMadeGoesWhereItIsMadeAndIsPaidOnlyOnceMade()
        {
            using (var game = AtHome("goal"))
            {
                // Opens the finished tab and the mail-receiving mission, which is not yet made, so
                // its button shows the in-progress label and leads to the post box.
                game.Run("click " + Main + "ui_group/ui_menu/btn_2", "wait 2", "click " + Achievements + "ui_btn/finished", "wait 1");
                ClickCell(game, Achievements + "ui_list/ui_scroll/contents", "우편 받기");
                Assert.Contains("Label \"도전 중\"", game.Host.Show(AchievePopup + "btn_ok"));
                game.Run("click " + AchievePopup + "btn_ok", "wait 2");
                Assert.Equal(GNBLayerMode.PostBoxList, Layer);

                // Receiving a mail makes it: the missions are read again, so the home badge counts it beside the
                // unit and weekly ones; it is paid once.
                ClickMail(game, "시작 지원 골드");
                game.Run("click " + PostPopup + "btn_ok", "wait 3", "click " + Bottom + "btn_main", "wait 2");
                // The badge counts three: the mission just made, the unit-count one and the weekly
                // one.
                Assert.Contains("notice_count \"3\"", game.Host.Show(Main + "ui_group/ui_menu/btn_2"));
                game.Run("click " + Main + "ui_group/ui_menu/btn_2", "wait 2", "click " + Achievements + "ui_btn/finished", "wait 1");
                ClickCell(game, Achievements + "ui_list/ui_scroll/contents", "우편 받기");
                game.Run("click " + AchievePopup + "btn_ok", "wait 3");
                // Claiming it brings gold to 16000, and mission key "2" joins the account's done
                // list.
                Assert.Equal(16000L, (long)Me(game).User["game_money"]);
                Assert.Contains(Me(game).List("achieve_done"), k => (string)k == "2");

                // Help's challenge button goes to the menu, where the help button is.
                ClickCell(game, Achievements + "ui_list/ui_scroll/contents", "도움말 보기");
                game.Run("click " + AchievePopup + "btn_ok", "wait 2");
                Assert.Equal(GNBLayerMode.GNB_Menu, Layer);
            }
        }

        /// <summary>
        /// Root of the achievement toast; the tests read its message text and tap its ok and no
        /// buttons.
        /// </summary>
        private const string Toast = "UI Root/ui_toast_achievement";

        /// <summary>Missions made elsewhere wait for the next toast: help's, which brings its own after them.</summary>
        private static void HelpWithToasts(Game game, params long[] madeElsewhere)
        {
            // Marks missions done on the server. The help button (menu btn_03) then makes the help
            // mission, and the 0.1-second wait leaves the first toast just starting.
            foreach (long oid in madeElsewhere)
                Me(game).Completed(oid);
            game.Run("click " + Bottom + "btn_menu", "wait 2", "click UI Root/ui_gnb_menu/ui_list/btn_group/btn_03", "wait 0.1");
        }

        [Fact]
        public void AchievementToastsFollowOneAnotherThroughAClaimAndADismiss()
        {
            using (var game = AtHome("toast1"))
            {
                // Missions 1 and 4 are made elsewhere; the first toast names the unit-count
                // mission.
                HelpWithToasts(game, 1, 4);
                Assert.Contains("ui_message \"유닛 3체 보유\"", game.Host.Show(Toast));
                // A tap while it fades in opens the mission; the claim brings the next toast, which keeps its full time.
                game.Run("click " + Toast + "/ui/btn/btn_ok", "wait 1", "click " + AchievePopup + "btn_ok", "wait 3");
                Assert.Contains("ui_message \"유닛 강화\"", game.Host.Show(Toast));
                // Dismissed while it fades out, it gives way to the next one.
                game.Run("wait 0.4", "click " + Toast + "/ui/btn/btn_no");
                Assert.Contains("ui_message \"도움말 보기\"", game.Host.Show(Toast));
            }
        }

        [Fact]
        public void ATapOnAToastOverTheMissionsLeavesLaterToastsToFollow()
        {
            using (var game = AtHome("toast2"))
            {
                // With one mission made elsewhere, the test goes to the mission list and taps the
                // toast there. It stays on the achievement layer, and the toast empties.
                HelpWithToasts(game, 1);
                game.Run("click " + Bottom + "btn_main", "wait 1", "click " + Main + "ui_group/ui_menu/btn_2", "wait 1",
                    "click " + Toast + "/ui/btn/btn_ok", "wait 1");
                Assert.Equal(GNBLayerMode.Achievement, Layer);
                Assert.DoesNotContain("ui_message", game.Host.Show(Toast));

                // Later, two more come with a draw: the second follows the first.
                Me(game).Completed(1);
                Me(game).Completed(4);
                game.Run("click " + Bottom + "btn_gacha", "wait 2", "click UI Root/ui_gnb_gacha/ui_list/ui_premium_gacha/btn_single", "wait 2");
                GachaTests.SkipToList(game);
                Assert.Contains("ui_message \"유닛 3체 보유\"", game.Host.Show(Toast));
                game.Run("wait 2");
                Assert.Contains("ui_message \"유닛 강화\"", game.Host.Show(Toast));
            }
        }

        // ---- post box

        [Fact]
        public void PostBoxReceivesCrystalsAndAUnitHoldsAndRemovesARead()
        {
            using (var game = AtHome("post"))
            {
                int units = Me(game).List("unit_tbl").Count;
                game.Run("click " + Main + "ui_group/ui_menu/btn_3", "wait 2");
                // A new account's post box starts with four mails.
                Assert.Equal(4, game.Host.Find(PostItems).transform.childCount);

                ClickMail(game, "환영합니다");
                Assert.Contains("ui_msg_title \"[환영합니다]\"", game.Host.Show(PostPopup.TrimEnd('/')));
                // Receiving the welcome mail raises cash to 150 and marks the mail read on the
                // server.
                game.Run("click " + PostPopup + "btn_ok", "wait 3");
                Assert.Equal(150, (int)Me(game).User["cash"]);
                Assert.True((bool)Mail(game, "환영합니다")["is_read"]);
                Assert.Contains("ui_cash \"150\"", game.Host.Show(Top.TrimEnd('/')));

                ClickMail(game, "시작 지원 유닛");
                game.Run("click " + PostPopup + "btn_ok", "wait 3");
                Assert.Equal(units + 1, Me(game).List("unit_tbl").Count);

                // Held mail is not removed; once free again it is.
                ClickMail(game, "환영합니다");
                // btn_lock holds the mail, and delete on a held mail opens no confirm. A second
                // btn_lock frees it, and the delete then goes through.
                game.Run("click " + PostPopup + "btn_lock", "wait 1");
                Assert.True((bool)Mail(game, "환영합니다")["is_hold"]);
                ClickMail(game, "환영합니다");
                game.Run("click " + PostPopup + "btn_delete", "wait 1");
                Assert.Null(game.Host.Find(Confirm + "btn_ok"));
                game.Run("click " + PostPopup + "btn_lock", "wait 1");
                ClickMail(game, "환영합니다");
                game.Run("click " + PostPopup + "btn_delete", "wait 1", "click " + Confirm + "btn_ok", "wait 2");
                Assert.DoesNotContain(Me(game).List("postbox_tbl"), m => (string)m["subject"] == "환영합니다");
                // The mail is gone from the server and the list is down to three cells.
                Assert.Equal(3, game.Host.Find(PostItems).transform.childCount);
            }
        }

        [Fact]
        public void PostBoxBulkLockAndDeleteAllKeepUnreadAndHeldMail()
        {
            using (var game = AtHome("bulk"))
            {
                game.Run("click " + Main + "ui_group/ui_menu/btn_3", "wait 2");
                // The top cell's title is read and checked not to be the gold mail, so the two
                // subjects read below are different mails.
                string first = game.Host.Find(PostItems + "/postBoxItem(Clone)/title").GetComponent<UILabel>().text;
                Assert.NotEqual("시작 지원 골드", first);
                foreach (var subject in new[] { first, "시작 지원 골드" })
                {
                    ClickMail(game, subject);
                    game.Run("click " + PostPopup + "btn_ok", "wait 3");
                }

                // The first cell is checked and locked in one request; delete all then takes only the read mail that is free.
                game.Run("click " + PostItems + "/postBoxItem(Clone)/btn_check", "click " + PostList + "btn_lock", "wait 2");
                Assert.True((bool)Mail(game, first)["is_hold"]);
                // Delete all removes only mail that is read and not held. Of four mails the gold
                // one goes, the held first one stays, and three remain.
                game.Run("click " + PostList + "btn_delete_all", "wait 1", "click " + Confirm + "btn_ok", "wait 2");
                var left = Me(game).List("postbox_tbl").Select(m => (string)m["subject"]).ToList();
                Assert.Equal(3, left.Count);
                Assert.DoesNotContain("시작 지원 골드", left);
                Assert.Contains(first, left);
                Assert.Equal(3, game.Host.Find(PostItems).transform.childCount);
            }
        }

        // ---- coupon

        [Fact]
        public void CouponPageClosesAndThePostBoxIsReadAgain()
        {
            using (var game = AtHome("coupon"))
            {
                // The menu's coupon button opens a web view whose address carries the account oid.
                game.Run("click " + Bottom + "btn_menu", "wait 2", "click UI Root/ui_global_navigation/ui_gnb_title/ui_pattern/btn_coupon", "wait 1");
                Assert.Equal("http://help.example/Coupon/?u=" + Me(game).Oid, WebViewObject.LastUrl);

                // The coupon page gives its reward by mail on the server.
                Me(game).List("postbox_tbl").Add(new JObject((JObject)Mail(game, "환영합니다")) { ["postbox_oid"] = 42L, ["subject"] = "쿠폰 보상" });
                // Closing the web view removes it and makes the client read the post box again, so
                // the new mail reaches AppManager's list.
                game.Run("click UI Root/WebViewObject_root/WebViewObject/btn_close", "wait 2");
                Assert.Empty(WebViewObject.LiveViews);
                Assert.Contains(Singleton<AppManager>.Instance.postBoxDataList, p => p.subject == "쿠폰 보상");
            }
        }

        // ---- exit

        [Fact]
        public void BackOnHomeAsksAndQuitsWhileBackElsewhereGoesHome()
        {
            using (var game = AtHome("exit"))
            {
                // Escape from the achievement layer returns home without asking.
                game.Run("click " + Main + "ui_group/ui_menu/btn_2", "wait 2", "key escape", "wait 2");
                Assert.Equal(GNBLayerMode.GNB_Main, Layer);
                Assert.Null(game.Host.Find(Confirm + "btn_ok"));

                // Escape on home asks whether to quit; cancel leaves the host running, and ok sets
                // Quit.
                game.Run("key escape", "wait 1");
                Assert.Contains("popupText \"게임을 종료하시겠습니까?\"", game.Host.Show(Confirm.TrimEnd('/')));
                game.Run("click " + Confirm + "btn_cancel", "wait 1");
                Assert.False(game.Host.Quit);

                game.Run("key escape", "wait 1", "click " + Confirm + "btn_ok");
                Assert.True(game.Host.Quit);
            }
        }
    }
}
