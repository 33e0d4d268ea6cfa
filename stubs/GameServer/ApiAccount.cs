// Stand-in for the game's server: version, account and the lists the client loads at start.
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Server
    {
        /// <summary>The host name the answers give for the server; the client's host map points it here.</summary>
        public const string Url = "http://game.example";

        private void RegisterCommands()
        {
            On("GET_VERSION", r => new JObject
            {
                ["version_tbl"] = new JObject
                {
                    ["appVersion"] = "1.0.0",
                    ["resVersion"] = "1.0.0",
                    ["termsVersion"] = "1",
                    ["resource"] = new JArray(Directory.GetDirectories(Path.Combine(Root, "src", "Bundles")).OrderBy(d => d, StringComparer.Ordinal)
                        .Select(d => new JObject { ["url"] = Url + "/bundles/" + Path.GetFileName(d) + "_Android.unity3d", ["version"] = "1.0.0" })),
                    ["force_update_url"] = "",
                    ["help_page_url"] = "http://help.example",
                    ["isNecessariness"] = false,
                },
            });
            On("ACCOUNT_LOGIN", r =>
            {
                var account = Store.Find(r.Get<long>("user_oid")) ?? LinkedAccount((string)r.Json["account_platform"], (string)r.Json["account_platform_Id"]);
                if (account == null)
                    throw new ApiError(1007, "no account");
                return new JObject { ["account_tbl"] = NewSession(account) };
            });
            On("ACCOUNT_CREATE", r => new JObject { ["account_tbl"] = NewSession(CreateAccount(r)) });
            On("USER_INFO", r =>
            {
                RenewFreeGacha(r.User);
                return UserTbl(r.User);
            });
            On("UPDATE_TUTORIAL_LEVEL", r =>
            {
                r.User.User["tutorial_level"] = r.Get<int>("tutorial_level");
                return null;
            });
            ListCommand("GET_UNIT_LIST", "unit_tbl", null);
            ListCommand("GET_DECK_LIST", "deck_tbl", null);
            ListCommand("GET_CLEAR_STAGE", "clearstage_tbl", null);
            ListCommand("GET_TOWER_DECK_LIST", "tower_deck_tbl", null);
            ListCommand("GET_POSTBOX_LIST", "postbox_tbl", "is_sync_postbox");
            ListCommand("GET_COLLECTION", "collection_tbl", "is_sync_collection");
            ListCommand("GET_CUBE_LIST", "cube_tbl", null);
            On("TOWER_BANNER", r => new JObject { ["banner_tbl"] = new JArray() });
            RegisterMain();
            RegisterQuest();
            RegisterTower();
            RegisterMulti();
            RegisterShop();
            RegisterGacha();
            RegisterUnit();
            RegisterFriend();
            RegisterMenu();
            RegisterEpisode();
        }

        // The commands of each part of the game, one file each.
        partial void RegisterMain();
        partial void RegisterQuest();
        partial void RegisterTower();
        partial void RegisterMulti();
        partial void RegisterShop();
        partial void RegisterGacha();
        partial void RegisterUnit();
        partial void RegisterFriend();
        partial void RegisterMenu();
        partial void RegisterEpisode();
        partial void NewAccountMain(Account account);
        partial void NewAccountTower(Account account);

        private void ListCommand(string cmd, string list, string flag)
        {
            On(cmd, r =>
            {
                if (flag != null)
                    r.User.Clear(flag);
                return new JObject { [list] = r.User.List(list) };
            });
        }

        private JObject NewSession(Account account)
        {
            var session = (JObject)account.Data["account_tbl"];
            session["sessionkey"] = new Random().Next(1, int.MaxValue);
            account.User["last_login_time"] = DateTime.Now;
            CountLogin(account);
            return session;
        }

        private JObject UserTbl(Account account)
        {
            account.User["server_time"] = DateTime.Now;
            return new JObject { ["user_tbl"] = account.User };
        }

        /// <summary>A new account: level 1, the first three characters of ExportCharacter as its units and its team.</summary>
        private Account CreateAccount(Request r)
        {
            string nickname = r.Get<string>("nickname");
            if (Store.Accounts.Any(a => (string)a.User["nickname"] == nickname))
                throw new ApiError(1010, "nickname in use");
            long oid = Store.NextOid();
            var rank = Table("ExportUserRank").FirstOrDefault();
            var now = DateTime.Now;
            var account = new JObject
            {
                ["account_tbl"] = new JObject { ["user_oid"] = oid, ["sessionkey"] = 0, ["device_id"] = (string)r.Json["device_id"], ["pushonoff"] = true },
                ["platform"] = new JObject { ["account_platform"] = (string)r.Json["account_platform"], ["account_platform_Id"] = (string)r.Json["account_platform_Id"] },
                ["user_tbl"] = new JObject
                {
                    ["user_oid"] = oid,
                    ["publisher_id"] = "",
                    ["nickname"] = nickname,
                    ["today_comment"] = "",
                    ["unit_inventory_max"] = 50,
                    ["friend_count_max"] = rank == null ? 20 : (int)rank["max_friend"],
                    ["last_energy"] = rank == null ? 10 : (int)rank["max_bc"],
                    ["last_energy_check_time"] = now,
                    ["game_money"] = 10000,
                    ["cash"] = 100,
                    ["vip_point"] = 0,
                    ["friendship_point"] = 0,
                    ["total_exp"] = 0,
                    ["user_level"] = 1,
                    ["created_time"] = now,
                    ["last_login_time"] = now,
                    ["tutorial_level"] = -1,
                    ["battle_pass"] = 5,
                    ["last_battlepass_check_time"] = now,
                    ["server_time"] = now,
                    ["battle_money"] = 0,
                    ["ovsobattlescore"] = 0,
                    ["ovsobattlescoregrade"] = 0,
                    ["tower_point"] = 0,
                    ["free_gacha"] = 1,
                    ["last_freegacha_checktime"] = now,
                    ["rankPkg_rank"] = 0,
                },
            };
            var result = Store.Add(account);
            var units = Table("ExportCharacter").Take(3).Select(c => AddUnit(result, (int)c["char_id"])).ToList();
            // Seven teams, slots numbered from 1 as the client reads them; the first holds the units and is in use.
            for (int slot = 1; slot <= 7; slot++)
                result.List("deck_tbl").Add(new JObject
                {
                    ["deck_oid"] = Store.NextOid(),
                    ["slotnum"] = slot,
                    ["leader"] = slot == 1 && units.Count > 0 ? units[0]["unit_oid"] : 0,
                    ["unit1"] = slot == 1 && units.Count > 1 ? units[1]["unit_oid"] : 0,
                    ["unit2"] = slot == 1 && units.Count > 2 ? units[2]["unit_oid"] : 0,
                    ["is_use"] = slot == 1,
                });
            NewAccountMain(result);
            NewAccountTower(result);
            return result;
        }

        /// <summary>A new level-1 unit of a character, with the character's skills.</summary>
        public JObject AddUnit(Account account, int charId)
        {
            var c = Table("ExportCharacter").First(x => (int)x["char_id"] == charId);
            var unit = new JObject
            {
                ["unit_oid"] = Store.NextOid(),
                ["user_oid"] = account.Oid,
                ["unit_table_index"] = charId,
                ["unit_total_exp"] = 0,
                ["unit_level"] = 1,
                ["unit_level_upgrade"] = 0,
                ["unit_luck_point"] = 0,
                ["boost_attack"] = 0,
                ["boost_distance"] = 0,
                ["boost_hp"] = 0,
                ["ultimateskill"] = (int?)c["skill_ultimate"] ?? 0,
                ["ultimateskill_exp"] = 0,
                ["activeskill"] = (int?)c["skill_active"] ?? 0,
                ["doubleskill"] = 0,
                ["unit_equip_cubeid"] = 0,
                ["ishold"] = false,
                ["take_time"] = DateTime.Now,
            };
            account.List("unit_tbl").Add(unit);
            Collect(account, charId);
            return unit;
        }
    }
}
