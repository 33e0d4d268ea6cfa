/*
 * Tests the unit tab through its UI and the server's store. AtMain resets the unit sort statics
 * and logs a guest in; with a setup, it rewrites the account in the store and logs in again, and
 * AtUnit then opens one of the tab's screens. SlotOf turns a unit on screen into a click path,
 * while Oid, Unit and FirstOf read units from the account's unit_tbl. Most tests drive a flow by
 * UI steps, then check the account in the store, the labels on screen and the client's data,
 * tracing the gold and experience numbers. The tower tests use AtMain too.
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
    /// <summary>
    /// The unit tab: team formation, enhance, over-level, evolution, mutation, the unit list with the detail
    /// popup and its lock, and selling. Units a new guest does not have yet (materials, a second grade, a unit at its top
    /// level) are put into the server's store by the test and the player logs in again, as a returning player.
    /// </summary>
    public class UnitTests
    {
        internal const string Tab = "UI Root/ui_global_navigation/ui_gnb_bottom/";
        internal const string UnitMenu = "UI Root/ui_gnb_unit/ui_list/btn_group/";
        internal const string Gold = "UI Root/ui_global_navigation/ui_gnb_top/ui_gold";
        internal const string List = "UI Root/ui_unit_list";
        internal const string Category = "UI Root/ui_unit_list_category";
        private const string Team = "UI Root/ui_unit_team/";
        private const string Upgrade = "UI Root/ui_unit_upgrade/";
        private const string OkCancel = "UI Root/ui_popup_common_OkCancel_root/ui_popup_common_OkCancel/";
        private const string IconPopup = "UI Root/ui_popup_common_with_icon_root/ui_popup_common_with_icon/";
        private const string Enchant = "UI Root/ui_popup_enchant_ani_root/ui_popup_enchant_ani/";
        /// <summary>
        /// The animation popup's skip button; the skip-option test checks that it is absent to show
        /// that no animation played.
        /// </summary>
        private const string EnchantSkip = Enchant + "btn_skip";
        private const string Detail = "UI Root/ui_popup_unit_detail_root/ui_popup_unit_detail/";
        private const string SellBottom = List + "/ui_bottom/ui_unit_sell_bottom(Clone)/";

        /// <summary>
        /// A new guest on the main screen; with a setup, the account is changed in the server's store and the player logs
        /// in again (beforeLogin changes the new server before that). The list sort is the one a fresh game starts with
        /// (the sort popup keeps its choice in statics).
        /// </summary>
        internal static Game AtMain(string nickname, Action<Server, Account> setup = null, Action<Server> beforeLogin = null)
        {
            // The sort popup keeps its choice in statics that outlive a Game, so each is set back
            // to a fresh game's value: level, descending, every element and grade, and the three
            // flags off.
            UIPopupUnitSort.SortMode = UnitSortMode.Level;
            UIPopupUnitSort.SortBy = UnitSortBy.OrderByDescending;
            UIPopupUnitSort.SortElementBitMask = UnitSortElement.ALL;
            UIPopupUnitSort.SortGradeBitMask = UnitSortGrade.ALL;
            UIPopupUnitSort.IS_HOID = UIPopupUnitSort.IS_SETTING_UNIT = UIPopupUnitSort.IS_MATERIAL = false;
            var game = Game.AtMain(nickname);
            if (setup != null)
            {
                string dir = game.DataDir;
                var server = game.Host.Server;
                // The account is found by nickname, so each test uses its own.
                setup(server, server.Store.Accounts.Single(a => (string)a.User["nickname"] == nickname));
                // Saved before the game is disposed, so that the new Game opened on the same
                // directory starts from the changed store.
                server.Store.Save();
                game.Dispose();
                game = new Game(dir);
                if (beforeLogin != null)
                    beforeLogin(game.Host.Server);
                game.Run("wait 5", "click UI Root/ui_intro/ui_background");
                game.WaitFor("UI Root/ui_gnb_main");
            }
            // Both paths end past the entry popups, so the caller starts on a clear main screen.
            game.PastEntryPopups();
            return game;
        }

        /// <summary>AtMain, then the unit tab and one of its buttons (btn_00..btn_08).</summary>
        private static Game AtUnit(string nickname, string button, Action<Server, Account> setup = null)
        {
            var game = AtMain(nickname, setup);
            // The unit tab opens a menu whose button picks the screen: as used below, btn_00 is
            // the team, btn_01 enhance, btn_02 over-level, btn_03 evolution, btn_04 mutation,
            // btn_06 the list and btn_07 the sale.
            game.Run("click " + Tab + "btn_unit", "wait 2", "click " + UnitMenu + button, "wait 2");
            return game;
        }

        /// <summary>The path of the unit slot showing this unit under root, with NAME#N where names repeat.</summary>
        internal static string SlotOf(Game game, string root, long oid)
        {
            return SlotOf(game, root, u => u.uid == oid);
        }

        /// <summary>The same for the first slot under root whose unit matches.</summary>
        internal static string SlotOf(Game game, string root, Func<UserCharacter, bool> shows)
        {
            var top = game.Host.Find(root).transform;
            // Slots without a unit are skipped; First throws when no slot under root matches.
            var slot = top.GetComponentsInChildren<UIUnitSlot>().First(s => s.userCharacter != null && shows(s.userCharacter));
            string path = "";
            // Walks up from the slot to root, putting each name in front; where active siblings
            // share a name, the index among them is added, so the second of three active
            // ui_unit_slot siblings gives /ui_unit_slot#1.
            for (var t = slot.transform; t != top; t = t.parent)
            {
                var same = Enumerable.Range(0, t.parent.childCount).Select(i => t.parent.GetChild(i))
                    .Where(c => c.name == t.name && c.gameObject.activeInHierarchy).ToList();
                path = "/" + t.name + (same.Count > 1 ? "#" + same.IndexOf(t) : "") + path;
            }
            return root + path;
        }

        internal static long Oid(JToken unit)
        {
            return (long)unit["unit_oid"];
        }

        private static JObject Unit(Account account, long oid)
        {
            // SingleOrDefault gives null once a unit is gone, which the tests use to check that it
            // was used up or sold.
            return account.List("unit_tbl").OfType<JObject>().SingleOrDefault(u => Oid(u) == oid);
        }

        private static long FirstOf(Account account, int charId)
        {
            // The first unit of the character in table order; First throws if the account has
            // none.
            return Oid(account.List("unit_tbl").First(u => (int)u["unit_table_index"] == charId));
        }

        [Fact]
        public void ASlotSetThroughThePickerIsSavedWhenTheTeamScreenIsLeft()
        {
            using (var game = AtUnit("team1", "btn_00"))
            {
                var me = Me(game);
                // The guest's 1002 unit, whose slot then shows the slot_bg_w background.
                long water = FirstOf(me, 1002);
                game.Run("click " + Team + "ui_team/btns/btn_right", "wait 1",
                    "click " + Team + "ui_team/ui_scroll/contents/teamset_01/ui_unit_group/ui_unit_slot_00", "wait 2");
                // The team changes at once on screen, but the store's second deck stays empty
                // until the screen is left.
                game.Run("click " + SlotOf(game, List, water), "wait 2");
                Assert.Contains("slot_bg_w", game.Host.Show(Team + "ui_team/ui_scroll/contents/teamset_01/ui_unit_group/ui_unit_slot_00"));
                Assert.Equal(0L, (long)me.List("deck_tbl")[1]["leader"]);

                // Leaving for the main screen saves the deck and makes team 2 the one in use.
                game.Run("click " + Tab + "btn_main", "wait 2");
                var second = me.List("deck_tbl").Single(d => (int)d["slotnum"] == 2);
                Assert.Equal(water, (long)second["leader"]);
                Assert.True((bool)second["is_use"]);
                // slotnum 1 is the first team, which is no longer in use.
                Assert.False((bool)me.List("deck_tbl").Single(d => (int)d["slotnum"] == 1)["is_use"]);
            }
        }

        [Fact]
        public void AutoFillsTheStrongestCharactersResetEmptiesAndTheComparePopupAsksBeforeASwap()
        {
            // Two units of 1004, the character auto puts first below.
            using (var game = AtUnit("team2", "btn_00", (server, me) => { server.AddUnit(me, 1004); server.AddUnit(me, 1004); }))
            {
                var me = Me(game);
                long r = FirstOf(me, 1004);
                // The first team cannot be reset; its slot 0 (1001) is replaced through the compare popup.
                Assert.False(game.Host.Find(Team + "btn_reset").GetComponent<BoxCollider2D>().enabled);
                game.Run("click " + Team + "ui_team/ui_scroll/contents/teamset_00/ui_unit_group/ui_unit_slot_00", "wait 2");
                // Slot 0 is taken, so picking r opens the compare popup, whose blue side shows r's
                // max level of 50; cancel returns to the list and changes nothing.
                game.Run("click " + SlotOf(game, List, r), "wait 1");
                Assert.Contains("ui_max_level \"50\"", game.Host.Show("UI Root/ui_popup_unit_compare_root/ui_popup_unit_compare/ui_unit_info_blue"));
                game.Run("click UI Root/ui_popup_unit_compare_root/ui_popup_unit_compare/btn_cancel", "wait 1");
                Assert.NotNull(game.Host.Find(List));
                game.Run("click " + SlotOf(game, List, r), "wait 1",
                    "click UI Root/ui_popup_unit_compare_root/ui_popup_unit_compare/btn_ok", "wait 2");
                // slot_frame_r: the slot now holds the R unit.
                Assert.Contains("slot_frame_r", game.Host.Show(Team + "ui_team/ui_scroll/contents/teamset_00/ui_unit_group/ui_unit_slot_00"));

                // On the third team: auto takes the three strongest characters (attack + hp + distance), one unit of each;
                // reset empties it again.
                game.Run("click " + Team + "ui_team/btns/btn_right", "click " + Team + "ui_team/btns/btn_right", "wait 1",
                    "click " + Team + "btn_auto", "wait 1");
                var third = Singleton<DataManager>.Instance.GetBattleTeamIndex(2);
                // One unit each of 1004, 1001 and 1003: the second 1004 is left out, and 1002 is
                // not among the three.
                Assert.Equal(new[] { 1004, 1001, 1003 }, third.GetMyUserCharacterList().Select(u => u.char_id).ToArray());
                game.Run("click " + Team + "btn_reset", "wait 1");
                Assert.Empty(third.GetMyUserCharacterList());
                // Auto again, then leaving, saves team 3 along with the first team's new leader.
                game.Run("click " + Team + "btn_auto", "wait 1", "click " + Tab + "btn_main", "wait 2");

                var decks = me.List("deck_tbl");
                Assert.Equal(r, (long)decks[0]["leader"]);
                // The saved deck's leader, unit1 and unit2 resolve through unit_tbl to the same
                // three characters.
                Assert.Equal(new[] { 1004, 1001, 1003 }, new[] { "leader", "unit1", "unit2" }.Select(s => (int)Unit(me, (long)decks[2][s])["unit_table_index"]).ToArray());
                Assert.True((bool)decks[2]["is_use"]);
            }
        }

        /// <summary>The enhance flow up to the upgrade confirm: base 1001 (the team leader), two more 1001 as materials.</summary>
        private static void PickEnhance(Game game, long baseOid, params long[] materials)
        {
            // The base is opened from the list; mat_slot_0 opens the category list, where each
            // material is clicked, and btn_sale there confirms the choice.
            game.Run("click " + SlotOf(game, List, baseOid), "wait 2",
                "click " + Upgrade + "ui_material_unit/mat_amount_01/mat_slot_0", "wait 2");
            foreach (var m in materials)
                game.Run("click " + SlotOf(game, Category, m));
            game.Run("click " + Category + "/ui_bottom/ui_unit_upgrade_bottom(Clone)/btn_sale", "wait 2");
        }

        [Fact]
        public void EnhanceUsesTheMaterialsChargesTheGoldAndShowsTheResult()
        {
            long a = 0, b = 0;
            // a and b are extra 1001 units; the base is the team's own 1001.
            using (var game = AtUnit("enhance1", "btn_01", (server, me) => { a = Oid(server.AddUnit(me, 1001)); b = Oid(server.AddUnit(me, 1001)); }))
            {
                var me = Me(game);
                long baseOid = FirstOf(me, 1001);
                PickEnhance(game, baseOid, a, b);
                string info = game.Host.Show(Upgrade + "ui_material_unit");
                // Two materials at level 1 cost 200 gold and give 300 experience.
                Assert.Contains("ui_coin \"200\"", info);
                Assert.Contains("ui_exp \"+300\"", info);

                // The enhance animation plays to its end by itself and shows the success; a tap closes it.
                game.Run("click " + Upgrade + "ui_material_unit/btn_upgrade", "wait 1", "click " + OkCancel + "btn_ok", "wait 5");
                Assert.Contains("success_01", game.Host.Show(Enchant + "success"));
                // A tap on the background closes the animation, and the result popup is read
                // after.
                game.Run("click " + Enchant + "ui_bg", "wait 5");

                Assert.Null(Unit(me, a));
                Assert.Null(Unit(me, b));
                // 300 experience takes level 1 to 3; 10000 - 200 = 9800 gold, shown as 9,800 in
                // the top bar.
                Assert.Equal(300, (int)Unit(me, baseOid)["unit_total_exp"]);
                Assert.Equal(3, (int)Unit(me, baseOid)["unit_level"]);
                Assert.Equal(9800L, (long)me.User["game_money"]);
                Assert.Contains("ui_gold \"9,800\"", game.Host.Show(Gold));
                string result = game.Host.Show("UI Root/ui_popup_unit_upgrade_root");
                Assert.Contains("currentLevel \"3\"", result);
                Assert.Contains("remain_lv_exp \"300\"", result);
                // A plain success: the title and no banner of a great or super success.
                Assert.Contains("title \"강화 결과\"", result);
                Assert.DoesNotContain("success", result);
                // The client's own copy of the unit is at level 3 too.
                Assert.Equal(3, Singleton<DataManager>.Instance.GetUserCharacter(baseOid).level);
            }
        }

        [Fact]
        public void TheSkipOptionGoesStraightToTheResultAndTooLittleGoldIsRefusedByTheClient()
        {
            long a = 0, b = 0, c = 0;
            using (var game = AtMain("enhance2", (server, me) =>
            {
                a = Oid(server.AddUnit(me, 1001));
                b = Oid(server.AddUnit(me, 1001));
                c = Oid(server.AddUnit(me, 1001));
                // 250 gold: enough for two materials' 200, not for three's 300.
                me.User["game_money"] = 250;
            }))
            {
                var me = Me(game);
                long baseOid = FirstOf(me, 1001);
                // Menu, option, production, then btn_00 there turns on UpgradeSkip.
                game.Run("click " + Tab + "btn_menu", "wait 2", "click UI Root/ui_gnb_menu/ui_list/btn_group/btn_01", "wait 2",
                    "click UI Root/ui_menu_option/btn_group/btn_01", "wait 2", "click UI Root/ui_option_production/btn_group/btn_00", "wait 1");
                Assert.True(Singleton<AppManager>.Instance.UpgradeSkip);
                game.Run("click " + Tab + "btn_unit", "wait 2", "click " + UnitMenu + "btn_01", "wait 2");

                // Three materials cost 300 gold at level 1: the client says so and sends nothing.
                PickEnhance(game, baseOid, a, b, c);
                Assert.Contains("[FF2814]300", game.Host.Show(Upgrade + "ui_material_unit/ui_coin"));
                game.Run("click " + Upgrade + "ui_material_unit/btn_upgrade", "wait 1");
                Assert.Contains("골드가 부족", game.Host.Show("UI Root/ui_popup_common_ok_root"));
                game.Run("click UI Root/ui_popup_common_ok_root/ui_popup_common_ok/btn_ok", "wait 1");
                // All three materials and the 250 gold are still there, since nothing was sent.
                Assert.Equal(3, new[] { a, b, c }.Count(o => Unit(me, o) != null));
                Assert.Equal(250L, (long)me.User["game_money"]);

                // Two cost 200: with the skip option the result popup comes without the animation.
                game.Run("click " + Upgrade + "ui_material_unit/mat_amount_01/mat_slot_0", "wait 2");
                // Clicking c again in the category list takes it out of the choice, leaving a and
                // b.
                game.Run("click " + SlotOf(game, Category, c));
                game.Run("click " + Category + "/ui_bottom/ui_unit_upgrade_bottom(Clone)/btn_sale", "wait 2");
                game.Run("click " + Upgrade + "ui_material_unit/btn_upgrade", "wait 1", "click " + OkCancel + "btn_ok", "wait 2");
                Assert.Null(game.Host.Find(EnchantSkip));
                Assert.NotNull(game.Host.Find("UI Root/ui_popup_unit_upgrade_root"));
                // 250 - 200 = 50, and c is kept.
                Assert.Equal(50L, (long)me.User["game_money"]);
                Assert.NotNull(Unit(me, c));
            }
        }

        [Fact]
        public void ReachingTheTopLevelOffersTheNextStepOnTheEvolutionScreen()
        {
            long top = 0, slime = 0;
            using (var game = AtUnit("enhance3", "btn_01", (server, me) =>
            {
                top = Oid(server.AddUnit(me, 1001));
                me.List("unit_tbl").Last()["unit_total_exp"] = 43000;   // level 29
                slime = Oid(server.AddUnit(me, 1901));
            }))
            {
                var me = Me(game);
                game.Run("click " + SlotOf(game, List, top), "wait 2", "click " + Upgrade + "ui_material_unit/mat_amount_01/mat_slot_0", "wait 2",
                    "click " + Category + "/ui_category/material", "wait 1");
                // The 1901 unit is found under the material category.
                game.Run("click " + SlotOf(game, Category, slime));
                game.Run("click " + Category + "/ui_bottom/ui_unit_upgrade_bottom(Clone)/btn_sale", "wait 2",
                    "click " + Upgrade + "ui_material_unit/btn_upgrade", "wait 1", "click " + OkCancel + "btn_ok", "wait 3",
                    "click " + EnchantSkip, "wait 5", "click UI Root/ui_popup_unit_upgrade_root/ui_popup_unit_upgrade/btn_ok", "wait 1");
                // 1 x 1000 x 1.5 (same element) takes 43000 to 44500: level 30, the top of grade N.
                Assert.Equal(44500, (int)Unit(me, top)["unit_total_exp"]);
                // At the top of its grade, the result is followed by an OK/Cancel popup; its OK
                // goes to the next step's screen, showing the R frame.
                Assert.Contains("최대 레벨이 되면 진화할 수 있습니다.", game.Host.Show(OkCancel.TrimEnd('/')));
                game.Run("click " + OkCancel + "btn_ok", "wait 2");
                Assert.Contains("text \"진화 유닛\"", game.Host.Show("UI Root/ui_mutation_upgrade/title"));
                Assert.Contains("ui_slot_frame (slot_frame_r)", game.Host.Show("UI Root/ui_mutation_upgrade/ui_mutation"));
            }
        }

        [Fact]
        public void OverLevelTakesTwoSpareMaterialsAndLightsAStar()
        {
            long r = 0, r2 = 0, a = 0, b = 0;
            using (var game = AtUnit("over1", "btn_02", (server, me) =>
            {
                r = Oid(server.AddUnit(me, 1004));
                r2 = Oid(server.AddUnit(me, 1004));
                a = Oid(server.AddUnit(me, 1001));
                b = Oid(server.AddUnit(me, 1001));
            }))
            {
                var me = Me(game);
                // Only the R units can still go over their level (N has no over-level).
                Assert.Equal(2, game.Host.Find(List).GetComponentsInChildren<UIUnitSlot>().Length);
                game.Run("click " + SlotOf(game, List, r), "wait 2");
                string screen = game.Host.Show("UI Root/ui_overlevel_upgrade");
                // value reads 3 held against 2 needed: the team's 1001 plus a and b.
                Assert.Contains("value \"3[7E9860]/2\"", screen);
                Assert.Contains("targetLable \"한계 돌파\"", screen);
                Assert.Contains("ui_coin \"[FFD700]2,000\"", screen);
                Assert.Contains("star_00 (star_g)", screen);

                // btn_pop_yellow confirms, and the animation is skipped by its button.
                game.Run("click UI Root/ui_overlevel_upgrade/btn_upgrade", "wait 1", "click " + IconPopup + "btn_pop_yellow", "wait 3",
                    "click " + EnchantSkip, "wait 2");
                Assert.Equal(1, (int)Unit(me, r)["unit_level_upgrade"]);
                Assert.Null(Unit(me, a));
                Assert.Null(Unit(me, b));
                Assert.NotNull(Unit(me, FirstOf(me, 1001)));   // the team's 1001 is spared
                // 10000 - 2000 = 8000, which the top bar also shows below.
                Assert.Equal(8000L, (long)me.User["game_money"]);
                // The illustration popup lights the star.
                Assert.Contains("star(Clone) (star_on", game.Host.Show("UI Root/ui_popup_unit_overlevelillust_root"));
                Assert.Contains("ui_gold \"8,000\"", game.Host.Show(Gold));

                // The second R unit finds one of the two materials left (the team's): the client says why and sends nothing.
                game.Run("click UI Root/ui_popup_unit_overlevelillust_root/ui_popup_unit_overlevelillust", "wait 1",
                    "click " + Tab + "btn_unit", "wait 2", "click " + UnitMenu + "btn_02", "wait 2");
                // Only the team's 1001 is left, one of the two needed.
                game.Run("click " + SlotOf(game, List, r2), "wait 2", "click UI Root/ui_overlevel_upgrade/btn_upgrade", "wait 1");
                Assert.Contains("popupText \"한계 돌파 재료가 부족합니다.\"", game.Host.Show(IconPopup.TrimEnd('/')));
                Assert.Equal(0, (int)Unit(me, r2)["unit_level_upgrade"]);
            }
        }

        [Fact]
        public void AUnitAtItsTopLevelEvolvesIntoTheNextGradesCharacter()
        {
            long top = 0, spare = 0;
            using (var game = AtUnit("evolve1", "btn_03", (server, me) =>
            {
                top = Oid(server.AddUnit(me, 1001));
                me.List("unit_tbl").Last()["unit_total_exp"] = 43500;   // level 30, the top of grade N
                spare = Oid(server.AddUnit(me, 1001));
            }))
            {
                var me = Me(game);
                game.Run("click " + SlotOf(game, List, top), "wait 2");
                Assert.Contains("ui_coin \"[FFD700]1,000\"", game.Host.Show("UI Root/ui_evolution_upgrade/ui_unit_base"));
                game.Run("click UI Root/ui_evolution_upgrade/btn_upgrade", "wait 1", "click " + IconPopup + "btn_pop_yellow", "wait 3",
                    "click " + EnchantSkip, "wait 2");

                var unit = Unit(me, top);
                // The same oid now holds 1004 with its experience back at 0; the spare 1001 is
                // used up, 1000 gold is paid (10000 to 9000), and the collection records 1004 with
                // unit_state 2.
                Assert.Equal(1004, (int)unit["unit_table_index"]);
                Assert.Equal(0, (int)unit["unit_total_exp"]);
                Assert.Null(Unit(me, spare));
                Assert.Equal(9000L, (long)me.User["game_money"]);
                Assert.Contains(me.List("collection_tbl"), e => (int)e["unit_table_index"] == 1004 && (int)e["unit_state"] == 2);
                Assert.Contains("ui_name \"각성 아린\"", game.Host.Show("UI Root/ui_popup_unit_evolutionillust_root"));
                Assert.Equal(1004, Singleton<DataManager>.Instance.GetUserCharacter(top).char_id);
            }
        }

        [Fact]
        public void ATopLevelRUnitMutatesAndTheScreenAsksForLevelAgain()
        {
            long r = 0, spare = 0;
            using (var game = AtUnit("mutate1", "btn_04", (server, me) =>
            {
                r = Oid(server.AddUnit(me, 1004));
                me.List("unit_tbl").Last()["unit_total_exp"] = 122500;   // level 50, the top of grade R
                spare = Oid(server.AddUnit(me, 1001));
            }))
            {
                var me = Me(game);
                game.Run("click " + SlotOf(game, List, r), "wait 2");
                Assert.Contains("Label \"변이\"", game.Host.Show("UI Root/ui_mutation_upgrade/btn_upgrade"));
                // No skip is clicked here: the mutation popup is checked as it comes.
                game.Run("click UI Root/ui_mutation_upgrade/btn_upgrade", "wait 1", "click " + IconPopup + "btn_pop_yellow", "wait 3");

                // 1004 becomes 1005 under the same oid; 3000 gold is paid (10000 to 7000) and the
                // spare 1001 is used up.
                Assert.Equal(1005, (int)Unit(me, r)["unit_table_index"]);
                Assert.Null(Unit(me, spare));
                Assert.Equal(7000L, (long)me.User["game_money"]);
                Assert.Contains("ui_name \"빛의 아린\"", game.Host.Show("UI Root/ui_popup_mutation_root"));
                Assert.Contains("Label \"레벨이 부족합니다.\"", game.Host.Show("UI Root/ui_mutation_upgrade/btn_upgrade"));
            }
        }

        [Fact]
        public void TheDetailPopupLocksAUnitWhenItClosesAndTheSortIsKept()
        {
            using (var game = AtUnit("list1", "btn_06"))
            {
                var me = Me(game);
                long wood = FirstOf(me, 1003);
                game.Run("click " + SlotOf(game, Category, wood), "wait 1");
                Assert.Contains("unit_name \"세라\"", game.Host.Show(Detail + "ui_content/unit_name"));
                // btn_lock alone changes nothing in the store; the lock is sent when the popup
                // closes.
                game.Run("click " + Detail + "btn_lock");
                Assert.False((bool)Unit(me, wood)["ishold"]);
                game.Run("click " + Detail + "btn_close", "wait 1");
                Assert.True((bool)Unit(me, wood)["ishold"]);
                Assert.Contains("ui_lock", game.Host.Show(SlotOf(game, Category, wood)));

                // A popup closed without a change sends nothing.
                game.Run("click " + SlotOf(game, Category, wood), "wait 1", "click " + Detail + "btn_close", "wait 1");
                Assert.True((bool)Unit(me, wood)["ishold"]);

                // group_sort/8 picks the grade sort, which holds after leaving the tab and coming
                // back.
                game.Run("click UI Root/ui_global_navigation/ui_gnb_title/ui_pattern/btn_sort", "wait 1",
                    "click UI Root/ui_popup_unit_sort_root/ui_popup_unit_sort/group_sort/8",
                    "click UI Root/ui_popup_unit_sort_root/ui_popup_unit_sort/btn_change", "wait 1");
                Assert.Contains("name \"등급\"", game.Host.Show("UI Root/ui_global_navigation/ui_gnb_title/ui_pattern/btn_sort"));
                game.Run("click " + Tab + "btn_main", "wait 2", "click " + Tab + "btn_unit", "wait 2", "click " + UnitMenu + "btn_06", "wait 2");
                Assert.Contains("name \"등급\"", game.Host.Show("UI Root/ui_global_navigation/ui_gnb_title/ui_pattern/btn_sort"));
            }
        }

        [Fact]
        public void TheDetailPopupZoomsAndLinksToTheTeamsNovelsOnceAnEpisodeOpensThem()
        {
            // An episode row for person 1 with is_open_nobel true is what gives the 1001 unit its
            // story buttons in this test.
            using (var game = AtUnit("detail1", "btn_06", (server, me) => me.List("episode_dungeon_tbl").Add(new JObject
            {
                ["stage_id"] = 3110101, ["person_id"] = 1, ["clear_point"] = 0, ["is_open_nobel"] = true,
            })))
            {
                var me = Me(game);
                long fire = FirstOf(me, 1001), water = FirstOf(me, 1002);
                // Without an episode of its person the detail has no story buttons.
                game.Run("click " + SlotOf(game, Category, water), "wait 1");
                Assert.DoesNotContain("btn_novel", game.Host.Show(Detail.TrimEnd('/')));
                game.Run("click " + Detail + "btn_close", "wait 1");

                // The 1001 unit shows both story buttons; the zoom opens its illustration, which a
                // tap on its background closes.
                game.Run("click " + SlotOf(game, Category, fire), "wait 1");
                string detail = game.Host.Show(Detail.TrimEnd('/'));
                Assert.Contains("btn_episode", detail);
                Assert.Contains("btn_novel", detail);
                game.Run("click " + Detail + "btn_zoom", "wait 1");
                Assert.NotNull(game.Host.Find("UI Root/ui_popup_unit_illust_root"));
                game.Run("click UI Root/ui_popup_unit_illust_root/ui_popup_bg", "wait 1");
                game.Run("click " + Detail + "btn_novel", "wait 2");
                // btn_novel closes the detail and opens the team's mini novel.
                Assert.Null(game.Host.Find("UI Root/ui_popup_unit_detail_root"));
                Assert.NotNull(game.Host.Find("UI Root/ui_mini_novel_team"));
                Assert.Contains("ui_title_sub \"블랙쉽\"", game.Host.Show("UI Root/ui_global_navigation/ui_gnb_title"));
            }
        }

        [Fact]
        public void SellingRemovesTheUnitsAndPaysTheirPrice()
        {
            long a = 0, b = 0;
            using (var game = AtUnit("sell1", "btn_07", (server, me) =>
            {
                for (int i = 0; i < 28; i++)
                    server.AddUnit(me, 1041);
                a = Oid(server.AddUnit(me, 1901));
                b = Oid(server.AddUnit(me, 1004));
            }))
            {
                var me = Me(game);
                // 28 units of a later character come first (the list runs from the highest table row down), filling the
                // grid's reused cells: a drag up brings the two after them into view.
                Assert.DoesNotContain(game.Host.Find(List).GetComponentsInChildren<UIUnitSlot>(), s => s.userCharacter.uid == b);
                // The drag brings a and b into built cells, so SlotOf can find them.
                game.Run("drag 360 100 360 700", "wait 1");
                game.Run("click " + SlotOf(game, List, a));
                game.Run("click " + SlotOf(game, List, b));
                // 1901: 50 + level 1 x 10 (grade N); 1004: 300 + level 1 x 20 (grade R)
                Assert.Contains("total_coin_value \"380\"", game.Host.Show(SellBottom + "ui_unit_sell_info"));
                game.Run("click " + SellBottom + "btn_sale", "wait 1", "click UI Root/ui_popup_unit_sale_root/ui_popup_unit_sale/btn_ok", "wait 2");

                Assert.Null(Unit(me, a));
                Assert.Null(Unit(me, b));
                // 10000 + 380 = 10380.
                Assert.Equal(10380L, (long)me.User["game_money"]);
                Assert.Contains("ui_gold \"10,380\"", game.Host.Show(Gold));
                // 31 units left, the 33 before the sale less the two sold, against a bound of 50.
                Assert.Contains("unit_amount_value \"31[3082C8]/50\"", game.Host.Show(SellBottom + "ui_unit_sell_info"));
            }
        }

        [Fact]
        public void ALockedUnitCannotBeSelected()
        {
            long held = 0;
            using (var game = AtUnit("sell2", "btn_07", (server, me) =>
            {
                held = Oid(server.AddUnit(me, 1901));
                // The unit is stored already locked.
                me.List("unit_tbl").Last()["ishold"] = true;
            }))
            {
                game.Run("click " + SlotOf(game, List, held));
                Assert.Contains("ui_lock", game.Host.Show(SlotOf(game, List, held)));
                // The click selects nothing: 0 against a bound of 10, and the sale button stays
                // disabled.
                Assert.Contains("total_select_value \"0[3082C8]/10\"", game.Host.Show(SellBottom + "ui_unit_sell_info"));
                Assert.False(game.Host.Find(SellBottom + "btn_sale").GetComponent<UIButton>().isEnabled);
            }
        }
    }
}
