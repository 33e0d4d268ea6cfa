// Stand-in for the game's server: the story quest commands (helper list, a stage's start, end, failure and revive).
// The stamina purchase of the shortage popup is the shop's (ApiShop.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    // Rules (over the data tables in src/Bundles/AssetDirJson):
    //  - Helpers: GET_ASSISTANT_LIST lists the player's friends (status Complete) first, then the other accounts
    //    that are not on the player's friend list (status None), most recent login first, 10 in all; each row is
    //    the account's profile and the leader of its team in use, as in friend_tbl.
    //  - Start: GAME_START needs the team (deck_oid) and pays the stage's bc_cost in stamina (one point back each
    //    appConfig.ap_recharge_time seconds, as the client counts it). The game: each round of ExportRound in round
    //    order with its first position and first mob entry; each mob of a round drops a card of its own character
    //    (ExportMobStat.char_id), in the entry's order; the clear loot is the stage's first-clear reward
    //    (ExportStage.reward_id, a character; 0 none) while the stage is not cleared yet, no rank or event loot;
    //    no bonus. The game is kept under a new gamedata_index until it ends.
    //  - End (a clear): GAME_END needs the game started. The rank is the client's own rule: S under the stage's
    //    s_rank_clear_turn turns, A under 4 more, B under 8 more, else C. The player gets the stage's user_exp
    //    (ranks by ExportUserRank.next_exp) and as much gold (the tables have no gold column); the player's own
    //    units of the team get the stage's unit_exp, twice for the MVP (the result's x2 badge), levels by
    //    ExportUnitLevelExp up to the grade's top; a helper pays appConfig.help_friend_point friend points when
    //    a friend, else help_recommend_point; every loot card and the clear loot become units; the clear and its
    //    best rank go into clearstage_tbl. The first time every stage of the chapter is cleared, the chapter's
    //    reward is paid (reward_id: 1 crystals, 2 gold, 3 friend points, 4 stamina, else units of that character;
    //    reward_value of it).
    //  - Failure or surrender: SET_FAILED_STAGE ends the game; the stamina is not given back.
    //  - Revive: GAME_RESURRECTION needs a story or tower game started and costs appConfig.game_revive_crystal crystals.
    public partial class Server
    {
        // Error codes of the quest commands (texts in ExportServerText_<lang>).
        public const int ErrorNoStage = 3301;
        public const int ErrorNoGame = 3302;

        partial void RegisterQuest()
        {
            On("GET_ASSISTANT_LIST", r =>
            {
                var user = r.User;
                var friends = FriendTable(user).OfType<JObject>().Where(x => (string)x["status"] == "Complete");
                var others = Store.Accounts
                    .Where(a => a.Oid != user.Oid && FriendRow(user, a.Oid) == null && a.List("unit_tbl").Count > 0)
                    .OrderByDescending(a => (DateTime)a.User["last_login_time"])
                    .Select(a => NewFriendRow(user, a, "None"));
                return new JObject { ["assistant_tbl"] = new JArray(friends.Concat(others).Take(10)) };
            });

            On("GAME_START", r =>
            {
                var user = r.User;
                int stageId = r.Get<int>("stage_id");
                var stage = QuestStage(stageId);
                long deckOid = r.Get<long>("deck_oid");
                NeedDeck(user, deckOid);
                SpendStamina(user, (int)stage["bc_cost"]);
                var game = StageGame(stageId);
                bool cleared = user.List("clearstage_tbl").Any(x => (int)x["stage_id"] == stageId);
                game["clear_gameloot_tbl"] = new JObject { ["general_loot"] = cleared ? 0 : (int)stage["reward_id"], ["rank_loot"] = 0, ["event_loot"] = 0 };
                game["bonus_gameloot_tbl"] = BonusLoot();
                game["gamedata_index"] = Store.NextOid();
                var kept = (JObject)game.DeepClone();
                kept["stage_id"] = stageId;
                kept["deck_oid"] = deckOid;
                kept["assistant_oid"] = (long?)r.Json["assistant_oid"] ?? 0;
                user.Data["quest_game"] = kept;
                var answer = UserTbl(user);
                answer.Merge(game);
                return answer;
            });

            On("GAME_END", r =>
            {
                var user = r.User;
                var game = QuestGame(user, r.Get<long>("gamedata_index"));
                user.Data.Remove("quest_game");
                return QuestClear(user, game, r.Get<int>("clear_turn_count"), r.Get<long>("mvp_unitoid"));
            });

            On("SET_FAILED_STAGE", r =>
            {
                r.User.Data.Remove("quest_game");
                return null;
            });

            On("GAME_RESURRECTION", r =>
            {
                var user = r.User;
                if (user.Data["quest_game"] == null && user.Data["tower_game"] == null)
                    throw new ApiError(ErrorNoGame, "no game started");
                Pay(user, "cash", AppConfig("game_revive_crystal"), ErrorCrystal);
                return UserTbl(user);
            });
        }

        private JToken QuestStage(int stageId)
        {
            var stage = Table("ExportStage").FirstOrDefault(s => (int)s["id"] == stageId);
            if (stage == null)
                throw new ApiError(ErrorNoStage, "no stage " + stageId);
            return stage;
        }

        /// <summary>The rounds of a stage and the loot of their mobs (gamedata_tbl, gameloot_tbl).</summary>
        private JObject StageGame(int stageId)
        {
            var rounds = Table("ExportRound").Where(x => (int)x["stage_id"] == stageId).OrderBy(x => (int)x["round"]).ToList();
            var loot = new JArray();
            foreach (var round in rounds)
            {
                var entry = Table("ExportMobEntry").First(x => (int)x["id"] == (int)round["mob_entry_id"][0]);
                loot.Add(new JArray(entry["mob_id"].Select(m => (int)m).Where(m => m != 0).Select(m => new JObject
                {
                    ["mob_id"] = m,
                    ["loot_unit_id"] = (int)Table("ExportMobStat").First(x => (int)x["mob_id"] == m)["char_id"],
                })));
            }
            return new JObject
            {
                ["gamedata_tbl"] = new JArray(rounds.Select(x => new JObject
                {
                    ["round_id"] = x["id"],
                    ["position_id"] = x["position_id"][0],
                    ["mob_entry_id"] = x["mob_entry_id"][0],
                })),
                ["gameloot_tbl"] = loot,
            };
        }

        /// <summary>A player's bonus loot (bonus_gameloot_tbl): no bonus.</summary>
        private static JObject BonusLoot()
        {
            return new JObject { ["item1"] = 0, ["item2"] = 0 };
        }

        private static JObject QuestGame(Account account, long index)
        {
            var game = account.Data["quest_game"] as JObject;
            if (game == null || (long)game["gamedata_index"] != index)
                throw new ApiError(ErrorNoGame, "no such game " + index);
            return game;
        }

        /// <summary>The client's rank rule (GameManager): S under s_rank_clear_turn turns, A under 4 more, B under 8 more, else C.</summary>
        private static string QuestRank(JToken stage, int turns)
        {
            int s = (int)stage["s_rank_clear_turn"];
            return turns < s ? "S" : turns < s + 4 ? "A" : turns < s + 8 ? "B" : "C";
        }

        private JObject QuestClear(Account account, JObject game, int turns, long mvp)
        {
            int stageId = (int)game["stage_id"];
            var stage = QuestStage(stageId);
            var info = account.User;
            long helper = (long)game["assistant_oid"];
            if (helper != 0)
            {
                var row = FriendRow(account, helper);
                bool friend = row != null && (string)row["status"] == "Complete";
                info["friendship_point"] = (int)info["friendship_point"] + AppConfig(friend ? "help_friend_point" : "help_recommend_point");
            }
            var deck = NeedDeck(account, (long)game["deck_oid"]);
            var team = new[] { "leader", "unit1", "unit2" }.Select(slot => FindUnit(account, (long?)deck[slot] ?? 0)).Where(u => u != null).ToList();
            PayClear(account, stage, team, mvp);
            var units = new JArray(team);
            var cards = game["gameloot_tbl"].SelectMany(x => x).Select(x => (int)x["loot_unit_id"]).ToList();
            cards.Add((int)game["clear_gameloot_tbl"]["general_loot"]);
            foreach (int card in cards.Where(c => c != 0))
            {
                units.Add(AddUnit(account, card));
                Collect(account, card);
            }
            string rank = QuestRank(stage, turns);
            var clears = account.List("clearstage_tbl");
            var clear = clears.OfType<JObject>().FirstOrDefault(x => (int)x["stage_id"] == stageId);
            bool chapterDone = false;
            int chapterId = (int)stage["chapter_id"];
            if (clear == null)
            {
                clears.Add(new JObject { ["stage_id"] = stageId, ["cleargrade"] = rank });
                chapterDone = Table("ExportStage").Where(x => (int)x["chapter_id"] == chapterId)
                    .All(x => clears.Any(c => (int)c["stage_id"] == (int)x["id"]));
            }
            else if ("CBAS".IndexOf(rank) > "CBAS".IndexOf((string)clear["cleargrade"]))
            {
                clear["cleargrade"] = rank;
            }
            var reward = new JObject { ["reward_oid"] = 0, ["reward_value"] = 0, ["is_achieve"] = false, ["li_unit"] = new JArray() };
            if (chapterDone)
            {
                var chapter = Table("ExportChapter").First(x => (int)x["id"] == chapterId);
                var rewardUnits = new JArray();
                Pay(account, (int)chapter["reward_id"], (int)chapter["reward_value"], rewardUnits);
                reward["reward_oid"] = chapter["reward_id"];
                reward["reward_value"] = chapter["reward_value"];
                reward["is_achieve"] = true;
                reward["li_unit"] = rewardUnits;
            }
            var answer = UserTbl(account);
            answer["clear_result_tbl"] = new JObject { ["stage_id"] = stageId, ["stage_clear_rank"] = rank, ["mvp_unit"] = mvp };
            answer["chapt_reward_tbl"] = reward;
            answer["episode_dungeon_tbl"] = null;
            answer["episode_reward_tbl"] = new JObject { ["reward_oid"] = 0, ["reward_value"] = 0, ["is_achieve"] = false, ["li_unit"] = null };
            answer["unit_tbl"] = units;
            return answer;
        }
    }
}
