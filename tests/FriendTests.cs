/*
 * Tests the friend screens of the game client against the server's account store. The player acts
 * through clicks, while the other accounts are made and send their requests by calling the server
 * directly. Status reads a friend_tbl row from the store for either side of a pair, so each test
 * can check that both accounts' rows agree after an action. Me is the oid of the logged-in player
 * as the client holds it; it serves as the target of incoming requests and as an owner in Status.
 */
using System.Linq;
using GameServer;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>Friends: search and request, the lists and incoming requests, invite.
    /// The other accounts are made and act through the server's own API, as a second player's client would.</summary>
    public class FriendTests
    {
        /// <summary>
        /// Scene paths of the friend screens; Bottom, SearchPopup and Detail end in a slash so a
        /// child's name can be appended.
        /// </summary>
        private const string Bottom = "UI Root/ui_global_navigation/ui_gnb_bottom/";
        private const string SearchPopup = "UI Root/ui_popup_friend_search_root/ui_popup_friend_search/";
        private const string RequestItem = "UI Root/ui_friend_request_list/ui_list/ui_scroll/contents/friendItem(Clone)";
        private const string FriendItem = "UI Root/ui_friend_list/ui_list/ui_scroll/contents/friendItem(Clone)";
        private const string Detail = "UI Root/ui_popup_unit_detail_friend_root/ui_popup_unit_detail_friend/";

        /// <summary>A new guest on the main screen, past the notice and attendance popups, on the friend tab.</summary>
        private static Game AtFriendTab(string nickname)
        {
            var game = Game.AtMain(nickname);
            game.PastEntryPopups();
            game.Run("click " + Bottom + "btn_friend", "wait 2");
            return game;
        }

        /// <summary>Another player's new account.</summary>
        private static Account OtherPlayer(Game game, string nickname)
        {
            // The account is made with no platform link, then looked up in the store by the oid
            // that the answer's account_tbl gives.
            var answer = game.Host.Server.Call(new JObject { ["CMD"] = "ACCOUNT_CREATE", ["nickname"] = nickname, ["device_id"] = nickname, ["account_platform"] = "account_none", ["account_platform_Id"] = "" });
            return game.Host.Server.Store.Find((long)answer["account_tbl"]["user_oid"]);
        }

        private static void RequestFrom(Game game, Account other, long to)
        {
            // The request is sent as the other account, as its client would send it; the test
            // stops here unless the server's result flag is true.
            var answer = Game.Call(game.Host.Server, other, "SET_FRIEND_REQUEST", new JObject { ["friend_oid"] = to });
            Assert.True((bool)answer["res_result"]["result"]);
        }

        private static long Me
        {
            // Read anew at each use from the client's user info.
            get { return Singleton<AppManager>.Instance.userInfo.user_oid; }
        }

        private static string Status(Game game, long owner, long friend)
        {
            // Null when owner has no row for friend; with several rows, the first is taken.
            var row = game.Host.Server.Store.Find(owner).List("friend_tbl").FirstOrDefault(r => (long)r["friend_oid"] == friend);
            return row == null ? null : (string)row["status"];
        }

        private static void Search(Game game, string id)
        {
            // The id is typed into the popup's touch area, then OK starts the search.
            game.Run("type " + SearchPopup + "bg/toucharea " + id, "click " + SearchPopup + "btn_ok", "wait 2");
        }

        [Fact]
        public void SearchFindsTheOtherAccountAndSendsItARequest()
        {
            using (var game = AtFriendTab("alpha"))
            {
                long beta = OtherPlayer(game, "beta").Oid;
                // btn_01 of the friend tab opens the search popup that Search fills in.
                game.Run("click UI Root/ui_gnb_friend/btn_group/btn_01", "wait 2");
                Search(game, beta.ToString());
                Assert.Contains("nickname \"beta\"", game.Host.Show("UI Root/ui_friend_search"));

                game.Run("click UI Root/ui_friend_search/btn_request", "wait 1",
                    "click UI Root/ui_popup_friend_request_root/ui_popup_friend_request/btn_ok", "wait 2");

                // The sender's row reads Wait and the receiver's reads Request, and the receiver
                // is flagged to refresh its friends at its next sync.
                Assert.Equal("Wait", Status(game, Me, beta));
                Assert.Equal("Request", Status(game, beta, Me));
                Assert.NotNull(game.Host.Server.Store.Find(beta).Data["sync"]["is_sync_friend"]);
                Assert.Contains(Singleton<DataManager>.Instance.GetGameText("text_friend_invite_ok"), game.Host.Show("UI Root/ui_popup_simplemessage_root"));
            }
        }

        [Fact]
        public void SearchTurnsAwayYourOwnIdShortIdsLettersAndUnknownIds()
        {
            using (var game = AtFriendTab("alpha"))
            {
                game.Run("click UI Root/ui_gnb_friend/btn_group/btn_01", "wait 2");
                string noMatch = Singleton<DataManager>.Instance.GetGameText("text_friend_id_no_match");

                // your own id: the search popup opens again, nothing is searched
                Search(game, Me.ToString());
                Assert.NotNull(game.Host.Find(SearchPopup + "btn_ok"));
                Assert.Null(game.Host.Find("UI Root/ui_popup_simplemessage_root"));
                // The result screen has no row, so nothing was found or sent.
                Assert.DoesNotContain("friendItem(Clone)", game.Host.Show("UI Root/ui_friend_search"));

                // letters are not typed into the id field: an empty id, no match
                Search(game, "abc");
                Assert.Contains(noMatch, game.Host.Show("UI Root/ui_popup_simplemessage_root"));
                game.Run("click UI Root/ui_popup_simplemessage_root/ui_popup_simplemessage/btn_ok", "wait 1");

                // an id too large for an int: the same notice, the popup does not stay stuck
                Search(game, "123456789012");
                Assert.Contains(noMatch, game.Host.Show("UI Root/ui_popup_simplemessage_root"));
                game.Run("click UI Root/ui_popup_simplemessage_root/ui_popup_simplemessage/btn_ok", "wait 1");

                // an id under 10000000: no match without asking the server
                Search(game, "9999999");
                Assert.Contains(noMatch, game.Host.Show("UI Root/ui_popup_simplemessage_root"));
                game.Run("click UI Root/ui_popup_simplemessage_root/ui_popup_simplemessage/btn_ok", "wait 1");

                // an id no account has: the server refuses, the same notice
                Search(game, "99999999");
                Assert.Contains(noMatch, game.Host.Show("UI Root/ui_popup_simplemessage_root"));
                // None of the refused searches left a friend row for the player.
                Assert.Empty(game.Host.Server.Store.Find(Me).List("friend_tbl"));
            }
        }

        [Fact]
        public void ASecondRequestToTheSameAccountIsRefused()
        {
            using (var game = AtFriendTab("alpha"))
            {
                long beta = OtherPlayer(game, "beta").Oid;
                // Two passes through search and request; only the first pass's success message is
                // dismissed, so the second pass ends on the refusal.
                for (int i = 0; i < 2; i++)
                {
                    game.Run("click UI Root/ui_gnb_friend/btn_group/btn_01", "wait 2");
                    Search(game, beta.ToString());
                    game.Run("click UI Root/ui_friend_search/btn_request", "wait 1",
                        "click UI Root/ui_popup_friend_request_root/ui_popup_friend_request/btn_ok", "wait 2");
                    if (i == 0)
                        game.Run("click UI Root/ui_popup_simplemessage_root/ui_popup_simplemessage/btn_ok", "wait 2");
                }

                // The refusal is the server's text 2303 in the OK popup, and each side still holds
                // just one row.
                Assert.Contains(Singleton<DataManager>.Instance.GetServerText(2303, null), game.Host.Show("UI Root/ui_popup_common_ok_root"));
                Assert.Single(game.Host.Server.Store.Find(Me).List("friend_tbl"));
                Assert.Single(game.Host.Server.Store.Find(beta).List("friend_tbl"));
            }
        }

        [Fact]
        public void AnIncomingRequestIsAcceptedFromTheRequestList()
        {
            using (var game = AtFriendTab("alpha"))
            {
                var beta = OtherPlayer(game, "beta");
                long betaOid = beta.Oid;
                // beta sends its request through the server, so the player only has to answer it.
                RequestFrom(game, beta, Me);

                // btn_03 opens the list of incoming requests.
                game.Run("click UI Root/ui_gnb_friend/btn_group/btn_03", "wait 2");
                Assert.Contains("nickname \"beta\"", game.Host.Show("UI Root/ui_friend_request_list"));
                game.Run("click " + RequestItem, "wait 1",
                    "click UI Root/ui_popup_friend_acceptance_root/ui_popup_friend_acceptance/btn_ok", "wait 2");

                // Accepting turns both rows to Complete and flags beta's sync so its friend list
                // is refreshed.
                Assert.Equal("Complete", Status(game, Me, betaOid));
                Assert.Equal("Complete", Status(game, betaOid, Me));
                Assert.NotNull(game.Host.Server.Store.Find(betaOid).Data["sync"]["is_sync_friend"]);

                // no requests left: the notice, then back to the friend tab and on to the friend list
                game.Run("click UI Root/ui_popup_Ok_root/ui_popup_Ok/btn_ok", "wait 2",
                    "click UI Root/ui_gnb_friend/btn_group/btn_02", "wait 2");
                string list = game.Host.Show("UI Root/ui_friend_list");
                Assert.Contains("nickname \"beta\"", list);
                // amount is the friend count the list shows: 1 after one accept.
                Assert.Contains("amount \"1\"", list);
            }
        }

        [Fact]
        public void RequestsAreRejectedOneByOneOrAllAtOnce()
        {
            using (var game = AtFriendTab("alpha"))
            {
                var others = new[] { OtherPlayer(game, "beta"), OtherPlayer(game, "gamma"), OtherPlayer(game, "delta") };
                foreach (var other in others)
                    RequestFrom(game, other, Me);

                game.Run("click UI Root/ui_gnb_friend/btn_group/btn_03", "wait 2",
                    "click " + RequestItem, "wait 1",
                    "click UI Root/ui_popup_friend_acceptance_root/ui_popup_friend_acceptance/btn_denial", "wait 2");
                // Rejecting the first request removes one of the player's three rows and the
                // rejected sender's row, so exactly one of the three senders has none.
                Assert.Equal(2, game.Host.Server.Store.Find(Me).List("friend_tbl").Count);
                Assert.Equal(1, others.Count(o => Status(game, o.Oid, Me) == null));

                // On this screen the title bar's btn_sort, after the OK/Cancel confirm, rejects
                // all remaining requests; afterwards neither side keeps a row.
                game.Run("click UI Root/ui_global_navigation/ui_gnb_title/ui_pattern/btn_sort", "wait 1",
                    "click UI Root/ui_popup_OkCancel_root/ui_popup_OkCancel/btn_ok", "wait 2");
                Assert.Empty(game.Host.Server.Store.Find(Me).List("friend_tbl"));
                Assert.All(others, o => Assert.Empty(o.List("friend_tbl")));
            }
        }

        [Fact]
        public void AFriendIsMadeAFavouriteAndDeletedButNotTheLastOne()
        {
            using (var game = AtFriendTab("alpha"))
            {
                var beta = OtherPlayer(game, "beta");
                var gamma = OtherPlayer(game, "gamma");
                RequestFrom(game, beta, Me);
                RequestFrom(game, gamma, Me);
                game.Run("click UI Root/ui_gnb_friend/btn_group/btn_03", "wait 2");
                // Two accepts, each on the first row left in the request list.
                for (int i = 0; i < 2; i++)
                    game.Run("click " + RequestItem, "wait 1", "click UI Root/ui_popup_friend_acceptance_root/ui_popup_friend_acceptance/btn_ok", "wait 2");
                game.Run("click UI Root/ui_popup_Ok_root/ui_popup_Ok/btn_ok", "wait 2",
                    "click UI Root/ui_gnb_friend/btn_group/btn_02", "wait 2");
                Assert.Contains("amount \"2\"", game.Host.Show("UI Root/ui_friend_list"));

                // favourite: kept in the player's prefs, shown on the row
                game.Run("click " + FriendItem, "wait 1");
                // The detail popup shows the id with group commas; the text between the first pair
                // of quotes is taken with its commas removed, so id "10,000,002" would give
                // 10000002.
                long first = long.Parse(game.Host.Show(Detail + "ui_top/id").Split('"')[1].Replace(",", ""));
                game.Run("click " + Detail + "btn_select", "wait 1");
                Assert.True(Singleton<DataManager>.Instance.GetNewFriendData(first).MyFavorites);
                Assert.Contains("ui_favorites", game.Host.Show("UI Root/ui_friend_list"));

                // delete one of two
                game.Run("click " + FriendItem, "wait 1", "click " + Detail + "btn_close", "wait 1",
                    "click UI Root/ui_popup_OkCancel_root/ui_popup_OkCancel/btn_ok", "wait 2");
                // btn_close in the detail popup deletes after the OK/Cancel confirm: both rows of
                // the pair are gone and the count drops from 2 to 1.
                Assert.Null(Status(game, Me, first));
                Assert.Null(Status(game, first, Me));
                Assert.Contains("amount \"1\"", game.Host.Show("UI Root/ui_friend_list"));

                // the last friend stays: a notice, no server call
                game.Run("click " + FriendItem, "wait 1", "click " + Detail + "btn_close", "wait 1");
                // For the last friend there is no confirm, only the notice, and the player's
                // single row is kept.
                Assert.Contains(Singleton<DataManager>.Instance.GetGameText("text_friend_delete_enable"), game.Host.Show("UI Root/ui_popup_Ok_root"));
                Assert.Single(game.Host.Server.Store.Find(Me).List("friend_tbl"));
            }
        }

        [Fact]
        public void TheInviteScreenSharesTheInvitationLinkThroughLine()
        {
            using (var game = AtFriendTab("alpha"))
            {
                // the tab's btn_00 is hidden by the code; its handler opens the invite screen
                game.Run("send UI Root/ui_gnb_friend OnClickButton00", "wait 2",
                    "click UI Root/ui_friend_invite/btn_group/btn_00", "wait 1");
                // The last URL the game asked to open is the share link.
                string url = UnityEngine.Application.OpenedURLs.Last();
                Assert.StartsWith("http://line.me/R/msg/text/?", url);
                // The invitation path, with the player's oid and f=Line, is compared in escaped
                // form, as the link carries it inside its text.
                Assert.Contains(UnityEngine.WWW.EscapeURL("/Invitation/?i=" + Me + "&f=Line"), url);
            }
        }
    }
}
