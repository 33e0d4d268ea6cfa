// Stand-in for the game's server: the story quest commands (helper list, stamina purchase, a stage's start, end,
// failure and revive).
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
    //  - Stamina purchase: GAME_BATTLECOST_PURCHASE fills last_energy up to the rank's max_bc (ExportUserRank) for
    //    appConfig.ap_buy_crystal crystals.
    //  - Start: GAME_START pays the stage's bc_cost in stamina (one point back each appConfig.ap_recharge_time
    //    seconds, as the client counts it) and makes the stage's game: each round of ExportRound in round order
    //    with its first position and first mob entry; every mob of a round drops a card of its own character
    //    (ExportMobStat.char_id) as its loot; the clear loot and the bonus are none (0). The game is kept under
    //    a new gamedata_index until it ends.
    //  - End (a clear): GAME_END needs the game started; the rank is S at or under the stage's s_rank_clear_turn
    //    turns, A up to 4 more, B up to 8 more, else C (the client's own rule); the player gets the stage's
    //    user_exp (ranks by ExportUserRank.next_exp) and gold of 10 per turn of the stage's S-rank turns; the
    //    player's own units in the team get the stage's unit_exp (levels by ExportUnitLevelExp); every loot card
    //    of the game becomes a unit; the clear and its best rank go into clearstage_tbl; the first clear of
    //    every stage of a chapter pays the chapter's reward (reward_id: 1 crystals, 2 gold, 3 friend points,
    //    4 stamina, else a unit of that character; reward_value of it) once.
    //  - Failure or surrender: SET_FAILED_STAGE ends the game; the stamina is not given back.
    //  - Revive: GAME_RESURRECTION needs a game started and costs appConfig.game_revive_crystal crystals.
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
        }
    }
}
