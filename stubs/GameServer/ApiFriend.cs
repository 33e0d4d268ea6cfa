// Stand-in for the game's server: friends (search, request, accept, reject, delete, the friend list).
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Server
    {
        // Rules: a request puts a row on both accounts' friend_tbl, "Wait" on the sender's and "Request" on the
        // receiver's; accepting turns both into "Complete"; cancelling (reject or delete) removes both. A request to
        // yourself, to an unknown account or to someone already on your list (either state) is refused; accepting
        // or cancelling needs the row. Each change marks the other account's is_sync_friend. The rows answer with
        // the friend's current profile and leader unit. A new friendship's relationship reward is friend points
        // (RewardType 3), as many as ExportAppConfigs' help_friend_point.
        partial void RegisterFriend()
        {
            On("SEARCH_USER_INFO", r =>
            {
                var found = Store.Find(r.Get<long>("search_user_oid"));
                if (found == null)
                    throw new ApiError(2301, "no such user");
                return new JObject { ["user_search_tbl"] = UserSearchTbl(found) };
            });
            On("GET_FRIEND_LIST", r =>
            {
                r.User.Clear("is_sync_friend");
                return new JObject { ["friend_tbl"] = FriendTable(r.User) };
            });
            On("SET_FRIEND_REQUEST", r =>
            {
                long oid = r.Get<long>("friend_oid");
                var other = Store.Find(oid);
                if (other == null)
                    throw new ApiError(2301, "no such user");
                if (oid == r.User.Oid)
                    throw new ApiError(2302, "a request to yourself");
                if (FriendRow(r.User, oid) != null)
                    throw new ApiError(2303, "already a friend or requested");
                r.User.List("friend_tbl").Add(NewFriendRow(r.User, other, "Wait"));
                other.List("friend_tbl").Add(NewFriendRow(other, r.User, "Request"));
                other.Changed("is_sync_friend");
                return null;
            });
            On("SET_FRIEND_AGREE", r =>
            {
                long oid = r.Get<long>("friend_oid");
                var row = FriendRow(r.User, oid);
                if (row == null || (string)row["status"] != "Request")
                    throw new ApiError(2304, "no such request");
                row["status"] = "Complete";
                var other = Store.Find(oid);
                var back = FriendRow(other, r.User.Oid);
                if (back != null)
                    back["status"] = "Complete";
                other.Changed("is_sync_friend");
                return null;
            });
            On("SET_FRIEND_CANCEL", r =>
            {
                long oid = r.Get<long>("friend_oid");
                var row = FriendRow(r.User, oid);
                if (row == null)
                    throw new ApiError(2304, "no such friend or request");
                RemoveFriend(r.User, oid);
                return new JObject { ["friend_tbl"] = FriendTable(r.User) };
            });
            On("SET_FRIEND_BATCH_CANCEL", r =>
            {
                foreach (var row in r.User.List("friend_tbl").Where(x => (string)x["status"] == "Request").ToList())
                    RemoveFriend(r.User, (long)row["friend_oid"]);
                return new JObject { ["friend_tbl"] = FriendTable(r.User) };
            });
        }

        /// <summary>An account as the user search answers it: its profile and its leader unit.</summary>
        private static JObject UserSearchTbl(Account found)
        {
            var leader = LeaderUnit(found);
            return new JObject
            {
                ["user_oid"] = found.Oid,
                ["publisher_id"] = found.User["publisher_id"],
                ["nickname"] = found.User["nickname"],
                ["todaycomment"] = found.User["today_comment"],
                ["friend_count_max"] = found.User["friend_count_max"],
                ["total_exp"] = found.User["total_exp"],
                ["user_level"] = found.User["user_level"],
                ["last_login_time"] = found.User["last_login_time"],
                ["unit_oid"] = leader["unit_oid"],
                ["unit_table_index"] = leader["unit_table_index"],
                ["unit_total_exp"] = leader["unit_total_exp"],
                ["unit_level"] = leader["unit_level"],
                ["unit_level_upgrade"] = leader["unit_level_upgrade"],
                ["unit_luck_point"] = leader["unit_luck_point"],
                ["boost_attack"] = leader["boost_attack"],
                ["boost_distance"] = leader["boost_distance"],
                ["boost_hp"] = leader["boost_hp"],
                ["abilityslot1"] = false,
                ["abilityskill1"] = 0,
                ["abilityslot2"] = false,
                ["abilityskill2"] = 0,
                ["abilityslot3"] = false,
                ["abilityskill3"] = 0,
                ["unit_equip_cubeid"] = leader["unit_equip_cubeid"],
            };
        }

        /// <summary>The leader of the account's team in use (else of its first team, else its first unit).</summary>
        private static JObject LeaderUnit(Account account)
        {
            var decks = account.List("deck_tbl");
            var deck = decks.FirstOrDefault(d => (bool?)d["is_use"] == true) ?? decks.FirstOrDefault();
            var units = account.List("unit_tbl");
            JToken unit = null;
            if (deck != null)
                unit = units.FirstOrDefault(u => (long)u["unit_oid"] == (long)deck["leader"]);
            return (JObject)(unit ?? units.FirstOrDefault() ?? new JObject());
        }

        private static JObject FriendRow(Account owner, long friendOid)
        {
            return (JObject)owner.List("friend_tbl").FirstOrDefault(x => (long)x["friend_oid"] == friendOid);
        }

        private JObject NewFriendRow(Account owner, Account friend, string status)
        {
            var row = new JObject
            {
                ["user_oid"] = owner.Oid,
                ["friend_oid"] = friend.Oid,
                ["status"] = status,
                ["rspoint_cycle"] = 0,
                ["rspoint"] = 0,
                ["rspoint_reward_oid"] = 3,
                ["rspoint_reward_value"] = AppConfig("help_friend_point"),
                ["is_rspoint_achieve"] = false,
                ["is_line_friend"] = false,
            };
            Refresh(row, friend);
            return row;
        }

        /// <summary>The friend's profile and leader unit as they are now.</summary>
        private static void Refresh(JObject row, Account friend)
        {
            var leader = LeaderUnit(friend);
            row["nickname"] = friend.User["nickname"];
            row["user_level"] = friend.User["user_level"];
            row["today_comment"] = friend.User["today_comment"];
            row["last_login_time"] = friend.User["last_login_time"];
            row["lastused_leaderoid"] = leader["unit_oid"] ?? 0;
            foreach (var key in new[] { "unit_table_index", "unit_total_exp", "unit_level", "unit_luck_point", "boost_attack", "boost_distance",
                "boost_hp", "ultimateskill", "ultimateskill_exp", "unit_level_upgrade", "unit_equip_cubeid" })
                row[key] = leader[key] ?? 0;
        }

        private JArray FriendTable(Account owner)
        {
            var list = owner.List("friend_tbl");
            foreach (JObject row in list)
            {
                var friend = Store.Find((long)row["friend_oid"]);
                if (friend != null)
                    Refresh(row, friend);
            }
            return list;
        }

        private void RemoveFriend(Account owner, long friendOid)
        {
            owner.List("friend_tbl").Remove(FriendRow(owner, friendOid));
            var other = Store.Find(friendOid);
            if (other == null)
                return;
            var back = FriendRow(other, owner.Oid);
            if (back != null)
                other.List("friend_tbl").Remove(back);
            other.Changed("is_sync_friend");
        }
    }
}
