// Stand-in for the game's server: the tower (OutCell) commands (the week's tower, its clears and teams, a floor's start
// and end, the point draw, the rankings).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    // Rules (over the data tables in src/Bundles/AssetDirJson):
    //  - The tower of a week: one tower a week, Monday 00:00 to Sunday 23:59:59; tower_id counts the weeks from Monday
    //    2000-01-03 (week 1). The ranking is worked out when asked and closes with the week (ranking_calc_date is the
    //    next Monday). The floors are the rows of ExportTowerStage (their ExportStage rows chain by unlock_stage_id).
    //  - Clears: GET_TOWER_CLEAR_LIST lists the account's clears of this week's tower (older ones stay in the store).
    //  - Teams: a new account has seven tower teams, slots 1-7, the first holding its units and in use (as its teams);
    //    SET_TOWER_DECK replaces each team sent of the same deck_oid (leader, unit1-unit3) and the one in
    //    tower_deck_use_tbl is in use.
    //  - Start: TOWER_GAME_START needs a floor of ExportTowerStage whose unlock stage the account cleared this week, and
    //    the tower team (tower_deck_oid) with four units of the account; it pays the floor's bc_cost in stamina. The game
    //    is the story quest's (ApiQuest.cs StageGame: each round's first mob entry, each mob dropping a card of its own
    //    character) with no clear loot and no bonus, kept under a new gamedata_index until it ends.
    //  - End (a clear): TOWER_GAME_END needs that game. As a story clear: the stage's user_exp and as much gold, the
    //    team's units get unit_exp (twice the MVP), the dropped cards become units, the rank is the client's rule. Then:
    //    the floor's clear is recorded for this week (a second clear keeps the better run: fewer turns, then less time);
    //    every clear gives the floor's gacha_point tower points; the first clear of a floor in a week pays its
    //    reward_once (1 crystals, 2 gold, 3 friend points, 4 AP, else units of that character) times reward_count; the
    //    week's ranking row is the highest floor cleared, with the turns and seconds of the best run of each cleared
    //    floor added up, and the team's leader.
    //  - Ranking: the week's rows of every account and of the three seeded players (Rivals) ordered by highest floor,
    //    then fewer turns, then less time, then user id; rank = place in that order; prev_rank = place last week (0
    //    none). The friends ranking (_FOR_LINE) is the same order over the account and its friends (status Complete),
    //    ranked among themselves. Rank rewards (tower_calc_reward_tbl) are shown, not paid.
    //  - Point draw: levels 1-3 open at TowerPointMax points (cumulative, as the client counts them); a draw of level L
    //    needs that many tower points and spends them; it gives one unit of the level's list (the characters the unit
    //    book shows, collection_visible 0: grade 1 for level 1, grades 1-2 for level 2, grade 2 and up for level 3):
    //    the account's n-th point draw takes place n of the list, going round.
    public partial class Server
    {
        // Error codes of the tower commands (texts in ExportServerText_<lang>).
        public const int ErrorTowerFloor = 3401;
        public const int ErrorTowerTeam = 3402;
        public const int ErrorTowerGame = 3403;
        public const int ErrorTowerPoints = 3404;

        /// <summary>The points at which draw levels 1, 2 and 3 open.</summary>
        public static readonly int[] TowerPointMax = { 100, 300, 500 };

        /// <summary>The seeded ranking rows: three other players and their records this week and last week
        /// (highest floor, turns, seconds), so that the rankings order more than one player.</summary>
        private static readonly (long Id, string Nickname, int Leader, int[] ThisWeek, int[] LastWeek)[] Rivals =
        {
            (1, "Seha", 1003, new[] { 5, 30, 600 }, new[] { 4, 22, 480 }),
            (2, "Yuri", 1002, new[] { 3, 18, 400 }, new[] { 5, 31, 650 }),
            (3, "Mirae", 1001, new[] { 1, 6, 120 }, new[] { 2, 12, 260 }),
        };

        private static readonly DateTime FirstTowerWeek = new DateTime(2000, 1, 3);

        partial void RegisterTower()
        {
            On("GET_TOWER_INFO", r =>
            {
                var begin = WeekBegin();
                return new JObject
                {
                    ["tower_info_tbl"] = new JArray(new JObject
                    {
                        ["tower_id"] = TowerId(),
                        ["begintime"] = begin,
                        ["endtime"] = begin.AddDays(7).AddSeconds(-1),
                        ["next_begintime"] = begin.AddDays(7),
                        ["ranking_calc_date"] = begin.AddDays(7),
                    }),
                    ["tower_gacha_tbl"] = new JObject
                    {
                        ["gacha_lv1"] = new JArray(TowerGachaList(1)),
                        ["gacha_lv2"] = new JArray(TowerGachaList(2)),
                        ["gacha_lv3"] = new JArray(TowerGachaList(3)),
                        ["lv1_max"] = TowerPointMax[0],
                        ["lv2_max"] = TowerPointMax[1],
                        ["lv3_max"] = TowerPointMax[2],
                    },
                    // Ranks 1, 2, 3, 4-10 and 11-30 (range: from * 100 + to, as the reward popup reads it): crystals.
                    ["tower_calc_reward_tbl"] = new JArray(new[] { (1, 100), (2, 70), (3, 50), (410, 30), (1130, 10) }
                        .Select(x => new JObject { ["range"] = x.Item1, ["reward_item_type"] = 1, ["reward_item_value"] = x.Item2 })),
                };
            });

            On("GET_TOWER_CLEAR_LIST", r => new JObject { ["tower_dungeon_tbl"] = new JArray(TowerClears(r.User, TowerId())) });

            On("SET_TOWER_DECK", r =>
            {
                var decks = r.User.List("tower_deck_tbl");
                foreach (var team in r.Json["tower_deck_tbl"].OfType<JObject>())
                {
                    var deck = decks.OfType<JObject>().FirstOrDefault(d => (long)d["deck_oid"] == (long)team["deck_oid"]);
                    if (deck == null)
                        continue;
                    foreach (var slot in TowerSlots)
                        deck[slot] = (long?)team[slot] ?? 0;
                }
                long use = (long)r.Json["tower_deck_use_tbl"]["tower_deck_oid"];
                foreach (var deck in decks.OfType<JObject>())
                    deck["is_use"] = (long)deck["deck_oid"] == use;
                return null;
            });

            On("TOWER_GAME_START", r =>
            {
                var user = r.User;
                int stageId = r.Get<int>("stage_id");
                var floor = TowerFloor(stageId);
                var stage = QuestStage(stageId);
                int unlock = (int)stage["unlock_stage_id"];
                if (unlock != 0 && !TowerClears(user, TowerId()).Any(c => (int)c["stage_id"] == unlock))
                    throw new ApiError(ErrorTowerFloor, "floor " + floor["no"] + " is locked");
                long deckOid = (long?)r.Json["tower_deck_oid"] ?? 0;
                TowerTeam(user, deckOid);
                SpendStamina(user, (int)stage["bc_cost"]);
                var game = StageGame(stageId);
                game["clear_gameloot_tbl"] = new JObject { ["general_loot"] = 0, ["rank_loot"] = 0, ["event_loot"] = 0 };
                game["bonus_gameloot_tbl"] = BonusLoot();
                game["gamedata_index"] = Store.NextOid();
                var kept = (JObject)game.DeepClone();
                kept["stage_id"] = stageId;
                kept["tower_deck_oid"] = deckOid;
                user.Data["tower_game"] = kept;
                var answer = UserTbl(user);
                answer.Merge(game);
                return answer;
            });

            On("TOWER_GAME_END", r =>
            {
                var user = r.User;
                var game = user.Data["tower_game"] as JObject;
                if (game == null || (long)game["gamedata_index"] != r.Get<long>("gamedata_index"))
                    throw new ApiError(ErrorTowerGame, "no such tower game");
                user.Data.Remove("tower_game");
                return TowerClear(user, game, r.Get<int>("clear_turn_count"), r.Get<int>("clear_time"), r.Get<long>("mvp_unitoid"));
            });

            On("TOWER_REWARD_GACHA", r =>
            {
                var account = r.User;
                int level = r.Get<int>("tower_gacha_level");
                if (level < 1 || level > TowerPointMax.Length)
                    throw new ApiError(ErrorTowerPoints, "no draw level " + level);
                Pay(account, "tower_point", TowerPointMax[level - 1], ErrorTowerPoints);
                var list = TowerGachaList(level);
                int drawn = (int?)account.Data["tower_draws"] ?? 0;
                account.Data["tower_draws"] = drawn + 1;
                var answer = UserTbl(account);
                answer["unit_tbl"] = new JArray(AddUnit(account, list[drawn % list.Count]));
                return answer;
            });

            On("TOWER_RANKING", r => TowerRanking(r.User, TowerId()));
            On("TOWER_RANKING_LASTWEEK", r => TowerRanking(r.User, TowerId() - 1));
            On("TOWER_RANKING_FOR_LINE", r => new JObject { ["tower_ranking_tbl"] = new JArray(FriendRanking(r.User, TowerId())) });
            On("TOWER_RANKING_FOR_LINE_LASTWEEK", r => new JObject { ["tower_ranking_tbl"] = new JArray(FriendRanking(r.User, TowerId() - 1)) });
        }

        private static readonly string[] TowerSlots = { "leader", "unit1", "unit2", "unit3" };

        /// <summary>A new account's seven tower teams, slots numbered from 1; the first holds its units and is in use.</summary>
        partial void NewAccountTower(Account account)
        {
            var units = account.List("unit_tbl");
            for (int slot = 1; slot <= 7; slot++)
            {
                var team = new JObject { ["deck_oid"] = Store.NextOid(), ["slotnum"] = slot };
                for (int i = 0; i < TowerSlots.Length; i++)
                    team[TowerSlots[i]] = slot == 1 && i < units.Count ? units[i]["unit_oid"] : 0;
                team["is_use"] = slot == 1;
                account.List("tower_deck_tbl").Add(team);
            }
        }

        /// <summary>This week's tower.</summary>
        private static int TowerId()
        {
            return (int)((WeekBegin() - FirstTowerWeek).TotalDays / 7) + 1;
        }

        private JToken TowerFloor(int stageId)
        {
            var floor = Table("ExportTowerStage").FirstOrDefault(x => (int)x["stage_id"] == stageId);
            if (floor == null)
                throw new ApiError(ErrorTowerFloor, "no tower floor " + stageId);
            return floor;
        }

        private static IEnumerable<JObject> TowerClears(Account account, int towerId)
        {
            return account.List("tower_dungeon_tbl").OfType<JObject>().Where(c => (int)c["tower_id"] == towerId);
        }

        /// <summary>The account's tower team of that deck_oid, with four of the account's units.</summary>
        private static JObject TowerTeam(Account account, long deckOid)
        {
            var team = account.List("tower_deck_tbl").OfType<JObject>().FirstOrDefault(d => (long)d["deck_oid"] == deckOid);
            if (team == null || TowerSlots.Any(s => FindUnit(account, (long?)team[s] ?? 0) == null))
                throw new ApiError(ErrorTowerTeam, "no full tower team " + deckOid);
            return team;
        }

        /// <summary>The units of a draw level: the characters the unit book shows (collection_visible 0) of grade 1 for
        /// level 1, of grades 1-2 for level 2, of grade 2 and up for level 3.</summary>
        private List<int> TowerGachaList(int level)
        {
            return Table("ExportCharacter")
                .Where(c => (int)c["collection_visible"] == 0)
                .Where(c => level == 1 ? (int)c["grade"] == 1 : level == 2 ? (int)c["grade"] <= 2 : (int)c["grade"] >= 2)
                .Select(c => (int)c["char_id"]).ToList();
        }

        private JObject TowerClear(Account account, JObject game, int turns, int seconds, long mvp)
        {
            int stageId = (int)game["stage_id"];
            var stage = QuestStage(stageId);
            var floor = TowerFloor(stageId);
            var team = TowerTeam(account, (long)game["tower_deck_oid"]);
            var info = account.User;
            var members = TowerSlots.Select(slot => FindUnit(account, (long)team[slot])).ToList();
            PayClear(account, stage, members, mvp);
            var units = new JArray(members);
            foreach (int card in game["gameloot_tbl"].SelectMany(x => x).Select(x => (int)x["loot_unit_id"]).Where(c => c != 0))
                units.Add(AddUnit(account, card));

            int towerId = TowerId();
            var now = DateTime.Now;
            var clear = TowerClears(account, towerId).FirstOrDefault(c => (int)c["stage_id"] == stageId);
            bool first = clear == null;
            if (first)
            {
                clear = new JObject
                {
                    ["tower_id"] = towerId,
                    ["user_id"] = account.Oid,
                    ["stage_id"] = stageId,
                    ["stage_no"] = floor["no"],
                    ["score"] = 0,
                    ["clear_turn"] = turns,
                    ["clear_time"] = seconds,
                    ["reg_date"] = now,
                };
                account.List("tower_dungeon_tbl").Add(clear);
            }
            else if (turns < (int)clear["clear_turn"] || turns == (int)clear["clear_turn"] && seconds < (int)clear["clear_time"])
            {
                clear["clear_turn"] = turns;
                clear["clear_time"] = seconds;
            }
            clear["edit_date"] = now;
            info["tower_point"] = (int)info["tower_point"] + (int)floor["gacha_point"];

            var reward = new JObject { ["reward_oid"] = 0, ["reward_value"] = 0, ["is_achieve"] = false, ["li_unit"] = new JArray() };
            if (first)
            {
                var rewardUnits = new JArray();
                Pay(account, (int)floor["reward_once"], (int)floor["reward_count"], rewardUnits);
                reward["reward_oid"] = floor["reward_once"];
                reward["reward_value"] = floor["reward_count"];
                reward["is_achieve"] = true;
                reward["li_unit"] = rewardUnits;
            }

            var clears = TowerClears(account, towerId).ToList();
            var rows = account.List("tower_ranking_tbl");
            var week = rows.OfType<JObject>().FirstOrDefault(x => (int)x["tower_id"] == towerId);
            if (week == null)
                rows.Add(week = new JObject { ["tower_id"] = towerId });
            week["high_stage_no"] = clears.Max(c => (int)c["stage_no"]);
            week["total_turn"] = clears.Sum(c => (int)c["clear_turn"]);
            week["total_time"] = clears.Sum(c => (int)c["clear_time"]);
            week["leader_table_index"] = FindUnit(account, (long)team["leader"])["unit_table_index"];

            var answer = UserTbl(account);
            answer["unit_tbl"] = units;
            answer["tower_dungeon_tbl"] = clear;
            answer["tower_reward_tbl"] = reward;
            answer["clear_result_tbl"] = new JObject { ["stage_id"] = stageId, ["stage_clear_rank"] = QuestRank(stage, turns), ["mvp_unit"] = mvp };
            answer["tower_ranking_tbl"] = FriendRanking(account, towerId).FirstOrDefault(x => (long)x["user_id"] == account.Oid);
            return answer;
        }

        /// <summary>A story or tower clear's pay (ApiQuest.cs QuestClear, TOWER_GAME_END): the stage's user_exp and as much
        /// gold, ranks by ExportUserRank.next_exp; each unit the stage's unit_exp, twice the MVP, levels by ExportUnitLevelExp
        /// up to the grade's top.</summary>
        private void PayClear(Account account, JToken stage, IEnumerable<JObject> units, long mvp)
        {
            var info = account.User;
            int gain = (int)stage["user_exp"];
            info["total_exp"] = (long)info["total_exp"] + gain;
            info["game_money"] = (long)info["game_money"] + gain;
            var ranks = Table("ExportUserRank");
            while (true)
            {
                var row = ranks.FirstOrDefault(x => (int)x["level"] == (int)info["user_level"]);
                if (row == null || (long)info["total_exp"] < (int)row["next_exp"] || !ranks.Any(x => (int)x["level"] == (int)info["user_level"] + 1))
                    break;
                info["user_level"] = (int)info["user_level"] + 1;
            }
            foreach (var unit in units)
            {
                int grade = (int)Character(unit)["grade"];
                var top = LevelExp(grade, MaxLevel(grade));
                int exp = (int)unit["unit_total_exp"] + (int)stage["unit_exp"] * ((long)unit["unit_oid"] == mvp ? 2 : 1);
                if (top != null && exp >= (int)top["next_exp"])
                    exp = (int)top["next_exp"] - 1;
                unit["unit_total_exp"] = exp;
                unit["unit_level"] = LevelOf(grade, exp);
            }
        }

        /// <summary>A week's ranking rows (ApiOutCellRankingInfo) in rank order: the seeded players' and every account's.</summary>
        private List<JObject> TowerOrder(int towerId)
        {
            var rows = Rivals.Select(x => (x.Id, x.Nickname, x.Leader, Record: towerId == TowerId() ? x.ThisWeek : towerId == TowerId() - 1 ? x.LastWeek : null))
                .Where(x => x.Record != null)
                .Select(x => new JObject
                {
                    ["user_id"] = x.Id,
                    ["nickname"] = x.Nickname,
                    ["leader_table_index"] = x.Leader,
                    ["high_stage_no"] = x.Record[0],
                    ["total_turn"] = x.Record[1],
                    ["total_time"] = x.Record[2],
                }).ToList();
            foreach (var account in Store.Accounts)
            {
                var week = account.List("tower_ranking_tbl").OfType<JObject>().FirstOrDefault(x => (int)x["tower_id"] == towerId);
                if (week == null)
                    continue;
                var row = (JObject)week.DeepClone();
                row["user_id"] = account.Oid;
                row["nickname"] = account.User["nickname"];
                rows.Add(row);
            }
            return rows.OrderByDescending(x => (int)x["high_stage_no"]).ThenBy(x => (int)x["total_turn"]).ThenBy(x => (int)x["total_time"])
                .ThenBy(x => (long)x["user_id"]).ToList();
        }

        /// <summary>Rows of a week in order, given their rank (place) and prev_rank (place among the same players the
        /// week before, 0 none).</summary>
        private List<JObject> Ranked(List<JObject> rows, List<JObject> before, int towerId)
        {
            for (int i = 0; i < rows.Count; i++)
            {
                rows[i]["tower_id"] = towerId;
                rows[i]["rank"] = i + 1;
                rows[i]["prev_rank"] = before.FindIndex(x => (long)x["user_id"] == (long)rows[i]["user_id"]) + 1;
            }
            return rows;
        }

        /// <summary>TOWER_RANKING(_LASTWEEK): the week's list and the account's own row (rank 0 when it has none).</summary>
        private JObject TowerRanking(Account account, int towerId)
        {
            var list = Ranked(TowerOrder(towerId), TowerOrder(towerId - 1), towerId);
            var mine = list.FirstOrDefault(x => (long)x["user_id"] == account.Oid) ?? new JObject
            {
                ["rank"] = 0,
                ["prev_rank"] = 0,
                ["tower_id"] = towerId,
                ["user_id"] = account.Oid,
                ["nickname"] = account.User["nickname"],
                ["leader_table_index"] = 0,
                ["high_stage_no"] = 0,
                ["total_turn"] = 0,
                ["total_time"] = 0,
            };
            return new JObject { ["tower_ranking_tbl"] = mine, ["tower_user_ranking_tbl"] = new JArray(list) };
        }

        /// <summary>The friends ranking of a week (ApiOutCellRankingLineInfo): the account and its friends, ranked among
        /// themselves; the profile keys are the account's (no LINE picture).</summary>
        private List<JObject> FriendRanking(Account account, int towerId)
        {
            var friends = new HashSet<long>(account.List("friend_tbl").Where(x => (string)x["status"] == "Complete").Select(x => (long)x["friend_oid"]));
            friends.Add(account.Oid);
            var list = Ranked(TowerOrder(towerId).Where(x => friends.Contains((long)x["user_id"])).ToList(),
                TowerOrder(towerId - 1).Where(x => friends.Contains((long)x["user_id"])).ToList(), towerId);
            foreach (var row in list)
            {
                row["userKey"] = ((long)row["user_id"]).ToString();
                row["displayName"] = row["nickname"];
                row["pictureUrl"] = null;
            }
            return list;
        }
    }
}
