/*
 * These xUnit tests drive the client through the collection screens. Each test starts a guest on
 * the main screen with UnitTests.AtMain, optionally seeding the server account first. It then runs
 * click, wait and drag scripts through Game.Run and asserts either on the text dump that Host.Show
 * returns or on client singletons such as DataManager. Book and emblem slots are located by the
 * character they show rather than by a fixed path, so a re-sort does not break a lookup.
 * WithBanner adds a main banner to the server's banner table so that screens with no menu entry
 * can be reached by tapping it.
 */
using System;
using System.Linq;
using GameServer;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The collection: the unit book with its sort and the prologue replay, the team emblems, the mini-novels,
    /// and the cube and luck-sphere screens that only a banner naming their layer opens.
    /// </summary>
    public class CollectionTests
    {
        /// <summary>
        /// Main menu button that opens the collection screen; the tests tap it first and then pick
        /// a tab under Collection.
        /// </summary>
        private const string Home = "UI Root/ui_gnb_main/ui_group/ui_menu/btn_1";
        private const string Collection = "UI Root/ui_collection/";
        private const string Book = "UI Root/ui_unit_book";
        /// <summary>
        /// Kept with a trailing slash so child names can be appended; where the title bar itself is
        /// dumped, the slash is trimmed off first.
        /// </summary>
        private const string Title = "UI Root/ui_global_navigation/ui_gnb_title/";
        private const string Novels = "UI Root/ui_mini_novel/ui_contents/ui_scroll/";
        private const string NovelView = "UI Root/ui_popup_novelview_root/ui_popup_novelview/";

        /// <summary>The path of the book or emblem slot showing this character under root.</summary>
        private static string SlotOfCharacter(Game game, string root, int charId)
        {
            // SlotOf is given a predicate on the unit data, so the slot is found by character id
            // wherever the current sort has placed it.
            return UnitTests.SlotOf(game, root, u => u.char_id == charId);
        }

        [Fact]
        public void TheBookShowsTheCollectedCharactersSortsThemByGradeAndOpensTheirDetail()
        {
            using (var game = UnitTests.AtMain("book1"))
            {
                // Home, then the collection's first tab (btn_00), which opens the unit book; each
                // wait lets the screen change settle before the next step reads it.
                game.Run("click " + Home, "wait 2", "click " + Collection + "btn_group/btn_00", "wait 2");
                string book = game.Host.Show(Book);
                // This account's book shows three characters collected out of five.
                Assert.Contains("amount \"3\"", book);
                Assert.Contains("amount_max \"/5\"", book);
                // Character 1004 is not owned, so its slot shows the empty book_none look, while
                // the owned 1002 shows book_frame.
                Assert.Contains("unit book_none", game.Host.Show(SlotOfCharacter(game, Book, 1004)));
                Assert.Contains("unit book_frame", game.Host.Show(SlotOfCharacter(game, Book, 1002)));

                // Opens the sort popup, picks entry 8 of group_sort and confirms with btn_change;
                // the sort button then carries that mode's name.
                game.Run("click " + Title + "ui_pattern/btn_sort", "wait 1",
                    "click UI Root/ui_popup_unit_book_sort_root/ui_popup_unit_book_sort/group_sort/8",
                    "click UI Root/ui_popup_unit_book_sort_root/ui_popup_unit_book_sort/btn_change", "wait 1");
                Assert.Contains("name \"등급\"", game.Host.Show(Title + "ui_pattern/btn_sort"));
                // GetComponentsInChildren returns the group header labels in hierarchy order, so
                // the array is the on-screen order: the R group comes before the N group.
                var headers = game.Host.Find(Book).GetComponentsInChildren<UILabel>().Where(l => l.name == "label").Select(l => l.text).ToArray();
                Assert.Equal(new[] { "R", "N" }, headers);

                // By mutation: the one character with a mutation, then the other four under a header of their own.
                game.Run("click " + Title + "ui_pattern/btn_sort", "wait 1",
                    "click UI Root/ui_popup_unit_book_sort_root/ui_popup_unit_book_sort/group_sort/11",
                    "click UI Root/ui_popup_unit_book_sort_root/ui_popup_unit_book_sort/btn_change", "wait 1");
                // Because && binds tighter than ||, this keeps every "label" plus only those
                // "count" labels whose parent is "ui". Each group's count therefore comes before
                // its header, giving the sequence 1, header, 4, header.
                headers = game.Host.Find(Book).GetComponentsInChildren<UILabel>().Where(l => l.name == "label" || l.name == "count" && l.transform.parent.name == "ui")
                    .Select(l => l.text).ToArray();
                Assert.Equal(new[] { "1", "변이", "4", "없음" }, headers);

                // An unknown character takes no tap; a collected one opens its detail.
                game.Run("click " + SlotOfCharacter(game, Book, 1005), "wait 1");
                Assert.Null(game.Host.Find("UI Root/ui_popup_unit_detail_root"));
                game.Run("click " + SlotOfCharacter(game, Book, 1002), "wait 1");
                Assert.Contains("unit_name \"벤\"", game.Host.Show("UI Root/ui_popup_unit_detail_root/ui_popup_unit_detail/ui_content/unit_name"));
                // The sort mode is a static setting that outlives this game, so it is set back to
                // level order for the tests that run after this one.
                UIPopupUnitSort.SortMode = UnitSortMode.Level;
            }
        }

        [Fact]
        public void AnEvolvedCharacterReachesTheBookThroughTheCollectionSync()
        {
            // Filled in by the setup lambda, which runs on the server account before the client
            // starts, so the oid is known by the time the test clicks.
            long top = 0;
            using (var game = UnitTests.AtMain("book2", (server, me) =>
            {
                // The first copy of 1001 is the one to evolve. The exp is written to the last unit
                // in the list, which at that moment is this copy, before a second 1001 is added.
                top = UnitTests.Oid(server.AddUnit(me, 1001));
                me.List("unit_tbl").Last()["unit_total_exp"] = 43500;
                server.AddUnit(me, 1001);
            }))
            {
                // Unit tab, then unit menu btn_03 (the unit list); the second step selects the
                // seeded unit by its oid.
                game.Run("click " + UnitTests.Tab + "btn_unit", "wait 2", "click " + UnitTests.UnitMenu + "btn_03", "wait 2");
                game.Run("click " + UnitTests.SlotOf(game, UnitTests.List, top), "wait 2");
                game.Run("click UI Root/ui_evolution_upgrade/btn_upgrade", "wait 1",
                    "click UI Root/ui_popup_common_with_icon_root/ui_popup_common_with_icon/btn_pop_yellow", "wait 3");
                // After the evolution's confirm, DataManager's collection list already has 1004 in
                // the Get state, before the book is opened.
                Assert.Contains(Singleton<DataManager>.Instance.collectionList, c => c.unit_table_index == 1004 && c.unit_state == CollectionState.Get);

                // The result illustration takes a tap once it has faded in; then the unit tab's collection button.
                game.Run("click UI Root/ui_popup_enchant_ani_root/ui_popup_enchant_ani/btn_skip", "wait 5",
                    "click UI Root/ui_popup_unit_evolutionillust_root/ui_popup_unit_evolutionillust", "wait 2",
                    "click " + UnitTests.Tab + "btn_main", "wait 2", "click " + UnitTests.Tab + "btn_unit", "wait 2",
                    "click " + UnitTests.UnitMenu + "btn_08", "wait 2", "click " + Collection + "btn_group/btn_00", "wait 2");
                // The book count now includes 1004, and its slot has turned from empty to framed.
                Assert.Contains("amount \"4\"", game.Host.Show(Book));
                Assert.Contains("unit book_frame", game.Host.Show(SlotOfCharacter(game, Book, 1004)));
            }
        }

        [Fact]
        public void ThePrologueReplaysAndReturnsToTheCollection()
        {
            using (var game = UnitTests.AtMain("prolog1"))
            {
                // Collection button btn_03 replays the prologue; WaitFor blocks until the prologue
                // UI clone exists, so the skip click that follows has a target.
                game.Run("click " + Home, "wait 2", "click " + Collection + "btn_group/btn_03");
                game.WaitFor("PrologueScene/ui_prologue_kr(Clone)");
                // The 8-second wait covers the scene change back to the main scene's collection
                // screen.
                game.Run("click PrologueScene/ui_prologue_kr(Clone)/skip_object/btn_skip", "wait 8");
                Assert.NotNull(game.Host.Find(Collection + "btn_group"));
                Assert.Contains("ui_title_sub \"도감\"", game.Host.Show(Title.TrimEnd('/')));
                Assert.Equal(TutorialLevel.MAX, (int)Game.Me(game).User["tutorial_level"]);   // a replay is no tutorial
            }
        }

        [Fact]
        public void AnEmblemShowsItsTeamsUnitsByGradeOwnedOrNot()
        {
            using (var game = UnitTests.AtMain("emblem1"))
            {
                // Collection tab btn_01 opens the emblem list; its dump names the three teams
                // checked below.
                game.Run("click " + Home, "wait 2", "click " + Collection + "btn_group/btn_01", "wait 2");
                string emblems = game.Host.Show("UI Root/ui_gnb_emblem");
                Assert.Contains("name \"블랙쉽\"", emblems);
                Assert.Contains("name \"블랙캣\"", emblems);
                Assert.Contains("name \"아카키\"", emblems);

                // The cell named 1 opens its team's emblem info, whose title bar then carries that
                // team's name.
                game.Run("click UI Root/ui_gnb_emblem/ui_list/ui_scroll/contents/1", "wait 2");
                const string Info = "UI Root/ui_gnb_emblem_info";
                Assert.Contains("ui_title_sub \"블랙쉽\"", game.Host.Show(Title.TrimEnd('/')));
                string info = game.Host.Show(Info);
                // The info lists two bonus tiers for the team, at 5% and 10%.
                Assert.Contains("label \"블랙쉽 유닛의 공격력이 5% 증가합니다.\"", info);
                Assert.Contains("label \"블랙쉽 유닛의 공격력이 10% 증가합니다.\"", info);
                // The team's members are shown whether owned or not: 1001 is framed and 1004 is
                // empty, and tapping an owned one opens its unit detail.
                Assert.Contains("unit book_frame", game.Host.Show(SlotOfCharacter(game, Info, 1001)));
                Assert.Contains("unit book_none", game.Host.Show(SlotOfCharacter(game, Info, 1004)));
                game.Run("click " + SlotOfCharacter(game, Info, 1001), "wait 1");
                Assert.Contains("unit_name \"아린\"", game.Host.Show("UI Root/ui_popup_unit_detail_root/ui_popup_unit_detail/ui_content/unit_name"));
            }
        }

        [Fact]
        public void ANovelOpensTurnsItsPageAndStaysReadAfterTheNextLogin()
        {
            // Kept outside the first using block so that the second Game can start on the same
            // data directory, as a later login would.
            string dir;
            using (var game = UnitTests.AtMain("novel1"))
            {
                dir = game.DataDir;
                // The home menu badge and the collection screen's badge both count four new
                // novels.
                Assert.Contains("notice_count \"4\"", game.Host.Show(Home));
                game.Run("click " + Home, "wait 2");
                Assert.Contains("noti_collection \"4\"", game.Host.Show("UI Root/ui_collection"));
                game.Run("click " + Collection + "btn_group/btn_02", "wait 2");
                // The team on cover_0 shows two of two stories, with the color markup left in the
                // text.
                Assert.Contains("ui_count \"2[00D8FF]/2[-]\"", game.Host.Show(Novels + "ui_team/ui_list/cover_0"));

                // The black cat team has one story: its cover opens it.
                game.Run("click " + Novels + "ui_team/ui_list/cover_1/ui_frame", "wait 2");
                // The page bar reads 0 of 1 until a page is turned; the leftward drag from x 600
                // to x 100 turns to page 1.
                Assert.Contains("ui_page_num \"0 [737373FF]/ 1[-]\"", game.Host.Show(NovelView + "ui_top/ui_page_bar"));
                game.Run("drag 600 640 100 640", "wait 2");
                string page = game.Host.Show(NovelView + "ui_contents");
                Assert.Contains("ui_title \"벤의 마법 수업\"", page);
                Assert.Contains("벤은 물방울 하나로 수업을 시작했다.", page);
                Assert.Contains("ui_page_num \"1 [737373FF]/ 1[-]\"", game.Host.Show(NovelView + "ui_top/ui_page_bar"));
                game.Run("click " + NovelView + "ui_top/btn_close", "wait 2");
                Assert.Null(game.Host.Find("UI Root/ui_popup_novelview_root"));
                Assert.Contains("ui_thumbnail", game.Host.Show(Novels + "ui_history/ui_list/ui_thumbnail_0"));
                Assert.DoesNotContain("ui_new", game.Host.Show(Novels + "ui_team/ui_list/cover_1"));
                // Reading one story lowers the new-novel count from four to three, and that cover
                // loses its new mark.
                Assert.Equal(3, Singleton<DataManager>.Instance.GetNovelNewCount());

                // The black sheep team has two: its cover opens the team's list.
                game.Run("click " + Novels + "ui_team/ui_list/cover_0/ui_frame", "wait 2");
                Assert.NotNull(game.Host.Find("UI Root/ui_mini_novel_team"));
                // A team with two stories opens a list screen holding one thumbnail per story
                // instead of the viewer.
                Assert.Equal(2, game.Host.Find("UI Root/ui_mini_novel_team").GetComponentsInChildren<UINovelThumbnail>().Length);
            }
            // A fresh client on the saved directory; it waits past the intro, taps its background
            // and waits for the main screen.
            using (var game = new Game(dir))
            {
                game.Run("wait 5", "click UI Root/ui_intro/ui_background");
                game.WaitFor("UI Root/ui_gnb_main");
                game.Run("wait 2");
                // The count is still three after the restart, so the read state was kept, and the
                // personal history holds only story 201.
                Assert.Equal(3, Singleton<DataManager>.Instance.GetNovelNewCount());
                Assert.Equal(201, Singleton<DataManager>.Instance.GetNovelPersonHistoryList().Single());
            }
        }

        /// <summary>A new guest whose server also gives a main banner opening the named layer (BannerAction.Scene).</summary>
        private static Game WithBanner(string nickname, string layer, Action<Server, Account> setup = null)
        {
            // AtMain's third argument edits server tables before start. It adds banner 99 in the
            // main area with the Scene action, the layer name as its value, and a window from
            // yesterday to tomorrow so it is live now. Because AtMain requires a setup action, a
            // missing setup becomes a no-op.
            var game = UnitTests.AtMain(nickname, setup ?? ((server, me) => { }), server => server.Table("ExportBanner").Add(new JObject
            {
                ["no"] = 99, ["area"] = "main_area", ["resource_url"] = "http://game.example/banners/test.png",
                ["type_id"] = (int)BannerAction.Scene, ["value"] = layer,
                ["startdate"] = DateTime.Now.AddDays(-1), ["enddate"] = DateTime.Now.AddDays(1),
            }));
            // The path is built from the last child of the banner wrap, and that cell is the one
            // tapped.
            var banner = game.Host.Find("UI Root/ui_gnb_main/ui_group/ui_banner/ui_scroll/ui_wrap").transform;
            string last = "UI Root/ui_gnb_main/ui_group/ui_banner/ui_scroll/ui_wrap/" + banner.GetChild(banner.childCount - 1).name;
            // The first tap brings the banner to the centre, the second runs it.
            game.Run("click " + last, "click " + last, "wait 2");
            // The caller owns the returned game and disposes it in its using block.
            return game;
        }

        [Fact]
        public void ABannerOpensTheCubeScreensWhichListTheAccountsCubes()
        {
            // Seeds one cube with table index 101 at upgrade 2, taking a fresh oid from the server
            // store.
            using (var game = WithBanner("cube1", "Unit_Sphere", (server, me) =>
                me.List("cube_tbl").Add(new JObject { ["cube_id"] = server.Store.NextOid(), ["cube_table_index"] = 101, ["cube_upgrade"] = 2 })))
            {
                Assert.NotNull(game.Host.Find("UI Root/ui_unit_sphere"));
                Assert.Contains("ui_title_sub \"큐브\"", game.Host.Show(Title.TrimEnd('/')));
                // From the sphere screen, btn_00 opens the cube category screen.
                game.Run("click UI Root/ui_unit_sphere/btn_group/btn_00", "wait 2");
                const string Cubes = "UI Root/ui_unit_cube_category/";
                // The piece tab: one cell per piece of ExportCubePiece (the counts are the client's own random ones).
                Assert.Equal(20, Singleton<DataManager>.Instance.GetCubePieceDataList().Count);
                Assert.Contains("ui_piece_icon (cube_piece_fire_n)", game.Host.Show(Cubes + "ui_list"));
                // Switching to the cube category lists the seeded cube with its "+2" and no piece
                // icons.
                game.Run("click " + Cubes + "ui_category/cube", "wait 1");
                string cubes = game.Host.Show(Cubes + "ui_list");
                Assert.Contains("ui_upgrade \"+2\"", cubes);
                Assert.DoesNotContain("ui_piece_icon", cubes);
            }
        }

        [Fact]
        public void TheCubeUnitListPutsTheUnitsWithACubeApartFromThoseWaitingForOne()
        {
            // Equips cube 101 on the account's first unit. The unit list then splits into groups
            // of two and one, which are read from each group's category count.
            using (var game = WithBanner("cube2", "Cube_UnitSelectList", (server, me) => me.List("unit_tbl")[0]["unit_equip_cubeid"] = 101))
            {
                const string Groups = "UI Root/ui_unit_list_cube/ui_list/ui_scroll/";
                Assert.Contains("count \"2\"", game.Host.Show(Groups + "ui_group1/ui_category"));
                Assert.Contains("count \"1\"", game.Host.Show(Groups + "ui_group2/ui_category"));
            }
        }

        [Fact]
        public void ALuckSphereWithEnoughLuckBecomesALuckyGem()
        {
            long sphere = 0;
            using (var game = WithBanner("sphere1", "Unit_LuckSphereList", (server, me) =>
            {
                // A luck sphere unit (1801) is given 12 luck points.
                sphere = UnitTests.Oid(server.AddUnit(me, 1801));
                me.List("unit_tbl").Last()["unit_luck_point"] = 12;
            }))
            {
                var me = Game.Me(game);
                game.Run("click " + UnitTests.SlotOf(game, UnitTests.List, sphere), "wait 2");
                const string Change = "UI Root/ui_luck_sphere/";
                // The screen shows 12 against a requirement of 10, colored to show it is met.
                Assert.Contains("luck_point \"12[A8FF00FF]/10\"", game.Host.Show(Change + "luck_point"));
                // btn_ok, then the OkCancel confirm; the wait lets the server answer replace the
                // unit list.
                game.Run("click " + Change + "btn_ok", "wait 1", "click UI Root/ui_popup_OkCancel_root/ui_popup_OkCancel/btn_ok", "wait 2");

                var units = me.List("unit_tbl");
                // The sphere's oid is gone, and a single 1802 unit carries the same 12 luck
                // points.
                Assert.DoesNotContain(units, u => UnitTests.Oid(u) == sphere);
                var gem = units.Single(u => (int)u["unit_table_index"] == 1802);
                Assert.Equal(12, (int)gem["unit_luck_point"]);
                // The account's gold after the change is 9500, and the change result popup is
                // open.
                Assert.Equal(9500L, (long)me.User["game_money"]);
                Assert.NotNull(game.Host.Find("UI Root/ui_popup_lucksphere_change_root"));
            }
        }
    }
}
