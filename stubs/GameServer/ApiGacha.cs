// Stand-in for the game's server: the draws (premium, free, friend-point, VIP, season, fixed-grade and event) and the
// gacha rows of the event information.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Server
    {
        // Error codes of the draws (texts in ExportServerText_<lang>); too few crystals is ErrorCrystal.
        public const int ErrorNoFreeDraw = 1501;
        public const int ErrorPoints = 1502;
        public const int ErrorGachaKind = 1503;

        /// <summary>The event draw that the event information lists besides the standing kinds.</summary>
        public const string EventGachaKind = "EventGacha1";

        // Rules: the prices are the client's (UIGNBGacha): crystal draws 30 each or 300 for ten, friend draws 50
        // friend points each, VIP draws 100 VIP points each; the free draw needs free_gacha and comes back a day
        // later. Each unit of a crystal draw gives one VIP point (vpoint_gacha). The fixed-grade draw is open once
        // to an account. What a draw gives: see Draw.
        partial void RegisterGacha()
        {
            On("GACHA_PRIMIUMGACHA", r =>
            {
                int count = int.Parse(r.Get<string>("gacha_count"));
                Pay(r.User, "cash", CrystalDrawPrice(count), ErrorCrystal);
                return Drawn(r.User, Draw(r.User, count, false), count);
            });

            On("GACHA_FREE", r =>
            {
                var user = r.User.User;
                if ((int)user["free_gacha"] != 1)
                    throw new ApiError(ErrorNoFreeDraw, "no free draw");
                user["free_gacha"] = 0;
                user["last_freegacha_checktime"] = DateTime.Now.AddDays(1);
                return Drawn(r.User, Draw(r.User, 1, false), 0);
            });

            On("GACHA_FRIEND", r =>
            {
                int count = int.Parse(r.Get<string>("gacha_count"));
                Pay(r.User, "friendship_point", UIGNBGacha.GachaCostFriend * count, ErrorPoints);
                var answer = UserTbl(r.User);
                answer["unit_tbl"] = new JArray(Draw(r.User, count, true));
                return answer;
            });

            On("GACHA_CUSTUMGACHA", r =>
            {
                string kind = r.Get<string>("gacha_kind");
                int count = int.Parse(r.Get<string>("gacha_count"));
                var account = r.User;
                if (kind == "VipGacha")
                {
                    Pay(account, "vip_point", UIGNBGacha.GachaCostVIP * count, ErrorPoints);
                    return Drawn(account, Draw(account, count, false), 0);
                }
                if (kind != "ExtraBatManGacha" && kind != "FixGradeGacha" && kind != EventGachaKind
                    || kind == "FixGradeGacha" && account.Data["fixgrade_drawn"] != null)
                    throw new ApiError(ErrorGachaKind, "no draw " + kind);
                Pay(account, "cash", CrystalDrawPrice(count), ErrorCrystal);
                if (kind == "FixGradeGacha")
                    account.Data["fixgrade_drawn"] = DateTime.Now;
                return Drawn(account, Draw(account, count, false), count);
            });
        }

        private static int CrystalDrawPrice(int count)
        {
            return count == UIGNBGacha.MaxFriendGachaCount ? UIGNBGacha.GachaCostPrimium10T : UIGNBGacha.GachaCostPrimium1T * count;
        }

        /// <summary>
        /// The draw rule: a draw gives the characters of ExportCharacter that the unit book shows (collection_visible 0,
        /// as UIUnitBook reads it; friend-point draws only grades N and R) in table order, going round, continuing from
        /// the account's count of draws (gacha_draws); each is a new level-1 unit.
        /// </summary>
        private List<JObject> Draw(Account account, int count, bool friend)
        {
            var pool = Table("ExportCharacter")
                .Where(c => (int)c["collection_visible"] == 0 && (!friend || (int)c["grade"] <= (int)CharacterGrade.GRADE_NORMAL_GREAT))
                .ToList();
            int next = (int?)account.Data["gacha_draws"] ?? 0;
            var units = new List<JObject>();
            for (int i = 0; i < count; i++)
                units.Add(AddUnit(account, (int)pool[(next + i) % pool.Count]["char_id"]));
            account.Data["gacha_draws"] = next + count;
            return units;
        }

        /// <summary>The answer of a draw: user_tbl, the new units, and the VIP points it gave.</summary>
        private JObject Drawn(Account account, List<JObject> units, int vipPoints)
        {
            account.User["vip_point"] = (int)account.User["vip_point"] + vipPoints;
            var answer = UserTbl(account);
            answer["unit_tbl"] = new JArray(units);
            answer["vpoint_gacha"] = vipPoints;
            answer["vpoint_retake"] = 0;
            return answer;
        }

        /// <summary>The free draw comes back once last_freegacha_checktime has passed (USER_INFO).</summary>
        public static void RenewFreeGacha(Account account)
        {
            var user = account.User;
            if ((int)user["free_gacha"] != 1 && (DateTime)user["last_freegacha_checktime"] <= DateTime.Now)
                user["free_gacha"] = 1;
        }

        /// <summary>
        /// The gacha rows of GET_EVENT_INFORMATION2: the premium, VIP and friend-point draws, the season and
        /// fixed-grade draws and one event draw with its banner, open from yesterday for thirty days; the fixed-grade
        /// row is left out once the account has drawn it.
        /// </summary>
        public static JArray GachaEvents(Account account)
        {
            var rows = new JArray();
            int priority = 0;
            foreach (var kind in new[] { "BasePrimiumGacha", "VipGacha", "FriendGacha", "ExtraBatManGacha", "FixGradeGacha", EventGachaKind })
            {
                if (kind == "FixGradeGacha" && account.Data["fixgrade_drawn"] != null)
                    continue;
                rows.Add(new JObject
                {
                    ["is_event"] = kind == "ExtraBatManGacha" || kind == "FixGradeGacha" || kind == EventGachaKind,
                    ["gacha_kind"] = kind,
                    ["event_banner_img_array"] = kind == EventGachaKind ? new JArray(Url + "/banners/" + kind + ".png") : new JArray(),
                    ["begin_date"] = DateTime.Today.AddDays(-1),
                    ["end_date"] = DateTime.Today.AddDays(30),
                    ["sortpriority"] = priority++,
                });
            }
            return rows;
        }
    }
}
