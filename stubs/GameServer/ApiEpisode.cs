// Stand-in for the game's server: the event information (special and event dungeons), the character episodes, the
// saved-run resume and the tutorial draw.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    // Rules (over the data tables in src/Bundles/AssetDirJson):
    //  - Event dungeons take turns, thirty days each, the first from yesterday 00:00: the chapters of the Special areas
    //    (ExportArea mode 2) in id order, then the first chapter of each Standard area (mode 1); so one is open at a
    //    time and the others are listed before their turn. special_dungeon_tbl holds the Special ones (a banner image
    //    each, the event icon), event_standard_dungeon_tbl the Standard ones; none halves the stamina or names an
    //    event kind (is_event 0). stage_loot_list: the characters the chapter's mobs drop (GAME_START's loot rule).
    //    A stage of a Special chapter is played only inside its window (GAME_START refuses it outside).
    //  - Episodes: a clear of an episode stage (ExportEpisodeStage) adds its stage_clear_point to the stage's
    //    clear_point, up to 100; the first time it reaches 100 the stage's reward_once is paid (1 crystals, 2 gold,
    //    3 friend points, 4 AP, each reward_count; 5 opens the novel (is_open_nobel); else reward_count units of that
    //    character) and is_achieve is set. A story-only stage (SUBSCENARIO_GAME_END) costs its bc_cost in stamina and
    //    clears by the client's rank rule over 0 turns; a battle stage gets its points in GAME_END.
    //  - Resume: GET_GAME_START_DATA gives back the game GAME_START keeps for that gamedata_index and stage, as it was.
    //  - Tutorial draw: GACHA_PRIMIUMGACHA_FOR_TUTORIAL is a premium draw (the gacha rule), free while the tutorial is
    //    not done (tutorial_level below TutorialLevel.MAX), else at the premium price; it moves tutorial_level to the
    //    step sent, at most MAX.
    public partial class Server
    {
        // Error codes of these commands (texts in ExportServerText_<lang>).
        public const int ErrorNoStory = 3501;
        public const int ErrorDungeonClosed = 3502;

        /// <summary>How long each event dungeon's turn lasts.</summary>
        public const int EventDays = 30;

        partial void RegisterEpisode()
        {
            On("GET_EVENT_INFORMATION2", r => new JObject
            {
                ["gacha_event_new_tbl"] = GachaEvents(r.User),
                ["special_dungeon_tbl"] = new JArray(EventDungeons().Where(d => d.Item1).Select(d => d.Item2)),
                ["event_standard_dungeon_tbl"] = new JArray(EventDungeons().Where(d => !d.Item1).Select(d => d.Item2)),
                ["enchant_event_tbl"] = new JObject(),
                ["today_share_count"] = 0,
                ["share_reward_count"] = 0,
                ["battlemode_info_tbl"] = BattleModeInfo(),
            });

            ListCommand("EPISODE_MODE_LIST", "episode_dungeon_tbl", null);

            // The story battle's start and end (ApiQuest.cs) with this file's parts: the special dungeon's window
            // and the episode points of an episode stage.
            var gameStart = commands["GAME_START"];
            On("GAME_START", r =>
            {
                NeedOpenDungeon(r.Get<int>("stage_id"));
                return gameStart(r);
            });
            var gameEnd = commands["GAME_END"];
            On("GAME_END", r =>
            {
                int stageId = (int)QuestGame(r.User, r.Get<long>("gamedata_index"))["stage_id"];
                var answer = gameEnd(r);
                EpisodeClear(r.User, stageId, answer);
                return answer;
            });

            On("SUBSCENARIO_GAME_END", r =>
            {
                var user = r.User;
                int stageId = r.Get<int>("stage_id");
                var stage = QuestStage(stageId);
                var episode = Table("ExportEpisodeStage").FirstOrDefault(x => (int)x["stage_id"] == stageId);
                if (episode == null || (int)episode["stage_type"] != (int)StageType.STORY_ONLY)
                    throw new ApiError(ErrorNoStory, "no story stage " + stageId);
                SpendStamina(user, (int)stage["bc_cost"]);
                string rank = QuestRank(stage, 0);
                var clears = user.List("clearstage_tbl");
                if (!clears.Any(x => (int)x["stage_id"] == stageId))
                    clears.Add(new JObject { ["stage_id"] = stageId, ["cleargrade"] = rank });
                var answer = UserTbl(user);
                answer["clear_result_tbl"] = new JObject { ["stage_id"] = stageId, ["stage_clear_rank"] = rank, ["mvp_unit"] = 0 };
                EpisodeClear(user, stageId, answer);
                return answer;
            });

            On("GET_GAME_START_DATA", r =>
            {
                var game = QuestGame(r.User, r.Get<long>("gamedata_index"));
                if ((int)game["stage_id"] != r.Get<int>("stage_id"))
                    throw new ApiError(ErrorNoGame, "no such game for stage " + r.Get<int>("stage_id"));
                var answer = new JObject();
                foreach (var key in new[] { "gamedata_tbl", "gameloot_tbl", "clear_gameloot_tbl", "bonus_gameloot_tbl" })
                    answer[key] = game[key].DeepClone();
                return answer;
            });

            On("GACHA_PRIMIUMGACHA_FOR_TUTORIAL", r =>
            {
                var account = r.User;
                int count = r.Get<int>("gacha_count");
                int level = (int)account.User["tutorial_level"];
                int vipPoints = 0;
                if (level >= TutorialLevel.MAX)
                {
                    Pay(account, "cash", CrystalDrawPrice(count), ErrorCrystal);
                    vipPoints = count;
                }
                account.User["tutorial_level"] = Math.Max(level, Math.Min(r.Get<int>("tutorial_level"), TutorialLevel.MAX));
                return Drawn(account, Draw(account, count, false), vipPoints);
            });
        }

        /// <summary>The event dungeons (Special first) with their windows: (is it Special, its row).</summary>
        private List<Tuple<bool, JObject>> EventDungeons()
        {
            var areas = Table("ExportArea");
            var chapters = Table("ExportChapter");
            var special = areas.Where(a => (int)a["mode"] == (int)SingleModeType.Special)
                .SelectMany(a => chapters.Where(c => (int)c["area_id"] == (int)a["id"]))
                .OrderBy(c => (int)c["id"]);
            var standard = areas.Where(a => (int)a["mode"] == (int)SingleModeType.Standard)
                .Select(a => chapters.FirstOrDefault(c => (int)c["area_id"] == (int)a["id"] && (int)c["no"] == 1))
                .Where(c => c != null);
            var start = DateTime.Today.AddDays(-1);
            var list = new List<Tuple<bool, JObject>>();
            foreach (var c in special.Select(c => Tuple.Create(true, c)).Concat(standard.Select(c => Tuple.Create(false, c))))
            {
                int chapterId = (int)c.Item2["id"];
                list.Add(Tuple.Create(c.Item1, new JObject
                {
                    ["chapter_id"] = chapterId,
                    ["resource_url"] = c.Item1 ? Url + "/banners/special_" + chapterId + ".png" : "",
                    ["start_date"] = start,
                    ["close_date"] = start.AddDays(EventDays).AddSeconds(-1),
                    ["is_event"] = 0,
                    ["icon_type"] = (int)(c.Item1 ? ApiSpecialDungeon.IconType.Event : ApiSpecialDungeon.IconType.None),
                    ["is_half_stamina"] = false,
                    ["sort_idx"] = 0,
                    ["stage_loot_list"] = new JArray(ChapterLoot(chapterId)),
                }));
                start = start.AddDays(EventDays);
            }
            return list;
        }

        /// <summary>The characters the mobs of a chapter's stages drop, each once.</summary>
        private IEnumerable<int> ChapterLoot(int chapterId)
        {
            return Table("ExportStage").Where(s => (int)s["chapter_id"] == chapterId)
                .SelectMany(s => StageGame((int)s["id"])["gameloot_tbl"].SelectMany(x => x))
                .Select(x => (int)x["loot_unit_id"]).Distinct();
        }

        /// <summary>A stage of a Special chapter is refused outside the chapter's window.</summary>
        private void NeedOpenDungeon(int stageId)
        {
            var stage = QuestStage(stageId);
            var dungeon = EventDungeons().FirstOrDefault(d => d.Item1 && (int)d.Item2["chapter_id"] == (int)stage["chapter_id"]);
            if (dungeon != null && ((DateTime)dungeon.Item2["start_date"] > DateTime.Now || (DateTime)dungeon.Item2["close_date"] < DateTime.Now))
                throw new ApiError(ErrorDungeonClosed, "dungeon closed " + stage["chapter_id"]);
        }

        /// <summary>
        /// The episode points of a clear of an episode stage (for SUBSCENARIO_GAME_END and GAME_END): puts
        /// episode_dungeon_tbl and episode_reward_tbl in the answer; nothing for other stages.
        /// </summary>
        private void EpisodeClear(Account account, int stageId, JObject answer)
        {
            var episode = Table("ExportEpisodeStage").FirstOrDefault(x => (int)x["stage_id"] == stageId);
            if (episode == null)
                return;
            var rows = account.List("episode_dungeon_tbl");
            var row = rows.OfType<JObject>().FirstOrDefault(x => (int)x["stage_id"] == stageId);
            if (row == null)
            {
                row = new JObject { ["stage_id"] = stageId, ["person_id"] = episode["unlock_unit_id"], ["clear_point"] = 0f, ["is_open_nobel"] = false };
                rows.Add(row);
            }
            float before = (float)row["clear_point"];
            row["clear_point"] = Math.Min(100f, before + (int)episode["stage_clear_point"]);
            var reward = new JObject { ["reward_oid"] = 0, ["reward_value"] = 0, ["is_achieve"] = false, ["li_unit"] = null };
            if (before < 100f && (float)row["clear_point"] >= 100f)
            {
                int code = (int)episode["reward_once"];
                int count = (int)episode["reward_count"];
                var units = new JArray();
                if (code == (int)RewardType.NOBLE)
                    row["is_open_nobel"] = true;
                else if (code != (int)RewardType.NONE)
                    Pay(account, code, count, units);
                reward["reward_oid"] = code;
                reward["reward_value"] = count;
                reward["is_achieve"] = true;
                reward["li_unit"] = units;
                // The answer's user_tbl was copied before the pay.
                answer["user_tbl"] = account.User;
            }
            answer["episode_dungeon_tbl"] = row.DeepClone();
            answer["episode_reward_tbl"] = reward;
        }
    }
}
