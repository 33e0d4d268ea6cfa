// Stand-in for the game's server: the menu's commands (profile, purchase info, battle record, account transfer, backup, restore).
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    // Rules:
    //  - UPDATE_COMMENT and UPDATE_NICKNAME store what they are given (a nickname another account has is refused, 1010).
    //  - GET_CRYSTAL: crystal_log_tbl is the account's paid crystals (those its paid orders gave, at most those it
    //    holds) and free ones (the rest of those it holds).
    //  - GET_GAMERECORD: user_rank and user_exp are the account's level and exp; total_login_count counts its sessions,
    //    nonstop_login_count the calendar days in a row it logged in on; total_fspoint_amount and total_gold_amount are
    //    the friend points and gold it holds; ovobattle_rankN_count is 1 for the 1v1 tier it holds now, else 0.
    //  - ACCOUNT_AUTH_CHANGE links the account to the platform account given (account_platform, account_platform_Id);
    //    a platform account already linked to another account is refused (transfer_unavailable). ACCOUNT_LOGIN of no
    //    saved user logs in the account linked to the platform account given.
    //  - ACCOUNT_BACKUP records the platform and the platform's account id (the e-mail) on the account; the restore
    //    commands find the accounts backed up under that platform and id (ACCOUNT_RESTORE_DATA lists them,
    //    LANNOVIA_TESTSEARCHUSER answers the one with the searched user id, else 2402), and ACCOUNT_RESTORE moves the
    //    account to the restoring device.
    public partial class Server
    {
        private const int ErrorAlreadyLinked = 2401;
        private const int ErrorNoBackup = 2402;

        partial void RegisterMenu()
        {
            On("UPDATE_COMMENT", r =>
            {
                r.User.User["today_comment"] = r.Get<string>("today_comment");
                return null;
            });
            On("UPDATE_NICKNAME", r =>
            {
                string nickname = r.Get<string>("nickname");
                if (Store.Accounts.Any(a => a.Oid != r.User.Oid && (string)a.User["nickname"] == nickname))
                    throw new ApiError(1010, "nickname in use");
                r.User.User["nickname"] = nickname;
                return null;
            });
            On("GET_CRYSTAL", r =>
            {
                var answer = UserTbl(r.User);
                int held = (int)r.User.User["cash"];
                int paid = Math.Min(held, r.User.List("purchase_order_tbl").Where(o => (string)o["status"] == "paid").Sum(o => OrderCrystals((int)o["no"])));
                answer["crystal_log_tbl"] = new JObject
                {
                    ["RemainGoods"] = paid,
                    ["RemainFreeGoods"] = held - paid,
                };
                return answer;
            });
            On("GET_GAMERECORD", r =>
            {
                var user = r.User.User;
                var logins = Logins(r.User);
                int grade = (int?)user["ovsobattlescoregrade"] ?? 0;
                var record = new JObject
                {
                    ["user_rank"] = user["user_level"],
                    ["user_exp"] = user["total_exp"],
                    ["nonstop_login_count"] = logins["nonstop"],
                    ["total_login_count"] = logins["total"],
                    ["total_fspoint_amount"] = user["friendship_point"],
                    ["total_gold_amount"] = user["game_money"],
                };
                for (int n = 1; n <= 5; n++)
                    record["ovobattle_rank" + n + "_count"] = grade == n ? 1 : 0;
                return new JObject { ["record_log_tbl"] = record };
            });
            On("ACCOUNT_AUTH_CHANGE", r =>
            {
                var account = Store.Find(long.Parse(r.Get<string>("user_oid")));
                if (account == null)
                    throw new ApiError(1007, "no account");
                string platform = (string)r.Json["account_platform"];
                string id = (string)r.Json["account_platform_Id"];
                var linked = LinkedAccount(platform, id);
                if (linked != null && linked.Oid != account.Oid)
                    throw new ApiError(ErrorAlreadyLinked, "transfer_unavailable");
                account.Data["platform"] = new JObject { ["account_platform"] = platform, ["account_platform_Id"] = id };
                return new JObject { ["account_tbl"] = NewSession(account) };
            });
            On("ACCOUNT_BACKUP", r =>
            {
                r.User.Data["backup"] = new JObject { ["backup_platform"] = r.Get<int>("backup_platform"), ["account_restore_id"] = r.Get<string>("account_restore_id") };
                return null;
            });
            On("ACCOUNT_RESTORE_DATA", r => new JObject
            {
                ["account_backup_tbl"] = new JArray(BackedUp(r).Select(a => new JObject
                {
                    ["user_oid"] = a.Oid,
                    ["nickname"] = a.User["nickname"],
                    ["rank"] = a.User["user_level"],
                })),
            });
            On("LANNOVIA_TESTSEARCHUSER", r =>
            {
                long oid = r.Get<long>("search_user_oid");
                var account = BackedUp(r).FirstOrDefault(a => a.Oid == oid);
                if (account == null)
                    throw new ApiError(ErrorNoBackup, "no backup of this user");
                return new JObject { ["user_search_tbl"] = UserSearchTbl(account) };
            });
            On("ACCOUNT_RESTORE", r =>
            {
                long oid = r.Get<long>("user_oid");
                var account = BackedUp(r).FirstOrDefault(a => a.Oid == oid);
                if (account == null)
                    throw new ApiError(ErrorNoBackup, "no backup of this user");
                account.Data["account_tbl"]["device_id"] = (string)r.Json["device_id"];
                return null;
            });
        }

        /// <summary>The account linked to a platform account (not a guest's empty one).</summary>
        private Account LinkedAccount(string platform, string id)
        {
            if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(platform) || platform == "account_none")
                return null;
            return Store.Accounts.FirstOrDefault(a => a.Data["platform"] != null
                && (string)a.Data["platform"]["account_platform"] == platform && (string)a.Data["platform"]["account_platform_Id"] == id);
        }

        private System.Collections.Generic.IEnumerable<Account> BackedUp(Request r)
        {
            int platform = r.Get<int>("backup_platform");
            string id = r.Get<string>("account_restore_id");
            return Store.Accounts.Where(a => a.Data["backup"] != null && !string.IsNullOrEmpty(id)
                && (int)a.Data["backup"]["backup_platform"] == platform && (string)a.Data["backup"]["account_restore_id"] == id).ToList();
        }

        /// <summary>One more session of the account: the total, and the days in a row it logged in on.</summary>
        private static void CountLogin(Account account)
        {
            var logins = Logins(account);
            var today = DateTime.Now.Date;
            var last = logins["last"] == null || logins["last"].Type == JTokenType.Null ? (DateTime?)null : ((DateTime)logins["last"]).Date;
            logins["total"] = (int)logins["total"] + 1;
            if (last == today.AddDays(-1))
                logins["nonstop"] = (int)logins["nonstop"] + 1;
            else if (last != today)
                logins["nonstop"] = 1;
            logins["last"] = today;
        }

        private static JObject Logins(Account account)
        {
            var logins = account.Data["logins"] as JObject;
            if (logins == null)
                account.Data["logins"] = logins = new JObject { ["total"] = 0, ["nonstop"] = 0, ["last"] = null };
            return logins;
        }
    }
}
