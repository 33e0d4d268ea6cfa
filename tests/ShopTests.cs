/*
 * Drives the shop screens of a running game through click and wait commands, then checks both the
 * popup texts the client shows and the account rows the server holds. Each test starts a guest at
 * the main screen, optionally rewrites user_tbl fields through SetUser so the client rereads them,
 * and walks one purchase path. Crystal purchases stay unpaid unless a test sets both
 * EngineHost.BillingPaid on the client side and the server store's Paid flag, and the
 * purchase_order_tbl status ("cancelled", "ordered" or "paid") records which path was taken. The
 * tests expect a new guest to start with 100 crystals.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The shop: stamina, battle pass and unit slots for crystals; crystals through the store's
    /// billing (unpaid unless a test sets the billing stand-in and the server's store paid); packages.</summary>
    public class ShopTests
    {
        /// <summary>
        /// Paths end with '/' so that a child name can be appended directly, as in Top + "ui_cash".
        /// </summary>
        public const string Top = "UI Root/ui_global_navigation/ui_gnb_top/";
        private const string Shop = "UI Root/ui_gnb_shop/btn_group/";
        private const string CrystalList = "UI Root/ui_shop_crystal/ui_list/ui_scroll/ui_grid/";
        private const string PackageItem = "UI Root/ui_shop_package/ui_list/ui_scroll/ui_grid/ui_package_item(Clone)/";
        public const string Ok = "UI Root/ui_popup_common_ok_root/ui_popup_common_ok/";
        public const string OkCancel = "UI Root/ui_popup_common_OkCancel_root/ui_popup_common_OkCancel/";
        private const string Title = "UI Root/ui_popup_common_title_root/ui_popup_common_title/";
        private const string Simple = "UI Root/ui_popup_simplemessage_root/ui_popup_simplemessage/";
        private const string Primium = "UI Root/ui_popup_primium_root/ui_popup_primium/";

        /// <summary>A new guest on the main screen, past the notice and attendance popups.</summary>
        public static Game AtMain(string nickname)
        {
            var game = Game.AtMain(nickname);
            game.PastEntryPopups();
            return game;
        }

        /// <summary>Sets fields of the account's user_tbl on the server, then lets the client read them again as it does on
        /// resume (USER_INFO).</summary>
        public static void SetUser(Game game, params (string field, JToken value)[] values)
        {
            // The fields are written into the server's copy of the account, so the client does not
            // see them until it asks again.
            var account = Game.Me(game);
            foreach (var v in values)
                account.User[v.field] = v.value;
            var api = Singleton<ApiManager>.Instance;
            // The callback is empty because only the refreshed client state matters, and the "wait
            // 1" that follows gives the coroutine time to finish before the caller reads the
            // screen.
            api.StartCoroutine(api.ApiGetUserInfo(result => { }));
            game.Run("wait 1");
        }

        /// <summary>
        /// Returns whatever game.Host.Show reports for the node, so assertions match substrings
        /// such as a quoted label ("70") or a colour-tagged number ([A8FF00]20[-]).
        /// </summary>
        public static string Text(Game game, string path)
        {
            return game.Host.Show(path);
        }

        private static JArray Orders(Game game)
        {
            return Game.Me(game).List("purchase_order_tbl");
        }

        /// <summary>Buys the crystal product at the list's index as a guest: the guest warning, then the store.</summary>
        private static void BuyCrystals(Game game, int index)
        {
            // The item name is built as "item_0" + index, so only indices 0 to 9 give item_00 to
            // item_09.
            game.Run("click " + CrystalList + "item_0" + index + "/btn_buy", "wait 1");
            // A guest is warned before the store opens, and confirming that warning is what starts
            // billing.
            Assert.Contains("게스트 계정은", Text(game, OkCancel + "popupText"));
            game.Run("click " + OkCancel + "btn_ok", "wait 2");
        }

        [Fact]
        public void StaminaBattlePassAndUnitSlotsAreBoughtWithCrystals()
        {
            using (var game = AtMain("상점1"))
            {
                // Sets stamina to 3 and battle pass to 1, so neither is full and both top-ups are
                // allowed.
                SetUser(game, ("last_energy", 3), ("last_energy_check_time", DateTime.Now.AddMinutes(5)), ("battle_pass", 1), ("last_battlepass_check_time", DateTime.Now.AddMinutes(30)));
                // The gauge showing 3 confirms that the client has picked up the rewritten stamina
                // before the shop opens.
                Assert.Contains("[A8FF00]3[-]", Text(game, Top + "ui_act_gauge/ui_act_text"));
                game.Run("click UI Root/ui_global_navigation/ui_gnb_bottom/btn_shop", "wait 2");

                game.Run("click " + Shop + "btn_stamina", "wait 1");
                Assert.Contains("AP 회복", Text(game, Title + "popupTitle"));
                game.Run("click " + Title + "btn_ok", "wait 2");
                Assert.Contains("AP를 회복했습니다.", Text(game, Simple + "popupText"));
                game.Run("click " + Simple + "btn_ok", "wait 1");

                game.Run("click " + Shop + "btn_battlepoint", "wait 1");
                game.Run("click " + Title + "btn_ok", "wait 2");
                Assert.Contains("배틀 패스를 충전했습니다.", Text(game, Simple + "popupText"));
                game.Run("click " + Simple + "btn_ok", "wait 1");

                game.Run("click " + Shop + "btn_inventory", "wait 1");
                // The expansion popup names the new capacity of 200 slots, up from the 50 a new
                // account has.
                Assert.Contains("200칸", Text(game, Title + "popupText"));
                game.Run("click " + Title + "btn_ok", "wait 2");
                Assert.Contains("보관함을 확장했습니다.", Text(game, Simple + "popupText"));
                game.Run("click " + Simple + "btn_ok", "wait 1");

                var user = Game.Me(game).User;
                Assert.Equal(20, (int)user["last_energy"]);
                Assert.Equal(5, (int)user["battle_pass"]);
                Assert.Equal(200, (int)user["unit_inventory_max"]);
                // Stamina, battle pass and slots each cost 10 crystals here: 100 - 3 * 10 leaves
                // 70, and the top bar must show the same "70".
                Assert.Equal(100 - 3 * 10, (int)user["cash"]);
                Assert.Contains("\"70\"", Text(game, Top + "ui_cash"));
                Assert.Contains("[A8FF00]20[-]", Text(game, Top + "ui_act_gauge/ui_act_text"));
            }
        }

        [Fact]
        public void TooFewCrystalsOfferTheCrystalShop()
        {
            using (var game = AtMain("상점2"))
            {
                // With 5 crystals, the 10-crystal stamina purchase cannot be paid, so the
                // OK/Cancel popup offers the crystal shop instead.
                SetUser(game, ("cash", 5), ("last_energy", 3));
                game.Run("click UI Root/ui_global_navigation/ui_gnb_bottom/btn_shop", "wait 2");
                game.Run("click " + Shop + "btn_stamina", "wait 1");
                Assert.Contains("크리스탈이 부족합니다.", Text(game, OkCancel + "popupText"));
                game.Run("click " + OkCancel + "btn_ok", "wait 2");
                game.WaitFor("UI Root/ui_shop_crystal");
                var user = Game.Me(game).User;
                // None of the three values moved, because the refused purchase spent nothing and
                // granted nothing.
                Assert.Equal(5, (int)user["cash"]);
                Assert.Equal(3, (int)user["last_energy"]);
                Assert.Equal(50, (int)user["unit_inventory_max"]);
            }
        }

        [Fact]
        public void FullStaminaBattlePassAndUnitSlotsAreNotBought()
        {
            using (var game = AtMain("상점3"))
            {
                // A new account's stamina and battle pass are full, so both buttons show an
                // Ok-only popup and charge nothing.
                game.Run("click UI Root/ui_global_navigation/ui_gnb_bottom/btn_shop", "wait 2");
                game.Run("click " + Shop + "btn_stamina", "wait 1");
                Assert.Contains("AP가 가득 찼습니다.", Text(game, Ok + "popupText"));
                game.Run("click " + Ok + "btn_ok", "wait 1");
                game.Run("click " + Shop + "btn_battlepoint", "wait 1");
                Assert.Contains("배틀 패스가 가득 찼습니다.", Text(game, Ok + "popupText"));
                game.Run("click " + Ok + "btn_ok", "wait 1");

                // One expansion is bought, taking the slots to their limit, so the second attempt
                // is refused.
                game.Run("click " + Shop + "btn_inventory", "wait 1", "click " + Title + "btn_ok", "wait 2", "click " + Simple + "btn_ok", "wait 1");
                game.Run("click " + Shop + "btn_inventory", "wait 1");
                Assert.Contains("더 이상 확장할 수 없습니다.", Text(game, Simple + "popupText"));

                // Only the single expansion was charged, so 100 - 10 leaves 90.
                Assert.Equal(90, (int)Game.Me(game).User["cash"]);
            }
        }

        [Fact]
        public void UnpaidCrystalPurchaseIsCancelledAndChangesNothing()
        {
            using (var game = AtMain("결제1"))
            {
                game.Run("click " + Top + "btn_cash_plus", "wait 2");
                // The second product, item_01, lists 100 crystals plus a bonus of 10 for 3300 won,
                // and the later tests check their totals against these figures.
                Assert.Contains("\"100개[c][0A99FF](+10)[-][/c]\"", Text(game, CrystalList + "item_01/ui_crystal_count"));
                Assert.Contains("\"3300원\"", Text(game, CrystalList + "item_01/ui_price"));

                BuyCrystals(game, 1);

                // Without the billing flags the store does not pay, so the order is created and
                // then marked cancelled, and cash stays at 100.
                Assert.Contains("결제가 취소되었습니다.", Text(game, Ok + "popupText"));
                Assert.Equal("cancelled", (string)Orders(game).Single()["status"]);
                Assert.Equal(100, (int)Game.Me(game).User["cash"]);
                Assert.Contains("\"100\"", Text(game, Top + "ui_cash"));
            }
        }

        [Fact]
        public void PaidCrystalPurchaseCreditsTheCrystals()
        {
            using (var game = AtMain("결제2"))
            {
                // Both flags are needed: the first lets client billing succeed, the second lets
                // the server accept the receipt.
                EngineHost.BillingPaid = true;
                game.Host.Server.Store.Paid = true;
                game.Run("click " + Top + "btn_cash_plus", "wait 2");

                BuyCrystals(game, 1);
                Assert.Contains("결제가 완료되었습니다.", Text(game, Ok + "popupText"));
                game.Run("click " + Ok + "btn_ok", "wait 2");

                Assert.Equal("paid", (string)Orders(game).Single()["status"]);
                // 100 starting + 100 bought + 10 bonus = 210, matching item_01's listed amount.
                Assert.Equal(100 + 100 + 10, (int)Game.Me(game).User["cash"]);
                Assert.Contains("\"210\"", Text(game, Top + "ui_cash"));
                // Only paid orders count toward the monthly total, so the 3300 won price is the
                // whole amount.
                Assert.Equal(3300, Singleton<AppManager>.Instance.PurchaseMonthlyAmount);
            }
        }

        [Fact]
        public void ReceiptRefusedByTheServerIsAPurchaseError()
        {
            using (var game = AtMain("결제3"))
            {
                // The client reports payment but the server store is left unpaid, so receipt
                // verification fails and the order stays "ordered" with no crystals credited.
                EngineHost.BillingPaid = true;
                game.Run("click " + Top + "btn_cash_plus", "wait 2");

                BuyCrystals(game, 0);

                Assert.Contains("구매 중 오류가 발생했습니다.", Text(game, Ok + "popupText"));
                Assert.Equal("ordered", (string)Orders(game).Single()["status"]);
                Assert.Equal(100, (int)Game.Me(game).User["cash"]);
                Assert.Contains("\"100\"", Text(game, Top + "ui_cash"));
            }
        }

        [Fact]
        public void MonthlyLimitOfTheAgeGroupStopsThePurchase()
        {
            using (var game = AtMain("결제4"))
            {
                EngineHost.BillingPaid = true;
                game.Host.Server.Store.Paid = true;
                // The age group is stored through the encrypted player prefs, which selects the
                // under-16 monthly limit.
                AppManager.SetPlayerPrefsCrypt("AgeCheck", "16");
                // Spent earlier this month: 69000 of the 70000 won allowed under 16.
                Orders(game).Add(new JObject { ["order_no"] = "earlier", ["no"] = 3, ["price"] = "69000", ["status"] = "paid", ["paid_time"] = DateTime.Now });
                game.Run("click " + Top + "btn_cash_plus", "wait 2");

                BuyCrystals(game, 0);
                game.Run("click " + Ok + "btn_ok", "wait 2");
                // The first item_00 purchase goes through and raises the total from 69000 to
                // 70100, so the item costs 1100 won.
                Assert.Equal(70100, Singleton<AppManager>.Instance.PurchaseMonthlyAmount);

                BuyCrystals(game, 0);
                // The second attempt would exceed the limit and is refused before any order is
                // written.
                Assert.Contains("구매 한도를 넘었습니다.", Text(game, Ok + "popupText"));
                // Two orders: the seeded "earlier" one and the first purchase.
                Assert.Equal(2, Orders(game).Count);
                // 130 is 30 more than the starting 100, from the single credited purchase.
                Assert.Equal(130, (int)Game.Me(game).User["cash"]);
            }
        }

        [Fact]
        public void LawButtonsOpenTheirWebViews()
        {
            using (var game = AtMain("결제5"))
            {
                game.Run("click " + Top + "btn_cash_plus", "wait 2");
                game.Run("click UI Root/ui_shop_crystal/btn_payment_law", "wait 1");
                // Each legal button opens a web view whose last loaded URL must equal the matching
                // ApiManager constant.
                Assert.Equal(ApiManager.UrlSettlement, WebViewObject.LastUrl);
                game.Run("click UI Root/ui_shop_crystal/btn_business_law", "wait 1");
                Assert.Equal(ApiManager.UrlCommercial, WebViewObject.LastUrl);
            }
        }

        [Fact]
        public void CrystalPackageIsBoughtFromItsShopBanner()
        {
            using (var game = AtMain("패키지1"))
            {
                // The unit count is taken first so that the units added by the package can be
                // picked out afterwards.
                int units = Game.Me(game).List("unit_tbl").Count;
                game.Run("click UI Root/ui_global_navigation/ui_gnb_bottom/btn_shop", "wait 2");
                game.Run("click UI Root/ui_gnb_shop/ui_event_banner/ui_scroll/ui_wrap/banner_package_1", "wait 2");
                // TrimEnd('/') addresses the package item node itself, whose text includes its
                // children, such as the crystal price "50".
                Assert.Contains("ui_crystal \"50\"", Text(game, PackageItem.TrimEnd('/')));

                game.Run("click " + PackageItem + "btn_view", "wait 1");
                // The detail popup lists the package contents, here two units.
                Assert.Contains("유닛 2체", Text(game, Ok + "popupText"));
                game.Run("click " + Ok + "btn_ok", "wait 1");

                game.Run("click " + PackageItem + "btn_buy", "wait 1", "click " + OkCancel + "btn_ok", "wait 1");
                // The premium popup shows the 50-crystal cost in colour tags before it charges.
                Assert.Contains("[A9FE02]50[-]", Text(game, Primium + "count"));
                Assert.Contains("확인", Text(game, Primium + "text"));
                game.Run("click " + Primium + "btn_ok", "wait 2");
                Assert.Contains("구매했습니다.", Text(game, Ok + "popupText"));
                game.Run("click " + Ok + "btn_ok", "wait 2");
                // The units the package grants are shown before the unit list can be read, and
                // that step is skipped here.
                GachaTests.SkipToList(game);

                var list = Game.Me(game).List("unit_tbl");
                Assert.Equal(units + 2, list.Count);
                // The two new units are appended after the existing ones, in the order 1002 then
                // 1003.
                Assert.Equal(new[] { 1002, 1003 }, list.Skip(units).Select(u => (int)u["unit_table_index"]));
                // 100 - 50 for the crystal package leaves 50, shown the same way in the top bar.
                Assert.Equal(50, (int)Game.Me(game).User["cash"]);
                Assert.Contains("\"50\"", Text(game, Top + "ui_cash"));
            }
        }

        [Fact]
        public void CashPackageGoesThroughTheStoreBilling()
        {
            using (var game = AtMain("패키지2"))
            {
                int units = Game.Me(game).List("unit_tbl").Count;
                game.Run("click UI Root/ui_global_navigation/ui_gnb_bottom/btn_shop", "wait 2", "click " + Shop + "btn_package", "wait 2");
                // The default package tab lists the cash package priced 5,500, and switching to
                // tab01 and back must return the same first item.
                Assert.Contains("5,500", Text(game, PackageItem + "ui_price"));
                game.Run("click UI Root/ui_shop_package/ui_category/btn_tab01", "wait 1");
                Assert.Contains("\"50\"", Text(game, PackageItem + "ui_crystal"));
                game.Run("click UI Root/ui_shop_package/ui_category/btn_tab00", "wait 1");
                Assert.Contains("5,500", Text(game, PackageItem + "ui_price"));

                // First attempt without billing flags: it is cancelled and grants no unit.
                game.Run("click " + PackageItem + "btn_buy", "wait 1", "click " + OkCancel + "btn_ok", "wait 2");
                Assert.Contains("결제가 취소되었습니다.", Text(game, Ok + "popupText"));
                game.Run("click " + Ok + "btn_ok", "wait 1");
                Assert.Equal(units, Game.Me(game).List("unit_tbl").Count);

                EngineHost.BillingPaid = true;
                game.Host.Server.Store.Paid = true;
                // The same purchase is retried after setting both flags, so it is paid.
                game.Run("click " + PackageItem + "btn_buy", "wait 1", "click " + OkCancel + "btn_ok", "wait 2");
                Assert.Contains("결제가 완료되었습니다.", Text(game, Ok + "popupText"));
                game.Run("click " + Ok + "btn_ok", "wait 2");
                GachaTests.SkipToList(game);

                // Both attempts left an order, in the order they were made.
                Assert.Equal(new[] { "cancelled", "paid" }, Orders(game).Select(o => (string)o["status"]));
                Assert.Equal(units + 1, Game.Me(game).List("unit_tbl").Count);
                // The paid cash package grants one unit and 100 crystals, taking the 100 to 200,
                // and adds its 5500 won price to the monthly total.
                Assert.Equal(200, (int)Game.Me(game).User["cash"]);
                Assert.Contains("\"200\"", Text(game, Top + "ui_cash"));
                Assert.Equal(5500, Singleton<AppManager>.Instance.PurchaseMonthlyAmount);
            }
        }

        [Fact]
        public void CrystalPackageWithTooFewCrystalsOpensTheCrystalShop()
        {
            using (var game = AtMain("패키지3"))
            {
                // 10 crystals are fewer than the 50-crystal package costs, so the premium popup
                // asks to top up instead of charging.
                SetUser(game, ("cash", 10));
                game.Run("click UI Root/ui_global_navigation/ui_gnb_bottom/btn_shop", "wait 2", "click UI Root/ui_gnb_shop/ui_event_banner/ui_scroll/ui_wrap/banner_package_1", "wait 2");
                game.Run("click " + PackageItem + "btn_buy", "wait 1", "click " + OkCancel + "btn_ok", "wait 1");
                Assert.Contains("충전하시겠습니까?", Text(game, Primium + "text"));
                game.Run("click " + Primium + "btn_ok", "wait 2");
                game.WaitFor("UI Root/ui_shop_crystal");
                // Cash is unchanged, because the top-up prompt only leads to the crystal shop.
                Assert.Equal(10, (int)Game.Me(game).User["cash"]);
            }
        }
    }
}
