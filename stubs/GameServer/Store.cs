// Stand-in for the game's server: the account store, kept in memory and, when a path is given, in one JSON file.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public class Store
    {
        private readonly string path;
        private readonly JObject data;

        /// <summary>Billing receipts are accepted only when a test sets this.</summary>
        public bool Paid;

        public Store(string path)
        {
            this.path = path;
            data = path != null && File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject { ["next_oid"] = 10000001L, ["accounts"] = new JObject() };
        }

        public long NextOid()
        {
            long oid = (long)data["next_oid"];
            data["next_oid"] = oid + 1;
            return oid;
        }

        public IEnumerable<Account> Accounts
        {
            get { return ((JObject)data["accounts"]).Properties().Select(p => new Account((JObject)p.Value)); }
        }

        public Account Find(long user_oid)
        {
            var a = data["accounts"][user_oid.ToString()] as JObject;
            return a == null ? null : new Account(a);
        }

        public Account Add(JObject account)
        {
            data["accounts"][(string)account["user_tbl"]["user_oid"]] = account;
            return new Account(account);
        }

        public void Save()
        {
            if (path != null)
                File.WriteAllText(path, data.ToString());
        }
    }

    /// <summary>One account: its tables as the API sends them, keyed by the answer's field names.</summary>
    public class Account
    {
        public readonly JObject Data;

        public Account(JObject data)
        {
            Data = data;
        }

        public long Oid { get { return (long)Data["user_tbl"]["user_oid"]; } }
        public JObject User { get { return (JObject)Data["user_tbl"]; } }

        public JArray List(string name)
        {
            var list = Data[name] as JArray;
            if (list == null)
                Data[name] = list = new JArray();
            return list;
        }

        /// <summary>Marks a list as changed since the client last read it (sync_result).</summary>
        public void Changed(string flag)
        {
            var sync = Data["sync"] as JObject;
            if (sync == null)
                Data["sync"] = sync = new JObject();
            sync[flag] = true;
        }

        public void Clear(string flag)
        {
            var sync = Data["sync"] as JObject;
            if (sync != null)
                sync.Remove(flag);
        }

        public JObject TakeSync()
        {
            var sync = Data["sync"] as JObject ?? new JObject();
            var answer = new JObject();
            foreach (var flag in new[] { "is_sync_achieve", "is_sync_postbox", "is_sync_friend", "is_sync_collection", "is_sync_emblem", "is_sync_attendance", "is_sync_achievement_fixed_unit" })
                answer[flag] = sync[flag] != null;
            answer["li_complete_achievement"] = sync["li_complete_achievement"] ?? new JArray();
            sync.Remove("li_complete_achievement");
            return answer;
        }

        /// <summary>An achievement newly achieved: told once in sync_result.li_complete_achievement.</summary>
        public void Completed(long achievementOid)
        {
            Changed("is_sync_achieve");
            var sync = (JObject)Data["sync"];
            var list = sync["li_complete_achievement"] as JArray;
            if (list == null)
                sync["li_complete_achievement"] = list = new JArray();
            list.Add(achievementOid);
        }
    }
}
