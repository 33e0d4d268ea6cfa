// Stand-in for the game's server: the shop (crystal products and packages, in-app purchase orders, the monthly
// amount, stamina and unit slots bought with crystals).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Server
    {
        // Error codes of the shop (texts in ExportServerText_<lang>); too few crystals is ErrorCrystal.
        public const int ErrorNoProduct = 1401;
        public const int ErrorNoOrder = 1402;
        public const int ErrorReceipt = 1403;

        /// <summary>A crystal product, as crystal_info lists it: item_code is the store's product id, price in won.</summary>
        private sealed class CrystalProduct
        {
            public int No, Volume, Bonus, SpecialBonus;
            public string ItemCode, Price;
        }

        /// <summary>A package, as package_info lists it, and what it gives: crystals and one unit of each character.</summary>
        private sealed class Package
        {
            public int No;
            public ApiCrystalPackageItem.PackageType Type;
            public string ItemCode, Price, Desc;
            public int Crystals;
            public int[] Units;
        }

        // No client table holds the products, so the server keeps them here.
        private static readonly CrystalProduct[] CrystalProducts =
        {
            new CrystalProduct { No = 1, ItemCode = "crystal_30", Volume = 30, Price = "1100" },
            new CrystalProduct { No = 2, ItemCode = "crystal_100", Volume = 100, Bonus = 10, Price = "3300" },
            new CrystalProduct { No = 3, ItemCode = "crystal_300", Volume = 300, Bonus = 30, SpecialBonus = 30, Price = "11000" },
        };

        private static readonly Package[] Packages =
        {
            new Package { No = 101, Type = ApiCrystalPackageItem.PackageType.Cash, ItemCode = "package_101", Price = "5500", Crystals = 100, Units = new[] { 1001 },
                Desc = "크리스탈 100개와 유닛 1체" },
            new Package { No = 201, Type = ApiCrystalPackageItem.PackageType.Crystal, ItemCode = "package_201", Price = "50", Crystals = 0, Units = new[] { 1002, 1003 },
                Desc = "유닛 2체" },
        };

        // Monthly purchase limits in won for the age groups under 16 and under 19.
        private const int Minors16Limit = 70000;
        private const int Minors19Limit = 200000;

        // Rules: the prices are appConfig's (ap_buy_crystal, inventory_buy_crystal; the package's price in crystals),
        // refused with ErrorCrystal when the account has fewer crystals. Stamina refills to the rank's max_bc, the
        // unit slots grow to appConfig.inventory_max. A store purchase is an order: PREORDER opens it for a crystal
        // product or a cash package, CANCEL closes it, ORDER pays it only when the store is set paid (a test's
        // own call), giving the product's volume + bonus + special_bonus crystals or the package's contents. The
        // monthly amount is the sum of the prices of the orders paid this calendar month.
        partial void RegisterShop()
        {
            On("GAME_CRYSTAL_INFO", r => new JObject
            {
                ["crystal_tbl"] = new JObject
                {
                    ["is_event"] = false,
                    ["close_date"] = DateTime.Now.AddYears(1),
                    ["minors16"] = Minors16Limit,
                    ["minors19"] = Minors19Limit,
                    ["server_url"] = Url,
                    ["crystal_info"] = new JArray(CrystalProducts.Select(p => new JObject
                    {
                        ["event_type"] = (int)ApiCrystalItem.CrystalType.None,
                        ["no"] = p.No,
                        ["item_code"] = p.ItemCode,
                        ["volume"] = p.Volume,
                        ["bonus"] = p.Bonus,
                        ["special_bonus"] = p.SpecialBonus,
                        ["price"] = p.Price,
                    })),
                    ["package_info"] = new JArray(Packages.Select(p => new JObject
                    {
                        ["no"] = p.No,
                        ["item_code"] = p.ItemCode,
                        ["price"] = p.Price,
                        ["pkg_banner_id"] = p.No,
                        ["image"] = Url + "/banners/" + p.ItemCode + ".png",
                        ["image_main"] = Url + "/banners/" + p.ItemCode + "_main.png",
                        ["image_sub"] = Url + "/banners/" + p.ItemCode + "_sub.png",
                        ["desc"] = p.Desc,
                        ["sdate"] = DateTime.Today.AddDays(-1),
                        ["edate"] = DateTime.Today.AddDays(30),
                        ["is_crystal_package"] = (int)p.Type,
                    })),
                },
            });

            On("PURCHASE_MONTHLY_AMOUNT", r =>
            {
                var now = DateTime.Now;
                int amount = r.User.List("purchase_order_tbl")
                    .Where(o => (string)o["status"] == "paid" && ((DateTime)o["paid_time"]).Year == now.Year && ((DateTime)o["paid_time"]).Month == now.Month)
                    .Sum(o => int.Parse((string)o["price"], CultureInfo.InvariantCulture));
                return new JObject { ["purchase_amount"] = amount };
            });

            On("PURCHASE_CRYSTAL_PREORDER", r =>
            {
                int no = r.Get<int>("no");
                var product = CrystalProducts.FirstOrDefault(p => p.No == no);
                var package = Packages.FirstOrDefault(p => p.No == no && p.Type == ApiCrystalPackageItem.PackageType.Cash);
                if (product == null && package == null)
                    throw new ApiError(ErrorNoProduct, "no product " + no);
                string orderNo = "order-" + Store.NextOid();
                r.User.List("purchase_order_tbl").Add(new JObject
                {
                    ["order_no"] = orderNo,
                    ["no"] = no,
                    ["price"] = product != null ? product.Price : package.Price,
                    ["status"] = "ordered",
                    ["order_time"] = DateTime.Now,
                });
                return new JObject { ["order_no"] = orderNo };
            });

            On("PURCHASE_CRYSTAL_CANCEL", r =>
            {
                OpenOrder(r)["status"] = "cancelled";
                return null;
            });

            On("PURCHASE_CRYSTAL_ORDER", r =>
            {
                var order = OpenOrder(r);
                if (!Store.Paid || string.IsNullOrEmpty(r.Get<string>("receipt_data")))
                    throw new ApiError(ErrorReceipt, "receipt refused");
                var account = r.User;
                int no = (int)order["no"];
                var product = CrystalProducts.FirstOrDefault(p => p.No == no);
                var units = new List<JObject>();
                if (product != null)
                    account.User["cash"] = (int)account.User["cash"] + OrderCrystals(no);
                else
                    units = GivePackage(account, Packages.First(p => p.No == no));
                order["status"] = "paid";
                order["paid_time"] = DateTime.Now;
                var answer = UserTbl(account);
                if (units.Count > 0)
                    answer["unit_tbl"] = new JArray(units);
                return answer;
            });

            On("GAME_CRYTAL_PKG_PURCHASE", r =>
            {
                int no = r.Get<int>("no");
                var package = Packages.FirstOrDefault(p => p.No == no && p.Type == ApiCrystalPackageItem.PackageType.Crystal);
                if (package == null)
                    throw new ApiError(ErrorNoProduct, "no crystal package " + no);
                var account = r.User;
                Pay(account, "cash", int.Parse(package.Price, CultureInfo.InvariantCulture), ErrorCrystal);
                var answer = UserTbl(account);
                answer["unit_tbl"] = new JArray(GivePackage(account, package));
                return answer;
            });

            On("GAME_BATTLECOST_PURCHASE", r =>
            {
                var account = r.User;
                Pay(account, "cash", AppConfig("ap_buy_crystal"), ErrorCrystal);
                var rank = Table("ExportUserRank").First(x => (int)x["level"] == (int)account.User["user_level"]);
                account.User["last_energy"] = (int)rank["max_bc"];
                account.User["last_energy_check_time"] = DateTime.Now.AddSeconds(AppConfig("ap_recharge_time"));
                return UserTbl(account);
            });

            On("GAME_UNITSLOT_PURCHASE", r =>
            {
                var account = r.User;
                Pay(account, "cash", AppConfig("inventory_buy_crystal"), ErrorCrystal);
                account.User["unit_inventory_max"] = AppConfig("inventory_max");
                return UserTbl(account);
            });
        }

        /// <summary>The account's order that the request names and that is neither paid nor cancelled.</summary>
        private static JObject OpenOrder(Request r)
        {
            string orderNo = r.Get<string>("order_no");
            var order = r.User.List("purchase_order_tbl").OfType<JObject>().FirstOrDefault(o => (string)o["order_no"] == orderNo && (string)o["status"] == "ordered");
            if (order == null)
                throw new ApiError(ErrorNoOrder, "no open order " + orderNo);
            return order;
        }

        /// <summary>The crystals a paid order of a product or package gives.</summary>
        private static int OrderCrystals(int no)
        {
            var product = CrystalProducts.FirstOrDefault(p => p.No == no);
            return product != null ? product.Volume + product.Bonus + product.SpecialBonus : Packages.First(p => p.No == no).Crystals;
        }

        private List<JObject> GivePackage(Account account, Package package)
        {
            account.User["cash"] = (int)account.User["cash"] + package.Crystals;
            return package.Units.Select(id => AddUnit(account, id)).ToList();
        }
    }
}
