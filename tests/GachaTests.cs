/*
 * Drives the gacha tab through the host's click and wait commands and checks each draw against the
 * server's stored account: the unit count, the unit table indexes, the currency fields and the
 * text the UI shows. Each test starts a new guest, opens the gacha tab, and often edits the
 * account with ShopTests.SetUser, then re-enters the tab so it shows the new values. Every draw
 * passes through the same three popups in the same order (tunnel, illustrations, list), which
 * SkipToList clicks through; Slots counts the units in the list. BookCharacters reads the server's
 * ExportCharacter table to predict which characters come out, in order.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>The gacha: premium (free once a day), friend-point, VIP, season, fixed-grade and event draws.
    /// The server's draw gives the unit book's characters of ExportCharacter in table order, going round.</summary>
    public class GachaTests
    {
        /// <summary>
        /// Prefix of the gacha tab's entries; each entry name and button is appended to it.
        /// </summary>
        private const string List = "UI Root/ui_gnb_gacha/ui_list/";
        /// <summary>
        /// The cost-confirm popup. The premium single and multi, event and fixed-grade draws all
        /// open it.
        /// </summary>
        private const string Primium = "UI Root/ui_popup_primium(Clone)_root/ui_popup_primium(Clone)/";
        /// <summary>
        /// Shared with ShopTests so the top bar's crystal count is read at the same path.
        /// </summary>
        private const string Top = ShopTests.Top;

        private static Game AtGachaTab(string nickname)
        {
            // AtMain gives a new guest on the main screen with the tutorial over; the gacha button
            // then opens the tab.
            var game = ShopTests.AtMain(nickname);
            game.Run("click UI Root/ui_global_navigation/ui_gnb_bottom/btn_gacha", "wait 2");
            return game;
        }

        private static JArray Units(Game game)
        {
            // Drawn units are appended at the end, so an index equal to the count taken before a
            // draw gives the first new unit.
            return Game.Me(game).List("unit_tbl");
        }

        private static int User(Game game, string field)
        {
            return (int)Game.Me(game).User[field];
        }

        /// <summary>The characters of the unit book in table order: what the draws give, one after the other.</summary>
        private static List<int> BookCharacters(Game game, bool friend = false)
        {
            // Keeps only the rows the unit book shows (collection_visible 0), in table order. For
            // friend draws it also drops grades above 2: with rows of grade 3, 1 and 2, the friend
            // list holds the second and third.
            return game.Host.Server.Table("ExportCharacter")
                .Where(c => (int)c["collection_visible"] == 0 && (!friend || (int)c["grade"] <= 2))
                .Select(c => (int)c["char_id"]).ToList();
        }

        /// <summary>From the draw tunnel through the illustrations to the list of the units drawn; returns that list.</summary>
        public static string SkipToList(Game game)
        {
            // Each popup is waited for before its skip button is clicked, because the next popup
            // only appears after the previous one.
            game.WaitFor("UI Root/ui_popup_gacha_root/ui_popup_gacha");
            game.Run("click UI Root/ui_popup_gacha_root/ui_popup_gacha/skip", "wait 2");
            game.WaitFor("UI Root/ui_popup_gacha_illust_root/ui_popup_gacha_illust");
            game.Run("click UI Root/ui_popup_gacha_illust_root/ui_popup_gacha_illust/btn_skip", "wait 2");
            // The list is dumped before the click on its background, which closes it.
            string list = game.Host.Show("UI Root/ui_popup_gachalist_root");
            game.Run("click UI Root/ui_popup_gachalist_root/ui_popup_gachalist/bg", "wait 1");
            return list;
        }

        private static int Slots(string list)
        {
            // Counts the dump's lines that are exactly the unit slot's name, one per drawn unit: a
            // ten-draw gives 10.
            return list.Split('\n').Count(l => l.Trim() == "ui_unit_slot(Clone)");
        }

        [Fact]
        public void PremiumDrawIsFreeOnceThenCostsCrystals()
        {
            using (var game = AtGachaTab("뽑기1"))
            {
                // The unit count before any draw; the new units start at this index.
                int units = Units(game).Count;
                // A new account's single premium button first offers the free draw.
                Assert.Contains("\"무료 뽑기\"", game.Host.Show(List + "ui_premium_gacha/btn_single"));
                game.Run("click " + List + "ui_premium_gacha/btn_single", "wait 2");
                // The popups are stepped through by hand here, not with SkipToList, because the
                // illustration must be checked before it is skipped.
                game.WaitFor("UI Root/ui_popup_gacha_root/ui_popup_gacha");
                game.Run("click UI Root/ui_popup_gacha_root/ui_popup_gacha/skip", "wait 2");
                var drawn = Units(game)[units];
                // The first draw gives the first book character.
                Assert.Equal(BookCharacters(game)[0], (int)drawn["unit_table_index"]);
                // The name comes from the client's own copy of the unit, found by the unit_oid the
                // server stored.
                string name = Singleton<DataManager>.Instance.GetUserCharacter((long)drawn["unit_oid"]).Name;
                Assert.Contains("ui_name \"" + name + "\"", game.Host.Show("UI Root/ui_popup_gacha_illust_root"));
                game.Run("click UI Root/ui_popup_gacha_illust_root/ui_popup_gacha_illust/btn_skip", "wait 2");
                Assert.Equal(1, Slots(game.Host.Show("UI Root/ui_popup_gachalist_root")));
                game.Run("click UI Root/ui_popup_gachalist_root/ui_popup_gachalist/bg", "wait 1");

                // The free draw is used up and cost nothing: the account still holds its starting
                // 100 crystals.
                Assert.Equal(0, User(game, "free_gacha"));
                Assert.Equal(100, User(game, "cash"));
                Assert.Contains("\"1회 뽑기\"", game.Host.Show(List + "ui_premium_gacha/btn_single"));
                // Once the free draw is gone, the button shows a countdown to the next one.
                Assert.Contains("무료 뽑기까지", game.Host.Show(List + "ui_premium_gacha/btn_single/timer"));

                game.Run("click " + List + "ui_premium_gacha/btn_single", "wait 1");
                // A paid single costs 30, as the popup shows.
                Assert.Contains("[A9FE02]30[-]", game.Host.Show(Primium + "count"));
                game.Run("click " + Primium + "btn_ok", "wait 2");
                Assert.Equal(1, Slots(SkipToList(game)));

                Assert.Equal(units + 2, Units(game).Count);
                // The second draw gives the next book character, so the draws step through the
                // book in order.
                Assert.Equal(BookCharacters(game)[1], (int)Units(game)[units + 1]["unit_table_index"]);
                // 100 − 30 = 70 crystals. A paid single also adds one VIP point, which the VIP
                // entry then shows.
                Assert.Equal(70, User(game, "cash"));
                Assert.Equal(1, User(game, "vip_point"));
                Assert.Contains("\"70\"", game.Host.Show(Top + "ui_cash"));
                Assert.Contains("vip_point \"1\"", game.Host.Show(List + "ui_vip_gacha"));
            }
        }

        [Fact]
        public void PremiumMultiDrawTakesTenAndTooFewCrystalsOpenTheCrystalShop()
        {
            using (var game = AtGachaTab("뽑기2"))
            {
                // The account holds 100 crystals against the multi draw's 300, so the popup offers
                // to buy more.
                game.Run("click " + List + "ui_premium_gacha/btn_multi", "wait 1");
                Assert.Contains("[A9FE02]300[-]", game.Host.Show(Primium + "count"));
                Assert.Contains("충전하시겠습니까?", game.Host.Show(Primium + "text"));
                game.Run("click " + Primium + "btn_ok", "wait 2");
                game.WaitFor("UI Root/ui_shop_crystal");
                // Going to the crystal shop spends nothing.
                Assert.Equal(100, User(game, "cash"));

                // 310 covers one multi draw and leaves 10.
                ShopTests.SetUser(game, ("cash", 310));
                game.Run("click UI Root/ui_global_navigation/ui_gnb_bottom/btn_gacha", "wait 2");
                int units = Units(game).Count;
                // The gacha button from the crystal shop reloads the tab with the new balance.
                game.Run("click " + List + "ui_premium_gacha/btn_multi", "wait 1", "click " + Primium + "btn_ok", "wait 2");
                Assert.Equal(10, Slots(SkipToList(game)));

                Assert.Equal(units + 10, Units(game).Count);
                Assert.Equal(10, User(game, "cash"));
                // Ten units drawn for crystals give ten VIP points, one per unit.
                Assert.Equal(10, User(game, "vip_point"));
                Assert.Contains("\"10\"", game.Host.Show(Top + "ui_cash"));
            }
        }

        [Fact]
        public void FriendPointDrawsSingleAndMulti()
        {
            using (var game = AtGachaTab("뽑기3"))
            {
                // A new account has no friend points, so the shortage popup opens instead of a
                // draw.
                game.Run("click " + List + "ui_friend_gacha/btn_gacha", "wait 1");
                Assert.NotNull(game.Host.Find("UI Root/ui_popup_friendpoint_low(Clone)_root"));
                game.Run("click UI Root/ui_popup_friendpoint_low(Clone)_root/ui_popup_friendpoint_low(Clone)/btn_cancel", "wait 1");

                ShopTests.SetUser(game, ("friendship_point", 170));
                // Leaving for the shop and coming back makes the tab show the new point count.
                game.Run("click UI Root/ui_global_navigation/ui_gnb_bottom/btn_shop", "wait 2", "click UI Root/ui_global_navigation/ui_gnb_bottom/btn_gacha", "wait 2");
                Assert.Contains("friendpoint \"170\"", game.Host.Show(List + "ui_friend_gacha"));
                int units = Units(game).Count;
                const string Multi = "UI Root/ui_popup_friendgacha(Clone)_root/ui_popup_friendgacha(Clone)/";
                game.Run("click " + List + "ui_friend_gacha/btn_gacha", "wait 1");
                // 170 points buy three draws at 50 each, as the 20 left over confirms.
                Assert.Contains("\"3 개\"", game.Host.Show(Multi + "count"));
                game.Run("click " + Multi + "btn_multi", "wait 2");
                Assert.Equal(3, Slots(SkipToList(game)));
                Assert.Equal(20, User(game, "friendship_point"));

                // Exactly one single draw's worth, leaving 0.
                ShopTests.SetUser(game, ("friendship_point", 50));
                game.Run("click UI Root/ui_global_navigation/ui_gnb_bottom/btn_shop", "wait 2", "click UI Root/ui_global_navigation/ui_gnb_bottom/btn_gacha", "wait 2");
                game.Run("click " + List + "ui_friend_gacha/btn_gacha", "wait 1",
                    "click UI Root/ui_popup_friendgacha_single(Clone)_root/ui_popup_friendgacha_single(Clone)/btn_ok", "wait 2");
                Assert.Equal(1, Slots(SkipToList(game)));

                Assert.Equal(0, User(game, "friendship_point"));
                // The four friend draws (three, then one) give, in order, the first four book
                // characters of grade 2 or below.
                Assert.Equal(BookCharacters(game, true).Take(4), Units(game).Skip(units).Select(u => (int)u["unit_table_index"]));
                Assert.Contains("friendpoint \"0\"", game.Host.Show(List + "ui_friend_gacha"));
            }
        }

        [Fact]
        public void VipDrawSpendsOneHundredVipPoints()
        {
            using (var game = AtGachaTab("뽑기4"))
            {
                // A new account has no VIP points. The shortage popup here sits under a root
                // without "(Clone)", unlike the friend-point one.
                game.Run("click " + List + "ui_vip_gacha/btn_gacha", "wait 1");
                Assert.Contains("VIP 포인트가 부족합니다.", game.Host.Show("UI Root/ui_popup_friendpoint_low_root"));
                game.Run("click UI Root/ui_popup_friendpoint_low_root/ui_popup_friendpoint_low/btn_cancel", "wait 1");

                ShopTests.SetUser(game, ("vip_point", 120));
                game.Run("click UI Root/ui_global_navigation/ui_gnb_bottom/btn_shop", "wait 2", "click UI Root/ui_global_navigation/ui_gnb_bottom/btn_gacha", "wait 2");
                int units = Units(game).Count;
                game.Run("click " + List + "ui_vip_gacha/btn_gacha", "wait 1",
                    "click UI Root/ui_popup_friendgacha_single_root/ui_popup_friendgacha_single/btn_ok", "wait 2");
                Assert.Equal(1, Slots(SkipToList(game)));

                Assert.Equal(units + 1, Units(game).Count);
                // 120 − 100 = 20: a VIP draw costs 100 VIP points and no crystals.
                Assert.Equal(20, User(game, "vip_point"));
                Assert.Equal(100, User(game, "cash"));
                Assert.Contains("vip_point \"20\"", game.Host.Show(List + "ui_vip_gacha"));
            }
        }

        [Fact]
        public void SeasonDrawFromTheShopBanner()
        {
            using (var game = ShopTests.AtMain("뽑기5"))
            {
                game.Run("click UI Root/ui_global_navigation/ui_gnb_bottom/btn_shop", "wait 2");
                // The first shop banner leads to the gacha tab, which is waited for before its
                // event entry is clicked.
                game.Run("click UI Root/ui_gnb_shop/ui_event_banner/ui_scroll/ui_wrap/banner_item0", "wait 2");
                game.WaitFor("UI Root/ui_gnb_gacha");
                int units = Units(game).Count;
                game.Run("click " + List + "ui_event_gacha/btn_single", "wait 1");
                // The event draw reuses the premium popup under an event title.
                Assert.Contains("이벤트 뽑기", game.Host.Show(Primium + "popupTitle"));
                game.Run("click " + Primium + "btn_ok", "wait 2");
                Assert.Equal(1, Slots(SkipToList(game)));

                Assert.Equal(units + 1, Units(game).Count);
                // The event single costs 30 crystals: 100 − 30 = 70.
                Assert.Equal(70, User(game, "cash"));
            }
        }

        [Fact]
        public void FixedGradeDrawIsOpenOnce()
        {
            using (var game = AtGachaTab("뽑기6"))
            {
                // 600 crystals cover the fixed-grade ten-draw, which costs 300.
                ShopTests.SetUser(game, ("cash", 600));
                game.Run("click UI Root/ui_global_navigation/ui_gnb_bottom/btn_shop", "wait 2", "click UI Root/ui_global_navigation/ui_gnb_bottom/btn_gacha", "wait 2");
                int units = Units(game).Count;
                game.Run("click " + List + "ui_fixed_gacha/btn_multi", "wait 1", "click " + Primium + "btn_ok", "wait 2");
                Assert.Equal(10, Slots(SkipToList(game)));
                Assert.Equal(units + 10, Units(game).Count);
                Assert.Equal(300, User(game, "cash"));
                // After one use the fixed-grade entry is hidden.
                Assert.False(game.Host.Find(List + "ui_fixed_gacha").activeSelf);
            }
        }

        [Fact]
        public void FullInventoryOffersEnhanceSellOrShopInsteadOfADraw()
        {
            using (var game = AtGachaTab("뽑기8"))
            {
                int units = Units(game).Count;
                // The limit is set one below the units held, so the inventory is already over by
                // one and a draw is refused.
                ShopTests.SetUser(game, ("unit_inventory_max", units - 1));
                const string Overflow = "UI Root/ui_popup_unit_overflow_root/ui_popup_unit_overflow/";
                // Each button leaves the gacha tab for its own screen, so every pass opens the tab
                // again first.
                foreach (var (button, screen) in new[] { ("btn_upgrade", "UI Root/ui_unit_list"), ("btn_sell", "UI Root/ui_unit_list"), ("btn_shop", "UI Root/ui_gnb_shop") })
                {
                    game.Run("click UI Root/ui_global_navigation/ui_gnb_bottom/btn_gacha", "wait 2");
                    game.Run("click " + List + "ui_premium_gacha/btn_single", "wait 1");
                    // The message reports the one space of excess that the limit above produces.
                    Assert.Contains("1칸 초과했습니다.", game.Host.Show(Overflow + "popupText"));
                    game.Run("click " + Overflow + button, "wait 2");
                    game.WaitFor(screen);
                }
                // No unit was drawn, and the free draw is still unused after the three tries.
                Assert.Equal(units, Units(game).Count);
                Assert.Equal(1, User(game, "free_gacha"));
            }
        }
    }
}
