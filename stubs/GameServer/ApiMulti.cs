// Stand-in for the game's server: the multiplayer commands (co-op rooms and their games, 1v1 matchmaking and its
// games, the battle pass and the battle shop). The rooms and matches themselves live in Rooms.cs, on the sockets.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    // Rules (the numbers that are the server's own are in BattleModeInfo; the rest is over the data tables):
    //  - Co-op rooms: ROOM_CREATE makes a room for the stage with the team and password given (a new room of the same
    //    owner ends the earlier one); ROOMLIST lists the rooms whose owner has opened them on the room server, not
    //    started, not full, in the asked channel, whose password is the one asked (99999, the client's "none", lists
    //    the open rooms); ROOMJOIN refuses a wrong password (3202), a started or full room (3203), an unknown one (3201).
    //  - Co-op game: MULTI_GAME_START needs the player in the room, pays the stage's stamina, and answers the room's
    //    rounds and loot, made once per room as a quest stage's (ApiQuest.cs StageGame), and a quest's bonus (none) for
    //    each party slot; MULTI_GAME_END pays each player as a quest clear (QuestClear) over the team they named;
    //    SET_FAILED_STAGE_MULTI ends the game without a refund; MULTI_GAME_RESURRECTION costs appConfig.game_revive_crystal
    //    crystals.
    //  - 1v1: the battle chapter is the first of ExportChapter, open from today for a week, played on its first stage;
    //    OVSO_ANTEROOM_JOIN keeps the team and helper under a new ante key; OVSO_GAME_JOIN answers the battle room
    //    once paired (else 3204); OVSO_GAME_START takes one battle pass (one back each battle_pass_recharge_time
    //    seconds, as the client counts) and answers the same rounds to both, with no card drops; OVSO_GAME_END settles
    //    the reporter's own score once (BattleModeInfo's tier rule). GAME_BATTLEPASS_PURCHASE refills the pass to
    //    battle_pass_max for battle_pass_buy_crystal crystals.
    //  - Battle shop: every normal character (char_type 1) with a unit-book number (no > 0), one unit for its
    //    sell_price in battle money; not enough battle money is refused (3205).
    public partial class Server
    {
        // Error codes of the multiplayer commands (texts in ExportServerText_<lang>).
        public const int ErrorNoRoom = 3201;
        public const int ErrorPassword = 3202;
        public const int ErrorRoomClosed = 3203;
        public const int ErrorNotMatched = 3204;
        public const int ErrorBattleMoney = 3205;
        public const int ErrorCrystal = 3206;
        public const int ErrorBattlePass = 3207;
        public const int ErrorStamina = 3208;
        public const int ErrorNoGoods = 3209;

        /// <summary>
        /// The 1v1 tier rule, which the real server keeps to itself and the client reads in battlemode_info_tbl:
        /// a win adds battle_win_point to the score and battle_reward_ap battle money, a loss takes battle_lose_point
        /// (not below 0); the tier is how many of the thresholds ovso_battle_rank1..4 the score has reached.
        /// </summary>
        public static JObject BattleModeInfo()
        {
            return new JObject
            {
                ["battle_reward_ap"] = 100,
                ["ovso_battle_rank1"] = 100,
                ["ovso_battle_rank2"] = 300,
                ["ovso_battle_rank3"] = 600,
                ["ovso_battle_rank4"] = 1000,
                ["battle_win_point"] = 100,
                ["battle_lose_point"] = 50,
            };
        }

        partial void RegisterMulti()
        {
            // Co-op rooms. A new room of an owner ends the owner's earlier one; the owner opens it on the room server.
            On("ROOM_CREATE", r =>
            {
                var user = r.User;
                long deckOid = r.Get<long>("deck_oid");
                NeedDeck(user, deckOid);
                foreach (var old in coopRooms.Values.Where(x => x.Owner == user.Oid).ToList())
                    BreakRoom(old, null);
                var room = new CoopRoom
                {
                    Key = NewKey("room"),
                    Owner = user.Oid,
                    StageId = r.Get<int>("stage_id"),
                    Channel = r.Get<string>("channel_id"),
                    Password = r.Get<int>("roompasswd"),
                };
                room.Decks[user.Oid] = deckOid;
                coopRooms[room.Key] = room;
                return RoomAddress(room);
            });

            // The list: open rooms waiting for players in the asked channel whose password is the one asked
            // (99999, the client's "no password", lists the rooms without one).
            On("ROOMLIST", r =>
            {
                string channel = r.Get<string>("channel_id");
                int password = r.Get<int>("roompasswd");
                var rooms = coopRooms.Values.Where(x => x.Open && !x.Playing && x.Peers.Count < 4 && x.Channel == channel && x.Password == password).ToList();
                return new JObject { ["room_count"] = rooms.Count, ["room_tbl"] = new JArray(rooms.Select(RoomListInfo)) };
            });

            On("ROOMJOIN", r =>
            {
                var user = r.User;
                long deckOid = r.Get<long>("deck_oid");
                NeedDeck(user, deckOid);
                CoopRoom room;
                if (!coopRooms.TryGetValue(r.Get<string>("roomkey"), out room))
                    throw new ApiError(ErrorNoRoom, "no such room");
                if (!room.Open || room.Playing || room.Peers.Count >= 4)
                    throw new ApiError(ErrorRoomClosed, "the room is closed");
                if (room.Password != r.Get<int>("roompasswd"))
                    throw new ApiError(ErrorPassword, "wrong password");
                room.Decks[user.Oid] = deckOid;
                return RoomAddress(room);
            });

            // Every player of the room starts the same game: the room's rounds and loot are made once (as a quest
            // stage's, ApiQuest.cs), and the room is no longer listed or joinable. Each pays the stage's stamina and has
            // the stage's first-clear reward as clear loot while the stage is not cleared yet.
            On("MULTI_GAME_START", r =>
            {
                var user = r.User;
                CoopRoom room;
                if (!coopRooms.TryGetValue(r.Get<string>("roomkey"), out room) || !room.Peers.Any(p => p.Oid == user.Oid))
                    throw new ApiError(ErrorNoRoom, "not in this room");
                var stage = QuestStage(room.StageId);
                SpendStamina(user, (int)stage["bc_cost"]);
                room.Playing = true;
                if (room.Game == null)
                    room.Game = StageGame(room.StageId);
                var game = (JObject)room.Game.DeepClone();
                bool cleared = user.List("clearstage_tbl").Any(x => (int)x["stage_id"] == room.StageId);
                game["clear_gameloot_tbl"] = new JObject { ["general_loot"] = cleared ? 0 : (int)stage["reward_id"], ["rank_loot"] = 0, ["event_loot"] = 0 };
                var kept = (JObject)game.DeepClone();
                kept["stage_id"] = room.StageId;
                kept["deck_oid"] = room.Decks[user.Oid];
                kept["assistant_oid"] = 0L;
                user.Data["multi_game"] = kept;
                var answer = UserTbl(user);
                answer.Merge(game);
                answer["bonus_gameloot_tbl"] = new JArray(Enumerable.Range(0, DataManager.MaxUserCharacterOfBattle).Select(i => BonusLoot()));
                return answer;
            });

            // A co-op clear pays each player as a quest clear does (ApiQuest.cs QuestClear) over the player's own team.
            On("MULTI_GAME_END", r =>
            {
                var user = r.User;
                var game = user.Data["multi_game"] as JObject;
                if (game == null)
                    throw new ApiError(ErrorNoGame, "no game started");
                user.Data.Remove("multi_game");
                var answer = QuestClear(user, game, r.Get<int>("clear_turn_count"), r.Get<long>("mvp_unitoid"));
                answer["relationship_tbl"] = new JObject { ["li_relationship"] = new JArray(), ["li_unit"] = null };
                return answer;
            });

            // A failed, given-up or disconnected co-op game ends the player's game; nothing is paid back.
            On("SET_FAILED_STAGE_MULTI", r =>
            {
                r.User.Data.Remove("multi_game");
                return null;
            });

            // A revive needs the game started and costs appConfig.game_revive_crystal crystals.
            On("MULTI_GAME_RESURRECTION", r =>
            {
                if (r.User.Data["multi_game"] == null)
                    throw new ApiError(ErrorNoGame, "no game started");
                Pay(r.User, "cash", AppConfig("game_revive_crystal"), ErrorCrystal);
                return UserTbl(r.User);
            });

            // 1v1: the battle's chapter is the first chapter of ExportChapter, open from today for a week; the
            // battle is played on that chapter's first stage.
            On("GET_OVOBATTLESTAGE_BANNER", r =>
            {
                int chapter = (int)Table("ExportChapter").First()["id"];
                return new JObject
                {
                    ["chapter_id"] = chapter,
                    ["start_date"] = DateTime.Today,
                    ["close_date"] = DateTime.Today.AddDays(7),
                    ["ovobattlestage_banner_url"] = Url + "/banners/ovobattle_" + chapter + ".png",
                };
            });

            // Entering matchmaking: the team is kept under a new ante room key until the player is paired.
            On("OVSO_ANTEROOM_JOIN", r =>
            {
                var user = r.User;
                long deckOid = r.Get<long>("deck_oid");
                NeedDeck(user, deckOid);
                var entry = new AnteEntry
                {
                    Key = NewKey("ante"),
                    Oid = user.Oid,
                    DeckOid = deckOid,
                    AssistantOid = r.Get<long>("assistant_oid"),
                    AssistUnitOid = r.Get<long>("assistunit_oid"),
                };
                anteEntries[entry.Key] = entry;
                return new JObject { ["anteroomkey"] = entry.Key, ["corserveraddr"] = SocketAddress, ["corserverport"] = AnteServer.Port };
            });

            On("OVSO_GAME_JOIN", r =>
            {
                var entry = NeedAnte(r);
                if (entry.BattleKey == null)
                    throw new ApiError(ErrorNotMatched, "not matched yet");
                return new JObject { ["ovsobattleroomkey"] = entry.BattleKey, ["ovsobattleserveraddr"] = SocketAddress, ["ovsobattleserverport"] = BattleServer.Port };
            });

            // Both players race the same rounds (a quest stage's; no mob drops a card, loot_unit_id 0); each start
            // takes one battle pass.
            On("OVSO_GAME_START", r =>
            {
                var user = r.User;
                var room = NeedBattle(r, NeedAnte(r));
                TakeBattlePass(user);
                if (room.Game == null)
                    room.Game = StageGame(room.StageId);
                var answer = UserTbl(user);
                answer["gamedata_index"] = 0L;
                answer["gameloot_tbl"] = new JArray(room.Game["gameloot_tbl"].Select(round => new JArray(round.Select(mob => new JObject { ["mob_id"] = mob["mob_id"], ["loot_unit_id"] = 0 }))));
                answer["clear_gameloot_tbl"] = new JObject { ["general_loot"] = 0, ["rank_loot"] = 0, ["event_loot"] = 0 };
                answer.Merge(room.Game);
                answer["bonus_gameloot_tbl"] = BonusLoot();
                return answer;
            });

            // Each player reports the winner once; the tier rule (BattleModeInfo) settles the reporter's own score.
            On("OVSO_GAME_END", r =>
            {
                var user = r.User;
                var room = NeedBattle(r, NeedAnte(r));
                if (room.Ended.Contains(user.Oid))
                    throw new ApiError(ErrorNotMatched, "already ended");
                room.Ended.Add(user.Oid);
                var rule = BattleModeInfo();
                var record = OvsoRecord(user);
                var info = user.User;
                int score = (int)info["ovsobattlescore"];
                if (r.Get<long>("winner_user_oid") == user.Oid)
                {
                    score += (int)rule["battle_win_point"];
                    info["battle_money"] = (int)info["battle_money"] + (int)rule["battle_reward_ap"];
                    record["win"] = (int)record["win"] + 1;
                }
                else
                {
                    score = Math.Max(0, score - (int)rule["battle_lose_point"]);
                    record["lose"] = (int)record["lose"] + 1;
                }
                record["total"] = (int)record["total"] + 1;
                info["ovsobattlescore"] = score;
                info["ovsobattlescoregrade"] = Enumerable.Range(1, 4).Count(i => score >= (int)rule["ovso_battle_rank" + i]);
                var answer = UserTbl(user);
                int turns = r.Get<int>("clear_turn_count");
                answer["clear_result_tbl"] = new JObject { ["stage_id"] = room.StageId, ["stage_clear_rank"] = QuestRank(QuestStage(room.StageId), turns), ["mvp_unit"] = 0 };
                return answer;
            });

            // Refills the battle pass to appConfig.battle_pass_max for appConfig.battle_pass_buy_crystal crystals.
            On("GAME_BATTLEPASS_PURCHASE", r =>
            {
                var user = r.User;
                Pay(user, "cash", AppConfig("battle_pass_buy_crystal"), ErrorCrystal);
                user.User["battle_pass"] = AppConfig("battle_pass_max");
                user.User["last_battlepass_check_time"] = DateTime.Now;
                return UserTbl(user);
            });

            On("GAME_BATTLESHOP_GOODS", r => new JObject { ["battle_shop_tbl"] = new JArray(BattleShopGoods()) });

            // A purchase pays the goods' price in battle money and gives item_value units of the character.
            On("GAME_BATTLESHOP_PURCHASE", r =>
            {
                var user = r.User;
                var goods = BattleShopGoods().FirstOrDefault(g => (int)g["no"] == r.Get<int>("goods_no"));
                if (goods == null)
                    throw new ApiError(ErrorNoGoods, "no such goods");
                Pay(user, "battle_money", (int)goods["item_price"], ErrorBattleMoney);
                var units = new JArray();
                for (int i = 0; i < (int)goods["item_value"]; i++)
                    units.Add(AddUnit(user, (int)goods["item_kind"]));
                Collect(user, (int)goods["item_kind"]);
                var answer = UserTbl(user);
                answer["unit_tbl"] = units;
                return answer;
            });
        }

        /// <summary>
        /// The battle shop's goods: every normal character (char_type 1) with a unit-book number (no above 0, which
        /// mobs lack), one unit each, for its sell_price in battle money; none is an event goods.
        /// </summary>
        private IEnumerable<JObject> BattleShopGoods()
        {
            return Table("ExportCharacter").Where(c => (int)c["char_type"] == 1 && (int)c["no"] > 0).Select(c => new JObject
            {
                ["no"] = (int)c["idx"],
                ["item_kind"] = (int)c["char_id"],
                ["item_value"] = 1,
                ["item_price"] = (int)c["sell_price"],
                ["is_event"] = false,
            });
        }

        /// <summary>The 1v1 stage: the first stage (by its number) of the battle chapter GET_OVOBATTLESTAGE_BANNER names.</summary>
        private int BattleStageId()
        {
            int chapter = (int)Table("ExportChapter").First()["id"];
            return (int)Table("ExportStage").Where(s => (int)s["chapter_id"] == chapter).OrderBy(s => (int)s["no"]).First()["id"];
        }

        private JObject RoomAddress(CoopRoom room)
        {
            return new JObject { ["roomkey"] = room.Key, ["gameserveraddr"] = SocketAddress, ["gameserverport"] = RoomServer.Port };
        }

        private JObject RoomListInfo(CoopRoom room)
        {
            var s = RoomStruct(room);
            return new JObject
            {
                ["roomowner_oid"] = s.RoomOwner_oid,
                ["owner_nickname"] = s.RoomOwner_Nickname,
                ["owner_unit_table_index"] = s.RoomOwner_UnittableIndex,
                ["owner_teamemblem"] = s.RoomOwner_TeamEmblem,
                ["channel_info"] = s.Channel_ID,
                ["roompasswd"] = s.Roompasswd_Num,
                ["room_keyid"] = s.RoomKey,
                ["stage_id"] = s.GameStageId,
                ["player_list"] = new JArray(s.PlayerList.Select(p => new JObject
                {
                    ["player_oid"] = p.RoomPlayer_oid,
                    ["player_nickname"] = p.RoomPlayer_Nickname,
                    ["unit_table_index1"] = p.RoomPlayer_Unit1.unit_table_index,
                    ["unit_table_index2"] = p.RoomPlayer_Unit2.unit_table_index,
                    ["teamemblem"] = p.RoomPlayer_TeamEmblem,
                })),
            };
        }

        private static JObject NeedDeck(Account account, long deckOid)
        {
            var deck = Deck(account, deckOid);
            if (deck == null)
                throw new ApiError(ErrorNoUnit, "no team " + deckOid);
            return deck;
        }

        private AnteEntry NeedAnte(Request r)
        {
            AnteEntry entry;
            if (!anteEntries.TryGetValue(r.Get<string>("anteroomkey"), out entry) || entry.Oid != r.User.Oid)
                throw new ApiError(ErrorNotMatched, "no such matchmaking entry");
            return entry;
        }

        private BattleRoom NeedBattle(Request r, AnteEntry entry)
        {
            BattleRoom room;
            if (entry.BattleKey == null || entry.BattleKey != r.Get<string>("ovsobattleroomkey") || !battleRooms.TryGetValue(entry.BattleKey, out room))
                throw new ApiError(ErrorNotMatched, "not in this battle");
            return room;
        }

        /// <summary>A player's 1v1 record (total, win, lose, draw), kept with the account.</summary>
        private static JObject OvsoRecord(Account account)
        {
            var record = account.Data["ovso_record"] as JObject;
            if (record == null)
                account.Data["ovso_record"] = record = new JObject { ["total"] = 0, ["win"] = 0, ["lose"] = 0, ["draw"] = 0 };
            return record;
        }

        private JObject appConfigs;

        /// <summary>A value of ExportAppConfigs.json's appConfig (one object, not a table of rows).</summary>
        private int AppConfig(string name)
        {
            if (appConfigs == null)
                appConfigs = JObject.Parse(System.IO.File.ReadAllText(System.IO.Path.Combine(Root, "src", "Bundles", "AssetDirJson", "ExportAppConfigs.json")));
            return (int)appConfigs["appConfig"][name];
        }

        private static void Pay(Account account, string field, int price, int error)
        {
            int have = (int)account.User[field];
            if (have < price)
                throw new ApiError(error, "not enough " + field);
            account.User[field] = have - price;
        }

        /// <summary>
        /// Stamina as the client counts it (ApiUserInfo.ApPointTimeCommit): last_energy_check_time is when the next point
        /// falls due, one point each appConfig.ap_recharge_time seconds up to the rank's max_bc; a start pays the stage's bc_cost.
        /// </summary>
        private void SpendStamina(Account account, int cost)
        {
            var info = account.User;
            var rank = Table("ExportUserRank").FirstOrDefault(x => (int)x["level"] == (int)info["user_level"]);
            int max = rank == null ? (int)info["last_energy"] : (int)rank["max_bc"];
            Spend(info, "last_energy", "last_energy_check_time", max, AppConfig("ap_recharge_time"), cost, ErrorStamina);
        }

        /// <summary>The battle pass the same way (BattlePassTimeCommit): one back each battle_pass_recharge_time seconds.</summary>
        private void TakeBattlePass(Account account)
        {
            Spend(account.User, "battle_pass", "last_battlepass_check_time", AppConfig("battle_pass_max"), AppConfig("battle_pass_recharge_time"), 1, ErrorBattlePass);
        }

        private static void Spend(JObject info, string field, string dueField, int max, int interval, int cost, int error)
        {
            int have = (int)info[field];
            var due = (DateTime)info[dueField];
            var now = DateTime.Now;
            if (have < max && now > due)
            {
                int add = Math.Min((int)((now - due).TotalSeconds / interval) + 1, max - have);
                have += add;
                due = due.AddSeconds(interval * add);
            }
            if (have < cost)
                throw new ApiError(error, "not enough " + field);
            if (have >= max)
                due = now.AddSeconds(interval);
            info[field] = have - cost;
            info[dueField] = due;
        }
    }
}
